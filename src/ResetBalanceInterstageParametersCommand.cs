/*
 * Resets the BALANCE interstage conditions of a stage program, either one column of values or all
 * of them, and restores them on Undo. Do stores clones of all current conditions in a dictionary
 * keyed by id and then removes every condition from the program. For a column index of -2, the
 * program regenerates the full set from the signal control and configuration, and notes are
 * carried over by id. For any other index, the original objects get defaults for that column and
 * are added back. Undo replaces the program's contents with the clones and discards them.
 */
using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command in order to reset the BALANCE interstage conditions of a signal program.
    /// Do and Undo have the same call for getting the new state.
    /// </summary>
    class ResetBalanceInterstageParametersCommand : ICommand
    {
        private SignalControl signalControl_ = null;
        private Configuration configuration_ = null;
        private StageProgram signalProgram_ = null;
        /// <summary>
        /// A negative index selects the whole-set wording of the description. In Do, -2 selects
        /// full regeneration, and every other value is passed to SetDefaultParameters.
        /// </summary>
        private int columnIndex_;
        private Dictionary<int, BalanceInterstageParameter> balanceInterstageParameters_ = null;
        private string description_;

        public ResetBalanceInterstageParametersCommand(SignalControl signalControl
                                                     , Configuration configuration
                                                     , StageProgram signalProgram
                                                     , int columnIndex
                                                     , string headerText)
        {
            signalControl_ = signalControl;
            configuration_ = configuration;
            signalProgram_ = signalProgram;
            columnIndex_ = columnIndex;

            if (columnIndex < 0)
            {
                description_
                    = String.Format(Translator.DoBalanceTranslation(@"Reset BALANCE interstage parameters of signal program {0}.")
                                  , signalProgram_.Id);
            }
            else
            {
                description_
                    = String.Format(Translator.DoBalanceTranslation(@"Reset '{0}' of BALANCE interstage parameters of signal program {1}")
                                  , headerText 
                                  , signalProgram_.Id);
            }
        }

        #region ICommand Members

        public string Description
        {
            get { return description_; }
        }

        public void Do(object sender)
        {
            // The list is copied first so the loops below never iterate the program's own
            // collection while entries are removed from it and added to it.
            List<BalanceInterstageParameter> balanceInterstageParameters
                = new List<BalanceInterstageParameter>(signalProgram_.BalanceInterstageParameters);

            // Remove all old defined parameters.
            foreach (BalanceInterstageParameter parameter in balanceInterstageParameters)
            {
                signalProgram_.RemoveBalanceInterstageParameter(parameter.Id);
            }

            balanceInterstageParameters_ = new Dictionary<int, BalanceInterstageParameter>();

            // Set default parameters if demanded.
            foreach (BalanceInterstageParameter parameter in balanceInterstageParameters)
            {
                // Remember the old defined parameters.
                balanceInterstageParameters_.Add(parameter.Id
                                               , (BalanceInterstageParameter) parameter.Clone());

                // For any index other than -2, the original object gets the defaults and goes back
                // into the program, while the clone stays untouched for Undo. Ids must be unique,
                // since Dictionary.Add throws on a duplicate key.
                if (columnIndex_ != -2)
                {
                    parameter.SetDefaultParameters(columnIndex_);
                    signalProgram_.AddBalanceInterstageParameter(parameter);
                }
            }

            // With -2, the old objects are not re-added. The program builds a new complete set,
            // and only conditions whose id also existed before get their notes copied from the
            // snapshot; new ids keep whatever notes the program gave them.
            if ( columnIndex_ == -2)
            {
                // Add all possible parameters.
                signalProgram_.AddBalanceInterstageParameters(signalControl_
                                                            , configuration_
                                                            , true);

                // Notes may survive as a convention.
                foreach (BalanceInterstageParameter parameter in signalProgram_.BalanceInterstageParameters)
                {
                    if (balanceInterstageParameters_.ContainsKey(parameter.Id))
                    {
                        parameter.Notes = balanceInterstageParameters_[parameter.Id].Notes;
                    }
                }
            }
        }

        public void Undo(object sender)
        {
            // Remove all changed parameters.
            List<BalanceInterstageParameter> balanceInterstageParameters
                = new List<BalanceInterstageParameter>(signalProgram_.BalanceInterstageParameters);

            foreach (BalanceInterstageParameter parameter in balanceInterstageParameters)
            {
                signalProgram_.RemoveBalanceInterstageParameter(parameter.Id);
            }

            // Add all remembered ones.
            foreach (BalanceInterstageParameter parameter in balanceInterstageParameters_.Values)
            {
                // The program ends up holding the clones, not the objects that were in it before
                // Do.
                signalProgram_.AddBalanceInterstageParameter(parameter);
            }

            // Each Undo needs a Do before it, because Do builds a fresh snapshot every time and
            // Undo clears it here.
            balanceInterstageParameters_ = null;
        }

        public bool Check(object sender)
        {
            return true;
        }

        #endregion
    }
}
