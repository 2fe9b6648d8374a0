using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Stretches or compresses a stage of a stage program with the mouse ("Stretch/Compress"): dragging to the right from a
	/// time within a stage (between two interstages) lengthens the stage by the distance, dragging to the left shortens it
	/// (it keeps one tick of the frequency at least); the interstages after the time move by the same amount and the cycle
	/// time changes by it. While dragging, the program shows the change; at the end the original program is set back and
	/// the new interstages and cycle time are reported by <see cref="StageProgramHasChanged"/>.
	/// </summary>
	public class SignalGroupStretchCompressStageProgramLogic : SignalProgramLogic
	{
		#region private variables

		private StageProgram stageProgram_;
		private BaseSignalGroupProgram program_;
		private List<SignalStatePair> originalInterstages_;
		private List<SignalStatePair> changedInterstages_;
		private int originalCycleTime_;
		private int stageLength_;
		private int beginMsec_;
		private int change_;

		#endregion

		#region events

		/// <summary>Occurs when a stage has been stretched or compressed (the program shows the original again).</summary>
		public event StageProgramChangeEventHandler StageProgramHasChanged;

		#endregion

		#region SignalProgramLogic

		/// <summary>
		/// Begins stretching the stage at a time: remembers the interstages and the cycle time of the stage program.
		/// </summary>
		/// <returns>EditMode.ChangeSize; EditMode.Undefined if the time is not within a stage.</returns>
		public EditMode BeginEdit(int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			StageProgram stageProgram = (signalGroupProgram == null) ? null : signalGroupProgram.SignalProgram as StageProgram;
			int stageLength = GetStageLength(stageProgram, msec, style);
			if (stageLength <= 0)
			{
				return EditMode.Undefined;
			}

			stageProgram_ = stageProgram;
			program_ = signalGroupProgram;
			originalInterstages_ = StageSignalProgramLogic.CopyInterstages(stageProgram.Interstages);
			changedInterstages_ = StageSignalProgramLogic.CopyInterstages(originalInterstages_);
			originalCycleTime_ = stageProgram.CycleTime;
			stageLength_ = stageLength;
			beginMsec_ = msec;
			change_ = 0;
			return EditMode.ChangeSize;
		}

		/// <summary>
		/// Stretches (mouse right of the begin) or compresses (left of it) the stage by the distance; a compression the
		/// stage does not allow keeps the last possible change.
		/// </summary>
		/// <returns>True if the shown program has changed.</returns>
		public bool DoEditing(EditMode editMode, int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			if (signalGroupProgram != program_ || originalInterstages_ == null)
			{
				return false;
			}

			// The time in the scale of the original cycle (the shown scale follows the changed cycle time).
			int cycleTime = stageProgram_.CycleTime;
			int original = (cycleTime > 0) ? (int)((long)msec * originalCycleTime_ / cycleTime) : msec;
			int change = style.Configuration.RoundToFrequency(original - beginMsec_);
			if (change == change_ || !IsEditModeAllowed(editMode, signalGroupProgram, change, false, style))
			{
				return false;
			}

			// The interstages after the time move, all times within the new cycle.
			int newCycleTime = originalCycleTime_ + change;
			List<SignalStatePair> interstages = StageSignalProgramLogic.CopyInterstages(originalInterstages_);
			foreach (SignalStatePair pair in interstages)
			{
				if (pair.Time > beginMsec_)
				{
					pair.Time += change;
				}
				pair.Time = StageSignalProgramLogic.Modulo(pair.Time, newCycleTime);
			}
			interstages.Sort(delegate(SignalStatePair lhs, SignalStatePair rhs) { return lhs.Time.CompareTo(rhs.Time); });

			change_ = change;
			changedInterstages_ = interstages;
			SetProgram(interstages, newCycleTime, style);
			return true;
		}

		/// <summary>
		/// Ends stretching: the program shows its original interstages and cycle time again and the new ones are reported.
		/// </summary>
		/// <returns>True if a change was reported.</returns>
		public bool CommitEditing(EditMode editMode, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style, object tag)
		{
			if (signalGroupProgram != program_ || originalInterstages_ == null)
			{
				return false;
			}

			int change = change_;
			int cycleTime = originalCycleTime_ + change;
			List<SignalStatePair> interstages = changedInterstages_;
			CancelEditing(editMode, signalGroupProgram, style);
			if (change == 0)
			{
				return false;
			}
			OnStageProgramHasChanged(new StageProgramChangeEventArgs(cycleTime, interstages));
			return true;
		}

		/// <summary>
		/// Ends stretching without change: the program shows its original interstages and cycle time again.
		/// </summary>
		public void CancelEditing(EditMode editMode, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			if (stageProgram_ != null && originalInterstages_ != null)
			{
				SetProgram(originalInterstages_, originalCycleTime_, style);
			}
			stageProgram_ = null;
			program_ = null;
			originalInterstages_ = null;
			changedInterstages_ = null;
			change_ = 0;
		}

		/// <summary>
		/// Gets EditMode.ChangeSize within a stage of a stage program, else EditMode.Undefined.
		/// </summary>
		public EditMode GetEditMode(int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			StageProgram stageProgram = (signalGroupProgram == null) ? null : signalGroupProgram.SignalProgram as StageProgram;
			return (GetStageLength(stageProgram, msec, style) > 0) ? EditMode.ChangeSize : EditMode.Undefined;
		}

		/// <summary>
		/// Checks whether the stage of the running edit can be stretched (<paramref name="msecs"/> above 0) or compressed
		/// (below 0) by msecs: it keeps one tick of the frequency at least.
		/// </summary>
		public bool IsEditModeAllowed(EditMode mode, BaseSignalGroupProgram signalGroupProgram, int msecs, bool inFront, SignalProgramStyle style)
		{
			return mode == EditMode.ChangeSize && originalInterstages_ != null
				&& style.Configuration.MinimalDuration <= stageLength_ + msecs && 0 < originalCycleTime_ + msecs;
		}

		/// <summary>
		/// Gets the text for the status line: what the mouse does at a time, or the cycle time of the running edit.
		/// </summary>
		public string GetStatusMessage(EditMode mode, BaseSignalGroupProgram signalGroupProgram, int msecs, SignalProgramStyle style)
		{
			string format = style.Configuration.GetTimeFormat();
			if (signalGroupProgram == program_ && originalInterstages_ != null)
			{
				return string.Format(Translator.Translate("Cycle time: {0} sec."), ((originalCycleTime_ + change_) * 0.001).ToString(format));
			}
			return (mode == EditMode.ChangeSize) ? Translator.Translate("Drag to stretch or compress the stage.") : null;
		}

		#endregion

		#region helpers

		/// <summary>
		/// Gets the length of the stage at a time: the time from the end of the interstage before it to the begin of the
		/// interstage after it.
		/// </summary>
		/// <returns>The length; 0 if the time lies within an interstage or the program has none.</returns>
		private static int GetStageLength(StageProgram stageProgram, int msec, SignalProgramStyle style)
		{
			if (stageProgram == null || stageProgram.Interstages.Count == 0 || stageProgram.CycleTime <= 0 || msec < 0 || stageProgram.CycleTime < msec)
			{
				return 0;
			}

			int cycleTime = stageProgram.CycleTime;
			int margin = StageSignalProgramLogic.ShortInterstageMargin;
			List<SignalStatePair> interstages = new List<SignalStatePair>(stageProgram.Interstages);
			interstages.Sort(delegate(SignalStatePair lhs, SignalStatePair rhs) { return lhs.Time.CompareTo(rhs.Time); });
			for (int i = 0; i < interstages.Count; i++)
			{
				SignalStatePair pair = interstages[i];
				SignalStatePair next = interstages[(i + 1) % interstages.Count];
				int length = StageSignalProgramLogic.GetInterstageLength(pair, style);
				int end = pair.Time + ((length < margin) ? margin : length);
				InterstageProgram nextInterstage = style.SignalControl.GetInterstageProgram(next.State);
				int begin = next.Time - ((nextInterstage != null && nextInterstage.CycleTime < margin) ? margin : 0);
				int stageLength = StageSignalProgramLogic.Modulo(next.Time - pair.Time - length, cycleTime);
				int offset = StageSignalProgramLogic.Modulo(msec - end, cycleTime);
				if (offset < StageSignalProgramLogic.Modulo(begin - end, cycleTime) && stageLength > 0)
				{
					return stageLength;
				}
			}
			return 0;
		}

		/// <summary>
		/// Gives the stage program interstages and a cycle time and computes its signal group programs.
		/// </summary>
		private void SetProgram(List<SignalStatePair> interstages, int cycleTime, SignalProgramStyle style)
		{
			stageProgram_.Reset();
			stageProgram_.AddInterstages(StageSignalProgramLogic.CopyInterstages(interstages));
			stageProgram_.CycleTime = cycleTime;
			stageProgram_.Update(style.SignalControl, style.Configuration, style.UserConfiguration);
		}

		#endregion

		#region event raising

		/// <summary>Raises the StageProgramHasChanged event.</summary>
		protected virtual void OnStageProgramHasChanged(StageProgramChangeEventArgs e)
		{
			if (StageProgramHasChanged != null)
			{
				StageProgramHasChanged(this, e);
			}
		}

		#endregion
	}
}
