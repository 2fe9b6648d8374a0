/*
 * Resets the EPICS stage parameters of a stage program to defaults, either one column, the
 * preferred intervals, or all of them, and restores the previous state on Undo. Do first clones
 * every current stage parameter. For a whole reset or column 5, it then runs the program's
 * pre-validation step and sets every minimum length to 0. Finally, each parameter sets its
 * defaults for the column. Undo removes all stage parameters by id, adds the clones back and
 * discards them.
 */
using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command in order to reset the EPICS stage parameters of a stage program.
    /// Do and Undo have the same call for getting the new state.
    /// </summary>
    class ResetEpicsStageParametersCommand : ICommand
    {
        private SignalControl signalControl_ = null;
        private StageProgram signalProgram_ = null;
        /// <summary>
        /// A negative value means all columns and 15 selects the preferred-interval description;
        /// any other value is named by headerText. The value goes unchanged to
        /// SetDefaultParameters.
        /// </summary>
        private int columnIndex_;
        private List<EpicsStageParameter> epicsStageParameters_ = null;
        private string description_;

        public ResetEpicsStageParametersCommand(SignalControl signalControl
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
                    = String.Format(Translator.DoBalanceTranslation(@"Reset EPICS stage parameters of signal program {0}.")
                                  , signalProgram_.Id);
            }
            else if (columnIndex == 15)
            {
                description_
                    = String.Format(Translator.DoBalanceTranslation(@"Reset preferred intervals of EPICS stage parameters of signal program {0}.")
                                  , signalProgram_.Id);
            }
            else
            {
                description_
                    = String.Format(Translator.DoBalanceTranslation(@"Reset '{0}' of EPICS stage parameters of signal program {1}")
                                  , headerText
                                  , signalProgram_.Id);
            }
        }

        #region ICommand Members

        public string Description
        {
            get { return description_; }
        }

        private void ClearEpicsStageParameters()
        {
            List<EpicsStageParameter> parameters
                = new List<EpicsStageParameter>(signalProgram_.EpicsStageParameters);

            foreach (EpicsStageParameter parameter in parameters)
            {
                signalProgram_.RemoveEpicsStageParameter(parameter.Id);
            }
        }

        public void Do(object sender)
        {
            epicsStageParameters_ = new List<EpicsStageParameter>();

            // Remember all old parameters (before the minimum lengths are set to 0).
            foreach (EpicsStageParameter epicsStageParameter in signalProgram_.EpicsStageParameters)
            {
                // The snapshot is complete before any zeroing, so Undo brings back the real
                // minimum lengths rather than 0.
                epicsStageParameters_.Add((EpicsStageParameter) epicsStageParameter.Clone());
            }

            // Special case minimum lengths: Otherwise the epics stage parameters might not
            // be reset correctly.
            if (columnIndex_ < 0
                || columnIndex_ == 5)
            {
                // For already known reason all values are set
                // to 0.
                signalProgram_.BeforeValidatingEpicsStageParameters();

                // All minimum lengths reach 0 in this separate pass before the defaults loop
                // starts, so no stage receives its defaults while another still has its old
                // minimum.
                foreach (EpicsStageParameter parameter in signalProgram_.EpicsStageParameters)
                {
                    parameter.MinimumLength = 0;
                }
            }
         
            // The defaults go into the live objects after the optional zeroing; the clones in the
            // snapshot are not touched.
            foreach (EpicsStageParameter epicsStageParameter in signalProgram_.EpicsStageParameters)
            {
                // Now set the new parameters.
                epicsStageParameter.SetDefaultParameters(true
                                                       , columnIndex_);
            }
        }

        public void Undo(object sender)
        {
            ClearEpicsStageParameters();

            foreach (EpicsStageParameter epicsStageParameter in epicsStageParameters_)
            {
                // The clones become the program's parameters and replace the objects that Do
                // changed.
                signalProgram_.AddEpicsStageParameter(epicsStageParameter);
            }

            // Every Undo needs a Do before it, because Do rebuilds this snapshot on each call.
            epicsStageParameters_ = null;
        }

        public bool Check(object sender)
        {
            return true;
        }

        #endregion
    }
}
