using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to switch on or off whether the interstage programs of a signal control respect the minimum durations of the signal states.
    /// </summary>
    public class ChangeUsingMinDurationsCommand : ICommand
    {
        #region private stuff

        private SignalControl signalControl_;
        private bool value_;
        private string description_;

        #endregion private stuff

        #region public interface

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeUsingMinDurationsCommand"/> class.
        /// </summary>
        /// <param name="signalControl">The signal control to change.</param>
        /// <param name="value">True if the interstage programs respect the minimum durations.</param>
        public ChangeUsingMinDurationsCommand(SignalControl signalControl, bool value)
        {
            signalControl_ = signalControl;
            value_ = value;

            description_ = String.Format(Translator.Translate("Change the use of minimum durations in the interstages of signal control {0}."), signalControl_.Id);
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
            bool tmp = signalControl_.InterstagesUsingMinDurations;
            signalControl_.InterstagesUsingMinDurations = value_;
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
