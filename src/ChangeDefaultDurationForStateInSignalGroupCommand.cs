using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to change the default (minimum) duration of a signal state of a signal group. The interstage
    /// programs that need a longer cycle time for the new duration (and whose recalculation the user has
    /// confirmed) are recalculated; undo restores them.
    /// </summary>
    public class ChangeDefaultDurationForStateInSignalGroupCommand : ICommand
    {
        #region private stuff

        private SignalControl signalControl_;
        private Configuration configuration_;
        private UserConfiguration userConfiguration_;
        private int signalGroupId_;
        private int state_;
        private int duration_;
        private ICollection<int> interstagePrograms_;
        private string description_;

        private int? oldDuration_;
        // copies of the recalculated interstage programs before and after the first Do
        private List<InterstageProgram> before_;
        private List<InterstageProgram> after_;

        #endregion private stuff

        #region public interface

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeDefaultDurationForStateInSignalGroupCommand"/> class.
        /// </summary>
        /// <param name="signalControl">The signal control holding the signal group.</param>
        /// <param name="configuration">The configuration with the signal state sequences.</param>
        /// <param name="userConfiguration">The user configuration.</param>
        /// <param name="signalGroupId">The id of the signal group.</param>
        /// <param name="state">The signal state (display id).</param>
        /// <param name="duration">The new default duration in milliseconds.</param>
        /// <param name="interstagePrograms">The ids of the interstage programs to recalculate; null for none.</param>
        public ChangeDefaultDurationForStateInSignalGroupCommand(SignalControl signalControl, Configuration configuration,
            UserConfiguration userConfiguration, int signalGroupId, int state, int duration, ICollection<int> interstagePrograms)
        {
            signalControl_ = signalControl;
            configuration_ = configuration;
            userConfiguration_ = userConfiguration;
            signalGroupId_ = signalGroupId;
            state_ = state;
            duration_ = duration;
            interstagePrograms_ = interstagePrograms;

            description_ = String.Format(Translator.Translate("Change default duration in signal group {0}."), signalGroupId_);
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
            SignalGroup signalGroup = signalControl_.GetSignalGroup(signalGroupId_);
            if (after_ != null)
            {
                // redo: the state the first Do has computed
                signalGroup.SetDefaultSignalStateLength(state_, duration_);
                InterstageProgramCopies.Restore(signalControl_, after_);
                return;
            }

            int oldDuration;
            oldDuration_ = signalGroup.DefaultDurations.TryGetValue(state_, out oldDuration) ? (int?)oldDuration : null;
            before_ = InterstageProgramCopies.Copy(signalControl_, interstagePrograms_);

            signalGroup.SetDefaultSignalStateLength(state_, duration_);
            foreach (InterstageProgram copy in before_)
            {
                signalControl_.GetInterstageProgram(copy.Id).InitializeOptimal(signalControl_, configuration_, userConfiguration_);
            }

            after_ = InterstageProgramCopies.Copy(signalControl_, interstagePrograms_);
        }

        /// <summary>
        /// Undoes the command.
        /// </summary>
        /// <param name="sender">The object issuing the command.</param>
        public void Undo(object sender)
        {
            signalControl_.GetSignalGroup(signalGroupId_).SetDefaultSignalStateLength(state_, oldDuration_);
            InterstageProgramCopies.Restore(signalControl_, before_);
        }

        /// <summary>
        /// Checks the command's preconditions: the signal group exists and the duration is not negative.
        /// </summary>
        /// <param name="sender">The object issuing the command.</param>
        /// <returns><c>false</c> if the command can not be performed.</returns>
        public bool Check(object sender)
        {
            return signalControl_.GetSignalGroup(signalGroupId_) != null && duration_ >= 0;
        }

        #endregion public interface
    }
}
