/*
 * Toggles whether one interstage of a stage program is active and then recomputes the program's
 * complete EPICS cycles from the signal control. Do reads the current activation state each time
 * and flips it, so Undo simply runs Do again. The two keep each other's effect only while they
 * alternate.
 */
using System;

namespace DRAVOLIA.Vision.Vissig
{
    class ChangeEpicsInterstageActivationCommand : ICommand
    {
        private SignalControl signalControl_ = null;
        private StageProgram signalProgram_ = null;
        private int id_;
        private string description_;

        public ChangeEpicsInterstageActivationCommand(SignalControl signalControl
            , StageProgram signalProgram
            , int interstageId)
        {
            signalControl_ = signalControl;
            signalProgram_ = signalProgram;
            id_ = interstageId;

            description_
                = String.Format(Translator.DoBalanceTranslation(@"Change activation of interstage {0} in signal program {1}.")
                              , interstageId
                              , signalProgram_.Id);
        }

        #region ICommand Members

        public string Description
        {
            get { return description_; }
        }

        public void Do(object sender)
        {
            if (signalProgram_.GetInterstageActivation(id_))
            {
                signalProgram_.DeactivateInterstage(id_);
            }
            else
            {
                signalProgram_.ActivateInterstage(id_);
            }
            // Both branches reach this recalculation, so the cycles are rebuilt for the new
            // activation state either way.
            signalProgram_.CalculateCompleteEpicsCycles(signalControl_);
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
