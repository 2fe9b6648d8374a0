using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// An EPICS demand of vehicles (individual or public transport) that are detected at
	/// detection points; each detection point is identified by its travel time to the stop line.
	/// </summary>
	[Serializable]
	public abstract class EpicsDemand : EpicsBaseDemand
	{
		/// <summary>
		/// Creates a new EPICS vehicle demand without detection points.
		/// </summary>
		/// <param name="id">The id of the demand.</param>
		protected EpicsDemand(int id)
			: base(id)
		{
		}

		#region Properties

		/// <summary>
		/// Gets the detection points of this demand, ordered by travel time.
		/// </summary>
		public ICollection<EpicsDetectionPoint> EpicsDetectionPoints
		{
			get
			{
				return epicsDetectionPoints_.Values;
			}
		}

		/// <summary>
		/// Gets or sets the id of the help signal group (0: none).
		/// </summary>
		public int HelpSignalGroup
		{
			get
			{
				return helpSignalGroup_;
			}
			set
			{
				helpSignalGroup_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the id of the competing signal group (0: none).
		/// </summary>
		public int CompetingSignalGroup
		{
			get
			{
				return competingSignalGroup_;
			}
			set
			{
				competingSignalGroup_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum speed of the vehicles [km/h].
		/// </summary>
		public int MaximumSpeed
		{
			get
			{
				return maximumSpeed_;
			}
			set
			{
				maximumSpeed_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the typical time a vehicle requires to flow off [ms].
		/// </summary>
		public int TimeRequirement
		{
			get
			{
				return timeRequirement_;
			}
			set
			{
				timeRequirement_ = value;
			}
		}

		#endregion

		#region Detection points

		/// <summary>
		/// Creates a detection point of the kind this demand uses.
		/// </summary>
		/// <param name="travelTime">The travel time to the stop line [ms] (the id of the detection point).</param>
		/// <returns>The new detection point.</returns>
		protected abstract EpicsDetectionPoint CreateEpicsDetectionPoint(int travelTime);

		/// <summary>
		/// Creates a new detection point and adds it to this demand.
		/// </summary>
		/// <param name="travelTime">The travel time to the stop line [ms] (the id of the detection point).</param>
		/// <returns>The new detection point.</returns>
		public EpicsDetectionPoint AddEpicsDetectionPoint(int travelTime)
		{
			EpicsDetectionPoint epicsDetectionPoint = CreateEpicsDetectionPoint(travelTime);
			AddEpicsDetectionPoint(epicsDetectionPoint);
			return epicsDetectionPoint;
		}

		/// <summary>
		/// Adds an existing detection point to this demand.
		/// </summary>
		/// <param name="epicsDetectionPoint">The detection point; its id is its travel time.</param>
		public void AddEpicsDetectionPoint(EpicsDetectionPoint epicsDetectionPoint)
		{
			epicsDetectionPoints_.Add(epicsDetectionPoint.Id, epicsDetectionPoint);
		}

		/// <summary>
		/// Returns the detection point with the given travel time.
		/// </summary>
		/// <param name="travelTime">The travel time to the stop line [ms].</param>
		/// <returns>The detection point or null, if there is none.</returns>
		public EpicsDetectionPoint GetEpicsDetectionPoint(int travelTime)
		{
			EpicsDetectionPoint epicsDetectionPoint;
			if (!epicsDetectionPoints_.TryGetValue(travelTime, out epicsDetectionPoint))
			{
				return null;
			}

			return epicsDetectionPoint;
		}

		/// <summary>
		/// Removes the detection point with the given travel time.
		/// </summary>
		/// <param name="travelTime">The travel time to the stop line [ms].</param>
		public void RemoveEpicsDetectionPoint(int travelTime)
		{
			epicsDetectionPoints_.Remove(travelTime);
		}

		#endregion

		/// <summary>
		/// Checks that the help and the competing signal group, if set, are signal groups of the signal control.
		/// </summary>
		/// <param name="signalControl">The signal control holding the signal groups.</param>
		/// <returns>True, if the signal groups are valid.</returns>
		public bool ValidateSignalgroups(SignalControl signalControl)
		{
			bool valid = true;

			if (helpSignalGroup_ > 0 && signalControl.GetSignalGroup(helpSignalGroup_) == null)
			{
				valid = false;
			}

			if (competingSignalGroup_ > 0 && signalControl.GetSignalGroup(competingSignalGroup_) == null)
			{
				valid = false;
			}

			return valid;
		}

		/// <summary>
		/// Creates a copy of this demand with copies of its detection points.
		/// </summary>
		/// <returns>The copy.</returns>
		public override object Clone()
		{
			EpicsDemand copy = (EpicsDemand)base.Clone();

			copy.epicsDetectionPoints_ = new SortedDictionary<int, EpicsDetectionPoint>();
			foreach (EpicsDetectionPoint epicsDetectionPoint in epicsDetectionPoints_.Values)
			{
				copy.AddEpicsDetectionPoint((EpicsDetectionPoint)epicsDetectionPoint.Clone());
			}

			return copy;
		}

		#region Members

		private SortedDictionary<int, EpicsDetectionPoint> epicsDetectionPoints_ = new SortedDictionary<int, EpicsDetectionPoint>();
		private int helpSignalGroup_;
		private int competingSignalGroup_;
		private int maximumSpeed_ = 50;
		private int timeRequirement_ = 2000;

		#endregion
	}
}
