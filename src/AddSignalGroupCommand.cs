using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to add a new signal group to a signal control. Every stage gets the activation
    /// <see cref="StageActivation.Unknown"/> for it, every signal program a program for it and every
    /// stage program its EPICS and BALANCE parameters.
    /// </summary>
    public class AddSignalGroupCommand : ICommand
    {
        #region private stuff

        private SignalControl signalControl_;
        private Configuration configuration_;
        private UserConfiguration userConfiguration_;
        private int id_;
        private string name_;
        private int sequenceId_;
        private bool startGreenAsNormalFirstSignalGroup_;
        private string description_;

        // what the first Do has created, added again on redo
        private SignalGroup signalGroup_;
        private SignalGroupProgramParts parts_ = new SignalGroupProgramParts();

        #endregion private stuff

        #region public interface

        /// <summary>
        /// Initializes a new instance of the <see cref="AddSignalGroupCommand"/> class.
        /// </summary>
        /// <param name="signalControl">The signal control to add the signal group to.</param>
        /// <param name="configuration">The configuration with the signal state sequences.</param>
        /// <param name="userConfiguration">The user configuration (licence).</param>
        /// <param name="id">The id of the new signal group.</param>
        /// <param name="name">The name of the new signal group.</param>
        /// <param name="sequenceId">The id of the default signal state sequence of the new signal group.</param>
        /// <param name="startGreenAsNormalFirstSignalGroup">True if the signal group's program in each signal
        /// program starts with its open states at second 0 (as the default program of a first signal group);
        /// false if it is placed into the times free of intergreen conflicts.</param>
        public AddSignalGroupCommand(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration,
            int id, string name, int sequenceId, bool startGreenAsNormalFirstSignalGroup)
        {
            signalControl_ = signalControl;
            configuration_ = configuration;
            userConfiguration_ = userConfiguration;
            id_ = id;
            name_ = name;
            sequenceId_ = sequenceId;
            startGreenAsNormalFirstSignalGroup_ = startGreenAsNormalFirstSignalGroup;

            description_ = String.Format(Translator.Translate("Create new signal group {0}."), id_);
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
            if (signalGroup_ != null)
            {
                // redo: the objects created before
                signalControl_.AddSignalGroup(signalGroup_);
                parts_.AddToPrograms();
                return;
            }

            signalGroup_ = new SignalGroup(id_, true);
            signalGroup_.Name = name_;
            signalGroup_.DefaultSignalSequence = sequenceId_;
            signalControl_.AddSignalGroup(signalGroup_);

            bool isEpicsMode = userConfiguration_.License.IsPackageType(PackageType.Epics);
            SignalStateSequence sequence = configuration_.GetSignalStateSequence(sequenceId_);
            foreach (SignalGroupBasedSignalProgram program in signalControl_.SignalPrograms)
            {
                BaseSignalGroupProgram signalGroupProgram = program.AddSignalGroupProgram(id_, signalControl_, configuration_);
                parts_.Add(program, signalGroupProgram);

                StageProgram stageProgram = program as StageProgram;
                if (stageProgram != null)
                {
                    // the program of a stage program follows its interstages
                    EpicsSignalGroupParameter epicsParameter = stageProgram.AddEpicsSignalGroupParameter(signalGroup_, signalControl_, configuration_, isEpicsMode);
                    if (epicsParameter != null)
                    {
                        parts_.Add(stageProgram, epicsParameter);
                    }
                    BalanceSignalGroupParameter balanceParameter = stageProgram.AddBalanceSignalGroupParameter(signalGroup_, signalControl_, configuration_, isEpicsMode);
                    if (balanceParameter != null)
                    {
                        parts_.Add(stageProgram, balanceParameter);
                    }
                    continue;
                }

                signalGroupProgram.SignalSequence = sequenceId_;
                if (startGreenAsNormalFirstSignalGroup_)
                {
                    signalGroupProgram.InitializeDefault(signalControl_, configuration_, sequence);
                }
                else
                {
                    IntergreenMatrix intergreens = signalControl_.GetIntergreenMatrix(program.Intergreens);
                    signalGroupProgram.InitializeOptimal(signalControl_, configuration_, sequence,
                        program.GetReserveTimes(configuration_, intergreens, id_));
                }
            }
        }

        /// <summary>
        /// Undoes the command.
        /// </summary>
        /// <param name="sender">The object issuing the command.</param>
        public void Undo(object sender)
        {
            parts_.RemoveFromPrograms(id_);
            foreach (Stage stage in signalControl_.Stages)
            {
                stage.RemoveSignalGroupActivation(id_);
            }
            signalControl_.RemoveSignalGroup(id_);
        }

        /// <summary>
        /// Checks the command's preconditions: the id is free and the signal state sequence is known.
        /// </summary>
        /// <param name="sender">The object issuing the command.</param>
        /// <returns><c>false</c> if the command can not be performed.</returns>
        public bool Check(object sender)
        {
            return id_ > 0 && signalControl_.GetSignalGroup(id_) == null && configuration_.GetSignalStateSequence(sequenceId_) != null;
        }

        #endregion public interface
    }
}
