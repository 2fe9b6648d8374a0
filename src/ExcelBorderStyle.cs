namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// A border of an Excel workbook's style sheet: the sides of a cell that have a thin line.
    /// Two border styles with the same sides are equal.
    /// </summary>
    public class ExcelBorderStyle
    {
        private ExcelCellBorders borders_;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelBorderStyle"/> class.
        /// </summary>
        /// <param name="borders">The sides of the cell that have a line.</param>
        public ExcelBorderStyle(ExcelCellBorders borders)
        {
            borders_ = borders;
        }

        /// <summary>
        /// Gets the sides of the cell that have a line.
        /// </summary>
        public ExcelCellBorders Borders
        {
            get
            {
                return borders_;
            }
        }

        /// <summary>
        /// Determines whether the given object is a border style with the same sides.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns><c>true</c> if the sides are equal, otherwise <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            ExcelBorderStyle other = obj as ExcelBorderStyle;
            return other != null && borders_ == other.borders_;
        }

        /// <summary>
        /// Gets the hash code of the sides.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            return (int)borders_;
        }
    }
}
