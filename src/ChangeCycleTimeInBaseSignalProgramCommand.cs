/*
 * Implements an undoable command that changes the cycle time of one signal-group-based signal
 * program. Do saves each group's current state list by group id and gives the group a clone to
 * work on. It then moves the window start to time zero and lets the program rebuild its timings
 * for the new cycle. Undo puts the saved lists and the old cycle time back. The cycle-time field
 * is swapped on each Do and Undo, so the two must alternate, starting with Do. Subclasses choose
 * the program through GetSignalProgram and decide validity in Check.
 */
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    public abstract class ChangeCycleTimeInBaseSignalProgramCommand : ICommand
    {
        #region Fields

        private Configuration configuration_ = null;
        private SignalControl signalControl_ = null;
        /// <summary>
        /// Original state lists keyed by signal group id, filled by Do and cleared by Undo, while
        /// the program works on clones.
        /// </summary>
        private Dictionary<int, SignalStateList> signalGroupProgram_;

        private int id_ = 0;
        private int cycleTime_ = 0;
        private int startTime_ = 0;
        private int endTime_ = 0;

        private bool adjustInFront_ = false;
        private bool ignoreMinTimes_ = false;

        string description_ = null;

        #endregion

        #region Constructors

        public ChangeCycleTimeInBaseSignalProgramCommand(
            Configuration configuration, SignalControl signalControl, int id,
            int startTime, int endTime, bool adjustInFront, bool ignoreMinTimes)
        {
            adjustInFront_ = adjustInFront;
            configuration_ = configuration;
            ignoreMinTimes_ = ignoreMinTimes;
            signalControl_ = signalControl;
            // The cycle is the window length, e.g. start 10 and end 100 give 90.
            cycleTime_ = endTime - startTime;
            id_ = id;
            startTime_ = startTime;
            endTime_ = endTime;
            // Numeric format string with the configured number of decimals, so the description
            // prints the cycle time with that precision.
            string s = "N" + configuration_.GetFractionalDigits().ToString();
            description_ = string.Format(Translator.Translate("Change cycle time of signal program {1} to {0}"), 
                cycleTime_.ToString(s), id_);
        }

        #endregion

        abstract public bool Check(object sender);

        protected bool IgnoreMinTimes
        {
            get { return ignoreMinTimes_; }
            set { ignoreMinTimes_ = value; }
        }

        protected Configuration Configuration
        {
            get { return configuration_; }
        }

        protected SignalControl SignalControl
        {
            get { return signalControl_; }
        }

        public int CycleTime
        {
            get { return cycleTime_; }
            set { cycleTime_ = value; }
        }

        public int Id
        {
            get { return id_; }
        }

        public string Description
        {
            get { return description_; }
            protected set { description_ = value;}
        }

        public int StartTime
        {
            get { return startTime_; }
        }

        public int EndTime
        {
            get { return endTime_; }
        }

        private void UpdateEpicsCycles()
        {
            // Only the interstage subtype recomputes the epics cycles, and it does so for every
            // stage program of the control.
            if (this is ChangeCycleTimeInInterstageProgramCommand)
            {
                foreach (StageProgram sp in signalControl_.StagePrograms())
                {
                    sp.CalculateCompleteButTooShortEpicsCycles(signalControl_);
                }
            }
        }

        public virtual void Do(object sender)
        {
            SignalGroupBasedSignalProgram sp = GetSignalProgram(id_);
            signalGroupProgram_ = new Dictionary<int, SignalStateList>();

            foreach (BaseSignalGroupProgram sgp in sp.SignalGroupPrograms)
            {
                if (sgp.SignalStates == null)
                {
                    SignalStateSequence sss = configuration_.GetSignalStateSequence(sgp.SignalSequence);
                    sgp.ComputeStatesFromCommands(sss);
                }
                if (sgp.SignalStates != null)
                {
                    signalGroupProgram_.Add(sgp.Id, sgp.SignalStates);
                    sgp.SignalStates = (SignalStateList)sgp.SignalStates.Clone();

                    // Shift the first state change back by the window start and give the removed
                    // time to the preceding state. Start 5 with a first change at 12 gives 7 and
                    // adds 5 before it. A first change at 3 is clamped to 0 and adds 3.
                    if (startTime_ != 0)
                    {
                        if (sgp.SignalStates.FirstItem.State.Time >= startTime_)
                        {
                            sgp.SignalStates.FirstItem.State.Time -= startTime_;
                            sgp.SignalStates.FirstItem.Previous.State.Time += startTime_;
                        }
                        else
                        {
                            sgp.SignalStates.FirstItem.Previous.State.Time += sgp.SignalStates.FirstItem.State.Time;
                            sgp.SignalStates.FirstItem.State.Time = 0;
                        }
                    }
                }
            }

            int oldCycleTime = sp.CycleTime;
            IntergreenMatrix ig = signalControl_.GetIntergreenMatrix(sp.Intergreens);

            sp.ChangeCycleTime(signalControl_, cycleTime_, ig, configuration_, adjustInFront_, ignoreMinTimes_);
            // From here on the field holds the cycle to restore, which Undo swaps back.
            cycleTime_ = oldCycleTime;
            UpdateEpicsCycles();
        }

        public virtual void Undo(object sender)
        {
            SignalGroupBasedSignalProgram sp = GetSignalProgram(id_);
            int oldCycleTime = sp.CycleTime;
            signalControl_.GetIntergreenMatrix(sp.Intergreens);

            // Restores the cycle saved by Do and keeps the changed one in the field, so a
            // following Do applies it again.
            sp.CycleTime = cycleTime_;

            foreach (BaseSignalGroupProgram sgp in sp.SignalGroupPrograms)
            {
                // Each group must have been stored by Do, because the dictionary indexer throws
                // for a missing id.
                sgp.SignalStates = signalGroupProgram_[sgp.Id];
            }
            cycleTime_ = oldCycleTime;
            UpdateEpicsCycles();
            signalGroupProgram_ = null;
        }

        abstract protected SignalGroupBasedSignalProgram GetSignalProgram(int id);
    }
}
