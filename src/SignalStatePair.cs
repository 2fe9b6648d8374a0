/*
 * Pairs a fixed state number with a mutable duration in milliseconds; SignalStateList changes Time
 * in place when it adjusts durations.
 */
using System;
using System.Diagnostics;

namespace DRAVOLIA.Vision.Vissig
{
	[Serializable]
	[DebuggerDisplay("{state_}: {time_} msecs")]
	public class SignalStatePair
	{
		#region Construction

		public SignalStatePair(int state, int time)
		{
			state_ = state;
			time_ = time;
		}

		#endregion

		#region Public properties

		public int State
		{
			get
			{
				return state_;
			}
		}

		public int Time
		{
			get
			{
				return time_;
			}
			set
			{
				time_ = value;
			}
		}

		#endregion

		#region Members

		private int state_;
		private int time_;

		#endregion
	}
}
