using System;
using System.Collections;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// A list of time intervals [Begin, End) in milliseconds (e.g. green times, reserves,
	/// conflicts), with set operations: removing (subtracting) intervals and intersecting lists.
	/// </summary>
	[Serializable]
	public class IntervalList : IEnumerable<IntervalItem>
	{
		#region Public functions

		/// <summary>
		/// Appends an interval.
		/// </summary>
		public void Add(IntervalItem item)
		{
			items_.Add(item);
		}

		/// <summary>
		/// Removes all intervals.
		/// </summary>
		public void Clear()
		{
			items_.Clear();
		}

		/// <summary>
		/// Removes the time of <paramref name="interval"/> from the list: intervals lying within it
		/// are removed, intervals overlapping it are shortened or split.
		/// </summary>
		public void Remove(IntervalItem interval)
		{
			if (interval.Begin >= interval.End)
			{
				return;
			}

			List<IntervalItem> result = new List<IntervalItem>();

			foreach (IntervalItem item in items_)
			{
				if (item.Begin < interval.End && interval.Begin < item.End)
				{
					if (item.Begin < interval.Begin)
					{
						result.Add(new IntervalItem(item.Begin, interval.Begin));
					}
					if (interval.End < item.End)
					{
						result.Add(new IntervalItem(interval.End, item.End));
					}
				}
				else
				{
					result.Add(item);
				}
			}

			items_ = result;
		}

		/// <summary>
		/// Removes the time of every interval of <paramref name="intervals"/> from the list.
		/// </summary>
		public void RemoveRange(IntervalList intervals)
		{
			foreach (IntervalItem interval in intervals.items_)
			{
				Remove(interval);
			}
		}

		/// <summary>
		/// Gets the time common to this list and <paramref name="other"/>: each non-empty overlap
		/// of an interval of this list with an interval of the other list.
		/// </summary>
		/// <returns>A new list of the overlaps.</returns>
		public IntervalList Intersect(IntervalList other)
		{
			IntervalList result = new IntervalList();

			foreach (IntervalItem item in items_)
			{
				foreach (IntervalItem otherItem in other.items_)
				{
					int begin = Math.Max(item.Begin, otherItem.Begin);
					int end = Math.Min(item.End, otherItem.End);

					if (begin < end)
					{
						result.Add(new IntervalItem(begin, end));
					}
				}
			}

			return result;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The number of intervals.
		/// </summary>
		public int Count
		{
			get
			{
				return items_.Count;
			}
		}

		/// <summary>
		/// Gets the interval at <paramref name="index"/>.
		/// </summary>
		public IntervalItem this[int index]
		{
			get
			{
				return items_[index];
			}
		}

		#endregion

		#region Enumerable

		/// <summary>
		/// Enumerates the intervals.
		/// </summary>
		public IEnumerator<IntervalItem> GetEnumerator()
		{
			return items_.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items_.GetEnumerator();
		}

		#endregion

		#region Members

		private List<IntervalItem> items_ = new List<IntervalItem>();

		#endregion
	}
}
