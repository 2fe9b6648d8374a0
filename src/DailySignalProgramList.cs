using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// This class provides a list that specifies the signal program to be used at a certain time of day.
	/// </summary>
	[Serializable()]
	[DebuggerDisplay("{id_} ({name_})")]
	public class DailySignalProgramList : BaseObject
	{
		/// <summary>
		/// A sorted dictionary containing the daily signal program list items.
		/// </summary>
		private SortedDictionary<int, DailySignalProgramListItem> dailySignalProgramListItems_ = new SortedDictionary<int, DailySignalProgramListItem>();
		
		/// <summary>
		/// Constructs a new daily signal program list.
		/// </summary>
		/// <param name="id">
		/// The unique id of the daily signal program list.
		/// </param>
		public DailySignalProgramList(int id) : base(id)
		{
		}
		
		/// <summary>
		/// See <see cref="BaseObject.Clone">BaseObject.Clone</see>.
		/// </summary>
		public override object Clone()
		{
			DailySignalProgramList result = (DailySignalProgramList)base.Clone();
			
			result.dailySignalProgramListItems_ = new SortedDictionary<int, DailySignalProgramListItem>();
			foreach(KeyValuePair<int, DailySignalProgramListItem> pair in dailySignalProgramListItems_)
			{
				result.dailySignalProgramListItems_.Add(pair.Key, new DailySignalProgramListItem(pair.Value.Time, pair.Value.SignalProgramID));				
			}

			return result;
		}
				
		/// <summary>
		/// A list of all daily signal program list items.
		/// </summary>
		public ICollection<DailySignalProgramListItem> DailySignalProgramListItems
		{
			get { return dailySignalProgramListItems_.Values; }
		}
		
		/// <summary>
		/// Returns the initial offset of the signal program list (e.g. when starting VisVAP in the middle of the day).
		/// I.e. the period of time required to synchronize the signal control simulation.
		/// </summary>
		/// <param name="dayTime">The day time at which the simulation is started.</param>
		/// <param name="signalControl">The corresponding signal control.</param>
		/// <returns>The initial offset of resetting simulation time in milliseconds.</returns>
		public int GetInitialOffset(int dayTime, SignalControl signalControl)
		{
			int result = 0;

            if (GetSignalProgramOfDayTime(dayTime) != 0)
            {
                SignalGroupBasedSignalProgram previousSignalProgram = null;
            	int previousTime = 0;
                bool isFirstPass = true;
                foreach (DailySignalProgramListItem item in dailySignalProgramListItems_.Values)
                {
                    if (isFirstPass)
                    {
                        previousTime = item.Time;
                        previousSignalProgram = signalControl.GetSignalProgram(item.SignalProgramID);
                        if (previousSignalProgram != null)
                            result = previousSignalProgram.Offset;
				        isFirstPass = false;
                        if (dayTime >= item.Time)
						   continue;
						else
                            break;
                    }
                    else if (dayTime < item.Time)
                        break;
                    
                    if (previousSignalProgram == null)
                    {
                        result = 0;
                    }
                    else
                    {
                        int subCycle = (item.Time - previousTime - result) % previousSignalProgram.CycleTime;
                        result = previousSignalProgram.SwitchPoint - subCycle;
						if (result < 0)
							result = previousSignalProgram.CycleTime + result;
                    }
                    previousSignalProgram = signalControl.GetSignalProgram(item.SignalProgramID);
                    if (previousSignalProgram != null)
                        result += previousSignalProgram.CycleTime - previousSignalProgram.SwitchPoint;
                    
                    previousTime = item.Time;                   
                }
            	if (previousSignalProgram != null)
            	    result = ((dayTime - previousTime - result) % previousSignalProgram.CycleTime);	
			}

			return result;
		}

		/// <summary>
		/// This methods finds a free slot for daily signal program list items.
		/// </summary>
		/// <returns>
		/// A free time between 0 and 86400000 (exclusive).
		/// </returns>
		public int GetNextFreeTime()
		{
			int result = 0;

			if (dailySignalProgramListItems_.Count > 0)
			{	
				foreach(int time in dailySignalProgramListItems_.Keys)
				{
					result = time;
				}

				result += 3600000;
				if (result > 86400000)
				{
					result = 900000;
					int i = 0;
					int maxI = 24 * 4;
					while (ContainsTime(result))
					{
						result = result + 900000;
						i++;
						if (i > 96)
						{
							result = 60000;
							i = 0;
							maxI = 19 * 60;
						}
						if (i > maxI)
						{
							throw new ArgumentOutOfRangeException(Translator.Translate("No free time found."));
						}
					}
					i = 0;
					while (ContainsTime(result) && i < 24*60)
					{
						result = result + 60000;
						i++;
					}
				}
			}

			return result;
		}
			
		/// <summary>
		/// Returns the id of the signal program to be used at a given time of day.
		/// </summary>
		/// <param name="dayTime">The time of day, start time in milliseconds.</param>
		/// <returns>The id of the assigned signal program, or 0 if the time of day is not considered.</returns>
		public int GetSignalProgramOfDayTime(int dayTime)
		{
			int startTime = 0;
			foreach (int endTime in dailySignalProgramListItems_.Keys)
			{
				if (dayTime >= startTime && dayTime < endTime)
				{
					break;
				}
				startTime = endTime;
			}
			DailySignalProgramListItem item;
			if (!dailySignalProgramListItems_.TryGetValue(startTime, out item))
			{
				return 0;
			}
			return item.SignalProgramID;
		}

		/// <summary>
		/// Returns an item from the daily signal program list.
		/// </summary>
		/// <param name="time">The time (key).</param>
		/// <returns>The value (item), if any. Otherwise null.</returns>
		public DailySignalProgramListItem GetItem(int time)
		{
			DailySignalProgramListItem result;

			if (!dailySignalProgramListItems_.TryGetValue(time, out result))
			{
				return null;
			}

			return result;
		}

		/// <summary>
		/// Adds a new item to the daily signal program list.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>The item, if the time phase was free. Otherwise null if a phase already exists.</returns>
		public DailySignalProgramListItem AddItem(DailySignalProgramListItem item)
		{
			if (dailySignalProgramListItems_.ContainsKey(item.Time))
			{
				return null;
			}
			dailySignalProgramListItems_.Add(item.Time, item);
			
			return item;
		}

        /// <summary>
        /// This method removes an item from the daily signal program list.
        /// </summary>
        /// <param name="time">The time of the item to be removed.</param>
        public void RemoveItem(int time)
        {
            if (!dailySignalProgramListItems_.ContainsKey(time))
            {
                return;
            }
            dailySignalProgramListItems_.Remove(time);
        }

		/// <summary>
		/// Returns true if the daily signal program list contains the given time key.
		/// </summary>
		/// <param name="time">The key to be tested.</param>
		/// <returns>True if the daily signal program list contains the given key. Otherwise false.</returns>
		public bool ContainsTime(int time)
		{
			return dailySignalProgramListItems_.ContainsKey(time);
		}
		
		/// <summary>
		/// This method removes all items corresponding to a given signal program.
		/// </summary>
		/// <param name="id">The id of the signal program to be removed.</param>
		/// <returns>The collection of removed daily signal program list items.</returns>
		public ICollection<DailySignalProgramListItem> RemoveSignalPrograms(int id)
		{
			List<DailySignalProgramListItem> result = new List<DailySignalProgramListItem>();
			foreach(DailySignalProgramListItem item in dailySignalProgramListItems_.Values)
			{
				if (item.SignalProgramID == id)
				{
					DailySignalProgramListItem newDailySignalProgramListItem = new DailySignalProgramListItem(item.Time, item.SignalProgramID);
					result.Add(newDailySignalProgramListItem);
					item.SignalProgramID = 0;
				}
			}
			return result;
		}
		
		/// <summary>
		/// This method adds list of daily signal program list items to the current list
		/// </summary>
		/// <param name="dailySignalProgramListItems">The daily signal program list items to be added.</param>
		public void AddSignalPrograms(ICollection<DailySignalProgramListItem> dailySignalProgramListItems)
		{
			foreach (DailySignalProgramListItem item in dailySignalProgramListItems)
			{
				RemoveItem(item.Time);
				AddItem(item);
			}
		}

		/// <summary>
		/// This method checks, for a given signal group, if the turn from the previous signal state to the 
		/// current signal state is valid.
		/// </summary>
		/// <param name="configuration">The configuration containing the signal state sequences.</param>
		/// <param name="previousProgram">The previous signal program.</param>
		/// <param name="currentProgram">The current signal program.</param>
		/// <param name="signalGroupId">The signal group id.</param>
		/// <param name="minimalDuration">The minimal duration.</param>
		/// <returns>An error message if the switching is invalid.
		/// Otherwise an empty string is returned.
		/// </returns>
		private string GetErrorMessageIfSwitchingIsInvalid(Configuration configuration,
		                                                SignalGroupBasedSignalProgram previousProgram,
		                                                SignalGroupBasedSignalProgram currentProgram,
		                                                int signalGroupId,
		                                                int minimalDuration)
		{
			string result = string.Empty;

			BaseSignalGroupProgram previousSignalGroupProgram = previousProgram.GetSignalGroupProgram(signalGroupId);
			BaseSignalGroupProgram currentSignalGroupProgram = currentProgram.GetSignalGroupProgram(signalGroupId);
			if (previousSignalGroupProgram == null || currentSignalGroupProgram == null)
			{
				return result;
			}
			
			SignalStateSequence previousSignalStateSequence = configuration.GetSignalStateSequence(previousSignalGroupProgram.SignalSequence);
			SignalStateSequence currentSignalStateSequence = configuration.GetSignalStateSequence(currentSignalGroupProgram.SignalSequence);
			
			int previousTime = previousProgram.SwitchPoint == 0 ? previousProgram.CycleTime - minimalDuration : previousProgram.SwitchPoint - minimalDuration;
			int previousId  = previousSignalGroupProgram.GetStateAt(previousSignalStateSequence, previousTime);
			int currentId = currentSignalGroupProgram.GetStateAt(currentSignalStateSequence, currentProgram.SwitchPoint);
			if (previousId != currentId)
			{
				SignalStateDefinition previousSignalState = configuration.GetSignalStateDefinition(previousId);
				SignalStateDefinition currentSignalState = configuration.GetSignalStateDefinition(currentId);
				string previousName = (previousSignalState == null)? "undefined" : previousSignalState.Name;
				string currentName = (currentSignalState == null) ? "undefined" : currentSignalState.Name;
				double previousSwitchingTime = previousProgram.SwitchPoint / 1000.0;
				double currentSwitchingTime = currentProgram.SwitchPoint / 1000.0;
				result = String.Format(Translator.Translate("The signal state of signal group {3} must not change when switching from signal program {0} to signal program {5}. Signal program {0} shows signal state '{2}' before the switching time (second {1}), whereas signal program {5} shows signal state '{4}' at the switching time (second {6}).") + "\n",
				                       previousProgram.Id, previousSwitchingTime, Translator.Translate(previousName), signalGroupId, Translator.Translate(currentName), currentProgram.Id, currentSwitchingTime);
			}
			
			return result;
		}
		
		/// <summary>
		/// This method validates a daily signal program list.
		/// </summary>
		/// <param name="signalControl">The signal control to which the given daily signal program list belongs.</param>
		/// <param name="configuration">The configuration of the current signal control simulation.</param>
		/// <returns>True if the daily signal program list is valid. Otherwise false.</returns>
		public bool Validate(SignalControl signalControl, Configuration configuration)
		{
			DailySignalProgramListItem previousItem = null;
			bool result = true;
			
			foreach(DailySignalProgramListItem item in dailySignalProgramListItems_.Values)
			{
				item.ErrorMessage = null;
				if (previousItem != null)
				{
					SignalGroupBasedSignalProgram previousProgram = signalControl.GetSignalProgram(previousItem.SignalProgramID);
					SignalGroupBasedSignalProgram currentProgram = signalControl.GetSignalProgram(item.SignalProgramID);
					if (previousProgram != null && currentProgram != null)
					{
						//Check for each signal group
						foreach(SignalGroup signalGroup in signalControl.SignalGroups)
						{
							string errorMessage = GetErrorMessageIfSwitchingIsInvalid(configuration, previousProgram, currentProgram, signalGroup.Id, signalControl.MinimalDuration);
						
							if (errorMessage.Length > 0)
							{
								item.ErrorMessage += errorMessage;
								result = false;
							}
						}
					}
				}
				
				previousItem = item;
			}
			return result;
		}

		/// <summary>
		/// Returns true if the "daily signal program list" is valid.
		/// </summary>
		public bool IsValid
		{
			get
			{
				foreach(DailySignalProgramListItem item in dailySignalProgramListItems_.Values)
				{
					if (!item.IsValid)
					{
						return false;
					}
				}
				return true;
			}
		}
	}
}
