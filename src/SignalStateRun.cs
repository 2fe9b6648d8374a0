using System;
using System.Diagnostics;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// A signal state together with its run: run 0 is the first occurrence of the state
	/// within a cycle, run 1 the second (e.g. the second green time).
	/// </summary>
	[Serializable]
	[DebuggerDisplay("{state_.Display} run {run_}")]
	public class SignalStateRun
	{
		#region Construction

		/// <summary>
		/// Creates a signal state run.
		/// </summary>
		/// <param name="state">The signal state.</param>
		/// <param name="run">The run (0 = first occurrence in the cycle).</param>
		public SignalStateRun(SignalState state, int run)
		{
			state_ = state;
			run_ = run;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The signal state.
		/// </summary>
		public SignalState State
		{
			get
			{
				return state_;
			}
		}

		/// <summary>
		/// The run: 0 for the first occurrence of the state within a cycle, 1 for the second.
		/// </summary>
		public int Run
		{
			get
			{
				return run_;
			}
		}

		#endregion

		#region Members

		private SignalState state_;
		private int run_;

		#endregion
	}
}
