using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to change the id and the name of an existing <see cref="IntergreenMatrix"/>. A new id is also
    /// taken over by the signal control's default intergreen matrix and the programs that use the matrix.
    /// </summary>
    internal class ChangeIntergreenMatrixCommand : ICommand
    {
        private SignalControl signalControl_;
        private int id_;
        private int newId_;
        private string newName_;

        private string description_;

        /// <summary>
        /// Create a new <see cref="ChangeIntergreenMatrixCommand"/>.
        /// </summary>
        /// <param name="signalControl">The signal control holding the intergreen matrix.</param>
        /// <param name="id">The current id of the intergreen matrix.</param>
        /// <param name="newId">The new id of the intergreen matrix.</param>
        /// <param name="newName">The new name of the intergreen matrix.</param>
        public ChangeIntergreenMatrixCommand(SignalControl signalControl, int id, int newId, string newName)
        {
            signalControl_ = signalControl;
            id_ = id;
            newId_ = newId;
            newName_ = newName;

            description_ = string.Format(Translator.Translate("Change intergreen matrix {0}."), id_);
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
        /// Check if it is sensible to do this command: the intergreen matrix exists and the new id is free.
        /// </summary>
        /// <param name="sender">The object asking.</param>
        /// <returns>True if the command can be done.</returns>
        public bool Check(object sender)
        {
            return id_ > 0 && newId_ > 0 && signalControl_.GetIntergreenMatrix(id_) != null &&
                (newId_ == id_ || signalControl_.GetIntergreenMatrix(newId_) == null);
        }

        /// <summary>
        /// Moves the intergreen matrix (and the references to it) from one id to the other and swaps the names.
        /// </summary>
        private void Change(int fromId, int toId)
        {
            IntergreenMatrix intergreenMatrix = signalControl_.GetIntergreenMatrix(fromId);
            if (fromId != toId)
            {
                signalControl_.RenameIntergreenMatrix(fromId, toId);
                if (signalControl_.DefaultIntergreenMatrix == fromId)
                {
                    signalControl_.DefaultIntergreenMatrix = toId;
                }
                List<BaseSignalProgram> programs = new List<BaseSignalProgram>(signalControl_.SignalPrograms);
                programs.AddRange(signalControl_.InterstagePrograms);
                foreach (BaseSignalProgram program in programs)
                {
                    if (program.Intergreens == fromId)
                    {
                        program.Intergreens = toId;
                    }
                }
            }

            string name = intergreenMatrix.Name;
            intergreenMatrix.Name = newName_;
            newName_ = name;
        }
    }
}
