using System;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// A detection point of an <see cref="EpicsDemand"/>; its id is the travel time [ms] from the
	/// detection point to the stop line.
	/// </summary>
	[Serializable]
	public abstract class EpicsDetectionPoint : BaseObject
	{
		/// <summary>
		/// Creates a new detection point.
		/// </summary>
		/// <param name="id">The travel time to the stop line [ms].</param>
		protected EpicsDetectionPoint(int id)
			: base(id)
		{
		}

		#region Properties

		/// <summary>
		/// Gets the travel time from the detection point to the stop line [ms] (the id).
		/// </summary>
		public int TravelTime
		{
			get
			{
				return Id;
			}
		}

		#endregion

		/// <summary>
		/// Validates the detection point within its demand.
		/// </summary>
		/// <param name="signalControl">The signal control.</param>
		/// <param name="epicsDemand">The demand holding the detection point.</param>
		/// <param name="errorText">The error lines found, or null.</param>
		/// <returns>True, if the detection point is valid.</returns>
		public virtual bool Validate(SignalControl signalControl, EpicsDemand epicsDemand, out string errorText)
		{
			errorText = null;
			bool valid = true;

			if (TravelTime <= 0)
			{
				AddErrorLine(Translator.DoBalanceTranslation("Travel time must be > 0."), ref errorText);
				valid = false;
			}

			return valid;
		}
	}
}
