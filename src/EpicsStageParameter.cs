using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// The EPICS parameters of a stage in a stage based signal program: the interval of the cycle
	/// the stage may lie in, its minimum and maximum length, and its preferred interval with the
	/// costs per second inside and outside of it.
	/// The column indices this class takes and reports are those of the EPICS stage parameters table:
	/// 3 earliest start, 4 latest end, 5 minimum length, 6 maximum length, 7 preferred start,
	/// 8 preferred end, 9 cost preferred, 10 cost non-preferred; 15 stands for the preferred interval.
	/// </summary>
	[Serializable]
	public class EpicsStageParameter : BaseObject
	{
		private const int EarliestStartColumn = 3;
		private const int LatestEndColumn = 4;
		private const int MinimumLengthColumn = 5;
		private const int MaximumLengthColumn = 6;
		private const int PreferredStartColumn = 7;
		private const int PreferredEndColumn = 8;
		private const int CostPreferredColumn = 9;
		private const int CostNonPreferredColumn = 10;
		private const int PreferredIntervalColumn = 15;

		/// <summary>
		/// Creates the EPICS parameters of a stage with their default values.
		/// </summary>
		/// <param name="id">The id of the stage.</param>
		/// <param name="name">The name of the stage.</param>
		/// <param name="signalProgram">The stage based signal program holding the parameter.</param>
		/// <param name="signalControl">The signal control.</param>
		/// <param name="configuration">The configuration.</param>
		/// <param name="toBeSaved">True, if the parameter is saved with the signal control (EPICS mode).</param>
		public EpicsStageParameter(int id, string name, StageProgram signalProgram, SignalControl signalControl, Configuration configuration, bool toBeSaved)
			: base(id)
		{
			Name = name;
			signalProgram_ = signalProgram;
			signalControl_ = signalControl;
			configuration_ = configuration;

			SetDefaultParameters(false, -1);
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
		/// Gets or sets the earliest possible stage start within the cycle [ms].
		/// </summary>
		public int EarliestStart
		{
			get
			{
				return earliestStart_;
			}
			set
			{
				earliestStart_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the latest possible stage end within the cycle [ms].
		/// </summary>
		public int LatestEnd
		{
			get
			{
				return latestEnd_;
			}
			set
			{
				latestEnd_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the minimum stage length [ms].
		/// </summary>
		public int MinimumLength
		{
			get
			{
				return minimumLength_;
			}
			set
			{
				minimumLength_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum stage length [ms]; 0: none.
		/// </summary>
		public int MaximumLength
		{
			get
			{
				return maximumLength_;
			}
			set
			{
				maximumLength_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the preferred stage start within the cycle [ms].
		/// </summary>
		public int PreferredStart
		{
			get
			{
				return preferredStart_;
			}
			set
			{
				preferredStart_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the preferred stage end within the cycle [ms].
		/// </summary>
		public int PreferredEnd
		{
			get
			{
				return preferredEnd_;
			}
			set
			{
				preferredEnd_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the punishment of every second the stage is kept within the preferred interval.
		/// </summary>
		public int CostPreferred
		{
			get
			{
				return costPreferred_;
			}
			set
			{
				costPreferred_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the punishment of every second the stage is kept outside of the preferred interval.
		/// </summary>
		public int CostNonPreferred
		{
			get
			{
				return costNonPreferred_;
			}
			set
			{
				costNonPreferred_ = value;
			}
		}

		#endregion

		#region Defaults

		/// <summary>
		/// Gets the interval the stage has in the fixed-time stage based signal program: from the end
		/// of the interstage leading to the stage up to the start of the following interstage.
		/// </summary>
		/// <param name="fixedStart">The start of the stage [ms], or -1 if the program does not run the stage.</param>
		/// <param name="fixedEnd">The end of the stage [ms], or -1 if the program does not run the stage.</param>
		public void GetFixedTimeInterval(out int fixedStart, out int fixedEnd)
		{
			fixedStart = -1;
			fixedEnd = -1;

			List<SignalStatePair> interstages = new List<SignalStatePair>(signalProgram_.Interstages);
			interstages.Sort(delegate(SignalStatePair lhs, SignalStatePair rhs) { return lhs.Time.CompareTo(rhs.Time); });

			for (int i = 0; i < interstages.Count; i++)
			{
				InterstageProgram interstage = signalControl_.GetInterstageProgram(interstages[i].State);
				if (interstage.ToStage == Id)
				{
					fixedStart = (interstages[i].Time + interstage.CycleTime) % signalProgram_.CycleTime;
					fixedEnd = interstages[(i + 1) % interstages.Count].Time;
					return;
				}
			}
		}

		/// <summary>
		/// Sets the preferred interval (or one of its ends) to the interval of the stage in the
		/// fixed-time program; a stage the program does not run gets the empty interval at 0.
		/// </summary>
		/// <param name="columnIndex">7: the preferred start, 8: the preferred end, 15 or negative: both.</param>
		public void SetPreferredInterval(int columnIndex)
		{
			int fixedStart;
			int fixedEnd;
			GetFixedTimeInterval(out fixedStart, out fixedEnd);

			if (columnIndex < 0 || columnIndex == PreferredIntervalColumn || columnIndex == PreferredStartColumn)
			{
				preferredStart_ = Math.Max(fixedStart, 0);
			}

			if (columnIndex < 0 || columnIndex == PreferredIntervalColumn || columnIndex == PreferredEndColumn)
			{
				preferredEnd_ = Math.Max(fixedEnd, 0);
			}
		}

		/// <summary>
		/// Sets parameters to their default values: the whole cycle as possible interval, no maximum
		/// length, the fixed-time interval as preferred interval, no cost inside and cost 1 outside of it.
		/// The default minimum length is the length the stage needs so that no intergreen is violated in
		/// the cycles EPICS may run (0 without this analysis); for it, the minimum lengths of the other
		/// stages must be 0 and <see cref="StageProgram.BeforeValidatingEpicsStageParameters"/> must have been called.
		/// </summary>
		/// <param name="considerIntergreens">True, if the minimum length is taken from the intergreen analysis.</param>
		/// <param name="columnIndex">The column of the parameter to reset (15: the preferred interval); negative: all.</param>
		public void SetDefaultParameters(bool considerIntergreens, int columnIndex)
		{
			bool all = columnIndex < 0;

			if (all || columnIndex == EarliestStartColumn)
			{
				earliestStart_ = 0;
			}

			if (all || columnIndex == LatestEndColumn)
			{
				latestEnd_ = signalProgram_.CycleTime;
			}

			if (all || columnIndex == MinimumLengthColumn)
			{
				minimumLength_ = 0;
				if (considerIntergreens && signalProgram_.EpicsActive)
				{
					List<int> violations;
					int minLength;
					signalProgram_.GetPossiblyIntergreenViolatingCycles(signalControl_, configuration_, Id, out violations, out minLength);
					minimumLength_ = minLength;
				}
			}

			if (all || columnIndex == MaximumLengthColumn)
			{
				maximumLength_ = 0;
			}

			if (all || columnIndex == PreferredIntervalColumn || columnIndex == PreferredStartColumn || columnIndex == PreferredEndColumn)
			{
				SetPreferredInterval(columnIndex);
			}

			if (all || columnIndex == CostPreferredColumn)
			{
				costPreferred_ = 0;
			}

			if (all || columnIndex == CostNonPreferredColumn)
			{
				costNonPreferred_ = 1;
			}
		}

		#endregion

		#region Validation

		private bool IsWithinCycle(int value)
		{
			return value >= 0 && value <= signalProgram_.CycleTime;
		}

		private static string GetStagesText(List<int> stageIds)
		{
			List<string> texts = new List<string>();
			foreach (int stageId in stageIds)
			{
				texts.Add(stageId.ToString());
			}
			return string.Join("-", texts.ToArray());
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
		/// Validates the parameter. If EPICS runs the program (active interstages), the maximum length
		/// must not make a cycle of EPICS too short and the minimum length must avoid intergreen violations;
		/// the program's EPICS cycles must be calculated and <see cref="StageProgram.BeforeValidatingEpicsStageParameters"/>
		/// must have been called before the parameters of a program are validated.
		/// </summary>
		/// <param name="errorText">The error lines; each line starts with a placeholder for its column.</param>
		/// <param name="columnIndices">The column of each error line.</param>
		/// <returns>True, if the parameter is valid.</returns>
		public bool Validate(out string errorText, out List<int> columnIndices)
		{
			errorText = null;
			columnIndices = new List<int>();
			bool valid = true;
			string errorMessage;
			string notWithinCycle = Translator.DoBalanceTranslation(" must be >= 0 and <= the cycle time.");

			if (!IsWithinCycle(earliestStart_))
			{
				AddErrorLine(notWithinCycle, ref errorText, ref columnIndices, EarliestStartColumn);
				valid = false;
			}

			if (!IsWithinCycle(latestEnd_))
			{
				AddErrorLine(notWithinCycle, ref errorText, ref columnIndices, LatestEndColumn);
				valid = false;
			}

			if (!IsNonNegative(minimumLength_, out errorMessage))
			{
				AddErrorLine(errorMessage, ref errorText, ref columnIndices, MinimumLengthColumn);
				valid = false;
			}

			if (!IsNonNegative(maximumLength_, out errorMessage))
			{
				AddErrorLine(errorMessage, ref errorText, ref columnIndices, MaximumLengthColumn);
				valid = false;
			}
			else if (maximumLength_ > 0 && maximumLength_ < minimumLength_)
			{
				AddErrorLine(Translator.DoBalanceTranslation(" must be 0 or >= the minimum length."), ref errorText, ref columnIndices, MaximumLengthColumn);
				valid = false;
			}

			if (!IsWithinCycle(preferredStart_))
			{
				AddErrorLine(notWithinCycle, ref errorText, ref columnIndices, PreferredStartColumn);
				valid = false;
			}

			if (!IsWithinCycle(preferredEnd_))
			{
				AddErrorLine(notWithinCycle, ref errorText, ref columnIndices, PreferredEndColumn);
				valid = false;
			}

			// A preferred interval (not empty) lies within the possible interval of the stage.
			if (IsWithinCycle(earliestStart_) && IsWithinCycle(latestEnd_) && IsWithinCycle(preferredStart_) && IsWithinCycle(preferredEnd_)
				&& preferredStart_ != preferredEnd_)
			{
				string notWithinPossible = Translator.DoBalanceTranslation(" must lie between the earliest start and the latest end.");

				if (!signalProgram_.IsWithinInterval(preferredStart_, earliestStart_, latestEnd_))
				{
					AddErrorLine(notWithinPossible, ref errorText, ref columnIndices, PreferredStartColumn);
					valid = false;
				}

				if (!signalProgram_.IsWithinInterval(preferredEnd_, earliestStart_, latestEnd_))
				{
					AddErrorLine(notWithinPossible, ref errorText, ref columnIndices, PreferredEndColumn);
					valid = false;
				}
			}

			if (!IsNonNegative(costPreferred_, out errorMessage))
			{
				AddErrorLine(errorMessage, ref errorText, ref columnIndices, CostPreferredColumn);
				valid = false;
			}

			if (!IsNonNegative(costNonPreferred_, out errorMessage))
			{
				AddErrorLine(errorMessage, ref errorText, ref columnIndices, CostNonPreferredColumn);
				valid = false;
			}

			if (signalProgram_.EpicsActive)
			{
				// Cycles EPICS may run whose maximum stage lengths and interstages do not fill the cycle time.
				foreach (List<int> cycle in signalProgram_.GetTooShortCycles(Id))
				{
					AddErrorLine(string.Format(Translator.DoBalanceTranslation(" is too small: in the cycle of stages {0} the maximum lengths and the interstages sum up to less than the cycle time."), GetStagesText(cycle)),
						ref errorText, ref columnIndices, MaximumLengthColumn);
					valid = false;
				}

				// Cycles EPICS may run in which intergreens may be violated unless the stage is long enough.
				List<int> violations;
				int minLength;
				List<List<int>> cycles = signalProgram_.GetPossiblyIntergreenViolatingCycles(signalControl_, configuration_, Id, out violations, out minLength);
				if (minimumLength_ < minLength)
				{
					List<string> cycleTexts = new List<string>();
					foreach (List<int> cycle in cycles)
					{
						cycleTexts.Add(GetStagesText(cycle));
					}

					AddErrorLine(string.Format(Translator.DoBalanceTranslation(" must be >= {0}, otherwise intergreens may be violated in the cycles of stages {1}."),
							(minLength + Configuration.MillisecondsPerSecond - 1) / Configuration.MillisecondsPerSecond, string.Join(", ", cycleTexts.ToArray())),
						ref errorText, ref columnIndices, MinimumLengthColumn);
					valid = false;
				}
			}

			return valid;
		}

		#endregion

		#region Members

		private StageProgram signalProgram_;
		private SignalControl signalControl_;
		private Configuration configuration_;
		private int earliestStart_;
		private int latestEnd_;
		private int minimumLength_;
		private int maximumLength_;
		private int preferredStart_;
		private int preferredEnd_;
		private int costPreferred_;
		private int costNonPreferred_;

		#endregion
	}
}
