using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to set the interstage starting times and the cycle time of a @a StageProgram, e.g. after the stage
/// areas have been edited in the grid; the signal group programs follow from them.
/// </summary>
internal class UpdateStageProgramCommand : ICommand
{
	private SignalControl signalControl_;
	private Configuration configuration_;
	private UserConfiguration userConfiguration_;
	private int id_;
	private List<SignalStatePair> interstages_;
	private int cycleTime_;
	private bool changed_;

	private string description_;

	/// <summary>
	/// Create a new @a UpdateStageProgramCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl that contains the stage program.</param>
	/// <param name="configuration">The configuration.</param>
	/// <param name="userConfiguration">The user configuration.</param>
	/// <param name="id">The id of the stage program.</param>
	/// <param name="interstages">The interstages (id and starting time in milliseconds).</param>
	/// <param name="cycleTime">The cycle time in milliseconds.</param>
	public UpdateStageProgramCommand(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, int id, ICollection<SignalStatePair> interstages, int cycleTime)
	{
		signalControl_ = signalControl;
		configuration_ = configuration;
		userConfiguration_ = userConfiguration;
		id_ = id;
		interstages_ = Copy(interstages);
		cycleTime_ = cycleTime;
		changed_ = true;

		description_ = string.Format(Translator.Translate("Change stages of stage based signal program {0}."), id_);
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

	private static List<SignalStatePair> Copy(ICollection<SignalStatePair> interstages)
	{
		List<SignalStatePair> copy = new List<SignalStatePair>();
		if (interstages != null)
		{
			foreach (SignalStatePair pair in interstages)
			{
				copy.Add(new SignalStatePair(pair.State, pair.Time));
			}
		}
		return copy;
	}

	/// <summary>
	/// Exchanges the interstages, the cycle time and the changed flag of the program with the ones kept here.
	/// </summary>
	private void Swap()
	{
		StageProgram stageProgram = (StageProgram)signalControl_.GetSignalProgram(id_);

		List<SignalStatePair> interstages = Copy(stageProgram.Interstages);
		int cycleTime = stageProgram.CycleTime;
		bool changed = stageProgram.Changed;

		stageProgram.Reset();
		stageProgram.AddInterstages(Copy(interstages_));
		stageProgram.CycleTime = cycleTime_;
		stageProgram.Changed = changed_;
		stageProgram.Initialize(signalControl_, configuration_, userConfiguration_);

		interstages_ = interstages;
		cycleTime_ = cycleTime;
		changed_ = changed;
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
	/// Check if it is sensible to do this command: the interstages exist and start within the cycle.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		if (!(signalControl_.GetSignalProgram(id_) is StageProgram) || cycleTime_ <= 0)
		{
			return false;
		}
		foreach (SignalStatePair pair in interstages_)
		{
			if (signalControl_.GetInterstageProgram(pair.State) == null || pair.Time < 0 || cycleTime_ <= pair.Time)
			{
				return false;
			}
		}
		return true;
	}
} /* UpdateStageProgramCommand */
}
