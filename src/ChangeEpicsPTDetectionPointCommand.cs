namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Change the travel time (the id), the name, the calling-point pair, the own lane and the fastest, slow and
	/// slowest travel time of a detection point of a public-transport demand. Do and Undo swap the stored values
	/// with the values of the detection point.
	/// </summary>
	internal class ChangeEpicsPTDetectionPointCommand : ICommand
	{
		private EpicsPTDemand epicsPTDemand_;
		private int travelTime_;
		private int newTravelTime_;
		private string newName_;
		private int newCallingPointPair_;
		private bool newHasOwnLane_;
		private int newFastestTravelTime_;
		private int newSlowTravelTime_;
		private int newSlowestTravelTime_;
		private string description_;

		/// <summary>
		/// Creates the command.
		/// </summary>
		/// <param name="epicsPTDemand">The demand holding the detection point.</param>
		/// <param name="travelTime">The travel time [ms] of the detection point to change.</param>
		/// <param name="newTravelTime">The new travel time [ms].</param>
		/// <param name="newName">The new name.</param>
		/// <param name="newCallingPointPair">The id of the new calling-point pair (0: none).</param>
		/// <param name="newHasOwnLane">Whether the vehicles have their own lane.</param>
		/// <param name="newFastestTravelTime">The new fastest travel time [ms].</param>
		/// <param name="newSlowTravelTime">The new slow travel time [ms].</param>
		/// <param name="newSlowestTravelTime">The new slowest travel time [ms].</param>
		public ChangeEpicsPTDetectionPointCommand(EpicsPTDemand epicsPTDemand, int travelTime, int newTravelTime, string newName,
			int newCallingPointPair, bool newHasOwnLane, int newFastestTravelTime, int newSlowTravelTime, int newSlowestTravelTime)
		{
			epicsPTDemand_ = epicsPTDemand;
			travelTime_ = travelTime;
			newTravelTime_ = newTravelTime;
			newName_ = newName;
			newCallingPointPair_ = newCallingPointPair;
			newHasOwnLane_ = newHasOwnLane;
			newFastestTravelTime_ = newFastestTravelTime;
			newSlowTravelTime_ = newSlowTravelTime;
			newSlowestTravelTime_ = newSlowestTravelTime;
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
			EpicsPTDetectionPoint epicsPTDetectionPoint = (EpicsPTDetectionPoint)epicsPTDemand_.GetEpicsDetectionPoint(travelTime_);

			// the travel time is the key of the detection point in the demand
			epicsPTDemand_.RemoveEpicsDetectionPoint(travelTime_);
			epicsPTDetectionPoint.Id = newTravelTime_;
			epicsPTDemand_.AddEpicsDetectionPoint(epicsPTDetectionPoint);
			newTravelTime_ = travelTime_;
			travelTime_ = epicsPTDetectionPoint.Id;

			string name = epicsPTDetectionPoint.Name;
			epicsPTDetectionPoint.Name = newName_;
			newName_ = name;

			int callingPointPair = epicsPTDetectionPoint.CallingPointPair;
			epicsPTDetectionPoint.CallingPointPair = newCallingPointPair_;
			newCallingPointPair_ = callingPointPair;

			bool hasOwnLane = epicsPTDetectionPoint.HasOwnLane;
			epicsPTDetectionPoint.HasOwnLane = newHasOwnLane_;
			newHasOwnLane_ = hasOwnLane;

			int fastestTravelTime = epicsPTDetectionPoint.FastestTravelTime;
			epicsPTDetectionPoint.FastestTravelTime = newFastestTravelTime_;
			newFastestTravelTime_ = fastestTravelTime;

			int slowTravelTime = epicsPTDetectionPoint.SlowTravelTime;
			epicsPTDetectionPoint.SlowTravelTime = newSlowTravelTime_;
			newSlowTravelTime_ = slowTravelTime;

			int slowestTravelTime = epicsPTDetectionPoint.SlowestTravelTime;
			epicsPTDetectionPoint.SlowestTravelTime = newSlowestTravelTime_;
			newSlowestTravelTime_ = slowestTravelTime;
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
			return (epicsPTDemand_.GetEpicsDetectionPoint(travelTime_) != null)
				&& ((newTravelTime_ == travelTime_) || (epicsPTDemand_.GetEpicsDetectionPoint(newTravelTime_) == null));
		}
	}
}
