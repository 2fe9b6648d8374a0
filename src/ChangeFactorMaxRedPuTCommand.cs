using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command in order to change the weight of the factor Maximum Red PuT variable in a signal program.
    /// Do and Undo have the same call for getting the new state.
    /// </summary>
    class ChangeFactorMaxRedPuTCommand : ICommand
    {
        private StageProgram signalProgram_ = null;
        private double factorMaxRedPuT_;
        private string description_;

        public ChangeFactorMaxRedPuTCommand(StageProgram signalProgram, double factorMaxRedPuT)
        {
            signalProgram_ = signalProgram;
            factorMaxRedPuT_ = factorMaxRedPuT;
            // The description keeps the constructor's value; it is not updated after Do swaps the
            // field.
            description_ 
                = String.Format(Translator.DoBalanceTranslation(@"Change factor Maximum Red PuT to {0} for signal program {1}")
                              , factorMaxRedPuT_ 
                              , signalProgram_.Id);
        }

        #region ICommand Members

        public string Description
        {
            get { return description_; }
        }

        /// <summary>
        /// After Do the field holds the previous factor, so the next call (Undo) restores it.
        /// Example: factor 1.0, stored 2.5; after Do 2.5 is set and 1.0 is kept.
        /// </summary>
        public void Do(object sender)
        {
            double val = signalProgram_.FactorMaxRedPuT;
            signalProgram_.FactorMaxRedPuT = factorMaxRedPuT_;
            factorMaxRedPuT_ = val;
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
