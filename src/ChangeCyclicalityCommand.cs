using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command in order to toggle the cyclicality of a signal group.
    /// Do and Undo have the same call for getting the new state.
    /// </summary>
    class ChangeCyclicalityCommand : ICommand
    {
        private SignalControl signalControl_ = null;
        private StageProgram signalProgram_ = null;
        private int id_;
        private string description_;

        public ChangeCyclicalityCommand(SignalControl signalControl, StageProgram signalProgram, int signalGroupId)
        {
            signalControl_ = signalControl;
            signalProgram_ = signalProgram;
            id_ = signalGroupId;

            description_ 
                = String.Format(Translator.DoBalanceTranslation(@"Change cyclicality of signal group {0} in signal program {1}.")
                              , signalGroupId
                              , signalProgram_.Id);
        }

        #region ICommand Members

        public string Description
        {
            get { return description_; }
        }

        public void Do(object sender)
        {
            // Looked up again on each call, so Undo acts on whatever parameter is registered under
            // id_ at that time.
            EpicsSignalGroupParameter parameter
                = signalProgram_.GetEpicsSignalGroupParameter(id_);

            // Toggle, so Undo calling Do restores the flag; the recalculation below then runs for
            // the restored state too.
            parameter.Cyclical = !parameter.Cyclical;
            // Re-Calculate the stage lengths of intergreens of the signal groups
            // because of the EPICS mode of signal groups.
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
