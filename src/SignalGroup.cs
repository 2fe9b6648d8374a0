/*
 * Models a signal group: its original id, minimum green and red times, per-display default
 * durations, orientation mappings and the EPICS demands attached to it. The start and end duration
 * queries walk a SignalStateSequence and take each state's length from the caller's
 * differingStates map first, then this group's defaultLengths_ overrides, then the state's own
 * DefaultDuration. EPICS demands are kept in one dictionary of all demands plus one per demand
 * type, all keyed by demand Id. AddEpicsDemand, RemoveEpicsDemand and RenameEpicsDemand keep these
 * dictionaries in step. Validate checks the id and each stage program's EPICS parameter for this
 * group.
 */
using System;

using System.Collections.Generic;
using System.Diagnostics;

namespace DRAVOLIA.Vision.Vissig
{
	[Serializable]
	[DebuggerDisplay("{id_} ({name_})")]
	public class SignalGroup : BaseObject
	{
		/// <summary>
		/// -1 marks a group created as new or by Clone; IsNew and HasChangedId compare against it.
		/// </summary>
		private int origId_;
		private int minGreen_;
		private int minRed_;
		private int partialNode_;
		/// <summary>
		/// Override lengths keyed by signal-state Display; a display without an entry falls back to
		/// the sequence's default.
		/// </summary>
		private Dictionary<int, int> defaultLengths_ = new Dictionary<int, int>();
		private int defaultSignalSequence_;
		/// <summary>
		/// At most one mapping per approach orientation; AddMapping replaces an existing one rather
		/// than adding a second.
		/// </summary>
		private Dictionary<Orientation, SignalGroupMapping> mappings_ = new Dictionary<Orientation,SignalGroupMapping>();

		// EPICS
		private bool underEpicsControl_;
		/// <summary>
		/// All demands by Id; the three typed dictionaries below index the same objects by type.
		/// SortedDictionary makes each Values collection enumerate in ascending Id.
		/// </summary>
		private SortedDictionary<int, EpicsBaseDemand> epicsDemands_ = new SortedDictionary<int, EpicsBaseDemand>();
		private SortedDictionary<int, EpicsITDemand> epicsITDemands_ = new SortedDictionary<int, EpicsITDemand>();
		private SortedDictionary<int, EpicsPTDemand> epicsPTDemands_ = new SortedDictionary<int, EpicsPTDemand>();
		private SortedDictionary<int, EpicsPedDemand> epicsPedDemands_ = new SortedDictionary<int, EpicsPedDemand>();
		/// <summary>
		/// One generator with a fixed seed is shared by all groups, so the same order of
		/// CreateDefaultMapping calls yields the same random mappings.
		/// </summary>
		static private Random randomizer = new Random(42);

		public SignalGroup(int id)
			: base(id)
		{
			// used when building from XML
			origId_ = id;
			// Groups start under EPICS control both when loaded and when created.
			underEpicsControl_ = true;
		}

		public SignalGroup(int id, bool isNew)
			: base(id)
		{
			origId_ = isNew == true ? -1 : id;

			// Default to be under epics control.

			underEpicsControl_ = true;
			
		}

