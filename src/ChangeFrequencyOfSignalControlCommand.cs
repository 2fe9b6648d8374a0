using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to change the controller frequency of a signal control. The configuration takes the
    /// frequency too, as it rounds all times to the controller steps.
    /// </summary>
    public class ChangeFrequencyOfSignalControlCommand : ICommand
    {
        #region private stuff

        private SignalControl signalControl_;
        private Configuration configuration_;
        private int frequency_;
        private int configurationFrequency_;
        private string description_;

        #endregion private stuff

        #region public interface

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeFrequencyOfSignalControlCommand"/> class.
        /// </summary>
        /// <param name="signalControl">The signal control to change.</param>
        /// <param name="configuration">The configuration whose frequency follows the signal control's.</param>
        /// <param name="frequency">The new controller frequency in Hz.</param>
        public ChangeFrequencyOfSignalControlCommand(SignalControl signalControl, Configuration configuration, int frequency)
        {
            signalControl_ = signalControl;
            configuration_ = configuration;
            frequency_ = frequency;
            configurationFrequency_ = frequency;

            description_ = String.Format(Translator.Translate("Change frequency of signal control {0} to {1}."), signalControl_.Id, frequency);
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
            Swap();
        }

        /// <summary>
        /// Undoes the command.
        /// </summary>
        /// <param name="sender">The object issuing the command.</param>
        public void Undo(object sender)
        {
            Swap();
        }

        /// <summary>
        /// Checks the command's preconditions.
        /// </summary>
        /// <param name="sender">The object issuing the command.</param>
        /// <returns><c>false</c> if the command can not be performed.</returns>
        public bool Check(object sender)
        {
            return frequency_ > 0;
        }

        #endregion public interface

        private void Swap()
        {
            int tmp = signalControl_.Frequency;
            signalControl_.Frequency = frequency_;
            frequency_ = tmp;

            tmp = configuration_.Frequency;
            configuration_.Frequency = configurationFrequency_;
            configurationFrequency_ = tmp;
        }
    }
}
