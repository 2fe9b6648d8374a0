/*
 * Changes the BALANCE settings of one signal group in a stage program: minimum, original and
 * maximum green, the delay weight and the notes. Do fetches the group's parameter by id and swaps
 * every stored value with the current one. After Do, the fields hold the previous values, and a
 * second Do puts them back; Undo just calls Do. Only the returned parameter object is changed, and
 * the program's collection of parameters stays as it was.
 */
using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command in order to change the BALANCE signal-group condition of a signal program.
    /// Do and Undo have the same call for getting the new state.
    /// </summary>
    class ChangeBalanceSignalGroupParameterCommand : ICommand
    {
        private StageProgram signalProgram_ = null;
        private int id_;
        private int newMinGreen_;
        private int newOrigGreen_;
        private int newMaxGreen_;
        private double newWeightDelay_;
        private string newNotes_;
        private string description_;

        public ChangeBalanceSignalGroupParameterCommand(StageProgram signalProgram
            , int signalGroupId
            , int newMinGreen
            , int newOrigGreen
            , int newMaxGreen
            , double newWeightDelay
            , string newNotes)
        {
            signalProgram_ = signalProgram;
            id_ = signalGroupId;
            newMinGreen_ = newMinGreen;
            newOrigGreen_ = newOrigGreen;
            newMaxGreen_ = newMaxGreen;
            newWeightDelay_ = newWeightDelay;
            newNotes_ = newNotes;

            description_
                = String.Format(Translator.DoBalanceTranslation(@"Change BALANCE signal group parameter of signal program {0} and signal group {1}.")
                              , signalProgram_.Id
                              , signalGroupId);
        }

        #region ICommand Members

        public string Description
        {
            get { return description_; }
        }

        /// <summary>
        /// Do and Undo must alternate, because two calls in a row return every field to the values
        /// it had before the first one.
        /// </summary>
        public void Do(object sender)
        {
            BalanceSignalGroupParameter parameter
                = signalProgram_.GetBalanceSignalGroupParameter(id_);

            // The -1 and -1.0 start values are overwritten before they are read; the temporaries
            // only carry each old value across its swap.
            int valueI = -1;
            double valueD = -1.0;

            // MinGreen
            valueI = parameter.BalMinGreen;
            parameter.BalMinGreen = newMinGreen_;
            newMinGreen_ = valueI;

            // OrigGreen
            valueI = parameter.BalOrigGreen;
            parameter.BalOrigGreen = newOrigGreen_; 
            newOrigGreen_ = valueI;

            // MaxGreen
            valueI = parameter.BalMaxGreen;
            parameter.BalMaxGreen = newMaxGreen_;
            newMaxGreen_ = valueI;

            // WeightDelay
            valueD = parameter.BalWeightDelay;
            // The weight is a double with its own temporary; passing it through the int temporary
            // would drop its fractional part.
            parameter.BalWeightDelay = newWeightDelay_;
            newWeightDelay_ = valueD;

            // Notes
            string valueS = parameter.Notes;
            parameter.Notes = newNotes_;
            newNotes_ = valueS;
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
