using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Logic editing the signal states of the signal group programs of an interstage with the mouse: dragging a switch
	/// (the border between two signal states) moves it, the variable state before it (or, if that is a fixed state, the
	/// variable state after it) taking up the difference from the next variable state; dragging a fixed duration state
	/// (e.g. amber) moves it with its length kept. Times stay within the interstage; no state gets a negative duration.
	/// </summary>
	public class InterstageSignalProgramLogic : SignalProgramLogic
	{
		#region private variables

		// The distance in pixels within which the mouse grabs a switch.
		private const float grabDistance_ = 4f;

		// The grabbed switch (in the original states) when none can be grabbed by its pixels.
		private const int defaultGrabTime_ = 500;

		private InternalEditItem editItem_;
		private int itemIndex_;
		private int startTime_;
		private SignalStateList changed_;

		#endregion

		#region events

		/// <summary>Occurs while the signal states are dragged (cancelable).</summary>
		public event SignalProgramChangeCancelEventHandler SignalProgramIsChanging;

		/// <summary>Occurs when a drag has changed the signal states.</summary>
		public event SignalProgramChangeEventHandler SignalProgramHasChanged;

		#endregion

		#region SignalProgramLogic

		/// <summary>
		/// Begins dragging the switch or the fixed state at a time.
		/// </summary>
		public EditMode BeginEdit(int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			editItem_ = null;
			changed_ = null;

			SignalStateSequence sequence;
			SignalStateList states;
			int index;
			EditMode mode = Find(msec, signalGroupProgram, style, out sequence, out states, out index);
			if (mode == EditMode.Undefined)
			{
				return mode;
			}

			editItem_ = new InternalEditItem(signalGroupProgram, sequence, states, states.FirstItem);
			itemIndex_ = index;
			startTime_ = msec;
			return mode;
		}

		/// <summary>
		/// Moves the grabbed switch or fixed state by the distance from where the drag began.
		/// </summary>
		/// <returns>True if the shown signal states have changed.</returns>
		public bool DoEditing(EditMode editMode, int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			if (editItem_ == null || editItem_.SignalGroupProgram != signalGroupProgram)
			{
				return false;
			}

			int cycleTime = signalGroupProgram.SignalProgram.CycleTime;
			msec = Math.Max(0, Math.Min(cycleTime, msec));
			SignalStateList changed = Apply(editMode, msec - startTime_);
			if (changed == null || changed.Equals(changed_ ?? editItem_.Original))
			{
				return false;
			}

			SignalProgramChangeCancelEventArgs args = new SignalProgramChangeCancelEventArgs(editMode, cycleTime, cycleTime, false,
				CreateEditItems(changed), null);
			OnSignalProgramIsChanging(args);
			if (args.Cancel)
			{
				return false;
			}

			changed_ = changed;
			signalGroupProgram.SignalStates = changed;
			return true;
		}

		/// <summary>
		/// Ends the drag: the original states are set again and, if the drag changed them, SignalProgramHasChanged
		/// tells the original and the changed states (the receiver changes the program by a command).
		/// </summary>
		/// <returns>True if the signal states were changed.</returns>
		public bool CommitEditing(EditMode editMode, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style, object tag)
		{
			if (editItem_ == null || editItem_.SignalGroupProgram != signalGroupProgram)
			{
				return false;
			}

			SignalStateList original = editItem_.Original;
			SignalStateList changed = changed_;
			editItem_ = null;
			changed_ = null;
			signalGroupProgram.SignalStates = original;
			if (changed == null || changed.Equals(original))
			{
				return false;
			}

			int cycleTime = signalGroupProgram.SignalProgram.CycleTime;
			List<EditItem> items = new List<EditItem>();
			items.Add(new EditItem(signalGroupProgram.Id, original, changed));
			OnSignalProgramHasChanged(new SignalProgramChangeEventArgs(editMode, cycleTime, cycleTime, false, items, tag));
			return true;
		}

		/// <summary>
		/// Ends the drag without change.
		/// </summary>
		public void CancelEditing(EditMode editMode, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			if (editItem_ != null && signalGroupProgram != null)
			{
				signalGroupProgram.SignalStates = editItem_.Original;
			}
			editItem_ = null;
			changed_ = null;
		}

		/// <summary>
		/// Gets what a drag at a time would do: move a switch (ChangeSize), move a fixed state (MoveState) or nothing.
		/// </summary>
		public EditMode GetEditMode(int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			SignalStateSequence sequence;
			SignalStateList states;
			int index;
			return Find(msec, signalGroupProgram, style, out sequence, out states, out index);
		}

		/// <summary>
		/// Checks whether a drag in a mode can begin at a time.
		/// </summary>
		public bool IsEditModeAllowed(EditMode mode, BaseSignalGroupProgram signalGroupProgram, int msecs, bool inFront, SignalProgramStyle style)
		{
			return mode != EditMode.Undefined && GetEditMode(msecs, signalGroupProgram, style) == mode;
		}

		/// <summary>
		/// Gets the status text for a mode.
		/// </summary>
		public string GetStatusMessage(EditMode mode, BaseSignalGroupProgram signalGroupProgram, int msecs, SignalProgramStyle style)
		{
			switch (mode)
			{
				case EditMode.ChangeSize:
					return Translator.Translate("Drag to move the switching time.");
				case EditMode.MoveState:
					return Translator.Translate("Drag to move the signal state.");
				default:
					return string.Empty;
			}
		}

		#endregion

		#region helpers

		/// <summary>
		/// Finds the switch (index of the state after it) or the fixed state (its index) at a time.
		/// </summary>
		private EditMode Find(int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style, out SignalStateSequence sequence, out SignalStateList states, out int index)
		{
			index = -1;
			states = null;
			sequence = (signalGroupProgram == null || style == null || style.Configuration == null) ? null
				: style.Configuration.GetSignalStateSequence(signalGroupProgram.SignalSequence);
			if (sequence == null || sequence.IsPermanentSequence())
			{
				return EditMode.Undefined;
			}
			states = signalGroupProgram.ComputeStatesFromCommands(sequence);
			int cycleTime = signalGroupProgram.SignalProgram.CycleTime;
			if (states == null || states.Count < 2 || msec < 0 || msec > cycleTime)
			{
				return EditMode.Undefined;
			}

			int grabTime = defaultGrabTime_;
			if (style.SecondDistribution != null && style.SecondDistribution.GetAverageDistanceOfSeconds() > 0)
			{
				grabTime = (int)(grabDistance_ * Configuration.MillisecondsPerSecond / style.SecondDistribution.GetAverageDistanceOfSeconds());
			}

			// The nearest switch within the grab distance.
			int best = int.MaxValue;
			SignalStateList.ListItem item = states.FirstItem;
			int time = -states.Offset + item.State.Time;
			item = item.Next;
			for (int i = 1; i < states.Count; i++)
			{
				int distance = Math.Abs(time - msec);
				if (distance <= grabTime && distance < best && IsAdjustable(sequence, item))
				{
					best = distance;
					index = i;
				}
				time += item.State.Time;
				item = item.Next;
			}
			if (index >= 0)
			{
				return EditMode.ChangeSize;
			}

			// Else a fixed state containing the time.
			item = states.FirstItem;
			time = -states.Offset;
			for (int i = 0; i < states.Count; i++)
			{
				SignalState state = sequence.GetSignalState(item.State.State);
				if (state != null && state.IsFixedDuration && time <= msec && msec < time + item.State.Time)
				{
					index = i;
					return EditMode.MoveState;
				}
				time += item.State.Time;
				item = item.Next;
			}
			return EditMode.Undefined;
		}

		/// <summary>
		/// Checks whether the switch before an item can be moved: one of the states at it is variable.
		/// </summary>
		private static bool IsAdjustable(SignalStateSequence sequence, SignalStateList.ListItem item)
		{
			SignalState before = sequence.GetSignalState(item.Previous.State.State);
			SignalState after = sequence.GetSignalState(item.State.State);
			return (before != null && !before.IsFixedDuration) || (after != null && !after.IsFixedDuration);
		}

		/// <summary>
		/// Applies a move to a copy of the original states.
		/// </summary>
		/// <returns>The changed copy or null if the move is not possible.</returns>
		private SignalStateList Apply(EditMode mode, int diff)
		{
			SignalStateList changed = editItem_.GetCopy();
			if (diff == 0)
			{
				return changed;
			}

			SignalStateSequence sequence = editItem_.SignalStateSequence;
			SignalStateList.ListItem item = changed.FirstItem;
			for (int i = 0; i < itemIndex_; i++)
			{
				item = item.Next;
			}

			// The variable state before the switch or the fixed state grows; else the one after it shrinks.
			SignalStateList.ListItem before = item.Previous;
			if (mode == EditMode.MoveState)
			{
				before = item;
				while (before != changed.FirstItem && IsFixed(sequence, before))
				{
					before = before.Previous;
				}
				if (IsFixed(sequence, before))
				{
					before = null;
				}
				while (IsFixed(sequence, item) && item.Next != changed.FirstItem)
				{
					item = item.Next;
				}
			}

			int change = diff;
			if (before != null && !IsFixed(sequence, before))
			{
				changed.ChangeLengthOfState(ref change, 1, false, sequence, before);
			}
			else if (!IsFixed(sequence, item))
			{
				change = -diff;
				changed.ChangeLengthOfState(ref change, 1, true, sequence, item);
			}
			else
			{
				return null;
			}

			foreach (SignalStatePair pair in changed)
			{
				if (pair.Time < 0)
				{
					return null;
				}
			}
			return changed;
		}

		private static bool IsFixed(SignalStateSequence sequence, SignalStateList.ListItem item)
		{
			SignalState state = sequence.GetSignalState(item.State.State);
			return state == null || state.IsFixedDuration;
		}

		private List<EditItem> CreateEditItems(SignalStateList changed)
		{
			List<EditItem> items = new List<EditItem>();
			items.Add(new EditItem(editItem_.SignalGroupProgram.Id, editItem_.Original, changed));
			return items;
		}

		/// <summary>
		/// Raises the SignalProgramIsChanging event.
		/// </summary>
		protected virtual void OnSignalProgramIsChanging(SignalProgramChangeCancelEventArgs e)
		{
			if (SignalProgramIsChanging != null)
			{
				SignalProgramIsChanging(this, e);
			}
		}

		/// <summary>
		/// Raises the SignalProgramHasChanged event.
		/// </summary>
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
