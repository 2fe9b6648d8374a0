using System;
using System.Diagnostics;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Provides an item for daily signal program lists.
	/// </summary>
	[Serializable()]
	[DebuggerDisplay("{time_} ({signalProgramID_})")]
	public class DailySignalProgramListItem
	{
		/// <summary>
		/// The start time in milliseconds after midnight.
		/// </summary>
		private int time_;

		/// <summary>
		/// The id of the signal program to be used.
		/// </summary>
		private int signalProgramID_;
		
		/// <summary>
		/// An error message describing why the "daily signal program list item" is not valid.
		/// Is "null" if the "daily signal program list item" is valid.
		/// </summary>
		private string errorMessage_;

		/// <summary>
		/// Constructs a new daily signal program list item.
		/// </summary>
		public DailySignalProgramListItem()
		{
		}
		
		/// <summary>
		/// Constructs a new daily signal program list item.
		/// </summary>
		/// <param name="time">Start time in milliseconds.</param>
		/// <param name="signalProgramID">The id of the signal program to be used.</param>
		public DailySignalProgramListItem(int time, int signalProgramID)
		{
			time_ = time;
			signalProgramID_ = signalProgramID;
		}

		/// <summary>
		/// Constructs a new daily signal program list item.
		/// </summary>
		/// <param name="time">Start time as string.</param>
		/// <param name="signalProgramID">The id of the signal program to be used.</param>
		public DailySignalProgramListItem(string time, int signalProgramID)
		{
			// Parses immediately, so an invalid string makes the constructor throw.
			TimeString = time;
			signalProgramID_ = signalProgramID;
		}
		
		/// <summary>
		/// The start time in milliseconds.
		/// </summary>
		public int Time
		{
			get
			{
				return time_;
			}
			set
			{
				// Changing Time of an item already held by a DailySignalProgramList does not
				// re-key it there.
				time_ = value;
			}
		}

		/// <summary>
		/// The start time as string.
		/// </summary>
		public string TimeString
		{
			get
			{
				// Ticks are 100 ns, so milliseconds are scaled; e.g. 3723000 gives "01:02:03", and
				// a day or more prints with a day part, like "1.02:00:00".
				TimeSpan timeSpan = new TimeSpan(Time * TimeSpan.TicksPerMillisecond);
				return timeSpan.ToString();
			}
			set
			{
				// Throws FormatException or OverflowException for unparsable input; the cast drops
				// sub-millisecond fractions.
				TimeSpan timeSpan = TimeSpan.Parse(value);
				Time = (int)timeSpan.TotalMilliseconds;
			}
		}
					
		/// <summary>
		/// The id of the signal group signal program to be used.
		/// </summary>
		public int SignalProgramID
		{
			get
			{
				return signalProgramID_;
			}
			set
			{
				signalProgramID_ = value;
			}
		}
		
		/// <summary>
		/// Returns true if the "daily signal program list item" is valid.
		/// </summary>
		public bool IsValid
		{
			get 
			{
				// Only null counts as valid; an empty message still marks the item invalid.
				return errorMessage_ == null;
			}
		}
		
		/// <summary>
		/// The error message describing why the "daily signal program list item" is not valid.
		/// Is "null" if the "daily signal program list item" is valid.
		/// </summary>
		public string ErrorMessage
		{
			get
			{	
				return errorMessage_;
			}
			set
			{	
				errorMessage_ = value;
			}
		}		
	}
}
