using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// The event arguments used for validating a new start time of an item of a daily signal program list.
    /// Is set to "canceled" when the time may not be used (e.g. another item starts at it).
    /// </summary>
    public class DailySignalProgramItemTimeValidatingEventArgs : EventArgs
    {
        private int time_;
        private bool cancel_;

        /// <summary>
        /// Creates the event arguments.
        /// </summary>
        /// <param name="time">The new start time in milliseconds after midnight.</param>
        public DailySignalProgramItemTimeValidatingEventArgs(int time)
        {
            time_ = time;
        }

        /// <summary>
        /// The new start time in milliseconds after midnight.
        /// </summary>
        public int Time
        {
            get { return time_; }
        }

        /// <summary>
        /// True if the time may not be used.
        /// </summary>
        public bool Cancel
        {
            get { return cancel_; }
            set { cancel_ = value; }
        }
    }
}
