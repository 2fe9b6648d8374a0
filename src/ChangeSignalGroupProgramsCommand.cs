using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to change the cycle time and the signal states of signal group programs of a signal group based
/// @a SignalProgram: each edit item names a signal group, its original and its changed signal states.
/// </summary>
internal class ChangeSignalGroupProgramsCommand : ICommand
{
	private Configuration configuration_;
	private SignalControl signalControl_;
	private int id_;
	private int cycleTime_;
	private ICollection<EditItem> editItems_;

	private string description_;

	/// <summary>
	/// Create a new @a ChangeSignalGroupProgramsCommand.
	/// </summary>
	/// <param name="configuration">The configuration with the signal state sequences.</param>
	/// <param name="signalControl">The @a SignalControl that contains the signal program.</param>
	/// <param name="id">The id of the signal program.</param>
	/// <param name="cycleTime">The cycle time of the signal program after the change in milliseconds.</param>
	/// <param name="editItems">The signal groups with their original and their changed signal states.</param>
	public ChangeSignalGroupProgramsCommand(Configuration configuration, SignalControl signalControl, int id, int cycleTime, ICollection<EditItem> editItems)
	{
		configuration_ = configuration;
		signalControl_ = signalControl;
		id_ = id;
		cycleTime_ = cycleTime;
		editItems_ = editItems;

		description_ = string.Format(Translator.Translate("Change signal group programs of signal program {0}."), id_);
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
	/// Exchanges the cycle time with the one kept here, sets the given signal states (a copy of them) and computes
	/// the switching commands.
	/// </summary>
	private void Apply(bool changed)
	{
		SignalGroupBasedSignalProgram signalProgram = signalControl_.GetSignalProgram(id_);
		int cycleTime = signalProgram.CycleTime;
		signalProgram.CycleTime = cycleTime_;
		cycleTime_ = cycleTime;
		foreach (EditItem item in editItems_)
		{
			BaseSignalGroupProgram program = signalProgram.GetSignalGroupProgram(item.SignalGroupId);
			SignalStateList states = changed ? item.ChangedStates : item.OriginalStates;
			program.SignalStates = (SignalStateList)states.Clone();
			program.ComputeCommandsFromStates(configuration_.GetSignalStateSequence(program.SignalSequence));
		}
	}

	/// <summary>
	/// Execute this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Do(object sender)
	{
		Apply(true);
	}

	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		Apply(false);
	}

	/// <summary>
	/// Check if it is sensible to do this command: the program has a program for each signal group named
	/// and the changed signal states fill the cycle time.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		SignalGroupBasedSignalProgram signalProgram = signalControl_.GetSignalProgram(id_);
		if (signalProgram == null || cycleTime_ <= 0 || editItems_ == null)
		{
			return false;
		}
		foreach (EditItem item in editItems_)
		{
			BaseSignalGroupProgram program = signalProgram.GetSignalGroupProgram(item.SignalGroupId);
			if (program == null || item.ChangedStates == null || item.ChangedStates.Count == 0 || item.OriginalStates == null
				|| configuration_.GetSignalStateSequence(program.SignalSequence) == null
				|| item.ChangedStates.GetCycleTime() != cycleTime_)
			{
				return false;
			}
		}
		return true;
	}
} /* ChangeSignalGroupProgramsCommand */
}
