using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// A signal state sequence: the cyclic list of signal states a signal group runs through
	/// (e.g. red -> red/amber -> green -> amber -> red). A sequence of one state only is a
	/// permanent sequence (e.g. permanently red, off).
	/// </summary>
	[Serializable]
	[DebuggerDisplay("{id_} ({name_})")]
	public class SignalStateSequence
	{
		#region Constants

		/// <summary>
		/// Id of the German car sequence red - red/amber - green - amber (the default sequence).
		/// </summary>
		public const int GERMANY_CAR = 1;

		/// <summary>
		/// Id of the default sequence for signal groups created for VISUM: red - green - amber.
		/// </summary>
		public const int VISUM_DEFAULT = 7;

		#endregion

		#region Construction

		/// <summary>
		/// Creates a signal state sequence.
		/// </summary>
		/// <param name="id">The id of the sequence.</param>
		/// <param name="name">The (untranslated) name of the sequence.</param>
		/// <param name="states">The states in their cyclic order.</param>
		public SignalStateSequence(int id, string name, params SignalState[] states)
		{
			id_ = id;
			name_ = name;
			states_.AddRange(states);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The id of the sequence (the value of SignalGroup.DefaultSignalSequence and BaseSignalGroupProgram.SignalSequence).
		/// </summary>
		public int Id
		{
			get
			{
				return id_;
			}
		}

		/// <summary>
		/// The (untranslated) name of the sequence.
		/// </summary>
		public string Name
		{
			get
			{
				return name_;
			}
		}

		/// <summary>
		/// The states in their cyclic order.
		/// </summary>
		public ReadOnlyCollection<SignalState> SignalStates
		{
			get
			{
				return states_.AsReadOnly();
			}
		}

		#endregion

		#region Public functions

		/// <summary>
		/// Gets the (first) state of the sequence showing <paramref name="display"/>.
		/// </summary>
		/// <returns>The state, null if the sequence has no such state.</returns>
		public SignalState GetSignalState(int display)
		{
			foreach (SignalState state in states_)
			{
				if (state.Display == display)
				{
					return state;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the state following <paramref name="state"/>; the first state follows the last.
		/// </summary>
		/// <returns>The following state, null if the state is not part of the sequence.</returns>
		public SignalState GetFollowingState(SignalState state)
		{
			int index = states_.IndexOf(state);
			if (index < 0)
			{
				return null;
			}
			return states_[(index + 1) % states_.Count];
		}

		/// <summary>
		/// Gets the state preceding <paramref name="state"/>; the last state precedes the first.
		/// </summary>
		/// <returns>The previous state, null if the state is not part of the sequence.</returns>
		public SignalState GetPreviousState(SignalState state)
		{
			int index = states_.IndexOf(state);
			if (index < 0)
			{
				return null;
			}
			return states_[(index + states_.Count - 1) % states_.Count];
		}

		/// <summary>
		/// Gets the green state: the (first) open state of variable duration.
		/// </summary>
		/// <returns>The green state, null if the sequence has none.</returns>
		public SignalState GetGreenState()
		{
			foreach (SignalState state in states_)
			{
				if (!state.IsClosed && !state.IsFixedDuration)
				{
					return state;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the red state: the (first) closed state of variable duration.
		/// </summary>
		/// <returns>The red state, null if the sequence has none.</returns>
		public SignalState GetRedState()
		{
			foreach (SignalState state in states_)
			{
				if (state.IsClosed && !state.IsFixedDuration)
				{
					return state;
				}
			}
			return null;
		}

		/// <summary>
		/// Enumerates the states, beginning with the first one.
		/// </summary>
		/// <param name="infinite">True to enumerate cyclically without end, false to enumerate each state once.</param>
		public IEnumerator<SignalState> GetSignalStates(bool infinite)
		{
			return EnumerateSignalStates(0, infinite, false);
		}

		/// <summary>
		/// Enumerates the states, beginning with the state following (or, backwards, preceding)
		/// the state showing <paramref name="display"/>.
		/// </summary>
		/// <param name="infinite">True to enumerate cyclically without end, false to enumerate each state once (ending with the state showing <paramref name="display"/>).</param>
		/// <param name="backwards">True to enumerate against the order of the sequence.</param>
		/// <param name="display">The display of the state after (before) which to begin.</param>
		/// <returns>The enumerator; it yields nothing if the sequence has no state showing <paramref name="display"/>.</returns>
		public IEnumerator<SignalState> GetSignalStates(bool infinite, bool backwards, int display)
		{
			int index = states_.IndexOf(GetSignalState(display));
			if (index < 0)
			{
				return new List<SignalState>().GetEnumerator();
			}
			int start = (index + (backwards ? states_.Count - 1 : 1)) % states_.Count;
			return EnumerateSignalStates(start, infinite, backwards);
		}

		/// <summary>
		/// Gets the minimal time (milliseconds) the signal group needs to run once through the
		/// sequence: the sum of the default durations of all states (fixed durations and minimum
		/// durations of variable states), using the signal group's own default lengths.
		/// </summary>
		public int GetMinimalTimeForSignalStateSequence(SignalGroup signalGroup)
		{
			int time = 0;
			foreach (SignalState state in states_)
			{
				time += state.GetDefaultDuration(signalGroup);
			}
			return time;
		}

		/// <summary>
		/// True if the sequence consists of one state only.
		/// </summary>
		public bool IsPermanentSequence()
		{
			return states_.Count == 1;
		}

		/// <summary>
		/// True if the sequence consists of one open state only (e.g. permanently green, off).
		/// </summary>
		public bool IsPermanentGreenSequence()
		{
			return IsPermanentSequence() && !states_[0].IsClosed;
		}

		/// <summary>
		/// True if the sequence consists of one closed state only (permanently red).
		/// </summary>
		public bool IsPermanentRedSequence()
		{
			return IsPermanentSequence() && states_[0].IsClosed;
		}

		/// <summary>
		/// True if a signal group program with this sequence may have a second green time
		/// within a cycle: the sequence has a green and a red state.
		/// </summary>
		public bool SecondGreenTimeAllowed()
		{
			return GetGreenState() != null && GetRedState() != null;
		}

		/// <summary>
		/// The translated name.
		/// </summary>
		public override string ToString()
		{
			return Translator.Translate(name_);
		}

		#endregion

		#region Private functions

		private IEnumerator<SignalState> EnumerateSignalStates(int start, bool infinite, bool backwards)
		{
			int count = states_.Count;
			int index = start;
			int remaining = count;

			while (count > 0 && (infinite || remaining-- > 0))
			{
				yield return states_[index];

				index = (index + (backwards ? count - 1 : 1)) % count;
			}
		}

		#endregion

		#region Members

		private int id_;
		private string name_;
		private List<SignalState> states_ = new List<SignalState>();

		#endregion
	}
}
