using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// A detection point of an <see cref="EpicsITDemand"/>: the detectors counting the vehicles
	/// at a given travel time from the stop line.
	/// </summary>
	[Serializable]
	public class EpicsITDetectionPoint : EpicsDetectionPoint
	{
		/// <summary>
		/// Creates a new detection point without counting detectors.
		/// </summary>
		/// <param name="id">The travel time to the stop line [ms].</param>
		public EpicsITDetectionPoint(int id)
			: base(id)
		{
		}

		#region Properties

		/// <summary>
		/// Gets the ids of the counting detectors.
		/// </summary>
		public List<int> CountingDetectors
		{
			get
			{
				return countingDetectors_;
			}
		}

		#endregion

		/// <summary>
		/// Validates the detection point: besides the base checks it must have a counting detector.
		/// </summary>
		/// <param name="signalControl">The signal control.</param>
		/// <param name="epicsDemand">The demand holding the detection point.</param>
		/// <param name="errorText">The error lines found, or null.</param>
		/// <returns>True, if the detection point is valid.</returns>
		public override bool Validate(SignalControl signalControl, EpicsDemand epicsDemand, out string errorText)
		{
			bool valid = base.Validate(signalControl, epicsDemand, out errorText);

			if (countingDetectors_.Count == 0)
			{
				AddErrorLine(Translator.DoBalanceTranslation("Detection point must have at least one counting detector."), ref errorText);
				valid = false;
			}

			return valid;
		}

		/// <summary>
		/// Creates a copy of this detection point with its own detector list.
		/// </summary>
		/// <returns>The copy.</returns>
		public override object Clone()
		{
			EpicsITDetectionPoint copy = (EpicsITDetectionPoint)base.Clone();

			copy.countingDetectors_ = new List<int>(countingDetectors_);

			return copy;
		}

		#region Members

		private List<int> countingDetectors_ = new List<int>();

		#endregion
	}
}
