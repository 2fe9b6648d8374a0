using System;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Event data carrying a time range of a signal program (e.g. the range to extract an interstage from).
	/// </summary>
	public class DurationEventArgs : EventArgs
	{
		private int begin_;
		private int end_;

		/// <summary>
		/// Creates the event data.
		/// </summary>
		/// <param name="begin">The begin of the range [ms].</param>
		/// <param name="end">The end of the range [ms] (before the begin if the range runs over the end of the cycle).</param>
		public DurationEventArgs(int begin, int end)
		{
			begin_ = begin;
			end_ = end;
		}

		/// <summary>
		/// Gets the begin of the range [ms].
		/// </summary>
		public int Begin
		{
			get { return begin_; }
		}

		/// <summary>
		/// Gets the end of the range [ms].
		/// </summary>
		public int End
		{
			get { return end_; }
		}
	}
}
