namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to change the offset of a signal program (signal group based or stage based).
/// </summary>
internal class ChangeOffsetInSignalProgramCommand : ICommand
{
	private SignalControl signalControl_;
	private int id_;
	private int offset_;

	private string description_;

	/// <summary>
	/// Create a new @a ChangeOffsetInSignalProgramCommand.
	/// </summary>
	/// <param name="configuration">The configuration (for the format of the time).</param>
	/// <param name="signalControl">The @a SignalControl that contains the signal program.</param>
	/// <param name="id">The id of the signal program.</param>
	/// <param name="offset">The new offset in milliseconds, within the cycle time.</param>
	public ChangeOffsetInSignalProgramCommand(Configuration configuration, SignalControl signalControl, int id, int offset)
	{
		signalControl_ = signalControl;
		id_ = id;
		offset_ = offset;

		string format = "N" + configuration.GetFractionalDigits().ToString();
		description_ = string.Format(Translator.Translate("Change offset of signal program {1} to {0}"), (offset_ * 0.001).ToString(format), id_);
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

	private void Swap()
	{
		SignalGroupBasedSignalProgram signalProgram = signalControl_.GetSignalProgram(id_);
		int offset = signalProgram.Offset;
		signalProgram.Offset = offset_;
		offset_ = offset;
	}

	/// <summary>
	/// Execute this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Do(object sender)
	{
		Swap();
	}

	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		Swap();
	}

	/// <summary>
	/// Check if it is sensible to do this command: the offset lies within the cycle.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		SignalGroupBasedSignalProgram signalProgram = signalControl_.GetSignalProgram(id_);
		return signalProgram != null && 0 <= offset_ && offset_ < signalProgram.CycleTime;
	}
} /* ChangeOffsetInSignalProgramCommand */
}
