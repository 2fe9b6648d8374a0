using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to change the default signal state sequence of a signal group. The interstage programs that
    /// need a longer cycle time for the new sequence (and whose recalculation the user has confirmed) take the
    /// sequence for the signal group and are recalculated; undo restores them.
    /// </summary>
    public class ChangeDefaultSignalStateSequenceInSignalGroupCommand : ICommand
    {
        #region private stuff

        private SignalControl signalControl_;
        private Configuration configuration_;
        private UserConfiguration userConfiguration_;
        private int signalGroupId_;
        private int sequenceId_;
        private ICollection<int> interstagePrograms_;
        private string description_;

        private int oldSequenceId_;
        // copies of the recalculated interstage programs before and after the first Do
        private List<InterstageProgram> before_;
        private List<InterstageProgram> after_;

        #endregion private stuff

        #region public interface

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeDefaultSignalStateSequenceInSignalGroupCommand"/> class.
        /// </summary>
        /// <param name="signalControl">The signal control holding the signal group.</param>
        /// <param name="configuration">The configuration with the signal state sequences.</param>
        /// <param name="userConfiguration">The user configuration.</param>
        /// <param name="signalGroupId">The id of the signal group.</param>
        /// <param name="sequenceId">The id of the new default signal state sequence.</param>
        /// <param name="interstagePrograms">The ids of the interstage programs to recalculate; null for none.</param>
        public ChangeDefaultSignalStateSequenceInSignalGroupCommand(SignalControl signalControl, Configuration configuration,
            UserConfiguration userConfiguration, int signalGroupId, int sequenceId, ICollection<int> interstagePrograms)
        {
            signalControl_ = signalControl;
            configuration_ = configuration;
            userConfiguration_ = userConfiguration;
            signalGroupId_ = signalGroupId;
            sequenceId_ = sequenceId;
            interstagePrograms_ = interstagePrograms;

            description_ = String.Format(Translator.Translate("Change default sequence of signal group {0}."), signalGroupId_);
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
                signalGroup.DefaultSignalSequence = sequenceId_;
                InterstageProgramCopies.Restore(signalControl_, after_);
                return;
            }

            oldSequenceId_ = signalGroup.DefaultSignalSequence;
            before_ = InterstageProgramCopies.Copy(signalControl_, interstagePrograms_);

            signalGroup.DefaultSignalSequence = sequenceId_;
            foreach (InterstageProgram copy in before_)
            {
                InterstageProgram program = signalControl_.GetInterstageProgram(copy.Id);
                BaseSignalGroupProgram signalGroupProgram = program.GetSignalGroupProgram(signalGroupId_);
                if (signalGroupProgram != null)
                {
                    signalGroupProgram.SignalSequence = sequenceId_;
                }
                program.InitializeOptimal(signalControl_, configuration_, userConfiguration_);
            }

            after_ = InterstageProgramCopies.Copy(signalControl_, interstagePrograms_);
        }

        /// <summary>
        /// Undoes the command.
        /// </summary>
        /// <param name="sender">The object issuing the command.</param>
        public void Undo(object sender)
        {
            signalControl_.GetSignalGroup(signalGroupId_).DefaultSignalSequence = oldSequenceId_;
            InterstageProgramCopies.Restore(signalControl_, before_);
        }

        /// <summary>
        /// Checks the command's preconditions: the signal group and the sequence exist.
        /// </summary>
        /// <param name="sender">The object issuing the command.</param>
        /// <returns><c>false</c> if the command can not be performed.</returns>
        public bool Check(object sender)
        {
            return signalControl_.GetSignalGroup(signalGroupId_) != null && configuration_.GetSignalStateSequence(sequenceId_) != null;
        }

        #endregion public interface
    }
}
