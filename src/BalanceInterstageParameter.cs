using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// A BALANCE interstage of a stage based signal program: an interstage used in the BALANCE
	/// optimization, with its original start in the cycle and the interval its start may be shifted in.
	/// Its id is the id of the interstage; the program keeps its BALANCE interstages by original start.
	/// The column indices this class takes and reports are those of the BALANCE interstage table:
	/// 3 interstage, 4 earliest start, 5 original start, 6 latest start.
	/// </summary>
	[Serializable]
	public class BalanceInterstageParameter : BaseObject
	{
		private const int InterstageColumn = 3;
		private const int EarliestStartColumn = 4;
		private const int OriginalStartColumn = 5;
		private const int LatestStartColumn = 6;

		/// <summary>
		/// Creates a BALANCE interstage with its default values.
		/// </summary>
		/// <param name="id">The id of the interstage.</param>
		/// <param name="name">The name of the interstage.</param>
		/// <param name="signalProgram">The stage based signal program holding the parameter.</param>
		/// <param name="signalControl">The signal control.</param>
		/// <param name="configuration">The configuration.</param>
		/// <param name="toBeSaved">True, if the parameter is saved with the signal control (EPICS mode).</param>
		public BalanceInterstageParameter(int id, string name, StageProgram signalProgram, SignalControl signalControl, Configuration configuration, bool toBeSaved)
			: base(id)
		{
			Name = name;
			signalProgram_ = signalProgram;

			SetDefaultParameters(-1);
		}

		#region Properties

		/// <summary>
		/// Gets or sets the stage based signal program holding this parameter.
		/// </summary>
		public StageProgram SignalProgram
		{
			get
			{
				return signalProgram_;
			}
			set
			{
				signalProgram_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the earliest interstage start within the cycle [ms].
		/// </summary>
		public int EarliestInterstageStart
		{
			get
			{
				return earliestInterstageStart_;
			}
			set
			{
				earliestInterstageStart_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the original interstage start within the cycle [ms]; the program keeps its
		/// BALANCE interstages by this value, so change it only while the parameter is not in the program.
		/// </summary>
		public int OriginalInterstageStart
		{
			get
			{
				return originalInterstageStart_;
			}
			set
			{
				originalInterstageStart_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the latest interstage start within the cycle [ms].
		/// </summary>
		public int LatestInterstageStart
		{
			get
			{
				return latestInterstageStart_;
			}
			set
			{
				latestInterstageStart_ = value;
			}
		}

		#endregion

		#region Defaults

		/// <summary>
		/// Returns the start of the interstage in the fixed-time stage based signal program.
		/// </summary>
		/// <returns>The start [ms], or -1 if the program does not run the interstage.</returns>
		private int GetFixedTimeStart()
		{
			foreach (SignalStatePair interstage in signalProgram_.Interstages)
			{
				if (interstage.State == Id)
				{
					return interstage.Time;
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns the default original start: the start in the fixed-time program or, for an interstage
		/// the program does not run, 0. As no two BALANCE interstages of a program may start at the same time,
		/// a start another BALANCE interstage has (or, for an interstage the program does not run, a start of
		/// an interstage of the program) is passed by in steps of a second.
		/// </summary>
		/// <returns>The default original start [ms].</returns>
		private int GetDefaultOriginalStart()
		{
			int fixedStart = GetFixedTimeStart();
			int start = Math.Max(fixedStart, 0);
			int cycleTime = signalProgram_.CycleTime;

			for (int tries = 0; tries * Configuration.MillisecondsPerSecond < cycleTime; tries++)
			{
				bool used = false;
				foreach (BalanceInterstageParameter other in signalProgram_.BalanceInterstageParameters)
				{
					if (other != this && other.OriginalInterstageStart == start)
					{
						used = true;
						break;
					}
				}

				if (fixedStart < 0)
				{
					foreach (SignalStatePair interstage in signalProgram_.Interstages)
					{
						if (interstage.Time == start)
						{
							used = true;
							break;
						}
					}
				}

				if (!used)
				{
					break;
				}

				start = (start + Configuration.MillisecondsPerSecond) % cycleTime;
			}

			return start;
		}

		/// <summary>
		/// Sets parameters to their default values: the start in the fixed-time program as original start
		/// and the whole cycle as interval for the start.
		/// </summary>
		/// <param name="columnIndex">The column of the parameter to reset; negative: all.</param>
		public void SetDefaultParameters(int columnIndex)
		{
			bool all = columnIndex < 0;

			if (all || columnIndex == EarliestStartColumn)
			{
				earliestInterstageStart_ = 0;
			}

			if (all || columnIndex == OriginalStartColumn)
			{
				originalInterstageStart_ = GetDefaultOriginalStart();
			}

			if (all || columnIndex == LatestStartColumn)
			{
				latestInterstageStart_ = signalProgram_.CycleTime;
			}
		}

		/// <summary>
		/// Compares the parameter to the fixed-time stage based signal program.
		/// </summary>
		/// <returns>The column that differs from the fixed-time program (3: the program does not run the
		/// interstage, 5: the original start is not its start in the program); 0 if none does.</returns>
		public int GetWarningIndex()
		{
			int fixedStart = GetFixedTimeStart();

			if (fixedStart < 0)
			{
				return InterstageColumn;
			}

			if (originalInterstageStart_ != fixedStart)
			{
				return OriginalStartColumn;
			}

			return 0;
		}

		#endregion

		#region Validation

		private bool IsWithinCycle(int value)
		{
			return value >= 0 && value <= signalProgram_.CycleTime;
		}

		/// <summary>
		/// Validates the parameter; see <see cref="Validate(out string, out List{int})"/>.
		/// </summary>
		/// <returns>True, if the parameter is valid.</returns>
		public bool Validate()
		{
			string errorText;
			List<int> columnIndices;
			return Validate(out errorText, out columnIndices);
		}

		/// <summary>
		/// Validates the parameter: the starts lie within the cycle and the original start lies
		/// between the earliest and the latest start.
		/// </summary>
		/// <param name="errorText">The error lines; each line starts with a placeholder for its column.</param>
		/// <param name="columnIndices">The column of each error line.</param>
		/// <returns>True, if the parameter is valid.</returns>
		public bool Validate(out string errorText, out List<int> columnIndices)
		{
			errorText = null;
			columnIndices = new List<int>();
			bool valid = true;
			string notWithinCycle = Translator.DoBalanceTranslation(" must be >= 0 and <= the cycle time.");

			if (!IsWithinCycle(earliestInterstageStart_))
			{
				AddErrorLine(notWithinCycle, ref errorText, ref columnIndices, EarliestStartColumn);
				valid = false;
			}

			if (!IsWithinCycle(originalInterstageStart_))
			{
				AddErrorLine(notWithinCycle, ref errorText, ref columnIndices, OriginalStartColumn);
				valid = false;
			}

			if (!IsWithinCycle(latestInterstageStart_))
			{
				AddErrorLine(notWithinCycle, ref errorText, ref columnIndices, LatestStartColumn);
				valid = false;
			}

			if (valid && !signalProgram_.IsWithinInterval(originalInterstageStart_, earliestInterstageStart_, latestInterstageStart_))
			{
				AddErrorLine(Translator.DoBalanceTranslation(" must lie between the earliest and the latest start."), ref errorText, ref columnIndices, OriginalStartColumn);
				valid = false;
			}

			return valid;
		}

		#endregion

		#region Members

		private StageProgram signalProgram_;
		private int earliestInterstageStart_;
		private int originalInterstageStart_;
		private int latestInterstageStart_;

		#endregion
	}
}
