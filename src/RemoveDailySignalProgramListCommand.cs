namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to remove an existing <see cref="DailySignalProgramList"/>.
    /// </summary>
    internal class RemoveDailySignalProgramListCommand : ICommand
    {
        private SignalControl signalControl_;
        private int id_;
        private DailySignalProgramList dailySignalProgramList_;

        private string description_;

        /// <summary>
        /// Create a new <see cref="RemoveDailySignalProgramListCommand"/>.
        /// </summary>
        /// <param name="signalControl">The signal control to remove the list from.</param>
        /// <param name="id">The id of the list.</param>
        public RemoveDailySignalProgramListCommand(SignalControl signalControl, int id)
        {
            signalControl_ = signalControl;
            id_ = id;
            dailySignalProgramList_ = signalControl_.GetDailySignalProgramList(id_);

            description_ = string.Format(Translator.Translate("Remove daily signal program list {0}."), id_);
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
            signalControl_.RemoveDailySignalProgramList(id_);
        }

        /// <summary>
        /// Undo this command.
        /// </summary>
        /// <param name="sender">The object telling this command to do something.</param>
        public void Undo(object sender)
        {
            signalControl_.AddDailySignalProgramList(dailySignalProgramList_);
        }

        /// <summary>
        /// Check if it is sensible to do this command: the list exists.
        /// </summary>
        /// <param name="sender">The object asking.</param>
        /// <returns>True if the command can be done.</returns>
        public bool Check(object sender)
        {
            return dailySignalProgramList_ != null && signalControl_.GetDailySignalProgramList(id_) == dailySignalProgramList_;
        }
    }
}
