using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// An EPICS demand of individual traffic: vehicles counted at detection points, optionally
	/// with occupancy and subtraction detectors.
	/// </summary>
	[Serializable]
	public class EpicsITDemand : EpicsDemand
	{
		/// <summary>
		/// Creates a new individual-traffic demand without detection points.
		/// </summary>
		/// <param name="id">The id of the demand.</param>
		public EpicsITDemand(int id)
			: base(id)
		{
		}

		#region Properties

		/// <summary>
		/// Gets or sets the weight of an IT vehicle (default: 1).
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
		/// Gets or sets the number of lanes of the demand.
		/// </summary>
		public int NumberLanes
		{
			get
			{
				return numberLanes_;
			}
			set
			{
				numberLanes_ = value;
			}
		}

		/// <summary>
		/// Gets or sets whether EPICS uses cyclical flow profiles for this demand.
		/// </summary>
		public bool UseFlowProfiles
		{
			get
			{
				return useFlowProfiles_;
			}
			set
			{
				useFlowProfiles_ = value;
			}
		}

		/// <summary>
		/// Gets or sets whether EPICS adapts the time requirement of this demand.
		/// </summary>
		public bool AdaptTimeRequirement
		{
			get
			{
				return adaptTimeRequirement_;
			}
			set
			{
				adaptTimeRequirement_ = value;
			}
		}

		/// <summary>
		/// Gets the ids of the occupancy detectors.
		/// </summary>
		public List<int> OccupancyDetectors
		{
			get
			{
				return occupancyDetectors_;
			}
		}

		/// <summary>
		/// Gets the ids of the subtraction detectors.
		/// </summary>
		public List<int> SubtractionDetectors
		{
			get
			{
				return subtractionDetectors_;
			}
		}

		#endregion

		/// <summary>
		/// Creates an IT detection point.
		/// </summary>
		/// <param name="travelTime">The travel time to the stop line [ms].</param>
		/// <returns>The new detection point.</returns>
		protected override EpicsDetectionPoint CreateEpicsDetectionPoint(int travelTime)
		{
			return new EpicsITDetectionPoint(travelTime);
		}

		/// <summary>
		/// Creates a copy of this demand with its own detector lists and detection points.
		/// </summary>
		/// <returns>The copy.</returns>
		public override object Clone()
		{
			EpicsITDemand copy = (EpicsITDemand)base.Clone();

			copy.occupancyDetectors_ = new List<int>(occupancyDetectors_);
			copy.subtractionDetectors_ = new List<int>(subtractionDetectors_);

			return copy;
		}

		#region Members

		private int weight_ = 1;
		private int numberLanes_ = 1;
		private bool useFlowProfiles_;
		private bool adaptTimeRequirement_;
		private List<int> occupancyDetectors_ = new List<int>();
		private List<int> subtractionDetectors_ = new List<int>();

		#endregion
	}
}
