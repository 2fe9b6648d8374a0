/*
 * Cuts the part of a signal group based signal program between two times into a new interstage
 * program, all inside one transaction. It finds or creates stages around begin and end, adds the
 * interstage between them and fixes its length to end minus begin. It then walks each group's
 * state list and rewrites the matching interstage group program as state commands relative to
 * begin. Every edit passes through commandProcessor_. Commit is reached only when all steps
 * succeed, and any failure returns null before it.
 */
using System;
using System.Collections.Generic;
using DRAVOLIA.Vision.Vissig.Utils;

namespace DRAVOLIA.Vision.Vissig
{
    public class InterstageExtractor
    {
        private CommandProcessor commandProcessor_;
        private SignalControl signalControl_;
        private Configuration configuration_;
        private UserConfiguration userConfiguration_;

        public InterstageExtractor(CommandProcessor commandProcessor, SignalControl signalControl,
                                    Configuration configuration, UserConfiguration userConfiguration)
        {
            signalControl_ = signalControl;
            configuration_ = configuration;
            commandProcessor_ = commandProcessor;
            userConfiguration_ = userConfiguration;
        }

        /// <summary>
        /// begin and end are times within the signal program's cycle. end may be smaller than begin
        /// when the interstage wraps past the end of the cycle.
        /// </summary>
        public InterstageProgram ExtractInterstageProgram(CommonView caller, SignalProgram signalProgram, int id, int begin, int end)
        {
            InterstageProgram interstageProgram;
            using (Transaction transaction = new Transaction(commandProcessor_, String.Format(Translator
                                                                                              .Translate(
                                                                                                  "Extracts interstage {0} from signal group based signal program {1}"),
                                                                                              id, signalProgram.Id)))
            {
                // The from stage is looked up one minimal duration before begin and the to stage
                // one minimal duration after end. The second unused number is computed only after
                // the first lookup, so a stage created there is already counted.
                Stage fromStage = GetStageFor(caller, signalProgram, signalControl_.GetUnusedNumber(new List<BaseObject>(signalControl_.Stages), 1), begin - configuration_.MinimalDuration, configuration_);
                Stage toStage = GetStageFor(caller, signalProgram, signalControl_.GetUnusedNumber(new List<BaseObject>(signalControl_.Stages), 1), end + configuration_.MinimalDuration, configuration_);

                if (fromStage == null || toStage == null)
                {
                    return null;
                }
                AddInterstageProgramCommand addInterstageCommand = new AddInterstageProgramCommand(signalControl_, configuration_, userConfiguration_, id, "",
                                                                                                   fromStage.Id, toStage.Id);
                if (!commandProcessor_.AddCommand(caller, addInterstageCommand))
                {
                    return null;
                }
                interstageProgram = signalControl_.GetInterstageProgram(id);

                // Wrap across the cycle end: with cycle time 90000, begin 85000 and end 5000, end
                // becomes 95000 and the length is 10000. The stage lookups above still used the
                // unwrapped end.
                if (end < begin)
                    end += signalProgram.CycleTime;

                //  change the cycle time of the interstage
                ChangeCycleTimeInInterstageProgramCommand changeCommand = new ChangeCycleTimeInInterstageProgramCommand(configuration_, signalControl_, 
                                                                        interstageProgram.Id, 0, end - begin);
                if (!commandProcessor_.AddCommand(caller, changeCommand))
                {
                    return null;
                }

                //  change the virtual cycle time of the interstage to force its length
                ChangeVirtualCycleTimeInInterstageProgramCommand changeVirtCommand = 
                    new ChangeVirtualCycleTimeInInterstageProgramCommand(interstageProgram, end - begin);
                if (!commandProcessor_.AddCommand(caller, changeVirtCommand))
                {
                    return null;
                }

                //  compute signal state sequences for signal group programs
                List<EditItem> editItemList = new List<EditItem>();
                foreach (SignalGroupSignalProgram signalGroupProgram in signalProgram.SignalGroupPrograms)
                {
                    SignalGroup signalGroup = signalControl_.GetSignalGroup(signalGroupProgram.Id);
                    SignalStateSequence sequence = configuration_.GetSignalStateSequence(signalGroupProgram.SignalSequence);
                    // A group whose program uses a sequence other than its default is rejected
                    // unless that sequence is permanent, because the interstage states below are
                    // read through the default sequence.
                    if (signalGroup.DefaultSignalSequence != signalGroupProgram.SignalSequence && 
                        !sequence.IsPermanentSequence())
                    {
                        System.Windows.Forms.MessageBox.Show(String.Format(Translator.Translate(
                            "Could not create interstage, because the signal state default sequence of " +
                            "signal group {0} differs from the signal group sequence."), signalGroup.Id), 
                            Translator.Translate(userConfiguration_.DisplayName),
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        return null;
                    }
                    // States come from the group's own sequence, which the check above allows to
                    // differ from the default only when it is permanent.
                    SignalStateList stateLst = signalGroupProgram.ComputeStatesFromCommands(sequence);

                    // offset starts at the negated list offset and, after each pair, becomes that
                    // pair's running time, so previous is the sum of the Time values so far.
                    int offset = -stateLst.Offset;
                    IEnumerator<SignalStatePair> stateEnum = stateLst.GetEnumerator(true, false);
                    SignalGroupInterstageProgram prog = (SignalGroupInterstageProgram)interstageProgram.GetSignalGroupProgram(signalGroupProgram.Id);

                    // Groups that have no program in the new interstage produce no edit item.
                    if (prog != null)
                    {
                        sequence = configuration_.GetSignalStateSequence(signalGroup.DefaultSignalSequence);
                        // The old states are taken before Reset so that the edit item can carry
                        // both versions.
                        SignalStateList oldStateLst = prog.ComputeStatesFromCommands(sequence);
                        
                        //  Remove old prog
                        prog.Reset();
                        
                        bool isBegin = true;

                        // Pairs whose running time stays below begin are skipped. The first pair
                        // that reaches begin is the state in force at begin and starts at time 0.
                        // Later pairs start at offset minus begin, which is the running time of
                        // the previous pair. With running times 5, 15 and 35, begin 12 and end 30,
                        // the second pair starts at 0 and the third at 15 - 12 = 3, then the loop
                        // stops because 35 passes end.
                        while (stateEnum.MoveNext())
                        {
                            SignalStatePair pair = stateEnum.Current;
                            int previous = offset + pair.Time;
                            if (begin <= previous)
                            {
                                if (isBegin)
                                {
                                    SignalState currState = sequence.GetSignalState(pair.State);
                                    // A fixed-duration state cannot be cut at begin, so the
                                    // extraction is abandoned.
                                    if (currState.IsFixedDuration)
                                    {
                                        System.Windows.Forms.MessageBox.Show(Translator.Translate("Could not create interstage, because the begin is a fixed state."), Translator.Translate(userConfiguration_.DisplayName),
                                                                             System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                        return null;
                                    }
                                    SignalStatePair newPair =
                                        new SignalStatePair(currState.Display, 0);
                                    prog.AddCommand(newPair);
                                    isBegin = false;
                                    // This state already runs past end, so it fills the whole
                                    // interstage.
                                    if (end < previous)
                                    {
                                        break;
                                    }
                                }
                                else if (end < previous)
                                {
                                    // This is the first state past end: it is the state in force
                                    // at end and closes the interstage, and a fixed one cannot be
                                    // cut here.
                                    SignalState currState = sequence.GetSignalState(pair.State);
                                    if (currState.IsFixedDuration)
                                    {
                                        System.Windows.Forms.MessageBox.Show(Translator.Translate("Could not create interstage, because the end is a fixed state."), Translator.Translate(userConfiguration_.DisplayName),
                                                                             System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                        return null;
                                    }
                                    SignalStatePair newPair =
                                        new SignalStatePair(currState.Display, offset - begin);
                                    prog.AddCommand(newPair);
                                    break;
                                }
                                else
                                {
                                    // For states that lie fully inside the window, fixed ones keep
                                    // their own duration as a fixed state and the rest become
                                    // commands at their start relative to begin.
                                    SignalState currState = sequence.GetSignalState(pair.State);
                                    if (currState.IsFixedDuration)
                                    {
                                        SignalStatePair newPair =
                                            new SignalStatePair(currState.Display, pair.Time);
                                        prog.AddFixedState(newPair);
                                    }
                                    else
                                    {
                                        SignalStatePair newPair =
                                            new SignalStatePair(currState.Display, offset - begin);
                                        prog.AddCommand(newPair);
                                    }
                                }
                            }
                            offset = previous;
                        }
                        // The rebuilt list is computed with the group's default sequence, the same
                        // sequence used for the old list.
                        SignalStateList stateLst2 = prog.ComputeStatesFromCommands(sequence);
                        EditItem editItem = new EditItem(signalGroup.Id, oldStateLst, stateLst2);
                        editItemList.Add(editItem);
                    }
                }

                //  change signal group programs
                ChangeSignalGroupInterstageProgramsCommand changeInterstageCommand = new ChangeSignalGroupInterstageProgramsCommand(
                                                                                        signalControl_, interstageProgram.Id, editItemList, interstageProgram.CycleTime);
                // Applies all collected group edits in one command, using the cycle time set
                // earlier.
                if (!commandProcessor_.AddCommand(caller, changeInterstageCommand))
                {
                    return null;
                }
                transaction.Commit();
            }
            return interstageProgram;
        }

        /// <summary>
        /// Returns the existing stage that the program shows at time. If there is none, it adds a
        /// stage under id built from the program's stage activations at that time, and returns null
        /// when the add command is refused.
        /// </summary>
        private Stage GetStageFor(CommonView caller, SignalProgram signalProgram, int id, int time, Configuration configuration)
        {
            Stage stage = signalControl_.GetStage((SignalGroupBasedSignalProgram) signalProgram, time, configuration, false);

            if (stage == null)
            {
                Dictionary<int, StageActivation> activations = signalProgram.GetStageActivationsAt(time, configuration);

                AddStageCommand addStageCommand = new AddStageCommand(signalControl_, configuration_, userConfiguration_, id, "",
                                                                      activations);
                if (!commandProcessor_.AddCommand(caller, addStageCommand))
                {
                    return null;
                }
                return signalControl_.GetStage(id);
            }
            return stage;
        }
    }
}
