using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to initialize a new @a StageProgram with its interstages (the stage switches): the signal group
/// programs are computed from them.
/// </summary>
internal class InitializeStageProgramCommand : ICommand
{
	private SignalControl signalControl_;
	private Configuration configuration_;
	private UserConfiguration userConfiguration_;
	private int id_;
	private List<SignalStatePair> stageSwitches_;
	private List<SignalStatePair> oldInterstages_;
	private List<BaseSignalGroupProgram> oldSignalGroupPrograms_;

	private string description_;

	/// <summary>
	/// Create a new @a InitializeStageProgramCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl that contains the stage program.</param>
	/// <param name="configuration">The configuration.</param>
	/// <param name="userConfiguration">The user configuration.</param>
	/// <param name="id">The id of the stage program.</param>
	/// <param name="stageSwitches">The interstages (id and starting time in milliseconds).</param>
	public InitializeStageProgramCommand(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, int id, List<SignalStatePair> stageSwitches)
	{
		signalControl_ = signalControl;
		configuration_ = configuration;
		userConfiguration_ = userConfiguration;
		id_ = id;
		stageSwitches_ = stageSwitches;

		description_ = string.Format(Translator.Translate("Initialize stage based signal program {0}."), id_);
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
		StageProgram stageProgram = (StageProgram)signalControl_.GetSignalProgram(id_);
		oldInterstages_ = new List<SignalStatePair>(stageProgram.Interstages);
		oldSignalGroupPrograms_ = new List<BaseSignalGroupProgram>(stageProgram.SignalGroupPrograms);

		stageProgram.Reset();
		foreach (SignalStatePair pair in stageSwitches_)
		{
			stageProgram.AddInterstage(new SignalStatePair(pair.State, pair.Time));
		}
		stageProgram.ClearSignalGroupPrograms();
		stageProgram.Initialize(signalControl_, configuration_, userConfiguration_);
	}

	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		StageProgram stageProgram = (StageProgram)signalControl_.GetSignalProgram(id_);
		stageProgram.Reset();
		stageProgram.AddInterstages(oldInterstages_);
		stageProgram.ClearSignalGroupPrograms();
		foreach (BaseSignalGroupProgram program in oldSignalGroupPrograms_)
		{
			stageProgram.AddSignalGroupProgram(program);
		}
		oldInterstages_ = null;
		oldSignalGroupPrograms_ = null;
	}

	/// <summary>
	/// Check if it is sensible to do this command: the program is a stage program and the interstages exist.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		if (!(signalControl_.GetSignalProgram(id_) is StageProgram) || stageSwitches_ == null)
		{
			return false;
		}
		foreach (SignalStatePair pair in stageSwitches_)
		{
			if (signalControl_.GetInterstageProgram(pair.State) == null)
			{
				return false;
			}
		}
		return true;
	}
} /* InitializeStageProgramCommand */
}
