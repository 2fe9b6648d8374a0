/*
 * Abstract base for an optimization computation. It holds the owning form and license and stores a
 * last error string. Initialization, reset, cycle-time setting and the optimization run itself are
 * left to subclasses.
 */
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	public abstract class BaseOptimizationComputationLP
	{
		protected Form parent_;

        protected License license_;
        protected string lastError_;
		public BaseOptimizationComputationLP(Form parent, License license)
		{
		    
			parent_ = parent;
			license_ = license;
		}
        #region Properties
        public virtual BaseSignalControlOptimizationData OptimizationData => null;

        #endregion
        public virtual void RemoveBackup()
        {
            //nothing should happen
        }
        public string GetLastError()
        {
            return lastError_;
        }
        public void SetLastError(string msg)
        {
            lastError_=msg;
        }
		public double DoOptimization(bool doTrace)
		{
            // Forwards with zero as the signal group id, so callers without an id share the
            // subclass's two-argument path.
            return DoOptimization(0,doTrace);
		}

        public abstract double DoOptimization(int sgIdForZero, bool doTrace);

		public abstract bool InitializeOptimization(int signalProgramId);

        public abstract void ResetOptimization();

		public abstract bool SetDesiredCycleTime(double desiredCycleTime);
	}
}
