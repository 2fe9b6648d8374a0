using System;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// An EPICS demand of public transport: vehicles logging in at calling-point pairs
	/// (one per detection point), weighted by their priority.
	/// </summary>
	[Serializable]
	public class EpicsPTDemand : EpicsDemand
	{
		/// <summary>
		/// The number of priorities a public-transport vehicle may have.
		/// </summary>
		private const int NumberPriorities = 4;

		/// <summary>
		/// Creates a new public-transport demand without detection points.
		/// </summary>
		/// <param name="id">The id of the demand.</param>
		public EpicsPTDemand(int id)
			: base(id)
		{
			for (int i = 0; i < weights_.Length; i++)
			{
				weights_[i] = 1;
			}
		}

		#region Properties

		/// <summary>
		/// Gets the weight of a PT vehicle per priority (index = priority).
		/// </summary>
		public int[] Weights
		{
			get
			{
				return weights_;
			}
		}

		#endregion

		/// <summary>
		/// Creates a PT detection point.
		/// </summary>
		/// <param name="travelTime">The travel time to the stop line [ms].</param>
		/// <returns>The new detection point.</returns>
		protected override EpicsDetectionPoint CreateEpicsDetectionPoint(int travelTime)
		{
			return new EpicsPTDetectionPoint(travelTime);
		}

		/// <summary>
		/// Creates a copy of this demand with its own weights and detection points.
		/// </summary>
		/// <returns>The copy.</returns>
		public override object Clone()
		{
			EpicsPTDemand copy = (EpicsPTDemand)base.Clone();

			copy.weights_ = (int[])weights_.Clone();

			return copy;
		}

		#region Members

		private int[] weights_ = new int[NumberPriorities];

		#endregion
	}
}
