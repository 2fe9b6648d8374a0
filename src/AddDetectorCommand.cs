namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to add a new @a Detector to a @a SignalControl.
/// </summary>
internal class AddDetectorCommand : ICommand
{
	private SignalControl signalControl_;
	private int id_;
	private string name_;

	private string description_;

	/// <summary>
	/// Create a new @a AddDetectorCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl to add the @a Detector to.</param>
	/// <param name="id">The id of the new @a Detector.</param>
	/// <param name="name">The name of the new @a Detector.</param>
	public AddDetectorCommand(SignalControl signalControl, int id, string name)
	{
		// Do creates the detector by id, and Undo removes it by the same id. The name is not part
		// of the lookup.
		signalControl_ = signalControl;
		id_ = id;
		name_ = name;
		
		description_ = string.Format(Translator.DoBalanceTranslation("Create new detector {0}."), id_);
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
		// AddDetector returns the created detector, and the name is set on it afterwards.
		signalControl_.AddDetector(id_).Name = name_;
	}

	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		signalControl_.RemoveDetector(id_);
	}

	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		// This is sensible only while no detector has this id yet.
		return signalControl_.GetDetector(id_) == null;
	}
} /* AddDetectorCommand */
}
