namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to change the id, the name and the notes of an existing <see cref="DailySignalProgramList"/>.
    /// </summary>
    internal class ChangeDailySignalProgramListCommand : ICommand
    {
        private SignalControl signalControl_;
        private int id_;
        private int newId_;
        private string newName_;
        private string newNotes_;

        private string description_;

        /// <summary>
        /// Create a new <see cref="ChangeDailySignalProgramListCommand"/>.
        /// </summary>
        /// <param name="signalControl">The signal control holding the list.</param>
        /// <param name="id">The current id of the list.</param>
        /// <param name="newId">The new id of the list.</param>
        /// <param name="newName">The new name of the list.</param>
        /// <param name="newNotes">The new notes of the list.</param>
        public ChangeDailySignalProgramListCommand(SignalControl signalControl, int id, int newId, string newName, string newNotes)
        {
            signalControl_ = signalControl;
            id_ = id;
            newId_ = newId;
            newName_ = newName;
            newNotes_ = newNotes;

            description_ = string.Format(Translator.Translate("Change daily signal program list {0}."), id_);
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
            Change(id_, newId_);
        }

        /// <summary>
        /// Undo this command.
        /// </summary>
        /// <param name="sender">The object telling this command to do something.</param>
        public void Undo(object sender)
        {
            Change(newId_, id_);
        }

        /// <summary>
        /// Check if it is sensible to do this command: the list exists and neither another list nor a
        /// signal program has the new id.
        /// </summary>
        /// <param name="sender">The object asking.</param>
        /// <returns>True if the command can be done.</returns>
        public bool Check(object sender)
        {
            return id_ > 0 && newId_ > 0 && signalControl_.GetDailySignalProgramList(id_) != null &&
                (newId_ == id_ || (signalControl_.GetDailySignalProgramList(newId_) == null && signalControl_.GetSignalProgram(newId_) == null));
        }

        /// <summary>
        /// Moves the list from one id to the other and swaps name and notes.
        /// </summary>
        private void Change(int fromId, int toId)
        {
            DailySignalProgramList dailySignalProgramList = signalControl_.GetDailySignalProgramList(fromId);
            if (fromId != toId)
            {
                signalControl_.RenameDailySignalProgramList(fromId, toId);
            }

            string temporary = dailySignalProgramList.Name;
            dailySignalProgramList.Name = newName_;
            newName_ = temporary;

            temporary = dailySignalProgramList.Notes;
            dailySignalProgramList.Notes = newNotes_;
            newNotes_ = temporary;
        }
    }
}
