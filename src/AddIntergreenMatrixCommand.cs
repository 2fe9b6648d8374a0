namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to add a new, empty <see cref="IntergreenMatrix"/> to a <see cref="SignalControl"/>.
    /// </summary>
    internal class AddIntergreenMatrixCommand : ICommand
    {
        private SignalControl signalControl_;
        private int id_;
        private string name_;

        private string description_;

        /// <summary>
        /// Create a new <see cref="AddIntergreenMatrixCommand"/>.
        /// </summary>
        /// <param name="signalControl">The signal control to add the intergreen matrix to.</param>
        /// <param name="configuration">The configuration (a new matrix holds no intergreen times, so it needs nothing of it).</param>
        /// <param name="id">The id of the new intergreen matrix.</param>
        /// <param name="name">The name of the new intergreen matrix.</param>
        public AddIntergreenMatrixCommand(SignalControl signalControl, Configuration configuration, int id, string name)
        {
            signalControl_ = signalControl;
            id_ = id;
            name_ = name;

            description_ = string.Format(Translator.Translate("Create new intergreen matrix {0}."), id_);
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
            signalControl_.AddIntergreenMatrix(id_).Name = name_;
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
        /// Check if it is sensible to do this command: the id is not taken.
        /// </summary>
        /// <param name="sender">The object asking.</param>
        /// <returns>True if the command can be done.</returns>
        public bool Check(object sender)
        {
            return id_ > 0 && signalControl_.GetIntergreenMatrix(id_) == null;
        }
    }
}