		/// <summary>
		/// Create the default mapping for this signal group
		/// </summary>
		private void CreateDefaultMapping()
		{
			// Ids 1 to 6 get fixed car mappings and ids 11 to 14 get pedestrian mappings; every
			// other id gets a generated mapping. If the group already has a mapping for the chosen
			// orientation, Dictionary.Add throws.
			if ((Id > 0 && Id < 7) || (Id > 10 && Id < 15))
			{
				if (Id > 10 && Id < 15)
				{
					// Pedestrian crossings only
					CrosswalkType crosswalkType = CrosswalkType.InLinkInnerToOuter | CrosswalkType.OutLinkInnerToOuter | CrosswalkType.InLinkOuterToInner | CrosswalkType.OutLinkOuterToInner;
					// Id 11 gives orientation value 1, 12 gives 4, 13 gives 16 and 14 gives 64.
					Orientation orientation = (Orientation)(1 << (2 * (Id - 11)));
					mappings_.Add(orientation, new SignalGroupMapping(orientation, crosswalkType));
				}
				else
				{
					// Arms should not change !!!
					switch (Id)
					{
						case 1:		// North --> West
							mappings_.Add(Orientation.North, new SignalGroupMapping(Orientation.North, Orientation.West));
							break;
						case 2:		// North --> East/South
							mappings_.Add(Orientation.North, new SignalGroupMapping(Orientation.North, Orientation.East | Orientation.South));
							break;
						case 3:		// East --> North/South/West
							mappings_.Add(Orientation.East, new SignalGroupMapping(Orientation.East, Orientation.North | Orientation.South | Orientation.West));
							break;
						case 4:		// South --> East
							mappings_.Add(Orientation.South, new SignalGroupMapping(Orientation.South, Orientation.East));
							break;
						case 5:		// South --> North/West
							mappings_.Add(Orientation.South, new SignalGroupMapping(Orientation.South, Orientation.North | Orientation.West));
							break;
						case 6:		// West --> North/East/South
							mappings_.Add(Orientation.West, new SignalGroupMapping(Orientation.West, Orientation.North | Orientation.East | Orientation.South));
							break;
					}
				}
			}
			else
			{
				// Now you could argue that random mappings are not the way to go here, but we want a decent share of
				// conflicting signals being shown on screen (looks cooler and more challenging for the traffic controller :)

				// Set orientation based on id
				int shiftLeft = 2 * (Id % 4);
				// Id 7: 7 % 4 = 3, so shiftLeft is 6 and the orientation value is 64; ids 4 apart
				// share an orientation.
				Orientation orientation = (Orientation)(1 << shiftLeft);
				Orientation orientations = 0;

				// Sequences 4 and 6 get a pedestrian mapping with all crosswalk flags, including
				// the PuT island ones, instead of car targets.
				if (defaultSignalSequence_ != 4 && defaultSignalSequence_ != 6)
				{
					// Now determine one to three random orientations
					int arms = randomizer.Next(1, 4);

					// We should, however, generate at least one destination
					int i = 0;
					// Random.Next(1, 4) gives 1 to 3 draws, and the loop keeps drawing past that
					// until at least one target is set. A draw equal to shiftLeft is skipped but
					// still counts, and repeats collapse in the flag set. For example, with
					// shiftLeft 0, arms 3 and draws of shift 2, 2 and 4, the result is two
					// targets.
					while ((i < arms) || (orientations == 0))
					{
						int shiftRight = 2 * randomizer.Next(0, 4);

						// Arms are never the same as this orientation
						if (shiftRight != shiftLeft)
						{
							orientations |= (Orientation)(1 << shiftRight);
						}

						i++;
					}

					mappings_.Add(orientation, new SignalGroupMapping(orientation, orientations));
				}
				else
				{
					// PuT is always for pedestrians; this should be adapted to also provide for car targets
					CrosswalkType crosswalkType = CrosswalkType.InLinkInnerToOuter | CrosswalkType.PuTIslandInnerToOuter | CrosswalkType.OutLinkInnerToOuter | CrosswalkType.InLinkOuterToInner | CrosswalkType.PuTIslandOuterToInner | CrosswalkType.OutLinkOuterToInner;
					mappings_.Add(orientation, new SignalGroupMapping(orientation, crosswalkType));
				}
			}
		}

		/// <summary>
		/// Returns whether this signal group is a pedestrian crossing
		/// </summary>
		public bool IsPedestrianCrossing()
		{
			// True only when there is at least one mapping and none has car targets; a mapping
			// with both car and pedestrian targets makes it false.
			foreach (SignalGroupMapping mapping in mappings_.Values)
			{
				if (mapping.IsForCars)
				{
					return false;
				}
			}

			return (mappings_.Count > 0);
		}

		public bool IsNew
		{
			get
			{
				return origId_ == -1;
			}
		}

