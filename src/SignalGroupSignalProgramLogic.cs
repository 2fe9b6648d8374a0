using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Edits the signal states of one signal group of a signal group based signal program with the mouse ("Edit signal states"):
	/// at a switching time (the end of a state, one side of which has a variable duration) the switching time is dragged
	/// (<see cref="EditMode.ChangeSize"/>: the variable states on both sides become longer or shorter); within an open state
	/// the open states are dragged between the closed ones (<see cref="EditMode.MoveState"/>); within a closed state the whole
	/// program of the signal group is dragged in time (<see cref="EditMode.Move"/>). The cycle time stays. While dragging, the
	/// program shows the changed states; at the end they are set back and the change is reported by
	/// <see cref="SignalProgramIsChanging"/> (which may cancel it) and <see cref="SignalProgramHasChanged"/>.
	/// </summary>
	public class SignalGroupSignalProgramLogic : SignalProgramLogic
	{
		#region private variables

		private BaseSignalGroupProgram program_;
		private SignalStateSequence sequence_;
		private SignalStateList originalStates_;
		private SignalStateList changedStates_;
		private int itemIndex_;
		private bool inFront_;
		private int beginMsec_;
		private int change_;

		#endregion

		#region events

		/// <summary>Occurs before a change is reported; the change is dropped if a handler cancels it.</summary>
		public event SignalProgramChangeCancelEventHandler SignalProgramIsChanging;

		/// <summary>Occurs when the signal states of a signal group have been changed (the program shows the original states again).</summary>
		public event SignalProgramChangeEventHandler SignalProgramHasChanged;

		#endregion

		#region SignalProgramLogic

		/// <summary>
		/// Begins an edit at a time of a signal group program: remembers its states and the element at the time.
		/// </summary>
		/// <returns>The edit mode; EditMode.Undefined if nothing can be edited there.</returns>
		public EditMode BeginEdit(int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			SignalStateSequence sequence;
			SignalStateList states;
			bool inFront;
			int index;
			int anchor;
			EditMode mode = FindEditElement(msec, signalGroupProgram, style, out sequence, out states, out index, out inFront, out anchor);
			if (mode == EditMode.Undefined)
			{
				return mode;
			}

			program_ = signalGroupProgram;
			sequence_ = sequence;
			originalStates_ = states;
			changedStates_ = (SignalStateList)states.Clone();
			itemIndex_ = index;
			inFront_ = inFront;
			beginMsec_ = anchor;
			change_ = 0;
			return mode;
		}

		/// <summary>
		/// Applies the edit for the mouse at a time: the states are changed by the distance to the begin of the edit
		/// (as far as the edit mode allows).
		/// </summary>
		/// <returns>True if the shown states have changed.</returns>
		public bool DoEditing(EditMode editMode, int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			if (signalGroupProgram != program_ || originalStates_ == null)
			{
				return false;
			}

			int change = style.Configuration.RoundToFrequency(msec - beginMsec_);
			change = Limit(editMode, change, style);
			if (change == change_)
			{
				return false;
			}

			SignalStateList states = (SignalStateList)originalStates_.Clone();
			SignalStateList.ListItem item = GetItem(states, itemIndex_);
			switch (editMode)
			{
				case EditMode.ChangeSize:
					int length = inFront_ ? -change : change;
					if (length != 0)
					{
						states.ChangeLengthOfState(ref length, 1, inFront_, sequence_, item);
					}
					break;
				case EditMode.MoveState:
					if (change != 0)
					{
						states.MoveState(change, sequence_, item);
					}
					break;
				case EditMode.Move:
					states.Move(-change);
					break;
				default:
					return false;
			}

			change_ = change;
			changedStates_ = states;
			program_.SignalStates = states;
			return true;
		}

		/// <summary>
		/// Ends the edit: the program shows its original states again and a change is reported with the tag (the row).
		/// </summary>
		/// <returns>True if a change was reported.</returns>
		public bool CommitEditing(EditMode editMode, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style, object tag)
		{
			if (signalGroupProgram != program_ || originalStates_ == null)
			{
				return false;
			}

			SignalStateList originalStates = originalStates_;
			SignalStateList changedStates = changedStates_;
			bool changed = change_ != 0 && !changedStates.Equals(originalStates);
			CancelEditing(editMode, signalGroupProgram, style);
			if (!changed)
			{
				return false;
			}

			int cycleTime = signalGroupProgram.SignalProgram.CycleTime;
			List<EditItem> items = new List<EditItem>();
			items.Add(new EditItem(signalGroupProgram.Id, originalStates, changedStates));

			SignalProgramChangeCancelEventArgs cancelArgs = new SignalProgramChangeCancelEventArgs(editMode, cycleTime, cycleTime, inFront_, items, tag);
			OnSignalProgramIsChanging(cancelArgs);
			if (cancelArgs.Cancel)
			{
				return false;
			}
			OnSignalProgramHasChanged(new SignalProgramChangeEventArgs(editMode, cycleTime, cycleTime, inFront_, items, tag));
			return true;
		}

		/// <summary>
		/// Ends the edit without change: the program shows its original states again.
		/// </summary>
		public void CancelEditing(EditMode editMode, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			if (program_ != null && originalStates_ != null)
			{
				program_.SignalStates = originalStates_;
			}
			program_ = null;
			originalStates_ = null;
			changedStates_ = null;
			change_ = 0;
		}

		/// <summary>
		/// Gets what an edit at a time would do: ChangeSize at a switching time, MoveState in an open state,
		/// Move in a closed one, EditMode.Undefined for a program without variable states.
		/// </summary>
		public EditMode GetEditMode(int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			SignalStateSequence sequence;
			SignalStateList states;
			bool inFront;
			int index;
			int anchor;
			return FindEditElement(msec, signalGroupProgram, style, out sequence, out states, out index, out inFront, out anchor);
		}

		/// <summary>
		/// Checks whether the running edit may change the states by <paramref name="msecs"/>: a dragged switching
		/// time leaves each state at least one tick of the frequency, dragged open states leave the closed states on
		/// both sides their default durations.
		/// </summary>
		public bool IsEditModeAllowed(EditMode mode, BaseSignalGroupProgram signalGroupProgram, int msecs, bool inFront, SignalProgramStyle style)
		{
			if (signalGroupProgram != program_ || originalStates_ == null)
			{
				return false;
			}
			return Limit(mode, msecs, style) == msecs;
		}

		/// <summary>
		/// Gets the text for the status line: what the mouse does at a time, or the change of the running edit.
		/// </summary>
		public string GetStatusMessage(EditMode mode, BaseSignalGroupProgram signalGroupProgram, int msecs, SignalProgramStyle style)
		{
			string format = style.Configuration.GetTimeFormat();
			if (signalGroupProgram == program_ && originalStates_ != null)
			{
				return string.Format(Translator.Translate("Change: {0} sec."), (change_ * 0.001).ToString(format));
			}
			switch (mode)
			{
				case EditMode.ChangeSize:
					return Translator.Translate("Drag to change the switching time.");
				case EditMode.MoveState:
					return Translator.Translate("Drag to move the open states.");
				case EditMode.Move:
					return Translator.Translate("Drag to move the signal group program.");
				default:
					return null;
			}
		}

		#endregion

		#region helpers

		/// <summary>
		/// Finds what is edited at a time: a switching time near it (closer than a tick of the frequency or a hundredth of
		/// the cycle; the item whose length changes, and whether its begin is dragged), else an open or a closed state.
		/// </summary>
		/// <param name="anchor">The time the edit is measured from: the switching time, else the given time.</param>
		private static EditMode FindEditElement(int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style,
			out SignalStateSequence sequence, out SignalStateList states, out int index, out bool inFront, out int anchor)
		{
			states = null;
			index = 0;
			inFront = false;
			anchor = msec;
			sequence = (signalGroupProgram == null) ? null : style.Configuration.GetSignalStateSequence(signalGroupProgram.SignalSequence);
			int cycleTime = (signalGroupProgram == null) ? 0 : signalGroupProgram.SignalProgram.CycleTime;
			if (sequence == null || sequence.SignalStates.Count < 2 || cycleTime <= 0 || msec < 0 || cycleTime < msec)
			{
				return EditMode.Undefined;
			}
			states = signalGroupProgram.ComputeStatesFromCommands(sequence);
			if (states == null || states.Count < 2)
			{
				return EditMode.Undefined;
			}

			// A switching time: the end of a state.
			int tolerance = Math.Max(style.Configuration.MinimalDuration, cycleTime / 100);
			int time = -states.Offset;
			SignalStateList.ListItem item = states.FirstItem;
			for (int i = 0; i < states.Count; i++, item = item.Next)
			{
				time += item.State.Time;
				int distance = Modulo(msec - time, cycleTime);
				if (item.State.Time == 0 || item.Next.State.Time == 0 || (tolerance <= distance && tolerance <= cycleTime - distance))
				{
					continue;
				}
				anchor = (distance < cycleTime - distance) ? msec - distance : msec + cycleTime - distance;
				if (!sequence.GetSignalState(item.State.State).IsFixedDuration)
				{
					index = i;
					return EditMode.ChangeSize;
				}
				if (!sequence.GetSignalState(item.Next.State.State).IsFixedDuration)
				{
					index = (i + 1) % states.Count;
					inFront = true;
					return EditMode.ChangeSize;
				}
				anchor = msec;
			}

			// Within a state: open states move between the closed ones (if the sequence has a variable closed state).
			index = IndexAt(states, Modulo(msec, cycleTime), cycleTime);
			SignalState state = sequence.GetSignalState(GetItem(states, index).State.State);
			return (state.IsClosed || sequence.GetRedState() == null) ? EditMode.Move : EditMode.MoveState;
		}

		/// <summary>
		/// Limits the change of the running edit to what the states allow.
		/// </summary>
		private int Limit(EditMode mode, int change, SignalProgramStyle style)
		{
			int tick = style.Configuration.MinimalDuration;
			SignalStateList.ListItem item = GetItem(originalStates_, itemIndex_);
			switch (mode)
			{
				case EditMode.ChangeSize:
					{
						// The item and the next variable state on the dragged side keep a tick at least.
						SignalStateList.ListItem other = FindVariable(item, inFront_, false);
						int longer = Math.Max(0, other.State.Time - tick);
						int shorter = Math.Max(0, item.State.Time - tick);
						int length = inFront_ ? -change : change;
						length = Math.Max(-shorter, Math.Min(longer, length));
						return inFront_ ? -length : length;
					}
				case EditMode.MoveState:
					{
						// The closed states on both sides keep their default durations.
						SignalStateList.ListItem previous = FindVariable(item, true, true);
						SignalStateList.ListItem next = FindVariable(item, false, true);
						if (previous == next)
						{
							return change;
						}
						int forward = Math.Max(0, next.State.Time - sequence_.GetSignalState(next.State.State).DefaultDuration);
						int backward = Math.Max(0, previous.State.Time - sequence_.GetSignalState(previous.State.State).DefaultDuration);
						return Math.Max(-backward, Math.Min(forward, change));
					}
				case EditMode.Move:
					return change;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Finds the nearest variable (and, if asked, closed) state before or after an item.
		/// </summary>
		private SignalStateList.ListItem FindVariable(SignalStateList.ListItem item, bool backwards, bool onlyClosed)
		{
			SignalStateList.ListItem current = item;
			do
			{
				current = backwards ? current.Previous : current.Next;
				SignalState state = sequence_.GetSignalState(current.State.State);
				if (!state.IsFixedDuration && (!onlyClosed || state.IsClosed))
				{
					return current;
				}
			}
			while (current != item);
			return item;
		}

		/// <summary>
		/// Gets the index (from the first item) of the state at a time within the cycle.
		/// </summary>
		private static int IndexAt(SignalStateList states, int msec, int cycleTime)
		{
			int time = -states.Offset;
			if (msec >= time + cycleTime)
			{
				msec -= cycleTime;
			}
			SignalStateList.ListItem item = states.FirstItem;
			for (int i = 0; i < states.Count; i++, item = item.Next)
			{
				time += item.State.Time;
				if (msec < time)
				{
					return i;
				}
			}
			return 0;
		}

		private static SignalStateList.ListItem GetItem(SignalStateList states, int index)
		{
			SignalStateList.ListItem item = states.FirstItem;
			for (int i = 0; i < index; i++)
			{
				item = item.Next;
			}
			return item;
		}

		private static int Modulo(int time, int cycleTime)
		{
			return ((time % cycleTime) + cycleTime) % cycleTime;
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
