namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// An entry of the shared string table of an Excel workbook: the index of the string
    /// in the table and how often the string is used in the workbook's cells.
    /// </summary>
    public class ExcelStringFormat
    {
        private int id_;
        private int count_;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelStringFormat"/> class.
        /// </summary>
        /// <param name="id">The index of the string in the shared string table.</param>
        public ExcelStringFormat(int id)
        {
            id_ = id;
            count_ = 0;
        }

        /// <summary>
        /// Gets the index of the string in the shared string table.
        /// </summary>
        public int Id
        {
            get
            {
                return id_;
            }
        }

        /// <summary>
        /// Gets or sets how often the string is used in the workbook.
        /// </summary>
        public int Count
        {
            get
            {
                return count_;
            }
            set
            {
                count_ = value;
            }
        }
    }
}
