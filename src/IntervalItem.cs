using System;
using System.Diagnostics;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// A time interval [Begin, End) in milliseconds.
	/// </summary>
	[Serializable]
	[DebuggerDisplay("[{begin_}, {end_})")]
	public class IntervalItem
	{
		#region Construction

		/// <summary>
		/// Creates the interval [begin, end).
		/// </summary>
		/// <param name="begin">The begin (inclusive).</param>
		/// <param name="end">The end (exclusive).</param>
		public IntervalItem(int begin, int end)
		{
			begin_ = begin;
			end_ = end;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The begin of the interval (inclusive).
		/// </summary>
		public int Begin
		{
			get
			{
				return begin_;
			}
			set
			{
				begin_ = value;
			}
		}

		/// <summary>
		/// The end of the interval (exclusive).
		/// </summary>
		public int End
		{
			get
			{
				return end_;
			}
			set
			{
				end_ = value;
			}
		}

		/// <summary>
		/// The length of the interval: End - Begin.
		/// </summary>
		public int Length
		{
			get
			{
				return end_ - begin_;
			}
		}

		#endregion

		#region Members

		private int begin_;
		private int end_;

		#endregion
	}
}
