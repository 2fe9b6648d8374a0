using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Stretches or compresses a signal group based signal program at a time with the mouse ("Stretch/Compress"):
	/// dragging to the right from a time lengthens the state each signal group shows there by the distance, dragging to the
	/// left shortens it (the states left of the time, as far as their minimum durations allow); the cycle time changes by
	/// the same amount. Where a signal group shows a state of fixed duration the program can not be stretched
	/// (<see cref="EditMode.Undefined"/>). While dragging, the program shows the change; at the end the original program is
	/// set back and the change is reported by <see cref="SignalProgramIsChanging"/> (which may cancel it) and
	/// <see cref="SignalProgramHasChanged"/>, with an edit item for every signal group.
	/// </summary>
	public class SignalGroupStretchCompressSignalProgramLogic : SignalProgramLogic
	{
		#region private variables

		private SignalGroupBasedSignalProgram signalProgram_;
		private BaseSignalGroupProgram program_;
		private Dictionary<BaseSignalGroupProgram, SignalStateList> originalStates_;
		private Dictionary<BaseSignalGroupProgram, SignalStateList> changedStates_;
		private int originalCycleTime_;
		private int beginMsec_;
		private int change_;

		#endregion

		#region events

		/// <summary>Occurs before a change is reported; the change is dropped if a handler cancels it.</summary>
		public event SignalProgramChangeCancelEventHandler SignalProgramIsChanging;

		/// <summary>Occurs when the program has been stretched or compressed (the program shows the original states again).</summary>
		public event SignalProgramChangeEventHandler SignalProgramHasChanged;

		#endregion

		#region SignalProgramLogic

		/// <summary>
		/// Begins stretching at a time: remembers the cycle time and the states of all signal groups.
		/// </summary>
		/// <returns>EditMode.ChangeSize; EditMode.Undefined if a signal group shows a fixed duration state there.</returns>
		public EditMode BeginEdit(int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			EditMode mode = GetEditMode(msec, signalGroupProgram, style);
			if (mode == EditMode.Undefined)
			{
				return mode;
			}

			signalProgram_ = (SignalGroupBasedSignalProgram)signalGroupProgram.SignalProgram;
			program_ = signalGroupProgram;
			originalCycleTime_ = signalProgram_.CycleTime;
			originalStates_ = new Dictionary<BaseSignalGroupProgram, SignalStateList>();
			changedStates_ = new Dictionary<BaseSignalGroupProgram, SignalStateList>();
			foreach (BaseSignalGroupProgram program in signalProgram_.SignalGroupPrograms)
			{
				SignalStateList states = program.ComputeStatesFromCommands(style.Configuration.GetSignalStateSequence(program.SignalSequence));
				originalStates_.Add(program, states);
				changedStates_.Add(program, (SignalStateList)states.Clone());
			}
			beginMsec_ = msec;
			change_ = 0;
			return mode;
		}

		/// <summary>
		/// Stretches (mouse right of the begin) or compresses (left of it) the program by the distance; a compression
		/// the states do not allow keeps the last possible change.
		/// </summary>
		/// <returns>True if the shown program has changed.</returns>
		public bool DoEditing(EditMode editMode, int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			if (signalGroupProgram != program_ || originalStates_ == null)
			{
				return false;
			}

			// The time in the scale of the original cycle (the shown scale follows the changed cycle time).
			int cycleTime = signalProgram_.CycleTime;
			int original = (cycleTime > 0) ? (int)((long)msec * originalCycleTime_ / cycleTime) : msec;
			int change = style.Configuration.RoundToFrequency(original - beginMsec_);
			if (change == change_ || originalCycleTime_ + change <= 0 || !IsEditModeAllowed(editMode, signalGroupProgram, change, false, style))
			{
				return false;
			}

			Dictionary<BaseSignalGroupProgram, SignalStateList> changedStates = new Dictionary<BaseSignalGroupProgram, SignalStateList>();
			foreach (KeyValuePair<BaseSignalGroupProgram, SignalStateList> pair in originalStates_)
			{
				SignalStateList states = (SignalStateList)pair.Value.Clone();
				SignalStateSequence sequence = style.Configuration.GetSignalStateSequence(pair.Key.SignalSequence);
				SignalGroup signalGroup = style.SignalControl.GetSignalGroup(pair.Key.Id);
				if (change > 0)
				{
					states.Stretch(beginMsec_, change, signalGroup, sequence);
				}
				else if (change < 0)
				{
					states.Compress(beginMsec_ + change, -change, signalGroup, sequence, false);
				}
				changedStates.Add(pair.Key, states);
			}

			change_ = change;
			changedStates_ = changedStates;
			signalProgram_.CycleTime = originalCycleTime_ + change;
			foreach (KeyValuePair<BaseSignalGroupProgram, SignalStateList> pair in changedStates)
			{
				pair.Key.SignalStates = pair.Value;
			}
			return true;
		}

		/// <summary>
		/// Ends stretching: the program shows its original cycle time and states again and a change is reported with the
		/// tag (the row).
		/// </summary>
		/// <returns>True if a change was reported.</returns>
		public bool CommitEditing(EditMode editMode, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style, object tag)
		{
			if (signalGroupProgram != program_ || originalStates_ == null)
			{
				return false;
			}

			int change = change_;
			List<EditItem> items = new List<EditItem>();
			foreach (KeyValuePair<BaseSignalGroupProgram, SignalStateList> pair in originalStates_)
			{
				items.Add(new EditItem(pair.Key.Id, pair.Value, changedStates_[pair.Key]));
			}
			int originalCycleTime = originalCycleTime_;
			CancelEditing(editMode, signalGroupProgram, style);
			if (change == 0)
			{
				return false;
			}

			SignalProgramChangeCancelEventArgs cancelArgs = new SignalProgramChangeCancelEventArgs(editMode, originalCycleTime, originalCycleTime + change, false, items, tag);
			OnSignalProgramIsChanging(cancelArgs);
			if (cancelArgs.Cancel)
			{
				return false;
			}
			OnSignalProgramHasChanged(new SignalProgramChangeEventArgs(editMode, originalCycleTime, originalCycleTime + change, false, items, tag));
			return true;
		}

		/// <summary>
		/// Ends stretching without change: the program shows its original cycle time and states again.
		/// </summary>
		public void CancelEditing(EditMode editMode, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			if (signalProgram_ != null && originalStates_ != null)
			{
				signalProgram_.CycleTime = originalCycleTime_;
				foreach (KeyValuePair<BaseSignalGroupProgram, SignalStateList> pair in originalStates_)
				{
					pair.Key.SignalStates = pair.Value;
				}
			}
			signalProgram_ = null;
			program_ = null;
			originalStates_ = null;
			changedStates_ = null;
			change_ = 0;
		}

		/// <summary>
		/// Gets EditMode.ChangeSize if every signal group shows a state of variable duration at the time, else EditMode.Undefined.
		/// </summary>
		public EditMode GetEditMode(int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			SignalGroupBasedSignalProgram signalProgram = (signalGroupProgram == null) ? null : signalGroupProgram.SignalProgram as SignalGroupBasedSignalProgram;
			if (signalProgram == null || msec < 0 || signalProgram.CycleTime <= msec)
			{
				return EditMode.Undefined;
			}
			foreach (BaseSignalGroupProgram program in signalProgram.SignalGroupPrograms)
			{
				SignalStateSequence sequence = style.Configuration.GetSignalStateSequence(program.SignalSequence);
				SignalStateList states = (sequence == null) ? null : program.ComputeStatesFromCommands(sequence);
				if (states == null || !states.StretchingPossible(msec, style.Configuration.MinimalDuration, style.SignalControl.GetSignalGroup(program.Id), sequence))
				{
					return EditMode.Undefined;
				}
			}
			return EditMode.ChangeSize;
		}

		/// <summary>
		/// Checks whether the running edit may stretch (<paramref name="msecs"/> above 0) or compress (below 0) the program
		/// by msecs: every signal group must allow it.
		/// </summary>
		public bool IsEditModeAllowed(EditMode mode, BaseSignalGroupProgram signalGroupProgram, int msecs, bool inFront, SignalProgramStyle style)
		{
			if (mode != EditMode.ChangeSize || originalStates_ == null || originalCycleTime_ + msecs <= 0)
			{
				return false;
			}
			foreach (KeyValuePair<BaseSignalGroupProgram, SignalStateList> pair in originalStates_)
			{
				SignalStateSequence sequence = style.Configuration.GetSignalStateSequence(pair.Key.SignalSequence);
				SignalGroup signalGroup = style.SignalControl.GetSignalGroup(pair.Key.Id);
				bool possible = (msecs >= 0)
					? pair.Value.StretchingPossible(beginMsec_, msecs, signalGroup, sequence)
					: pair.Value.CompressingPossible(beginMsec_ + msecs, -msecs, signalGroup, sequence, false);
				if (!possible)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Gets the text for the status line: what the mouse does at a time, or the cycle time of the running edit.
		/// </summary>
		public string GetStatusMessage(EditMode mode, BaseSignalGroupProgram signalGroupProgram, int msecs, SignalProgramStyle style)
		{
			string format = style.Configuration.GetTimeFormat();
			if (signalGroupProgram == program_ && originalStates_ != null)
			{
				return string.Format(Translator.Translate("Cycle time: {0} sec."), ((originalCycleTime_ + change_) * 0.001).ToString(format));
			}
			return (mode == EditMode.ChangeSize) ? Translator.Translate("Drag to stretch or compress the signal program.") : null;
		}

		#endregion

		#region event raising

		/// <summary>Raises the SignalProgramIsChanging event.</summary>
		protected virtual void OnSignalProgramIsChanging(SignalProgramChangeCancelEventArgs e)
		{
			if (SignalProgramIsChanging != null)
			{
				SignalProgramIsChanging(this, e);
			}
		}

		/// <summary>Raises the SignalProgramHasChanged event.</summary>
		protected virtual void OnSignalProgramHasChanged(SignalProgramChangeEventArgs e)
		{
			if (SignalProgramHasChanged != null)
			{
				SignalProgramHasChanged(this, e);
			}
		}

		#endregion
	}
}
