using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to change the cycle time of a @a StageProgram: the stages (the times between the interstages)
/// are stretched or compressed by the difference, in steps of the frequency and as evenly as possible;
/// pseudo stages keep their duration and no stage becomes shorter than its minimal duration (the time its
/// signal groups need for their minimum green and red times, see @a StageProgram.ShortenToMinimum).
/// </summary>
internal class ChangeNumCycleTimeInStageProgramCommand : ICommand
{
	private Configuration configuration_;
	private SignalControl signalControl_;
	private int id_;
	private int cycleTime_;
	private List<SignalStatePair> oldInterstages_;
	private int oldCycleTime_;
	private bool oldChanged_;

	private string description_;

	/// <summary>
	/// Create a new @a ChangeNumCycleTimeInStageProgramCommand.
	/// </summary>
	/// <param name="configuration">The configuration.</param>
	/// <param name="signalControl">The @a SignalControl that contains the stage program.</param>
	/// <param name="id">The id of the stage program.</param>
	/// <param name="cycleTime">The new cycle time in milliseconds.</param>
	public ChangeNumCycleTimeInStageProgramCommand(Configuration configuration, SignalControl signalControl, int id, int cycleTime)
	{
		configuration_ = configuration;
		signalControl_ = signalControl;
		id_ = id;
		cycleTime_ = cycleTime;

		string format = "N" + configuration_.GetFractionalDigits().ToString();
		description_ = string.Format(Translator.Translate("Change cycle time of signal program {1} to {0}"), (cycleTime_ * 0.001).ToString(format), id_);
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
	/// Computes the stage durations for the new cycle time (by the interstage the stage follows).
	/// </summary>
	/// <param name="stageProgram">The stage program (its interstages are sorted by time).</param>
	/// <returns>The new durations; null if the stages can not be compressed that much.</returns>
	private Dictionary<int, int> ComputeStageDurations(StageProgram stageProgram)
	{
		Dictionary<int, int> durations = stageProgram.GetStageDuration(signalControl_);

		// The minimal duration of each stage.
		StageProgram minimalProgram = (StageProgram)stageProgram.Clone();
		SignalProgramStyle style = new SignalProgramStyle();
		style.Configuration = configuration_;
		style.SignalControl = signalControl_;
		style.SignalProgram = minimalProgram;
		Dictionary<int, int> minimalStageLengths = minimalProgram.ShortenToMinimum(style);

		List<int> keys = new List<int>();
		List<int> lengths = new List<int>();
		List<int> minimalLengths = new List<int>();
		foreach (SignalStatePair pair in stageProgram.Interstages)
		{
			InterstageProgram interstage = signalControl_.GetInterstageProgram(pair.State);
			Stage stage = signalControl_.GetStage(interstage.ToStage);
			if (keys.Contains(pair.State) || (stage != null && stage.IsPseudoStage))
			{
				continue;
			}

			int minimalLength;
			minimalStageLengths.TryGetValue(interstage.ToStage, out minimalLength);
			EpicsStageParameter epicsStageParameter = stageProgram.GetEpicsStageParameter(interstage.ToStage);
			if (epicsStageParameter != null)
			{
				minimalLength += epicsStageParameter.MinimumLength;
			}
			keys.Add(pair.State);
			lengths.Add(durations[pair.State]);
			minimalLengths.Add(Math.Min(minimalLength, durations[pair.State]));
		}
		if (keys.Count == 0)
		{
			return null;
		}

		// Distribute the difference in ticks of the frequency.
		int tick = configuration_.MinimalDuration;
		int ticks = (cycleTime_ - stageProgram.CycleTime) / tick;
		int rest = (cycleTime_ - stageProgram.CycleTime) - ticks * tick;
		if (ticks >= 0)
		{
			for (int i = 0; 0 < ticks; i = (i + 1) % keys.Count, ticks--)
			{
				lengths[i] += tick;
			}
		}
		else
		{
			// Take a tick from each stage in turn that is longer than its minimum.
			for (int i = 0, unchanged = 0; ticks < 0; i = (i + 1) % keys.Count)
			{
				if (lengths[i] - tick >= minimalLengths[i])
				{
					lengths[i] -= tick;
					ticks++;
					unchanged = 0;
				}
				else if (++unchanged > keys.Count)
				{
					return null;
				}
			}
		}
		lengths[keys.Count - 1] += rest;
		if (lengths[keys.Count - 1] < 0)
		{
			return null;
		}

		for (int i = 0; i < keys.Count; i++)
		{
			durations[keys[i]] = lengths[i];
		}
		return durations;
	}

	/// <summary>
	/// Execute this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Do(object sender)
	{
		StageProgram stageProgram = (StageProgram)signalControl_.GetSignalProgram(id_);
		oldInterstages_ = new List<SignalStatePair>();
		foreach (SignalStatePair pair in stageProgram.Interstages)
		{
			oldInterstages_.Add(new SignalStatePair(pair.State, pair.Time));
		}
		oldCycleTime_ = stageProgram.CycleTime;
		oldChanged_ = stageProgram.Changed;

		if (stageProgram.Interstages.Count == 0)
		{
			stageProgram.CycleTime = cycleTime_;
			stageProgram.Initialize(signalControl_, configuration_, null);
		}
		else
		{
			Dictionary<int, int> durations = ComputeStageDurations(stageProgram);
			SignalStatePair first = null;
			foreach (SignalStatePair pair in stageProgram.Interstages)
			{
				first = pair;
				break;
			}
			stageProgram.SetStageDuration(first.State, first.Time % cycleTime_, cycleTime_, durations, signalControl_, configuration_, null);
		}
		stageProgram.Changed = true;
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
		stageProgram.CycleTime = oldCycleTime_;
		stageProgram.Changed = oldChanged_;
		stageProgram.Initialize(signalControl_, configuration_, null);
		oldInterstages_ = null;
	}

	/// <summary>
	/// Check if it is sensible to do this command: the cycle time is positive and at least the minimal
	/// cycle time of the stage program.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		StageProgram stageProgram = signalControl_.GetSignalProgram(id_) as StageProgram;
		if (stageProgram == null || cycleTime_ <= 0)
		{
			return false;
		}
		if (stageProgram.Interstages.Count == 0 || cycleTime_ == stageProgram.CycleTime)
		{
			return true;
		}
		return ComputeStageDurations(stageProgram) != null;
	}
} /* ChangeNumCycleTimeInStageProgramCommand */
}
