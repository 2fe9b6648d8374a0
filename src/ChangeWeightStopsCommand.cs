using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command in order to change the weight of stops in a signal program.
    /// Do and Undo have the same call for getting the new state.
    /// </summary>
    class ChangeWeightStopsCommand : ICommand
    {
        private StageProgram signalProgram_ = null;
        private int weightStops_;
        private string description_;

        public ChangeWeightStopsCommand(StageProgram signalProgram, int weightStops)
        {
            signalProgram_ = signalProgram;
            weightStops_ = weightStops;
            // The description keeps the constructor's value, not the one swapped in by later
            // calls.
            description_ 
                = String.Format(Translator.DoBalanceTranslation(@"Change factor stops to {0} for signal program {1}")
                              , weightStops_ 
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
            // Example: weight 2, stored 4; after Do 4 is set and 2 is kept.
            int val = signalProgram_.WeightStops;
            signalProgram_.WeightStops = weightStops_;
            weightStops_ = val;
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
