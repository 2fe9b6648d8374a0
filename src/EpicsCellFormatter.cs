/*
 * Picks cell styles for parameter sheets that have a label block on top and a table whose
 * column-header row is offset+2. The checks run in order, so later ones override earlier ones.
 * Column 1 first gets the row-header style, and numeric values are then checked. After that, the
 * header row and the numeric or right-hand body columns replace the style.
 */
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    class EpicsCellFormatter : TableCellFormatter
    {
        /// <summary>
        /// Position of the top block's last rows; the table's header is taken to be two rows below
        /// it.
        /// </summary>
        private int offset_;

        public EpicsCellFormatter(ExcelWorkbook workbook, int offset)
            : base(workbook)
        {
            offset_ = offset;
        }

        public override bool FormatCell(ExcelWorkbook workbook, int row, int column, 
            object unformattedValue, out int cellFormat, out string formattedValue)
        {
            // The base call provides the starting style, formatted text and validity that the
            // checks below adjust.
            bool valid = base.FormatCell(workbook, row, column, unformattedValue, out cellFormat, out formattedValue);

            if (column == 1)
            {
                cellFormat = RowHeaderCellFormatId;
            }
            else if (IsNumericType(unformattedValue))
            {
                // A numeric value whose text does not parse as a double loses its formatted text
                // and is marked invalid.
                double d;
                if (!double.TryParse(unformattedValue.ToString(), out d))
                {
                    formattedValue = null;
                    valid = false;
                }
                else if (d == -1.0)
                {
                    formattedValue = "--";
                    valid = false;
                }
                else
                {
                    cellFormat = CellValueLeftAlignedFormatId;
                    valid = true;
                }
            }
            // With offset 5, row 7 gets the column-header style. From row 8 on, columns 4 and
            // higher are always right-aligned, and columns 2 and 3 are right-aligned only when
            // their value is numeric.
            if (row == offset_ + 2)
            {
                cellFormat = ColHeaderCellFormatId;
            }
            if (row > offset_ + 2)
            {
                if (column > 3 || (column > 1 && IsNumericType(unformattedValue)))
                {
                    cellFormat = CellValueRightAlignedFormatId;
                }
            }
            return valid;
        }
    }
}
