using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// The event arguments used for creating a new item of a daily signal program list in the grid.
    /// </summary>
    public class CreateDailySignalProgramItemEventArgs : EventArgs
    {
        private DailySignalProgramListItem object_;

        /// <summary>
        /// The created item. Value has to be set by the event handler.
        /// </summary>
        public DailySignalProgramListItem Object
        {
            get { return object_; }
            set { object_ = value; }
        }
    }
}
