using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig {
    /// <summary>
    /// Base of the programs made of one program per signal group: signal group based signal programs,
    /// stage based signal programs and interstage programs.
    /// </summary>
    [Serializable]
    public abstract class SignalGroupBasedSignalProgram : BaseSignalProgram {
        private SortedDictionary<int, BaseSignalGroupProgram> signalGroupPrograms_ = new SortedDictionary<int, BaseSignalGroupProgram>();
        private double fitness_;
        private int vehicleCount_;

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalGroupBasedSignalProgram"/> class.
        /// </summary>
        /// <param name="id">The id of the signal program.</param>
        /// <param name="isCycle">true if the program repeats in cycles, false for an interstage.</param>
        protected SignalGroupBasedSignalProgram(int id, bool isCycle)
            : base(id, isCycle) {
        }

        #region Abstract members

        /// <summary>
        /// Computes the signal states of all signal group programs and validates the program.
        /// </summary>
        public abstract bool Initialize(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration);

        /// <summary>
        /// Initializes the signal group programs in the best possible way.
        /// </summary>
        public abstract bool InitializeOptimal(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration);

        /// <summary>
        /// Validates all signal group programs.
        /// </summary>
        public abstract bool Validate(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration);

        /// <summary>
        /// Creates the signal group program of the kind this program consists of.
        /// </summary>
        /// <param name="id">The id of the signal group.</param>
        protected abstract BaseSignalGroupProgram CreateSignalGroupProgram(int id, SignalControl signalControl, Configuration configuration);

        /// <summary>
        /// Gets or sets the offset in milliseconds.
        /// </summary>
        public abstract int Offset { get; set; }

        /// <summary>
        /// Gets or sets the switch point in milliseconds.
        /// </summary>
        public abstract int SwitchPoint { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the fitness found by the last optimization step (lower is better; 0: not yet known).
        /// </summary>
        public double Fitness {
            get {
                return fitness_;
            }
            set {
                fitness_ = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of vehicles counted by the last optimization step.
        /// </summary>
        public int VehicleCount {
            get {
                return vehicleCount_;
            }
            set {
                vehicleCount_ = value;
            }
        }

        /// <summary>
        /// Gets the signal group programs, ordered by signal group id.
        /// </summary>
        public ICollection<BaseSignalGroupProgram> SignalGroupPrograms {
            get {
                return signalGroupPrograms_.Values;
            }
        }

        #endregion

        #region Signal group programs

        /// <summary>
        /// Gets the program of a signal group.
        /// </summary>
        /// <param name="id">The id of the signal group.</param>
        /// <returns>The signal group program or null, if the signal group has none.</returns>
        public BaseSignalGroupProgram GetSignalGroupProgram(int id) {
            BaseSignalGroupProgram program;
            if (signalGroupPrograms_.TryGetValue(id, out program)) {
                return program;
            }
            return null;
        }

        /// <summary>
        /// Adds a signal group program; it replaces a program of the same signal group.
        /// </summary>
        /// <param name="program">The signal group program.</param>
        public void AddSignalGroupProgram(BaseSignalGroupProgram program) {
            signalGroupPrograms_[program.Id] = program;
        }

        /// <summary>
        /// Creates a signal group program of the kind this program consists of and adds it.
        /// </summary>
        /// <param name="id">The id of the signal group.</param>
        /// <returns>The new signal group program.</returns>
        public BaseSignalGroupProgram AddSignalGroupProgram(int id, SignalControl signalControl, Configuration configuration) {
            BaseSignalGroupProgram program = CreateSignalGroupProgram(id, signalControl, configuration);
            AddSignalGroupProgram(program);
            return program;
        }

        /// <summary>
        /// Removes the program of a signal group.
        /// </summary>
        /// <param name="id">The id of the signal group.</param>
        /// <returns>true, if a program was removed.</returns>
        public bool RemoveSignalGroupProgram(int id) {
            return signalGroupPrograms_.Remove(id);
        }

        /// <summary>
        /// Removes all signal group programs.
        /// </summary>
        public void ClearSignalGroupPrograms() {
            signalGroupPrograms_.Clear();
        }

        #endregion

        #region Computations

        /// <summary>
        /// Computes the times in which a signal group may show an open state without violating an intergreen time
        /// against the open states of the other signal groups of this program.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="intergreens">The intergreen matrix; without one the whole cycle is free.</param>
        /// <param name="signalGroupId">The id of the signal group.</param>
        /// <returns>The reserve intervals within [0, CycleTime].</returns>
        public IntervalList GetReserveTimes(Configuration configuration, IntergreenMatrix intergreens, int signalGroupId) {
            IntervalList reserves = new IntervalList();
            reserves.Add(new IntervalItem(0, CycleTime));
            if (intergreens == null) {
                return reserves;
            }

            foreach (BaseSignalGroupProgram program in SignalGroupPrograms) {
                if (program.Id == signalGroupId) {
                    continue;
                }
                SignalStateSequence sequence = configuration.GetSignalStateSequence(program.SignalSequence);
                if (sequence == null) {
                    continue;
                }
                SignalStateList states = program.ComputeStatesFromCommands(sequence);
                if (states == null) {
                    continue;
                }
                intergreens.CheckReserves(program.Id, signalGroupId, sequence, states, CycleTime, IsCycle, reserves);
            }
            return reserves;
        }

        /// <summary>
        /// Gets the activation of each signal group at a time of the program: on while it shows its green state, off otherwise.
        /// </summary>
        /// <param name="time">The time in milliseconds (taken modulo the cycle time for cyclic programs).</param>
        /// <param name="configuration">The configuration.</param>
        /// <returns>The activations by signal group id.</returns>
        public Dictionary<int, StageActivation> GetStageActivationsAt(int time, Configuration configuration) {
            if (IsCycle && CycleTime > 0) {
                time = ((time % CycleTime) + CycleTime) % CycleTime;
            }

            Dictionary<int, StageActivation> activations = new Dictionary<int, StageActivation>();
            foreach (BaseSignalGroupProgram program in SignalGroupPrograms) {
                StageActivation activation = StageActivation.Unknown;
                SignalStateSequence sequence = configuration.GetSignalStateSequence(program.SignalSequence);
                if (sequence != null) {
                    int state = program.GetStateAt(sequence, time);
                    if (state != -1) {
                        SignalState greenState = sequence.GetGreenState();
                        activation = (greenState != null && greenState.Display == state) ? StageActivation.On : StageActivation.Off;
                    }
                }
                activations.Add(program.Id, activation);
            }
            return activations;
        }

        /// <summary>
        /// Changes the cycle time: the signal states of each signal group are lengthened or shortened by the difference
        /// (<see cref="SignalStateList.Lengthen"/>, <see cref="SignalStateList.Shorten"/>): at the end of the cycle, or
        /// in front if <paramref name="adjustInFront"/> is set; fixed duration states keep their length and variable
        /// states keep their minimal (default) durations unless <paramref name="ignoreMinTimes"/> is set.
        /// The switching commands are then recomputed from the states.
        /// </summary>
        /// <param name="signalControl">The signal control of the program.</param>
        /// <param name="cycleTime">The new cycle time in milliseconds.</param>
        /// <param name="intergreens">The intergreen matrix of the program.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="adjustInFront">Lengthen at the begin instead of the end.</param>
        /// <param name="ignoreMinTimes">Shorten variable states below their minimal durations.</param>
        /// <returns>false (and nothing changed) if a signal group program can not be shortened that much.</returns>
        public virtual bool ChangeCycleTime(SignalControl signalControl, int cycleTime, IntergreenMatrix intergreens, Configuration configuration, bool adjustInFront, bool ignoreMinTimes) {
            int difference = cycleTime - CycleTime;
            List<BaseSignalGroupProgram> programs = new List<BaseSignalGroupProgram>();
            List<SignalStateList> stateLists = new List<SignalStateList>();

            foreach (BaseSignalGroupProgram program in SignalGroupPrograms) {
                SignalStateSequence sequence = configuration.GetSignalStateSequence(program.SignalSequence);
                if (sequence == null) {
                    continue;
                }
                SignalStateList states = program.SignalStates;
                if (states == null) {
                    states = program.ComputeStatesFromCommands(sequence);
                }
                if (states == null || states.Count == 0) {
                    continue;
                }
                if (difference < 0 && sequence.SignalStates.Count > 1) {
                    SignalGroup signalGroup = signalControl.GetSignalGroup(program.Id);
                    if (GetShortenableTime(states, signalGroup, sequence, ignoreMinTimes) < -difference) {
                        return false;
                    }
                }
                programs.Add(program);
                stateLists.Add(states);
            }

            for (int i = 0; i < programs.Count; i++) {
                BaseSignalGroupProgram program = programs[i];
                SignalStateList states = stateLists[i];
                SignalStateSequence sequence = configuration.GetSignalStateSequence(program.SignalSequence);
                if (sequence.SignalStates.Count == 1) {
                    // One permanent state lasts the whole cycle.
                    states.FirstItem.State.Time += difference;
                } else if (difference > 0) {
                    states.Lengthen(difference, sequence, adjustInFront);
                } else if (difference < 0) {
                    states.Shorten(-difference, signalControl.GetSignalGroup(program.Id), sequence, adjustInFront, ignoreMinTimes);
                }
            }

            CycleTime = cycleTime;

            for (int i = 0; i < programs.Count; i++) {
                BaseSignalGroupProgram program = programs[i];
                program.SignalStates = stateLists[i];
                program.ComputeCommandsFromStates(configuration.GetSignalStateSequence(program.SignalSequence));
            }
            return true;
        }

        /// <summary>
        /// Sums how much the variable states of a state list can give away.
        /// </summary>
        private static int GetShortenableTime(SignalStateList states, SignalGroup signalGroup, SignalStateSequence sequence, bool ignoreMinTimes) {
            int shortenable = 0;
            foreach (SignalStatePair pair in states) {
                SignalState state = sequence.GetSignalState(pair.State);
                if (state == null || state.IsFixedDuration) {
                    continue;
                }
                int minimalTime = 0;
                if (!ignoreMinTimes) {
                    minimalTime = (signalGroup == null) ? state.DefaultDuration : signalGroup.GetDefaultSignalStateLength(state.Display, state.DefaultDuration);
                }
                shortenable += Math.Max(0, pair.Time - minimalTime);
            }
            return shortenable;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Clones the program with copies of its signal group programs.
        /// </summary>
        public override object Clone() {
            SignalGroupBasedSignalProgram program = (SignalGroupBasedSignalProgram)base.Clone();
            program.signalGroupPrograms_ = new SortedDictionary<int, BaseSignalGroupProgram>();
            foreach (BaseSignalGroupProgram signalGroupProgram in signalGroupPrograms_.Values) {
                BaseSignalGroupProgram copy = (BaseSignalGroupProgram)signalGroupProgram.Clone();
                copy.SignalProgram = program;
                program.signalGroupPrograms_.Add(copy.Id, copy);
            }
            return program;
        }

        #endregion
    }
}
