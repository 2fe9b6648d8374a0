using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig {
    /// <summary>
    /// The program of one signal group in an interstage (<see cref="InterstageProgram"/>): the switching commands
    /// and fixed duration states from the begin (second 0) to the end (the cycle time) of the interstage.
    /// </summary>
    [Serializable]
    public class SignalGroupInterstageProgram : BaseSignalGroupProgram {
        /// <summary>
        /// Kind of <see cref="GetGreenDuration"/>: the signal group is not open during the interstage.
        /// </summary>
        public const int NO_GREEN = 0;

        /// <summary>
        /// Kind of <see cref="GetGreenDuration"/>: the signal group is open during the whole interstage.
        /// </summary>
        public const int COMPLETE_GREEN = 1;

        /// <summary>
        /// Kind of <see cref="GetGreenDuration"/>: the signal group is open at the begin of the interstage and closes.
        /// </summary>
        public const int GREEN_AT_BEGIN = 2;

        /// <summary>
        /// Kind of <see cref="GetGreenDuration"/>: the signal group opens and is open at the end of the interstage.
        /// </summary>
        public const int GREEN_AT_END = 3;

        /// <summary>
        /// Kind of <see cref="GetGreenDuration"/>: the signal group is closed at the begin and at the end and opens in between.
        /// </summary>
        public const int GREEN_IN_BETWEEN = 4;

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalGroupInterstageProgram"/> class.
        /// </summary>
        /// <param name="parent">The interstage program the signal group program belongs to.</param>
        /// <param name="id">The id of the signal group.</param>
        public SignalGroupInterstageProgram(BaseSignalProgram parent, int id)
            : base(parent, id) {
        }

        #region Initialization

        /// <summary>
        /// Initializes the program with the activations of the signal group in the stages the interstage leads from and to
        /// (without such a stage: the activation the program shows now), see the overload with activations.
        /// </summary>
        /// <param name="sequence">The signal state sequence; null for the sequence of the program.</param>
        public override void InitializeDefault(SignalControl signalControl, Configuration configuration, SignalStateSequence sequence) {
            if (sequence == null) {
                sequence = configuration.GetSignalStateSequence(signalSequence_);
            }
            StageActivation fromActivation, toActivation;
            GetActivations(signalControl, sequence, out fromActivation, out toActivation);
            InitializeDefault(signalControl, configuration, sequence, fromActivation, toActivation);
        }

        /// <summary>
        /// Initializes the program for the given activations: a signal group on (off) at both ends is open (closed) the whole
        /// interstage; one switched off closes at the begin, one switched on opens at the end of the interstage, each with the
        /// default durations of its fixed states. An unknown activation takes the other one.
        /// </summary>
        public void InitializeDefault(SignalControl signalControl, Configuration configuration, SignalStateSequence sequence, StageActivation fromActivation, StageActivation toActivation) {
            if (sequence == null) {
                sequence = configuration.GetSignalStateSequence(signalSequence_);
            }
            SignalGroup signalGroup = signalControl.GetSignalGroup(id_);
            if (TryInitializePermanent(sequence, signalGroup)) {
                return;
            }

            if (fromActivation == StageActivation.Unknown) {
                fromActivation = toActivation;
            }
            if (toActivation == StageActivation.Unknown) {
                toActivation = fromActivation;
            }

            int cycleTime = parent_.CycleTime;
            int openAfterGreen, closedAfterGreen, openAfterRed, closedAfterRed;
            SumFixedStatesAfter(sequence, sequence.GetGreenState(), signalGroup, out openAfterGreen, out closedAfterGreen);
            SumFixedStatesAfter(sequence, sequence.GetRedState(), signalGroup, out openAfterRed, out closedAfterRed);

            IntervalList intervals = new IntervalList();
            if (fromActivation == StageActivation.On && toActivation == StageActivation.On) {
                intervals.Add(new IntervalItem(0, cycleTime));
            } else if (fromActivation == StageActivation.On) {
                intervals.Add(new IntervalItem(0, openAfterGreen));
            } else if (toActivation == StageActivation.On) {
                intervals.Add(new IntervalItem(cycleTime - openAfterRed, cycleTime));
            }
            SetOpenIntervals(sequence, signalGroup, intervals);
        }

        /// <summary>
        /// Initializes the program so that the signal group is open during the reserves (the times free of intergreen conflicts)
        /// adjoining the begin if it is on in the stage the interstage leads from, and those adjoining the end if it is on in the
        /// stage the interstage leads to.
        /// </summary>
        /// <param name="sequence">The signal state sequence; null for the sequence of the program.</param>
        /// <param name="reserves">The reserve intervals within the interstage.</param>
        public override void InitializeOptimal(SignalControl signalControl, Configuration configuration, SignalStateSequence sequence, IntervalList reserves) {
            if (sequence == null) {
                sequence = configuration.GetSignalStateSequence(signalSequence_);
            }
            StageActivation fromActivation, toActivation;
            GetActivations(signalControl, sequence, out fromActivation, out toActivation);

            int cycleTime = parent_.CycleTime;
            IntervalList intervals = new IntervalList();
            if (reserves != null) {
                foreach (IntervalItem reserve in reserves) {
                    bool atBegin = fromActivation == StageActivation.On && reserve.Begin <= 0 && reserve.End > 0;
                    bool atEnd = toActivation == StageActivation.On && reserve.End >= cycleTime && reserve.Begin < cycleTime;
                    if (atBegin || atEnd) {
                        intervals.Add(new IntervalItem(Math.Max(0, reserve.Begin), Math.Min(cycleTime, reserve.End)));
                    }
                }
            }
            if (intervals.Count == 0) {
                InitializeDefault(signalControl, configuration, sequence, fromActivation, toActivation);
                return;
            }
            InitializeOptimal(signalControl, configuration, sequence, intervals, fromActivation, toActivation);
        }

        /// <summary>
        /// Initializes the program from the open intervals computed for the interstage: the signal group is open during each
        /// interval (an interval from 0 means it is open from the begin, one up to the cycle time means it stays open to the end);
        /// the closed fixed states follow an interval, the closed and open fixed states leading to green precede it.
        /// Without intervals the default program for the activations is set.
        /// </summary>
        /// <param name="intervals">The open intervals within [0, CycleTime].</param>
        public void InitializeOptimal(SignalControl signalControl, Configuration configuration, SignalStateSequence sequence, IntervalList intervals, StageActivation fromActivation, StageActivation toActivation) {
            if (sequence == null) {
                sequence = configuration.GetSignalStateSequence(signalSequence_);
            }
            SignalGroup signalGroup = signalControl.GetSignalGroup(id_);
            if (TryInitializePermanent(sequence, signalGroup)) {
                return;
            }
            if (intervals == null || intervals.Count == 0) {
                InitializeDefault(signalControl, configuration, sequence, fromActivation, toActivation);
                return;
            }
            SetOpenIntervals(sequence, signalGroup, intervals);
        }

        /// <summary>
        /// Initializes the program of an interstage imported from VISUM: a signal group switched off closes at the begin, one
        /// switched on opens at the end of the interstage (see <see cref="InitializeDefault(SignalControl, Configuration, SignalStateSequence, StageActivation, StageActivation)"/>).
        /// </summary>
        /// <returns>false if the fixed states of the switch do not fit into the duration of the interstage.</returns>
        public bool InitializeForVisum(SignalControl signalControl, Configuration configuration, SignalStateSequence sequence, SignalGroup signalGroup, StageActivation fromActivation, StageActivation toActivation) {
            InitializeDefault(signalControl, configuration, sequence, fromActivation, toActivation);
            if (states_ == null) {
                return false;
            }
            foreach (SignalStatePair pair in states_) {
                if (pair.Time < 0) {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Queries

        /// <summary>
        /// Gets the activation the program shows at the begin of the interstage: on if the signal group shows the green state
        /// of the sequence, off otherwise; unknown without signal states.
        /// </summary>
        public StageActivation GetFromStageActivation(SignalStateSequence sequence) {
            SignalStateList states = ComputeStatesFromCommands(sequence);
            if (states == null || states.Count == 0) {
                return StageActivation.Unknown;
            }
            return ToActivation(sequence, states.FirstItem.State.State);
        }

        /// <summary>
        /// Gets the activation the program shows at the end of the interstage: on if the signal group shows the green state
        /// of the sequence, off otherwise; unknown without signal states.
        /// </summary>
        public StageActivation GetToStageActivation(SignalStateSequence sequence) {
            SignalStateList states = ComputeStatesFromCommands(sequence);
            if (states == null || states.Count == 0) {
                return StageActivation.Unknown;
            }
            SignalStateList.ListItem last = (states.Offset != 0) ? states.FirstItem : states.FirstItem.Previous;
            return ToActivation(sequence, last.State.State);
        }

        /// <summary>
        /// Gets the time of the last switch of the signal group (minimal end of the interstage) and the time of its first
        /// switch (maximal start); without a switch 0 and the cycle time.
        /// </summary>
        public void GetMinimalEndAndMaximalStart(out int minimalEnd, out int maximalStart, SignalControl signalControl, Configuration configuration) {
            minimalEnd = 0;
            maximalStart = parent_.CycleTime;

            SignalStateSequence sequence = configuration.GetSignalStateSequence(signalSequence_);
            if (sequence == null) {
                return;
            }
            List<SignalStatePair> timeline = GetTimeline(sequence);
            if (timeline == null || timeline.Count < 2) {
                return;
            }
            maximalStart = timeline[0].Time;
            minimalEnd = parent_.CycleTime - timeline[timeline.Count - 1].Time;
        }

        /// <summary>
        /// Gets how the signal group is open during the interstage.
        /// </summary>
        /// <returns>The kind (<see cref="NO_GREEN"/>, <see cref="COMPLETE_GREEN"/>, <see cref="GREEN_AT_BEGIN"/>,
        /// <see cref="GREEN_AT_END"/>, <see cref="GREEN_IN_BETWEEN"/>) as state, and as time the open duration
        /// (the cycle time for <see cref="NO_GREEN"/>).</returns>
        public SignalStatePair GetGreenDuration(SignalStateSequence sequence) {
            int cycleTime = parent_.CycleTime;
            List<SignalStatePair> timeline = GetTimeline(sequence);
            if (timeline == null) {
                return new SignalStatePair(NO_GREEN, cycleTime);
            }

            int open = 0;
            foreach (SignalStatePair pair in timeline) {
                if (IsOpen(sequence, pair.State)) {
                    open += pair.Time;
                }
            }
            if (open >= cycleTime && open > 0) {
                return new SignalStatePair(COMPLETE_GREEN, cycleTime);
            }

            if (IsOpen(sequence, timeline[0].State)) {
                int duration = 0;
                for (int i = 0; i < timeline.Count && IsOpen(sequence, timeline[i].State); i++) {
                    duration += timeline[i].Time;
                }
                return new SignalStatePair(GREEN_AT_BEGIN, duration);
            }
            if (IsOpen(sequence, timeline[timeline.Count - 1].State)) {
                int duration = 0;
                for (int i = timeline.Count - 1; i >= 0 && IsOpen(sequence, timeline[i].State); i--) {
                    duration += timeline[i].Time;
                }
                return new SignalStatePair(GREEN_AT_END, duration);
            }
            if (open == 0) {
                return new SignalStatePair(NO_GREEN, cycleTime);
            }
            return new SignalStatePair(GREEN_IN_BETWEEN, open);
        }

        /// <summary>
        /// Checks whether the signal group shows its green state more than once in the interstage.
        /// </summary>
        public override bool HasSecondGreenTime(SignalStateSequence sequence) {
            return ShowsGreenStateTwice(sequence.GetGreenState(), GetTimeline(sequence));
        }

        /// <summary>
        /// Gets the signal states in the order they are shown from the begin (0) to the end (the cycle time) of the
        /// interstage, equal neighbours joined, each with its duration (zero durations kept).
        /// </summary>
        /// <returns>The states or null if the program has no consistent states.</returns>
        internal List<SignalStatePair> GetTimeline(SignalStateSequence sequence) {
            SignalStateList states = ComputeStatesFromCommands(sequence);
            if (states == null || states.Count == 0) {
                return null;
            }
            List<SignalStatePair> timeline = new List<SignalStatePair>();
            SignalStateList.ListItem item = states.FirstItem;
            AppendToTimeline(timeline, item.State.State, item.State.Time - states.Offset);
            for (item = item.Next; item != states.FirstItem; item = item.Next) {
                AppendToTimeline(timeline, item.State.State, item.State.Time);
            }
            if (states.Offset > 0) {
                AppendToTimeline(timeline, states.FirstItem.State.State, states.Offset);
            }
            return timeline;
        }

        #endregion

        #region Helpers

        private static void AppendToTimeline(List<SignalStatePair> timeline, int state, int time) {
            if (timeline.Count > 0 && timeline[timeline.Count - 1].State == state) {
                timeline[timeline.Count - 1].Time += time;
            } else {
                timeline.Add(new SignalStatePair(state, time));
            }
        }

        /// <summary>
        /// The activations of the signal group in the stages the interstage leads from and to; where a stage is missing,
        /// the activation the program shows now.
        /// </summary>
        private void GetActivations(SignalControl signalControl, SignalStateSequence sequence, out StageActivation fromActivation, out StageActivation toActivation) {
            InterstageProgram interstage = parent_ as InterstageProgram;
            Stage fromStage = (interstage == null) ? null : signalControl.GetStage(interstage.FromStage);
            Stage toStage = (interstage == null) ? null : signalControl.GetStage(interstage.ToStage);
            fromActivation = (fromStage != null) ? fromStage.GetSignalGroupActivation(id_) : GetFromStageActivation(sequence);
            toActivation = (toStage != null) ? toStage.GetSignalGroupActivation(id_) : GetToStageActivation(sequence);
        }

        private static StageActivation ToActivation(SignalStateSequence sequence, int state) {
            SignalState greenState = sequence.GetGreenState();
            return (greenState != null && greenState.Display == state) ? StageActivation.On : StageActivation.Off;
        }

        private static bool IsOpen(SignalStateSequence sequence, int display) {
            SignalState state = sequence.GetSignalState(display);
            return state != null && !state.IsClosed;
        }

        /// <summary>
        /// Sets the commands for the open intervals: open from the begin if an interval starts at 0 (else the red state),
        /// the green state after the fixed states leading to it, the red state after the closed fixed states following an
        /// interval that ends before the end of the interstage.
        /// </summary>
        private void SetOpenIntervals(SignalStateSequence sequence, SignalGroup signalGroup, IntervalList intervals) {
            SignalState greenState = sequence.GetGreenState();
            SignalState redState = sequence.GetRedState();
            int openAfterGreen, closedAfterGreen, openAfterRed, closedAfterRed;
            SumFixedStatesAfter(sequence, greenState, signalGroup, out openAfterGreen, out closedAfterGreen);
            SumFixedStatesAfter(sequence, redState, signalGroup, out openAfterRed, out closedAfterRed);

            List<IntervalItem> items = new List<IntervalItem>();
            foreach (IntervalItem item in intervals) {
                items.Add(item);
            }
            items.Sort(delegate(IntervalItem lhs, IntervalItem rhs) { return lhs.Begin.CompareTo(rhs.Begin); });

            int cycleTime = parent_.CycleTime;
            Reset();
            AddDefaultFixedStates(sequence, signalGroup);
            if (items.Count == 0 || items[0].Begin > 0) {
                AddCommand(new SignalStatePair(redState.Display, 0));
            }
            foreach (IntervalItem item in items) {
                if (item.Begin <= 0) {
                    AddCommand(new SignalStatePair(greenState.Display, 0));
                } else {
                    AddCommand(new SignalStatePair(greenState.Display, item.Begin + openAfterRed));
                }
                if (item.End < cycleTime) {
                    AddCommand(new SignalStatePair(redState.Display, item.End + closedAfterGreen));
                }
            }
            ComputeStatesFromCommands(sequence);
        }

        #endregion
    }
}
