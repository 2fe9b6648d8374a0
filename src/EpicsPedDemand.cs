using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// An EPICS demand of pedestrians, raised by pedestrian detectors (push buttons).
	/// </summary>
	[Serializable]
	public class EpicsPedDemand : EpicsBaseDemand
	{
		/// <summary>
		/// Creates a new pedestrian demand without detectors.
		/// </summary>
		/// <param name="id">The id of the demand.</param>
		public EpicsPedDemand(int id)
			: base(id)
		{
		}

		#region Properties

		/// <summary>
		/// Gets or sets the weight of a pedestrian demand (default: 5).
		/// </summary>
		public int Weight
		{
			get
			{
				return weight_;
			}
			set
			{
				weight_ = value;
			}
		}

		/// <summary>
		/// Gets the ids of the pedestrian detectors.
		/// </summary>
		public List<int> PedestrianDetectors
		{
			get
			{
				return pedestrianDetectors_;
			}
		}

		#endregion

		/// <summary>
		/// Creates a copy of this demand with its own detector list.
		/// </summary>
		/// <returns>The copy.</returns>
		public override object Clone()
		{
			EpicsPedDemand copy = (EpicsPedDemand)base.Clone();

			copy.pedestrianDetectors_ = new List<int>(pedestrianDetectors_);

			return copy;
		}

		#region Members

		private int weight_ = 5;
		private List<int> pedestrianDetectors_ = new List<int>();

		#endregion
	}
}
