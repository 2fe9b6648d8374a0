namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to change the intergreen matrix a signal program (signal group based or stage based) uses.
/// </summary>
internal class ChangeIntergreenMatrixInSignalProgramCommand : ICommand
{
	private SignalControl signalControl_;
	private int id_;
	private int intergreens_;

	private string description_;

	/// <summary>
	/// Create a new @a ChangeIntergreenMatrixInSignalProgramCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl that contains the signal program.</param>
	/// <param name="id">The id of the signal program.</param>
	/// <param name="intergreens">The id of the intergreen matrix (0: none).</param>
	public ChangeIntergreenMatrixInSignalProgramCommand(SignalControl signalControl, int id, int intergreens)
	{
		signalControl_ = signalControl;
		id_ = id;
		intergreens_ = intergreens;

		description_ = string.Format(Translator.Translate("Change intergreen matrix of signal program {0}."), id_);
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
		int intergreens = signalProgram.Intergreens;
		signalProgram.Intergreens = intergreens_;
		intergreens_ = intergreens;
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
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		return signalControl_.GetSignalProgram(id_) != null
			&& (intergreens_ == 0 || signalControl_.GetIntergreenMatrix(intergreens_) != null);
	}
} /* ChangeIntergreenMatrixInSignalProgramCommand */
}
