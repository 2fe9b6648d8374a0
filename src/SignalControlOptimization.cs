using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// This class represents the simulation result of a signal control optimization.
    /// </summary>
    public class SimulationResult
    {
        /// <summary>
        /// The corresponding maximum vehicle count.
        /// </summary>
        private int vehicleCount_;

        /// <summary>
        /// Caclulated fitness of the simulation result. 
        /// </summary>
        private double fitness_;

        /// <summary>
        /// Fitness is fixed here; VehicleCount stays 0 until set.
        /// </summary>
        public SimulationResult(double fitness)
        {
            fitness_ = fitness;
        }

        /// <summary>
        /// The vehicleCount.
        /// </summary>
        public int VehicleCount
        {
            get
            {
                return vehicleCount_;
            }
            set
            {
                vehicleCount_ = value;
            }
        }

        /// <summary>
        /// The fitness.
        /// </summary>
        public double Fitness
        {
            get
            {
                return fitness_;
            }
        }
    }   

    /// <summary>
    /// This class represents the signal control optimization.
    /// </summary>
    public class SignalControlOptimization
    {
        #region Private Fields
        /// <summary>
        /// The current signal program Id.
        /// </summary>
        private int signalProgramId_;

        /// <summary>
        /// Indicates if further optimization should be performed.
        /// </summary>
        private bool continueOptimization_;

        /// <summary>
        /// The clustering quality.
        /// </summary>
        private double quality_;

        /// <summary>
        /// The number of simulation steps (per simulation).
        /// </summary>
        private int steps_;

        /// <summary>
        /// A dictionary of simulation results.
        /// </summary>
        private Dictionary<int, SimulationResult> simulationResults_ = new Dictionary<int, SimulationResult>();

        #endregion

        #region Class Methods
        /// <summary>
        /// default ctor.
        /// </summary>
        public SignalControlOptimization() 
        {    
        }

        /// <summary>
        /// Adds a simulation result.
        /// </summary>
        /// <param name="signalGroupId">The id of the signal group.</param>
        /// <param name="fitness">The fitness of the corresponding signal equence.</param>
        public void AddSimulationResult(int signalGroupId, double fitness)
        {
            // Dictionary.Add throws ArgumentException if the signal group already has a result;
            // remove it first to replace it.
            simulationResults_.Add(signalGroupId, new SimulationResult(fitness));
        }

        /// <summary>
        /// Returns the simulation result of a given signal group.
        /// </summary>
        /// <param name="signalGroupId">The id of the signal group.</param>
        /// <returns>The simulation result, if any. Otherwise "null".</returns>
        public SimulationResult GetSimulationResult(int signalGroupId)
        {
            SimulationResult result;

            if (!simulationResults_.TryGetValue(signalGroupId, out result))
            {
                return null;
            }
            return result;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Property for accessing the signal program id.
        /// </summary>
        public int SignalProgramId
        {
            get { return signalProgramId_; }
            set { signalProgramId_ = value; }
        }

        /// <summary>
        /// Property for accessing the number of simulation steps.
        /// </summary>
        public int Steps
        {
            get { return steps_; }
            set { steps_ = value; }
        }

        /// <summary>
        /// Property for accessing the simulation results.
        /// </summary>
        public IDictionary<int, SimulationResult> SimulationResults
        {
            // Returns the dictionary itself, so callers can add or remove results directly.
            get { return simulationResults_;  }
        }

        /// <summary>
        /// Property for accessing the continue optimization flag.
        /// </summary>
        public bool ContinueOptimization
        {
            get { return continueOptimization_; }
            set { continueOptimization_ = value; }
        }

        /// <summary>
        /// Property for accessing the clustering quality.
        /// </summary>
        public double Quality
        {
            get { return quality_; }
            set { quality_ = value; }
        }

        #endregion
    }

    /// <summary>
    /// This class provides data that is required for the signal program optimization.
    /// </summary>
    public class SaturationData
    {
        #region Private Fields

        /// <summary>
        /// The link group id.
        /// </summary>
        private int lgId_;

        /// <summary>
        /// The signal group id.
        /// </summary>
        private int sgId_;

        /// <summary>
        /// The start time of the interval.
        /// </summary>
        private int start_;

        /// <summary>
        /// The end time of the interval.
        /// </summary>
        private int end_;

        /// <summary>
        /// The saturation value.
        /// </summary>
        private double saturation_;

        #endregion

        /// <summary>
        /// Constructs a new SaturationData object.
        /// </summary>
        /// <param name="lgId">The link group id.</param>
        /// <param name="sgId">The signal group id.</param>
        /// <param name="start">The start time of the interval.</param>
        /// <param name="end">The end time of the interval.</param>
        /// <param name="saturation">The saturation value.</param>
        public SaturationData(int lgId, int sgId, double start, double end, double saturation)
        {
            lgId_ = lgId;
            sgId_ = sgId;

            // Seconds to milliseconds, truncated toward zero: 12.5 becomes 12500 and 0.0009
            // becomes 0.
            start_ = (int)(start * 1000);
            end_ = (int)(end * 1000);
            saturation_ = saturation;
        }

        #region Properties

        /// <summary>
        /// Property accessing the link group id.
        /// </summary>
        public int LgId
        {
            get
            {
                return lgId_;
            }
        }

        /// <summary>
        /// Property accessing the signal group id.
        /// </summary>
        public int SgId
        {
            get
            {
                return sgId_;
            }
        }

        /// <summary>
        /// Property accessing the start time of the interval.
        /// </summary>
        public int Start
        {
            get
            {
                return start_;
            }
        }

        /// <summary>
        /// Property accessing the end time of the interval.
        /// </summary>
        public int End
        {
            get
            {
                return end_;
            }
        }

        /// <summary>
        /// Property accessing the saturation value.
        /// </summary>
        public double Saturation
        {
            get
            {
                return saturation_;
            }
        }

        #endregion
    }

    /// <summary>
    /// This class provides data that is required for the signal program optimization.
    /// </summary>
    public class VolumeData
    {
        #region Private Fields

        /// <summary>
        /// The link group id.
        /// </summary>
        private int lgId_;

        /// <summary>
        /// The signal group ids.
        /// </summary>
        private List<int> sgIds_;   

        /// <summary>
        /// The volume.
        /// </summary>
        private double volume_;

        #endregion

        /// <summary>
        /// Constructs a new VolumeData object.
        /// </summary>
        /// <param name="lgId">The link group id.</param>
        /// <param name="sgIds">The signal group ids.</param>
        /// <param name="volume">The volume.</param>
        public VolumeData(int lgId, List<int> sgIds, double volume)
        {
            lgId_ = lgId;
            // The list is kept by reference; AddVolumeData passes a private copy so no caller's
            // list is shared.
            sgIds_ = sgIds;
            volume_ = volume;
        }

        #region Properties
        /// <summary>
        /// Property accessing the link group id.
        /// </summary>
        public int LgId
        {
            get
            {
                return lgId_;
            }
        }

        /// <summary>
        /// Property accessing the collection of sgIds.
        /// </summary>
        public ICollection<int> SgIds
        {
            get
            {
                // A read-only view over the live list; RemoveSgId changes show through it.
                return sgIds_.AsReadOnly();
            }
        }

        /// <summary>
        /// Property accessing the volume.
        /// </summary>
        public double Volume
        {
            get
            {
                return volume_;
            }
        }
        #endregion

        #region Class Methods
        /// <summary>
        /// Removes a given signal group id.
        /// </summary>
        /// <param name="sgId">The id to be removed.</param>
        public void RemoveSgId(int sgId)
        {
            // List.Remove drops only the first occurrence; ids are unique when the object comes
            // from AddVolumeData.
            sgIds_.Remove(sgId);
        }
        #endregion
    }

    /// <summary>
    /// Common data of both optimizer inputs: a cycle time plus saturation and volume records.
    /// </summary>
    public abstract class BaseSignalControlOptimizationData
    {
        #region Private Fields

        /// <summary>
        /// The cycle time.
        /// </summary>
        private int cycleTime_;

        /// <summary>
        /// The saturation data.
        /// </summary>
        private List<SaturationData> saturationData_ = new List<SaturationData>();

        /// <summary>
        /// The volume data.
        /// </summary>
        private List<VolumeData> volumeData_ = new List<VolumeData>();
        #endregion

        #region Class Methods
        /// <summary>
        /// Resets the signal control optimization data.
        /// </summary>
        public virtual void ResetSignalControlOptimizationData()
        {
            // Overrides must call this to clear the shared data as well.
            cycleTime_ = 0;
            saturationData_.Clear();
            volumeData_.Clear();
        }

        /// <summary>
        /// Resets the saturation data.
        /// </summary>
        public void ResetSaturationData()
        {
            // Cycle time and volume data are kept.
            saturationData_.Clear();
        }

        /// <summary>
        /// Returns a saturation value.
        /// </summary>
        /// <param name="lgId">The link group id.</param>
        /// <param name="sgId">The signal group id.</param>
        /// <param name="start">The starting time.</param>
        /// <param name="end">The ending time.</param>
        /// <returns>The saturation value, if any. Otherwise "-1.0".</returns>
        public double GetSaturationValue (int lgId, int sgId, double start, double end)
        {
            // Converted the same way as in SaturationData, so entries match on whole milliseconds;
            // intervals that truncate to the same milliseconds find the same entry.
            int startTime = (int)(start * 1000);
            int endTime = (int)(end * 1000);
            foreach(SaturationData data in saturationData_)
            {
                if (data.LgId == lgId && data.SgId == sgId &&
                    data.Start == startTime && data.End == endTime)
                {
                    return data.Saturation;
                }
            }
            // -1.0 marks a missing entry; callers test for a negative result.
            return -1.0;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Property accessing the cycle time. 
        /// </summary>
        public int CycleTime
        {
            get
            {
                return cycleTime_;
            }
            set
            {
                cycleTime_ = value;
            }
        }
        
        /// <summary>
        /// Property accessing the saturation data.
        /// </summary>
        public ICollection<SaturationData> SaturationData
        {
            get
            {
                // Read-only wrapper over the live list; it reflects later additions and clears.
                return saturationData_.AsReadOnly();
            }
        }

        /// <summary>
        /// Property accessing the volume data.
        /// </summary>
        public ICollection<VolumeData> VolumeData
        {
            get
            {
                return volumeData_.AsReadOnly();
            }
        }        
        #endregion

        public void AddVolumeData(int lgId, List<int> sgIds, double volume)
        {
            // Copy with duplicates removed, keeping first-occurrence order, e.g. [3, 1, 3] becomes
            // [3, 1]; a null list throws NullReferenceException.
            List<int> myList = new List<int>();
            foreach(int sgId in sgIds)
            {
                if (!myList.Contains(sgId))
                    myList.Add(sgId);
            }

            VolumeData volumeData = new VolumeData(lgId, myList, volume);
            volumeData_.Add(volumeData);
        }

        /// <summary>
		/// Adds a saturation data object to the signal control optimization data.
		/// </summary>
		/// <param name="lgId">The link group id.</param>
        /// <param name="sgId">The signal group id.</param>
        /// <param name="start">The start time of the interval.</param>
        /// <param name="end">The end time of the interval.</param>
        /// <param name="saturation">The saturation value.</param>
		public void AddSaturationData(int lgId, int sgId, double start, double end, double saturation)
        {
			// The first entry for a key wins; a later call for the same link group, signal group
			// and interval is ignored. A stored negative saturation reads as missing here.
			double existingSat = GetSaturationValue(lgId, sgId, start, end);
			if (existingSat < 0.0)
			{
				SaturationData data = new SaturationData(lgId, sgId, start, end, saturation);
				saturationData_.Add(data);		
			}
        }
    }

    /// <summary>
    /// This class provides the data required for signal program optimization.
    /// </summary>
    public class SignalControlOptimizationData : BaseSignalControlOptimizationData
    {
         #region Private Fields

        /// <summary>
        /// The signal program id to validate.
        /// </summary>
        private int signalProgramId_;       

        /// <summary>
        /// The min cycle time.
        /// </summary>
        private int minCycleTime_;

        /// <summary>
        /// The min stage durations of the signal control.
        /// </summary>
        private Dictionary<int, int> minStageDurations_ = new Dictionary<int, int>();

        #endregion    

        #region Properties
        /// <summary>
        /// Property accessing the signal program id. 
        /// </summary>
        public int SignalProgramId
        {
            get
            {
                return signalProgramId_;
            }
            set
            {
                signalProgramId_ = value;
            }
        }

        /// <summary>
        /// Property accessing the min cycle time. 
        /// </summary>
        public int MinCycleTime
        {
            get
            {
                return minCycleTime_;
            }
            set
            {
                minCycleTime_ = value;
            }
        }

        /// <summary>
        /// Property accessing the min stage duration. 
        /// </summary>
        public Dictionary<int, int> MinStageDurations
        {
            get
            {
                // The dictionary itself, not a copy; changes by callers affect this object.
                return minStageDurations_;
            }
        }
        #endregion

        #region Class Methods
        /// <summary>
        /// Adds min stage durations.
        /// </summary>
        /// <param name="minStageDurations">The durations to add.</param>
        public void AddMinStageDurations (Dictionary<int, int> minStageDurations)
        {
          // Replaces rather than merges: earlier entries are dropped and the caller's dictionary
          // is then shared with this object.
          minStageDurations_ = minStageDurations;
        }
        #endregion

	}	
}
