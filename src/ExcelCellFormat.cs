namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// A cell format of an Excel workbook's style sheet: the indices of its border, fill and
    /// font styles in the workbook, and its horizontal alignment. A value type, so that a format
    /// can be changed and added to the workbook again as a further format; two formats with the
    /// same values are equal.
    /// </summary>
    public struct ExcelCellFormat
    {
        private int borderStyle_;
        private int fillStyle_;
        private int fontStyle_;
        private ExcelHorizontalAlignment alignment_;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelCellFormat"/> struct with general alignment.
        /// </summary>
        /// <param name="borderStyle">The index of the border style (<see cref="ExcelWorkbook.AddBorderStyle"/>).</param>
        /// <param name="fillStyle">The index of the fill style (<see cref="ExcelWorkbook.AddFillStyle"/>).</param>
        /// <param name="fontStyle">The index of the font style (<see cref="ExcelWorkbook.AddFontStyle"/>).</param>
        public ExcelCellFormat(int borderStyle, int fillStyle, int fontStyle)
        {
            borderStyle_ = borderStyle;
            fillStyle_ = fillStyle;
            fontStyle_ = fontStyle;
            alignment_ = ExcelHorizontalAlignment.General;
        }

        /// <summary>
        /// Gets or sets the index of the border style.
        /// </summary>
        public int BorderStyle
        {
            get
            {
                return borderStyle_;
            }
            set
            {
                borderStyle_ = value;
            }
        }

        /// <summary>
        /// Gets or sets the index of the fill style.
        /// </summary>
        public int FillStyle
        {
            get
            {
                return fillStyle_;
            }
            set
            {
                fillStyle_ = value;
            }
        }

        /// <summary>
        /// Gets or sets the index of the font style.
        /// </summary>
        public int FontStyle
        {
            get
            {
                return fontStyle_;
            }
            set
            {
                fontStyle_ = value;
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of the cell's content.
        /// </summary>
        public ExcelHorizontalAlignment Alignment
        {
            get
            {
                return alignment_;
            }
            set
            {
                alignment_ = value;
            }
        }

        /// <summary>
        /// Determines whether the given object is a cell format with the same values.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns><c>true</c> if the values are equal, otherwise <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is ExcelCellFormat))
            {
                return false;
            }
            ExcelCellFormat other = (ExcelCellFormat)obj;
            return borderStyle_ == other.borderStyle_ && fillStyle_ == other.fillStyle_
                && fontStyle_ == other.fontStyle_ && alignment_ == other.alignment_;
        }

        /// <summary>
        /// Gets the hash code of the cell format's values.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            int hash = borderStyle_;
            hash = hash * 31 + fillStyle_;
            hash = hash * 31 + fontStyle_;
            hash = hash * 31 + (int)alignment_;
            return hash;
        }
    }
}