		public bool HasChangedId 
		{ 
			get 
			{ 
				// A new group, whose original id is -1, reports a changed id for any Id other than
				// -1.
				return origId_ != Id; 
			} 
		}

		public int OriginalId
		{
			get
			{
				return origId_;
			}
		}

		public int PartialNode
		{
			get
			{
				return partialNode_;
			}
			set
			{
				partialNode_ = value;
			}
		}

		public int DefaultSignalSequence
		{
			get
			{
				return defaultSignalSequence_;
			}
			set
			{
				defaultSignalSequence_ = value;
			}
		}

		public int MinGreen
		{
			get
			{
				return minGreen_;
			}
			set
			{
				minGreen_ = value;
			}
		}

		public int MinRed
		{
			get
			{
				return minRed_;
			}
			set
			{
				minRed_ = value;
			}
		}

		public void ChangeToExisting()
		{
			origId_ = Id;
		}

		public void AddMapping(SignalGroupMapping mapping)
		{
			if (mappings_.ContainsKey(mapping.Orientation))
			{
				mappings_[mapping.Orientation] = mapping;
			}
			else
			{
				mappings_.Add(mapping.Orientation, mapping);
			}
		}

		public ICollection<SignalGroupMapping> Mappings
		{
			get
			{
				// A live view, so later AddMapping calls show up in it.
				return mappings_.Values;
			}
		}

		public SignalGroupMapping GetMapping(Orientation orientation)
		{
			SignalGroupMapping mapping;
			if (!mappings_.TryGetValue(orientation, out mapping))
			{
				return null;
			}

			return mapping;
		}

		public IDictionary<int, int> DefaultDurations
		{
			get
			{
				return defaultLengths_;
			}
		}

		public int GetDefaultSignalStateLength(int state, int defaultLength)
		{
			int len;
			// Returns the override from defaultLengths_ if one is present, otherwise the caller's
			// defaultLength.
			if (!defaultLengths_.TryGetValue(state, out len))
			{
				return defaultLength;
			}

			return len;
		}

		/// <summary>
		/// Falls back through the sequence: the override first, then the state's DefaultDuration,
		/// then 0 when the sequence has no state with that display.
		/// </summary>
		public int GetDefaultSignalStateLength(int state, SignalStateSequence sequence)
		{
			int len;
			if (defaultLengths_.TryGetValue(state, out len))
			{
				return len;
			}

			SignalState stateObj = sequence.GetSignalState(state);
			if (stateObj != null)
			{
				return stateObj.DefaultDuration;
			}

			return 0;
		}

		/// <summary>
		/// A null length removes the override so the state falls back to defaults; a value adds or
		/// replaces the override.
		/// </summary>
		public void SetDefaultSignalStateLength(int state, int? length)
		{
			if (defaultLengths_.ContainsKey(state))
			{
				if (length != null)
				{
					defaultLengths_[state] = length.Value;
				}
				else
				{
					defaultLengths_.Remove(state);
				}
			}
			else
			{
				if (length != null)
				{
					defaultLengths_.Add(state, length.Value);
				}
			}
		}

		public void SetDefaultSignalStateLengths(SignalStateSequence sequence)
		{
			// Writes each state's current effective length back as an explicit override, so
			// afterwards every display in the sequence has an entry. For example, a state with
			// display 3, no override and DefaultDuration 5 gets entry 3 with value 5.
			foreach (SignalState state in sequence.SignalStates)
			{
				SetDefaultSignalStateLength(state.Display, GetDefaultSignalStateLength(state.Display, sequence));
			}
		}

		public int GetDefaultDurationGreen(SignalStateSequence sequence)
		{
			SignalState state = sequence.GetGreenState();
			if (state == null)
			{
				return 0;
			}

			return GetDefaultSignalStateLength(state.Display, state.DefaultDuration);
		}

