/*
 * Writes an intergreen matrix as a square grid of signal groups: a title, the matrix name and Id,
 * then a table. The table's rows are clearing groups and its columns are entering groups, both in
 * the order of signalControl.SignalGroups. Create fills the grid through a dictionary from each
 * signal group to its position. The nested formatter styles cells by row and column: it treats row
 * 6 as the column-header row and scales integer times below it by 0.001.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
    public class IntergreenMatrixExcelWorksheet : DataTableExcelWorkSheet
    {
        public IntergreenMatrixExcelWorksheet(string name)
            : base(name)
        {
        }

        private class IntergreenMatrixCellFormatter : ExcelCellAlignmentFormatter
        {
            private int titleCellFormatId_;
            private int rowHeaderCellFormatId_;
            private int colHeaderCellFormatId_;

            /// <summary>
            /// Registers one border, two fills, one bold font and three cell formats with the
            /// workbook and keeps the format ids. Header cells get a light gray fill; the title
            /// cell gets none.
            /// </summary>
            public IntergreenMatrixCellFormatter(ExcelWorkbook workbook)
                : base(workbook)
            {
                ExcelBorderStyle borderStyle = new ExcelBorderStyle(ExcelCellBorders.None);
                int borderStyleId = workbook.AddBorderStyle(borderStyle);
                ExcelFillStyle filStyleEmpty = new ExcelFillStyle(Color.Empty);
                int titleFilStyleEmptyId = workbook.AddFillStyle(filStyleEmpty);
                ExcelFillStyle filStyleGray = new ExcelFillStyle(Color.LightGray);
                int rowColHeaderFillStyleGrayId = workbook.AddFillStyle(filStyleGray);
                ExcelFontStyle fontStyle = new ExcelFontStyle("Arial", 10, Color.Black, true, false);
                int fontStyleId = workbook.AddFontStyle(fontStyle);
                ExcelCellFormat colHeaderCellFormat = new ExcelCellFormat(borderStyleId, rowColHeaderFillStyleGrayId, fontStyleId);
                colHeaderCellFormat.Alignment = ExcelHorizontalAlignment.Center;
                colHeaderCellFormatId_ = workbook.AddCellFormat(colHeaderCellFormat);
                ExcelCellFormat rowHeaderCellFormat = new ExcelCellFormat(borderStyleId, rowColHeaderFillStyleGrayId, fontStyleId);
                rowHeaderCellFormat.Alignment = ExcelHorizontalAlignment.Right;
                rowHeaderCellFormatId_ = workbook.AddCellFormat(rowHeaderCellFormat);
                ExcelCellFormat titleCellFormat = new ExcelCellFormat(borderStyleId, titleFilStyleEmptyId, fontStyleId);
                titleCellFormat.Alignment = ExcelHorizontalAlignment.Left;
                titleCellFormatId_ = workbook.AddCellFormat(titleCellFormat);
            }

            /// <summary>
            /// Starts from the base formatting and overrides it only by position. Row 6 gets the
            /// centred header format. Column 1 gets the title format above row 6 and the
            /// right-aligned header below it. Column 2 above row 6 is left-aligned. Any other cell
            /// below row 6 whose value reads as an integer is rescaled, so 4000 is formatted as 4
            /// in the workbook number format. In that case the method returns true whatever the
            /// base result was.
            /// </summary>
            public override bool FormatCell(ExcelWorkbook workbook, int row, int column, object unformattedValue, out int cellFormat, out string formattedValue)
            {
                bool bFormattedValue = base.FormatCell(workbook, row, column, unformattedValue, out cellFormat, out formattedValue);

                if (row == 6)
                {
                    cellFormat = colHeaderCellFormatId_;
                }
                else if (column == 1)
                {
                    cellFormat = row < 6 ? titleCellFormatId_ : rowHeaderCellFormatId_;
                }
                else if (column == 2 && row < 6)
                {
                    cellFormat = CellValueLeftAlignedFormatId;
                }
                else
                {
                    int intTime;
                    if (row > 6 && unformattedValue != null && Int32.TryParse(unformattedValue.ToString(), out intTime))
                    {
                        formattedValue = (intTime * 0.001).ToString(workbook.NumberFormat);
                        return true;
                    }
                }

                return bFormattedValue;
            }
        }

        public void Create(SignalControl signalControl, IntergreenMatrix matrix)
        {
            CreateWorksheet();

            int nextRow = 1;

            float[] colWidths = new float[2];
            colWidths[0] = 20;
            colWidths[1] = 25;
            WriteColumnWidths(colWidths);
            CellFormatter = new IntergreenMatrixCellFormatter(Workbook);
            WriteSheetDataBegin();

            // 1. Header
            WriteRowWithTwoColumns(ref nextRow, Translator.Translate("Intergreen matrix"), null);
            nextRow++;
            WriteNameAndId(ref nextRow, matrix);

            // 2. Define signal state table
            DataTable table = new DataTable("");
            // Maps each signal group to its zero-based position, which is its row index; the same
            // position plus one is its column index. Dictionary.Add throws if SignalGroups yields
            // the same group twice.
            Dictionary<SignalGroup, int> offsetPerSignalGroup = new Dictionary<SignalGroup, int>();
            // One entry for the row-header column plus one per signal group. The group entries
            // stay null, so cells without an intergreen item are empty.
            object[] rowEntries = new object[signalControl.SignalGroups.Count + 1];
            int counter = 0;
            DataColumn firstDataColumn = new DataColumn(" ", typeof(Int32));
            table.Columns.Add(firstDataColumn);
            foreach (SignalGroup signalGroup in signalControl.SignalGroups)
            {
                DataColumn tableColumn = new DataColumn(signalGroup.Id.ToString(), typeof(Int32));
                table.Columns.Add(tableColumn);
                rowEntries[counter + 1] = null;
                offsetPerSignalGroup.Add(signalGroup, counter);
                counter++;
            }

            // The same array is reused for every row. DataRowCollection.Add copies its values into
            // the new row, so only the header cell needs to change each time.
            foreach (SignalGroup signalGroup in signalControl.SignalGroups)
            {
                rowEntries[0] = signalGroup.Id.ToString();
                table.Rows.Add(rowEntries);
            }

            // Items that name a group unknown to the signal control are skipped, and a later item
            // for the same pair overwrites an earlier one. For example, with groups 1, 2 and 3, an
            // item clearing 2 and entering 3 lands in row index 1, column index 3.
            foreach (IntergreenItem item in matrix.Items)
            {
                SignalGroup clearingSg = signalControl.GetSignalGroup(item.ClearingSg);
                SignalGroup enteringSg = signalControl.GetSignalGroup(item.EnteringSg);
                if (clearingSg != null && enteringSg != null)
                {
                    int iClearingSg = offsetPerSignalGroup[clearingSg];
                    int iEnteringSg = offsetPerSignalGroup[enteringSg];
                    table.Rows[iClearingSg][iEnteringSg + 1] = item.Time;
                }
            }

            WriteTable(table, ref nextRow);
            WriteSheetDataEnd();
            CloseWorksheet();
        }
    }
}
