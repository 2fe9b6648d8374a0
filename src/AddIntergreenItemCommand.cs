namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to set the intergreen time from a clearing to an entering signal group in an
    /// <see cref="IntergreenMatrix"/> (adds the item or replaces the one there is).
    /// </summary>
    internal class AddIntergreenItemCommand : ICommand
    {
        private SignalControl signalControl_;
        private int intergreenMatrixId_;
        private IntergreenItem item_;
        private IntergreenItem oldItem_;

        private string description_;

        /// <summary>
        /// Create a new <see cref="AddIntergreenItemCommand"/>.
        /// </summary>
        /// <param name="signalControl">The signal control holding the intergreen matrix.</param>
        /// <param name="intergreenMatrixId">The id of the intergreen matrix.</param>
        /// <param name="clearingSg">The id of the clearing signal group.</param>
        /// <param name="enteringSg">The id of the entering signal group.</param>
        /// <param name="time">The intergreen time in milliseconds.</param>
        public AddIntergreenItemCommand(SignalControl signalControl, int intergreenMatrixId, int clearingSg, int enteringSg, int time)
        {
            signalControl_ = signalControl;
            intergreenMatrixId_ = intergreenMatrixId;
            item_ = new IntergreenItem(clearingSg, enteringSg, time);

            description_ = string.Format(Translator.Translate("Set the intergreen time from signal group {0} to signal group {1} in intergreen matrix {2}."),
                clearingSg, enteringSg, intergreenMatrixId_);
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
            oldItem_ = intergreenMatrix.GetItem(item_.ClearingSg, item_.EnteringSg);
            intergreenMatrix.AddItem(item_);
        }

        /// <summary>
        /// Undo this command.
        /// </summary>
        /// <param name="sender">The object telling this command to do something.</param>
        public void Undo(object sender)
        {
            IntergreenMatrix intergreenMatrix = signalControl_.GetIntergreenMatrix(intergreenMatrixId_);
            intergreenMatrix.RemoveItem(item_);
            if (oldItem_ != null)
            {
                intergreenMatrix.AddItem(oldItem_);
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
