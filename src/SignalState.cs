using System;
using System.Diagnostics;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// A signal state as it stands in a signal state sequence: the displayed state
	/// (the id of its SignalStateDefinition, stored in SignalStatePair.State), whether it
	/// stops traffic, whether its duration is fixed and its default duration.
	/// </summary>
	[Serializable]
	[DebuggerDisplay("{display_} (closed: {isClosed_}, fixed: {isFixedDuration_}, {defaultDuration_} msecs)")]
	public class SignalState
	{
		#region Constants

		/// <summary>
		/// Display id of the red state.
		/// </summary>
		public const int RED = (int)SignalStateType.Red;

		/// <summary>
		/// Display id of the green state.
		/// </summary>
		public const int GREEN = (int)SignalStateType.Green;

		/// <summary>
		/// Display id of the amber state.
		/// </summary>
		public const int AMBER = (int)SignalStateType.Amber;

		#endregion

		#region Construction

		/// <summary>
		/// Creates a signal state.
		/// </summary>
		/// <param name="display">The displayed state (id of its signal state definition).</param>
		/// <param name="isClosed">True if the state stops traffic.</param>
		/// <param name="isFixedDuration">True if the state has a fixed duration (e.g. amber), false if its duration is variable (e.g. green).</param>
		/// <param name="defaultDuration">The default duration in milliseconds: the duration of a fixed state, the minimum duration of a variable state.</param>
		public SignalState(int display, bool isClosed, bool isFixedDuration, int defaultDuration)
		{
			display_ = display;
			isClosed_ = isClosed;
			isFixedDuration_ = isFixedDuration;
			defaultDuration_ = defaultDuration;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The displayed state: the id of its signal state definition.
		/// </summary>
		public int Display
		{
			get
			{
				return display_;
			}
		}

		/// <summary>
		/// True if the state stops traffic (e.g. red, red/amber, amber).
		/// </summary>
		public bool IsClosed
		{
			get
			{
				return isClosed_;
			}
		}

		/// <summary>
		/// True if the state has a fixed duration (e.g. amber, red/amber).
		/// </summary>
		public bool IsFixedDuration
		{
			get
			{
				return isFixedDuration_;
			}
		}

		/// <summary>
		/// The default duration in milliseconds: the duration of a fixed state,
		/// the minimum duration of a variable state.
		/// </summary>
		public int DefaultDuration
		{
			get
			{
				return defaultDuration_;
			}
		}

		#endregion

		#region Public functions

		/// <summary>
		/// Gets the default duration of this state for the signal group: the signal group's
		/// own default length of the state, else the state's default duration.
		/// </summary>
		public int GetDefaultDuration(SignalGroup signalGroup)
		{
			return signalGroup.GetDefaultSignalStateLength(display_, defaultDuration_);
		}

		#endregion

		#region Members

		private int display_;
		private bool isClosed_;
		private bool isFixedDuration_;
		private int defaultDuration_;

		#endregion
	}
}
