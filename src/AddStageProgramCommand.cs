namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to add a new, empty @a StageProgram to a @a SignalControl; its interstages are set by
/// @a InitializeStageProgramCommand.
/// </summary>
internal class AddStageProgramCommand : ICommand
{
	private SignalControl signalControl_;
	private int id_;
	private string name_;
	private int cycleTime_;

	private string description_;

	/// <summary>
	/// Create a new @a AddStageProgramCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl to add the @a StageProgram to.</param>
	/// <param name="configuration">The configuration.</param>
	/// <param name="id">The id of the new @a StageProgram.</param>
	/// <param name="name">The name of the new @a StageProgram.</param>
	/// <param name="cycleTime">The cycle time of the new @a StageProgram in milliseconds.</param>
	public AddStageProgramCommand(SignalControl signalControl, Configuration configuration, int id, string name, int cycleTime)
	{
		signalControl_ = signalControl;
		id_ = id;
		name_ = name;
		cycleTime_ = cycleTime;

		description_ = string.Format(Translator.Translate("Create new stage based signal program {0}."), id_);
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
		StageProgram stageProgram = signalControl_.AddStageProgram(id_);
		stageProgram.Name = name_;
		stageProgram.CycleTime = cycleTime_;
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
		return signalControl_.GetSignalProgram(id_) == null && cycleTime_ > 0;
	}
} /* AddStageProgramCommand */
}
