using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command in order to change the EPICS control of a given signal group.
    /// Do and Undo have the same call for getting the new state.
    /// </summary>
    class ChangeSignalGroupUnderEpicsControlCommand : ICommand
    {
        private SignalControl signalControl_ = null;
        private SignalGroup signalGroup_ = null;
        private string description_;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="signalControl">Signal control holding the stage programs.</param>
        /// <param name="signalGroup">Signal group of interest.</param>
        public ChangeSignalGroupUnderEpicsControlCommand(SignalControl signalControl
                                                       , SignalGroup signalGroup
                                                       )
        {
            signalControl_ = signalControl;
            signalGroup_ = signalGroup;

            description_
                = String.Format(Translator.DoBalanceTranslation(@"Change signal group {0} under EPICS control.")
                              , signalGroup_.Id);
        }

        #region ICommand Members

        public string Description
        {
            get { return description_; }
        }

        /// <summary>
        /// The flag belongs to the signal group, not to one stage program, so every stage program
        /// of the signal control is recalculated.
        /// </summary>
        public void Do(object sender)
        {
            // Toggle, so Undo calling Do restores the flag and recalculates every program again.
            signalGroup_.UnderEpicsControl = !signalGroup_.UnderEpicsControl;

            foreach (StageProgram sp in signalControl_.StagePrograms())
            {
                sp.CalculateCompleteEpicsCycles(signalControl_);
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
