using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to change the EPICS log level of a signal control.
    /// </summary>
    public class ChangeEpicsLogLevelCommand : ICommand
    {
        #region private stuff

        private SignalControl signalControl_;
        private int value_;
        private string description_;

        #endregion private stuff

        #region public interface

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeEpicsLogLevelCommand"/> class.
        /// </summary>
        /// <param name="signalControl">The signal control to change.</param>
        /// <param name="value">The new log level (0 - no logs ... 4 - all logs).</param>
        public ChangeEpicsLogLevelCommand(SignalControl signalControl, int value)
        {
            signalControl_ = signalControl;
            value_ = value;

            description_ = String.Format(Translator.DoBalanceTranslation("Change EPICS log level of signal control {0}."), signalControl_.Id);
        }

        /// <summary>
        /// Provides an informal description of the command.
        /// </summary>
        public string Description { get { return description_; } }

        /// <summary>
        /// Performs the command.
        /// </summary>
        /// <param name="sender">The object issuing the command.</param>
        public void Do(object sender)
        {
            int tmp = signalControl_.EpicsLogLevel;
            signalControl_.EpicsLogLevel = value_;
            value_ = tmp;
        }

        /// <summary>
        /// Undoes the command.
        /// </summary>
        /// <param name="sender">The object issuing the command.</param>
        public void Undo(object sender)
        {
            Do(sender);
        }

        /// <summary>
        /// Checks the command's preconditions.
        /// </summary>
        /// <param name="sender">The object issuing the command.</param>
        /// <returns><c>false</c> if the command can not be performed.</returns>
        public bool Check(object sender)
        {
            return true;
        }

        #endregion public interface
    }
}
