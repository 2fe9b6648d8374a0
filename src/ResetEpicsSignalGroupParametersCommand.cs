/*
 * Resets the EPICS maximum red time of every signal group in a stage program to the program's
 * cycle time and can restore the earlier values. Do clones each signal-group parameter into a list
 * and then overwrites the maximum red time in place, leaving the other fields as they were. Undo
 * removes the program's signal-group parameters by id, adds the clones back and discards the list.
 */
using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command in order to reset the EPICS maximum red times of a stage program.
    /// Do and Undo have the same call for getting the new state.
    /// </summary>
    class ResetEpicsSignalGroupParametersCommand : ICommand
    {
        private StageProgram signalProgram_ = null;
        private List<EpicsSignalGroupParameter> epicsSignalGroupParameters_ = null;
        private string description_;

        public ResetEpicsSignalGroupParametersCommand(StageProgram signalProgram)
        {
            signalProgram_ = signalProgram;

            description_
                = String.Format(Translator.DoBalanceTranslation(@"Reset EPICS maximum Red times of signal program {0}.")
                              , signalProgram_.Id);
        }

        #region ICommand Members

        public string Description
        {
            get { return description_; }
        }

        private void ClearEpicsSignalGroupParameters()
        {
            List<EpicsSignalGroupParameter> parameters
                = new List<EpicsSignalGroupParameter>(signalProgram_.EpicsSignalGroupParameters);

            foreach (EpicsSignalGroupParameter parameter in parameters)
            {
                signalProgram_.RemoveEpicsSignalGroupParameter(parameter.Id);
            }
        }

        public void Do(object sender)
        {
            epicsSignalGroupParameters_ = new List<EpicsSignalGroupParameter>();

            // Remember all old parameters.
            foreach (EpicsSignalGroupParameter epicsSignalGroupParameter in signalProgram_.EpicsSignalGroupParameters)
            {
                // The clone is taken before the write, so it keeps the old value. For example,
                // with a cycle time of 90 and a stored maximum red of 40, the snapshot keeps 40
                // and the live parameter becomes 90.
                epicsSignalGroupParameters_.Add((EpicsSignalGroupParameter) epicsSignalGroupParameter.Clone());

                // Now set the new parameters.
                epicsSignalGroupParameter.EpicsMaxRed
                    = signalProgram_.CycleTime;
            }
        }

        public void Undo(object sender)
        {
            ClearEpicsSignalGroupParameters();

            foreach (EpicsSignalGroupParameter epicsSignalGroupParameter in epicsSignalGroupParameters_)
            {
                signalProgram_.AddEpicsSignalGroupParameter(epicsSignalGroupParameter);
            }

            // Every Undo needs a Do before it; Do rebuilds this list on each call.
            epicsSignalGroupParameters_ = null;
        }

        public bool Check(object sender)
        {
            return true;
        }

        #endregion
    }
}
