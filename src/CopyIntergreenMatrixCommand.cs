namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to create a copy of an existing <see cref="IntergreenMatrix"/> with all its intergreen times.
    /// </summary>
    internal class CopyIntergreenMatrixCommand : ICommand
    {
        private SignalControl signalControl_;
        private int id_;
        private int origId_;

        private string description_;

        /// <summary>
        /// Create a new <see cref="CopyIntergreenMatrixCommand"/>.
        /// </summary>
        /// <param name="signalControl">The signal control holding the intergreen matrix.</param>
        /// <param name="configuration">The configuration (the copy takes the times as they are, so it needs nothing of it).</param>
        /// <param name="id">The id of the copy.</param>
        /// <param name="origId">The id of the intergreen matrix to copy.</param>
        public CopyIntergreenMatrixCommand(SignalControl signalControl, Configuration configuration, int id, int origId)
        {
            signalControl_ = signalControl;
            id_ = id;
            origId_ = origId;

            description_ = string.Format(Translator.Translate("Copy intergreen matrix {0} to the new intergreen matrix {1}."), origId_, id_);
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
            IntergreenMatrix copy = (IntergreenMatrix)signalControl_.GetIntergreenMatrix(origId_).Clone();
            copy.Id = id_;
            signalControl_.AddIntergreenMatrix(copy);
        }

        /// <summary>
        /// Undo this command.
        /// </summary>
        /// <param name="sender">The object telling this command to do something.</param>
        public void Undo(object sender)
        {
            signalControl_.RemoveIntergreenMatrix(id_);
        }

        /// <summary>
        /// Check if it is sensible to do this command: the original exists and the new id is not taken.
        /// </summary>
        /// <param name="sender">The object asking.</param>
        /// <returns>True if the command can be done.</returns>
        public bool Check(object sender)
        {
            return id_ > 0 && signalControl_.GetIntergreenMatrix(origId_) != null && signalControl_.GetIntergreenMatrix(id_) == null;
        }
    }
}
