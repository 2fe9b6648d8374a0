/*
 * Writes a stage matrix: one row per signal group of the control and one column per given stage.
 * Each cell shows whether that stage switches the group on or off. Create writes a title,
 * optionally the name of the default intergreen matrix, then the table. The nested formatter
 * colours cells green for "+" and red for "-". It needs the table's header row, which Create
 * passes as 5 or 3 depending on whether the intergreen line is written.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace DRAVOLIA.Vision.Vissig
{
    public class StageMatrixExcelWorksheet : DataTableExcelWorkSheet
    {
        public StageMatrixExcelWorksheet(string name)
            : base(name)
        {
        }

        private class StageMatrixCellFormatter : TableCellFormatter
        {
            /// <summary>
            /// The row treated as the table's column header.
            /// </summary>
            private int offset_;

            private int redCellFormatId_;
            private int greenCellFormatId_;
            private int emptyCellFormatId_;

            /// <summary>
            /// Registers one border, three fills (red, green, none), a regular font and three
            /// centred formats, keeping each format id for FormatCell.
            /// </summary>
            public StageMatrixCellFormatter(ExcelWorkbook workbook, int offset)
                : base(workbook)
            {
                offset_ = offset;
                ExcelBorderStyle borderStyle = new ExcelBorderStyle(ExcelCellBorders.None);
                int borderStyleId = workbook.AddBorderStyle(borderStyle);
                ExcelFillStyle filStyleRed = new ExcelFillStyle(System.Drawing.Color.Red);
                int rowColRedFillStyleId = workbook.AddFillStyle(filStyleRed);
                ExcelFillStyle filStyleGreen = new ExcelFillStyle(System.Drawing.Color.Green);
                int rowColGreenFillStyleId = workbook.AddFillStyle(filStyleGreen);
                ExcelFillStyle filStyleEmpty = new ExcelFillStyle(System.Drawing.Color.Empty);
                int rowColEmptyFillStyleId = workbook.AddFillStyle(filStyleEmpty);
                ExcelFontStyle fontStyle = new ExcelFontStyle("Arial", 10, System.Drawing.Color.Black, false, false);
                int fontStyleId = workbook.AddFontStyle(fontStyle);
                ExcelCellFormat redCellFormat = new ExcelCellFormat(borderStyleId, rowColRedFillStyleId, fontStyleId);
                redCellFormat.Alignment = ExcelHorizontalAlignment.Center;
                redCellFormatId_ = workbook.AddCellFormat(redCellFormat);
                ExcelCellFormat greenCellFormat = new ExcelCellFormat(borderStyleId, rowColGreenFillStyleId, fontStyleId);
                greenCellFormat.Alignment = ExcelHorizontalAlignment.Center;
                greenCellFormatId_ = workbook.AddCellFormat(greenCellFormat);
                ExcelCellFormat emptyCellFormat = new ExcelCellFormat(borderStyleId, rowColEmptyFillStyleId, fontStyleId);
                emptyCellFormat.Alignment = ExcelHorizontalAlignment.Center;
                emptyCellFormatId_ = workbook.AddCellFormat(emptyCellFormat);
            }

            /// <summary>
            /// Checks run in order: the header row first, then the first column on any other row,
            /// then the cell text. A "+" in column 1 therefore still gets the row-header format.
            /// Any other value, including the single space written for a neutral activation, gets
            /// the unfilled format.
            /// </summary>
            public override bool FormatCell(ExcelWorkbook workbook, int row, int column, object unformattedValue, out int cellFormat, out string formattedValue)
            {
                bool bFormattedValue = base.FormatCell(workbook, row, column, unformattedValue, out cellFormat, out formattedValue);

                if (row == offset_)
                {
                    cellFormat = ColHeaderCellFormatId;
                    return bFormattedValue;
                }
                else if (row != offset_ && column == 1)
                {
                    cellFormat = RowHeaderCellFormatId;
                    return bFormattedValue;
                }
                else if ((string)unformattedValue == "+")
                {
                    cellFormat = greenCellFormatId_;
                    return bFormattedValue;
                }
                else if ((string)unformattedValue == "-")
                {
                    cellFormat = redCellFormatId_;
                    return bFormattedValue;
                }
                else
                {
                    cellFormat = emptyCellFormatId_;
                }

                return bFormattedValue;
            }
        }

        public void Create(SignalControl signalControl, ICollection<Stage> stages)
        {
            int nextRow = 1;

            CreateWorksheet();

            // Two fixed columns, number and name, plus one per stage.
            float[] colWidths = new float[stages.Count + 2];
            colWidths[0] = 20;
            colWidths[1] = 25;
            for (int i = 0; i < stages.Count; i++)
            {
                colWidths[i + 2] = 15;
            }
            WriteColumnWidths(colWidths);
            // The intergreen line adds two rows above the table, a spacer and the name line, which
            // moves the header from row 3 to row 5.
            CellFormatter = new StageMatrixCellFormatter(Workbook, signalControl.DefaultIntergreenMatrix != 0 ? 5 : 3);
            WriteSheetDataBegin();

            // 1. Header
            WriteRowWithTwoColumns(ref nextRow, Translator.Translate("Stages"), null);
            // A DefaultIntergreenMatrix of 0 means no matrix line is written. Otherwise the matrix
            // is looked up by that value and its name is shown.
            if (signalControl.DefaultIntergreenMatrix != 0)
            {
                nextRow++;
                IntergreenMatrix intergreenMatrix = signalControl.GetIntergreenMatrix(signalControl.DefaultIntergreenMatrix);
                WriteRowWithTwoColumns(ref nextRow, Translator.Translate("Intergreen matrix") + ":", intergreenMatrix.Name);
            }
            DataTable table = new DataTable("");

            DataColumn firstDataColumn = new DataColumn(Translator.Translate("No"), typeof(Int32));
            table.Columns.Add(firstDataColumn);
            DataColumn secondDataColumn = new DataColumn(Translator.Translate("Name"), typeof(string));
            table.Columns.Add(secondDataColumn);
            foreach (Stage stage in stages)
            {
                // A stage with an empty name is headed by a translated "Stage" and its Id. The Id
                // is then appended in brackets in both cases, giving for example "Stage 4 (4)" or
                // "Main (2)".
                DataColumn tableColumn = new DataColumn((stage.Name==String.Empty? Translator.Translate("Stage") + " " + stage.Id.ToString(): stage.Name) + " (" + stage.Id.ToString() + ")", typeof(string));
                table.Columns.Add(tableColumn);
            }

            // Rows follow signalControl.SignalGroups, whichever groups the stages mention.
            foreach (SignalGroup signalGroup in signalControl.SignalGroups)
            {
                object[] rowEntries = new object[stages.Count + 2];
                rowEntries[0] = signalGroup.Id;
                rowEntries[1] = signalGroup.Name;
                // counter is incremented before use, so the first stage lands at index 2, after
                // number and name.
                int counter = 1;
                foreach (Stage stage in stages)
                {
                    counter++;
                    // On writes "+", Off writes "-", and any other activation writes a single
                    // space. The formatter colours cells by these strings.
                    if (stage.GetSignalGroupActivation(signalGroup.Id) == StageActivation.On)
                    {
                        rowEntries[counter] = "+";
                    }
                    else if (stage.GetSignalGroupActivation(signalGroup.Id) == StageActivation.Off)
                    {
                        rowEntries[counter] = "-";
                    }
                    else
                    {
                        rowEntries[counter] = " ";
                    }
                }
                table.Rows.Add(rowEntries);
            }

            WriteTable(table, ref nextRow);
            WriteSheetDataEnd();
            CloseWorksheet();
        }
    }
}
