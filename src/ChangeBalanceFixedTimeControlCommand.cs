using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command in order to toggle the BALANCE frame signal plan following mode of a stage program
    /// Do and Undo have the same call for getting the new state.
    /// </summary>
    class ChangeBalanceFixedTimeControlCommand : ICommand
    {
        private StageProgram signalProgram_ = null;
        private string description_;

        public ChangeBalanceFixedTimeControlCommand(StageProgram signalProgram)
        {
            signalProgram_ = signalProgram;

            description_
                = String.Format(Translator.DoBalanceTranslation(@"Change EPICS following exactly the BALANCE frame signal plan in signal program {0}.")
                              , signalProgram_.Id);
        }

        #region ICommand Members

        public string Description
        {
            get { return description_; }
        }

        /// <summary>
        /// Toggle with no stored state, so Undo calling Do restores the flag only if nothing else
        /// changed it in between.
        /// </summary>
        public void Do(object sender)
        {
            signalProgram_.BalanceFixedTimeControl = !signalProgram_.BalanceFixedTimeControl;
        }

        public void Undo(object sender)
        {
            // The same as Do.
            Do(sender);
        }

        public bool Check(object sender)
        {
            // No precondition: the toggle is always applicable.
            return true;
        }

        #endregion
    }
}