		/// <summary>
		/// Adds the effective length of every state that is not closed in the enumeration
		/// GetSignalStates(false) returns, using this group's overrides but not differingStates.
		/// </summary>
		public int GetMinDurationGreen(SignalStateSequence sequence)
		{
			// Summing of durations of not-closed states!
			int len = 0;
			IEnumerator<SignalState> it = sequence.GetSignalStates(false);
			while (it.MoveNext())
			{
				if (!it.Current.IsClosed)
				{
					len += GetDefaultSignalStateLength(it.Current.Display, it.Current.DefaultDuration);
				}
			}
			return len;
		}

		public int GetDefaultDurationRed(SignalStateSequence sequence)
		{
			SignalState state = sequence.GetRedState();
			if (state == null)
			{
				return 0;
			}

			return GetDefaultSignalStateLength(state.Display, state.DefaultDuration);
		}

		/// <summary>
		/// Walks forward from the red state to the first open state, then restarts one state
		/// earlier and adds consecutive fixed-duration open states until one is closed or not
		/// fixed. Each length comes from differingStates first, then GetDefaultSignalStateLength.
		/// Returns 0 if the sequence lacks a green or red state.
		/// </summary>
		public int GetGreenDurationAtStart(SignalStateSequence sequence, IDictionary<int, int> differingStates)
		{
			if (sequence.GetGreenState() == null || sequence.GetRedState() == null)
			{
				return 0;
			}

			// Find first open state after red state
			IEnumerator<SignalState> it = sequence.GetSignalStates(true, false, sequence.GetRedState().Display);
			while (it.MoveNext() && it.Current.IsClosed) ;

			// Get previous state
			SignalState state = sequence.GetPreviousState(it.Current);

			// Get sum from start to here
			int len = 0;
			it = sequence.GetSignalStates(true, false, state.Display);
			while (it.MoveNext() && it.Current.IsFixedDuration && !it.Current.IsClosed)
			{
				int tmp;
				if (differingStates != null && differingStates.TryGetValue(it.Current.Display, out tmp))
				{
					len += tmp;
				}
				else
				{
					len += GetDefaultSignalStateLength(it.Current.Display, sequence);
				}
			}

			return len;
		}

		/// <summary>
		/// Sums the fixed-duration open states reached by walking forward from the green state,
		/// stopping at the first closed or variable one; lengths are chosen as in
		/// GetGreenDurationAtStart.
		/// </summary>
		public int GetGreenDurationAtEnd(SignalStateSequence sequence, IDictionary<int, int> differingStates)
		{
			if (sequence.GetGreenState() == null || sequence.GetRedState() == null)
			{
				return 0;
			}

			int len = 0;

			IEnumerator<SignalState> it = sequence.GetSignalStates(true, false, sequence.GetGreenState().Display);
			while (it.MoveNext() && it.Current.IsFixedDuration && !it.Current.IsClosed)
			{
				int tmp;
				if (differingStates != null && differingStates.TryGetValue(it.Current.Display, out tmp))
				{
					len += tmp;
				}
				else
				{
					len += GetDefaultSignalStateLength(it.Current.Display, sequence);
				}
			}

			return len;
		}

		/// <summary>
		/// Mirrors GetGreenDurationAtStart for the closed states after green. With
		/// includeMinDuration, the state where the walk stopped is added too if it is closed and
		/// not fixed, using this group's override or its DefaultDuration but not differingStates.
		/// For example, fixed closed states of 3 and 2 followed by a variable red state of length
		/// 10 give 5, or 15 with includeMinDuration.
		/// </summary>
		public int GetRedDurationAtStart(SignalStateSequence sequence, IDictionary<int, int> differingStates, bool includeMinDuration)
		{
			if (sequence.GetGreenState() == null || sequence.GetRedState() == null)
			{
				return 0;
			}

			// Find first closed state after green state
			IEnumerator<SignalState> it = sequence.GetSignalStates(true, false, sequence.GetGreenState().Display);
			while (it.MoveNext() && !it.Current.IsClosed) ;

			// Get previous state
			SignalState state = sequence.GetPreviousState(it.Current);

			// Get sum from start to here
			int len = 0;
			it = sequence.GetSignalStates(true, false, state.Display);
			while (it.MoveNext() && it.Current.IsFixedDuration && it.Current.IsClosed)
			{
				int tmp;
				if (differingStates != null && differingStates.TryGetValue(it.Current.Display, out tmp))
				{
					len += tmp;
				}
				else
				{
					len += GetDefaultSignalStateLength(it.Current.Display, sequence);
				}
			}

			// Optionally add minimum duration of first red state
			if (includeMinDuration && !it.Current.IsFixedDuration && it.Current.IsClosed)
			{
				len += GetDefaultSignalStateLength(it.Current.Display, it.Current.DefaultDuration);
			}

			return len;
		}



