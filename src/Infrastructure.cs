/*
 * Holds per-orientation lists of crosswalks and a left-hand-traffic flag. Crosswalks are grouped
 * by Orientation. A lookup either returns the whole read-only list or the first crosswalk whose
 * CrosswalkType flags cover the requested ones, and Reset empties both.
 */
using System;

using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	[Serializable]
	public class Crosswalk
	{
		private bool progressivePedestrians_;
		private CrosswalkType crosswalks_;

		public Crosswalk(bool progressivePedestrians, CrosswalkType crosswalks)
		{
			progressivePedestrians_ = progressivePedestrians;
			crosswalks_ = crosswalks;
		}

		public bool ProgressivePedestrians
		{
			get
			{
				return progressivePedestrians_;
			}
			set
			{
				progressivePedestrians_ = value;
			}
		}

		public CrosswalkType Crosswalks
		{
			get
			{
				return crosswalks_;
			}
			set
			{
				crosswalks_ = value;
			}
		}
	}

	[Serializable]
	public class Infrastructure
	{
		private bool isLeftHandTraffic_;

		private Dictionary<Orientation, List<Crosswalk>> crosswalks_ = new Dictionary<Orientation, List<Crosswalk>>();

		public Infrastructure()
		{
		}

		public void Reset()
		{
			isLeftHandTraffic_ = false;
			crosswalks_.Clear();
		}

		public bool IsLeftHandTraffic
		{
			get
			{
				return isLeftHandTraffic_;
			}
			set
			{
				isLeftHandTraffic_ = value;
			}
		}

		public void AddCrosswalk(Orientation orientation, Crosswalk crosswalk)
		{
			List<Crosswalk> list;
			// The list for an orientation is created with its first crosswalk, so orientations
			// never given one have no entry.
			if (!crosswalks_.TryGetValue(orientation, out list))
			{
				list = new List<Crosswalk>();
				crosswalks_.Add(orientation, list);
			}
			list.Add(crosswalk);
		}

		public ICollection<Crosswalk> GetCrosswalks(Orientation orientation)
		{
			List<Crosswalk> res;
			// Null, not an empty collection, when the orientation has no crosswalks; otherwise a
			// read-only view that still shows crosswalks added later.
			if (!crosswalks_.TryGetValue(orientation, out res))
			{
				return null;
			}
			return res.AsReadOnly();
		}

		public Crosswalk GetCrosswalk(Orientation orientation, CrosswalkType crosswalkType)
		{
			List<Crosswalk> list;
			if (crosswalks_.TryGetValue(orientation, out list))
			{
				foreach (Crosswalk cw in list)
				{
					// Needs all requested bits: a crosswalk with flags A|B matches a request for A
					// but not for A|C, and a request of 0 matches the first crosswalk in the list.
					if ((cw.Crosswalks & crosswalkType) == crosswalkType)
					{
						return cw;
					}
				}
			}
			return null;
		}
	}
}
