/*
 * Writes one worksheet for a daily signal program list: a title row, the list's name and id, then
 * a three-column table with time, signal program name and cycle time for each entry. Create calls
 * the inherited writer steps in sequence: create the sheet, write the column widths, set the cell
 * formatter, begin the sheet data, write the rows, end the sheet data and close. The nested
 * formatter picks each cell's style from its row and column relative to an offset, so that offset
 * has to match the number of rows written above the table.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    public class DailySignalProgramListExcelWorksheet : DataTableExcelWorkSheet
    {
        /// <summary>
        /// Keeps the base formatter's formatted value and validity and replaces only the style id.
        /// Its three value styles share one font, fill and border and differ only in horizontal
        /// alignment.
        /// </summary>
        private class DailySignalProgramListCellFormatter : TableCellFormatter
        {
            /// <summary>
            /// Row that divides the top block from the table. Row offset_+1 gets the column-header
            /// style, rows below offset_ get label/value styles, and row offset_ and rows after
            /// offset_+1 get value styles.
            /// </summary>
            private int offset_;
            private int valueCellFormatLeftId_;
            private int valueCellFormatCenterId_;
            private int valueCellFormatRightId_;

            public DailySignalProgramListCellFormatter(ExcelWorkbook workbook, int offset)
                : base(workbook)
            {
                offset_ = offset;

                // Builds the base value style from no fill (Color.Empty), no borders and an Arial
                // font of size 10 in black.
                ExcelFillStyle fillStyle = new ExcelFillStyle(Color.Empty);
                int defaultFillStyleId = workbook.AddFillStyle(fillStyle);

                ExcelBorderStyle borderStyle = new ExcelBorderStyle(ExcelCellBorders.None);
                int defaultBorderStyleId = workbook.AddBorderStyle(borderStyle);

                ExcelFontStyle fontStyle = new ExcelFontStyle("Arial", 10, Color.Black, false, false);
                int defaultFontStyleId = workbook.AddFontStyle(fontStyle);

                // The same ExcelCellFormat object is added three times with only Alignment
                // changed, and the id returned by each call is kept for that alignment.
                ExcelCellFormat valueCellFormat = new ExcelCellFormat(defaultBorderStyleId, defaultFillStyleId, defaultFontStyleId);
                valueCellFormat.Alignment = ExcelHorizontalAlignment.Left;
                valueCellFormatLeftId_ = workbook.AddCellFormat(valueCellFormat);
                valueCellFormat.Alignment = ExcelHorizontalAlignment.Center;
                valueCellFormatCenterId_ = workbook.AddCellFormat(valueCellFormat);
                valueCellFormat.Alignment = ExcelHorizontalAlignment.Right;
                valueCellFormatRightId_ = workbook.AddCellFormat(valueCellFormat);
            }

            public override bool FormatCell(ExcelWorkbook workbook, int row, int column, 
                object unformattedValue, out int cellFormat, out string formattedValue)
            {
                bool valid = base.FormatCell(workbook, row, column, unformattedValue, out cellFormat, out formattedValue);

                // With offset 5, row 6 gets the column-header style, rows 1 to 4 get label or
                // left-aligned value styles, and row 5 and rows 7 onward get the table value
                // styles.
                if (row == offset_ + 1)
                {
                    cellFormat = ColHeaderCellFormatId;
                }
                else if (row < offset_)
                {
                    // In the top block, column 1 holds labels and the other columns hold their
                    // values.
                    if (column == 1)
                    {
                        cellFormat = RowHeaderCellFormatId;
                    }
                    else
                    {
                        cellFormat = valueCellFormatLeftId_;
                    }
                }
                else
                {
                    // Column 3 holds the cycle time and is right-aligned; the time and name
                    // columns are centred.
                    if (column == 3)
                    {
                        cellFormat = valueCellFormatRightId_;
                    }
                    else
                    {
                        cellFormat = valueCellFormatCenterId_;
                    }
                }
                return valid;
            }
        }

        public DailySignalProgramListExcelWorksheet(string name)
            : base(name)
        {
        }

        public void Create(SignalControl signalControl, Configuration configuration, DailySignalProgramList dailySignalProgramList)
        {
            // Rows are 1-based, and row is passed by ref so each write call can move it on.
            int row = 1;

            CreateWorksheet();

            // One width for each of the three table columns: time, name and cycle time.
            float[] cellWidths = new float[3];
            cellWidths[0] = 15;
            cellWidths[1] = 25;
            cellWidths[2] = 15;
            WriteColumnWidths(cellWidths);

            // Offset 5 makes row 6 the table's column-header row. It therefore depends on how many
            // rows the title, the skipped row and WriteNameAndId use.
            CellFormatter = new DailySignalProgramListCellFormatter(Workbook, 5);

            WriteSheetDataBegin();

            // A title row with no value; the row++ after it skips one row.
            base.WriteRowWithTwoColumns(ref row, Translator.Translate("Daily signal program list"), null);
            row++;

            WriteNameAndId(ref row, dailySignalProgramList);

            DataTable table = new DataTable("");
            DataColumn column = new DataColumn(Translator.Translate("Time"), Type.GetType("System.String"));
            table.Columns.Add(column);
            column = new DataColumn(Translator.Translate("Name"), Type.GetType("System.String"));
            table.Columns.Add(column);
            column = new DataColumn(Translator.Translate("Cycle time"), Type.GetType("System.String"));
            table.Columns.Add(column);

            // Builds a standard .NET numeric format such as "N2" from the configured number of
            // fractional digits; the "N" format also adds group separators.
            string timeFormat = "N" + configuration.GetFractionalDigits();
            foreach (DailySignalProgramListItem item in dailySignalProgramList.DailySignalProgramListItems)
            {
                object[] data = new object[3];
                data[0] = item.TimeString;
                // If the entry's program id does not resolve, the row gets a placeholder name and
                // an empty cycle time instead of failing.
                SignalGroupBasedSignalProgram ssp = signalControl.GetSignalProgram(item.SignalProgramID);
                if (ssp == null)
                {
                    data[1] = Translator.Translate("No Signal Program");
                    data[2] = "";
                }
                else
                {
                    data[1] = ssp.Name;
                    // The cycle time is passed through RoundToFrequency and then divided by 1000.
                    // For example, a rounded value of 90000 with two fractional digits becomes
                    // "90.00".
                    data[2] = (((configuration.RoundToFrequency(ssp.CycleTime) / 1000.0)).ToString(timeFormat));
                }
                table.Rows.Add(data);
            }

            // The table is written from the current row, which follows directly after the name and
            // id rows.
            WriteTable(table, ref row);

            WriteSheetDataEnd();

            CloseWorksheet();
        }
    }
}
