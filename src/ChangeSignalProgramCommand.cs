namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to change the id and the name of a signal program (signal group based or stage based).
/// </summary>
internal class ChangeSignalProgramCommand : ICommand
{
	private SignalControl signalControl_;
	private int id_;
	private int newId_;
	private string newName_;

	private string description_;

	/// <summary>
	/// Create a new @a ChangeSignalProgramCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl that contains the signal program.</param>
	/// <param name="id">The old id of the signal program.</param>
	/// <param name="newId">The new id of the signal program.</param>
	/// <param name="newName">The new name of the signal program.</param>
	public ChangeSignalProgramCommand(SignalControl signalControl, int id, int newId, string newName)
	{
		signalControl_ = signalControl;
		id_ = id;
		newId_ = newId;
		newName_ = newName;

		description_ = string.Format(Translator.Translate("Change signal program {0}."), id_);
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

	private void ChangeName(SignalGroupBasedSignalProgram signalProgram)
	{
		string temporaryString = signalProgram.Name;
		signalProgram.Name = newName_;
		newName_ = temporaryString;
	}

	/// <summary>
	/// Execute this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Do(object sender)
	{
		SignalGroupBasedSignalProgram signalProgram = signalControl_.GetSignalProgram(id_);
		if (id_ != newId_)
		{
			signalControl_.RenameSignalProgram(id_, newId_);
		}
		ChangeName(signalProgram);
	}

	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		SignalGroupBasedSignalProgram signalProgram = signalControl_.GetSignalProgram(newId_);
		if (id_ != newId_)
		{
			signalControl_.RenameSignalProgram(newId_, id_);
		}
		ChangeName(signalProgram);
	}

	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		return signalControl_.GetSignalProgram(id_) != null && newId_ > 0
			&& (newId_ == id_ || (signalControl_.GetSignalProgram(newId_) == null && signalControl_.GetDailySignalProgramList(newId_) == null));
	}
} /* ChangeSignalProgramCommand */
}
