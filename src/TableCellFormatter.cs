using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// A cell formatter for worksheets holding tables: besides the aligned formats for cell values it
    /// adds a format for row headers (bold, left aligned) and for column headers (bold, centered,
    /// light gray fill) to the workbook.
    /// </summary>
    public class TableCellFormatter : ExcelCellAlignmentFormatter
    {
        private int rowHeaderCellFormatId_;
        private int colHeaderCellFormatId_;

        /// <summary>
        /// Initializes a new instance of the <see cref="TableCellFormatter"/> class.
        /// </summary>
        /// <param name="workbook">The workbook to add the cell formats to.</param>
        public TableCellFormatter(ExcelWorkbook workbook)
            : base(workbook)
        {
            int borderStyleId = workbook.AddBorderStyle(new ExcelBorderStyle(ExcelCellBorders.None));
            int emptyFillStyleId = workbook.AddFillStyle(new ExcelFillStyle(Color.Empty));
            int grayFillStyleId = workbook.AddFillStyle(new ExcelFillStyle(Color.LightGray));
            int boldFontStyleId = workbook.AddFontStyle(new ExcelFontStyle("Arial", 10, Color.Black, true, false));

            ExcelCellFormat rowHeaderCellFormat = new ExcelCellFormat(borderStyleId, emptyFillStyleId, boldFontStyleId);
            rowHeaderCellFormat.Alignment = ExcelHorizontalAlignment.Left;
            rowHeaderCellFormatId_ = workbook.AddCellFormat(rowHeaderCellFormat);

            ExcelCellFormat colHeaderCellFormat = new ExcelCellFormat(borderStyleId, grayFillStyleId, boldFontStyleId);
            colHeaderCellFormat.Alignment = ExcelHorizontalAlignment.Center;
            colHeaderCellFormatId_ = workbook.AddCellFormat(colHeaderCellFormat);
        }

        /// <summary>
        /// Gets the index of the format for row headers (the first column of a table and the titles).
        /// </summary>
        protected int RowHeaderCellFormatId
        {
            get
            {
                return rowHeaderCellFormatId_;
            }
        }

        /// <summary>
        /// Gets the index of the format for column headers.
        /// </summary>
        protected int ColHeaderCellFormatId
        {
            get
            {
                return colHeaderCellFormatId_;
            }
        }
    }
}
