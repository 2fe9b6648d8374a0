using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// The event arguments naming an item of a daily signal program list and its row in the grid.
    /// </summary>
    public class DailySignalProgramItemRowEventArgs : EventArgs
    {
        private DailySignalProgramListItem object_;
        private int rowIndex_;

        /// <summary>
        /// Creates the event arguments.
        /// </summary>
        /// <param name="item">The item (as it was before a change).</param>
        /// <param name="rowIndex">The index of its row; -1 if the row is gone.</param>
        public DailySignalProgramItemRowEventArgs(DailySignalProgramListItem item, int rowIndex)
        {
            object_ = item;
            rowIndex_ = rowIndex;
        }

        /// <summary>
        /// The item (as it was before a change).
        /// </summary>
        public DailySignalProgramListItem Object
        {
            get { return object_; }
        }

        /// <summary>
        /// The index of the item's row; -1 if the row is gone.
        /// </summary>
        public int RowIndex
        {
            get { return rowIndex_; }
        }
    }
}
