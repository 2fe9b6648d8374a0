/*
 * Turns stage based programs into signal group based ones and builds new stage programs from a
 * stage list. Each public entry point wraps its work in one Transaction that is committed only
 * when every command succeeded. The Internal methods issue their commands through
 * commandProcessor_ and leave committing to the caller, so ComputeSignalProgram can chain them in
 * one transaction: it builds a stage program under id 0, converts it, and removes id 0 again.
 * Building a stage program closes the stage cycle with interstages, finds the minimal cycle time,
 * spreads the spare time over the stage lengths and places the stage switches.
 */
using System;
using System.Collections.Generic;
using DRAVOLIA.Vision.Vissig.Utils;

namespace DRAVOLIA.Vision.Vissig
{
    internal class SignalProgramCreator
    {
        private CommandProcessor commandProcessor_;
        private SignalControl signalControl_;
        private Configuration configuration_;
        private UserConfiguration userConfiguration_;


        public SignalProgramCreator(CommandProcessor commandProcessor, SignalControl signalControl,
                                    Configuration configuration, UserConfiguration userConfiguration)
        {
            signalControl_ = signalControl;
            configuration_ = configuration;
            commandProcessor_ = commandProcessor;
            userConfiguration_ = userConfiguration;
        }


        /// <summary>
        /// Adds a new signal group based program with the stage program's cycle time, then copies
        /// each group's states into it as one edit list. The new program must hold a group program
        /// for every group id of the stage program. Old states come from the new program's own
        /// sequence, new states from the stage program's sequence.
        /// </summary>
        public SignalProgram ConvertToSignalProgramInternal(Transaction transaction, CommonView caller, StageProgram stageProgram, int id)
        {
            //  Add a new SignalGroupBasedSignalProgram
            ICommand command = new AddSignalProgramCommand(signalControl_, configuration_, id, stageProgram.Name + Translator.Translate(" (converted)"),
                                                           stageProgram.CycleTime);
            if (!commandProcessor_.AddCommand(caller, command))
            {
                return null;
            }

            SignalProgram sigProg = (SignalProgram)signalControl_.GetSignalProgram(id);

            //  Prepare a list of all signal group programs
            List<EditItem> editItemList = new List<EditItem>();
            // Builds one edit item per stage program group, pairing the new program's current
            // states with the states to take over.
            foreach (BaseSignalGroupProgram prog in stageProgram.SignalGroupPrograms)
            {
                BaseSignalGroupProgram signalGroupProgram = sigProg.GetSignalGroupProgram(prog.Id);
                SignalStateSequence oldSequence = configuration_.GetSignalStateSequence(signalGroupProgram.SignalSequence);
                SignalStateList oldStates = signalGroupProgram.ComputeStatesFromCommands(oldSequence);
                SignalStateSequence newSequence = configuration_.GetSignalStateSequence(prog.SignalSequence);
                SignalStateList newStates = prog.ComputeStatesFromCommands(newSequence);
                EditItem editItem = new EditItem(prog.Id, oldStates, (SignalStateList)newStates.Clone());
                editItemList.Add(editItem);
            }

            //  change signal group programs
            command = new ChangeSignalGroupProgramsCommand(configuration_, signalControl_, id,  
                                                           stageProgram.CycleTime, editItemList);
            if (!commandProcessor_.AddCommand(caller, command))
            {
                return null;
            }
            return sigProg;
        }


        /// <summary>
        /// Converts the stage program to a signal group based signal program.
        /// </summary>
        /// <param name="caller">The view, which causes the update.</param>
        /// <param name="stageProgram">The stage program, which should be converted.</param>
        /// <param name="id">  The id of the new signal group based signal program.</param>
        /// <returns>true, if the operation was successful, otherwise false.</returns>
        public SignalProgram ConvertToSignalProgram(CommonView caller, StageProgram stageProgram, int id)
        {
            SignalProgram retVal = null;
            using (Transaction transaction = new Transaction(commandProcessor_, String.Format(Translator.Translate(
                "Converts a stage based signal program {0} to a signal group based signal program {1}"), stageProgram.Id, id)))
            {
                retVal = ConvertToSignalProgramInternal(transaction, caller, stageProgram, id);
                // Commits only on success; a null result leaves the using block without
                // committing.
                if (retVal != null)
                {
                    transaction.Commit();
                }
            }
            return retVal;
        }

