namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to activate or deactivate an <see cref="EpicsBaseDemand"/>.
/// </summary>
internal class ActivateOrDeactivateEpicsDemandCommand : ICommand
{
	private EpicsBaseDemand epicsBaseDemand_;	
	
	private string description_;
	
	/// <summary>
	/// Create a new <see cref="ActivateOrDeactivateEpicsDemandCommand"/>.
	/// </summary>
	/// <param name="epicsBaseDemand">The <see cref="EpicsBaseDemand"/> object.</param>
	public ActivateOrDeactivateEpicsDemandCommand(EpicsBaseDemand epicsBaseDemand)
	{
		epicsBaseDemand_ = epicsBaseDemand;
		
		// The text is fixed here from the state at construction. It names the action of the first
		// Do, and later toggles do not change it.
		if (epicsBaseDemand_.IsActive)
			description_ = Translator.DoBalanceTranslation("Deactivate EPICS traffic demand.");
		else
			description_ = Translator.DoBalanceTranslation("Activate EPICS traffic demand.");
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
		// This flips the flag instead of setting a stored value, so the same call serves for both
		// doing and undoing.
		epicsBaseDemand_.IsActive = !epicsBaseDemand_.IsActive;
	}
	
	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		// Two toggles bring IsActive back to where it started, so Undo can reuse Do.
		this.Do(sender);
	}
	
	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		return true;
	}
} /* ActivateOrDeactivateEpicsDemandCommand */
}
