using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// A fill of an Excel workbook's style sheet: a solid fill of the given color, or no fill
    /// for <see cref="System.Drawing.Color.Empty"/>. Two fill styles with the same color are equal.
    /// </summary>
    public class ExcelFillStyle
    {
        private Color color_;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelFillStyle"/> class.
        /// </summary>
        /// <param name="color">The fill color; <see cref="System.Drawing.Color.Empty"/> for no fill.</param>
        public ExcelFillStyle(Color color)
        {
            color_ = color;
        }

        /// <summary>
        /// Gets the fill color.
        /// </summary>
        public Color Color
        {
            get
            {
                return color_;
            }
        }

        /// <summary>
        /// Determines whether the given object is a fill style with the same color.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns><c>true</c> if the colors are equal, otherwise <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            ExcelFillStyle other = obj as ExcelFillStyle;
            return other != null && color_ == other.color_;
        }

        /// <summary>
        /// Gets the hash code of the fill color.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            return color_.GetHashCode();
        }
    }
}
