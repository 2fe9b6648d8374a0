using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command in order to change the weight of BALANCE variable in a signal program.
    /// Do and Undo have the same call for getting the new state.
    /// </summary>
    class ChangeWeightBalanceCommand : ICommand
    {
        private StageProgram signalProgram_ = null;
        private int weightBalance_;
        private string description_;

        public ChangeWeightBalanceCommand(StageProgram signalProgram, int weightBalance)
        {
            signalProgram_ = signalProgram;
            weightBalance_ = weightBalance;
            // The description keeps the constructor's value, not the one swapped in by later
            // calls.
            description_ 
                = String.Format(Translator.DoBalanceTranslation(@"Change BALANCE weight to {0} for signal program {1}")
                              , weightBalance_ 
                              , signalProgram_.Id);
        }

        #region ICommand Members

        public string Description
        {
            get { return description_; }
        }

        public void Do(object sender)
        {
            // After Do the field holds the previous weight, so the next call (Undo) restores it.
            // Example: weight 3, stored 5; after Do 5 is set and 3 is kept.
            int val = signalProgram_.WeightBalance;
            signalProgram_.WeightBalance = weightBalance_;
            weightBalance_ = val;
        }

        public void Undo(object sender)
        {
            // The same as Do.
            Do(sender);
        }

        public bool Check(object sender)
        {
            return true;
        }

        #endregion
    }
}
