using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig {
    /// <summary>
    /// The program of one signal group in a signal group based signal program (<see cref="SignalProgram"/>):
    /// switching commands (the begin of each variable state) and fixed duration states, repeating every cycle.
    /// </summary>
    [Serializable]
    public class SignalGroupSignalProgram : BaseSignalGroupProgram {
        /// <summary>
        /// Initializes a new instance of the <see cref="SignalGroupSignalProgram"/> class.
        /// </summary>
        /// <param name="parent">The signal program the signal group program belongs to.</param>
        /// <param name="id">The id of the signal group.</param>
        public SignalGroupSignalProgram(BaseSignalProgram parent, int id)
            : base(parent, id) {
        }

        /// <summary>
        /// Initializes the program with the default durations: the open states of the sequence begin at second 0 and last
        /// their default durations, the fixed states follow, the red state fills the rest of the cycle.
        /// A permanent sequence shows its state the whole cycle.
        /// </summary>
        /// <param name="sequence">The signal state sequence; null for the sequence of the program.</param>
        public override void InitializeDefault(SignalControl signalControl, Configuration configuration, SignalStateSequence sequence) {
            // Without a given sequence, the one stored in the program is used.
            if (sequence == null) {
                sequence = configuration.GetSignalStateSequence(signalSequence_);
            }
            SignalGroup signalGroup = signalControl.GetSignalGroup(id_);
            // A permanent sequence shows one state the whole cycle, so no open interval is set.
            if (TryInitializePermanent(sequence, signalGroup)) {
                return;
            }

            int openDuration = 0;
            foreach (SignalState state in sequence.SignalStates) {
                if (!state.IsClosed) {
                    openDuration += GetDefaultDuration(state, sequence, signalGroup);
                }
            }
            // The sum is clamped so the cycle still holds the closed fixed states and the minimal
            // red. A cycle too short for these gives a negative maximum, and the clamp yields 0.
            // For example, a cycle of 60000 with closed states 3000 and 2000 and minimal red 5000
            // allows 50000, so open defaults of 55000 become 50000.
            openDuration = Math.Max(0, Math.Min(openDuration, GetMaximalOpenDuration(sequence, signalGroup)));
            SetOpenInterval(sequence, signalGroup, 0, openDuration);
        }

        /// <summary>
        /// Initializes the program so that the signal group is open during the longest of the reserves (the times free of
        /// intergreen conflicts, see <see cref="SignalGroupBasedSignalProgram.GetReserveTimes"/>), leaving room for the closed
        /// fixed states and the minimal red time. Without reserves the default program is set.
        /// </summary>
        /// <param name="sequence">The signal state sequence; null for the sequence of the program.</param>
        /// <param name="reserves">The reserve intervals within the cycle.</param>
        public override void InitializeOptimal(SignalControl signalControl, Configuration configuration, SignalStateSequence sequence, IntervalList reserves) {
            if (sequence == null) {
                sequence = configuration.GetSignalStateSequence(signalSequence_);
            }
            SignalGroup signalGroup = signalControl.GetSignalGroup(id_);
            if (TryInitializePermanent(sequence, signalGroup)) {
                return;
            }

            // Reserves are clipped to [0, cycleTime], and intervals left empty by clipping are
            // dropped.
            int cycleTime = parent_.CycleTime;
            List<IntervalItem> items = new List<IntervalItem>();
            if (reserves != null) {
                foreach (IntervalItem item in reserves) {
                    int begin = Math.Max(0, item.Begin);
                    int end = Math.Min(cycleTime, item.End);
                    if (end > begin) {
                        items.Add(new IntervalItem(begin, end));
                    }
                }
            }
            // Sorted by begin, so items[0] is the reserve at the cycle start that the last one may
            // join.
            items.Sort(delegate(IntervalItem lhs, IntervalItem rhs) { return lhs.Begin.CompareTo(rhs.Begin); });

            int bestBegin = 0;
            int bestLength = 0;
            for (int i = 0; i < items.Count; i++) {
                int length = items[i].End - items[i].Begin;
                // A reserve at the end of the cycle continues with the one at its begin.
                if (parent_.IsCycle && i > 0 && i == items.Count - 1 && items[i].End == cycleTime && items[0].Begin == 0) {
                    // Only the last reserve is joined with the first, and only in a cyclic
                    // program. With cycle 90000, [80000, 90000] and [0, 15000] give length 25000
                    // from 80000. With equal lengths, the earlier reserve is kept because the
                    // comparison is strict.
                    length += items[0].End - items[0].Begin;
                }
                if (length > bestLength) {
                    bestBegin = items[i].Begin;
                    bestLength = length;
                }
            }
            // With no usable reserve, the default program is set instead.
            if (bestLength <= 0) {
                InitializeDefault(signalControl, configuration, sequence);
                return;
            }

            int openAfterGreen, closedAfterGreen, openAfterRed, closedAfterRed;
            SumFixedStatesAfter(sequence, sequence.GetGreenState(), signalGroup, out openAfterGreen, out closedAfterGreen);
            SumFixedStatesAfter(sequence, sequence.GetRedState(), signalGroup, out openAfterRed, out closedAfterRed);
            // The open time is at most the reserve and the cycle maximum, but at least the open
            // fixed states. If they conflict, that lower bound wins.
            int openDuration = Math.Max(Math.Min(bestLength, GetMaximalOpenDuration(sequence, signalGroup)), openAfterRed + openAfterGreen);
            // The end may pass the cycle time; SetOpenInterval wraps it with Modulo.
            SetOpenInterval(sequence, signalGroup, bestBegin, bestBegin + openDuration);
        }

        /// <summary>
        /// Checks whether the signal group shows its green state more than once a cycle.
        /// </summary>
        public override bool HasSecondGreenTime(SignalStateSequence sequence) {
            return ShowsGreenStateTwice(sequence.GetGreenState(), ComputeStatesFromCommands(sequence));
        }

        /// <summary>
        /// Adds a second green time at a time of the red state: the green state begins there (after the open fixed states) and
        /// lasts its default duration, the red state begins again after the closed fixed states; the states are computed anew.
        /// </summary>
        /// <param name="time">The time within the cycle.</param>
        /// <returns>False if the time is not in the red state or the green time with its fixed states does not fit into it (the commands
        /// are changed all the same).</returns>
        public bool AddSecondGreenTime(SignalControl signalControl, SignalStateSequence sequence, int time) {
            SignalStateList states = ComputeStatesFromCommands(sequence);
            // The time must lie in [0, CycleTime) and show the red state. Otherwise nothing is
            // changed.
            if (states == null || time < 0 || time >= parent_.CycleTime || states[time] != sequence.GetRedState().Display) {
                return false;
            }
            SignalGroup signalGroup = signalControl.GetSignalGroup(id_);
            int openAfterGreen, closedAfterGreen, openAfterRed, closedAfterRed;
            SumFixedStatesAfter(sequence, sequence.GetGreenState(), signalGroup, out openAfterGreen, out closedAfterGreen);
            SumFixedStatesAfter(sequence, sequence.GetRedState(), signalGroup, out openAfterRed, out closedAfterRed);
            // Green starts after the open fixed states that follow red. For example, time 30000
            // with openAfterRed 2000 gives green at 32000.
            int begin = time + openAfterRed;
            AddCommand(new SignalStatePair(sequence.GetGreenState().Display, Modulo(begin, parent_.CycleTime)));
            // Red returns after the default green plus the open and closed states after green. For
            // example, 32000 + 5000 + 3000 + 2000 gives 42000, wrapped into the cycle.
            AddCommand(new SignalStatePair(sequence.GetRedState().Display, Modulo(begin + GetDefaultDuration(sequence.GetGreenState(), sequence, signalGroup) + openAfterGreen + closedAfterGreen, parent_.CycleTime)));
            // commands out of their order give no states, a red state too short for the fixed states one of 0 ms or less
            states = ComputeStatesFromCommands(sequence);
            if (states == null) {
                return false;
            }
            foreach (SignalStatePair pair in states) {
                if (pair.Time <= 0) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Removes the green time at a time or, at none, the one nearest to it (each from its green state to its red state) with
        /// its commands; the states are computed anew.
        /// </summary>
        /// <param name="time">The time within the cycle.</param>
        /// <returns>False if the signal group has no second green time.</returns>
        public bool RemoveSecondGreenTime(SignalStateSequence sequence, int time) {
            if (!HasSecondGreenTime(sequence)) {
                return false;
            }
            // Sorted so that each run below walks the commands in time order.
            SortCommands();
            List<SignalStatePair> removed = null;
            int distance = int.MaxValue;
            for (int i = 0; i < commands_.Count; i++) {
                if (commands_[i].State == sequence.GetGreenState().Display) {
                    List<SignalStatePair> run = new List<SignalStatePair>();
                    // Collects the commands from a green command up to and including the next red
                    // one, wrapping the index. The loop ends only when a red command is reached.
                    for (int j = i; run.Count == 0 || run[run.Count - 1].State != sequence.GetRedState().Display; j = (j + 1) % commands_.Count) {
                        run.Add(commands_[j]);
                    }
                    int begin = commands_[i].Time, end = run[run.Count - 1].Time;
                    // The distance is 0 when the time lies inside the run (cyclically), else it is
                    // the gap to the nearer end. For example, with cycle 60000 and a run from
                    // 50000 to 5000, time 2000 gives 12000 < 15000, so 0.
                    int runDistance = Modulo(time - begin, parent_.CycleTime) < Modulo(end - begin, parent_.CycleTime)
                        ? 0 : Math.Min(Modulo(begin - time, parent_.CycleTime), Modulo(time - end, parent_.CycleTime));
                    // Strict comparison: among runs at equal distance the first in time order is
                    // removed.
                    if (runDistance < distance) {
                        distance = runDistance;
                        removed = run;
                    }
                }
            }
            foreach (SignalStatePair pair in removed) {
                commands_.Remove(pair);
            }
            hasChangedCommands_ = true;
            // False when the remaining commands give no states. The removal is kept all the same.
            return ComputeStatesFromCommands(sequence) != null;
        }

        /// <summary>
        /// Sets the commands for one open interval [begin, end] (modulo the cycle time): the green state begins after the open
        /// fixed states that precede it, the red state begins after the closed fixed states that follow the open interval.
        /// </summary>
        private void SetOpenInterval(SignalStateSequence sequence, SignalGroup signalGroup, int begin, int end) {
            int openAfterGreen, closedAfterGreen, openAfterRed, closedAfterRed;
            SumFixedStatesAfter(sequence, sequence.GetGreenState(), signalGroup, out openAfterGreen, out closedAfterGreen);
            SumFixedStatesAfter(sequence, sequence.GetRedState(), signalGroup, out openAfterRed, out closedAfterRed);

            int cycleTime = parent_.CycleTime;
            // Reset comes before the fixed states and commands, so no command from an earlier
            // program remains.
            Reset();
            AddDefaultFixedStates(sequence, signalGroup);
            // For example, begin 0 with openAfterRed 2000 gives green at 2000, and end 40000 with
            // closedAfterGreen 3000 gives red at 43000.
            AddCommand(new SignalStatePair(sequence.GetGreenState().Display, Modulo(begin + openAfterRed, cycleTime)));
            AddCommand(new SignalStatePair(sequence.GetRedState().Display, Modulo(end + closedAfterGreen, cycleTime)));
            ComputeStatesFromCommands(sequence);
        }

        /// <summary>
        /// The longest open time a cycle allows: the cycle time less the closed fixed states and the minimal red time.
        /// </summary>
        private int GetMaximalOpenDuration(SignalStateSequence sequence, SignalGroup signalGroup) {
            int openAfterGreen, closedAfterGreen, openAfterRed, closedAfterRed;
            SumFixedStatesAfter(sequence, sequence.GetGreenState(), signalGroup, out openAfterGreen, out closedAfterGreen);
            SumFixedStatesAfter(sequence, sequence.GetRedState(), signalGroup, out openAfterRed, out closedAfterRed);
            // The default duration of the red state serves as the minimal red time.
            int minimalRed = GetDefaultDuration(sequence.GetRedState(), sequence, signalGroup);
            // For example, cycle 90000 less 3000, 2000 and a red of 5000 gives 80000. A short
            // cycle can give a negative value.
            return parent_.CycleTime - closedAfterGreen - closedAfterRed - minimalRed;
        }

        private static int Modulo(int time, int cycleTime) {
            // C# % keeps the sign of the dividend, so the cycle time is added before the second %.
            // Modulo(-5000, 60000) is 55000. A cycle time of 0 or less returns the time unchanged.
            return (cycleTime <= 0) ? time : ((time % cycleTime) + cycleTime) % cycleTime;
        }
    }
}
