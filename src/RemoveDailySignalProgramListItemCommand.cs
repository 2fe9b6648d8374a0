namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to remove the item at a time of day from a <see cref="DailySignalProgramList"/>.
    /// </summary>
    internal class RemoveDailySignalProgramListItemCommand : ICommand
    {
        private SignalControl signalControl_;
        private int dailySignalProgramListId_;
        private int time_;
        private DailySignalProgramListItem item_;

        private string description_;

        /// <summary>
        /// Create a new <see cref="RemoveDailySignalProgramListItemCommand"/>.
        /// </summary>
        /// <param name="signalControl">The signal control holding the list.</param>
        /// <param name="dailySignalProgramListId">The id of the list.</param>
        /// <param name="time">The start time of the item in milliseconds after midnight.</param>
        public RemoveDailySignalProgramListItemCommand(SignalControl signalControl, int dailySignalProgramListId, int time)
        {
            signalControl_ = signalControl;
            dailySignalProgramListId_ = dailySignalProgramListId;
            time_ = time;

            description_ = string.Format(Translator.Translate("Remove the time {0} from daily signal program list {1}."),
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
            item_ = dailySignalProgramList.GetItem(time_);
            dailySignalProgramList.RemoveItem(time_);
        }

        /// <summary>
        /// Undo this command.
        /// </summary>
        /// <param name="sender">The object telling this command to do something.</param>
        public void Undo(object sender)
        {
            signalControl_.GetDailySignalProgramList(dailySignalProgramListId_).AddItem(item_);
        }

        /// <summary>
        /// Check if it is sensible to do this command: the list has an item at the time.
        /// </summary>
        /// <param name="sender">The object asking.</param>
        /// <returns>True if the command can be done.</returns>
        public bool Check(object sender)
        {
            DailySignalProgramList dailySignalProgramList = signalControl_.GetDailySignalProgramList(dailySignalProgramListId_);
            return dailySignalProgramList != null && dailySignalProgramList.ContainsTime(time_);
        }
    }
}
