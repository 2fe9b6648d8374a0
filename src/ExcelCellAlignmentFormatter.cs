using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// A cell formatter that adds left and right aligned formats for cell values
    /// (Arial 10, black, no fill, no borders) to the workbook, for derived formatters to choose.
    /// </summary>
    public class ExcelCellAlignmentFormatter : ExcelCellFormatter
    {
        private int cellValueLeftAlignedFormatId_;
        private int cellValueRightAlignedFormatId_;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelCellAlignmentFormatter"/> class.
        /// </summary>
        /// <param name="workbook">The workbook to add the cell formats to.</param>
        public ExcelCellAlignmentFormatter(ExcelWorkbook workbook)
        {
            int borderStyleId = workbook.AddBorderStyle(new ExcelBorderStyle(ExcelCellBorders.None));
            int fillStyleId = workbook.AddFillStyle(new ExcelFillStyle(Color.Empty));
            int fontStyleId = workbook.AddFontStyle(new ExcelFontStyle("Arial", 10, Color.Black, false, false));

            ExcelCellFormat valueCellFormat = new ExcelCellFormat(borderStyleId, fillStyleId, fontStyleId);
            valueCellFormat.Alignment = ExcelHorizontalAlignment.Left;
            cellValueLeftAlignedFormatId_ = workbook.AddCellFormat(valueCellFormat);
            valueCellFormat.Alignment = ExcelHorizontalAlignment.Right;
            cellValueRightAlignedFormatId_ = workbook.AddCellFormat(valueCellFormat);
        }

        /// <summary>
        /// Gets the index of the left aligned format for cell values.
        /// </summary>
        protected int CellValueLeftAlignedFormatId
        {
            get
            {
                return cellValueLeftAlignedFormatId_;
            }
        }

        /// <summary>
        /// Gets the index of the right aligned format for cell values.
        /// </summary>
        protected int CellValueRightAlignedFormatId
        {
            get
            {
                return cellValueRightAlignedFormatId_;
            }
        }
    }
}
