using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// The EPICS parameters of a signal group in a stage based signal program: whether the signal
	/// group is served cyclically, and its minimum and maximum Red time.
	/// </summary>
	[Serializable]
	public class EpicsSignalGroupParameter : BaseObject
	{
		/// <summary>
		/// Creates the EPICS parameters of a signal group with their default values: cyclical,
		/// no minimum Red time and the cycle time of the program as maximum Red time.
		/// </summary>
		/// <param name="id">The id of the signal group.</param>
		/// <param name="name">The name of the parameter.</param>
		/// <param name="signalProgram">The stage based signal program holding the parameter.</param>
		/// <param name="signalControl">The signal control.</param>
		/// <param name="configuration">The configuration.</param>
		/// <param name="toBeSaved">True, if the parameter is saved with the signal control (EPICS mode).</param>
		public EpicsSignalGroupParameter(int id, string name, StageProgram signalProgram, SignalControl signalControl, Configuration configuration, bool toBeSaved)
			: base(id)
		{
			Name = name;
			signalProgram_ = signalProgram;

			cyclical_ = true;
			epicsMinRed_ = 0;
			epicsMaxRed_ = signalProgram_.CycleTime;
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
		/// Gets or sets whether the signal group is served in every cycle; a non-cyclical signal group
		/// gets Green only on demand.
		/// </summary>
		public bool Cyclical
		{
			get
			{
				return cyclical_;
			}
			set
			{
				cyclical_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the time span [ms] before which the signal group may not get Green.
		/// </summary>
		public int EpicsMinRed
		{
			get
			{
				return epicsMinRed_;
			}
			set
			{
				epicsMinRed_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the time span [ms] after which the signal group must get Green, starting either
		/// with the end of the last Green (cyclical) or with a demand (non-cyclical); 0: none.
		/// </summary>
		public int EpicsMaxRed
		{
			get
			{
				return epicsMaxRed_;
			}
			set
			{
				epicsMaxRed_ = value;
			}
		}

		#endregion

		/// <summary>
		/// Validates the parameter as part of the row of its signal group in the signal groups table,
		/// in which each stage based signal program has three columns (cyclical, minimum Red, maximum Red)
		/// following the five fixed columns.
		/// </summary>
		/// <param name="errorText">The error lines; each line starts with a placeholder for its column.</param>
		/// <param name="columnIndices">The column of each error line.</param>
		/// <param name="signalGroup">The signal group the parameter belongs to.</param>
		/// <param name="stageProgramIndex">The index of the stage based signal program in the table.</param>
		/// <returns>True, if the parameter is valid.</returns>
		public bool Validate(ref string errorText, ref List<int> columnIndices, SignalGroup signalGroup, int stageProgramIndex)
		{
			bool valid = true;
			string errorMessage;
			int minRedColumn = 6 + stageProgramIndex * 3;
			int maxRedColumn = 7 + stageProgramIndex * 3;

			if (!IsNonNegative(epicsMinRed_, out errorMessage))
			{
				AddErrorLine(errorMessage, ref errorText, ref columnIndices, minRedColumn);
				valid = false;
			}

			if (!IsNonNegative(epicsMaxRed_, out errorMessage))
			{
				AddErrorLine(errorMessage, ref errorText, ref columnIndices, maxRedColumn);
				valid = false;
			}
			else if (epicsMaxRed_ > 0 && epicsMaxRed_ < epicsMinRed_)
			{
				AddErrorLine(Translator.DoBalanceTranslation(" must be 0 or >= the Minimum Red."), ref errorText, ref columnIndices, maxRedColumn);
				valid = false;
			}

			return valid;
		}

		#region Members

		private StageProgram signalProgram_;
		private bool cyclical_;
		private int epicsMinRed_;
		private int epicsMaxRed_;

		#endregion
	}
}
