namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to change the activation of a @a SignalGroup in a @a Stage.
/// </summary>
internal class ChangeSignalGroupActivationInStageCommand : ICommand
{
	private SignalControl signalControl_;
	private int stageId_;
	private int signalGroupId_;
	private StageActivation activation_;
	private StageActivation oldActivation_;

	private string description_;

	/// <summary>
	/// Create a new @a ChangeSignalGroupActivationInStageCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl that contains the @a Stage.</param>
	/// <param name="stageId">The id of the @a Stage.</param>
	/// <param name="signalGroupId">The id of the @a SignalGroup.</param>
	/// <param name="activation">The new activation of the @a SignalGroup in the @a Stage.</param>
	public ChangeSignalGroupActivationInStageCommand(SignalControl signalControl, int stageId, int signalGroupId, StageActivation activation)
	{
		signalControl_ = signalControl;
		stageId_ = stageId;
		signalGroupId_ = signalGroupId;
		activation_ = activation;

		description_ = string.Format(Translator.Translate("Change activation of signal group {0} in stage {1}."), signalGroupId_, stageId_);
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
		Stage stage = signalControl_.GetStage(stageId_);
		oldActivation_ = stage.GetSignalGroupActivation(signalGroupId_);
		stage.AddSignalGroupActivation(signalGroupId_, activation_);
	}

	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		signalControl_.GetStage(stageId_).AddSignalGroupActivation(signalGroupId_, oldActivation_);
	}

	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		return signalControl_.GetStage(stageId_) != null && signalControl_.GetSignalGroup(signalGroupId_) != null;
	}
} /* ChangeSignalGroupActivationInStageCommand */
}
