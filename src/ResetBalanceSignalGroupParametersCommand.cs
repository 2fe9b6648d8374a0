/*
 * Resets the BALANCE signal-group conditions of a stage program to defaults, for one column or
 * all, and brings the old values back on Undo. Do clones every current condition into a list and
 * then applies the defaults to the original object in place, so the program's collection keeps the
 * same members. Undo empties the program's collection, adds the clones back and discards the list,
 * so every Undo needs a Do before it.
 */
using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command in order to reset the BALANCE signal-group condition of a stage program.
    /// Do and Undo have the same call for getting the new state.
    /// </summary>
    class ResetBalanceSignalGroupParametersCommand : ICommand
    {
        private SignalControl signalControl_ = null;
        private StageProgram signalProgram_ = null;
        /// <summary>
        /// Passed unchanged to SetDefaultParameters; a negative value also selects the whole-set
        /// wording of the description.
        /// </summary>
        private int columnIndex_;
        private List<BalanceSignalGroupParameter> balanceSignalGroupParameters_ = null;
        private string description_;

        public ResetBalanceSignalGroupParametersCommand(SignalControl signalControl
                                                      , StageProgram signalProgram
                                                      , int columnIndex
                                                      , string headerText)
        {
            signalControl_ = signalControl;
            signalProgram_ = signalProgram;
            columnIndex_ = columnIndex;

            if (columnIndex < 0)
            {
                description_
                    = String.Format(Translator.DoBalanceTranslation(@"Reset BALANCE signal-group conditions of signal program {0}.")
                                  , signalProgram_.Id);
            }
            else
            {
                description_
                    = String.Format(Translator.DoBalanceTranslation(@"Reset '{0}' of BALANCE signal-group conditions of signal program {1}")
                                  , headerText
                                  , signalProgram_.Id);
            }
        }

        #region ICommand Members

        public string Description
        {
            get { return description_; }
        }

        /// <summary>
        /// Removes by id while looping over a copied list, so the program's collection is not
        /// iterated while it shrinks.
        /// </summary>
        private void ClearBalanceSignalGroupParameters()
        {
            List<BalanceSignalGroupParameter> parameters
                = new List<BalanceSignalGroupParameter>(signalProgram_.BalanceSignalGroupParameters);

            foreach (BalanceSignalGroupParameter parameter in parameters)
            {
                signalProgram_.RemoveBalanceSignalGroupParameter(parameter.Id);
            }
        }

        public void Do(object sender)
        {
            balanceSignalGroupParameters_ = new List<BalanceSignalGroupParameter>();

            // Remember all old parameters.
            foreach (BalanceSignalGroupParameter balanceSignalGroupParameter in signalProgram_.BalanceSignalGroupParameters)
            {
                // The clone is taken before the defaults are written; storing the object itself
                // would record the reset values instead of the old ones.
                balanceSignalGroupParameters_.Add((BalanceSignalGroupParameter)balanceSignalGroupParameter.Clone());

                // Now set the new parameters.
                balanceSignalGroupParameter.SetDefaultParameters(columnIndex_);
            }
        }

        public void Undo(object sender)
        {
            ClearBalanceSignalGroupParameters();

            foreach (BalanceSignalGroupParameter balanceSignalGroupParameter in balanceSignalGroupParameters_)
            {
                // After Undo, the program holds these clones, not the objects that Do reset in
                // place.
                signalProgram_.AddBalanceSignalGroupParameter(balanceSignalGroupParameter);
            }

            balanceSignalGroupParameters_ = null;
        }

        public bool Check(object sender)
        {
            return true;
        }

        #endregion
    }
}
