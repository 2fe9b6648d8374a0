namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to add a new @a InterstageProgram between two @a Stage objects to a @a SignalControl. The new
/// program has a signal group program for each signal group that either stage concerns, switching the
/// signal groups from the first stage's activations to the second's in the shortest time the intergreens allow.
/// </summary>
internal class AddInterstageProgramCommand : ICommand
{
	private SignalControl signalControl_;
	private Configuration configuration_;
	private UserConfiguration userConfiguration_;
	private int id_;
	private string name_;
	private int fromStageId_;
	private int toStageId_;
	private InterstageProgram program_;

	private string description_;

	/// <summary>
	/// Create a new @a AddInterstageProgramCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl to add the @a InterstageProgram to.</param>
	/// <param name="configuration">The configuration (signal state sequences).</param>
	/// <param name="userConfiguration">The user configuration.</param>
	/// <param name="id">The id of the new @a InterstageProgram.</param>
	/// <param name="name">The name of the new @a InterstageProgram.</param>
	/// <param name="fromStageId">The id of the @a Stage the interstage starts from.</param>
	/// <param name="toStageId">The id of the @a Stage the interstage leads to.</param>
	public AddInterstageProgramCommand(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration,
		int id, string name, int fromStageId, int toStageId)
	{
		signalControl_ = signalControl;
		configuration_ = configuration;
		userConfiguration_ = userConfiguration;
		id_ = id;
		name_ = name;
		fromStageId_ = fromStageId;
		toStageId_ = toStageId;

		description_ = string.Format(Translator.Translate("Create new interstage {0}."), id_);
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
		if (program_ == null)
		{
			program_ = new InterstageProgram(id_, fromStageId_, toStageId_);
			program_.Name = name_;
			program_.Intergreens = signalControl_.DefaultIntergreenMatrix;
			program_.CreateSignalGroupPrograms(signalControl_, configuration_, userConfiguration_);
		}
		signalControl_.AddInterstageProgram(program_);
	}

	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		signalControl_.RemoveInterstageProgram(id_);
	}

	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		return signalControl_.GetInterstageProgram(id_) == null
			&& signalControl_.GetStage(fromStageId_) != null
			&& signalControl_.GetStage(toStageId_) != null;
	}
} /* AddInterstageProgramCommand */
}
