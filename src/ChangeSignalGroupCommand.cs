using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to change the id, name and notes of a signal group. A new id is passed on to everything
    /// that refers to the signal group: the stages' activations, its programs in the signal and interstage
    /// programs, its EPICS and BALANCE parameters in the stage programs, the intergreen items and the EPICS
    /// demands naming it as help or competing signal group.
    /// </summary>
    public class ChangeSignalGroupCommand : ICommand
    {
        #region private stuff

        private SignalControl signalControl_;
        private int id_;
        private int newId_;
        private string name_;
        private string notes_;
        private string description_;

        #endregion private stuff

        #region public interface

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeSignalGroupCommand"/> class.
        /// </summary>
        /// <param name="signalControl">The signal control holding the signal group.</param>
        /// <param name="id">The current id of the signal group.</param>
        /// <param name="newId">The new id of the signal group.</param>
        /// <param name="name">The new name of the signal group.</param>
        /// <param name="notes">The new notes of the signal group.</param>
        public ChangeSignalGroupCommand(SignalControl signalControl, int id, int newId, string name, string notes)
        {
            signalControl_ = signalControl;
            id_ = id;
            newId_ = newId;
            name_ = name;
            notes_ = notes;

            description_ = String.Format(Translator.Translate("Change signal group {0}."), id_);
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
            SignalGroup signalGroup = signalControl_.GetSignalGroup(id_);
            SwapStrings(signalGroup);
            if (newId_ != id_)
            {
                Rename(id_, newId_);
            }
        }

        /// <summary>
        /// Undoes the command.
        /// </summary>
        /// <param name="sender">The object issuing the command.</param>
        public void Undo(object sender)
        {
            SignalGroup signalGroup = signalControl_.GetSignalGroup(newId_);
            if (newId_ != id_)
            {
                Rename(newId_, id_);
            }
            SwapStrings(signalGroup);
        }

        /// <summary>
        /// Checks the command's preconditions: the signal group exists and the new id is valid and free.
        /// </summary>
        /// <param name="sender">The object issuing the command.</param>
        /// <returns><c>false</c> if the command can not be performed.</returns>
        public bool Check(object sender)
        {
            return signalControl_.GetSignalGroup(id_) != null && newId_ > 0
                && (newId_ == id_ || signalControl_.GetSignalGroup(newId_) == null);
        }

        #endregion public interface

        private void SwapStrings(SignalGroup signalGroup)
        {
            string tmp = signalGroup.Name;
            signalGroup.Name = name_;
            name_ = tmp;

            tmp = signalGroup.Notes;
            signalGroup.Notes = notes_;
            notes_ = tmp;
        }

        private void Rename(int oldId, int newId)
        {
            signalControl_.RenameSignalGroup(oldId, newId);

            List<SignalGroupBasedSignalProgram> programs = new List<SignalGroupBasedSignalProgram>(signalControl_.SignalPrograms);
            programs.AddRange(signalControl_.InterstagePrograms);
            foreach (SignalGroupBasedSignalProgram program in programs)
            {
                BaseSignalGroupProgram signalGroupProgram = program.GetSignalGroupProgram(oldId);
                if (signalGroupProgram != null)
                {
                    program.RemoveSignalGroupProgram(oldId);
                    signalGroupProgram.Id = newId;
                    program.AddSignalGroupProgram(signalGroupProgram);
                }

                StageProgram stageProgram = program as StageProgram;
                if (stageProgram != null)
                {
                    stageProgram.RenameEpicsSignalGroupParameter(oldId, newId);
                    stageProgram.RenameBalanceSignalGroupParameter(oldId, newId);
                }
            }

            foreach (IntergreenMatrix matrix in signalControl_.Intergreens)
            {
                foreach (IntergreenItem item in matrix.Items)
                {
                    if (item.ClearingSg == oldId)
                    {
                        item.ClearingSg = newId;
                    }
                    if (item.EnteringSg == oldId)
                    {
                        item.EnteringSg = newId;
                    }
                }
            }

            foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
            {
                foreach (EpicsBaseDemand baseDemand in signalGroup.EpicsDemands)
                {
                    EpicsDemand demand = baseDemand as EpicsDemand;
                    if (demand == null)
                    {
                        continue;
                    }
                    if (demand.HelpSignalGroup == oldId)
                    {
                        demand.HelpSignalGroup = newId;
                    }
                    if (demand.CompetingSignalGroup == oldId)
                    {
                        demand.CompetingSignalGroup = newId;
                    }
                }
            }
        }
    }
}
