namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to create a copy of an existing @a EpicsDetectionPoint.
/// </summary>
internal class CopyEpicsDetectionPointCommand : ICommand
{
	private EpicsDemand epicsDemand_;
	private int travelTime_;
	private int origTravelTime_;

	private string description_;
	
	/// <summary>
	/// Create a new @a CopyEpicsDetectionPointCommand
	/// </summary>
	/// <param name="epicsDemand">The @a EpicsDemand to copy the @a EpicsDetectionPoint to.</param>
	/// <param name="travelTime">The travel time of the new copy of the @a EpicsDetectionPoint.</param>
	/// <param name="origTravelTime">The travel time of the original @a EpicsDetectionPoint to copy.</param>
	public CopyEpicsDetectionPointCommand(EpicsDemand epicsDemand, int travelTime, int origTravelTime)
	{
		epicsDemand_ = epicsDemand;
		
		travelTime_ = travelTime;
		origTravelTime_ = origTravelTime;

		// The original travel time comes first in the text, then the new one.
		description_ = string.Format(Translator.DoBalanceTranslation("Copy detection point with travel time {0} to new detection point with travel time {1}."), origTravelTime_, travelTime_);
	}
	
	/// <summary>
	/// Get the description of this command.
	/// </summary>
	/// <returns>The description.</returns>
	public string Description
	{
		get
		{
			return description_;
		}
	}
	
	/// <summary>
	/// Execute this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Do(object sender)
	{
		// The Id of a detection point is set to the travel time, so the travel time acts as its
		// key. The clone gets the new travel time before it is added.
		EpicsDetectionPoint copy = (EpicsDetectionPoint)epicsDemand_.GetEpicsDetectionPoint(origTravelTime_).Clone();
		copy.Id = travelTime_;
		epicsDemand_.AddEpicsDetectionPoint(copy);
	}

	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		// Removal uses the copy's travel time, so the point with origTravelTime_ stays.
		epicsDemand_.RemoveEpicsDetectionPoint(travelTime_);
	}
	
	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		// Only a free travel time is accepted. The original point must still exist, or Do fails on
		// the clone.
		return epicsDemand_.GetEpicsDetectionPoint(travelTime_) == null;
	}
} /* CopyEpicsDetectionPointCommand */
}
