using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Change the travel time (the id), the name and the counting detectors of a detection point of an
	/// individual-traffic demand. Do and Undo swap the stored values with the values of the detection point.
	/// </summary>
	internal class ChangeEpicsITDetectionPointCommand : ICommand
	{
		private EpicsITDemand epicsITDemand_;
		private int travelTime_;
		private int newTravelTime_;
		private string newName_;
		private List<int> newCountingDetectors_;
		private string description_;

		/// <summary>
		/// Creates the command.
		/// </summary>
		/// <param name="epicsITDemand">The demand holding the detection point.</param>
		/// <param name="travelTime">The travel time [ms] of the detection point to change.</param>
		/// <param name="newTravelTime">The new travel time [ms].</param>
		/// <param name="newName">The new name.</param>
		/// <param name="newCountingDetectors">The ids of the new counting detectors.</param>
		public ChangeEpicsITDetectionPointCommand(EpicsITDemand epicsITDemand, int travelTime, int newTravelTime, string newName, List<int> newCountingDetectors)
		{
			epicsITDemand_ = epicsITDemand;
			travelTime_ = travelTime;
			newTravelTime_ = newTravelTime;
			newName_ = newName;
			newCountingDetectors_ = new List<int>(newCountingDetectors);
			description_ = string.Format(Translator.DoBalanceTranslation("Change detection point with travel time {0}."), travelTime);
		}

		/// <summary>
		/// Gets the description of this command.
		/// </summary>
		public string Description
		{
			get
			{
				return description_;
			}
		}

		/// <summary>
		/// Executes this command.
		/// </summary>
		/// <param name="sender">The object telling this command to do something.</param>
		public void Do(object sender)
		{
			EpicsITDetectionPoint epicsITDetectionPoint = (EpicsITDetectionPoint)epicsITDemand_.GetEpicsDetectionPoint(travelTime_);

			// the travel time is the key of the detection point in the demand
			epicsITDemand_.RemoveEpicsDetectionPoint(travelTime_);
			epicsITDetectionPoint.Id = newTravelTime_;
			epicsITDemand_.AddEpicsDetectionPoint(epicsITDetectionPoint);
			newTravelTime_ = travelTime_;
			travelTime_ = epicsITDetectionPoint.Id;

			string name = epicsITDetectionPoint.Name;
			epicsITDetectionPoint.Name = newName_;
			newName_ = name;

			List<int> countingDetectors = new List<int>(epicsITDetectionPoint.CountingDetectors);
			epicsITDetectionPoint.CountingDetectors.Clear();
			epicsITDetectionPoint.CountingDetectors.AddRange(newCountingDetectors_);
			newCountingDetectors_ = countingDetectors;
		}

		/// <summary>
		/// Undoes this command.
		/// </summary>
		/// <param name="sender">The object telling this command to do something.</param>
		public void Undo(object sender)
		{
			Do(sender);
		}

		/// <summary>
		/// Checks if it is sensible to do this command.
		/// </summary>
		/// <param name="sender">The object asking.</param>
		/// <returns>True if the detection point exists and no other detection point has the new travel time.</returns>
		public bool Check(object sender)
		{
			return (epicsITDemand_.GetEpicsDetectionPoint(travelTime_) != null)
				&& ((newTravelTime_ == travelTime_) || (epicsITDemand_.GetEpicsDetectionPoint(newTravelTime_) == null));
		}
	}
}
