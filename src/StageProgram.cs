/*
 * Holds a stage-based signal program: an ordered list of interstages, each a SignalStatePair of
 * interstage program id and start time within the cycle, from which the per-signal-group programs
 * are rebuilt, plus parameter tables per stage, signal group and interstage and a set of active
 * interstage ids. Editing methods shift, stretch and lay out interstage start times, then call
 * Initialize so the signal group programs are re-derived and validated. HasIntergreenViolations
 * drives the cycle-time search in CreateBaseProgram. A second strand walks the graph of active
 * interstages between stages to collect stage cycles (CalculateCompleteEpicsCycles);
 * GetTooShortCycles and GetPossiblyIntergreenViolatingCycles then examine those cycles, the latter
 * on clones, so the cycle lists must be computed before either is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVOLIA.Vision.Vissig {
    /// <summary>
    /// Groups a collection of signal groups defining the functution of the traffic
    /// signals under this program.
    /// </summary>
    public class StageProgram : SignalGroupBasedSignalProgram {

        /// <summary>
        /// Values behind WeightBalance, WeightStops and FactorMaxRedPuT; InitializeOptimal raises
        /// them to at least 0, 0 and 1.0 when the license has the Epics package type, and a
        /// positive weightBalance_ makes BalanceToBeRespected true.
        /// </summary>
        private int weightBalance_;
        private int weightStops_;
        private double factorMaxRedPuT_;
        private bool balanceFixedTimeControl_;
        /// <summary>
        /// Set to true only by InitializeOptimal; ToSignalProgram runs InitializeOptimal first
        /// while it is still false.
        /// </summary>
        private bool isInitialized_;
        /// <summary>
        /// Read and written only through Changed; apart from the constructor, nothing in this class
        /// assigns it.
        /// </summary>
        private bool changed_;
        /// <summary>
        /// Kept here rather than in the base class, through the Offset and SwitchPoint overrides,
        /// and copied onto the plain program by ToSignalProgram.
        /// </summary>
        private int offset_;
        private int switchPoint_;
        /// <summary>
        /// Null until CalculateCompleteEpicsCycles runs. Each entry is a closed stage cycle built
        /// only from cyclical stages and active interstages, stored with its first stage repeated
        /// at the end, e.g. [A, B, A]. Initialize computes it only while it is null.
        /// </summary>
        private List<List<Stage>> completeEpicsCycles_;
        /// <summary>
        /// Same walk as completeEpicsCycles_ but starting from every stage and without the
        /// cyclical-stage filter; GetInterstageCycles reads it, so it must be computed first.
        /// </summary>
        private List<List<Stage>> allEpicsCycles_;
        /// <summary>
        /// Subset of completeEpicsCycles_ whose summed maximum stage lengths and interstage lengths
        /// stay below CycleTime, with one cycle kept per distinct interstage set; GetTooShortCycles
        /// reads it.
        /// </summary>
        private List<List<Stage>> completeButTooShortEpicsCycles_;
        /// <summary>
        /// Interstage sets already found to have no possible conflicts.
        /// BeforeValidatingEpicsStageParameters creates or empties it,
        /// GetPossiblyIntergreenViolatingCycles adds to it, and GetInterstageCycles skips any
        /// candidate set equal to one stored here.
        /// </summary>
        private List<HashSet<InterstageProgram>> interstageCyclesWithoutConflicts_;
        /// <summary>
        /// Pairs of interstage program id (State) and start time (Time). Most methods treat list
        /// order as cyclic time order, with index 0 as the first interstage and the last entry
        /// wrapping to it, so times must be sorted before they are read.
        /// </summary>
        private List<SignalStatePair> interstages_ = new List<SignalStatePair>();
        /// <summary>
        /// Keyed by stage id, signal group id, signal group id and, unlike the others,
        /// OriginalInterstageStart; balance interstage parameters therefore have to be found by
        /// scanning for their Id.
        /// </summary>
        private SortedDictionary<int, EpicsStageParameter> epicsStageParameters_ = new SortedDictionary<int, EpicsStageParameter>();
        private SortedDictionary<int, EpicsSignalGroupParameter> epicsSignalGroupParameters_ = new SortedDictionary<int, EpicsSignalGroupParameter>();
        private SortedDictionary<int, BalanceSignalGroupParameter> balanceSignalGroupParameters_ = new SortedDictionary<int, BalanceSignalGroupParameter>();
        private SortedDictionary<int, BalanceInterstageParameter> balanceInterstageParameters_ = new SortedDictionary<int, BalanceInterstageParameter>();
        /// <summary>
        /// Ids of interstage programs switched active; ActivateInterstage keeps them unique, and a
        /// non-empty list is what makes EpicsActive true.
        /// </summary>
        private List<int> activeInterstages_ = new List<int>();

        #region Constructor for StageProgram

        /// <summary>
        /// Initializes a new instance of the <see cref="StageProgram"/> class. 
        /// </summary>
        /// <param name="id">The unique id value of the signal program within the configurations.</param>
        public StageProgram(int id)
            : base(id, true) {
            // The cycle lists and the conflict-free cache stay null until
            // CalculateCompleteEpicsCycles and BeforeValidatingEpicsStageParameters create them.
            isInitialized_ = false;
            changed_ = false;
        }
        #endregion

        /// <summary>
        /// Resets every signal group program to its defaults and returns true in every case. The
        /// cast needs each program to be a SignalGroupStageProgram, which is what
        /// CreateSignalGroupProgram produces.
        /// </summary>
        public bool Update(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration) {
            foreach (var sg in SignalGroupPrograms) {
                ((SignalGroupStageProgram)sg).InitializeDefault(signalControl, configuration, null);
            }
            return true;
        }

        public bool IsInitialized {
            get {
                return isInitialized_;
            }
        }

        /// <summary>
        /// Flag owned by callers; setting it has no other effect inside this class.
        /// </summary>
        public bool Changed {
            get {
                return changed_;
            }
            set {
                changed_ = value;
            }
        }

        /// <summary>
        /// Tells whether item could be shifted by signalControl.MinimalDuration without its
        /// interstage plus that minimal gap reaching the neighbouring interstage. Neighbours are
        /// taken by list position, so the list must be time-sorted first.
        /// </summary>
        public bool IsMovingPossible(SignalControl signalControl, SignalStatePair item, bool moveForward) {
            // With fewer than two interstages no move is possible, since every neighbour test
            // needs a second item.
            if (interstages_.Count < 2) {
                return false;
            }
            int minimalDuration = signalControl.MinimalDuration;
            if (moveForward) {
                // try to find the item after the current one
                SignalStatePair nextItem = null;
                bool foundItem = false;
                foreach (SignalStatePair b in interstages_) {
                    if (foundItem) {
                        nextItem = b;
                        InterstageProgram currentInterstage2 = signalControl.GetInterstageProgram(item.State);
                        // Forward test on the next item in the list: the item's start plus its own
                        // interstage length plus the minimal duration must stay strictly before
                        // the next start.
                        return (item.Time + currentInterstage2.CycleTime + minimalDuration < nextItem.Time);
                    }
                    foundItem = b == item;
                }
                // if exists, we are before the last one in the program
                nextItem = interstages_[0];
                InterstageProgram currentInterstage = signalControl.GetInterstageProgram(item.State);
                // The item is last, so its neighbour is the first interstage of the next cycle.
                // Example: cycle 60000, item at 50000 with length 5000, minimal duration 1000,
                // first at 2000: 56000 < 62000, so the move is possible.
                return (item.Time + currentInterstage.CycleTime + minimalDuration < nextItem.Time + CycleTime);
            } else { // backward
                // try to find the previous item
                SignalStatePair previousItem = null;
                // Backward: collects the entry just before item in list order; the previous
                // interstage's length is what limits the move.
                foreach (SignalStatePair b in interstages_) {
                    if (b == item) {
                        break;
                    }
                    previousItem = b;
                }

                // if exists
                if (previousItem != null) {
                    InterstageProgram currentInterstage = signalControl.GetInterstageProgram(previousItem.State);
                    // The previous interstage must end, plus the minimal duration, strictly before
                    // item starts.
                    return (previousItem.Time + currentInterstage.CycleTime + minimalDuration < item.Time);
                }

                // else, we are before the last one in the program
                previousItem = interstages_[interstages_.Count - 1];
                InterstageProgram previousInterstage2 = signalControl.GetInterstageProgram(previousItem.State);
                return (previousItem.Time + previousInterstage2.CycleTime + minimalDuration < item.Time + CycleTime);
            }
        }

        /// <summary>
        /// Tests whether value lies in the cyclic range from lowerLimit to upperLimit inclusive,
        /// where a range with lowerLimit above upperLimit wraps past the cycle end. Example: cycle
        /// 60000, limits 50000 and 5000: 58000 and 3000 pass, 20000 fails.
        /// </summary>
        public bool IsWithinInterval(int value, int lowerLimit, int upperLimit) {

            int cycleTime = CycleTime;
            // Time 0 and CycleTime are the same instant of the cycle, so a value on either counts
            // as inside whenever either limit sits on 0 or CycleTime, even if a plain comparison
            // would miss it.
            if ((value == 0 || value == cycleTime)
                && (lowerLimit == 0 || lowerLimit == cycleTime || upperLimit == 0 || upperLimit == cycleTime)) {
                    return true;
            }
            if (lowerLimit <= upperLimit) {
                return (value >= lowerLimit && value <= upperLimit);
            } else {
                return (value >= lowerLimit || value <= upperLimit);
            }
        }

        /// <summary>
        /// Orders interstages by start time; ties fall back to the items' current positions in the
        /// list.
        /// </summary>
        public void SortInterstages() {
            interstages_.Sort(delegate(SignalStatePair lhs, SignalStatePair rhs) {
                if (lhs.Time != rhs.Time) {
                    return lhs.Time.CompareTo(rhs.Time);
                }
                return interstages_.IndexOf(lhs).CompareTo(interstages_.IndexOf(rhs));
            });
        }

        //*****************************************************************************
        //# SUBROUTINE moveinterstageitem
        //*****************************************************************************
        public bool MoveInterstageItem(SignalControl signalControl, SignalStatePair item, bool moveForward, bool avoidOverlapping) {
            if (interstages_.Count < 2) {
                return false;
            }
            int minimalDuration = signalControl.MinimalDuration;
            if (moveForward) {
                SignalStatePair nextItem = null;
                int count = interstages_.Count;
                // count caps the chain of pushes at the number of interstages, so a ring of pushes
                // cannot cycle forever; item becomes null when nothing further needs to move.
                while (item != null && count-- != 0) {
                    bool foundItem = false;
                    //Move forward and see whether an item was found
                    foreach (SignalStatePair b in interstages_) {
                        if (foundItem) {
                            nextItem = b;
                            break;
                        }
                        foundItem = b == item;
                    }

                    int itemEndTime;
                    // if the item is not found, we have to move cyclically
                    if (nextItem == null) {
                        nextItem = interstages_[0];
                        item.Time += minimalDuration;

                        // wrap around at the end of the cycle
                        if (item.Time == CycleTime) {
                            interstages_.RemoveAt(interstages_.Count - 1);
                            item.Time = 0;
                            interstages_.Insert(0, item);
                            itemEndTime = 0;
                        } else {
                            // Example: cycle 60000, item moved to 59000, so itemEndTime is -1000;
                            // with an interstage length of 3000, a first item at 1500 is
                            // overlapped because 1500 < 2000.
                            itemEndTime = item.Time - CycleTime;
                        }
                    } else {
                        item.Time += minimalDuration;
                        itemEndTime = item.Time;
                    }
                    // get the interstage of the item
                    InterstageProgram interstage = signalControl.GetInterstageProgram(item.State);
                    // and check whether its cycle time gets overlapped by the next item ending at : itemEndTime + cycleTime(interstage) + minimalDuration
                    item = avoidOverlapping && (nextItem.Time < itemEndTime + interstage.CycleTime) ? nextItem : null;
                    nextItem = null;
                }
            } else { // move backward
                SignalStatePair previousItem = null;
                int count = interstages_.Count;
                while (item != null && count-- != 0) {
                    previousItem = null;
                    foreach (SignalStatePair b in interstages_) {
                        if (b == item) {
                            if (previousItem == null) {
                                // The item is first in the list, so its predecessor is the last
                                // interstage; if the item sits at 0 it wraps to CycleTime minus
                                // the step and moves to the list end to keep time order.
                                previousItem = interstages_[interstages_.Count - 1];
                                if (b.Time == 0) {
                                    interstages_.RemoveAt(0);
                                    b.Time = CycleTime - minimalDuration;
                                    interstages_.Add(b);
                                } else {
                                    b.Time -= minimalDuration;
                                }
                            } else {
                                b.Time -= minimalDuration;
                            }

                            // get the interstage of the previous item
                            InterstageProgram interstage = signalControl.GetInterstageProgram(previousItem.State);
                            // and check whether the item gets overlapped by the cycle time of the previous item : itemBeginTime - cycleTime(interstage) - minimalDuration
                            item = avoidOverlapping && ((b.Time - previousItem.Time + CycleTime) % CycleTime <= interstage.CycleTime) ? previousItem : null;
                            break;
                        } else {
                            previousItem = b;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Collects signal groups under Epics control whose Epics parameter is marked Cyclical and
        /// has a non-zero EpicsMaxRed. It relies on a parameter existing for every such group,
        /// which AddEpicsSignalGroupParameters ensures during InitializeOptimal.
        /// </summary>
        private List<SignalGroup> GetCyclicalSignalgroups(SignalControl signalControl) {
            List<SignalGroup> cyclicalSignalGroups = new List<SignalGroup>();

            foreach (SignalGroup signalGroup in signalControl.SignalGroups) {
                if (signalGroup.UnderEpicsControl) {
                    EpicsSignalGroupParameter epicsSignalGroupParameter = GetEpicsSignalGroupParameter(signalGroup.Id);
                    if (epicsSignalGroupParameter.Cyclical && epicsSignalGroupParameter.EpicsMaxRed != 0) {
                        cyclicalSignalGroups.Add(signalGroup);
                    }
                }
            }
            return cyclicalSignalGroups;
        }

        /// <summary>
        /// A stage counts as cyclical unless it switches On some Epics-controlled signal group
        /// whose parameter is not Cyclical. A stage that switches no such group On therefore also
        /// counts as cyclical; a null stage does not.
        /// </summary>
        private bool HasCyclicalStage(SignalControl signalControl, Stage stage) {

            if (stage == null) {
                return false;
            }
            foreach (SignalGroup signalGroup in signalControl.SignalGroups) {
                if (signalGroup.UnderEpicsControl 
                    && stage.GetSignalGroupActivation(signalGroup.Id) == StageActivation.On
                    && !GetEpicsSignalGroupParameter(signalGroup.Id).Cyclical) {

                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when some active interstage program goes directly from fromStage to toStage; this
        /// is the edge test for the cycle walk in CalculateEpicsCycle.
        /// </summary>
        private bool HasActiveInterstage(SignalControl signalControl, Stage fromStage, Stage toStage) {
            foreach (int interstageId in activeInterstages_) {
                InterstageProgram i = signalControl.GetInterstageProgram(interstageId);
                if (i.FromStage == fromStage.Id && i.ToStage == toStage.Id) {
                    return true;
                }
            }
            return false;
        }

        //*****************************************************************************
        //# SUBROUTINE shorten_to_minimum
        //*****************************************************************************
        public Dictionary<int, int> ShortenToMinimum(SignalProgramStyle style, List<int> stagesToBeProlonged = null, int prolongation = 0) {
            List<SignalStatePair> interstageStartingTimes = new List<SignalStatePair>(Interstages);
            // compute cycle time caused by max(minimum on times of signal groups, cycle) 
            int cycleTime = 0;
            for (int i = 0; i < interstageStartingTimes.Count; i++) {
                SignalStatePair it = interstageStartingTimes[i];
                // Each interstage starts after the previous interstage plus the minimum length of
                // the stage that interstage leads into. Example: A with length 3000 into a stage
                // of minimum 5000, then B with length 4000 into a stage of minimum 6000: A at 0, B
                // at 8000, cycle 18000.
                it.Time = cycleTime;
                InterstageProgram interstage = style.SignalControl.GetInterstageProgram(it.State);
                EpicsStageParameter epicsStageParameters = GetEpicsStageParameter(interstage.ToStage);
                cycleTime += interstage.CycleTime;
                if (epicsStageParameters != null) {
                    cycleTime += epicsStageParameters.MinimumLength;
                }
            }
            // Keeps the cycle at 1000 or more even when all interstage and minimum lengths are
            // zero.
            cycleTime = Math.Max(cycleTime, 1000);
            CycleTime = cycleTime;

            Dictionary<int, int> stagesToNumberOfProlongations = new Dictionary<int, int>();
            SignalGroupProgramRenderer renderer = new SignalGroupSignalProgramRenderer();
            // go backward trough the interstages and prolongate them
            // thereby take into account the minimum on times of signal groups
            // until no signal group will be violated any more
            for (int distance = 1; distance < interstageStartingTimes.Count; distance++) {
                for (int index = 1; index <= interstageStartingTimes.Count; index++) {
                    int startingTimeIndex = index % interstageStartingTimes.Count;
                    int endTimeIndex = (index + interstageStartingTimes.Count - distance) % interstageStartingTimes.Count;
                    SignalStatePair startingTime = interstageStartingTimes[startingTimeIndex];
                    SignalStatePair endTime = interstageStartingTimes[endTimeIndex];
                    InterstageProgram startingInterstage = style.SignalControl.GetInterstageProgram(startingTime.State);
                    InterstageProgram endInterstage = style.SignalControl.GetInterstageProgram(endTime.State);
                    // The entry is created before the pseudo-stage check, so pseudo stages appear
                    // in the result with 0.
                    if (!stagesToNumberOfProlongations.ContainsKey(startingInterstage.FromStage)) {
                        stagesToNumberOfProlongations[startingInterstage.FromStage] = 0;
                    }
                    if (style.SignalControl.GetStage(startingInterstage.FromStage).IsPseudoStage) {
                        continue;
                    }

                    // do not compute the fictive start-end interstage
                    foreach (BaseSignalGroupProgram sgProgram in SignalGroupPrograms) {
                        SignalGroup signalGroup = style.SignalControl.GetSignalGroup(sgProgram.Id);
                        // Re-derives the program from the current interstage times before each
                        // check, because earlier violations in this loop may already have shifted
                        // later interstages.
                        sgProgram.InitializeDefault(style.SignalControl, style.Configuration, null);
                        SignalStateSequence signalStateSequence = style.Configuration.GetSignalStateSequence(sgProgram.SignalSequence);
                        //check whether this signal group is switched off wihin this interstage
                        bool sgSwitchOn = 
                            ((startingInterstage.GetStageActivationsAtBegin(style.SignalControl, style.Configuration, signalGroup) != StageActivation.Off)
                            && (startingInterstage.GetStageActivationsAtEnd(style.SignalControl, style.Configuration, signalGroup) == StageActivation.Off));

                        //check whether this signal group is switched on within the other interstage
                        bool sgSwitchOff =
                            ((endInterstage.GetStageActivationsAtBegin(style.SignalControl, style.Configuration, signalGroup) != StageActivation.On)
                            && (endInterstage.GetStageActivationsAtEnd(style.SignalControl, style.Configuration, signalGroup) == StageActivation.On));

                        // if so, adapt ending time of green for number of prolongations for this stage
                        if (sgSwitchOn && sgSwitchOff) {
                            IntervalList greenMinimumTimeViolations = null;
                            renderer.ComputeMinTimeViolations(sgProgram, sgProgram.GetVariableGreenTimes(signalStateSequence), signalStateSequence.GetGreenState(), style, out greenMinimumTimeViolations);
                            foreach (IntervalItem greenMinimumTimeViolation in greenMinimumTimeViolations) {
                                // Only a violation whose end falls within the end interstage's
                                // span counts; IsWithinInterval handles a span that wraps past the
                                // cycle end.
                                if (IsWithinInterval(greenMinimumTimeViolation.End, endTime.Time, (endTime.Time + endInterstage.CycleTime) % CycleTime)) {
                                    //** increase the number of prolongations for this stage
                                    stagesToNumberOfProlongations[startingInterstage.FromStage] += greenMinimumTimeViolation.Length;
                                    CycleTime += greenMinimumTimeViolation.Length;
                                    // Shifts the starting interstage and every later one, growing
                                    // the gap in front of it. When index equals Count the starting
                                    // interstage is the first one, no entries shift, and only the
                                    // cycle grows.
                                    for (int i = index; i < interstageStartingTimes.Count; i++) {
                                        interstageStartingTimes[i].Time += greenMinimumTimeViolation.Length;
                                    }
                                }
                            }
                        }
                        //check whether this signal group is switched on in this interstage
                        bool sg_switch_off =
                            ((startingInterstage.GetStageActivationsAtBegin(style.SignalControl, style.Configuration, signalGroup) != StageActivation.On)
                            && (startingInterstage.GetStageActivationsAtEnd(style.SignalControl, style.Configuration, signalGroup) == StageActivation.On));

                        //check whether this signal group is switched off within the other interstage
                        bool sg_switch_on =
                            ((endInterstage.GetStageActivationsAtBegin(style.SignalControl, style.Configuration, signalGroup) != StageActivation.Off)
                            && (endInterstage.GetStageActivationsAtEnd(style.SignalControl, style.Configuration, signalGroup) == StageActivation.Off));

                        // if so, adapt ending time of red for number of prolongations for this stage
                        if (sg_switch_on && sg_switch_off) {
                            IntervalList redMinimumTimeViolations = null;
                            renderer.ComputeMinTimeViolations(sgProgram, sgProgram.GetVariableRedTimes(signalStateSequence), signalStateSequence.GetRedState(), style, out redMinimumTimeViolations);
                            foreach (IntervalItem redMinimumTimeViolation in redMinimumTimeViolations) {
                                if (IsWithinInterval(redMinimumTimeViolation.End, endTime.Time, (endTime.Time + endInterstage.CycleTime) % CycleTime)) {
                                    //** increase the number of prolongations for this stage
                                    stagesToNumberOfProlongations[startingInterstage.FromStage] += redMinimumTimeViolation.Length;
                                    CycleTime += redMinimumTimeViolation.Length;
                                    for (int i = index; i < interstageStartingTimes.Count; i++) {
                                        interstageStartingTimes[i].Time += redMinimumTimeViolation.Length;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Each interstage leaving a listed stage is delayed by prolongation, together with all
            // later ones, and the cycle grows by the same amount; GetMaxResolvedConflict passes
            // the old cycle time here, doubling the time after those stages.
            if (stagesToBeProlonged != null) { /* prologation for intergreens */
                for (int index = 1; index <= interstageStartingTimes.Count; index++) {
                    int startingTimeIndex = index % interstageStartingTimes.Count;
                    SignalStatePair startingTime = interstageStartingTimes[startingTimeIndex];
                    InterstageProgram startingInterstage = style.SignalControl.GetInterstageProgram(startingTime.State);
                    if (stagesToBeProlonged.Contains(startingInterstage.FromStage)) {
                        CycleTime += prolongation;
                        for (int i = index; i < interstageStartingTimes.Count; i++) {
                            interstageStartingTimes[i].Time += prolongation;
                        }
                    }
                }
                // Re-derives the programs from the stretched interstage times once all shifts are
                // done.
                foreach (BaseSignalGroupProgram sgProgram in SignalGroupPrograms) { /* To reset the prolongation for non intergreen times */
                    sgProgram.InitializeDefault(style.SignalControl, style.Configuration, null);
                }
            }
            return stagesToNumberOfProlongations;

        }
        /// <summary>
        /// Turns each stage cycle in allEpicsCycles_, limited to those containing
        /// stageIdToBeIncluded unless it is 0 or less, into the set of interstage programs joining
        /// its consecutive stages. Sets equal to a known conflict-free set or to one already
        /// collected are dropped, so rotations of the same cycle yield one entry. It needs
        /// allEpicsCycles_ and interstageCyclesWithoutConflicts_ to be created first.
        /// </summary>
        private List<HashSet<InterstageProgram>> GetInterstageCycles(SignalControl signalControl, int stageIdToBeIncluded) {
            List<HashSet<InterstageProgram>> possiblyViolatingCyles = new List<HashSet<InterstageProgram>>();

            for (int cycleIndex = 0; cycleIndex < allEpicsCycles_.Count; cycleIndex++) {
                List<Stage> epicsCycle = allEpicsCycles_[cycleIndex];
                if (stageIdToBeIncluded <= 0 || epicsCycle.Contains(signalControl.GetStage(stageIdToBeIncluded))) {
                    HashSet<InterstageProgram> completeIts = new HashSet<InterstageProgram>();
                    // The closing repeated stage makes the last pair wrap back to the first stage;
                    // a pair with no interstage program adds nothing to the set.
                    for (int stageIndex = 0; stageIndex < epicsCycle.Count - 1; stageIndex++) {
                        InterstageProgram ist = signalControl.GetInterstageProgram(epicsCycle[stageIndex].Id, epicsCycle[stageIndex + 1].Id);
                        if (ist != null) {
                            completeIts.Add(ist);
                        }
                    }
                    // is the new complete IT item allready in the list of known harmless interstage programs
                    bool newlyAdded = true;
                    for (int harmlessIndex = 0; harmlessIndex < interstageCyclesWithoutConflicts_.Count; harmlessIndex++) {
                        if (completeIts.SetEquals(interstageCyclesWithoutConflicts_[harmlessIndex])) {
                            newlyAdded = false;
                            break;
                        }
                    }
                    if (newlyAdded) {
                        bool alreadyConsidered = false;
                        for (int violatingIndex = 0; violatingIndex < possiblyViolatingCyles.Count; violatingIndex++) {
                            if (completeIts.SetEquals(possiblyViolatingCyles[violatingIndex])) {
                                alreadyConsidered = true;
                                break;
                            }
                        }
                        if (!alreadyConsidered) {
                            possiblyViolatingCyles.Add(completeIts);
                        }
                    }
                }
            }
            return possiblyViolatingCyles;
        }

        /// <summary>
        /// Works on style.SignalProgram, not on this instance. For each signal group with
        /// intergreen conflicts it stretches the program, recomputes, and measures how much
        /// conflict time is left once the conflicts that fall into reserves are removed. It returns
        /// the largest such remainder, raises minLength to the remainder plus the stage's own on
        /// time when that is larger, and sets conflictsPossible when any group had conflicts. With
        /// no intergreen matrix it returns 0.
        /// </summary>
        private int GetMaxResolvedConflict(SignalProgramStyle style, int stageId, ref int minLength, ref bool conflictsPossible) {
            // determine intergreen violating conflicts of each signalgroup
            // for each of the violating conflicts, compute the maximal length of rough time counts (call them reserves)
            // until a signal group is allowed to switch on again
            // for each signal group, shorten to minimum and ring time while considering this new reserve time (where intergreen violation is allowed to happen)
            IntervalList conflicts = null;
            IntervalList reserves = null;
            IntervalList reservesWithIntergreenViolations = null;
            SignalGroupProgramRenderer renderer = new SignalGroupSignalProgramRenderer();
            IntergreenMatrix varTimes = style.SignalControl.GetIntergreenMatrix(Intergreens);
            int maxReserve = 0;
            if (varTimes == null) {
                return maxReserve;
            }
            StageProgram stageProgram = (StageProgram)style.SignalProgram;
            int befor = 0, befo = 0;
            //compute the actual reserve BEFORE the intergreen violations happen (important, e.g. in the case of switching a phase on again)
            // we are using the fact that the interstages are in cyclical order here
            foreach (SignalStatePair interstage in stageProgram.Interstages) {
                InterstageProgram program2 = style.SignalControl.GetInterstageProgram(interstage.State);
                if (program2.ToStage == stageId) {
                    // befor ends up as the end of an interstage entering the stage and befo as the
                    // start of one leaving it; when several match, the last in list order wins.
                    befor = (interstage.Time + program2.CycleTime) % stageProgram.CycleTime;
                }
                if (program2.FromStage == stageId) {
                    befo = interstage.Time;
                }
            }
            // Modular gap between the stage being reached and being left, i.e. how long the stage
            // stays on. Example: cycle 40000, entering interstage at 5000 with length 3000 gives
            // 8000, leaving at 20000: beforeReserve 12000.
            int beforeReserve = (befo - befor + stageProgram.CycleTime) % stageProgram.CycleTime;


            foreach (BaseSignalGroupProgram sgProgram in stageProgram.SignalGroupPrograms) {
                SignalStateSequence cSignalStateSequence = style.Configuration.GetSignalStateSequence(sgProgram.SignalSequence);
                SignalStateList states2 = sgProgram.ComputeStatesFromCommands(cSignalStateSequence);

                renderer.ComputeReservesAndConflicts(sgProgram, cSignalStateSequence, states2, varTimes, style, out conflicts, out reserves);
                if (conflicts.Count > 0) {
                    conflictsPossible = true;
                    int oldCycleTime = stageProgram.CycleTime;
                    //shorten to minimum and ring time, considerung reserves
                    List<int> stagesToBeProlonged = new List<int>();
                    stagesToBeProlonged.Add(stageId);
                    // Delays everything after stageId by the old cycle time, so the stretched
                    // program holds the original cycle followed by extra room in which reserves
                    // can be measured.
                    stageProgram.ShortenToMinimum(style, stagesToBeProlonged, oldCycleTime);
                    // The first out argument now receives the conflicts of the stretched program,
                    // which are treated as reserves with intergreen violations.
                    renderer.ComputeReservesAndConflicts(sgProgram, cSignalStateSequence, states2, varTimes, style, out reservesWithIntergreenViolations, out reserves);

                    IntervalItem optionalReserveStartingAtBeginning = null;
                    foreach (IntervalItem tmpreserve in reservesWithIntergreenViolations) {
                        // Intervals past the old cycle are folded back into it. Example: old cycle
                        // 40000: 41000-43000 becomes 1000-3000, and 38000-43000 becomes
                        // 38000-40000 plus a new 0-3000.
                        if (tmpreserve.End > oldCycleTime) {
                            if (tmpreserve.Begin < oldCycleTime) {
                                // for normal reserves that recocurr in the saem cycle the following is needed
                                optionalReserveStartingAtBeginning = tmpreserve;
                            } else {
                                tmpreserve.Begin -= oldCycleTime;
                                tmpreserve.End -= oldCycleTime;
                            }
                        }
                    }
                    if (optionalReserveStartingAtBeginning != null) {
                        reservesWithIntergreenViolations.Add(new IntervalItem(0, optionalReserveStartingAtBeginning.End - oldCycleTime));
                        optionalReserveStartingAtBeginning.End = oldCycleTime;
                    }
                    // Conflict time that the folded reserves cover is removed, and the lengths
                    // that remain are summed as actualReserve.
                    conflicts.RemoveRange(reservesWithIntergreenViolations);
                    int actualReserve = 0; // use greedy approach, to check whether the new reserve might be used to reduce the total cycle time
                    foreach (IntervalItem interval in conflicts) {
                        actualReserve += interval.Length;

                    }
                    if (actualReserve > maxReserve) {
                        maxReserve = actualReserve;
                    }
                    if (actualReserve > 0 && actualReserve + beforeReserve > minLength) { // if we have reserves and there was enough time before the conflicts started, 
                                                                                          // this is a necessary condition for being harmless, as we get time to make things better
                        minLength = actualReserve + beforeReserve;
                    }
                    // Restores the default minimum layout so the next signal group starts from the
                    // same program.
                    stageProgram.ShortenToMinimum(style); // use default parameters as well
                }
            }
            return maxReserve;
        }

        /// <summary>
        /// For each candidate interstage set around stageId, builds a clone holding only those
        /// interstages back to back from time 0, then measures resolvable conflict time on it. res
        /// and violations are parallel lists, one entry per set with a positive reserve: the
        /// FromStage ids of the set and the larger of the two reserves measured. minLength carries
        /// the largest stage on time plus reserve seen across all sets.
        /// BeforeValidatingEpicsStageParameters and CalculateCompleteEpicsCycles must have run
        /// first.
        /// </summary>
        public List<List<int>> GetPossiblyIntergreenViolatingCycles(SignalControl signalControl, Configuration configuration, int stageId, out List<int> violations, out int minLength) {
            List<List<int>> res = new List<List<int>>();
            violations = new List<int>();
            StageProgram stageProgram = this;
            minLength = 0;
            SignalProgramStyle style = new SignalProgramStyle();
            style.Configuration = configuration;
            style.SignalControl = signalControl;
            List<HashSet<InterstageProgram>> possiblyViolatingCyles = GetInterstageCycles(signalControl, stageId);
            foreach (HashSet<InterstageProgram> itemSet in possiblyViolatingCyles) {
                StageProgram nsp = (StageProgram)stageProgram.Clone();
                // Clone gives the copy its own interstage list of new pairs, so clearing and
                // refilling it leaves this program's interstages untouched.
                nsp.interstages_.Clear();

                int time = 0;
                List<int> interstageIds = new List<int>();
                List<int> listForProlongations = new List<int>();
                foreach (InterstageProgram ip in itemSet) {
                    SignalStatePair sp = new SignalStatePair(ip.Id, time);
                    nsp.interstages_.Add(sp);
                    time += ip.CycleTime;
                    // Despite the list's name, it collects stage ids, the FromStage of each
                    // interstage; these form the entry added to res.
                    interstageIds.Add(ip.FromStage);
                    if (ip.ToStage == stageId) {
                        listForProlongations.Add(ip.FromStage); // ich will ja von der erhöhung profitieren, darum dieser stage, nicht wie bei stagesToBeProlonged die aito eingeraeumt wird
                    }
                    if (ip.FromStage == stageId) {
                        listForProlongations.Add(ip.ToStage);
                    }
                }

                style.SignalProgram = nsp;
                nsp.ShortenToMinimum(style); // minimum no prologations

                bool conflictsPossible = false;
                int actualReserve = GetMaxResolvedConflict(style, stageId, ref minLength, ref conflictsPossible);
                if (!conflictsPossible) {
                    // Recording the set makes later GetInterstageCycles calls skip it, until
                    // BeforeValidatingEpicsStageParameters empties the cache.
                    interstageCyclesWithoutConflicts_.Add(itemSet); // if no conflicts at all are possible, we will not have to consider this cycle any more
                }
                if (actualReserve > 0) {
                    // Delays the stages next to stageId by the current cycle length, then measures
                    // again so the reserve can be seen over a longer span.
                    nsp.ShortenToMinimum(style, listForProlongations, nsp.CycleTime); // double the cycle time to allow reserve exotion (basically is 
                                                                                      // needed to calculate times, before next intergreen reserve radices passing 0
                    int maxReserve = GetMaxResolvedConflict(style, stageId, ref minLength, ref conflictsPossible);
                    violations.Add(Math.Max(actualReserve, maxReserve));
                    res.Add(interstageIds);
                }
            }
            return res;
        }

        /// <summary>
        /// Depth-first walk over active interstages. The last list in epicsCycles is the current
        /// path, which starts at firstStage. Reaching firstStage again closes a cycle: a copy of
        /// the path becomes the new working list, and the old list gets firstStage appended as a
        /// finished cycle. Example with A and B linked both ways: [A] grows to [A, B], closes to
        /// [A, B, A], and the working copy is backtracked to empty and dropped.
        /// </summary>
        private void CalculateEpicsCycle(SignalControl signalControl, Stage currentStage, List<List<Stage>> epicsCycles) {
            Stage firstStage = epicsCycles[epicsCycles.Count - 1][0];
            foreach (Stage s in signalControl.Stages) {
                // LastIndexOf > 0 skips stages already on the path, while still allowing
                // firstStage at position 0, so the path closes only at its start.
                if (s == currentStage || epicsCycles[epicsCycles.Count - 1].LastIndexOf(s) > 0) {
                    continue;
                }
                // List equality here is by reference: every list other than allEpicsCycles_ admits
                // only cyclical stages.
                if (!epicsCycles.Equals(allEpicsCycles_) && !HasCyclicalStage(signalControl, s)) {
                    continue;
                }
                if (!HasActiveInterstage(signalControl, currentStage, s)) {
                    continue;
                }

                if (s == firstStage) {
                    epicsCycles.Add(new List<Stage>(epicsCycles[epicsCycles.Count - 1]));
                    epicsCycles[epicsCycles.Count - 2].Add(s);
                } else {
                    epicsCycles[epicsCycles.Count - 1].Add(s);
                    CalculateEpicsCycle(signalControl, s, epicsCycles);
                }
            }
            // Backtracks by removing currentStage, but only while firstStage is still the single
            // entry at the head. At the outermost call this removes firstStage itself and leaves
            // an empty list, which is then dropped.
            if (epicsCycles[epicsCycles.Count-1].LastIndexOf(firstStage) == 0) {
                epicsCycles[epicsCycles.Count-1].Remove(currentStage);
            }
            if (epicsCycles[epicsCycles.Count-1].Count == 0) {
                epicsCycles.RemoveAt(epicsCycles.Count-1);
            }               
        }

        public void CalculateCompleteEpicsCycles(SignalControl signalControl) {
            if (completeEpicsCycles_ == null) {
                completeEpicsCycles_ = new List<List<Stage>>();
            } else {
                completeEpicsCycles_.Clear();
            }
            if (allEpicsCycles_ == null) {
                allEpicsCycles_ = new List<List<Stage>>();
            } else {
                allEpicsCycles_.Clear();
            }

            foreach (Stage s in signalControl.Stages) {
                if (HasCyclicalStage(signalControl, s)) {
                    completeEpicsCycles_.Add(new List<Stage>());
                    completeEpicsCycles_[completeEpicsCycles_.Count - 1].Add(s);
                    CalculateEpicsCycle(signalControl, s, completeEpicsCycles_);
                }

                allEpicsCycles_.Add(new List<Stage>());
                allEpicsCycles_[allEpicsCycles_.Count - 1].Add(s);
                CalculateEpicsCycle(signalControl, s, allEpicsCycles_);
            }

            if (completeEpicsCycles_.Count == 0) { // there is no cyclical pseudo stage allready controlled at the moment
                foreach (int interstageId in activeInterstages_) { // take one cyclical pseudo stage and try to connect non cyclical pseudo stages to it
                    InterstageProgram ip = signalControl.GetInterstageProgram(interstageId);
                    Stage nextStage = signalControl.GetStage(ip.ToStage);
                    if (HasCyclicalStage(signalControl, nextStage)) {
                        if (completeEpicsCycles_.Count == 0) {
                            completeEpicsCycles_.Add(new List<Stage>());
                            completeEpicsCycles_[0].Add(nextStage);
                            completeEpicsCycles_[0].Add(nextStage);
                        } else if (completeEpicsCycles_[0][0] != nextStage) {
                            // this should be the same cyclical stage!
                            completeEpicsCycles_.Clear(); // this forces new computation of complete Epics cycles
                            break;
                        }
                    }
                }
            }

            // this cylce are only alowed when all cyclical signal groups are switching theit signals on
            List<SignalGroup> cyclSignGrp = GetCyclicalSignalgroups(signalControl);
            List<List<Stage>> cyclesToBeRemoved = new List<List<Stage>>();
            for (int i = 0; i < completeEpicsCycles_.Count; i++) {
                foreach (SignalGroup signalGroup in cyclSignGrp) {
                    bool toBeAdded = false;
                    // The closing repeated stage is left out, since it is the same as the first.
                    for (int j = 0; j < completeEpicsCycles_[i].Count - 1; j++) {
                        if (completeEpicsCycles_[i][j].GetSignalGroupActivation(signalGroup.Id) == StageActivation.On) {
                            toBeAdded = true;
                            break;
                        }
                    }
                    if (!toBeAdded) {
                        cyclesToBeRemoved.Add(completeEpicsCycles_[i]);
                        break;
                    }
                }
            }

            // Removal happens after the scan so the list is not changed while it is being indexed.
            foreach(List<Stage> cycle in cyclesToBeRemoved) {
                completeEpicsCycles_.Remove(cycle);
            }
            CalculateCompleteButTooShortEpicsCycles(signalControl);
        }

        /// <summary>
        /// Keeps complete cycles that cannot fill the program's CycleTime even when every stage
        /// runs at its MaximumLength. A stage with MaximumLength 0 disqualifies the cycle. Example:
        /// cycle 60000, two stages with maximum 20000 each and interstages of 5000 each give 50000
        /// &lt; 60000, so the cycle is kept. A stage parameter must exist for every stage in the
        /// cycle.
        /// </summary>
        public void CalculateCompleteButTooShortEpicsCycles(SignalControl signalControl) {
            if (completeEpicsCycles_ == null) {
                return;
            }
            if (completeButTooShortEpicsCycles_ == null) {
                completeButTooShortEpicsCycles_ = new List<List<Stage>>();
            } else {
                completeButTooShortEpicsCycles_.Clear();
            }

            List<HashSet<InterstageProgram>> alreadyExisting = new List<HashSet<InterstageProgram>>();
            for (int i = 0; i < completeEpicsCycles_.Count; i++) {
                if (completeEpicsCycles_[i].Count == 2) { // the dummy stage cylce is mvoed to the end of the list anyway and will not cause any problem
                    continue;
                }
                bool takeIt = true;
                int needMin = 0;
                HashSet<InterstageProgram> interstageSet = new HashSet<InterstageProgram>();
                for (int j = 0; j < completeEpicsCycles_[i].Count - 1; j++) { 
                    EpicsStageParameter stagePar = GetEpicsStageParameter(completeEpicsCycles_[i][j].Id);
                    if (stagePar.MaximumLength == 0) {
                        takeIt = false;
                        break;
                    }
                    needMin += stagePar.MaximumLength;
                    InterstageProgram iProg = signalControl.GetInterstageProgram(completeEpicsCycles_[i][j].Id, completeEpicsCycles_[i][j + 1].Id);
                    interstageSet.Add(iProg);
                    needMin += iProg.CycleTime;
                    // Stopping as soon as the sum reaches CycleTime avoids summing the rest of a
                    // cycle that is already long enough.
                    if (needMin >= CycleTime) {
                        takeIt = false;
                        break;
                    }
                }
                if (takeIt) {
                    // The flag turns true when an equal interstage set is already stored; only
                    // cycles with a new set are kept, which drops rotations of the same cycle.
                    bool newlyAdded = false;
                    for (int j = 0; j < alreadyExisting.Count; j++) {
                        if (interstageSet.SetEquals(alreadyExisting[j])) {
                            newlyAdded = true;
                            break;
                        }
                    }
                    if (!newlyAdded) {
                        completeButTooShortEpicsCycles_.Add(completeEpicsCycles_[i]);
                        alreadyExisting.Add(interstageSet);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stage id lists, without the closing repeat, of the too-short cycles that
        /// contain stageId. CalculateCompleteButTooShortEpicsCycles must have run first.
        /// </summary>
        public List<List<int>> GetTooShortCycles(int stageId) {
            List<List<int>> res = new List<List<int>>();
            for (int i = 0; i < completeButTooShortEpicsCycles_.Count; i++) {
                List<Stage> cycle = completeButTooShortEpicsCycles_[i];
                List<int> stageIds = new List<int>();
                bool considerThisCycle = false;
                for (int j = 0; j < cycle.Count - 1; j++) {
                    stageIds.Add(cycle[j].Id);
                    if (cycle[j].Id == stageId) {
                        considerThisCycle = true;
                    }
                }
                if (considerThisCycle) {
                    res.Add(stageIds);
                }
            }
            return res;
        }

        #region Initialization of StageBased Signal Program

        /// <summary>
        /// The stage cycles are computed only while they are still null, so changes to active
        /// interstages afterwards need an explicit call to CalculateCompleteEpicsCycles.
        /// </summary>
        public override bool Initialize(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration) {
            InitializeOptimal(signalControl, configuration, userConfiguration);
            if (completeEpicsCycles_ == null) {
                CalculateCompleteEpicsCycles(signalControl);
            }
            return Validate(signalControl, configuration, userConfiguration);
        }

        /// <summary>
        /// Sorts interstages by time, gives every signal group a program (creating a missing one,
        /// resetting an existing one to defaults), fills in any missing parameters, and marks the
        /// program initialized.
        /// </summary>
        public override bool InitializeOptimal(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration) {
            interstages_.Sort(delegate(SignalStatePair lhs, SignalStatePair rhs) { return (lhs.Time.CompareTo(rhs.Time)); });

            foreach (SignalGroup signalGroup in signalControl.SignalGroups) {
                BaseSignalGroupProgram program = GetSignalGroupProgram(signalGroup.Id);

                if (program == null) {
                    program = CreateSignalGroupProgram(signalGroup.Id, signalControl, configuration);
                } else {
                    program.InitializeDefault(signalControl, configuration, null);
                }
                // Existing and new programs alike are removed and added back under their signal
                // group id.
                RemoveSignalGroupProgram(signalGroup.Id);
                AddSignalGroupProgram(program);
            }
            // Without a user configuration, Epics mode is off; the flag is passed to the parameter
            // constructors as their toBeSaved argument.
            bool isEpicsMode = userConfiguration != null && userConfiguration.License.IsPackageType(PackageType.Epics);

            AddEpicsSignalGroupParameters(signalControl, configuration, isEpicsMode);
            AddEpicsStageParameters(signalControl, configuration, isEpicsMode);
            AddBalanceInterstageParameters(signalControl, configuration, isEpicsMode);
            AddBalanceSignalGroupParameters(signalControl, configuration, isEpicsMode);

            if (isEpicsMode) {
                weightBalance_ = Math.Max(weightBalance_, 0);
                weightStops_ = Math.Max(weightStops_, 0);
                factorMaxRedPuT_ = Math.Max(factorMaxRedPuT_, 1.0);
            }
            return (isInitialized_ = true);
        }
        #endregion

        //*****************************************************************************
        //# SUBROUTINE next_interstage
        //*****************************************************************************
        public int GetNextInterstage(int ist) {
            int count = -1;
            do {
                count++;
            } while (count < interstages_.Count && interstages_[count].State != ist);
            if (count + 1 < interstages_.Count) {
                return interstages_[count + 1].State;
            }
            return interstages_[0].State;
        }

        /// <summary>
        /// Sorts by time; on equal times an interstage that leads into the stage another one leaves
        /// goes first. Example: A→B and B→C both at 10000 put A→B before B→C. Otherwise ties keep
        /// their current list positions.
        /// </summary>
        public void SortInterstagesByStage(SignalControl signalControl) {
            interstages_.Sort(delegate(SignalStatePair lhs, SignalStatePair rhs) {
                if (lhs.Time == rhs.Time) {
                    InterstageProgram lhsProgram = signalControl.GetInterstageProgram(lhs.State);
                    InterstageProgram rhsProgram = signalControl.GetInterstageProgram(rhs.State);

                    if (lhsProgram.ToStage == rhsProgram.FromStage) {
                        return -1;
                    } else if (lhsProgram.FromStage == rhsProgram.ToStage) {
                        return 1;
                    } else if (lhsProgram == rhsProgram) {
                        return 0;
                    } else {
                        return (interstages_.IndexOf(lhs).CompareTo(interstages_.IndexOf(rhs)));
                    }
                } else {
                    return (lhs.Time.CompareTo(rhs.Time));
                }
            });
        }

        //*****************************************************************************
        //# SUBROUTINE get_intervals
        //*****************************************************************************
        public Dictionary<int, StartEndPair> GetStageIntervals(SignalControl signalControl) {
            SortInterstagesByStage(signalControl);
            Dictionary<int, StartEndPair> intervals = new Dictionary<int, StartEndPair>();

            int endTime = interstages_[interstages_.Count - 1].Time;
            InterstageProgram ip = signalControl.GetInterstageProgram(interstages_[interstages_.Count - 1].State);
            endTime += ip.CycleTime;
            endTime %= CycleTime;
            int state = interstages_[interstages_.Count - 1].State;

            foreach (SignalStatePair item in interstages_) {
                ip = signalControl.GetInterstageProgram(item.State);
                int startTime = item.Time % CycleTime;
                // Makes the span non-decreasing by moving its end into the next cycle. Example:
                // cycle 60000, previous interstage ending at 55000, next starting at 10000:
                // (55000, 70000). With an end at 3000 it stays (3000, 10000).
                if (endTime > startTime) {
                    StartEndPair t = new StartEndPair(endTime, startTime + CycleTime);
                    intervals.Add(state, t);
                } else {
                    StartEndPair t = new StartEndPair(endTime, startTime);
                    intervals.Add(state, t);
                }
                endTime = startTime + ip.CycleTime;
                endTime %= CycleTime;
                state = item.State;
            }
            return intervals;
        }

        //*****************************************************************************
        //# SUBROUTINE get_durations
        //*****************************************************************************
        public Dictionary<int, int> GetStageDuration(SignalControl signalControl) {
            SortInterstagesByStage(signalControl);
            Dictionary<int, int> durations = new Dictionary<int, int>();

            int endTime = interstages_[interstages_.Count - 1].Time;
            InterstageProgram ip = signalControl.GetInterstageProgram(interstages_[interstages_.Count - 1].State);
            endTime += ip.CycleTime;
            int state = interstages_[interstages_.Count - 1].State;

            foreach (SignalStatePair item in interstages_) {
                ip = signalControl.GetInterstageProgram(item.State);
                int startTime = item.Time;
                endTime = startTime - endTime;
                if (endTime < 0) {
                    endTime += CycleTime;
                }
                durations.Add(state, endTime);
                endTime = startTime + ip.CycleTime;
                state = item.State;
            }
            return durations;
        }

        //*****************************************************************************
        //# SUBROUTINE set_durations
        //*****************************************************************************
        public void SetStageDuration(int firstInterstage, int firstInterstageStart, int cycleTime, Dictionary<int, int> durations, SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration) {
            // move gefore and ending lines and mark
            if (cycleTime >= 0) {
                CycleTime = cycleTime;
            }
            if (firstInterstage != 0) {
                while (interstages_[0].State != firstInterstage) {
                    interstages_.Add(interstages_[0]);
                    interstages_.RemoveAt(0);
                }
                interstages_[0].Time = firstInterstageStart;
            }
            int time = -1;
            foreach (SignalStatePair item in interstages_) {
                if (time >= 0) {
                    // Example: durations A 10000 and B 15000, lengths A 5000 and B 4000, A first
                    // at 0: B lands at 15000 and the layout spans 34000, wrapped modulo CycleTime.
                    item.Time = time % CycleTime;
                } else {
                    time = item.Time;
                }
                time += durations[item.State];
                InterstageProgram ip = signalControl.GetInterstageProgram(item.State);
                time += ip.CycleTime;
            }
            // Re-derives the signal group programs from the new times and re-sorts them.
            Initialize(signalControl, configuration, userConfiguration);
        }

        //*****************************************************************************
        //# SUBROUTINE set_cycle_time
        //*****************************************************************************
        public bool SetCycleTime(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, int cycleTime) {
            if (CycleTime > cycleTime) {
                return false; // Subroutine cannot shorten cycle time
            }
            if (CycleTime == cycleTime) { // nothing was changed
                return true;
            }
            int delta = cycleTime - CycleTime; // > 0
            List<int> pseudoStages = new List<int>();
            foreach (SignalStatePair item in interstages_) {
                InterstageProgram interstageProgram = signalControl.GetInterstageProgram(item.State);
                Stage stage = signalControl.GetStage(interstageProgram.ToStage);
                if (stage != null && stage.IsPseudoStage) {
                    pseudoStages.Add(item.State);
                }
            }

            if (interstages_.Count == pseudoStages.Count) {
                // there are only pseudo stages
                return false;
            }

            // Rotates times so the second interstage starts at 0 while the first moves to the
            // cycle end; Initialize re-sorts by time, so the loop repeats until the last entry no
            // longer leads into a pseudo stage. Example: cycle 60000, A at 0, B at 20000, pseudo P
            // at 50000: B 0, P 30000, A 40000.
            while (pseudoStages.Contains(interstages_[interstages_.Count - 1].State)) { // reservefalls letzter Eintrag pseudostage ist
                interstages_[0].Time = CycleTime - interstages_[1].Time;
                for (int u = 2; u < interstages_.Count; u++) {
                    interstages_[u].Time -= interstages_[1].Time;
                }
                interstages_[1].Time = 0;
                Initialize(signalControl, configuration, userConfiguration);
            }

            // Example: delta 7500 over 3 non-pseudo interstages: 7500/3000 = 2, so 2000 per stage;
            // the 1500 remainder ends up after the last interstage because CycleTime takes the
            // full target.
            int maxMin = delta / (1000 * (interstages_.Count - pseudoStages.Count)) * 1000;
            int alreadyAdded = 0;
            foreach (SignalStatePair item in interstages_) {
                item.Time += alreadyAdded;
                if (!pseudoStages.Contains(item.State)) {
                    alreadyAdded += maxMin;
                }
            }
            CycleTime = cycleTime;
            return true;
        }

        //*****************************************************************************
        //# SUBROUTINE create_base_program
        //*****************************************************************************
        public bool CreateBaseProgram(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration) {
            if (HasIntergreenViolations(signalControl, configuration, userConfiguration)) {
                return false;
            }

            // leftShift[i].Time records the extra time added after interstage i, which is how much
            // the narrowing pass may take back.
            List<SignalStatePair> leftShift = new List<SignalStatePair>();
            CycleTime = 0;
            foreach (SignalStatePair item in interstages_) {
                InterstageProgram ip = signalControl.GetInterstageProgram(item.State);
                SignalStatePair newItem = new SignalStatePair(item.State, 0);
                leftShift.Add(newItem);
                item.Time = CycleTime;
                CycleTime += ip.CycleTime;
            }
            if (CycleTime == 0) { // there are only pseudo stages / not a single phase
                CycleTime = 1000;
            }
            Initialize(signalControl, configuration, userConfiguration); /* als base program (guenstige gruanen)*/
            while (HasIntergreenViolations(signalControl, configuration, userConfiguration)) {
                // Interstage i moves later by i*1000, so every gap, including the one before the
                // cycle end, grows by 1000.
                CycleTime += interstages_.Count * 1000;
                int alreadyAdded = 0;
                for (int i = 0; i < interstages_.Count; i++) {
                    interstages_[i].Time += alreadyAdded;
                    leftShift[i].Time += 1000;
                    alreadyAdded += 1000;
                }
                Initialize(signalControl, configuration, userConfiguration);
            }

            // No widening was needed, so the packed layout is already final.
            if (leftShift.Count == 0 || leftShift[0].Time == 0) {
                return true; // guenstige base gruenzeiten gefundne -> fertig
            }

            //   move signals to left until intergreen violation occurs, then back one step	
            for (int i = 0; i < interstages_.Count; i++) {
                // Taking 1000 from gap i moves all later interstages earlier; when a violation
                // appears the step is undone, and zeroing leftShift[i] ends the narrowing for that
                // gap.
                while (leftShift[i].Time > 0) {
                    leftShift[i].Time -= 1000;
                    CycleTime -= 1000;
                    for (int j = i + 1; j < interstages_.Count; j++) {
                        interstages_[j].Time -= 1000;
                    }
                    Initialize(signalControl, configuration, userConfiguration);
                    if (HasIntergreenViolations(signalControl, configuration, userConfiguration)) {
                        leftShift[i].Time += 1000;
                        CycleTime += 1000;
                        for (int j = i + 1; j < interstages_.Count; j++) {
                            interstages_[j].Time += 1000;
                        }
                        Initialize(signalControl, configuration, userConfiguration);
                        leftShift[i].Time = 0;
                    }
                }
            }
            return true;
        }

        //*****************************************************************************
        //# SUBROUTINE check_correctness
        //*****************************************************************************
        public bool HasIntergreenViolations(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration) {
            if (Intergreens == 0 || signalControl.GetIntergreenMatrix(Intergreens) == null) {
                return false;
            }
            Initialize(signalControl, configuration, userConfiguration);

            IntergreenMatrix varTimes = signalControl.GetIntergreenMatrix(Intergreens);
            foreach (BaseSignalGroupProgram sgProgram1 in SignalGroupPrograms) {
                SignalStateSequence sss1 = configuration.GetSignalStateSequence(sgProgram1.SignalSequence);
                if (sss1 != null) {
                    foreach (BaseSignalGroupProgram sgProgram2 in SignalGroupPrograms) {
                        if (sgProgram1 != sgProgram2) {
                            SignalStateSequence sss2 = configuration.GetSignalStateSequence(sgProgram2.SignalSequence);
                            if (sss2 != null) {
                                IntervalList forbidenReserves = varTimes.CheckIntergreens(sgProgram1, sss1, sgProgram2, sss2, CycleTime);
                                if (forbidenReserves != null) {
                                    // calculate the green per signal group and the reserve time after conflict area is passed,
                                    // compare to available reserves
                                    IntervalList greens = sgProgram1.GetGreenTimes(sss1, 0, 0);
                                    forbidenReserves = forbidenReserves.Intersect(greens);
                                    if (forbidenReserves.Count > 0) {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        //*****************************************************************************
        //# SUBROUTINE check_correctness
        //*****************************************************************************
        public override bool Validate(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration) {
            string errorText;
            // Validate all signal group programs
            foreach (BaseSignalGroupProgram signalGroupProgram in SignalGroupPrograms) {
                if (!signalGroupProgram.Validate(signalControl, configuration, userConfiguration, out errorText)) {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Creates the stage-bound program type that Update casts to, with defaults already
        /// applied.
        /// </summary>
        protected override BaseSignalGroupProgram CreateSignalGroupProgram(int id, SignalControl signalControl, Configuration configuration) {
            SignalGroupStageProgram e = new SignalGroupStageProgram(this, id);
            e.InitializeDefault(signalControl, configuration, null);
            return e;
        }

        /// <summary>
        /// Produces a plain signal program with the same cycle, offset, switch point, intergreens
        /// and name, where each signal group carries a clone of its states and commands derived
        /// from them. The result no longer refers to interstages.
        /// </summary>
        public SignalProgram ToSignalProgram(int id, SignalControl signalControl, Configuration configuration) {
            if (!isInitialized_) {
                InitializeOptimal(signalControl, configuration, null);
            }
            SignalProgram sp = new SignalProgram(id);
            sp.CycleTime = CycleTime;
            sp.Offset = offset_;
            sp.SwitchPoint = switchPoint_;
            sp.Intergreens = Intergreens;
            sp.Name = Name;

            foreach (BaseSignalGroupProgram sgp in SignalGroupPrograms) {
                SignalGroupSignalProgram signalGroupProgram = new SignalGroupSignalProgram(sp, sgp.Id) {
                    SignalSequence = sgp.SignalSequence,
                    SignalStates = (SignalStateList)sgp.SignalStates.Clone()
                };
                signalGroupProgram.ComputeCommandsFromStates(configuration.GetSignalStateSequence(sgp.SignalSequence));
                sp.AddSignalGroupProgram(signalGroupProgram);
            }
            return sp;
        }

        /// <summary>
        /// Appends without sorting or duplicate check; InitializeOptimal or the sort methods
        /// restore time order.
        /// </summary>
        public void AddInterstage(SignalStatePair interstage) {
            interstages_.Add(interstage);
        }

        public bool UseInterstage(int id) {
            return interstages_.Find(delegate(SignalStatePair value) {
                return value.State == id; 
            }) != null;
        }

        /// <summary>
        /// Half-open overlap test of [begin, begin+length) against each interstage's span, without
        /// wrapping at the cycle end. Example: interstage at 10000 with length 5000 overlaps
        /// 14000-16000 but not 15000-17000.
        /// </summary>
        public bool IntersectsWithInterstages(SignalControl signalControl, int begin, int length) {
            int end = begin + length;
            foreach (SignalStatePair pair in interstages_) {
                InterstageProgram ip = signalControl.GetInterstageProgram(pair.State);
                if (pair.Time < end && begin < pair.Time + ip.CycleTime) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes every entry with this id and returns them, so AddInterstages can put them back.
        /// </summary>
        public ICollection<SignalStatePair> RemoveInterstages(int id) {
            List<SignalStatePair> removedItems = new List<SignalStatePair>();
            interstages_.RemoveAll(delegate(SignalStatePair value) {
                if (value.State == id) {
                    removedItems.Add(value);
                    return true;
                }
                return false;
            });
            return removedItems;
        }

        public void AddInterstages(ICollection<SignalStatePair> interstages) {
            interstages_.AddRange(interstages);
        }

        /// <summary>
        /// Replaces the entry with a new pair at the same time, appended at the end; returns oldId
        /// unchanged when oldId is absent or newId is already used. List order may then differ from
        /// time order until the next sort.
        /// </summary>
        public int RenameInterstage(int oldId, int newId) {
            SignalStatePair oldItem = interstages_.Find(delegate(SignalStatePair value) {
                return value.State == oldId;
            });
            if (oldItem == null) {
                return oldId;
            }

            SignalStatePair newItem = interstages_.Find(delegate(SignalStatePair value) {
                return value.State == newId;
            });
            if (newItem != null) {
                return oldId;
            }

            interstages_.Remove(oldItem);
            newItem = new SignalStatePair(newId, oldItem.Time);
            interstages_.Add(newItem);
            return newId;
        }

        #region ICloneable Members

        /// <summary>
        /// The interstage list, the active ids and all four parameter tables are rebuilt with fresh
        /// objects, and each cloned parameter is pointed at the copy; balance interstage parameters
        /// keep their OriginalInterstageStart keys.
        /// </summary>
        public override object Clone() {
            StageProgram subProgram = (StageProgram)base.Clone();
            subProgram.interstages_ = new List<SignalStatePair>();
            foreach (SignalStatePair interstage in interstages_) {
                subProgram.interstages_.Add(new SignalStatePair(interstage.State, interstage.Time));
            }

            subProgram.activeInterstages_ = new List<int>();
            foreach (int item in activeInterstages_) {
                subProgram.activeInterstages_.Add(item);
            }
            subProgram.epicsSignalGroupParameters_ = new SortedDictionary<int, EpicsSignalGroupParameter>();
            foreach (EpicsSignalGroupParameter epicsSignalGroupParameter in new List<EpicsSignalGroupParameter>(EpicsSignalGroupParameters)) {
                EpicsSignalGroupParameter epicsSignalGroupParameterNew = (EpicsSignalGroupParameter)epicsSignalGroupParameter.Clone();
                epicsSignalGroupParameterNew.SignalProgram = subProgram;
                subProgram.epicsSignalGroupParameters_.Add(epicsSignalGroupParameter.Id, epicsSignalGroupParameterNew);
            }
            subProgram.epicsStageParameters_ = new SortedDictionary<int, EpicsStageParameter>();
            foreach (EpicsStageParameter epicsStageParameter in new List<EpicsStageParameter>(EpicsStageParameters)) {
                EpicsStageParameter epicsStageParameterNew = (EpicsStageParameter)epicsStageParameter.Clone();
                epicsStageParameterNew.SignalProgram = subProgram;
                subProgram.epicsStageParameters_.Add(epicsStageParameter.Id, epicsStageParameterNew);
            }
            subProgram.balanceSignalGroupParameters_ = new SortedDictionary<int, BalanceSignalGroupParameter>();
            foreach (BalanceSignalGroupParameter balanceSignalGroupParameter in new List<BalanceSignalGroupParameter>(BalanceSignalGroupParameters)) {
                BalanceSignalGroupParameter balanceSignalGroupParameterNew = (BalanceSignalGroupParameter)balanceSignalGroupParameter.Clone();
                balanceSignalGroupParameterNew.SignalProgram = subProgram;
                subProgram.balanceSignalGroupParameters_.Add(balanceSignalGroupParameter.Id, balanceSignalGroupParameterNew);
            }
            subProgram.balanceInterstageParameters_ = new SortedDictionary<int, BalanceInterstageParameter>();
            foreach (BalanceInterstageParameter balanceInterstageParameter in new List<BalanceInterstageParameter>(BalanceInterstageParameters)) {
                BalanceInterstageParameter balanceInterstageParameterNew = (BalanceInterstageParameter)balanceInterstageParameter.Clone();
                balanceInterstageParameterNew.SignalProgram = subProgram;
                subProgram.balanceInterstageParameters_.Add(balanceInterstageParameter.OriginalInterstageStart, balanceInterstageParameterNew);
            }
            return subProgram;
        }

        #endregion


        /// <summary>
        /// Clears only the interstages; parameters, active ids and cycle lists remain.
        /// </summary>
        public void Reset() {
            interstages_.Clear();
        }

        /// <summary>
        /// Read-only wrapper over the live list; it reflects later changes, and ShortenToMinimum
        /// copies it to get the same pair objects.
        /// </summary>
        public ICollection<SignalStatePair> Interstages {
            get {
                return interstages_.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets or sets the weight balance.
        /// </summary>
        /// <value>The weight balance.</value>
        public int WeightBalance {
            get {
                return weightBalance_;
            }
            set {
                weightBalance_ = value;
            }
        }

        /// <summary>
        /// Gets or sets the weight stops.
        /// </summary>
        /// <value>The weight stops.</value>
        public int WeightStops {
            get {
                return weightStops_;
            }
            set {
                weightStops_ = value;
            }
        }

        /// <summary>
        /// Gets or sets the factor max red put.
        /// </summary>
        /// <value>The factor max red put.</value>
        public double FactorMaxRedPuT {
            get {
                return factorMaxRedPuT_;
            }
            set {
                factorMaxRedPuT_ = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [balance fixed time control].
        /// </summary>
        /// <value><c>true</c> if [balance fixed time control]; otherwise, <c>false</c>.</value>
        public bool BalanceFixedTimeControl {
            get {
                return balanceFixedTimeControl_;
            }
            set {
                balanceFixedTimeControl_ = value;
            }
        }

        /// <summary>
        /// Balance applies when fixed-time balance control is on or the balance weight is positive.
        /// </summary>
        public bool BalanceToBeRespected {
            get {
                return balanceFixedTimeControl_ || weightBalance_ > 0;
            }
        }

        /// <summary>
        /// Gets the offset value of the signal program.
        /// </summary>
        /// <value>The offset value.</value>
        public override int Offset {
            get {
                return offset_;
            }
            set {
                offset_ = value;
            }
        }

        /// <summary>
        /// Gets the switch point value of the signal program.
        /// </summary>
        /// <value>The switch point value.</value>
        public override int SwitchPoint {
            get {
                return switchPoint_;
            }
            set {
                switchPoint_ = value;
            }
        }

        /// <summary>
        /// Live value views in ascending key order; Clone copies them into lists before iterating.
        /// </summary>
        public ICollection<EpicsStageParameter> EpicsStageParameters {
            get {
                return epicsStageParameters_.Values;
            }
        }

        public ICollection<BalanceSignalGroupParameter> BalanceSignalGroupParameters {
            get {
                return balanceSignalGroupParameters_.Values;
            }
        }

        public ICollection<BalanceInterstageParameter> BalanceInterstageParameters {
            get {
                return balanceInterstageParameters_.Values;
            }
        }

        public EpicsStageParameter GetEpicsStageParameter(int id) {
            EpicsStageParameter result;
            if (epicsStageParameters_.TryGetValue(id, out result)) {
                return result;
            }
            return null;
        }

        public BalanceSignalGroupParameter GetBalanceSignalGroupParameter(int id) {
            BalanceSignalGroupParameter result;
            if (balanceSignalGroupParameters_.TryGetValue(id, out result)) {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Linear scan, since the table is keyed by OriginalInterstageStart rather than by Id.
        /// </summary>
        public BalanceInterstageParameter GetBalanceInterstageParameter(int id) {
            foreach (BalanceInterstageParameter param in BalanceInterstageParameters) {
                if (param.Id == id) {
                    return param;
                }
            }
            return null;
        }

        /// <summary>
        /// An existing entry with the same id is kept and the new one ignored.
        /// </summary>
        public void AddEpicsStageParameter(EpicsStageParameter epicsStageParameter) {
            int id = epicsStageParameter.Id;
            if (epicsStageParameters_.ContainsKey(id)) {
                return;
            }
            epicsStageParameters_.Add(id, epicsStageParameter);
        }

        /// <summary>
        /// First interstage program of the signal control without a balance parameter, or -1 when
        /// all have one.
        /// </summary>
        public int GetUnusedBalanceInterstageNumber(SignalControl signalControl) {
            foreach (InterstageProgram interstage in signalControl.InterstagePrograms) {
                if (GetBalanceInterstageParameter(interstage.Id) == null) {
                    return interstage.Id;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns null instead of a parameter when one already exists for the stage.
        /// </summary>
        public EpicsStageParameter AddEpicsStageParameter(Stage stage, SignalControl signalControl, Configuration configuration, bool toBeSaved) {
            int id = stage.Id;
            if (epicsStageParameters_.ContainsKey(id)) {
                return null;
            }
            var res = new EpicsStageParameter(id, stage.Name, this, signalControl, configuration, toBeSaved);
            epicsStageParameters_.Add(id, res);
            return res;
        }

        public void RemoveEpicsStageParameter(int id) {
            EpicsStageParameter epicsStageParameter;
            if (epicsStageParameters_.TryGetValue(id, out epicsStageParameter) == false) {
                return;
            }
            epicsStageParameters_.Remove(id);
        }

        /// <summary>
        /// Creates or empties the cache of conflict-free interstage sets, so candidate cycles are
        /// examined afresh on the next GetPossiblyIntergreenViolatingCycles call.
        /// </summary>
        public void BeforeValidatingEpicsStageParameters() {
            if (interstageCyclesWithoutConflicts_ == null) {
                interstageCyclesWithoutConflicts_ = new List<HashSet<InterstageProgram>>();
            } else {
                interstageCyclesWithoutConflicts_.Clear();
            }
        }

        /// <summary>
        /// Resets that cache first, then validates each stage parameter and stops at the first
        /// failure.
        /// </summary>
        public bool ValidateEpicsStageParameters() {
            BeforeValidatingEpicsStageParameters();
            foreach (EpicsStageParameter item in EpicsStageParameters) {
                if (!item.Validate()) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the overall checks, then checks every active interstage; error texts are discarded
        /// and only the verdict is returned.
        /// </summary>
        public bool ValidateEpicsActiveInterstages(SignalControl signalControl) {
            string errorText;
            if (!ValidateEpicsActiveInterstages(signalControl, out errorText)) {
                return false;
            }
            foreach (int item in activeInterstages_) {
                if (!ValidateActiveInterstage(item, signalControl, out errorText)) {
                    return false;
                }
            }
            return true;
        }

        private string GetErrorTextMaxNumberHurt(int maxNumber, string objectType) {
            return string.Format(Translator.DoBalanceTranslation("The number of {0} must be <= {1} according to EPICS."), objectType, maxNumber);
        }

        private string GetErrorTextMaxIdHurt(int maxId, string objectType) {
            return string.Format(Translator.DoBalanceTranslation("The ids of the {0} must be <= {1} according to EPICS."), objectType, maxId);
        }

        /// <summary>
        /// Collects every broken limit into errorText instead of stopping at the first. An empty
        /// active list fails without a message. Because EpicsActive just means at least one active
        /// interstage, the count and id limits apply whenever any interstage is active.
        /// completeEpicsCycles_ must already be computed.
        /// </summary>
        public bool ValidateEpicsActiveInterstages(SignalControl signalControl, out string errorText) {
            errorText = null;
            bool res = true;

            if (activeInterstages_.Count == 0) {
                res = false;
            }

            int maxNumber = 42;
            if (activeInterstages_.Count > maxNumber) {
                AddErrorLine(GetErrorTextMaxNumberHurt(maxNumber, "active interstages"), ref errorText);
                res = false;
            }

            if (EpicsActive) {

                maxNumber = 96;
                if (signalControl.SignalGroups.Count > maxNumber) {
                    AddErrorLine(GetErrorTextMaxNumberHurt(maxNumber, "signal groups"), ref errorText);
                    res = false;
                }

                maxNumber = 33;
                if (signalControl.StagePrograms().Count > maxNumber) {
                    AddErrorLine(GetErrorTextMaxNumberHurt(maxNumber, "stage based signal programs"), ref errorText);
                    res = false;
                }

                maxNumber = 20;
                if (signalControl.Stages.Count > maxNumber) {
                    AddErrorLine(GetErrorTextMaxNumberHurt(maxNumber, "stages"), ref errorText);
                    res = false;
                }

                maxNumber = 90;
                if (signalControl.InterstagePrograms.Count > maxNumber) {
                    AddErrorLine(GetErrorTextMaxNumberHurt(maxNumber, "interstages"), ref errorText);
                    res = false;
                }


                maxNumber = 50;
                foreach (StageProgram signalProgram in signalControl.StagePrograms()) {
                    if (signalProgram.Id > maxNumber) {
                        AddErrorLine(GetErrorTextMaxIdHurt(maxNumber, "stage based signal programs"), ref errorText);
                        res = false;
                    }
                    // Example: a time horizon of 100000 gives a limit of 200000; every stage
                    // program of the signal control is checked, not only this one.
                    int maxcycletime = Math.Min(255000, signalControl.EpicsTimeHorizon * 2);
                    if (signalProgram.CycleTime > maxcycletime) {
                        AddErrorLine(Translator.DoBalanceTranslation("The cycle times of the stage based signal programs must be <= 255 and <= twice the EPICS time horizon according to EPICS."), ref errorText);
                        res = false;
                    }
                }

                maxNumber = 100;
                foreach (Stage stage in signalControl.Stages) {
                    if (stage.Id > maxNumber) {
                        AddErrorLine(GetErrorTextMaxIdHurt(maxNumber, "stages"), ref errorText);
                        res = false;
                    }
                }

                maxNumber = 100;
                foreach (InterstageProgram interstage in signalControl.InterstagePrograms) {
                    if (interstage.Id > maxNumber) {
                        AddErrorLine(GetErrorTextMaxIdHurt(maxNumber, "interstages"), ref errorText);
                        res = false;
                    }
                }


                bool noSignalGroupUnderEpicsControl = true;
                foreach (SignalGroup signalGroup in signalControl.SignalGroups) {
                    if (signalGroup.UnderEpicsControl) {
                        noSignalGroupUnderEpicsControl = false;
                        break;
                    }
                }
                if (noSignalGroupUnderEpicsControl) {
                    AddErrorLine(Translator.DoBalanceTranslation("There must be at least one signal group under EPICS control."), ref errorText);
                    res = false;
                }

                if (completeEpicsCycles_.Count == 0) {
                    AddErrorLine(Translator.DoBalanceTranslation("The active interstages do not make up for a complete cycle that switches on all cyclical signal groups and is allowed without traffic demands."),
                     ref errorText);
                    res = false;
                }
            }

            // Every interstage that has a balance parameter must also be active.
            if (BalanceToBeRespected) {
                foreach (BalanceInterstageParameter balanceInterstageParameter in BalanceInterstageParameters) {
                    if (!GetInterstageActivation(balanceInterstageParameter.Id)) {
                        res = false;
                        break;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Checks the stage an active interstage leads into: it must be left by at least one active
        /// interstage and, if it is not cyclical, at least one of those must lead into a cyclical
        /// stage. The first failing rule sets errorText and returns false.
        /// </summary>
        public bool ValidateActiveInterstage(int activeInterstageId, SignalControl signalControl, out string errorText) {
            errorText = null;
            int fromStageId = signalControl.GetInterstageProgram(activeInterstageId).ToStage;
            Stage fromStage = signalControl.GetStage(fromStageId);
            bool fromIsCyclStage = HasCyclicalStage(signalControl, fromStage);
            bool leaving = false;
            bool foundcyclStage = false;

            foreach (int interstageId in activeInterstages_) {
                InterstageProgram i = signalControl.GetInterstageProgram(interstageId);
                if (i.FromStage == fromStageId) {
                    leaving = true;
                    if (!fromIsCyclStage) {
                        if (!foundcyclStage) {
                            Stage toStage = signalControl.GetStage(i.ToStage);
                            if (HasCyclicalStage(signalControl, toStage)) {
                                foundcyclStage = true;
                            }
                        }
                    }
                }
            }

            if (!leaving) {
                AddErrorLine(string.Format(Translator.DoBalanceTranslation("There must be at least one active interstage leading out of stage {0}."),fromStageId), ref errorText);
                return false;
            }

            if (!fromIsCyclStage && !foundcyclStage) {
                AddErrorLine(
                    string.Format(Translator.DoBalanceTranslation("There must be at least one active interstage leading out of the non-cyclical stage {0} to a cyclical stage."), fromStageId),
                    ref errorText);
                return false;
            }
            return true;
        }

        /// <summary>
        /// An existing entry with the same signal group id is kept and the new one ignored.
        /// </summary>
        public void AddBalanceSignalGroupParameter(BalanceSignalGroupParameter balanceSignalGroupParameter) {
            int id = balanceSignalGroupParameter.Id;
            if (balanceSignalGroupParameters_.ContainsKey(id)) {
                return;
            }
            balanceSignalGroupParameters_.Add(id, balanceSignalGroupParameter);
        }

        /// <summary>
        /// Returns null instead of a parameter when the signal group already has one.
        /// </summary>
        public BalanceSignalGroupParameter AddBalanceSignalGroupParameter(SignalGroup signalGroup, SignalControl signalControl, Configuration configuration, bool toBeSaved) {
            int id = signalGroup.Id;
            if (balanceSignalGroupParameters_.ContainsKey(id)) {
                return null;
            }
            var res = new BalanceSignalGroupParameter(id, signalGroup, this, signalControl, configuration, toBeSaved);
            balanceSignalGroupParameters_.Add(id, res);
            return res;
        }

        public void RemoveBalanceSignalGroupParameter(int id) {
            BalanceSignalGroupParameter balanceSignalGroupParameter;
            if (balanceSignalGroupParameters_.TryGetValue(id, out balanceSignalGroupParameter) == false) {
                return;
            }
            balanceSignalGroupParameters_.Remove(id);
        }

        /// <summary>
        /// Stops at the first balance signal group parameter that fails.
        /// </summary>
        public bool ValidateBalanceSignalGroupParameters() {
            foreach (BalanceSignalGroupParameter item in BalanceSignalGroupParameters) {
                if (!item.Validate()) {
                    return false;
                }
            }
            return true;
        }

        // #e80 das hier hängt von eps und bal ab
        public void AddEpicsStageParameters(SignalControl signalControl, Configuration configuration, bool isEpicsMode) {
            foreach (Stage item in signalControl.Stages) {
                EpicsStageParameter epp = GetEpicsStageParameter(item.Id);
                if (epp == null) {
                    epp = AddEpicsStageParameter(item, signalControl, configuration, isEpicsMode);
                    if (epp != null) {
                        epp.SetPreferredInterval(-1);
                    }
                }
            }
        }

        // #e80 das hier hängt von eps ab
        public void AddEpicsSignalGroupParameters(SignalControl signalControl, Configuration configuration, bool isEpicsMode) {
            foreach (SignalGroup item in signalControl.SignalGroups) {
                EpicsSignalGroupParameter epgp = GetEpicsSignalGroupParameter(item.Id);
                if (epgp == null) {
                    AddEpicsSignalGroupParameter(item, signalControl, configuration, isEpicsMode);
                }
            }
        }

        //  #e80 das hier haengt von bal ab
        public void AddBalanceSignalGroupParameters(SignalControl signalControl, Configuration configuration, bool isEpicsMode) {
            foreach (SignalGroup item in signalControl.SignalGroups) {
                BalanceSignalGroupParameter balancepar = GetBalanceSignalGroupParameter(item.Id);
                if (balancepar == null) {
                    AddBalanceSignalGroupParameter(item, signalControl, configuration, isEpicsMode);
                } else {
                    if (balancepar.BalOrigGreen < 0) {
                        balancepar.SetDefaultParameters(4);
                    }
                }
            }
        }

        //   #e80 das hier haengt von bal ab
        public void AddBalanceInterstageParameters(SignalControl signalControl, Configuration configuration, bool isEpicsMode) {
            if (balanceInterstageParameters_.Count > 0) {
                return; /* dann gibt es schon welche aus der konfiguration */
            }
            // erstmal fuer alle neuen belegen. 
            foreach (SignalStatePair ii in Interstages) {
                InterstageProgram ip = signalControl.GetInterstageProgram(ii.State);
                if (GetBalanceInterstageParameter(ip.Id) == null) {
                    AddBalanceInterstageParameter(ip, signalControl, configuration, isEpicsMode);
                }
            }

            //und dann den rest
            if (balanceInterstageParameters_.Count > 0) {
                return;
            }
            foreach (InterstageProgram ip in signalControl.InterstagePrograms) {
                AddBalanceInterstageParameter(ip, signalControl, configuration, isEpicsMode);
            }
        }

        /// <summary>
        /// Ignores null and an Id already present; unlike the overload below, a clash on
        /// OriginalInterstageStart makes SortedDictionary.Add throw.
        /// </summary>
        public void AddBalanceInterstageParameter(BalanceInterstageParameter balanceInterstageParameter) {
            if (balanceInterstageParameter == null) {
                return;
            }
            int id = balanceInterstageParameter.Id;
            if (GetBalanceInterstageParameter(id) != null) {
                return;
            }
            balanceInterstageParameters_.Add(balanceInterstageParameter.OriginalInterstageStart, balanceInterstageParameter);
        }

        /// <summary>
        /// A non-negative originalInterstageStart replaces the constructor's value; a key clash on
        /// it returns null instead of throwing.
        /// </summary>
        public BalanceInterstageParameter AddBalanceInterstageParameter(InterstageProgram interstage, SignalControl signalControl, Configuration configuration,
            bool toBeSaved, int originalInterstageStart = -1) {

            int id = interstage.Id;
            if (GetBalanceInterstageParameter(id) != null) {
                return null;
            }
            BalanceInterstageParameter balanceInterstageParameter = new BalanceInterstageParameter(id, interstage.Name, this, signalControl, configuration, toBeSaved);
            if (originalInterstageStart >= 0) {
                balanceInterstageParameter.OriginalInterstageStart = originalInterstageStart;
            }
            try {
                balanceInterstageParameters_.Add(balanceInterstageParameter.OriginalInterstageStart, balanceInterstageParameter);
            } catch {
                return null;
            }

            return balanceInterstageParameter;
        }

        /// <summary>
        /// Removes by the OriginalInterstageStart key of the parameter found for this id.
        /// </summary>
        public void RemoveBalanceInterstageParameter(int id) {
            BalanceInterstageParameter balanceInterstageParameter = GetBalanceInterstageParameter(id);
            if (balanceInterstageParameter == null) {
                return;
            }
            balanceInterstageParameters_.Remove(balanceInterstageParameter.OriginalInterstageStart);
        }

        public bool ValidateBalanceInterstageParameters() {
            foreach (BalanceInterstageParameter item in BalanceInterstageParameters) {
                if (!item.Validate()) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// False as soon as any balance interstage parameter reports a positive warning index.
        /// </summary>
        public bool CompareBalanceInterstageParametersToFixedTime() {
            foreach (BalanceInterstageParameter item in BalanceInterstageParameters) {
                if (item.GetWarningIndex() > 0) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// False as soon as a signal group's computed original green differs from its stored
        /// BalOrigGreen.
        /// </summary>
        public bool CompareBalanceSignalGroupParametersToFixedTime() {
            foreach (BalanceSignalGroupParameter item in BalanceSignalGroupParameters) {
                if (item.CalculateOrigGreen() != item.BalOrigGreen) {
                    return false;
                }
            }
            return true;
        }

        public ICollection<EpicsSignalGroupParameter> EpicsSignalGroupParameters {
            get {
                return epicsSignalGroupParameters_.Values;
            }
        }

        /// <summary>
        /// Re-keys the parameter under newId; returns oldId unchanged when the parameter is missing
        /// or newId is taken.
        /// </summary>
        public int RenameEpicsSignalGroupParameter(int oldId, int newId) {
            EpicsSignalGroupParameter epicsSignalGroupParameter = GetEpicsSignalGroupParameter(oldId);
            if (epicsSignalGroupParameter == null || epicsSignalGroupParameters_.ContainsKey(newId)) {
                return oldId;
            }
            epicsSignalGroupParameters_.Remove(oldId);
            epicsSignalGroupParameter.Id = newId;
            epicsSignalGroupParameters_.Add(newId, epicsSignalGroupParameter);
            return newId;
        }

        public int RenameBalanceSignalGroupParameter(int oldId, int newId) {
            BalanceSignalGroupParameter balanceSignalGroupParameter = GetBalanceSignalGroupParameter(oldId);
            if (balanceSignalGroupParameter == null || balanceSignalGroupParameters_.ContainsKey(newId)) {
                return oldId;
            }
            balanceSignalGroupParameters_.Remove(oldId);
            balanceSignalGroupParameter.Id = newId;
            balanceSignalGroupParameters_.Add(newId, balanceSignalGroupParameter);
            return newId;
        }

        /// <summary>
        /// Only the Id changes, since the table key is OriginalInterstageStart.
        /// </summary>
        public int RenameBalanceInterstageParameter(int oldId, int newId) {
            BalanceInterstageParameter balanceInterstageParameter = GetBalanceInterstageParameter(oldId);
            if ((balanceInterstageParameter == null) || (GetBalanceInterstageParameter(newId) != null)) {
                return oldId;
            }
            balanceInterstageParameter.Id = newId;
            return newId;
        }

        public int RenameEpicsStageParameter(int oldId, int newId) {
            EpicsStageParameter epicsStageParameter = GetEpicsStageParameter(oldId);
            if (epicsStageParameter == null || epicsStageParameters_.ContainsKey(newId)) {
                return oldId;
            }
            epicsStageParameters_.Remove(oldId);
            epicsStageParameter.Id = newId;
            epicsStageParameters_.Add(newId, epicsStageParameter);
            return newId;
        }

        /// <summary>
        /// Moves the activation only if oldId is active; the new id goes to the end of the active
        /// list.
        /// </summary>
        public void RenameInterstageActivation(int oldId, int newId) {
            if (GetInterstageActivation(oldId)) {
                DeactivateInterstage(oldId);
                ActivateInterstage(newId);
            }
        }

        public EpicsSignalGroupParameter GetEpicsSignalGroupParameter(int id) {
            EpicsSignalGroupParameter result;
            if (epicsSignalGroupParameters_.TryGetValue(id, out result)) {
                return result;
            }
            return null;
        }

        public void AddEpicsSignalGroupParameter(EpicsSignalGroupParameter epicsSignalGroupParameter) {
            int id = epicsSignalGroupParameter.Id;
            if (epicsSignalGroupParameters_.ContainsKey(id)) {
                return;
            }
            epicsSignalGroupParameters_.Add(id, epicsSignalGroupParameter);
        }

        /// <summary>
        /// Returns null instead of a parameter when the signal group already has one.
        /// </summary>
        public EpicsSignalGroupParameter AddEpicsSignalGroupParameter(SignalGroup signalGroup, SignalControl signalControl, Configuration configuration, bool toBeSaved) {
            int id = signalGroup.Id;
            if (epicsSignalGroupParameters_.ContainsKey(id)) {
                return null;
            }
            var res = new EpicsSignalGroupParameter(id, this.Name, this, signalControl, configuration, toBeSaved);
            epicsSignalGroupParameters_.Add(id, res);
            return res;
        }

        public void RemoveEpicsSignalGroupParameter(int id) {
            EpicsSignalGroupParameter epicsSignalGroupParameter;
            if (epicsSignalGroupParameters_.TryGetValue(id, out epicsSignalGroupParameter) == false) {
                return;
            }
            epicsSignalGroupParameters_.Remove(id);
        }

        public bool EpicsActive {
            get {
                return activeInterstages_.Count > 0;
            }
        }

        public bool GetInterstageActivation(int id) {
            return activeInterstages_.Contains(id);
        }

        /// <summary>
        /// Adding an id twice has no effect, which keeps the active list free of duplicates.
        /// </summary>
        public void ActivateInterstage(int id) {
            if (!activeInterstages_.Contains(id)) {
                activeInterstages_.Add(id);
            }
        }

        public void DeactivateInterstage(int id) {
            if (activeInterstages_.Contains(id)) {
                activeInterstages_.Remove(id);
            }
        }

        /// <summary>
        /// Ids of the cyclical stages that some active interstage leads into; the set removes
        /// repeats.
        /// </summary>
        public HashSet<int> GetActiveCyclicalStages(SignalControl signalControl) {
            HashSet<int> resultSet = new HashSet<int>();

            foreach (int activeInterstageId in activeInterstages_) {
                InterstageProgram iProg = signalControl.GetInterstageProgram(activeInterstageId);
                Stage iStage = signalControl.GetStage(iProg.ToStage);
                if (HasCyclicalStage(signalControl, iStage)) {
                    resultSet.Add(iStage.Id);
                }
            }
            return resultSet;
        }

        /// <summary>
        /// Counts stages HasCyclicalStage accepts, including stages that switch no Epics-controlled
        /// group On.
        /// </summary>
        public int GetNumberCyclicalStages(SignalControl signalControl) {
            int res = 0;
            foreach (Stage stage in signalControl.Stages) {
                if (HasCyclicalStage(signalControl, stage)) {
                    res++;
                }
            }
            return res;
        }
    }
}
