namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to remove an existing @a EpicsDetectionPoint.
/// </summary>
internal class RemoveEpicsDetectionPointCommand : ICommand
{
	private EpicsDetectionPoint epicsDetectionPoint_;
	private EpicsDemand epicsDemand_;
	private int travelTime_;
	
	private string description_;
	
	/// <summary>
	/// Create a new @a RemoveEpicsDetectionPointCommand.
	/// </summary>
	/// <param name="epicsDemand">The @a EpicsDemand to remove the @a EpicsDetectionPoint from.</param>
	/// <param name="travelTime">The travel time of the @a EpicsDetectionPoint to remove.</param>
	public RemoveEpicsDetectionPointCommand(EpicsDemand epicsDemand, int travelTime)
	{
		epicsDemand_ = epicsDemand;
		travelTime_ = travelTime;
		// The point is captured before Do removes it, so Undo can re-add the same instance.
		epicsDetectionPoint_ = epicsDemand_.GetEpicsDetectionPoint(travelTime_);
		
		// The text uses the travel time because it is the key of the detection point.
		description_ = string.Format(Translator.DoBalanceTranslation("Remove detection point with travel time {0}."), travelTime);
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
		// Removal goes by travel time. The captured instance is what Undo adds back.
		epicsDemand_.RemoveEpicsDetectionPoint(travelTime_);
	}
	
	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		// The point is re-added with its original travel time and content, as captured at
		// construction.
		epicsDemand_.AddEpicsDetectionPoint(epicsDetectionPoint_);
	}
	
	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		// A point with this travel time must exist, or Do has nothing to remove.
		return epicsDemand_.GetEpicsDetectionPoint(travelTime_) != null;
	}
} /* RemoveEpicsDetectionPointCommand */
}
