using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to remove an existing <see cref="IntergreenMatrix"/>. The signal control's default intergreen
    /// matrix and the programs that use the matrix are left without one (id 0); undo gives it back to them.
    /// </summary>
    internal class RemoveIntergreenMatrixCommand : ICommand
    {
        private SignalControl signalControl_;
        private int id_;
        private IntergreenMatrix intergreenMatrix_;
        private bool wasDefault_;
        private List<BaseSignalProgram> programsUsingMatrix_;

        private string description_;

        /// <summary>
        /// Create a new <see cref="RemoveIntergreenMatrixCommand"/>.
        /// </summary>
        /// <param name="signalControl">The signal control to remove the intergreen matrix from.</param>
        /// <param name="id">The id of the intergreen matrix.</param>
        public RemoveIntergreenMatrixCommand(SignalControl signalControl, int id)
        {
            signalControl_ = signalControl;
            id_ = id;
            intergreenMatrix_ = signalControl_.GetIntergreenMatrix(id_);

            description_ = string.Format(Translator.Translate("Remove intergreen matrix {0}."), id_);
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
            wasDefault_ = signalControl_.DefaultIntergreenMatrix == id_;
            if (wasDefault_)
            {
                signalControl_.DefaultIntergreenMatrix = 0;
            }

            programsUsingMatrix_ = new List<BaseSignalProgram>();
            List<BaseSignalProgram> programs = new List<BaseSignalProgram>(signalControl_.SignalPrograms);
            programs.AddRange(signalControl_.InterstagePrograms);
            foreach (BaseSignalProgram program in programs)
            {
                if (program.Intergreens == id_)
                {
                    program.Intergreens = 0;
                    programsUsingMatrix_.Add(program);
                }
            }

            signalControl_.RemoveIntergreenMatrix(id_);
        }

        /// <summary>
        /// Undo this command.
        /// </summary>
        /// <param name="sender">The object telling this command to do something.</param>
        public void Undo(object sender)
        {
            signalControl_.AddIntergreenMatrix(intergreenMatrix_);
            foreach (BaseSignalProgram program in programsUsingMatrix_)
            {
                program.Intergreens = id_;
            }
            if (wasDefault_)
            {
                signalControl_.DefaultIntergreenMatrix = id_;
            }
        }

        /// <summary>
        /// Check if it is sensible to do this command: the intergreen matrix exists.
        /// </summary>
        /// <param name="sender">The object asking.</param>
        /// <returns>True if the command can be done.</returns>
        public bool Check(object sender)
        {
            return intergreenMatrix_ != null && signalControl_.GetIntergreenMatrix(id_) == intergreenMatrix_;
        }
    }
}
