/*
 * Stores the intergreen items for pairs of signal groups and uses them to check signal state
 * timings. AddItem keeps at most one item per (clearing, entering) pair by replacing any older
 * one, GetItem looks a pair up, and Validate requires every pair to have its reverse.
 * CheckReserves removes from a reserve interval list each span in which a clearing group is open,
 * widened by the pair's intergreen times and split across the cycle boundary when cyclic.
 * CheckIntergreens intersects the green times of two group programs that were computed with those
 * intergreen times.
 */
namespace DRAVOLIA.Vision.Vissig
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;

    [Serializable]
    [DebuggerDisplay("{id_} ({name_})")]
    public class IntergreenMatrix : BaseObject
    {
        /// <summary>
        /// Insertion order is kept, and Equals compares items position by position, so two matrices
        /// holding the same items in another order are unequal.
        /// </summary>
        private List<IntergreenItem> items_ = new List<IntergreenItem>();

        public IntergreenMatrix( int id )
            : base(id)
        {
        }

        public override bool Equals( object obj )
        {
            // The base comparison runs first, and the cast below is reached only when it succeeds.
            bool result = base.Equals(obj);
            if ( !result )
            {
                return false;
            }

            IntergreenMatrix other = (IntergreenMatrix) obj;
            IEnumerator<IntergreenItem> itemEnum = items_.GetEnumerator();
            IEnumerator<IntergreenItem> otherEnum = other.Items.GetEnumerator();
            // Walks both lists in step and stops at the first mismatch or when either list runs
            // out; the count check afterwards rejects a list that is a prefix of the other, e.g.
            // [a,b] against [a,b,c].
            while ( result && itemEnum.MoveNext() && otherEnum.MoveNext() )
            {
                result &= ( itemEnum.Current.Equals(otherEnum.Current) );
            }
            return result && items_.Count == other.items_.Count;
        }

        public override int GetHashCode()
        {
            // Only the base part contributes to the hash; the items are left out.
            return base.GetHashCode();
        }

        public ReadOnlyCollection<IntergreenItem> Items
        {
            // Returns a read-only wrapper over the live list, so callers see later additions but
            // cannot add or remove through it.
            get { return items_.AsReadOnly(); }
        }

        public void AddItem( IntergreenItem item )
        {
            // Replacing keeps one item per (clearing, entering) pair, and the new item is
            // appended, so a replaced pair moves to the end of Items.
            IntergreenItem oldItem = GetItem(item.ClearingSg, item.EnteringSg);

            if ( oldItem != null )
            {
                RemoveItem( oldItem );
            }

            items_.Add( item );
        }

        public void RemoveItem( IntergreenItem item )
        {
            // List.Remove matches by Equals, so it removes the first item equal in all three
            // fields, not necessarily the same instance; if none matches, nothing changes.
            items_.Remove( item );
        }

        public IntergreenItem GetItem( int clearingSg, int enteringSg )
        {
            // Returns the first item for the pair, or null if there is none.
            return items_.Find( delegate(IntergreenItem item)
            {
                return item.EnteringSg == enteringSg && item.ClearingSg == clearingSg;
            });
        }

        public bool Validate()
        {
            // For each item (clearing c, entering e), the reverse item (clearing e, entering c)
            // must exist; an empty matrix validates as true.
            foreach ( IntergreenItem item in items_ )
            {
                IntergreenItem otherItem = GetItem(item.EnteringSg, item.ClearingSg);
                if ( otherItem == null )
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Removes from reserves every span in which the clearing group shows a non-closed state,
        /// starting clearingTime before the span and ending enteringTime after it; times come from
        /// walking the circular state list from -Offset.
        /// </summary>
        public void CheckReserves( int clearingId, int enteringId, SignalStateSequence clearingSequence, SignalStateList clearingStates, int cycleTime, bool isCycle, IntervalList reserves )
        {
            // No intergreen required for signal group with static active state
            if (clearingStates.Count == 0)
            {
                return;
            }

            int clearingTime = 0;
            int enteringTime = 0;
            // When enteringId is -1, the lookups are skipped and both margins stay 0.
            if ( enteringId != -1 )
            {
                // item1 has enteringId as its clearing group and gives the margin before the open
                // span; item2 has clearingId as its clearing group and gives the margin after it.
                // If neither direction has an item, nothing is removed.
                IntergreenItem item1 = GetItem( enteringId, clearingId );
                IntergreenItem item2 = GetItem( clearingId, enteringId );
                if ( item1 == null && item2 == null )
                {
                    return;
                }
                clearingTime = ( item1 == null ? 0 : item1.Time );
                enteringTime = ( item2 == null ? 0 : item2.Time );
            }

            // A permanent green sequence empties the reserves completely.
            if ( clearingSequence.IsPermanentGreenSequence() )
            {
                reserves.Clear();
                return;
            }

            // Times start at minus the list's offset, so each item's start time is shifted by that
            // offset.
            int time = -clearingStates.Offset;
            SignalStateList.ListItem item = clearingStates.FirstItem;
            int clearingBegin  = Int32.MaxValue;
            SignalStateList.ListItem clearingItem = null;
            bool loopCondition = true;

            // If the first item is already open and has a non-zero duration, an open span is under
            // way at the start. In a cycle it may have begun near the end of the list, so the loop
            // walks backwards over open items, subtracting their durations. Example: offset 0,
            // last items open for 5 and 3 after a closed one, so clearingBegin is -8.
            if ( !clearingSequence.GetSignalState(item.State.State).IsClosed && item.State.Time != 0 )
            {
                clearingBegin = time;
                clearingItem  = item;
                if ( isCycle )
                {
                    item = item.Previous;
                    while (item != clearingStates.FirstItem)
                    {
                        if (clearingSequence.GetSignalState(item.State.State).IsClosed)
                        {
                            break;
                        }
                        time -= item.State.Time;
                        item = item.Previous;
                    }
                    clearingBegin = time;
                    // clearingItem marks the item where the open span began, and the main loop
                    // uses it as a stop mark.
                    clearingItem = item.Next;
                    time = -clearingStates.Offset;
                    item = clearingStates.FirstItem;
                }
            }

            // Forward pass: the first open state after a closed one records the span's begin, and
            // the next closed state ends the span and triggers the removal below.
            do
            {
                if ( clearingSequence.GetSignalState(item.State.State).IsClosed )
                {
                    if ( clearingBegin != Int32.MaxValue )
                    {
                        int begin = clearingBegin - clearingTime;
                        int end   = time + enteringTime;
                        // Wrapping at the start. Example: cycleTime 90, begin -11, end 20 removes
                        // [0,20] and [79,90].
                        if ( begin < 0 && isCycle )
                        {
                            reserves.Remove(new IntervalItem(0, end));
                            reserves.Remove(new IntervalItem(cycleTime + begin, cycleTime));
                        }
                        else if ( end > cycleTime && isCycle )
                        {
                            reserves.Remove(new IntervalItem(0, end - cycleTime));
                            reserves.Remove(new IntervalItem(begin, cycleTime));
                        }
                        else
                        {
                            // Non-cyclic, or fully inside the cycle: one interval.
                            reserves.Remove(new IntervalItem(begin, end));
                        }
                        // Clearing the marker lets the next open state start a new span.
                        clearingBegin = Int32.MaxValue;
                        clearingItem  = null;
                    }
                }
                else
                {
                    if (clearingBegin == Int32.MaxValue)
                    {
                        clearingBegin = time;
                        clearingItem  = item;
                    }
                }

                time += item.State.Time; 
                item = item.Next;
                // After one full pass, the loop ends unless the program is cyclic and a span is
                // still open; it then continues around the list until the closing state is found
                // or the item that began the span is reached again.
                if (item == clearingStates.FirstItem)
                {
                    loopCondition = false;
                }

            } while ( loopCondition || ( isCycle && ( clearingBegin != Int32.MaxValue && clearingItem != item ) ));
        }

        /// <summary>
        /// Returns null when neither direction has an intergreen item or when either program yields
        /// no green times; otherwise returns the intersection of both green-time lists. Each
        /// program receives the two intergreen times in the opposite order from the other.
        /// </summary>
        public IntervalList CheckIntergreens( BaseSignalGroupProgram program, SignalStateSequence sequence, BaseSignalGroupProgram otherProgram, SignalStateSequence otherSequence, int cycleTime )
        {
            int sgId1 = program.Id;
            int sgId2 = otherProgram.Id;

            // item1 has sgId2 as its clearing group and sgId1 as its entering group; item2 is the
            // reverse.
            IntergreenItem item1 = GetItem( sgId2, sgId1 );
            IntergreenItem item2 = GetItem( sgId1, sgId2 );
            if ( item1 == null && item2 == null )
            {
                return null;
            }
            int intergreen1 = ( item1 == null ? 0 : item1.Time );
            int intergreen2 = ( item2 == null ? 0 : item2.Time );

            IntervalList intervals1 = program.GetGreenTimes( sequence, intergreen1, intergreen2 );
            IntervalList intervals2 = otherProgram.GetGreenTimes( otherSequence, intergreen2, intergreen1 );

            if ( intervals1 != null && intervals2 != null )
            {
                return intervals1.Intersect( intervals2 );
            }

            return null;
        }

        private SignalStateList.ListItem CheckClearing( List<IntervalItem> conflicts, int cycleTime, int intergreenTime, SignalStatePair clearingState, ref int enteringBegin, int clearingBegin, int clearingEnd, SignalStateSequence enteringSequence, int enteringId, SignalStateList.ListItem enteringItem, bool inFront )
        {
            SignalStateList.ListItem firstItem = enteringItem;
            int conflictBegin = -1;
            int conflictEnd   = -1;
            SignalStateList.ListItem conflictItem = null;
            do
            {
                SignalStatePair enteringState = enteringItem.State;
                int enteringEnd = enteringBegin + enteringState.Time;

                if ( !enteringSequence.GetSignalState(enteringState.State).IsClosed )
                {
                    if ( conflictBegin == -1 )
                    {
                        conflictBegin = enteringBegin;
                        conflictItem = enteringItem;
                    }
                    conflictEnd = enteringEnd;
                }
                else if ( conflictBegin != -1 )
                {
                    if ( conflictBegin < clearingEnd + intergreenTime && conflictEnd > clearingBegin + (clearingEnd - clearingBegin)/2 )
                    {
                        int duration = intergreenTime - conflictBegin + clearingEnd;
                        int begin    = ( inFront ? conflictBegin : clearingEnd - duration ) % cycleTime;
                        conflicts.Add( new IntervalItem( begin, begin + (duration % cycleTime) ) );
                        conflictBegin  = -1;
                    }
                    if ( clearingEnd < conflictEnd )
                    {
                        enteringBegin  = conflictBegin;
                        enteringItem   = conflictItem;
                        break;
                    }
                }
                enteringBegin = enteringEnd;
                enteringItem = enteringItem.Next;
            } while ( enteringBegin < clearingEnd + intergreenTime );
            if ( conflictBegin != - 1 )
            {
                if ( conflictBegin < clearingEnd + intergreenTime && conflictEnd > clearingBegin + (clearingEnd - clearingBegin)/2 )
                {
                    int duration = intergreenTime - conflictBegin + clearingEnd;
                    int begin    = ( inFront ? conflictBegin : clearingEnd - duration ) % cycleTime;
                    conflicts.Add( new IntervalItem( begin, begin + (duration % cycleTime) ) );
                    conflictBegin  = -1;
                }
                if ( clearingEnd < conflictEnd )
                {
                    enteringBegin  = conflictBegin;
                    enteringItem   = conflictItem;
                }
            }
            else
            {
                firstItem = enteringItem;
                do
                {
                    SignalStatePair enteringState = enteringItem.State;
                    int enteringEnd = enteringBegin + enteringState.Time;

                    if ( !enteringSequence.GetSignalState(enteringState.State).IsClosed )
                    {
                        break;
                    }
                    enteringItem  = enteringItem.Next;
                    enteringBegin = enteringEnd;
                } while ( firstItem != enteringItem );
                enteringBegin  = conflictBegin;
                enteringItem   = conflictItem;
            }
            return enteringItem;
        }

        public override object  Clone()
        {
	        IntergreenMatrix result = (IntergreenMatrix)base.Clone();
            // A new list plus a clone of each item give the copy items of its own, so editing them
            // leaves this matrix unchanged.
            result.items_ = new List<IntergreenItem>();
            foreach ( IntergreenItem item in items_ )
            {
                result.items_.Add( (IntergreenItem) item.Clone() );
            }
            return result;
        }
    }
}
