namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to create a copy of an existing <see cref="DailySignalProgramList"/> with all its items.
    /// </summary>
    internal class CopyDailySignalProgramListCommand : ICommand
    {
        private SignalControl signalControl_;
        private int id_;
        private int origId_;

        private string description_;

        /// <summary>
        /// Create a new <see cref="CopyDailySignalProgramListCommand"/>.
        /// </summary>
        /// <param name="signalControl">The signal control holding the list.</param>
        /// <param name="configuration">The configuration (the copy takes the items as they are, so it needs nothing of it).</param>
        /// <param name="id">The id of the copy.</param>
        /// <param name="origId">The id of the list to copy.</param>
        public CopyDailySignalProgramListCommand(SignalControl signalControl, Configuration configuration, int id, int origId)
        {
            signalControl_ = signalControl;
            id_ = id;
            origId_ = origId;

            description_ = string.Format(Translator.Translate("Copy daily signal program list {0} to the new daily signal program list {1}."), origId_, id_);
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
            DailySignalProgramList copy = (DailySignalProgramList)signalControl_.GetDailySignalProgramList(origId_).Clone();
            copy.Id = id_;
            signalControl_.AddDailySignalProgramList(copy);
        }

        /// <summary>
        /// Undo this command.
        /// </summary>
        /// <param name="sender">The object telling this command to do something.</param>
        public void Undo(object sender)
        {
            signalControl_.RemoveDailySignalProgramList(id_);
        }

        /// <summary>
        /// Check if it is sensible to do this command: the original exists and neither a list nor a signal
        /// program has the new id.
        /// </summary>
        /// <param name="sender">The object asking.</param>
        /// <returns>True if the command can be done.</returns>
        public bool Check(object sender)
        {
            return id_ > 0 && signalControl_.GetDailySignalProgramList(origId_) != null &&
                signalControl_.GetDailySignalProgramList(id_) == null && signalControl_.GetSignalProgram(id_) == null;
        }
    }
}