        //  Compute a stage program out of the signal programs and interstages
        public StageProgram ComputeStageProgramInternal(Transaction transaction, CommonView caller, List<Stage> stages, 
                                                List<InterstageProgram> interstages, int id, string name, int cycleTime, bool saveInterstages)
        {
            //  Create interstages
            interstages = CreateInterstages(caller, stages, interstages, saveInterstages);
            // interstages comes back null when a supplied list lacks one entry per stage or when
            // an interstage could not be created. Otherwise it holds one entry per stage, and the
            // last entry leads back to the first stage.
            if (interstages == null)
            {
                return null;
            }

            //  Get minimal stage lengths
            Dictionary<int, int> minStageLengths = new Dictionary<int, int>();
            // minStageLengths is replaced by the per-stage durations found while shortening; the
            // returned value is the cycle time with every stage at its minimum.
            int minCycleTimeCalc = ComputeMinimalCycleTimeRespectingMinGreens(interstages, ref minStageLengths);
            if (cycleTime < minCycleTimeCalc)
            {
                // The message shows the minimum divided by 1000, so 63500 is reported as 63.5.
                throw new ArgumentException(String.Format(Translator.Translate("The minimal possible cycle time ({0}) is greater than the chosen cycle time."),
                                                          minCycleTimeCalc / 1000.0));
            }
            
            //  Add a new StageProgram
            ICommand command = new AddStageProgramCommand(signalControl_, configuration_, id, name, cycleTime);
            if (!commandProcessor_.AddCommand(caller, command))
            {
                return null;
            }
            // Only the spare time above the minimum is distributed, so a chosen cycle time equal
            // to the minimum keeps every stage at its minimal length.
            List<int> stageLengths = CreateStageLengths(stages, minStageLengths, cycleTime - minCycleTimeCalc);
            StageProgram stageProgram = (StageProgram)signalControl_.GetSignalProgram(id);

            //  Initialize the intergreen matrix
            command = new ChangeIntergreenMatrixInSignalProgramCommand(signalControl_, id, signalControl_.DefaultIntergreenMatrix);
            if (!commandProcessor_.AddCommand(caller, command))
            {
                return null;
            }

            //  Set stage switching times and create the stage program
            int start = 0;
            IEnumerator<int> lenEnum = stageLengths.GetEnumerator();
            IEnumerator<InterstageProgram> interstageEnum = interstages.GetEnumerator();
            List<SignalStatePair> stageSwitches = new List<SignalStatePair>();
            // error sums what rounding each length to the frequency drops, so that this rounding
            // can be given back below.
            int error = 0;
            foreach (int length in stageLengths)
                error += length - configuration_.RoundToFrequency(length);
            
            // Each switch marks where an interstage begins: after the rounded stage length, plus
            // one minimal step toward the sign of error while the leftover still reaches a step.
            // With three lengths of 12400 each rounded to 12000 and a step of 1000, error starts
            // at 1200. The first switch moves to 13000 and error falls to 200, so the other stages
            // stay at 12000. The loop stops at the end of the shorter list.
            while (lenEnum.MoveNext() && interstageEnum.MoveNext())
            {
                start += configuration_.RoundToFrequency(lenEnum.Current);
                int step = configuration_.MinimalDuration;
                if (Math.Abs(error) >= step)
                {
                    start += step * Math.Sign(error);
                    error -= step * Math.Sign(error);
                }
                InterstageProgram interstage = interstageEnum.Current;
                stageSwitches.Add(new SignalStatePair(interstage.Id, start));
                // The next stage starts after the interstage, so its length counts from there.
                start += interstage.CycleTime;
            }

            //  Initializing the stage program
            command = new InitializeStageProgramCommand(signalControl_, configuration_, userConfiguration_, stageProgram.Id,
                                                        stageSwitches);
            if (!commandProcessor_.AddCommand(caller, command))
            {
                return null;
            }
            return stageProgram;
        }

