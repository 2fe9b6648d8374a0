/*
 * Models one signal group's timing within a signal program in two linked forms. One form is a
 * sorted list of commands giving the second at which each variable state begins, plus a table of
 * fixed-state durations. The other is a circular list of state durations shifted by an offset.
 * ComputeStatesFromCommands and ComputeCommandsFromStates convert from one form to the other, each
 * only when the dirty flag for its source side is set, and both take the cycle time from the
 * parent program. GetStateAt, the interval builders and Validate read the state list, while
 * concrete subclasses supply default and optimal initialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace DRAVOLIA.Vision.Vissig {
    /// <summary>
    /// Base for a signal group's program; concrete subclasses decide how to build default and
    /// optimal programs and whether a second green exists.
    /// </summary>
    [Serializable()]
    [DebuggerDisplay("{id_}")]
    public abstract class BaseSignalGroupProgram : ICloneable {
        /// <summary>
        /// Pairs of (state display, second at which that variable state starts); fixed-duration
        /// states never appear here.
        /// </summary>
        protected List<SignalStatePair> commands_ = new List<SignalStatePair>();
        /// <summary>
        /// Keyed by state display; each value holds (display, duration) for a fixed-duration state,
        /// and only the first occurrence of a display is kept when derived from states.
        /// </summary>
        protected Dictionary<int, SignalStatePair> fixedStates_ = new Dictionary<int, SignalStatePair>();
        /// <summary>
        /// Set when commands or fixed states are added, so the next ComputeStatesFromCommands
        /// rebuilds states_ instead of returning the cached list.
        /// </summary>
        protected bool hasChangedCommands_ = false;
        /// <summary>
        /// Set when states_ is replaced or a fixed duration is changed, which lets
        /// ComputeCommandsFromStates rebuild the commands.
        /// </summary>
        protected bool hasChangedStates_ = false;
        /// <summary>
        /// Not computed here; Validate only reports it when false.
        /// </summary>
        protected bool isValid_ = true;
        /// <summary>
        /// Id passed to Configuration.GetSignalStateSequence to find this group's state sequence.
        /// </summary>
        protected int signalSequence_ = 1;
        /// <summary>
        /// Circular list of (display, duration) pairs; the first item starts at second -Offset, and
        /// null means no consistent program could be built.
        /// </summary>
        protected SignalStateList states_;
        /// <summary>
        /// Supplies CycleTime, IsCycle and Intergreens; Clone shares it rather than copying it.
        /// </summary>
        protected BaseSignalProgram parent_;
        protected int id_;
        protected int index_;

        public BaseSignalGroupProgram(BaseSignalProgram parent, int id) {
            parent_ = parent;
            id_ = id;
        }

        public object Clone() {
            // MemberwiseClone copies the flags, ids and parent reference, and the three
            // collections are then replaced with fresh copies so edits to the clone don't reach
            // this program.
            BaseSignalGroupProgram sgProgram = (BaseSignalGroupProgram)this.MemberwiseClone();
            sgProgram.states_ = null;
            if (states_ != null) {
                sgProgram.states_ = new SignalStateList();
                foreach (SignalStatePair st in states_) {
                    sgProgram.states_.Add(new SignalStatePair(st.State, st.Time));
                }
                // The fresh list is shifted through Move by the source's Offset so both lists
                // place their first state at the same second.
                sgProgram.states_.Move(this.states_.Offset);
            }

            sgProgram.commands_ = new List<SignalStatePair>();
            foreach (SignalStatePair st in commands_) {
                sgProgram.commands_.Add(new SignalStatePair(st.State, st.Time));
            }

            sgProgram.fixedStates_ = new Dictionary<int, SignalStatePair>();
            foreach (KeyValuePair<int, SignalStatePair> st in fixedStates_) {
                sgProgram.fixedStates_.Add(st.Key, new SignalStatePair(st.Value.State, st.Value.Time));
            }
            return sgProgram;
        }

        public bool IsValid { get { return isValid_;} set { isValid_ = value; }}
       
        /// <summary>
        /// Concatenation treats a null errorText as empty, so the first line needs no special case.
        /// </summary>
        protected void AddErrorLine(String errorLine, ref String errorText) {
            errorText += errorLine + "\n";
        }

        public virtual bool Validate(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, out String errorText) {
            // Stays null when no check fails.
            errorText = null;
            bool validated = true;

            SignalProgramStyle signalProgramStyle = new SignalProgramStyle();
            signalProgramStyle.SignalProgram = this.parent_;
            signalProgramStyle.UserConfiguration = userConfiguration;
            signalProgramStyle.Configuration = configuration;
            signalProgramStyle.SignalControl = signalControl;
            IntergreenMatrix ig = signalControl.GetIntergreenMatrix(parent_.Intergreens);
            // Interstage programs use a different renderer and skip the minimum-time checks for
            // permanent green or red sequences.
            bool isInterstage = this.parent_ is InterstageProgram;

            SignalGroupProgramRenderer renderer;
            if (isInterstage) {
                renderer = new SignalGroupInterstageProgramRenderer();
            } else {
                renderer = new SignalGroupSignalProgramRenderer();
            }

            SignalStateSequence signalSequence = configuration.GetSignalStateSequence(SignalSequence);

            // Check if internally / structurally consistent.
            SignalStateList states = ComputeStatesFromCommands(signalSequence);

            // Check for intergreen violations.
            IntervalList intergreenConcurrencies = null;
            IntervalList intergreenConflicts = null;
            if (ig != null) {
                renderer.ComputeReservesAndConflicts(this, signalSequence, states, ig, signalProgramStyle, out intergreenConflicts, out intergreenConcurrencies);
            }

            // Check for minimum green and red time violations.
            IntervalList minGreenTimeViolations = null;
            IntervalList minRedTimeViolations = null;
            // A permanent green sequence in an interstage has no green phase to measure, so only
            // the other programs are checked; the red check below mirrors this.
            if (!isInterstage || !signalSequence.IsPermanentGreenSequence()) {
                renderer.ComputeMinTimeViolations(this, GetVariableGreenTimes(signalSequence), signalSequence.GetGreenState(), signalProgramStyle, out minGreenTimeViolations);
            }
            if (!isInterstage || !signalSequence.IsPermanentRedSequence()) {
                renderer.ComputeMinTimeViolations(this, GetVariableRedTimes(signalSequence), signalSequence.GetRedState(), signalProgramStyle, out minRedTimeViolations);
            }

            // Handle findings.
            if (intergreenConflicts != null && intergreenConflicts.Count > 0) {
                AddErrorLine(Translator.Translate("Intergreen violated."), ref errorText);
                validated = false;
            }

            if (minGreenTimeViolations != null && minGreenTimeViolations.Count > 0) {
                AddErrorLine(Translator.Translate("Minimum green time violated."), ref errorText);
                validated = false;
            }
            if (minRedTimeViolations != null && minRedTimeViolations.Count > 0) {
                AddErrorLine(Translator.Translate("Minimum red time violated."), ref errorText);
                validated = false;
            }
            if (!IsValid) {
                AddErrorLine(Translator.Translate("The signal group program is not consistent with the definition."), ref errorText);
                validated = false;
            }

            // An interstage passes only if at least one sibling group program, this one included,
            // has a computed first state of duration 0; this recomputes every sibling's states_.
            if (isInterstage) {
                bool changed = false;
                foreach (BaseSignalGroupProgram bsgProgram in ((InterstageProgram)this.parent_).SignalGroupPrograms) {
                    signalSequence = configuration.GetSignalStateSequence(bsgProgram.SignalSequence);
                    states = bsgProgram.ComputeStatesFromCommands(signalSequence);
                    if (states != null && states.FirstItem != null && states.FirstItem.State.Time == 0) {
                        changed = true;
                        break;
                    }
                }
                if (!changed) {
                    AddErrorLine(Translator.Translate("All signal groups unchanged during first second."), ref errorText);
                    validated = false;
                }
            }
            return validated;
        }

        /// <summary>
        /// Dirty flags are left as they are, but with states_ null the next
        /// ComputeStatesFromCommands rebuilds anyway.
        /// </summary>
        public void Reset() {
            states_ = null;
            isValid_ = true;
            commands_.Clear();
            fixedStates_.Clear();
        }

        /// <summary>
        /// Returns the display shown at a second by adding durations from -Offset until the running
        /// end passes it. Example: Offset 5 and states A 10, B 20 give A for second 3, B for 10,
        /// and -1 for 30.
        /// </summary>
        public int GetStateAt(SignalStateSequence sequence, int second) {
            ComputeStatesFromCommands(sequence);
            if (states_ == null) return -1;
            int pos = -states_.Offset;
            IEnumerator<SignalStatePair> iter = states_.GetEnumerator(true, false);
            while (iter.MoveNext()) {
                SignalStatePair sig = iter.Current;
                pos += sig.Time;
                if (second < pos) return sig.State;
            }
            return -1;
        }

        public SignalStateList SignalStates {
            get {
                return states_;
            }
            set {
                states_ = value;
                hasChangedStates_ = true;
            }
        }

        /// <summary>
        /// A live view of the dictionary's values, not a snapshot.
        /// </summary>
        public ICollection<SignalStatePair> FixedStates {
            get {
                return fixedStates_.Values;
            }
        }

        public ReadOnlyCollection<SignalStatePair> Commands {
            get {
                return commands_.AsReadOnly();
            }
        }

        public int SignalSequence {
            get {
                return signalSequence_;
            }
            set {
                signalSequence_ = value;
            }
        }

        public int Id {
            get {
                return id_;
            }
            set {
                id_ = value;
            }
        }

        public int Index {
            get {
                return index_;
            }
            set {
                index_ = value;
            }
        }


        public BaseSignalProgram SignalProgram {
            get {
                return parent_;
            }
            internal set {
                parent_ = value;
            }
        }

        public void AddCommand(SignalStatePair cmd) {
            hasChangedCommands_ = true;
            commands_.Add(cmd);
        }

        /// <summary>
        /// Orders commands by start second; on equal times the comparer falls back to the pairs'
        /// current positions in the list.
        /// </summary>
        public void SortCommands() {
            commands_.Sort(delegate(SignalStatePair lhs, SignalStatePair rhs) {
                if (lhs.Time != rhs.Time) return lhs.Time.CompareTo(rhs.Time);
                return commands_.IndexOf(lhs).CompareTo(commands_.IndexOf(rhs));
            });
        }

        /// <summary>
        /// Replacing an existing duration counts as a state change, while a new display counts as a
        /// command change, since it alters how commands expand into states. Returns true only for a
        /// new display.
        /// </summary>
        public bool AddFixedState(SignalStatePair fixedState) {
            if (fixedStates_.ContainsKey(fixedState.State)) {
                fixedStates_[fixedState.State] = fixedState;
                hasChangedStates_ = true;
                return false;
            }

            hasChangedCommands_ = true;
            fixedStates_.Add(fixedState.State, fixedState);
            return true;
        }

        /// <summary>
        /// Unlike AddFixedState, an unknown display is ignored.
        /// </summary>
        public void ChangeFixedState(SignalStatePair fixedState) {
            if (fixedStates_.ContainsKey(fixedState.State)) {
                fixedStates_[fixedState.State] = fixedState;
                hasChangedStates_ = true;
            }
        }

        public bool HasChanged {
            get {
                return hasChangedStates_ || hasChangedCommands_;
            }
        }

        /// <summary>
        /// Rebuilds commands and fixed durations from states_ in one lap of the circular list,
        /// starting at second -Offset. A variable state produces a command only when it starts at
        /// second 0 or later. Example with Offset 3 and states G 10, Y 3 (fixed), R 17: G is
        /// skipped at -3, Y gives fixed Y = 3, and R gives command (R, 10).
        /// </summary>
        public virtual bool ComputeCommandsFromStates(SignalStateSequence sequence) {
            if (!hasChangedStates_ || states_ == null) return false;
            commands_.Clear();
            fixedStates_.Clear();

            int pos = -states_.Offset;
            SignalStateList.ListItem listItem = states_.FirstItem;
            SignalState sigCur;
            do {
                sigCur = sequence.GetSignalState(listItem.State.State);
                if (sigCur.IsFixedDuration) {
                    if (!fixedStates_.ContainsKey(sigCur.Display)) {
                        fixedStates_.Add(sigCur.Display, new SignalStatePair(sigCur.Display, listItem.State.Time));
                    }
                } else if (pos >= 0) {
                    commands_.Add(new SignalStatePair(sigCur.Display, pos));
                }
                pos += listItem.State.Time;
                listItem = listItem.Next;
            } while (listItem != states_.FirstItem);

            // After the lap, listItem is the first item again. With a nonzero offset, its start
            // was skipped as negative, so it is added at the wrapped second; in the example above
            // this gives (G, 27).
            sigCur = sequence.GetSignalState(listItem.State.State);
            if (states_.Offset != 0 && !sigCur.IsFixedDuration) {
                commands_.Add(new SignalStatePair(listItem.State.State, pos));
            }
            hasChangedStates_ = false;
            return true;
        }


        /// <summary>
        /// Expands commands into states. Starting at the earliest command, it follows the sequence:
        /// each state that matches the current command runs until the next command, and each state
        /// in between is a fixed state carved from the end of the previous variable state. Example
        /// with cycle 60, commands (G,0), (R,30), fixed Y 3 and RY 2: G 27, Y 3, R 28, RY 2.
        /// </summary>
        public virtual SignalStateList ComputeStatesFromCommands(SignalStateSequence sequence) {
            // Returns the cached list when nothing that feeds it has changed.
            if (!hasChangedCommands_ && states_ != null && states_.Count != 0) return states_;
            states_ = new SignalStateList();
            SortCommands();

            // A one-state sequence shows that state for the whole cycle and ignores commands.
            if (sequence.SignalStates.Count == 1) {
                states_.Add(new SignalStatePair(sequence.SignalStates[0].Display, parent_.CycleTime));
            } else {
                if (commands_.Count == 0) {
                    states_ = null;
                    return null;
                }

                IEnumerator<SignalStatePair> commandIter = commands_.GetEnumerator();
                commandIter.MoveNext();
                SignalStatePair cmd = commandIter.Current;
                SignalStatePair prevCmd = cmd;
                SignalStatePair prevState = null;
                SignalState sig = sequence.GetSignalState(cmd.State);
                bool isCycle = false;

                // The walk ends when the sequence has no following state, after the wrap back to
                // the first command, or when the parent is not cyclic.
                for (; sig != null; sig = sequence.GetFollowingState(sig)) {
                    if (sig.Display != prevCmd.State) {
                        // Insert intermediate states.
                        SignalStatePair fixedState;
                        // Any intermediate state without a stored fixed duration makes the program
                        // inconsistent, so the result is null.
                        fixedStates_.TryGetValue(sig.Display, out fixedState);
                        if (fixedState == null) {
                            states_ = null;
                            return null;
                        }
                        // Shortening the previous variable state keeps the next command's second
                        // as the start of the next variable state.
                        if (prevState != null) prevState.Time -= fixedState.Time;
                        states_.Add(new SignalStatePair(fixedState.State, fixedState.Time));
                    } else {
                        if (isCycle) break;
                        if (commandIter.MoveNext()) {
                            // Rejects a next command earlier than the previous one, or a previous
                            // command past the cycle end.
                            if (commandIter.Current.Time < prevCmd.Time || prevCmd.Time > parent_.CycleTime) {
                                states_ = null;
                                return null;
                            }
                            prevState = new SignalStatePair(sig.Display, (commandIter.Current.Time - prevCmd.Time));
                            states_.Add(prevState);
                            prevCmd = commandIter.Current;
                        } else {
                            // Wrap to first command.
                            if (prevCmd.Time > parent_.CycleTime) {
                                states_ = null;
                                return null;
                            }
                            // The last variable state runs through the cycle end and on to the
                            // first command's second: 60 - 30 + 0 = 30 in the example above,
                            // before RY takes its 2 seconds.
                            prevState = new SignalStatePair(sig.Display, (parent_.CycleTime - prevCmd.Time + cmd.Time));
                            states_.Add(prevState);
                            if (!parent_.IsCycle) {
                                break;
                            }
                            prevCmd = cmd;
                            // Another pass inserts the fixed states between the last and first
                            // commands, and then stops at the first command's state.
                            isCycle = true;
                        }
                    }
                }
                // Shifts the list so its first state starts at the first command's second.
                states_.Move(-cmd.Time);
            }
            hasChangedCommands_ = false;
            // Occurs, for example, when a command's display is not in the sequence, so the loop
            // never runs.
            if (states_.Count == 0) states_ = null;
            return states_;
        }

        /// <summary>
        /// Permanent sequences ignore the given data and use the subclass default. Otherwise
        /// commands are copied as given, and for fixed states the first entry per display wins.
        /// </summary>
        public void Initialize(SignalControl signalControl, Configuration configuration, SignalStateSequence sequence, ICollection<SignalStatePair> commands, ICollection<SignalStatePair> fixedStates) {
            if (sequence.IsPermanentSequence()) {
                InitializeDefault(signalControl, configuration, sequence);
                return;
            }
            
            commands_.Clear();
            commands_.AddRange(commands);
            fixedStates_.Clear();

            foreach (SignalStatePair fixedState in fixedStates) {
                if (!fixedStates_.ContainsKey(fixedState.State)) {
                    fixedStates_.Add(fixedState.State, fixedState);
                }
            }
            ComputeStatesFromCommands(sequence);
        }

        public abstract void InitializeDefault(SignalControl signalControl, Configuration configuration, SignalStateSequence sequence);

        public abstract void InitializeOptimal(SignalControl signalControl, Configuration configuration, SignalStateSequence sequence, IntervalList reserves);

        /// <summary>
        /// Collects intervals where the given state is shown. The first item is tested only after a
        /// full lap, so with Offset 0, G 10, R 20 and cycle 30 the green interval comes out as [30,
        /// 40]. Returns an empty list when no states can be built or state is null.
        /// </summary>
        public IntervalList GetVariableTimes(SignalStateSequence sequence, SignalState state) {
            IntervalList times = new IntervalList();
            SignalStateList sList = ComputeStatesFromCommands(sequence);
            if (sList == null || state == null) return times;

            int pos = -sList.Offset;
            SignalStateList.ListItem curItem = sList.FirstItem;
            while (pos < parent_.CycleTime) {
                pos += curItem.State.Time;
                curItem = curItem.Next;
                // Stops once the walk reaches a recorded start again one cycle later, so no
                // interval is listed twice.
                if (times.Count > 0 && times[0].Begin == pos - parent_.CycleTime) { break; }

                if (curItem.State.State == state.Display) {
                    if (this is SignalGroupInterstageProgram && curItem == sList.FirstItem) {
                        // For an interstage, the first state is reported as open from int.MinValue
                        // up to its duration.
                        times.Add(new IntervalItem(int.MinValue, curItem.State.Time));
                    } else {
                        times.Add(new IntervalItem(pos, pos + curItem.State.Time));
                    }
                }
            }
            return times;
        }

        /// <summary>
        /// A permanent green gets one interval reaching a second past both cycle ends; a permanent
        /// red gets none.
        /// </summary>
        public IntervalList GetVariableGreenTimes(SignalStateSequence sequence) {
            IntervalList labelGreenTimes = new IntervalList();
            if (sequence.IsPermanentGreenSequence()) {
                // Label always must be displayed.
                labelGreenTimes.Add(new IntervalItem(-1, parent_.CycleTime + 1));
            } else if (!sequence.IsPermanentRedSequence()) {
                labelGreenTimes = GetVariableTimes(sequence, sequence.GetGreenState());
            }
            return labelGreenTimes;
        }

        /// <summary>
        /// Mirror of GetVariableGreenTimes with red and green swapped.
        /// </summary>
        public IntervalList GetVariableRedTimes(SignalStateSequence sequence) {
            IntervalList labelRedTimes = new IntervalList();
            if (sequence.IsPermanentRedSequence()) {
                // Label always must be displayed.
                labelRedTimes.Add(new IntervalItem(-1, parent_.CycleTime + 1));
            } else if (!sequence.IsPermanentGreenSequence()) {
                labelRedTimes = GetVariableTimes(sequence, sequence.GetRedState());
            }
            return labelRedTimes;
        }

		// Intervals all must not wrap around parent.CycleTime.
        public virtual IntervalList GetGreenTimes(SignalStateSequence sequence, int intergreenTimeInFront, int intergreenTimeInBack) {
            IntervalList greenTimes = new IntervalList();
            int cycleTime = parent_.CycleTime;
            if (states_ == null) return greenTimes;

            int sum = -states_.Offset;
            SignalStateList.ListItem item = states_.FirstItem;
            if (item == null) return greenTimes;

            int intervalBegin = Int32.MaxValue;
            SignalStateList.ListItem intervalListItem = null;
            bool haveWrapSum = true;    // Identifies that we have enough wrap points.

            // If current state is not closed; compute sum for initial state *BEFORE* encountering first closed state.
            if (!sequence.GetSignalState(item.State.State).IsClosed) {
                intervalBegin = sum; // First make interval [0, s2], and adjust later.
                intervalListItem = item;     // List item at which interval begin.
                item = item.Previous;
                while (item != states_.FirstItem) {
                    if (sequence.GetSignalState(item.State.State).IsClosed) break;
                    sum -= item.State.Time;
                    item = item.Previous;
                }
                intervalBegin = sum;         // Set interval begin value.
                intervalListItem = item.Next;// Set list item at which interval begin.

                sum = -states_.Offset;
                item = states_.FirstItem;    // Go to first state to handle wrapping.
            }

            // Example: cycle 60, Offset 0, an open state of 27 then a closed one of 33, front 2,
            // back 3. The run begins at 0, so beginSum is -2 and nextSum is 30, giving [0, 30] and
            // [58, 60].
            do {
                if (sequence.GetSignalState(item.State.State).IsClosed) {
                    if (intervalBegin != Int32.MaxValue) {
                        int beginSum = intervalBegin - intergreenTimeInFront;
                        int nextSum = sum + intergreenTimeInBack;
                        if (beginSum < 0) {
                            greenTimes.Add(new IntervalItem(0, nextSum));
                            greenTimes.Add(new IntervalItem(cycleTime + beginSum, cycleTime));
                        } else if (nextSum > cycleTime) {
                            greenTimes.Add(new IntervalItem(0, nextSum - cycleTime));
                            greenTimes.Add(new IntervalItem(beginSum, cycleTime));
                        } else {
                            greenTimes.Add(new IntervalItem(beginSum, nextSum));
                        }

                        intervalBegin = Int32.MaxValue;
                        intervalListItem = null;
                    }
                } else { // Green state.
                    if (intervalBegin == Int32.MaxValue) {
                        intervalBegin = sum;
                        intervalListItem = item;
                    }
                }
                sum += item.State.Time;
                item = item.Next;
                if (item == states_.FirstItem) haveWrapSum = false;
            } while (haveWrapSum || (intervalBegin != Int32.MaxValue && intervalListItem != item));

            // When the loop ends on the run's own starting item, no closed state was found and the
            // group is open all cycle.
            if (intervalListItem == item) greenTimes.Add(new IntervalItem(0, cycleTime));
            return greenTimes;
        }

        /// <summary>
        /// Returns null when there is no open interval. A run split at the cycle end shows up as a
        /// first interval starting at 0 and a last one ending at the cycle time, and these are
        /// merged into one duration: [0,10], [30,45], [55,60] give 15 and 15.
        /// </summary>
        public List<int> GetGreenDurations(Configuration configuration) {
            SignalStateSequence sequence = configuration.GetSignalStateSequence(SignalSequence);
            IntervalList intervals = GetGreenTimes(sequence, 0, 0);
            if (intervals.Count == 0) {
                return null;
            }
            List<int> greenDurations = new List<int>();
            for (int i = 0; i < intervals.Count; i++) {
                greenDurations.Add( intervals[i].End - intervals[i].Begin);
            }
            if (intervals.Count > 1 && intervals[0].Begin == 0 && intervals[intervals.Count - 1].End == SignalProgram.CycleTime) {
                greenDurations[0] += greenDurations[greenDurations.Count - 1];
                greenDurations.Remove(greenDurations[greenDurations.Count - 1]);
            }
            return greenDurations;
        }

        /// <summary>
        /// Returns 0 when there is no green; the same holds for GetMinGreenTime.
        /// </summary>
        public int GetMaxGreenTime(Configuration configuration) {
            List<int> greenDurations = GetGreenDurations(configuration);
            if (greenDurations != null) {
                greenDurations.Sort();
                return greenDurations[greenDurations.Count - 1];
            } else {
                return 0;
            }
        }

        public int GetMinGreenTime(Configuration configuration) {
            List<int> greenDurations = GetGreenDurations(configuration);
            if (greenDurations != null) {
                greenDurations.Sort();
                return greenDurations[0];
            } else {
                return 0;
            }
        }

        public abstract bool HasSecondGreenTime(SignalStateSequence sequence); 

        /// <summary>
        /// Checks whether the green state is shown more than once in the states.
        /// </summary>
        /// <param name="greenState">The green state of the sequence (null: false).</param>
        /// <param name="states">The states (null: false).</param>
        protected static bool ShowsGreenStateTwice(SignalState greenState, IEnumerable<SignalStatePair> states) {
            // Every pair is counted, wherever it sits in the cycle.
            if (greenState == null || states == null) {
                return false;
            }
            int count = 0;
            foreach (SignalStatePair pair in states) {
                if (pair.State == greenState.Display) {
                    count++;
                }
            }
            return count > 1;
        }

        /// <summary>
        /// Sets the program of a sequence that does not switch between a green and a red state (a permanent sequence,
        /// or one without a green or a red state): its (first) state the whole program.
        /// </summary>
        /// <returns>false (and nothing set) if the sequence has a green and a red state to switch between.</returns>
        protected bool TryInitializePermanent(SignalStateSequence sequence, SignalGroup signalGroup) {
            if (!sequence.IsPermanentSequence() && sequence.GetGreenState() != null && sequence.GetRedState() != null) {
                return false;
            }
            // Reset empties the commands, and AddCommand sets the command flag, so the states are
            // always rebuilt from the single command at second 0.
            Reset();
            AddDefaultFixedStates(sequence, signalGroup);
            if (sequence.SignalStates.Count > 0) {
                AddCommand(new SignalStatePair(sequence.SignalStates[0].Display, 0));
            }
            ComputeStatesFromCommands(sequence);
            return true;
        }

        /// <summary>
        /// Adds the fixed duration states of the sequence with their default durations.
        /// </summary>
        protected void AddDefaultFixedStates(SignalStateSequence sequence, SignalGroup signalGroup) {
            // AddFixedState overwrites an earlier entry when two states share a display.
            foreach (SignalState state in sequence.SignalStates) {
                if (state.IsFixedDuration) {
                    AddFixedState(new SignalStatePair(state.Display, GetDefaultDuration(state, sequence, signalGroup)));
                }
            }
        }

        /// <summary>
        /// Sums the default durations of the fixed states that follow a state up to the next variable state,
        /// separately for open and closed ones.
        /// </summary>
        protected static void SumFixedStatesAfter(SignalStateSequence sequence, SignalState from, SignalGroup signalGroup, out int openDuration, out int closedDuration) {
            openDuration = 0;
            closedDuration = 0;
            SignalState state = sequence.GetFollowingState(from);
            // The counter allows one step per state in the sequence, so the walk ends even if
            // following states keep coming around.
            for (int i = 0; state != null && state.IsFixedDuration && i < sequence.SignalStates.Count; i++) {
                if (state.IsClosed) {
                    closedDuration += GetDefaultDuration(state, sequence, signalGroup);
                } else {
                    openDuration += GetDefaultDuration(state, sequence, signalGroup);
                }
                state = sequence.GetFollowingState(state);
            }
        }

        /// <summary>
        /// The default duration of a state for the signal group (without signal group: the state's own).
        /// </summary>
        protected static int GetDefaultDuration(SignalState state, SignalStateSequence sequence, SignalGroup signalGroup) {
            return (signalGroup == null) ? state.DefaultDuration : signalGroup.GetDefaultSignalStateLength(state.Display, sequence);
        }
    }
}