		/// <summary>
		/// Sums the fixed-duration closed states reached by walking forward from the red state,
		/// stopping at the first open or variable one.
		/// </summary>
		public int GetRedDurationAtEnd(SignalStateSequence sequence, IDictionary<int, int> differingStates)
		{
			if (sequence.GetGreenState() == null || sequence.GetRedState() == null)
			{
				return 0;
			}

			int len = 0;

			IEnumerator<SignalState> it = sequence.GetSignalStates(true, false, sequence.GetRedState().Display);
			while (it.MoveNext() && it.Current.IsFixedDuration && it.Current.IsClosed)
			{
				int tmp;
				if (differingStates != null && differingStates.TryGetValue(it.Current.Display, out tmp))
				{
					len += tmp;
				}
				else
				{
					len += GetDefaultSignalStateLength(it.Current.Display, sequence);
				}
			}
			return len;
		}

		public override object Clone()
		{
			SignalGroup copy = (SignalGroup)base.Clone();
			
			// A clone counts as new. Mappings and default lengths get new dictionaries holding the
			// same mapping objects and values. EPICS demands are cloned one by one and added
			// through AddEpicsDemand, so the all-demands and typed dictionaries are rebuilt
			// together.
			copy.origId_ = -1;
			copy.minGreen_ = minGreen_;
			copy.minRed_ = minRed_;
			copy.defaultSignalSequence_ = defaultSignalSequence_;

			copy.mappings_ = new Dictionary<Orientation,SignalGroupMapping>(mappings_.Count);
			foreach (KeyValuePair<Orientation, SignalGroupMapping> pair in mappings_)
			{
				copy.mappings_.Add(pair.Key, pair.Value);
			}

			copy.defaultLengths_ = new Dictionary<int, int>();
			foreach (KeyValuePair<int, int> pair in defaultLengths_)
			{
				copy.defaultLengths_.Add(pair.Key, pair.Value);
			}

			copy.epicsDemands_ = new SortedDictionary<int, EpicsBaseDemand>();
			copy.epicsITDemands_ = new SortedDictionary<int, EpicsITDemand>();
			copy.epicsPTDemands_ = new SortedDictionary<int, EpicsPTDemand>();
			copy.epicsPedDemands_ = new SortedDictionary<int, EpicsPedDemand>();
			foreach (KeyValuePair<int, EpicsBaseDemand> pair in epicsDemands_)
			{
				copy.AddEpicsDemand((EpicsBaseDemand)pair.Value.Clone());
			}

			return copy;
		}

		public bool UnderEpicsControl
		{
			get
			{
				return underEpicsControl_;
			}
			set
			{
				underEpicsControl_ = value;
			}
		}

		public ICollection<EpicsBaseDemand> EpicsDemands
		{
			get
			{
				return epicsDemands_.Values;
			}
		}

		public ICollection<EpicsITDemand> EpicsITDemands
		{
			get
			{
				return epicsITDemands_.Values;
			}
		}

		public ICollection<EpicsPTDemand> EpicsPTDemands
		{
			get
			{
				return epicsPTDemands_.Values;
			}
		}

		public ICollection<EpicsPedDemand> EpicsPedDemands
		{
			get
			{
				return epicsPedDemands_.Values;
			}
		}

		public EpicsBaseDemand GetEpicsDemand(int id)
		{
			EpicsBaseDemand epicsBaseDemand;
			if (!epicsDemands_.TryGetValue(id, out epicsBaseDemand))
			{
				return null;
			}

			return epicsBaseDemand;
		}

