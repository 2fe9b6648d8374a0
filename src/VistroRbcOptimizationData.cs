using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// This class represents the signal group specific Vistro data.
    /// </summary>
    public class VistroSgData
    {
        /// <summary>
        /// Constructor of the class.
        /// </summary>
        /// <param name="sgId">Signal group ID.</param>
        /// <param name="minGreen">Minimum green [s].</param>
        /// <param name="maxGreen">Maximum green [s].</param>
        /// <param name="amber">Amber time [s].</param>
        /// <param name="allRed">All red [s].</param>
        /// <param name="walk">Walk time [s].</param>
        /// <param name="pedClear">Pedestrian Clearance [s].</param>
        /// <param name="delayedVehGreen">Delayed vehicle green [s].</param>
        public VistroSgData(int sgId, double minGreen, double maxGreen, double amber, double allRed, double walk, double pedClear, double delayedVehGreen)
        {
            SgId = sgId;
            MinGreen = minGreen;
            MaxGreen = maxGreen;
            Amber = amber;
            AllRed = allRed;
            Walk = walk;
            PedClear = pedClear;
            // Splits start at 0 and are filled in by SetSplitsForSG; AddSgData for the same id
            // creates a new object and so resets them.
            Splits = 0;
            DelayedVehGreen = delayedVehGreen;
        }
        /// <summary>
        /// The signal group ID.
        /// </summary>
        public int SgId
        {
            get;
        }
        /// <summary>
        /// The minimum green [s].
        /// </summary>
        public double MinGreen
        {
            get;
        }
        /// <summary>
        /// The maximum green [s].
        /// </summary>
        public double MaxGreen
        {
            get;
        }
        /// <summary>
        /// The amber time [s].
        /// </summary>
        public double Amber
        {
            get;
        }
        /// <summary>
        /// The all red [s].
        /// </summary>
        public double AllRed
        {
            get;
        }
        /// <summary>
        /// The walk time [s].
        /// </summary>
        public double Walk
        {
            get;
        }
        /// <summary>
        /// The pedestrian Clearance [s].
        /// </summary>
        public double PedClear
        {
            get;
        }
        /// <summary>
        /// The delayed vehicle green [s].
        /// </summary>
        public double DelayedVehGreen
        {
            get;
        }
        /// <summary>
        /// The splits (green + amber + allred) [s].
        /// </summary>
        public double Splits
        {
            get;
            set;
        }

        /// <summary>
        /// Methode to get the fixed switching times (first green, lost times, additional signal changes).
        /// </summary>
        /// <returns>Fixed times.</returns>
        public double GetFixedTimes()
        {
            // Example: amber 3, all red 1 and delayed vehicle green 2 give 6 s.
            return Amber + AllRed + DelayedVehGreen;
        }

        /// <summary>
        /// Methode to get the effective minimum green.
        /// </summary>
        /// <returns>Effective minimum green.</returns>
        public double GetEffectiveMinGreen()
        {
            // Green must cover walk plus pedestrian clearance beyond the fixed times. Example: min
            // green 5, walk 7, ped clear 10, fixed 6 gives max(5, 11) = 11 s.
            return Math.Max(MinGreen, Walk + PedClear - GetFixedTimes());
        }
    }

    /// <summary>
    /// An immutable record of the start time difference from signal group SgId1 to SgId2.
    /// </summary>
    public class VistroSgRelation
    {
        public VistroSgRelation(int sgId1, int sgId2, double diff)
        {
            sgId1_ = sgId1;
            sgId2_ = sgId2;
            diff_ = diff;
        }

        /// <summary>
        /// The first signal group id.
        /// </summary>
        public int SgId1
        {
            get { return sgId1_;  }
        }

        /// <summary>
        /// The second signal group id.
        /// </summary>
        public int SgId2
        {
            get { return sgId2_; }
        }

        /// <summary>
        /// The time difference between starting time signal group 1 to start signal group 2.
        /// </summary>
        public double Diff
        {
            get { return diff_; }
        }

        /// <summary>
        /// The first signal group id.
        /// </summary>
        private int sgId1_;

        /// <summary>
        /// The second signal group id.
        /// </summary>
        private int sgId2_;

        /// <summary>
        /// The time differenve between the start of signal group 1 to the start of signal group 2.
        /// </summary>
        private double diff_;

    }

    /// <summary>
    /// This class represents the overlap specific Vistro data.
    /// </summary>
    public class VistroOverlapData
    {
        public VistroOverlapData(int ovlId)
        {
            ovlId_ = ovlId;
        }

        /// <summary>
        /// The overlap ID.
        /// </summary>
        public int OvlId
        {
            get { return ovlId_; }
        }

        /// <summary>
        /// The list of signal groups belonging to this overlap.
        /// </summary>
        public List<int> SgIds
        {
            // Returns the live list, so callers can change the members directly.
            get { return sgIds_; }
        }

        /// <summary>
        /// Methode to add a signal group ID to the overlap data
        /// </summary>
        /// <param name="sgId">Signal group ID.</param>
        public void AddSgId(int sgId)
        {
            // Duplicates are not checked.
            sgIds_.Add(sgId);
        }

        /// <summary>
        /// The overlap id.
        /// </summary>
        private int ovlId_;

        /// <summary>
        /// The signal group ids belonging to the overlap.
        /// </summary>
        private List<int> sgIds_ = new List<int>();
    }

    /// <summary>
    /// This class provides the data needed by the Vistro RBC optimizer.
    /// </summary>
    public class VistroRbcOptimizationData : BaseSignalControlOptimizationData
    {
        #region Private Fields

        /// <summary>
        /// Maximum supported number of rings;
        /// </summary>
        private const int maxRing_ = 4;

        /// <summary>
        /// Maximum supported number of positions per ring;
        /// </summary>
        private const int maxPos_ = 16;

        /// <summary>
        /// List of signal group allocations.
        /// </summary>
        private List<VistroSgData> signalgroupData_ = new List<VistroSgData>();

        /// <summary>
        /// List of overlap allocations.
        /// </summary>
        private List<VistroOverlapData> overlapData_ = new List<VistroOverlapData>();

        /// <summary>
        /// List of relations between signal groups.
        /// </summary>
        private List<VistroSgRelation> signalgroupRelations_ = new List<VistroSgRelation>();

        /// <summary>
        /// List of signal groups assigned to each position.
        /// </summary>
        private List<int> ring1_ = new List<int>();
        /// <summary>
        /// Each ring list has maxPos_ + 1 entries: indices 0 to maxPos_ - 1 hold the signal group
        /// at each position (0 = empty), and index maxPos_ is set to 1 once the ring has a signal
        /// group, which GetNumRings reads.
        /// </summary>
        private List<int> ring2_ = new List<int>();
        private List<int> ring3_ = new List<int>();
        private List<int> ring4_ = new List<int>();
        /// <summary>
        /// barrier_[i] true means a barrier after position i; index maxPos_ is never set.
        /// </summary>
        private List<bool> barrier_ = new List<bool>();
        /// <summary>
        /// -1 until CalculateBarrierAreas has run.
        /// </summary>
        private int numRings_ = -1;
        private int numBarriers_ = -1;
        private int lastBarrierPos_ = -1;
        /// <summary>
        /// Start position of each barrier area, ending with one past the last used position.
        /// </summary>
        private List<int> barrierStartPos_ = new List<int>();
        
        #endregion

        #region Class Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public VistroRbcOptimizationData()
        {
            // Using <= creates the extra flag slot at index maxPos_.
            for (int i = 0; i <= maxPos_; i++)
            {
                ring1_.Add(0);
                ring2_.Add(0);
                ring3_.Add(0);
                ring4_.Add(0);
                barrier_.Add(false);
            }
        }

        public int NumRings
        {
            get { return numRings_; }
        }

        public int NumBarriers
        {
            get { return numBarriers_; }
        }

        /// <summary>
        /// Property accessing the signalgroup data.
        /// </summary>
        public ICollection<VistroSgData> SignalgroupData
        {
            get
            {
                return signalgroupData_.AsReadOnly();
            }
        }

        /// <summary>
        /// Property accessing the overlap data.
        /// </summary>
        public ICollection<VistroOverlapData> OverlapData
        {
            get
            {
                return overlapData_.AsReadOnly();
            }
        }

        /// <summary>
        /// Methode to add minimum/maximum green, amber, allred, walk and pedClear to a signal group.
        /// </summary>
        /// <param name="sgId">Signal group ID.</param>
        /// <param name="minGreen">Minimum green [s].</param>
        /// <param name="maxGreen">Maximum green [s].</param>
        /// <param name="amber">Amber time [s].</param>
        /// <param name="allRed">All red [s].</param>
        /// <param name="walk">Walk time [s].</param>
        /// <param name="pedClear">Pedestrian Clearance [s].</param>
        public void AddSgData(int sgId, double minGreen, double maxGreen, 
            double amber, double allRed, double walk, double pedClear)
        {
            AddSgData(sgId, minGreen, maxGreen, amber, allRed, walk, pedClear, 0);
        }

        /// <summary>
        /// Methode to add minimum/maximum green, amber, allred, walk and pedClear to a signal group.
        /// </summary>
        /// <param name="sgId">Signal group ID.</param>
        /// <param name="minGreen">Minimum green [s].</param>
        /// <param name="maxGreen">Maximum green [s].</param>
        /// <param name="amber">Amber time [s].</param>
        /// <param name="allRed">All red [s].</param>
        /// <param name="walk">Walk time [s].</param>
        /// <param name="pedClear">Pedestrian Clearance [s].</param>
        /// <param name="delayedVehGreen">Delayed vehicle start [s].</param>
        public void AddSgData(int sgId, double minGreen, double maxGreen,
            double amber, double allRed, double walk, double pedClear, double delayedVehGreen)
        {
            VistroSgData data = null;
            foreach (VistroSgData sgData in signalgroupData_)
            {
                if (sgData.SgId == sgId)
                {
                    data = sgData;
                }
            }
            if (data != null)
            {
                // Replaces any earlier data for the id; the new object goes to the end of the list
                // with Splits 0.
                signalgroupData_.Remove(data);
            }
            data = new VistroSgData(sgId, minGreen, maxGreen, amber, allRed, walk, pedClear, delayedVehGreen);
            signalgroupData_.Add(data);
        }

        public void AddSgRelation(int sgId1, int sgId2, double diff)
        {
            VistroSgRelation relation = null;
            foreach (VistroSgRelation sgRelation in signalgroupRelations_)
            {
                // Match on the ordered pair, so (1, 2) and (2, 1) are kept as separate relations.
                if (sgRelation.SgId1 == sgId1 && sgRelation.SgId2 == sgId2)
                {
                    relation = sgRelation;
                }
            }
            if (relation != null)
            {
                signalgroupRelations_.Remove(relation);
            }
            relation = new VistroSgRelation(sgId1, sgId2, diff);
            signalgroupRelations_.Add(relation);
        }

        /// <summary>
        /// Methode to add a (new) overlap data object.
        /// </summary>
        /// <param name="ovlId">Overlap ID.</param>
        public void AddOverlapData(int ovlId)
        {
            // No check for an existing id; with duplicates AddOverlapSg adds to each of them and
            // GetOverlapSgs returns the first.
            VistroOverlapData data = new VistroOverlapData(ovlId); 
            overlapData_.Add(data);
        }

        /// <summary>
        /// Methode to add a signal group ID to an existing overlap data object.
        /// </summary>
        /// <param name="ovlId">Overlap ID.</param>
        /// <param name="sgId">Signal group ID.</param>
        public void AddOverlapSg(int ovlId, int sgId)
        {
            // An unknown overlap id is ignored.
            foreach (VistroOverlapData ovlData in overlapData_)
            {
                if (ovlData.OvlId == ovlId)
                {
                    ovlData.AddSgId(sgId);
                }
            }
        }

        /// <summary>
        /// Sets a signal group at the given position
        /// </summary>
        /// <param name="sgNo">Signal group number</param>
        /// <param name="pos">Serial number position</param>
        /// <param name="ring">Ring</param>
        public void SetSgAtPosInRing(int sgNo, int pos, int ring)
        {
            // Out-of-range input is ignored without error; pos stays below maxPos_ so the used
            // flag cannot be overwritten.
            if (ring < 1 || ring > maxRing_ || pos < 0 || pos >= maxPos_)
            {
               return;
            }
            switch (ring)
            {
                    case 1:
                        ring1_[pos] = sgNo;
                        // The used flag is only set here; assigning 0 later does not clear it,
                        // only ResetSignalControlOptimizationData does.
                        if (sgNo != 0)
                        {
                            ring1_[maxPos_] = 1;
                        }
                        break;

                    case 2:
                        ring2_[pos] = sgNo;
                        if (sgNo != 0)
                        {
                            ring2_[maxPos_] = 1;
                        }
                        break;

                    case 3:
                        ring3_[pos] = sgNo;
                        if (sgNo != 0)
                        {
                            ring3_[maxPos_] = 1;
                        }
                        break;

                    case 4:
                        ring4_[pos] = sgNo;
                        if (sgNo != 0)
                        {
                            ring4_[maxPos_] = 1;
                        }
                        break;

                    default: return;
            }
       }
        /// <summary>
        /// Methode to set a barrier at the given position.
        /// </summary>
        /// <param name="pos">Serial number position</param>
        /// <param name="isActive">true, if there is a barrier at the given position</param>
        public void SetBarrierAtPos(int pos, bool isActive)
        {
            // Out-of-range positions are ignored without error, keeping the slot at maxPos_
            // untouched.
            if (pos < 0 || pos >= maxPos_)
            {
                return;
            }
            barrier_[pos] = isActive;
        }

        /// <summary>
        /// Methode to get the last barrier position.
        /// </summary>
        /// <returns>Last barrier position.</returns>
        private  int GetLastBarrierPos()
        {
            int lastBarrierPos = 0;
            for (int pos = 0; pos < maxPos_; pos++)
            {
                // Only positive ids count; with nothing assigned the result is 0.
                if (ring1_[pos] > 0 || ring2_[pos] > 0 || ring3_[pos] > 0 || ring4_[pos] > 0)
                {
                    lastBarrierPos = pos;
                }
            }
            return lastBarrierPos;
        }

        /// <summary>
        /// Methode to get the number of rings.
        /// </summary>
        /// <returns>Number of rings.</returns>
        private int GetNumRings()
        {
            // Rings count as filled from ring 1 upward; the first ring without its flag ends the
            // count, e.g. flags on rings 1, 2 and 4 give 2.
            if (ring2_[maxPos_] == 0)
            {
                return 1;
            }
            if (ring3_[maxPos_] == 0)
            {
                return 2;
            }
            if (ring4_[maxPos_] == 0)
            {
                return 3;
            }
            return 4;
        }

        /// <summary>
        /// Methode to calculate the barrier areas.
        /// </summary>
        public void CalculateBarrierAreas()
        {
            // Run after all positions and barriers are set and before GetSgIdsInRingAndBarrier,
            // NumRings or NumBarriers are used; ResetSignalControlOptimizationData does not
            // recompute these.
            lastBarrierPos_ = GetLastBarrierPos();
            numRings_ = GetNumRings();

            barrierStartPos_.Clear();
            barrierStartPos_.Add(0);
            // Example: last used position 7 with barriers at 3 and 7 gives starts [0, 4, 8] and
            // two areas, 0-3 and 4-7; a barrier at or after the last used position adds no area.
            for (int i = 0; i < lastBarrierPos_; i++)
            {
                if (barrier_[i])
                {
                    barrierStartPos_.Add(i + 1);
                }
            }
            barrierStartPos_.Add(lastBarrierPos_ + 1);
            numBarriers_ = barrierStartPos_.Count - 1;
        }


        /// <summary>
        /// Methode to get the list of signal groups belonging to a given barrier in a given ring.
        /// </summary>
        /// <param name="ring">Ring</param>
        /// <param name="barrier">Barrier</param>
        /// <returns>List of signal group IDs.</returns>
        public List<int> GetSgIdsInRingAndBarrier(int ring, int barrier)
        {
            List<int> sgIds = new List<int> ();
            // barrier is 0-based; before CalculateBarrierAreas numBarriers_ is -1, so every call
            // returns an empty list.
            if (ring < 1 || ring > 4 || barrier < 0 || barrier >= numBarriers_)
            {
                return sgIds;
            }
            switch (ring)
            {
                case 1:
                    // Empty positions (0) are skipped, so the list holds the signal groups in
                    // position order.
                    for (int pos = barrierStartPos_[barrier]; pos < barrierStartPos_[barrier + 1]; pos++)
                    {
                        if (ring1_[pos] != 0)
                        {
                            sgIds.Add(ring1_[pos]);
                        }
                    }
                    break;
                case 2:
                    for (int pos = barrierStartPos_[barrier]; pos < barrierStartPos_[barrier + 1]; pos++)
                    {
                        if (ring2_[pos] != 0)
                        {
                            sgIds.Add(ring2_[pos]);
                        }
                    }
                    break;
                case 3:
                    for (int pos = barrierStartPos_[barrier]; pos < barrierStartPos_[barrier + 1]; pos++)
                    {
                        if (ring3_[pos] != 0)
                        {
                            sgIds.Add(ring3_[pos]);
                        }
                    }
                    break;
                case 4:
                    for (int pos = barrierStartPos_[barrier]; pos < barrierStartPos_[barrier + 1]; pos++)
                    {
                        if (ring4_[pos] != 0)
                        {
                            sgIds.Add(ring4_[pos]);
                        }
                    }
                    break;
            }
            return sgIds;
        }
        /// <summary>
        /// Methode to get the effective minimum green for the given signal group.
        /// </summary>
        /// <param name="sgId">Signal group ID.</param>
        /// <returns>Effective minimum green.</returns>
        public double GetEffectiveMinGreen(int sgId)
        {
            foreach (VistroSgData sgData in signalgroupData_)
            {
               if (sgData.SgId == sgId)
               {
                   return sgData.GetEffectiveMinGreen();
               }
            }
            // An unknown id gives 0, the same as a real value of 0.
            return 0;
        }

        /// <summary>
        /// Methode to get the fixed switching times (first green, lost times, additional signal changes) for the given signal group.
        /// </summary>
        /// <param name="sgId">Signal group ID.</param>
        /// <returns>Fixed switching time.</returns>
        public double GetFixedTimesForSG(int sgId)
        {
            foreach (VistroSgData sgData in signalgroupData_)
            {
               if (sgData.SgId == sgId)
               {
                   return sgData.GetFixedTimes();
               }
            }
            return 0;
        }

        /// <summary>
        /// Methode to get the green time for the given signal group.
        /// </summary>
        /// <param name="sgId">Signal group ID.</param>
        /// <returns>Green time.</returns>
        public double GetGreenForSG(int sgId)
        {
            foreach (VistroSgData sgData in signalgroupData_)
            {
               if (sgData.SgId == sgId)
               {
                   // Splits 30 and fixed times 6 give 24 s; before splits are set this is minus
                   // the fixed times.
                   return sgData.Splits - sgData.GetFixedTimes();
               }
            }
            return 0;
        }

        /// <summary>
        /// Methode to get the splits (green + amber + allred) for the given signal group.
        /// </summary>
        /// <param name="sgId">Signal group ID.</param>
        /// <returns>Splits.</returns>
        public int GetSplitsForSG(int sgId)
        {
            foreach (VistroSgData sgData in signalgroupData_)
            {
                if (sgData.SgId == sgId)
                {
                    // Math.Round uses banker's rounding: 30.5 gives 30, 31.5 gives 32.
                    return (int)Math.Round(sgData.Splits);
                }
            }
            return 0;
        }

        /// <summary>
        /// Methode to set the splits (green + amber + allred) for the given signal group.
        /// </summary>
        /// <param name="sgId">Signal group ID.</param>
        /// <param name="splits">Splits.</param>
        public void SetSplitsForSG(int sgId, double splits)
        {
            foreach (VistroSgData sgData in signalgroupData_)
            {
                if (sgData.SgId == sgId)
                {
                    // No clamping to min or max green; an unknown id is ignored.
                    sgData.Splits = splits;
                }
            }
        }

        /// <summary>
        /// Methode to get a list of all signal group belonging to a given overlap.
        /// </summary>
        /// <param name="ovlId">Overlap ID.</param>
        /// <returns>List of signal groups.</returns>
        public List<int> GetOverlapSgs(int ovlId)
        {
            foreach (VistroOverlapData ovlData in overlapData_)
            {
                if (ovlData.OvlId == ovlId)
                {
                    // The live list for a known id, but a new empty list for an unknown one, so
                    // additions to that are lost.
                    return ovlData.SgIds;
                }
            }
            return new List<int>();
        }

        /// <summary>
        /// Resets the signal control optimization data.
        /// </summary>
        public override void ResetSignalControlOptimizationData()
        {
            base.ResetSignalControlOptimizationData();
            signalgroupData_.Clear();
            overlapData_.Clear();
            signalgroupRelations_.Clear();
            // Resets the flag slot at maxPos_ as well; the lists keep their length. Barrier areas
            // and NumRings/NumBarriers keep their last calculated values.
            for (int i = 0; i <= maxPos_; i++)
            {
                ring1_[i] = 0;
                ring2_[i] = 0;
                ring3_[i] = 0;
                ring4_[i] = 0;
                barrier_[i] = false;
            }
        }

        /// <summary>
        /// Property accessing the signalgroup relations.
        /// </summary>
        public ICollection<VistroSgRelation> VistroSgRelations
        {
            get
            {
                return signalgroupRelations_.AsReadOnly();
            }
        }

        #endregion        
    }

}
