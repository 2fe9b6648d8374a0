using System;
using System.Collections.Generic;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// The configuration of signal control design: the signal state definitions, the signal state
	/// sequences and the controller frequency (time resolution). <c>new Configuration()</c> gives
	/// the default configuration with the default definitions and sequences.
	/// </summary>
	public class Configuration
	{
		#region Constants

		/// <summary>
		/// Milliseconds per second: times are integers in milliseconds.
		/// </summary>
		public const int MillisecondsPerSecond = 1000;

		#endregion

		#region Construction

		/// <summary>
		/// Creates the default configuration: frequency 1 Hz, a signal state definition for every
		/// SignalStateType and the default signal state sequences (among them
		/// SignalStateSequence.GERMANY_CAR and SignalStateSequence.VISUM_DEFAULT).
		/// </summary>
		public Configuration()
		{
			Color green = Color.FromArgb(0, 192, 0);
			Color amber = Color.FromArgb(255, 191, 0);

			AddSignalStateDefinition(new SignalStateDefinition((int)SignalStateType.Red, "Red", Color.Red, Color.Empty, false));
			AddSignalStateDefinition(new SignalStateDefinition((int)SignalStateType.Green, "Green", green, Color.Empty, false));
			AddSignalStateDefinition(new SignalStateDefinition((int)SignalStateType.Amber, "Amber", amber, Color.Empty, false));
			AddSignalStateDefinition(new SignalStateDefinition((int)SignalStateType.RedAmber, "Red/Amber", Color.Red, amber, false));
			AddSignalStateDefinition(new SignalStateDefinition((int)SignalStateType.FlashingGreen, "Flashing green", green, Color.Empty, true));
			AddSignalStateDefinition(new SignalStateDefinition((int)SignalStateType.FlashingRed, "Flashing red", Color.Red, Color.Empty, true));
			AddSignalStateDefinition(new SignalStateDefinition((int)SignalStateType.FlashingAmber, "Flashing amber", amber, Color.Empty, true));
			AddSignalStateDefinition(new SignalStateDefinition((int)SignalStateType.Off, "Off", Color.DarkGray, Color.Empty, false));
			AddSignalStateDefinition(new SignalStateDefinition((int)SignalStateType.AllRed, "All red", Color.Red, Color.Empty, false));
			AddSignalStateDefinition(new SignalStateDefinition((int)SignalStateType.PedWalk, "Pedestrian walk", green, Color.Empty, false));
			AddSignalStateDefinition(new SignalStateDefinition((int)SignalStateType.PedInterGreen, "Pedestrian intergreen", green, Color.Empty, true));
			AddSignalStateDefinition(new SignalStateDefinition((int)SignalStateType.PedXYellow, "Pedestrian crossing yellow", amber, Color.Empty, false));
			AddSignalStateDefinition(new SignalStateDefinition((int)SignalStateType.PedInterYellow, "Pedestrian intergreen yellow", amber, Color.Empty, true));

			AddSignalStateSequence(new SignalStateSequence(SignalStateSequence.GERMANY_CAR, "Red-Red/Amber-Green-Amber",
				new SignalState(SignalState.RED, true, false, 1 * MillisecondsPerSecond),
				new SignalState((int)SignalStateType.RedAmber, true, true, 1 * MillisecondsPerSecond),
				new SignalState(SignalState.GREEN, false, false, 5 * MillisecondsPerSecond),
				new SignalState(SignalState.AMBER, true, true, 3 * MillisecondsPerSecond)));
			AddSignalStateSequence(new SignalStateSequence(2, "Red-Green",
				new SignalState(SignalState.RED, true, false, 1 * MillisecondsPerSecond),
				new SignalState(SignalState.GREEN, false, false, 5 * MillisecondsPerSecond)));
			AddSignalStateSequence(new SignalStateSequence(3, "Permanent red",
				new SignalState(SignalState.RED, true, false, 0)));
			AddSignalStateSequence(new SignalStateSequence(4, "Permanent green",
				new SignalState(SignalState.GREEN, false, false, 0)));
			AddSignalStateSequence(new SignalStateSequence(5, "Off",
				new SignalState((int)SignalStateType.Off, false, false, 0)));
			AddSignalStateSequence(new SignalStateSequence(6, "Flashing amber",
				new SignalState((int)SignalStateType.FlashingAmber, false, false, 0)));
			AddSignalStateSequence(new SignalStateSequence(SignalStateSequence.VISUM_DEFAULT, "Red-Green-Amber",
				new SignalState(SignalState.RED, true, false, 1 * MillisecondsPerSecond),
				new SignalState(SignalState.GREEN, false, false, 5 * MillisecondsPerSecond),
				new SignalState(SignalState.AMBER, true, true, 3 * MillisecondsPerSecond)));
		}

		#endregion

		#region Frequency

		/// <summary>
		/// The controller frequency (ticks per second) used for new signal controls and for
		/// rounding times; 1 by default.
		/// </summary>
		public int Frequency
		{
			get
			{
				return frequency_;
			}
			set
			{
				frequency_ = value;
			}
		}

		/// <summary>
		/// The minimal duration (milliseconds): one tick of the frequency.
		/// </summary>
		public int MinimalDuration
		{
			get
			{
				return MillisecondsPerSecond / frequency_;
			}
		}

		/// <summary>
		/// Rounds a time (milliseconds) to the nearest tick of the frequency.
		/// </summary>
		public int RoundToFrequency(int time)
		{
			double ticks = Math.Round((double)time * frequency_ / MillisecondsPerSecond, MidpointRounding.AwayFromZero);
			return (int)Math.Round(ticks * MillisecondsPerSecond / frequency_, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// Gets the number of fractional digits needed to show a time in seconds at the
		/// frequency's resolution (0 at 1 Hz, 1 at 2, 5 or 10 Hz, 2 at 4 Hz, at most 3).
		/// </summary>
		public int GetFractionalDigits()
		{
			int digits = 0;
			int power = 1;
			while (digits < 3 && power % frequency_ != 0)
			{
				digits++;
				power *= 10;
			}
			return digits;
		}

		/// <summary>
		/// Gets the number format for a time in seconds at the frequency's resolution (e.g. "N0").
		/// </summary>
		public string GetTimeFormat()
		{
			return "N" + GetFractionalDigits().ToString();
		}

		#endregion

		#region Signal state definitions and sequences

		/// <summary>
		/// Gets the signal state definition with the id <paramref name="id"/> (a SignalState.Display).
		/// </summary>
		/// <returns>The definition, null if there is none.</returns>
		public SignalStateDefinition GetSignalStateDefinition(int id)
		{
			SignalStateDefinition definition;
			definitions_.TryGetValue(id, out definition);
			return definition;
		}

		/// <summary>
		/// Gets the signal state sequence with the id <paramref name="id"/>.
		/// </summary>
		/// <returns>The sequence, null if there is none.</returns>
		public SignalStateSequence GetSignalStateSequence(int id)
		{
			SignalStateSequence sequence;
			sequences_.TryGetValue(id, out sequence);
			return sequence;
		}

		/// <summary>
		/// The signal state sequences, ordered by id.
		/// </summary>
		public ICollection<SignalStateSequence> SignalSequences
		{
			get
			{
				return sequences_.Values;
			}
		}

		/// <summary>
		/// Gets the signal states used by the sequences, each once (states are told apart by
		/// display, closed and fixed duration), in the order of the sequences, as run 0; with
		/// <paramref name="withSecondGreenTime"/>, the green state of each sequence allowing a second
		/// green time follows its run 0 as run 1.
		/// </summary>
		/// <param name="withFixed">Include the states of fixed duration.</param>
		/// <param name="withVariable">Include the states of variable duration.</param>
		/// <param name="withSecondGreenTime">Include the second runs of green states.</param>
		public List<SignalStateRun> GetUsedSignalStates(bool withFixed, bool withVariable, bool withSecondGreenTime)
		{
			List<SignalStateRun> runs = new List<SignalStateRun>();

			foreach (SignalStateSequence sequence in sequences_.Values)
			{
				SignalState greenState = sequence.GetGreenState();

				foreach (SignalState state in sequence.SignalStates)
				{
					if (state.IsFixedDuration ? !withFixed : !withVariable)
					{
						continue;
					}

					int index = IndexOfRun(runs, state, 0);
					if (index < 0)
					{
						runs.Add(new SignalStateRun(state, 0));
						index = runs.Count - 1;
					}

					if (withSecondGreenTime && state == greenState && sequence.SecondGreenTimeAllowed()
						&& IndexOfRun(runs, state, 1) < 0)
					{
						runs.Insert(index + 1, new SignalStateRun(state, 1));
					}
				}
			}

			return runs;
		}

		#endregion

		#region Private functions

		private void AddSignalStateDefinition(SignalStateDefinition definition)
		{
			definitions_.Add(definition.Id, definition);
		}

		private void AddSignalStateSequence(SignalStateSequence sequence)
		{
			sequences_.Add(sequence.Id, sequence);
		}

		private static int IndexOfRun(List<SignalStateRun> runs, SignalState state, int run)
		{
			for (int i = 0; i < runs.Count; i++)
			{
				SignalState other = runs[i].State;
				if (runs[i].Run == run && other.Display == state.Display
					&& other.IsClosed == state.IsClosed && other.IsFixedDuration == state.IsFixedDuration)
				{
					return i;
				}
			}
			return -1;
		}

		#endregion

		#region Members

		private int frequency_ = 1;
		private SortedDictionary<int, SignalStateDefinition> definitions_ = new SortedDictionary<int, SignalStateDefinition>();
		private SortedDictionary<int, SignalStateSequence> sequences_ = new SortedDictionary<int, SignalStateSequence>();

		#endregion
	}
}
