namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to change an item of a <see cref="DailySignalProgramList"/>: its start time and its signal program.
    /// </summary>
    internal class ChangeDailySignalProgramListItemCommand : ICommand
    {
        private SignalControl signalControl_;
        private int dailySignalProgramListId_;
        private int time_;
        private DailySignalProgramListItem newItem_;
        private DailySignalProgramListItem oldItem_;

        private string description_;

        /// <summary>
        /// Create a new <see cref="ChangeDailySignalProgramListItemCommand"/>.
        /// </summary>
        /// <param name="signalControl">The signal control holding the list.</param>
        /// <param name="dailySignalProgramListId">The id of the list.</param>
        /// <param name="time">The current start time of the item in milliseconds after midnight.</param>
        /// <param name="newItem">The item that takes its place (new start time and signal program).</param>
        public ChangeDailySignalProgramListItemCommand(SignalControl signalControl, int dailySignalProgramListId, int time, DailySignalProgramListItem newItem)
        {
            signalControl_ = signalControl;
            dailySignalProgramListId_ = dailySignalProgramListId;
            time_ = time;
            newItem_ = newItem;

            description_ = string.Format(Translator.Translate("Change the time {0} in daily signal program list {1}."),
                new DailySignalProgramListItem(time_, 0).TimeString, dailySignalProgramListId_);
        }

        /// <summary>
        /// Get the description of this command.
        /// </summary>
        public string Description
        {
            get { return description_; }
        }

        /// <summary>
        /// Execute this command.
        /// </summary>
        /// <param name="sender">The object telling this command to do something.</param>
        public void Do(object sender)
        {
            DailySignalProgramList dailySignalProgramList = signalControl_.GetDailySignalProgramList(dailySignalProgramListId_);
            oldItem_ = dailySignalProgramList.GetItem(time_);
            dailySignalProgramList.RemoveItem(time_);
            dailySignalProgramList.AddItem(newItem_);
        }

        /// <summary>
        /// Undo this command.
        /// </summary>
        /// <param name="sender">The object telling this command to do something.</param>
        public void Undo(object sender)
        {
            DailySignalProgramList dailySignalProgramList = signalControl_.GetDailySignalProgramList(dailySignalProgramListId_);
            dailySignalProgramList.RemoveItem(newItem_.Time);
            dailySignalProgramList.AddItem(oldItem_);
        }

        /// <summary>
        /// Check if it is sensible to do this command: the list has an item at the time and no other item
        /// at the new time.
        /// </summary>
        /// <param name="sender">The object asking.</param>
        /// <returns>True if the command can be done.</returns>
        public bool Check(object sender)
        {
            DailySignalProgramList dailySignalProgramList = signalControl_.GetDailySignalProgramList(dailySignalProgramListId_);
            return dailySignalProgramList != null && dailySignalProgramList.ContainsTime(time_) &&
                (newItem_.Time == time_ || !dailySignalProgramList.ContainsTime(newItem_.Time));
        }
    }
}
