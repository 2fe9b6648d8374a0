/*
 * Holds a start and end time pair that cannot change after construction and shows both in msecs in
 * the debugger; nothing here enforces an order between them.
 */
using System;
using System.Diagnostics;

namespace DRAVOLIA.Vision.Vissig
{
	[Serializable]
	[DebuggerDisplay("{start_} : {end_} msecs")]
	public class StartEndPair
	{
		#region Construction

		public StartEndPair(int start, int end)
		{
			start_ = start;
			end_ = end;
		}

		#endregion

		#region Public properties

		public int Start
		{
			get
			{
				return start_;
			}
		}

		public int End
		{
			get
			{
				return end_;
			}
		}

		#endregion

		#region Members

		private int start_;
		private int end_;

		#endregion
	}
}
