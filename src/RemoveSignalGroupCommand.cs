using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to remove a signal group from a signal control together with everything that refers to it:
    /// the stages' activations for it, its programs in the signal and interstage programs, its EPICS and
    /// BALANCE parameters in the stage programs, the intergreen items with it and the references of EPICS
    /// demands to it as help or competing signal group. Undo restores all of it.
    /// </summary>
    public class RemoveSignalGroupCommand : ICommand
    {
        #region private stuff

        private SignalControl signalControl_;
        private int id_;
        private string description_;

        // what Do has removed or changed
        private SignalGroup signalGroup_;
        private List<KeyValuePair<Stage, StageActivation>> activations_ = new List<KeyValuePair<Stage, StageActivation>>();
        private SignalGroupProgramParts parts_ = new SignalGroupProgramParts();
        private List<KeyValuePair<IntergreenMatrix, List<IntergreenItem>>> intergreenItems_ = new List<KeyValuePair<IntergreenMatrix, List<IntergreenItem>>>();
        private List<EpicsDemand> demandsWithHelpSignalGroup_ = new List<EpicsDemand>();
        private List<EpicsDemand> demandsWithCompetingSignalGroup_ = new List<EpicsDemand>();

        #endregion private stuff

        #region public interface

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveSignalGroupCommand"/> class.
        /// </summary>
        /// <param name="signalControl">The signal control holding the signal group.</param>
        /// <param name="id">The id of the signal group to remove.</param>
        public RemoveSignalGroupCommand(SignalControl signalControl, int id)
        {
            signalControl_ = signalControl;
            id_ = id;

            description_ = String.Format(Translator.Translate("Remove signal group {0}."), id_);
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
            signalGroup_ = signalControl_.GetSignalGroup(id_);
            signalControl_.RemoveSignalGroup(id_);

            activations_.Clear();
            foreach (Stage stage in signalControl_.Stages)
            {
                if (stage.GetSignalGroupActivations().ContainsKey(id_))
                {
                    activations_.Add(new KeyValuePair<Stage, StageActivation>(stage, stage.GetSignalGroupActivation(id_)));
                    stage.RemoveSignalGroupActivation(id_);
                }
            }

            List<SignalGroupBasedSignalProgram> programs = new List<SignalGroupBasedSignalProgram>(signalControl_.SignalPrograms);
            programs.AddRange(signalControl_.InterstagePrograms);
            parts_.Clear();
            foreach (SignalGroupBasedSignalProgram program in programs)
            {
                BaseSignalGroupProgram signalGroupProgram = program.GetSignalGroupProgram(id_);
                if (signalGroupProgram != null)
                {
                    parts_.Add(program, signalGroupProgram);
                    program.RemoveSignalGroupProgram(id_);
                }

                StageProgram stageProgram = program as StageProgram;
                if (stageProgram == null)
                {
                    continue;
                }
                EpicsSignalGroupParameter epicsParameter = stageProgram.GetEpicsSignalGroupParameter(id_);
                if (epicsParameter != null)
                {
                    parts_.Add(stageProgram, epicsParameter);
                    stageProgram.RemoveEpicsSignalGroupParameter(id_);
                }
                BalanceSignalGroupParameter balanceParameter = stageProgram.GetBalanceSignalGroupParameter(id_);
                if (balanceParameter != null)
                {
                    parts_.Add(stageProgram, balanceParameter);
                    stageProgram.RemoveBalanceSignalGroupParameter(id_);
                }
            }

            intergreenItems_.Clear();
            foreach (IntergreenMatrix matrix in signalControl_.Intergreens)
            {
                List<IntergreenItem> items = new List<IntergreenItem>(matrix.Items);
                bool found = false;
                foreach (IntergreenItem item in items)
                {
                    if (item.ClearingSg == id_ || item.EnteringSg == id_)
                    {
                        matrix.RemoveItem(item);
                        found = true;
                    }
                }
                if (found)
                {
                    intergreenItems_.Add(new KeyValuePair<IntergreenMatrix, List<IntergreenItem>>(matrix, items));
                }
            }

            demandsWithHelpSignalGroup_.Clear();
            demandsWithCompetingSignalGroup_.Clear();
            foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
            {
                foreach (EpicsBaseDemand baseDemand in signalGroup.EpicsDemands)
                {
                    EpicsDemand demand = baseDemand as EpicsDemand;
                    if (demand == null)
                    {
                        continue;
                    }
                    if (demand.HelpSignalGroup == id_)
                    {
                        demandsWithHelpSignalGroup_.Add(demand);
                        demand.HelpSignalGroup = 0;
                    }
                    if (demand.CompetingSignalGroup == id_)
                    {
                        demandsWithCompetingSignalGroup_.Add(demand);
                        demand.CompetingSignalGroup = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Undoes the command.
        /// </summary>
        /// <param name="sender">The object issuing the command.</param>
        public void Undo(object sender)
        {
            signalControl_.AddSignalGroup(signalGroup_);

            // the stages that had no activation for the signal group get none
            foreach (Stage stage in signalControl_.Stages)
            {
                stage.RemoveSignalGroupActivation(id_);
            }
            foreach (KeyValuePair<Stage, StageActivation> pair in activations_)
            {
                pair.Key.AddSignalGroupActivation(id_, pair.Value);
            }

            parts_.AddToPrograms();

            // the items in their former order
            foreach (KeyValuePair<IntergreenMatrix, List<IntergreenItem>> pair in intergreenItems_)
            {
                foreach (IntergreenItem item in new List<IntergreenItem>(pair.Key.Items))
                {
                    pair.Key.RemoveItem(item);
                }
                foreach (IntergreenItem item in pair.Value)
                {
                    pair.Key.AddItem(item);
                }
            }

            foreach (EpicsDemand demand in demandsWithHelpSignalGroup_)
            {
                demand.HelpSignalGroup = id_;
            }
            foreach (EpicsDemand demand in demandsWithCompetingSignalGroup_)
            {
                demand.CompetingSignalGroup = id_;
            }
        }

        /// <summary>
        /// Checks the command's preconditions: the signal group exists.
        /// </summary>
        /// <param name="sender">The object issuing the command.</param>
        /// <returns><c>false</c> if the command can not be performed.</returns>
        public bool Check(object sender)
        {
            return signalControl_.GetSignalGroup(id_) != null;
        }

        #endregion public interface
    }
}
