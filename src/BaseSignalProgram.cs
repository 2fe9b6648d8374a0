using System;

namespace DRAVOLIA.Vision.Vissig {
    /// <summary>
    /// Base of all signal programs (signal group based, stage based and interstage programs):
    /// the cycle time, the intergreen matrix used and whether the program runs in cycles.
    /// </summary>
    [Serializable]
    public abstract class BaseSignalProgram : BaseObject {
        private int cycleTime_;
        private int intergreens_;
        private bool isCycle_;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseSignalProgram"/> class.
        /// </summary>
        /// <param name="id">The id of the signal program.</param>
        /// <param name="isCycle">true if the program repeats in cycles (signal and stage programs), false for programs with a begin and an end (interstages).</param>
        protected BaseSignalProgram(int id, bool isCycle)
            : base(id) {
            isCycle_ = isCycle;
        }

        /// <summary>
        /// Gets or sets the cycle time (the duration of an interstage) in milliseconds.
        /// </summary>
        public int CycleTime {
            get {
                return cycleTime_;
            }
            set {
                cycleTime_ = value;
            }
        }

        /// <summary>
        /// Gets or sets the id of the intergreen matrix used by the program (0: none).
        /// </summary>
        public int Intergreens {
            get {
                return intergreens_;
            }
            set {
                intergreens_ = value;
            }
        }

        /// <summary>
        /// Gets whether the program repeats in cycles; false for a program with a begin and an end (interstage).
        /// </summary>
        public bool IsCycle {
            get {
                return isCycle_;
            }
        }
    }
}
