using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command in order to change the EPICS maximum red time of a signal group in a stage program.
    /// Do and Undo have the same call for getting the new state.
    /// </summary>
    class ChangeEpicsMaxRedCommand : ICommand
    {
        private StageProgram signalProgram_ = null;
        private int id_;
        private int newEpicsMaxRed_;
        private string description_;

        public ChangeEpicsMaxRedCommand(StageProgram signalProgram
            , int signalGroupId
            , int epicsMaxRed)
        {
            signalProgram_ = signalProgram;
            id_ = signalGroupId;
            newEpicsMaxRed_ = epicsMaxRed;
            description_
                = String.Format(Translator.DoBalanceTranslation(@"Change maximum red time of signal group {0} in signal program {1}.")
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
            // The stored value and the current one are swapped, so the same call serves as Undo.
            // Example: max red 60, stored 80; after Do 80 is set and 60 is kept for Undo.
            EpicsSignalGroupParameter parameter
                = signalProgram_.GetEpicsSignalGroupParameter(id_);

            // No cycle recalculation follows this change.
            int valueI = parameter.EpicsMaxRed;
            parameter.EpicsMaxRed = newEpicsMaxRed_;
            newEpicsMaxRed_ = valueI;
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
