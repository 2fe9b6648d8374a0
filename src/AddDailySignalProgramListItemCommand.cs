namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to add an item to a <see cref="DailySignalProgramList"/>: a signal program that runs from a time of day on.
    /// </summary>
    internal class AddDailySignalProgramListItemCommand : ICommand
    {
        private SignalControl signalControl_;
        private int dailySignalProgramListId_;
        private int time_;
        private int signalProgramId_;

        private string description_;

        /// <summary>
        /// Create a new <see cref="AddDailySignalProgramListItemCommand"/>.
        /// </summary>
        /// <param name="signalControl">The signal control holding the list.</param>
        /// <param name="dailySignalProgramListId">The id of the list.</param>
        /// <param name="time">The start time of the item in milliseconds after midnight.</param>
        /// <param name="signalProgramId">The id of the signal program (0: none).</param>
        public AddDailySignalProgramListItemCommand(SignalControl signalControl, int dailySignalProgramListId, int time, int signalProgramId)
        {
            signalControl_ = signalControl;
            dailySignalProgramListId_ = dailySignalProgramListId;
            time_ = time;
            signalProgramId_ = signalProgramId;

            description_ = string.Format(Translator.Translate("Add the time {0} to daily signal program list {1}."),
                new DailySignalProgramListItem(time_, signalProgramId_).TimeString, dailySignalProgramListId_);
        }

        /// <summary>
        /// The start time of the new item in milliseconds after midnight.
        /// </summary>
        public int Time
        {
            get { return time_; }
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
            signalControl_.GetDailySignalProgramList(dailySignalProgramListId_).AddItem(new DailySignalProgramListItem(time_, signalProgramId_));
        }

        /// <summary>
        /// Undo this command.
        /// </summary>
        /// <param name="sender">The object telling this command to do something.</param>
        public void Undo(object sender)
        {
            signalControl_.GetDailySignalProgramList(dailySignalProgramListId_).RemoveItem(time_);
        }

        /// <summary>
        /// Check if it is sensible to do this command: the list exists and has no item at the time.
        /// </summary>
        /// <param name="sender">The object asking.</param>
        /// <returns>True if the command can be done.</returns>
        public bool Check(object sender)
        {
            DailySignalProgramList dailySignalProgramList = signalControl_.GetDailySignalProgramList(dailySignalProgramListId_);
            return dailySignalProgramList != null && !dailySignalProgramList.ContainsTime(time_);
        }
    }
}
