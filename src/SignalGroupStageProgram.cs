using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig {
    /// <summary>
    /// The program of one signal group in a stage based signal program (<see cref="StageProgram"/>): its signal states follow
    /// from the interstages of the stage program; between two interstages the signal group keeps the state it shows at the
    /// end of the preceding interstage.
    /// </summary>
    [Serializable]
    public class SignalGroupStageProgram : BaseSignalGroupProgram {
        /// <summary>
        /// Initializes a new instance of the <see cref="SignalGroupStageProgram"/> class.
        /// </summary>
        /// <param name="parent">The stage program the signal group program belongs to.</param>
        /// <param name="id">The id of the signal group.</param>
        public SignalGroupStageProgram(BaseSignalProgram parent, int id)
            : base(parent, id) {
        }

        /// <summary>
        /// Computes the signal states from the interstages of the stage program: each interstage (at its starting time, modulo
        /// the cycle time) shows the states of its program for this signal group, cut off where the next interstage begins;
        /// up to the next interstage the last state is kept. Without any interstage program for the signal group it shows the
        /// red state (the state of a permanent sequence) the whole cycle. The switching commands are derived from the states.
        /// </summary>
        /// <param name="sequence">The signal state sequence; null for the one the interstages use for the signal group
        /// (else the default sequence of the signal group).</param>
        public override void InitializeDefault(SignalControl signalControl, Configuration configuration, SignalStateSequence sequence) {
            // parent_ must be a StageProgram; any other parent throws InvalidCastException here.
            StageProgram stageProgram = (StageProgram)parent_;
            int cycleTime = stageProgram.CycleTime;

            // The interstages in the order of their starting times.
            List<SignalStatePair> interstages = new List<SignalStatePair>();
            foreach (SignalStatePair interstage in stageProgram.Interstages) {
                // Brings each start into [0, cycleTime), also for negative times: with a cycle of
                // 90, -10 gives 80 and 95 gives 5. Without a positive cycle time every interstage
                // starts at 0.
                int time = (cycleTime > 0) ? ((interstage.Time % cycleTime) + cycleTime) % cycleTime : 0;
                interstages.Add(new SignalStatePair(interstage.State, time));
            }
            // List.Sort is not stable, so interstages with equal starting times may come in either
            // order.
            interstages.Sort(delegate(SignalStatePair lhs, SignalStatePair rhs) { return lhs.Time.CompareTo(rhs.Time); });

            // The states each interstage shows for the signal group.
            List<List<SignalStatePair>> timelines = new List<List<SignalStatePair>>();
            // timelines and lengths run parallel to interstages. An interstage without an
            // interstage program, signal group program or sequence gets a null timeline and length
            // 0.
            List<int> lengths = new List<int>();
            int sequenceId = 0;
            foreach (SignalStatePair interstage in interstages) {
                List<SignalStatePair> timeline = null;
                int length = 0;
                InterstageProgram interstageProgram = signalControl.GetInterstageProgram(interstage.State);
                if (interstageProgram != null) {
                    SignalGroupInterstageProgram program = interstageProgram.GetSignalGroupProgram(id_) as SignalGroupInterstageProgram;
                    if (program != null) {
                        SignalStateSequence interstageSequence = configuration.GetSignalStateSequence(program.SignalSequence);
                        if (interstageSequence != null) {
                            timeline = program.GetTimeline(interstageSequence);
                            length = interstageProgram.CycleTime;
                            // The first interstage in time order that yields a timeline sets the
                            // sequence; later ones don't change it.
                            if (timeline != null && sequenceId == 0) {
                                sequenceId = program.SignalSequence;
                            }
                        }
                    }
                }
                timelines.Add(timeline);
                lengths.Add(length);
            }

            // A given sequence wins. Else the interstages' sequence is used, then the signal
            // group's default, then the one stored before.
            if (sequence == null) {
                if (sequenceId == 0) {
                    SignalGroup signalGroup = signalControl.GetSignalGroup(id_);
                    sequenceId = (signalGroup != null) ? signalGroup.DefaultSignalSequence : signalSequence_;
                }
                sequence = configuration.GetSignalStateSequence(sequenceId);
            } else {
                sequenceId = sequence.Id;
            }
            signalSequence_ = sequenceId;

            // The state held before the first interstage: the end state of the last interstage having states.
            int holdState = -1;
            // Scans backwards so the state held before the first interstage is the one the cycle
            // ends with; null and empty timelines are skipped.
            for (int i = timelines.Count - 1; i >= 0 && holdState == -1; i--) {
                if (timelines[i] != null && timelines[i].Count > 0) {
                    holdState = timelines[i][timelines[i].Count - 1].State;
                }
            }
            if (holdState == -1) {
                SignalState redState = sequence.GetRedState();
                holdState = (redState != null) ? redState.Display : sequence.SignalStates[0].Display;
            }

            // Lay the states out over one cycle, beginning with the first interstage.
            List<SignalStatePair> cycle = new List<SignalStatePair>();
            int begin = (interstages.Count > 0) ? interstages[0].Time : 0;
            if (interstages.Count == 0) {
                AppendState(cycle, holdState, cycleTime);
            }
            for (int i = 0; i < interstages.Count; i++) {
                // The last interstage runs up to the first one of the next cycle: with starts 10
                // and 50 and a cycle of 90, they get 40 and 50.
                int next = (i + 1 < interstages.Count) ? interstages[i + 1].Time : begin + cycleTime;
                int available = next - interstages[i].Time;
                if (timelines[i] != null) {
                    int used = 0;
                    foreach (SignalStatePair pair in timelines[i]) {
                        // Each state is cut to what is left of the gap or of the interstage
                        // length, whichever is shorter. With 40 available, length 15 and states of
                        // 5 and 20, they get 5 and 10, and the last 25 are held.
                        int time = Math.Min(pair.Time, Math.Min(available, lengths[i]) - used);
                        // A negative duration ends the states of this interstage.
                        if (time < 0) {
                            break;
                        }
                        AppendState(cycle, pair.State, time);
                        used += time;
                        // A state cut to zero doesn't become the held state; a state of zero
                        // length in the timeline does.
                        if (time > 0 || time == pair.Time) { holdState = pair.State; }
                        if (time < pair.Time) { break; }
                    }
                    available -= used;
                }
                // holdState carries over, so an interstage without states keeps showing what the
                // one before it ended with.
                AppendState(cycle, holdState, available);
            }

            // A state running over the end of the cycle continues at its begin.
            if (cycle.Count > 1 && cycle[0].State == cycle[cycle.Count - 1].State) {
                cycle[cycle.Count - 1].Time += cycle[0].Time;
                begin += cycle[0].Time;
                cycle.RemoveAt(0);
            }

            SignalStateList states = new SignalStateList();
            foreach (SignalStatePair pair in cycle) {
                states.Add(pair);
            }
            if (cycleTime > 0) {
                // After the merge, begin can reach cycleTime.
                begin %= cycleTime;
            }
            if (begin != 0) {
                states.Move(-begin);
            }

            // The list is empty when the cycle time is not positive or every duration was zero.
            if (states.Count == 0) {
                Reset();
                return;
            }
            SignalStates = states;
            ComputeCommandsFromStates(sequence);
            // The commands were just computed from the states, so they are not marked as changed.
            hasChangedCommands_ = false;
            isValid_ = true;
        }

        /// <summary>
        /// The states of a signal group in a stage program follow from its interstages: the same as <see cref="InitializeDefault"/>.
        /// </summary>
        public override void InitializeOptimal(SignalControl signalControl, Configuration configuration, SignalStateSequence sequence, IntervalList reserves) {
            // The reserves play no part for a stage program.
            InitializeDefault(signalControl, configuration, sequence);
        }

        /// <summary>
        /// Checks whether the signal group shows its green state more than once a cycle.
        /// </summary>
        public override bool HasSecondGreenTime(SignalStateSequence sequence) {
            return ShowsGreenStateTwice(sequence.GetGreenState(), ComputeStatesFromCommands(sequence));
        }

        /// <summary>
        /// Appends a state of a duration, joining it with an equal predecessor; zero durations are left out.
        /// </summary>
        private static void AppendState(List<SignalStatePair> cycle, int state, int time) {
            // Zero or negative durations are dropped and equal neighbours are joined, so a list
            // built only by this method never has two equal states side by side.
            if (time <= 0) {
                return;
            }
            if (cycle.Count > 0 && cycle[cycle.Count - 1].State == state) {
                cycle[cycle.Count - 1].Time += time;
            } else {
                cycle.Add(new SignalStatePair(state, time));
            }
        }
    }
}
