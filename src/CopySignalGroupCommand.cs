using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to create a copy of an existing signal group under a new id. The copy takes the original's
    /// properties, EPICS demands (under unused demand ids), programs in the signal programs and EPICS and
    /// BALANCE parameters in the stage programs; the stages give it the activation <see cref="StageActivation.Unknown"/>.
    /// </summary>
    public class CopySignalGroupCommand : ICommand
    {
        #region private stuff

        private SignalControl signalControl_;
        private Configuration configuration_;
        private int id_;
        private int origId_;
        private string description_;

        // what the first Do has created, added again on redo
        private SignalGroup signalGroup_;
        private SignalGroupProgramParts parts_ = new SignalGroupProgramParts();

        #endregion private stuff

        #region public interface

        /// <summary>
        /// Initializes a new instance of the <see cref="CopySignalGroupCommand"/> class.
        /// </summary>
        /// <param name="signalControl">The signal control holding the signal group.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="id">The id of the copy.</param>
        /// <param name="origId">The id of the signal group to copy.</param>
        public CopySignalGroupCommand(SignalControl signalControl, Configuration configuration, int id, int origId)
        {
            signalControl_ = signalControl;
            configuration_ = configuration;
            id_ = id;
            origId_ = origId;

            description_ = String.Format(Translator.Translate("Copy signal group {0} to the new signal group {1}."), origId_, id_);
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

            signalGroup_ = (SignalGroup)signalControl_.GetSignalGroup(origId_).Clone();
            signalGroup_.Id = id_;
            signalControl_.AddSignalGroup(signalGroup_);

            // the demand ids are unique over all signal groups
            foreach (EpicsBaseDemand demand in new List<EpicsBaseDemand>(signalGroup_.EpicsDemands))
            {
                signalGroup_.RenameEpicsDemand(demand.Id, signalControl_.GetUnusedDemandNumber());
            }

            foreach (SignalGroupBasedSignalProgram program in signalControl_.SignalPrograms)
            {
                StageProgram stageProgram = program as StageProgram;
                if (stageProgram != null)
                {
                    // the program of a stage program follows its interstages
                    BaseSignalGroupProgram stageSignalGroupProgram = stageProgram.AddSignalGroupProgram(id_, signalControl_, configuration_);
                    parts_.Add(stageProgram, stageSignalGroupProgram);

                    EpicsSignalGroupParameter epicsParameter = stageProgram.GetEpicsSignalGroupParameter(origId_);
                    if (epicsParameter != null)
                    {
                        epicsParameter = (EpicsSignalGroupParameter)epicsParameter.Clone();
                        epicsParameter.Id = id_;
                        stageProgram.AddEpicsSignalGroupParameter(epicsParameter);
                        parts_.Add(stageProgram, epicsParameter);
                    }
                    BalanceSignalGroupParameter balanceParameter = stageProgram.GetBalanceSignalGroupParameter(origId_);
                    if (balanceParameter != null)
                    {
                        balanceParameter = (BalanceSignalGroupParameter)balanceParameter.Clone();
                        balanceParameter.Id = id_;
                        stageProgram.AddBalanceSignalGroupParameter(balanceParameter);
                        parts_.Add(stageProgram, balanceParameter);
                    }
                    continue;
                }

                BaseSignalGroupProgram origProgram = program.GetSignalGroupProgram(origId_);
                if (origProgram != null)
                {
                    BaseSignalGroupProgram signalGroupProgram = (BaseSignalGroupProgram)origProgram.Clone();
                    signalGroupProgram.Id = id_;
                    program.AddSignalGroupProgram(signalGroupProgram);
                    parts_.Add(program, signalGroupProgram);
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
        /// Checks the command's preconditions: the original exists and the new id is free.
        /// </summary>
        /// <param name="sender">The object issuing the command.</param>
        /// <returns><c>false</c> if the command can not be performed.</returns>
        public bool Check(object sender)
        {
            return id_ > 0 && signalControl_.GetSignalGroup(origId_) != null && signalControl_.GetSignalGroup(id_) == null;
        }

        #endregion public interface
    }
}
