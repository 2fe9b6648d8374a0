namespace DRAVOLIA.Vision.Vissig
{
#region Using directives


#endregion
/// <summary>
/// Command to add a new @a EpicsDemand to a @a SignalGroup.
/// </summary>
internal class AddEpicsDemandCommand : ICommand
{
	private SignalGroup signalGroup_;
	private EpicsBaseDemand epicsBaseDemand_;
	
	private string description_;
	
	/// <summary>
	/// Create a new @a AddEpicsDemandCommand.
	/// </summary>
	/// <param name="epicsBaseDemand">The @a EpicsBaseDemand to add.</param>
	/// <param name="signalGroup">The @a SignalGroup to add the demand to.</param>
	public AddEpicsDemandCommand(EpicsBaseDemand epicsBaseDemand, SignalGroup signalGroup)
	{
		signalGroup_ = signalGroup;
		
		// The same instance is kept for both Do and Undo, so redoing re-adds exactly this object.
		epicsBaseDemand_ = epicsBaseDemand;
		
		description_ = string.Format(Translator.DoBalanceTranslation("Add EPICS traffic demand on signal group {0}."), signalGroup_.Id);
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
		signalGroup_.AddEpicsDemand(epicsBaseDemand_);
		if (epicsBaseDemand_ is @EpicsDemand)
		{
			// A plain EpicsDemand with no detection points gets one default point with travel time
			// 1000. Other demand types are left untouched. Undo does not remove that point, so a
			// later redo finds Count 1 and does not add a second one.
			if ((epicsBaseDemand_ as @EpicsDemand).EpicsDetectionPoints.Count == 0)
			{
				(epicsBaseDemand_ as @EpicsDemand).AddEpicsDetectionPoint(1000);
			}
		}
	}
	
	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		// This detaches only the demand. Any detection point added in Do stays on the demand
		// object.
		signalGroup_.RemoveEpicsDemand(epicsBaseDemand_);
	}
	
	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		return true;
	}
} /* AddEpicsDemandCommand */
}
