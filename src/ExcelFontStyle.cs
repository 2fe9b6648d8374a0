using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// A font of an Excel workbook's style sheet. Two font styles with the same values are equal,
    /// so that the workbook stores each font once.
    /// </summary>
    public class ExcelFontStyle
    {
        private string font_;
        private float size_;
        private Color color_;
        private bool bold_;
        private bool italic_;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelFontStyle"/> class.
        /// </summary>
        /// <param name="font">The name of the font.</param>
        /// <param name="size">The size of the font in points.</param>
        /// <param name="color">The color of the text.</param>
        /// <param name="bold">If set to <c>true</c>, the text is bold.</param>
        /// <param name="italic">If set to <c>true</c>, the text is italic.</param>
        public ExcelFontStyle(string font, float size, Color color, bool bold, bool italic)
        {
            font_ = font;
            size_ = size;
            color_ = color;
            bold_ = bold;
            italic_ = italic;
        }

        /// <summary>
        /// Gets the name of the font.
        /// </summary>
        public string Font
        {
            get
            {
                return font_;
            }
        }

        /// <summary>
        /// Gets the size of the font in points.
        /// </summary>
        public float Size
        {
            get
            {
                return size_;
            }
        }

        /// <summary>
        /// Gets the color of the text.
        /// </summary>
        public Color Color
        {
            get
            {
                return color_;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the text is bold.
        /// </summary>
        public bool Bold
        {
            get
            {
                return bold_;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the text is italic.
        /// </summary>
        public bool Italic
        {
            get
            {
                return italic_;
            }
        }

        /// <summary>
        /// Determines whether the given object is a font style with the same values.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns><c>true</c> if the values are equal, otherwise <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            ExcelFontStyle other = obj as ExcelFontStyle;
            if (other == null)
            {
                return false;
            }
            return font_ == other.font_ && size_ == other.size_ && color_ == other.color_
                && bold_ == other.bold_ && italic_ == other.italic_;
        }

        /// <summary>
        /// Gets the hash code of the font style's values.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            int hash = font_ == null ? 0 : font_.GetHashCode();
            hash = hash * 31 + size_.GetHashCode();
            hash = hash * 31 + color_.GetHashCode();
            hash = hash * 31 + (bold_ ? 1 : 0);
            hash = hash * 31 + (italic_ ? 1 : 0);
            return hash;
        }
    }
}
