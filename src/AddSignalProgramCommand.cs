namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to add a new signal group based @a SignalProgram to a @a SignalControl: it uses the default
/// intergreen matrix and has a default program for each signal group with a default signal state sequence.
/// </summary>
internal class AddSignalProgramCommand : ICommand
{
	private SignalControl signalControl_;
	private Configuration configuration_;
	private int id_;
	private string name_;
	private int cycleTime_;

	private string description_;

	/// <summary>
	/// Create a new @a AddSignalProgramCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl to add the @a SignalProgram to.</param>
	/// <param name="configuration">The configuration with the signal state sequences.</param>
	/// <param name="id">The id of the new @a SignalProgram.</param>
	/// <param name="name">The name of the new @a SignalProgram.</param>
	/// <param name="cycleTime">The cycle time of the new @a SignalProgram in milliseconds.</param>
	public AddSignalProgramCommand(SignalControl signalControl, Configuration configuration, int id, string name, int cycleTime)
	{
		signalControl_ = signalControl;
		configuration_ = configuration;
		id_ = id;
		name_ = name;
		cycleTime_ = cycleTime;

		description_ = string.Format(Translator.Translate("Create new signal program {0}."), id_);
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
		SignalProgram signalProgram = signalControl_.AddSignalProgram(id_);
		signalProgram.Name = name_;
		signalProgram.CycleTime = cycleTime_;
		signalProgram.Intergreens = signalControl_.DefaultIntergreenMatrix;

		foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
		{
			SignalStateSequence sequence = configuration_.GetSignalStateSequence(signalGroup.DefaultSignalSequence);
			if (sequence == null)
			{
				continue;
			}
			BaseSignalGroupProgram program = signalProgram.AddSignalGroupProgram(signalGroup.Id, signalControl_, configuration_);
			program.SignalSequence = sequence.Id;
			program.InitializeDefault(signalControl_, configuration_, sequence);
		}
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
} /* AddSignalProgramCommand */
}