		/// <summary>
		/// Removes the demand from each typed dictionary its runtime type matches and from the
		/// all-demands one; a null demand or an absent Id is ignored.
		/// </summary>
		public void RemoveEpicsDemand(EpicsBaseDemand epicsBaseDemand)
		{
			if (epicsBaseDemand == null)
			{
				return;
			}

			if (epicsBaseDemand is EpicsITDemand)
			{
				epicsITDemands_.Remove(epicsBaseDemand.Id);
			}

			if (epicsBaseDemand is EpicsPTDemand)
			{
				epicsPTDemands_.Remove(epicsBaseDemand.Id);
			}

			if (epicsBaseDemand is EpicsPedDemand)
			{
				epicsPedDemands_.Remove(epicsBaseDemand.Id);
			}

			epicsDemands_.Remove(epicsBaseDemand.Id);
		}

		/// <summary>
		/// Adds the demand to the all-demands dictionary and to each typed dictionary its type
		/// matches. SortedDictionary.Add throws on an Id already present, and a null demand is
		/// ignored.
		/// </summary>
		public void AddEpicsDemand(EpicsBaseDemand epicsBaseDemand)
		{
			if (epicsBaseDemand == null)
			{
				return;
			}

			if (epicsBaseDemand is EpicsITDemand)
			{
				epicsITDemands_.Add(epicsBaseDemand.Id, (EpicsITDemand)epicsBaseDemand);
			}

			if (epicsBaseDemand is EpicsPTDemand)
			{
				epicsPTDemands_.Add(epicsBaseDemand.Id, (EpicsPTDemand)epicsBaseDemand);
			}

			if (epicsBaseDemand is EpicsPedDemand)
			{
				epicsPedDemands_.Add(epicsBaseDemand.Id, (EpicsPedDemand)epicsBaseDemand);
			}

			epicsDemands_.Add(epicsBaseDemand.Id, epicsBaseDemand);
		}

		/// <summary>
		/// Returns the id the demand ends up with: oldId if there is no such demand or newId is
		/// already taken (including newId equal to oldId), otherwise newId. The demand is removed,
		/// renumbered and re-added because every dictionary is keyed by Id. For example, renaming 3
		/// to 5 while 5 exists returns 3 and changes nothing.
		/// </summary>
		public int RenameEpicsDemand(int oldId, int newId)
		{
			EpicsBaseDemand epicsBaseDemand = GetEpicsDemand(oldId);
			if (epicsBaseDemand == null || epicsDemands_.ContainsKey(newId))
			{
				return oldId;
			}

			RemoveEpicsDemand(epicsBaseDemand);
			epicsBaseDemand.Id = newId;
			AddEpicsDemand(epicsBaseDemand);

			return newId;
		}

		public bool Validate(out string errorText, out List<int> columnIndices, SignalControl signalControl, bool isEpicsMode)
		{
			columnIndices = new List<int>();
			errorText = null;
			bool ret = true;

			// Outside EPICS mode nothing is checked and the result is true with a null errorText.
			if (isEpicsMode)
			{
				// 255 passes and 256 fails; the message refers to OCIT.
				if (Id > 255)
				{
					AddErrorLine(Translator.DoBalanceTranslation("The signal-group id must be <= 255 according to OCIT."), ref errorText);
					ret = false;
				}

				// stageProgramId is the 0-based position of the stage program in StagePrograms(),
				// passed on so its parameter's Validate can report where the error is.
				int stageProgramId = 0;
				foreach (StageProgram stageProgram in signalControl.StagePrograms())
				{
					EpicsSignalGroupParameter epicsParameter = stageProgram.GetEpicsSignalGroupParameter(Id);
					// Stage programs without a parameter for this group's Id are skipped.
					if (epicsParameter != null)
					{
						if (!epicsParameter.Validate(ref errorText, ref columnIndices, this, stageProgramId))
						{
							ret = false;
						}
					}

					stageProgramId++;
				}
			}
			
			return ret;
		}
	}
}
