using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// The BALANCE conditions of a signal group in a stage based signal program: its minimum,
	/// original and maximum Green time and its weight in the optimization.
	/// The column indices this class takes and reports are those of the BALANCE signal-group table:
	/// 3 minimum green, 4 original green, 5 maximum green, 6 weight.
	/// </summary>
	[Serializable]
	public class BalanceSignalGroupParameter : BaseObject
	{
		private const int MinGreenColumn = 3;
		private const int OrigGreenColumn = 4;
		private const int MaxGreenColumn = 5;
		private const int WeightDelayColumn = 6;

		/// <summary>
		/// Creates the BALANCE conditions of a signal group with their default values.
		/// </summary>
		/// <param name="id">The id of the signal group.</param>
		/// <param name="signalGroup">The signal group.</param>
		/// <param name="signalProgram">The stage based signal program holding the parameter.</param>
		/// <param name="signalControl">The signal control.</param>
		/// <param name="configuration">The configuration.</param>
		/// <param name="toBeSaved">True, if the parameter is saved with the signal control (EPICS mode).</param>
		public BalanceSignalGroupParameter(int id, SignalGroup signalGroup, StageProgram signalProgram, SignalControl signalControl, Configuration configuration, bool toBeSaved)
			: base(id)
		{
			Name = signalGroup.Name;
			signalProgram_ = signalProgram;
			signalControl_ = signalControl;
			configuration_ = configuration;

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
		/// Gets or sets the minimum Green time of the signal group [ms].
		/// </summary>
		public int BalMinGreen
		{
			get
			{
				return balMinGreen_;
			}
			set
			{
				balMinGreen_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the original Green time of the signal group [ms]; negative: not set.
		/// </summary>
		public int BalOrigGreen
		{
			get
			{
				return balOrigGreen_;
			}
			set
			{
				balOrigGreen_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum Green time of the signal group [ms].
		/// </summary>
		public int BalMaxGreen
		{
			get
			{
				return balMaxGreen_;
			}
			set
			{
				balMaxGreen_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the weight of the signal group's delay in the optimization.
		/// </summary>
		public double BalWeightDelay
		{
			get
			{
				return balWeightDelay_;
			}
			set
			{
				balWeightDelay_ = value;
			}
		}

		#endregion

		#region Defaults

		/// <summary>
		/// Calculates the Green time the signal group has in the fixed-time stage based signal program
		/// (its longest Green, if it gets Green more than once).
		/// </summary>
		/// <returns>The Green time [ms]; 0 if the signal group does not get Green.</returns>
		public int CalculateOrigGreen()
		{
			BaseSignalGroupProgram signalGroupProgram = signalProgram_.GetSignalGroupProgram(Id);
			if (signalGroupProgram == null)
			{
				return 0;
			}

			signalGroupProgram.ComputeStatesFromCommands(configuration_.GetSignalStateSequence(signalGroupProgram.SignalSequence));
			return signalGroupProgram.GetMaxGreenTime(configuration_);
		}

		/// <summary>
		/// Calculates the minimum Green time of the signal group: the minimum durations of the open
		/// states of the signal sequence it runs in the program.
		/// </summary>
		/// <returns>The minimum Green time [ms].</returns>
		private int CalculateMinGreen()
		{
			BaseSignalGroupProgram signalGroupProgram = signalProgram_.GetSignalGroupProgram(Id);
			if (signalGroupProgram == null)
			{
				return 0;
			}

			SignalGroup signalGroup = signalControl_.GetSignalGroup(Id);
			return signalGroup.GetMinDurationGreen(configuration_.GetSignalStateSequence(signalGroupProgram.SignalSequence));
		}

		/// <summary>
		/// Sets parameters to their default values: the signal group's minimum Green time, its Green time
		/// in the fixed-time program, the cycle time as maximum Green time and the weight 1.
		/// </summary>
		/// <param name="columnIndex">The column of the parameter to reset (see <see cref="BalanceParameterType"/>); negative: all.</param>
		public void SetDefaultParameters(int columnIndex)
		{
			bool all = columnIndex < 0;

			if (all || columnIndex == MinGreenColumn)
			{
				balMinGreen_ = CalculateMinGreen();
			}

			if (all || columnIndex == OrigGreenColumn)
			{
				balOrigGreen_ = CalculateOrigGreen();
			}

			if (all || columnIndex == MaxGreenColumn)
			{
				balMaxGreen_ = signalProgram_.CycleTime;
			}

			if (all || columnIndex == WeightDelayColumn)
			{
				balWeightDelay_ = 1.0;
			}
		}

		#endregion

		#region Validation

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
		/// Validates the parameter: 0 &lt;= minimum Green &lt;= original Green &lt;= maximum Green &lt;= cycle time,
		/// and a non-negative weight.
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

			if (!IsNonNegative(balMinGreen_, out errorMessage))
			{
				AddErrorLine(errorMessage, ref errorText, ref columnIndices, MinGreenColumn);
				valid = false;
			}

			if (balOrigGreen_ < balMinGreen_)
			{
				AddErrorLine(Translator.DoBalanceTranslation(" must be >= the minimum green."), ref errorText, ref columnIndices, OrigGreenColumn);
				valid = false;
			}

			if (balMaxGreen_ < balOrigGreen_)
			{
				AddErrorLine(Translator.DoBalanceTranslation(" must be >= the original green."), ref errorText, ref columnIndices, MaxGreenColumn);
				valid = false;
			}

			if (balMaxGreen_ > signalProgram_.CycleTime)
			{
				AddErrorLine(Translator.DoBalanceTranslation(" must be <= the cycle time."), ref errorText, ref columnIndices, MaxGreenColumn);
				valid = false;
			}

			if (!IsNonNegative(balWeightDelay_, out errorMessage))
			{
				AddErrorLine(errorMessage, ref errorText, ref columnIndices, WeightDelayColumn);
				valid = false;
			}

			return valid;
		}

		#endregion

		#region Members

		private StageProgram signalProgram_;
		private SignalControl signalControl_;
		private Configuration configuration_;
		private int balMinGreen_;
		private int balOrigGreen_;
		private int balMaxGreen_;
		private double balWeightDelay_;

		#endregion
	}
}
