namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to add a new, empty <see cref="DailySignalProgramList"/> to a <see cref="SignalControl"/>.
    /// </summary>
    internal class AddDailySignalProgramListCommand : ICommand
    {
        private SignalControl signalControl_;
        private int id_;
        private string name_;

        private string description_;

        /// <summary>
        /// Create a new <see cref="AddDailySignalProgramListCommand"/>.
        /// </summary>
        /// <param name="signalControl">The signal control to add the list to.</param>
        /// <param name="configuration">The configuration (a new list holds no items, so it needs nothing of it).</param>
        /// <param name="id">The id of the new list (signal programs and daily signal program lists share the ids).</param>
        /// <param name="name">The name of the new list.</param>
        public AddDailySignalProgramListCommand(SignalControl signalControl, Configuration configuration, int id, string name)
        {
            signalControl_ = signalControl;
            id_ = id;
            name_ = name;

            description_ = string.Format(Translator.Translate("Create new daily signal program list {0}."), id_);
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
            signalControl_.AddDailySignalProgramList(id_).Name = name_;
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
        /// Check if it is sensible to do this command: neither a list nor a signal program has the id.
        /// </summary>
        /// <param name="sender">The object asking.</param>
        /// <returns>True if the command can be done.</returns>
        public bool Check(object sender)
        {
            return id_ > 0 && signalControl_.GetDailySignalProgramList(id_) == null && signalControl_.GetSignalProgram(id_) == null;
        }
    }
}
