using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Edits the stage areas of a stage program with the mouse ("Edit stage areas"): an interstage is dragged in time
	/// (<see cref="EditMode.Move"/>), in steps of the minimal duration of the signal control, as far as the stages before
	/// and after it keep a step (<see cref="StageProgram.IsMovingPossible"/>, <see cref="StageProgram.MoveInterstageItem"/>);
	/// the stage before becomes longer, the one after shorter or vice versa, the cycle time stays. While dragging, the program
	/// shows the change; at the end the original interstages are set back and the new ones are reported by
	/// <see cref="StageProgramHasChanged"/>.
	/// </summary>
	public class StageSignalProgramLogic : SignalProgramLogic
	{
		/// <summary>
		/// An interstage shorter than this (ms) is shown, and picked, this long before and after its start (as the renderer
		/// shows it); the stage program logics share it.
		/// </summary>
		internal const int ShortInterstageMargin = 1000;

		#region private variables

		private StageProgram stageProgram_;
		private BaseSignalGroupProgram program_;
		private List<SignalStatePair> originalInterstages_;
		private int itemIndex_;
		private int beginMsec_;
		private int change_;

		#endregion

		#region events

		/// <summary>Occurs when an interstage has been moved (the program shows the original interstages again).</summary>
		public event StageProgramChangeEventHandler StageProgramHasChanged;

		#endregion

		#region SignalProgramLogic

		/// <summary>
		/// Begins moving the interstage at a time: remembers the interstages of the stage program.
		/// </summary>
		/// <returns>EditMode.Move; EditMode.Undefined if there is no interstage at the time.</returns>
		public EditMode BeginEdit(int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			StageProgram stageProgram = (signalGroupProgram == null) ? null : signalGroupProgram.SignalProgram as StageProgram;
			int index = FindInterstage(stageProgram, msec, style);
			if (index < 0)
			{
				return EditMode.Undefined;
			}

			stageProgram_ = stageProgram;
			program_ = signalGroupProgram;
			originalInterstages_ = CopyInterstages(stageProgram.Interstages);
			itemIndex_ = index;
			beginMsec_ = msec;
			change_ = 0;
			return EditMode.Move;
		}

		/// <summary>
		/// Moves the interstage by the distance of the mouse to the begin of the edit, as far as possible.
		/// </summary>
		/// <returns>True if the shown program has changed.</returns>
		public bool DoEditing(EditMode editMode, int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			if (signalGroupProgram != program_ || originalInterstages_ == null || editMode != EditMode.Move)
			{
				return false;
			}

			int step = style.SignalControl.MinimalDuration;
			int steps = style.Configuration.RoundToFrequency(msec - beginMsec_) / step;
			if (steps * step == change_)
			{
				return false;
			}

			SetInterstages(originalInterstages_);
			SignalStatePair item = GetInterstage(itemIndex_);
			bool forward = steps > 0;
			int moved = 0;
			for (int i = Math.Abs(steps); i > 0 && stageProgram_.IsMovingPossible(style.SignalControl, item, forward); i--)
			{
				stageProgram_.MoveInterstageItem(style.SignalControl, item, forward, false);
				moved += forward ? step : -step;
			}
			stageProgram_.Update(style.SignalControl, style.Configuration, style.UserConfiguration);

			bool changed = moved != change_;
			change_ = moved;
			return changed;
		}

		/// <summary>
		/// Ends moving: the program shows its original interstages again and the moved ones are reported.
		/// </summary>
		/// <returns>True if a change was reported.</returns>
		public bool CommitEditing(EditMode editMode, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style, object tag)
		{
			if (signalGroupProgram != program_ || originalInterstages_ == null)
			{
				return false;
			}

			int change = change_;
			StageProgram stageProgram = stageProgram_;
			List<SignalStatePair> interstages = CopyInterstages(stageProgram.Interstages);
			CancelEditing(editMode, signalGroupProgram, style);
			if (change == 0)
			{
				return false;
			}
			OnStageProgramHasChanged(new StageProgramChangeEventArgs(stageProgram.CycleTime, interstages));
			return true;
		}

		/// <summary>
		/// Ends moving without change: the program shows its original interstages again.
		/// </summary>
		public void CancelEditing(EditMode editMode, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			if (stageProgram_ != null && originalInterstages_ != null)
			{
				SetInterstages(originalInterstages_);
				stageProgram_.Update(style.SignalControl, style.Configuration, style.UserConfiguration);
			}
			stageProgram_ = null;
			program_ = null;
			originalInterstages_ = null;
			change_ = 0;
		}

		/// <summary>
		/// Gets EditMode.Move at an interstage of a stage program, else EditMode.Undefined.
		/// </summary>
		public EditMode GetEditMode(int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			StageProgram stageProgram = (signalGroupProgram == null) ? null : signalGroupProgram.SignalProgram as StageProgram;
			return (FindInterstage(stageProgram, msec, style) < 0) ? EditMode.Undefined : EditMode.Move;
		}

		/// <summary>
		/// Checks whether the interstage of the running edit can be moved by <paramref name="msecs"/> (from its original
		/// time): the stages before and after it keep one step of the minimal duration at least.
		/// </summary>
		public bool IsEditModeAllowed(EditMode mode, BaseSignalGroupProgram signalGroupProgram, int msecs, bool inFront, SignalProgramStyle style)
		{
			if (mode != EditMode.Move || originalInterstages_ == null || originalInterstages_.Count < 2)
			{
				return false;
			}

			int cycleTime = stageProgram_.CycleTime;
			int count = originalInterstages_.Count;
			SignalStatePair item = originalInterstages_[itemIndex_];
			SignalStatePair previous = originalInterstages_[(itemIndex_ + count - 1) % count];
			SignalStatePair next = originalInterstages_[(itemIndex_ + 1) % count];
			int gapBefore = Modulo(item.Time - previous.Time - GetInterstageLength(previous, style), cycleTime);
			int gapAfter = Modulo(next.Time - item.Time - GetInterstageLength(item, style), cycleTime);
			int step = style.SignalControl.MinimalDuration;
			return step - gapBefore <= msecs && msecs <= gapAfter - step;
		}

		/// <summary>
		/// Gets the text for the status line: what the mouse does at a time, or the move of the running edit.
		/// </summary>
		public string GetStatusMessage(EditMode mode, BaseSignalGroupProgram signalGroupProgram, int msecs, SignalProgramStyle style)
		{
			string format = style.Configuration.GetTimeFormat();
			if (signalGroupProgram == program_ && originalInterstages_ != null)
			{
				return string.Format(Translator.Translate("Change: {0} sec."), (change_ * 0.001).ToString(format));
			}
			return (mode == EditMode.Move) ? Translator.Translate("Drag to move the interstage.") : null;
		}

		#endregion

		#region helpers

		/// <summary>
		/// Finds the interstage of a stage program at a time.
		/// </summary>
		/// <returns>Its index in the interstages; -1 if there is none.</returns>
		private static int FindInterstage(StageProgram stageProgram, int msec, SignalProgramStyle style)
		{
			if (stageProgram == null || stageProgram.CycleTime <= 0 || msec < 0 || stageProgram.CycleTime < msec)
			{
				return -1;
			}

			int index = 0;
			foreach (SignalStatePair pair in stageProgram.Interstages)
			{
				InterstageProgram interstage = style.SignalControl.GetInterstageProgram(pair.State);
				if (interstage != null)
				{
					int begin = pair.Time;
					int length = interstage.CycleTime;
					if (length < ShortInterstageMargin)
					{
						begin -= ShortInterstageMargin;
						length = 2 * ShortInterstageMargin;
					}
					if (Modulo(msec - begin, stageProgram.CycleTime) <= length)
					{
						return index;
					}
				}
				index++;
			}
			return -1;
		}

		/// <summary>
		/// Gets the length of the interstage of a stage program entry (0 if the signal control has no such interstage).
		/// </summary>
		internal static int GetInterstageLength(SignalStatePair pair, SignalProgramStyle style)
		{
			InterstageProgram interstage = style.SignalControl.GetInterstageProgram(pair.State);
			return (interstage == null) ? 0 : interstage.CycleTime;
		}

		/// <summary>
		/// Copies the interstage entries of a stage program.
		/// </summary>
		internal static List<SignalStatePair> CopyInterstages(ICollection<SignalStatePair> interstages)
		{
			List<SignalStatePair> copy = new List<SignalStatePair>();
			foreach (SignalStatePair pair in interstages)
			{
				copy.Add(new SignalStatePair(pair.State, pair.Time));
			}
			return copy;
		}

		private void SetInterstages(List<SignalStatePair> interstages)
		{
			stageProgram_.Reset();
			stageProgram_.AddInterstages(CopyInterstages(interstages));
		}

		private SignalStatePair GetInterstage(int index)
		{
			return new List<SignalStatePair>(stageProgram_.Interstages)[index];
		}

		/// <summary>
		/// Gets a time within the cycle [0, cycleTime).
		/// </summary>
		internal static int Modulo(int time, int cycleTime)
		{
			return ((time % cycleTime) + cycleTime) % cycleTime;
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
