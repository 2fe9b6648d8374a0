namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to copy a signal program (signal group based or stage based) to a new id.
/// </summary>
internal class CopySignalProgramCommand : ICommand
{
	private SignalControl signalControl_;
	private int id_;
	private int origId_;

	private string description_;

	/// <summary>
	/// Create a new @a CopySignalProgramCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl that contains the signal program.</param>
	/// <param name="configuration">The configuration.</param>
	/// <param name="id">The id of the copy.</param>
	/// <param name="origId">The id of the signal program to copy.</param>
	public CopySignalProgramCommand(SignalControl signalControl, Configuration configuration, int id, int origId)
	{
		signalControl_ = signalControl;
		id_ = id;
		origId_ = origId;

		description_ = string.Format(Translator.Translate("Copy signal program {0} ({1}) to the new signal program {2}."), signalControl_.GetSignalProgram(origId_).Name, origId_, id_);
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
		SignalGroupBasedSignalProgram copy = (SignalGroupBasedSignalProgram)signalControl_.GetSignalProgram(origId_).Clone();
		copy.Id = id_;
		signalControl_.AddSignalProgram(copy);
	}

	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		signalControl_.RemoveSignalProgram(id_);
	}

	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		return signalControl_.GetSignalProgram(id_) == null && signalControl_.GetSignalProgram(origId_) != null;
	}
} /* CopySignalProgramCommand */
}
