/*
 * Changes the EPICS parameters of one stage in a stage program: earliest start, latest end,
 * minimum and maximum length, preferred start and end, the two costs and the notes. Do looks up
 * the stage's parameter and swaps each stored value with the current one. The fields therefore
 * always hold the values the next Do will write, and Undo is simply another Do. When the maximum
 * length really changes, the program's too-short EPICS cycles are recalculated against the signal
 * control.
 */
using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command in order to change the EPICS stage parameter of a stage program.
    /// Do and Undo have the same call for getting the new state.
    /// </summary>
    class ChangeEpicsStageParameterCommand : ICommand
    {
        private SignalControl signalControl_ = null;
        private StageProgram signalProgram_ = null;
        /// <summary>
        /// Stage id used to find the parameter. It is never swapped, so Do and Undo always edit the
        /// same stage.
        /// </summary>
        private int id_;
        private int newEarliestStart_;
        private int newLatestEnd_;
        private int newMinimumLength_;
        private int newMaximumLength_;
        private int newPreferredStart_;
        private int newPreferredEnd_;
        private int newCostPreferred_;
        private int newCostNonPreferred_;
        private string newNotes_;
        private string description_;

        public ChangeEpicsStageParameterCommand(SignalControl signalControl
            , StageProgram signalProgram
            , int stageId
            , int newEarliestStart
            , int newLatestEnd
            , int newMinimumLength
            , int newMaximumLength
            , int newPreferredStart
            , int newPreferredEnd
            , int newCostPreferred
            , int newCostNonPreferred
            , string newNotes)
        {
            signalControl_ = signalControl;
            signalProgram_ = signalProgram;
            id_ = stageId;
            newEarliestStart_ = newEarliestStart;
            newLatestEnd_ = newLatestEnd;
            newMinimumLength_ = newMinimumLength;
            newMaximumLength_ = newMaximumLength;
            newPreferredStart_ = newPreferredStart;
            newPreferredEnd_ = newPreferredEnd;
            newCostPreferred_ = newCostPreferred;
            newCostNonPreferred_ = newCostNonPreferred;
            newNotes_ = newNotes;

            description_ 
                = String.Format(Translator.DoBalanceTranslation(@"Change EPICS stage parameter of signal program {0} and stage {1}.")
                              , signalProgram_.Id
                              , stageId);
        }

        #region ICommand Members

        public string Description
        {
            get { return description_; }
        }

        /// <summary>
        /// All fields are written before the optional recalculation at the end, so that calculation
        /// sees the complete new set of values.
        /// </summary>
        public void Do(object sender)
        {
            EpicsStageParameter parameter
                = signalProgram_.GetEpicsStageParameter(id_);

            // valueI carries each old value while the new one is written; its -1 start value is
            // never read.
            int valueI = -1;

            // Earliest start
            valueI = parameter.EarliestStart; 
            parameter.EarliestStart = newEarliestStart_; 
            newEarliestStart_ = valueI;

            // Latest end
            valueI = parameter.LatestEnd;
            parameter.LatestEnd = newLatestEnd_;
            newLatestEnd_ = valueI;

            // Minimum length
            valueI = parameter.MinimumLength;
            parameter.MinimumLength = newMinimumLength_;
            newMinimumLength_ = valueI;

            // Maximum length
            valueI = parameter.MaximumLength;
            parameter.MaximumLength = newMaximumLength_;            
            newMaximumLength_ = valueI;

            // Preferred start
            valueI = parameter.PreferredStart;
            parameter.PreferredStart = newPreferredStart_;
            newPreferredStart_ = valueI;

            // Preferred end
            valueI = parameter.PreferredEnd;
            parameter.PreferredEnd = newPreferredEnd_;
            newPreferredEnd_ = valueI;

            // Cost preferred
            valueI = parameter.CostPreferred;
            parameter.CostPreferred = newCostPreferred_;
            newCostPreferred_ = valueI;

            // Cost non-preferred
            valueI = parameter.CostNonPreferred;
            parameter.CostNonPreferred = newCostNonPreferred_;
            newCostNonPreferred_ = valueI;

            // Notes
            string valueS = parameter.Notes;
            parameter.Notes = newNotes_;
            newNotes_ = valueS;

            // After the swap, newMaximumLength_ holds the previous maximum, so this test compares
            // old with new. With old 40 and new 60, the test is 60 != 40 and the cycles are
            // recalculated; if both are 40, the call is skipped. The reverse Do sees the same pair
            // swapped and recalculates as well.
            if (parameter.MaximumLength != newMaximumLength_)
            {
                signalProgram_.CalculateCompleteButTooShortEpicsCycles(signalControl_);
            }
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
