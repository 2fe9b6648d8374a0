using System;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// signal second event args.
    /// </summary>
    public class SecondEventArgs : EventArgs
    {
        #region private variables
        /// <summary>
        /// Both values are stored exactly as passed; the second is not range-checked and the status
        /// may be null or empty.
        /// </summary>
        private int second_;
        private string status_;
        #endregion
        #region construction / destruction
        /// <summary>
        /// Constructor of second event args.
        /// </summary>
        /// <param name="second">Current second in signal cycle time.</param>
        /// <param name="status">Additional state string (e.g. countdown values).</param>
        public SecondEventArgs(int second, string status)
        {
            // The public setters let handlers overwrite either value after construction.
            status_ = status;
            second_ = second;
        }
        #endregion
        #region properties

        /// <summary>
        /// Gets and sets the current second in signal cycle time.
        /// </summary>
        public int Second
        {
            get { return second_; }
            set { second_ = value; }
        }

        /// <summary>
        /// Gets and sets the additional state string (e.g. countdown values).
        /// </summary>
        public string Status
        {
            get { return status_; }
            set { status_ = value; }
        }
        #endregion
    }
}
