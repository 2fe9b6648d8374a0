namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to remove the intergreen time from a clearing to an entering signal group from an
    /// <see cref="IntergreenMatrix"/> (nothing changes if there is none).
    /// </summary>
    internal class RemoveIntergreenItemCommand : ICommand
    {
        private SignalControl signalControl_;
        private int intergreenMatrixId_;
        private int clearingSg_;
        private int enteringSg_;
        private IntergreenItem oldItem_;

        private string description_;

        /// <summary>
        /// Create a new <see cref="RemoveIntergreenItemCommand"/>.
        /// </summary>
        /// <param name="signalControl">The signal control holding the intergreen matrix.</param>
        /// <param name="intergreenMatrixId">The id of the intergreen matrix.</param>
        /// <param name="clearingSg">The id of the clearing signal group.</param>
        /// <param name="enteringSg">The id of the entering signal group.</param>
        public RemoveIntergreenItemCommand(SignalControl signalControl, int intergreenMatrixId, int clearingSg, int enteringSg)
        {
            signalControl_ = signalControl;
            intergreenMatrixId_ = intergreenMatrixId;
            clearingSg_ = clearingSg;
            enteringSg_ = enteringSg;

            description_ = string.Format(Translator.Translate("Remove the intergreen time from signal group {0} to signal group {1} in intergreen matrix {2}."),
                clearingSg_, enteringSg_, intergreenMatrixId_);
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
            IntergreenMatrix intergreenMatrix = signalControl_.GetIntergreenMatrix(intergreenMatrixId_);
            oldItem_ = intergreenMatrix.GetItem(clearingSg_, enteringSg_);
            if (oldItem_ != null)
            {
                intergreenMatrix.RemoveItem(oldItem_);
            }
        }

        /// <summary>
        /// Undo this command.
        /// </summary>
        /// <param name="sender">The object telling this command to do something.</param>
        public void Undo(object sender)
        {
            if (oldItem_ != null)
            {
                signalControl_.GetIntergreenMatrix(intergreenMatrixId_).AddItem(oldItem_);
            }
        }

        /// <summary>
        /// Check if it is sensible to do this command: the intergreen matrix exists.
        /// </summary>
        /// <param name="sender">The object asking.</param>
        /// <returns>True if the command can be done.</returns>
        public bool Check(object sender)
        {
            return signalControl_.GetIntergreenMatrix(intergreenMatrixId_) != null;
        }
    }
}