        /// <summary>
        /// Compute a stage program out of the signal programs and interstages.
        /// </summary>
        /// <param name="caller">The caller command, which induces the command.</param>
        /// <param name="stages">The stage applied in the new program.</param>
        /// <param name="interstages">The interstages between the phases.</param>
        /// <param name="id">The id of the new signal program.</param>
        /// <param name="name">The name of the new signal program.</param>
        /// <param name="cycleTime">The cycle time of the new signal program.</param>
        /// <param name="saveInterstages">Save or discard the new intergreen matrix.</param>
        /// <returns>The new stage program.</returns>
        public StageProgram ComputeStageProgram(CommonView caller, List<Stage> stages, List<InterstageProgram> interstages, 
                                                int id, string name, int cycleTime, bool saveInterstages)
        {
            // An empty stage list is rejected here because pairing stages with interstages needs
            // at least one stage.
            if (stages.Count == 0)
            {
                throw new ArgumentException(Translator.Translate("You should select a stage at least to create a signal program."));
            }
            StageProgram retVal = null;
            using (Transaction transaction = new Transaction(commandProcessor_, String.Format(Translator.Translate("Create a new stage based signal program {0}."), id)))
            {
                retVal = ComputeStageProgramInternal(transaction, caller, stages, interstages, id, name, cycleTime, saveInterstages);
                if (retVal != null)
                {
                    transaction.Commit();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Compute a signal program out of the signal programs and interstages.
        /// </summary>
        /// <param name="caller">The caller command, which induces the command.</param>
        /// <param name="stages">The stage applied in the new program.</param>
        /// <param name="interstages">The interstages between the phases.</param>
        /// <param name="id">The id of the new signal program.</param>
        /// <param name="name">The name of the new signal program.</param>
        /// <param name="cycleTime">The cycle time of the new signal program.</param>
        /// <param name="saveInterstages">Save or discard the new intergreen matrix.</param>
        /// <returns>The new signal program.</returns>
        public SignalProgram ComputeSignalProgram(CommonView caller, List<Stage> stages, List<InterstageProgram> interstages, 
                                                  int id, string name, int cycleTime, bool saveInterstages)
        {
            if (stages.Count == 0)
            {
                throw new ArgumentException(Translator.Translate("You should select a stage at least to create a signal program."));
            }
            SignalProgram retVal = null;
            using (Transaction transaction = new Transaction(commandProcessor_, String.Format(Translator.Translate("Create a new signal group based signal program {0}."), id)))
            {
                // The stage program is built under id 0 only as an intermediate step; it is
                // removed again below once it has been converted into the program with the
                // requested id.
                StageProgram stageProgram = ComputeStageProgramInternal(transaction, caller, stages, interstages, 0, name, cycleTime, saveInterstages);
                if (stageProgram == null)
                {
                    return null;
                }
                retVal = ConvertToSignalProgramInternal(transaction, caller, stageProgram, id);
                if (retVal == null)
                {
                    return null;
                }
                // Removing id 0 is part of the same transaction, so a failure here also returns
                // before Commit.
                ICommand command = new RemoveSignalProgramCommand(signalControl_, 0);
                if (!commandProcessor_.AddCommand(caller, command))
                {
                    return null;
                }
                transaction.Commit();
            }
            return retVal;
        }

        /// <summary>
        /// Keeps the order of stages. Pseudo stages get length 0 and take no share, while the
        /// others start at their minimum and share remainingLength through ListUtils.Distribute.
        /// With stages A (min 5000), a pseudo stage and B (min 8000), only [5000, 8000] is
        /// distributed and written back to positions 0 and 2, while position 1 stays 0. Every
        /// non-pseudo stage id must be a key of minStageLengths.
        /// </summary>
        private List<int> CreateStageLengths(List<Stage> stages, Dictionary<int, int> minStageLengths, int remainingLength)
        {
            List<int> stageLengths = new List<int>();
            List<int> tmpStageLengths = new List<int>();
            foreach (Stage stage in stages)
            {
                if (stage.IsPseudoStage)
                {
                    stageLengths.Add(0);
                }
                else
                {
                    int minLength = minStageLengths[stage.Id];
                    stageLengths.Add(minLength);
                    tmpStageLengths.Add(minLength);
                }
            }

            // With no spare time, the minimum lengths are returned unchanged.
            if (0 < remainingLength)
            {
                ListUtils.Distribute(remainingLength, tmpStageLengths);
                int k = 0;
                for (int i = 0; i < stages.Count; i++)
                {
                    Stage stage = stages[i];
                    if (!stage.IsPseudoStage)
                    {
                        stageLengths[i] = tmpStageLengths[k];
                        k++;
                    }
                }
            }
            return stageLengths;
        }

        /// <summary>
        /// Lays the interstages back to back from time 0 in a stage program with id 0 that is never
        /// added to signalControl_, so the stages start with no time of their own. With interstages
        /// of 4000 and 5000, the switches fall at 0 and 4000 and the cycle is 9000. The cycle is
        /// raised to at least 1000 and InitializeOptimal fills the program. ShortenToMinimum then
        /// yields the minimal duration per stage id, and the CycleTime left afterwards is returned.
        /// </summary>
        private int ComputeMinimalCycleTimeRespectingMinGreens(List<InterstageProgram> interstages, ref Dictionary<int, int> stageDurations)
        {
            //  Initialize calculation phases
            StageProgram calcPhases = new StageProgram(0);
            int current = 0;
            foreach (InterstageProgram interPh in interstages)
            {
                SignalStatePair sswitch = new SignalStatePair(interPh.Id, current);
                calcPhases.AddInterstage(sswitch);
                current += interPh.CycleTime;
            }
            current = Math.Max(current, 1000);
            calcPhases.CycleTime = current;
            calcPhases.InitializeOptimal(signalControl_, configuration_, userConfiguration_);

            //  Shorten stages to a minimum
            SignalProgramStyle style = new SignalProgramStyle();
            style.Configuration = configuration_;
            style.SignalControl = signalControl_;
            style.SignalProgram = calcPhases;
            stageDurations = calcPhases.ShortenToMinimum(style, null, 0);
            return calcPhases.CycleTime;
        }



        /// <summary>
        /// Plain sum of the interstage cycle times without any stage time; an empty list gives 0.
        /// </summary>
        private int ComputeAbsoluteMinimalCycleTime(List<InterstageProgram> interstages)
        {
            int cycleTime = 0;
            foreach (InterstageProgram poPh in interstages)
            {
                cycleTime += poPh.CycleTime;
            }
            return cycleTime;
        }

        /// <summary>
        /// Walks the stages in order, pairing each stage with the next and then the last with the
        /// first, so N stages give N interstages. A supplied list is consumed entry by entry in the
        /// same order, and a null entry or a missing list lets CreateInterstageProgram supply that
        /// pair. A supplied list of a different length yields null, as does any creation failure.
        /// With one stage, the single interstage leads from that stage back to itself.
        /// </summary>
        private List<InterstageProgram> CreateInterstages(CommonView caller, List<Stage> stages, 
            List<InterstageProgram> interstages, bool saveInterstages)
        {
            Stage firstStage = null;
            Stage prevStage = null;
            if (interstages != null && interstages.Count != stages.Count)
            {
                return null;
            }
            List<InterstageProgram> newInterstages = new List<InterstageProgram>();
            IEnumerator<InterstageProgram> interstageEnum = interstages == null ? null : interstages.GetEnumerator();
            foreach (Stage stage in stages)
            {
                if (prevStage == null)
                {
                    firstStage = stage;
                }
                else
                {
                    InterstageProgram interstage;
                    if (interstageEnum != null && interstageEnum.MoveNext() && interstageEnum.Current != null)
                    {
                        interstage = interstageEnum.Current;
                    }
                    else
                    {
                        interstage = CreateInterstageProgram(caller, prevStage, stage, saveInterstages);
                        if (interstage == null)
                        {
                            return null;
                        }
                    }
                    newInterstages.Add(interstage);
                }
                prevStage = stage;
            }
            InterstageProgram lastInterstage;
            // The leftover supplied entry belongs to the closing pair, from the last stage to the
            // first.
            if (interstageEnum != null && interstageEnum.MoveNext() && interstageEnum.Current != null)
            {
                lastInterstage = interstageEnum.Current;
            }
            else
            {
                lastInterstage = CreateInterstageProgram(caller, prevStage, firstStage, saveInterstages);
                if (lastInterstage == null)
                {
                    return null;
                }
            }
            newInterstages.Add(lastInterstage);
            return newInterstages;
        }

        /// <summary>
        /// Reuses the stored interstage for this stage pair when there is one. Otherwise it adds a
        /// real interstage through a command under a fresh number. When saveInterstages is false,
        /// it instead builds one only in memory, which no command adds to signalControl_.
        /// </summary>
        private InterstageProgram CreateInterstageProgram(CommonView caller, Stage fromStage, Stage toStage, bool saveInterstages)
        {
            int id = signalControl_.GetUnusedNumber(new List<BaseObject>(signalControl_.InterstagePrograms), 1);
            String name = fromStage.ToString() + "->" + toStage.ToString();
            InterstageProgram interstageProg = signalControl_.GetInterstageProgram(fromStage.Id, toStage.Id);

            //  Interstage is existing
            if (interstageProg != null)
            {
                return interstageProg;
            }

            //  Create a new Interstage
            if (saveInterstages)
            {
                AddInterstageProgramCommand command =
                    new AddInterstageProgramCommand(signalControl_, configuration_, userConfiguration_, id, name, fromStage.Id, toStage.Id);
                if (!commandProcessor_.AddCommand(caller, command))
                {
                    return null;
                }
                return signalControl_.GetInterstageProgram(id);
            }

            //  Create a temporary Interstage
            interstageProg = new InterstageProgram(id, fromStage.Id, toStage.Id);
            interstageProg.Intergreens = signalControl_.DefaultIntergreenMatrix;
            // The in-memory program starts with a cycle time of 10000 before InitializeOptimal
            // fills it.
            interstageProg.CycleTime = 10000;
            foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
            {
                StageActivation fromActivation = fromStage.GetSignalGroupActivation(signalGroup.Id);
                StageActivation toActivation = toStage.GetSignalGroupActivation(signalGroup.Id);
                // Only groups active in either stage, meaning an activation other than Unknown,
                // get a group program. A group whose default sequence is missing keeps its program
                // uninitialized.
                if (fromActivation != StageActivation.Unknown || toActivation != StageActivation.Unknown)
                {
                    BaseSignalGroupProgram signalGroupProg =
                        interstageProg.AddSignalGroupProgram(signalGroup.Id, signalControl_, configuration_);
                    SignalStateSequence sequence = configuration_.GetSignalStateSequence(signalGroup.DefaultSignalSequence);
                    if (sequence != null)
                    {
                        signalGroupProg.InitializeDefault(signalControl_, configuration_, sequence);
                    }
                }
            }
            interstageProg.InitializeOptimal(signalControl_, configuration_, userConfiguration_);
            return interstageProg;
        }
    }

}
