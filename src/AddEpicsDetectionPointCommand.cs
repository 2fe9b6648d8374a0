namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to add a new @a EpicsDetectionPoint to a @a EpicsDemand.
/// </summary>
internal class AddEpicsDetectionPointCommand : ICommand
{
	private EpicsDemand epicsDemand_;
	private int travelTime_;
	
	private string description_;
	
	/// <summary>
	/// Create a new @a AddEpicsDetectionPointCommand.
	/// </summary>
	/// <param name="epicsDemand">The @a EpicsDemand to add the @a EpicsDetectionPoint to.</param>
	/// <param name="travelTime">The travel time of the new @a EpicsDetectionPoint.</param>
	public AddEpicsDetectionPointCommand(EpicsDemand epicsDemand, int travelTime)
	{
		// The travel time works as the key of the detection point. Add, lookup and removal all go
		// through it.
		epicsDemand_ = epicsDemand;
		travelTime_ = travelTime;
		
		description_ = string.Format(Translator.DoBalanceTranslation("Create new detection point with travel time {0}."), travelTime_);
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
		// A new point is created from the travel time alone. Undo removes it by the same value.
		epicsDemand_.AddEpicsDetectionPoint(travelTime_);
	}

	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		epicsDemand_.RemoveEpicsDetectionPoint(travelTime_);
	}
	
	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		// This refuses a travel time that already exists on the demand, so no two points share a
		// key.
		return epicsDemand_.GetEpicsDetectionPoint(travelTime_) == null;
	}
} /* AddEpicsDetectionPointCommand */
}
