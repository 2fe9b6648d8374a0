using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to add a new @a Stage with given signal group activations to a @a SignalControl.
/// </summary>
internal class AddStageCommand : ICommand
{
	private SignalControl signalControl_;
	private int id_;
	private string name_;
	private IDictionary<int, StageActivation> activations_;
	private Stage stage_;

	private string description_;

	/// <summary>
	/// Create a new @a AddStageCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl to add the @a Stage to.</param>
	/// <param name="configuration">The configuration.</param>
	/// <param name="userConfiguration">The user configuration.</param>
	/// <param name="id">The id of the new @a Stage.</param>
	/// <param name="name">The name of the new @a Stage.</param>
	/// <param name="activations">The activations of the signal groups in the new @a Stage, by signal group id;
	/// a signal group without one is of no concern (unknown) in the stage.</param>
	public AddStageCommand(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration,
		int id, string name, IDictionary<int, StageActivation> activations)
	{
		signalControl_ = signalControl;
		id_ = id;
		name_ = name;
		activations_ = new Dictionary<int, StageActivation>(activations);

		description_ = string.Format(Translator.Translate("Create new stage {0}."), id_);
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
		if (stage_ == null)
		{
			stage_ = new Stage(id_);
			stage_.Name = name_;
			foreach (KeyValuePair<int, StageActivation> activation in activations_)
			{
				stage_.AddSignalGroupActivation(activation.Key, activation.Value);
			}
		}
		signalControl_.AddStage(stage_);
	}

	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		signalControl_.RemoveStage(id_);
	}

	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		return signalControl_.GetStage(id_) == null;
	}
} /* AddStageCommand */
}
