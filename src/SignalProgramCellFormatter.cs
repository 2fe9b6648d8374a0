/*
 * Formats cells of signal-program tables placed at one or two positions on a sheet, marked by
 * offset_ and offset2_. The rows two below those positions get the column-header format. Numeric
 * cells in columns after 2 and below offset_ are shown as time values scaled by 0.001.
 */
namespace DRAVOLIA.Vision.Vissig
{
    class SignalProgramCellFormatter : TableCellFormatter
    {
        private int offset_;
        private int offset2_;

        public SignalProgramCellFormatter(ExcelWorkbook workbook, int offset, int offset2)
            : base(workbook)
        {
            offset_ = offset;
            // A zero second offset means a single table, so both offsets then name the same header
            // row.
            offset2_ = offset2 == 0 ? offset : offset2;
        }

        public override bool FormatCell(ExcelWorkbook workbook, int row, int column, object unformattedValue, out int cellFormat, out string formattedValue)
        {
            if (IsNumericType(unformattedValue) && offset_ < row && column > 2)
            {
                int intValue;
                if (!int.TryParse(unformattedValue.ToString(), out intValue))
                {
                    formattedValue = null;
                    cellFormat = CellValueRightAlignedFormatId;
                    return false;
                }
                // -1 is shown as "--" instead of a time. A numeric value that is not a whole
                // number gives no text at all.
                if(intValue == -1)
                {
                    formattedValue = "--";
                    cellFormat = CellValueRightAlignedFormatId;
                    return false;
                }
                formattedValue = (intValue * 0.001).ToString(workbook.NumberFormat);
                cellFormat = CellValueRightAlignedFormatId;
                return true;
            }
            bool bFormattedValue = base.FormatCell(workbook, row, column, unformattedValue, out cellFormat, out formattedValue);

            if (row == offset_ + 2 || row == offset2_ + 2)
            {
                cellFormat = ColHeaderCellFormatId;
                return bFormattedValue;
            }
            else if ((offset_ + 2 != row && offset2_ + 2 != row) && column == 1)
            {
                cellFormat = RowHeaderCellFormatId;
                return bFormattedValue;
            }
            else
            {
                cellFormat = CellValueLeftAlignedFormatId;
            }

            return bFormattedValue;
        }
    }
}
