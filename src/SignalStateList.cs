/*
 * Holds a cyclic timeline of signal states as a circular doubly-linked list of SignalStatePair
 * durations in milliseconds. A head item and an offset mark the current position inside that item.
 * Move rotates the head and offset through time. The indexer, Stretch and Compress locate
 * positions relative to that point, where the head starts at -offset_. Shorten, Lengthen,
 * MoveState and ChangeLengthOfState change durations and then re-normalize head and offset, using
 * FindNextAdjustable to skip fixed-duration states of a SignalStateSequence. Most traversals are
 * do-while loops from the head and expect a non-empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace DRAVOLIA.Vision.Vissig
{
	[Serializable]
	public class SignalStateList : ICollection<SignalStatePair>, ICloneable, IEquatable<SignalStateList>
	{
		#region Private classes

		/// <summary>
		/// One node of the circular list; Add and Insert always link both Previous and Next.
		/// </summary>
		[DebuggerDisplay("{state_}")]
		public class ListItem
		{
			public ListItem(SignalStatePair state, ListItem previous, ListItem next)
			{
				state_ = state;
				previous_ = previous;
				next_ = next;
			}

			public SignalStatePair State
			{
				get
				{
					return state_;
				}
				set
				{
					state_ = value;
				}
			}

			public ListItem Previous
			{
				get
				{
					return previous_;
				}
				set
				{
					previous_ = value;
				}
			}

			public ListItem Next
			{
				get
				{
					return next_;
				}
				set
				{
					next_ = value;
				}
			}

			private SignalStatePair state_;
			private ListItem previous_;
			private ListItem next_;
		}

		#endregion

		#region Construction

		public SignalStateList()
		{
		}
		#endregion

		#region Public functions

		/// <summary>
		/// Sums every duration once around the circle from the head, so 5000 and 3000 give 8000; an
		/// empty list has a null head, which this loop dereferences.
		/// </summary>
		public int GetCycleTime()
		{
			ListItem current = items_;
			int cycleTime = 0;

			do
			{
				cycleTime += current.State.Time;
				current = current.Next;
			}
			while (current != items_);

			return cycleTime;
		}

		/// <summary>
		/// Sums only the durations of states the sequence marks as fixed-duration.
		/// </summary>
		public int GetMinimalCycleTime(SignalStateSequence sequence)
		{
			ListItem current = items_;
			int cycleTime = 0;

			do
			{
				if (sequence.GetSignalState(current.State.State).IsFixedDuration)
				{
					cycleTime += current.State.Time;
				}
				current = current.Next;
			}
			while (current != items_);

			return cycleTime;
		}

		public IEnumerator<SignalStatePair> GetEnumerator(bool infinite, bool backwards)
		{
			if (items_ != null)
			{
				ListItem current = items_;
				// With infinite set the counter never advances, so the enumerator keeps cycling
				// and the caller must stop it; otherwise it yields count_ items from the head.
				int incr = (infinite) ? 0 : 1;

				for (int i = 0; i < count_; i += incr)
				{
					yield return current.State;

					// Walking backwards yields the head first and then the items before it.
					current = (backwards) ? current.Previous : current.Next;
				}
			}
		}

		public bool ContainsOpenStateInSequence(SignalStateSequence sequence)
		{
			ListItem current = items_;

			do
			{
				SignalState signalState = sequence.GetSignalState(current.State.State);

				// A state the sequence returns as null is ignored rather than counted as open.
				if (signalState != null && !signalState.IsClosed)
				{
					return true;
				}

				current = current.Next;
			}
			while (current != items_);

			return false;
		}

		public bool ContainsClosedStateInSequence(SignalStateSequence sequence)
		{
			ListItem current = items_;

			do
			{
				SignalState signalState = sequence.GetSignalState(current.State.State);

				if (signalState != null && signalState.IsClosed)
				{
					return true;
				}

				current = current.Next;
			}
			while (current != items_);

			return false;
		}

		/// <summary>
		/// Equal only with the same offset and the same state/time pairs in order from both heads;
		/// the same cycle with a different head compares unequal.
		/// </summary>
		public bool Equals(SignalStateList other)
		{
			if (other == null)
			{
				return false;
			}

			if (other.Offset != Offset)
			{
				return false;
			}

			IEnumerator<SignalStatePair> myStates = GetEnumerator(false, false);
			IEnumerator<SignalStatePair> yourStates = other.GetEnumerator(false, false);

			while (myStates.MoveNext())
			{
				if (!yourStates.MoveNext())
				{
					return false;
				}

				SignalStatePair myPair = myStates.Current;
				SignalStatePair yourPair = yourStates.Current;

				if (myPair.State != yourPair.State
					|| myPair.Time != yourPair.Time)
				{
					return false;
				}
			}

			// An item left over in the other list means the lengths differ.
			if (yourStates.MoveNext())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the time of the first pair with this state number, or 0 if none exists; later
		/// pairs with the same number are never looked at.
		/// </summary>
		private int GetStateDuration(int state)
		{
			IEnumerator<SignalStatePair> iterator = GetEnumerator(false, false);

			while (iterator.MoveNext())
			{
				if (iterator.Current.State == state)
				{
					return iterator.Current.Time;
				}
			}

			return 0;
		}

		/// <summary>
		/// Walks forward from the head to the first state whose first occurrence has a nonzero
		/// duration; if every such duration is 0 the loop does not end.
		/// </summary>
		public int GetNextVisibleSignalState()
		{
			ListItem current = FirstItem;
			int state = current.State.State;

			while (GetStateDuration(state) == 0)
			{
				current = current.Next;
				state = current.State.State;
			}

			return state;
		}

		/// <summary>
		/// Moves forward in time with msec milliseconds.
		/// </summary>
		public void Move(int msecs)
		{
			if (items_ == null)
			{
				return;
			}

			ListItem current = items_;

			// offset_ is the time already spent inside the head item; it is moved first and then
			// normalized into the range of a single item.
			offset_ += msecs;

			if (offset_ < 0)
			{
				// Example: head B (3000) at offset 1000, with A (5000) before it. Move(-2000)
				// gives -1000, then steps back to A and adds 5000, ending at A with offset 4000.
				// count_ limits the walk to one cycle.
				for (int i = 0; i < count_ && offset_ < 0; i++)
				{
					current = current.Previous;
					offset_ += current.State.Time;
				}
			}
			else
			{
				// Advances while the offset exceeds the head's time, or equals it and is nonzero,
				// so an exact end lands at offset 0 of the next item. Example: A 5000, B 3000,
				// offset 0, Move(6000) ends at B with offset 1000.
				for (int i = 0; i < count_ && (current.State.Time < offset_ || (current.State.Time == offset_ && offset_ != 0)); current = current.Next, i++)
				{
					offset_ -= current.State.Time;
				}
			}

			items_ = current;
		}

		/// <summary>
		/// Shorten the <paramref name="msecs"/> milliseconds.
		/// </summary>
		public void Shorten(int msecs, SignalGroup signalGroup, SignalStateSequence sequence, bool inFront, bool ignoreMinTimes)
		{
			SignalState ss = sequence.GetSignalState(items_.State.State);

			ListItem current;
			int time;

			// A variable head that is already partly elapsed is shortened first, limited to its
			// elapsed part; otherwise shortening starts at the nearest adjustable item before the
			// head.
			if (!ss.IsFixedDuration && offset_ != 0)
			{
				current = items_;
				time = offset_;
			}
			else
			{
				current = FindNextAdjustable(sequence, items_, true, false);
				time = current.State.Time;
			}
 
			int length = msecs;

			while (length != 0)
			{
				ss = sequence.GetSignalState(current.State.State);

				int defLength = signalGroup.GetDefaultSignalStateLength(ss.Display, ss.DefaultDuration);

				// Unless minimal times are ignored, only the part above the signal group's default
				// length may be taken.
				if (!ignoreMinTimes)
				{
					time -= defLength;
				}

				if (current == items_ && offset_ > 0)
				{
					// For the head, the amount is capped by the elapsed offset.
					time = Math.Min(current.State.Time - defLength, offset_);
				}

				// With minimal times ignored, an item of at least one second can still give up
				// 1000 ms.
				if (ignoreMinTimes && time <= 0 && current.State.Time >= 1000)
				{
					time = 1000;
				}

				if (time > 0)
				{
					int change = Math.Min(time, length);

					length -= change;
					current.State.Time -= change;

					// Shrinking the head before the current point moves the offset back by the
					// same amount.
					if (current == items_ && change <= offset_)
					{
						offset_ -= change;
					}
				}
				// Continues backwards through adjustable items until the whole amount has been
				// removed.
				current = FindNextAdjustable(sequence, current, true, false);
				time = current.State.Time;
			}
		}

		public void Lengthen(int msecs, SignalStateSequence sequence, bool inFront)
		{
			ListItem item = items_;

			// At offset 0 the current point sits on a boundary, so lengthening behind it means the
			// item that just ended.
			if (offset_ == 0 && !inFront)
			{
				item = item.Previous;
			}

			if (sequence.GetSignalState(item.State.State).IsFixedDuration)
			{
				// A fixed-duration item cannot grow, so the time goes to the nearest adjustable
				// item: the search runs backwards when inFront is false and forwards otherwise.
				item = FindNextAdjustable(sequence, items_, !inFront, false);
				item.State.Time += msecs;
			}
			else
			{
				item.State.Time += msecs;

				if (!inFront && offset_ != 0)
				{
					// Growing the head behind the current point shifts the offset by the same
					// amount; if the offset then reaches the head's end, the head advances.
					offset_ += msecs;

					if (items_.State.Time == offset_)
					{
						items_ = items_.Next;
					}
				}
			}
		}

		/// <summary>
		/// Shifts item within the cycle by trading time between the nearest adjustable closed items
		/// before and after it. The earlier one gains max and the later one loses it, each limited
		/// to its spare time above the state's default duration.
		/// </summary>
		public void MoveState(int msecs, SignalStateSequence sequence, ListItem item)
		{
			ListItem prev = FindNextAdjustable(sequence, item, true, true);
			ListItem next = FindNextAdjustable(sequence, item, false, true);

			int length = msecs;

			while (length != 0)
			{
				if (prev == next)
				{
					// With a single such closed item there is nothing to trade, so the whole list
					// is rotated instead.
					Move(-length);
					return;
				}

				SignalState sp = sequence.GetSignalState(prev.State.State);
				SignalState sn = sequence.GetSignalState(next.State.State);

				int sp_time = prev.State.Time - sp.DefaultDuration;
				int sn_time = next.State.Time - sn.DefaultDuration;

				int max;
				ListItem prevTmp, nextTmp;

				if (length < 0)
				{
					// Here max is negative: the earlier item shrinks by at most its spare time,
					// and the search widens backwards for the next round.
					max = Math.Max(length, -sp_time);
					prevTmp = FindNextAdjustable(sequence, prev, true, true);
					nextTmp = next;
				}
				else
				{
					max = Math.Min(length, sn_time);
					prevTmp = prev;
					nextTmp = FindNextAdjustable(sequence, next, false, true);
				}

				int diffPrev = 0;
				int diffNext = 0;

				ListItem current = item;

				do
				{
					// diffPrev and diffNext record whether the head lies between item and a
					// neighbour; if it does, the offset is shifted by -max after the change.
					if (current == FirstItem && current != prev)
					{
						diffPrev = -max;
						break;
					}

					if (current == prev)
					{
						break;
					}

					current = current.Previous;
				}
				while (true);

				current = item;

				do
				{
					current = current.Next;

					if (current == FirstItem)
					{
						diffNext = -max;
						break;
					}

				}
				while (current != next);

				int newOffset = offset_;

				if (diffNext != 0)
				{
					newOffset += diffNext;
				}
				else if (diffPrev != 0)
				{
					newOffset += diffPrev;
				}

				// Rewinds to the head's start so durations can change without the offset going out
				// of range, then re-applies the adjusted offset.
				Move(-offset_);

				prev.State.Time += max;
				next.State.Time -= max;

				Move(newOffset);

				length -= max;

				// A round with no spare time gives max 0, and the next round tries adjustable
				// items further out.
				prev = prevTmp;
				next = nextTmp;
			}
		}

		/// <summary>
		/// Chances the length with <paramref name="msecs"/> milliseconds in which this state list depends.
		/// </summary>
		public bool Stretch(int msec, int length, SignalGroup signalGroup, SignalStateSequence sequence)
		{
			return Stretch(msec, length, signalGroup, sequence, true);
		}

		/// <summary>
		/// Same walk as Stretch, but it only reports whether the stretch would succeed and changes
		/// nothing.
		/// </summary>
		public bool StretchingPossible(int msec, int length, SignalGroup signalGroup, SignalStateSequence sequence)
		{
			return Stretch(msec, length, signalGroup, sequence, false);
		}

		/// <summary>
		/// time is the start of the current item relative to now, so the head starts at -offset_.
		/// Positions past the cycle end wrap into the next round because the list is circular.
		/// </summary>
		private bool Stretch(int msec, int length, SignalGroup signalGroup, SignalStateSequence sequence, bool doChange)
		{
			int time = -offset_;
			ListItem current = items_;

			while (true)
			{
				SignalStatePair pair = current.State;

				int newTime = time + pair.Time;

				if (msec <= newTime)
				{
					// A fixed-duration item at the requested position makes the whole stretch
					// fail.
					if (sequence.GetSignalState(pair.State).IsFixedDuration)
					{
						return false;
					}

					if (doChange)
					{
						if (items_ == current )
						{
							// Example: offset 3000, head A 5000, msec -2000, length 1000. The
							// inner term is max(0, -1000) = 0, so the offset becomes 4000 and A
							// becomes 6000.
							offset_ += Math.Max(0, length - Math.Max(0, msec + length - time - offset_));
						}

						pair.Time += length;
					}
					return true;
				}

				current = current.Next;

				time = newTime;
			}
		}

		/// <summary>
		/// Chances the length with <paramref name="msecs"/> milliseconds in which this state list depends.
		/// </summary>
		public bool Compress(int msec, int length, SignalGroup signalGroup, SignalStateSequence sequence, bool ignoreMinimalTimes)
		{
			return Compress(msec, length, signalGroup, sequence, ignoreMinimalTimes, true);
		}

		public bool CompressingPossible(int msec, int length, SignalGroup signalGroup, SignalStateSequence sequence, bool ignoreMinimalTimes)
		{
			return Compress(msec, length, signalGroup, sequence, ignoreMinimalTimes, false);
		}

		public bool Compress(int msec, int length, SignalGroup signalGroup, SignalStateSequence sequence, bool ignoreMinimalTimes, bool doChange)
		{
			int time = -offset_;
			ListItem current = items_;

			// tm is the end of the span to remove; the item that contains it gives up the time.
			int tm = msec + length;

			while (true)
			{
				SignalStatePair pair = current.State;

				int newTime = time + pair.Time;

				if (tm <= newTime)
				{
					SignalState ss = sequence.GetSignalState(pair.State);

					int defLength = (ignoreMinimalTimes) ? 0 : signalGroup.GetDefaultSignalStateLength(ss.Display, ss.DefaultDuration);

					// Example: an item starting at 0 with default length 4000, msec 2000 and
					// length 3000. tm 5000 gives 1000 < 3000, so the call returns false; with
					// minimal times ignored it gives 5000, and the item loses 3000.
					int probeTime = tm - time - defLength;
					if (ss.IsFixedDuration || probeTime < length )
					{
						return false;
					}

					if (doChange)
					{
						if (items_ == current )
						{
							// Moves the head's offset back by the part of the compressed span that
							// lies before now.
							offset_ -= Math.Max(0, length - Math.Max(0, tm - time - offset_));
						}

						pair.Time -= length;
					}
					return true;
				}

				time = newTime;

				current = current.Next;
			}
		}

		/// <summary>
		/// Change the length with <paramref name="msecs"/> milliseconds by adding/subtracting from the next/previous phasestate(s).
		/// </summary>
		public bool ChangeLengthOfState(ref int msecs, int depth, bool inFront, SignalStateSequence sequence, ListItem item)
		{
			// A reduction larger than the item is clamped to the item's whole time, and the
			// clamped value goes back to the caller through ref.
			if (msecs < 0 && item.State.Time + msecs < 0)
			{
				msecs = -item.State.Time;
			}

			if (msecs == 0)
			{
				return false;
			}

			int length = msecs;

			ListItem next = FindNextAdjustable(sequence, item, inFront, false);

			// depth 0 means no limit on how many neighbours donate; otherwise at most depth
			// adjustable neighbours are used.
			for (int i = (depth == 0 ? System.Int32.MaxValue : depth); length != 0 && i > 0; i--)
			{
				sequence.GetSignalState(next.State.State);

				int change = length;

				// When growing, a neighbour smaller than the remaining amount gives only what it
				// has, and the next neighbour supplies the rest.
				if (next.State.Time < length && next != item)
				{
					change = next.State.Time;
				}

				bool flag = false;

				// The donor lies before item; if the walk back from item to the donor crosses the
				// head, the offset is re-applied to keep head and offset consistent.
				if (inFront)
				{
					ListItem current = item;

					int timeOther = 0;
					do
					{
						current = current.Previous;

						timeOther += current.State.Time;

						if (current == items_ && current.State.Time - offset_ < change)
						{
							item.State.Time += change;
							next.State.Time -= change;

							// The expression equals the current offset; resetting offset_ to 0 and
							// calling Move re-walks it from the head start after the durations
							// changed.
							int newOffset = change + timeOther - change - timeOther + offset_;
							offset_ = 0;
							Move(newOffset);

							flag = true;
							break;
						}
						else if (current.Next == items_)
						{
							item.State.Time += change;
							next.State.Time -= change;

							Move(change);

							flag = true;
							break;

						}

					}
					while (current != next);

					if (!flag)
					{
						item.State.Time += change;
						next.State.Time -= change;
					}
				}
				else
				{
					// The donor lies after item; if the head lies between them, the current point
					// moves back by change.
					ListItem current = item;
					item.State.Time += change;
					next.State.Time -= change;
					flag = true;

					do
					{
						current = current.Next;

						if (current == items_)
						{
							Move(-change);
							break;
						}
					}
					while (current != next);
				}

				// Removes any zero lenght items at the beginning of the cycle.
				while (items_.State.Time < offset_ || (items_.State.Time == offset_ && offset_ != 0))
				{
					// Same normalization as Move: moves the head past items the offset has fully
					// covered, including zero-length ones.
					offset_ -= items_.State.Time;
					items_ = items_.Next;
				}

				length -= change;
				next = FindNextAdjustable(sequence, next, inFront, false);
			}
			
			return true;
		}


		/// <summary>
		/// Walks from item in the given direction, skipping fixed-duration states and, when
		/// onlyClosed is set, states that are not closed. The loop ends only once such an item is
		/// found.
		/// </summary>
		private ListItem FindNextAdjustable(SignalStateSequence sequence, ListItem item, bool inFront, bool onlyClosed)
		{
			SignalState ss;
			if (inFront)
			{
				do
				{
					item = item.Previous;
					ss = sequence.GetSignalState(item.State.State);
				}
				while (ss.IsFixedDuration || (onlyClosed && (!onlyClosed || !ss.IsClosed)) );
				
			}
			else
			{
				do
				{
					item = item.Next;
					ss = sequence.GetSignalState(item.State.State);

				}
				while (ss.IsFixedDuration || (onlyClosed && (!onlyClosed || !ss.IsClosed)) );
			}

			return item;
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Milliseconds already elapsed within FirstItem.
		/// </summary>
		public int Offset
		{
			get
			{
				return offset_;
			}
		}

		public ListItem FirstItem
		{
			get
			{
				return items_;
			}
		}

		#endregion

		#region Collection functions

		/// <summary>
		/// Links the new pair directly after item; head and offset stay unchanged.
		/// </summary>
		public ListItem Insert(ListItem item, SignalStatePair pair)
		{
			ListItem newItem = new ListItem(pair, item, item.Next);

			item.Next = newItem;
			newItem.Next.Previous = newItem;

			count_++;
			return newItem;
		}

		/// <summary>Gets the signal state at the given time.</summary>
		public int this[int time]
		{
			get
			{
				// Starts at the head's start relative to now and adds durations cyclically, so
				// times beyond one cycle wrap around; an empty list returns -1.
				int newTime = -offset_;

				{
					IEnumerator<SignalStatePair> iterator = GetEnumerator(true, false);
					{
						while (iterator.MoveNext())
						{
							SignalStatePair pair = iterator.Current;

							newTime += pair.Time;

							if (time < newTime)
							{
								return pair.State;
							}
						}
					}
				}

				return -1;
			}
		}

		public void Add(SignalStatePair item)
		{
			// The first item links to itself in both directions, which the do-while traversals
			// rely on.
			if (items_ == null)
			{
				items_ = new ListItem(item, null, null);
				items_.Next = items_.Previous = items_;
			}
			else
			{
				// Later items go just before the head, which is the end of the cycle.
				ListItem newItem = new ListItem(item, items_.Previous, items_);

				items_.Previous.Next = newItem;
				items_.Previous = newItem;
			}

			count_++;
		}

		public void Clear()
		{
			items_ = null;
			offset_ = 0;
			count_ = 0;
		}

		public bool Contains(SignalStatePair item)
		{
			foreach (SignalStatePair pair in this)
			{
				// SignalStatePair does not override Equals, so this matches only the same
				// instance, not equal values.
				if (item.Equals(pair))
				{
					return true;
				}
			}
			return false;
		}

		public void CopyTo(SignalStatePair[] array, int arrayIndex)
		{
			int index = arrayIndex;

			foreach (SignalStatePair pair in this)
			{
				array[index++] = pair;
			}
		}

		/// <summary>
		/// The number of state pairs.
		/// </summary>
		public int Count
		{
			get
			{
				return count_;
			}
		}

		/// <summary>
		/// Gets a value indicating wether the state list is read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Removes a certain list item.
		/// </summary>
		public bool Remove(ListItem item)
		{
			// Unmake links, so we skip this item!
			item.Previous.Next = item.Next;
			item.Next.Previous = item.Previous;

			count_--;

			// Reassign starting point in case we would remove the same.
			if (item == items_)
			{
				// Removing the head makes its predecessor the new head, without touching offset_.
				items_ = (count_ == 0) ? null : item.Previous;
			}
			return true;
		}

		/// <summary>
		/// Removes the state pair.
		/// </summary>
		public bool Remove(SignalStatePair item)
		{
			if (items_ == null)
			{
				return false;
			}

			ListItem current = items_;

			for (int i = 0; i < count_; i++)
			{
				if (current.State.Equals(item))
				{
					current.Previous.Next = current.Next;
					current.Next.Previous = current.Previous;

					count_--;

					if (current == items_)
					{
						items_ = (count_ == 0) ? null : current.Previous;
					}
					return true;
				}

				current = current.Next;
			}

			return false;
		}

		#endregion

		#region Enumerable

		public IEnumerator<SignalStatePair> GetEnumerator()
		{
			if (items_ != null)
			{
				ListItem current = items_;

				do
				{
					yield return current.State;

					current = current.Next;
				}
				while (current != items_);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			if (items_ != null)
			{
				ListItem current = items_;

				do
				{
					yield return current.State;

					current = current.Next;
				}
				while (current != items_);
			}
		}

		#endregion

		/// <summary>
		/// Clone a statelist (a deep copy)
		/// </summary>
		public object Clone()
		{
			SignalStateList clone = new SignalStateList();

			foreach (SignalStatePair state in this)
			{
				clone.Add(new SignalStatePair(state.State, state.Time));
			}

			// Add already counted the items, so count_ keeps the same value; copying the offset
			// and cloning from the head lets Equals compare the clone as equal.
			clone.offset_ = offset_;
			clone.count_ = count_;

			return clone;
		}

		#region Members

		/// <summary>
		/// Head of the circular list and the item that holds the current point; null when the list
		/// is empty.
		/// </summary>
		private ListItem items_;
		private int offset_;
		private int count_;
		#endregion
	}
}
