namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to remove a signal program (signal group based or stage based) from a @a SignalControl.
/// </summary>
internal class RemoveSignalProgramCommand : ICommand
{
	private SignalControl signalControl_;
	private int id_;
	private SignalGroupBasedSignalProgram signalProgram_;

	private string description_;

	/// <summary>
	/// Create a new @a RemoveSignalProgramCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl that contains the signal program.</param>
	/// <param name="id">The id of the signal program to remove.</param>
	public RemoveSignalProgramCommand(SignalControl signalControl, int id)
	{
		signalControl_ = signalControl;
		id_ = id;

		description_ = string.Format(Translator.Translate("Remove signal program {0}."), id_);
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
		signalProgram_ = signalControl_.GetSignalProgram(id_);
		signalControl_.RemoveSignalProgram(id_);
	}

	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		signalControl_.AddSignalProgram(signalProgram_);
		signalProgram_ = null;
	}

	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		return signalControl_.GetSignalProgram(id_) != null;
	}
} /* RemoveSignalProgramCommand */
}
