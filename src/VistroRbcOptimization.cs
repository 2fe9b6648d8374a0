namespace DRAVOLIA.Vision.Vissig {
  using System;
  using System.Collections.Generic;

  using DRAVOLIA.Vision.Vissig.Utils;

  /// <summary>
  /// This class contains all variables and methods that are necessary to compute the
  /// optimized signalgroup greendurations for a traffic system.
  /// This computation is based upon the minimal start saturation flow that has been
  /// assigned to each signalgroup and the minimal end saturation flow depending on
  /// the movements' update time constant.
  /// It also includes the minimal start saturation flow assigned to each movement.
  /// The object function that should be optimized is a simplex target function that
  /// has to be maximized.
  /// All signalgroups and movements should be assigned with a volume saturation flow relation.
  /// All signalgroups need to be included in the definition of barriers.
  /// All barriers have a fixed period time that consists of the prior intergreen times and the
  /// summarized greendurations of the signalgroups.
  /// All movements start saturation flows are used as starting values to calculate the
  /// volume slack that should be maximized while calculation.
  /// </summary>
  public class VistroRbcOptimization {
    /// <summary>
    /// the simplex algorithm object that contains all necessary matrix elements for
    /// calculation
    /// </summary>
    private Simplex simplex_;

    /// <summary>
    /// amount of all signalgroups and overlaps
    /// </summary>
    private int signalGroupGreenCount_;

    /// <summary>
    /// amount of barriers
    /// </summary>
    private int barrierCount_;

    /// <summary>
    /// a dictionary that can return the internal used index for a signalgroup
    /// that can be given to the simplex algorithm
    /// </summary>
    private Dictionary<int, int> sgIndex_ = new Dictionary<int, int>();

    /// <summary>
    /// a dictionary that can return all volume indices belonging to a signalgroup
    /// </summary>
    private Dictionary<int, List<int>> sgToVolume_ = new Dictionary<int, List<int>>();

    /// <summary>
    /// Create a new ring-barrier optimization that calculates the signalgroup values
    /// with the given signalgroup and overlap values to achieve the maximal volume
    /// slack.
    /// </summary>
    /// <param name='signalGroups'>a collection of signalgroups to optimize</param>
    /// <param name='overlaps'>a collection of overlaps to optimize</param>
    /// <param name='barrierCount'>the amount of barriers to generate</param>
    public VistroRbcOptimization(ICollection<VistroSgData> signalGroups,
        ICollection<VistroOverlapData> overlaps, int barrierCount) {
      // Columns are laid out as follows: 0 holds each row's constant, 1..signalGroupGreenCount_
      // hold the signalgroup and overlap greens, the next barrierCount_ columns hold the barrier
      // durations, and the last column holds the volume-slack target variable.
      signalGroupGreenCount_ = signalGroups.Count + overlaps.Count;
      barrierCount_ = barrierCount;
      sgToVolume_.Clear();
      sgIndex_.Clear();
      // Indices start at 1 because the pre-increment runs before Add, which keeps column 0 free
      // for constants. With 3 signalgroups and 2 overlaps, the overlaps get columns 4 and 5.
      int i = 0;
      foreach (VistroSgData sg in signalGroups) {
        i++;
        // Add throws if a signalgroup id repeats or an overlap later reuses a signalgroup id,
        // since both share one dictionary.
        sgIndex_.Add(sg.SgId, i);
      }
      foreach (VistroOverlapData ovl in overlaps) {
        i++;
        sgIndex_.Add(ovl.OvlId, i);
      }
      // create simplex with given parameters
      simplex_ = new Simplex(signalGroupGreenCount_ + barrierCount_ + 1);
    }

    /// <summary>
    /// Set the target function to maximize. This is the volume slack.
    /// </summary>
    public void SetTargetFunction() {
      // Row 0 is the objective row. Its only coefficient sits on the target column, so maximizing
      // means maximizing the volume slack variable alone.
      simplex_.SetElement(
          signalGroupGreenCount_ + barrierCount_ + 1, 0, 1.0d);
    }

    /// <summary>
    /// Sets the maximum green time of a given signalgroup.
    /// </summary>
    /// <param name='sg'>the signalgroup to restrict</param>
    /// <param name='maxGreen'>the maximum green time for that signalgroup</param>
    public void RestrictGreenDurationToMaxGreen(int sg, double maxGreen) {
      int index = simplex_.AddInequation();
      simplex_.SetElement(sgIndex_[sg], index, 1.0);
      simplex_.SetElement(0, index, maxGreen);
    }

    /// <summary>
    /// Sets a minimum restriction on the signalgroup that has to have a positive
    /// green time.
    /// </summary>
    /// <param name='sg'>the signalgroup to restrict</param>
    /// <param name='minGreen'>the minimal positive green</param>
    public void RestrictMinGreen(int sg, double minGreen) {
      // This row is the max-green row negated (-g <= -minGreen), which turns the upper bound into
      // a lower bound.
      int index = simplex_.AddInequation();
      simplex_.SetElement(sgIndex_[sg], index, -1.0);
      simplex_.SetElement(0, index, -minGreen);
    }

    /// <summary>
    /// Sets a relation between two signalgroups that have to differ a given amount.
    /// </summary>
    /// <param name='sg1'>the greater signalgroup</param>
    /// <param name='sg2'>the smaller signalgroup</param>
    /// <param name='diff'>the difference the signalgroups have to have relatively</param>
    public void RestrictGreenRelation(int sg1, int sg2, double diff) {
      // The row reads sg2 - sg1 against -diff, the same negated form as the min-green row. So sg1
      // must exceed sg2 by at least diff.
      int index = simplex_.AddInequation();
      simplex_.SetElement(sgIndex_[sg1], index, -1.0);
      simplex_.SetElement(sgIndex_[sg2], index, 1.0);
      simplex_.SetElement(0, index, -diff);
    }

    /// <summary>
    /// Sets the volume and volume slack for a single used signalgroup.
    /// </summary>
    /// <param name='sg'>the signalgroup</param>
    /// <param name='s'>the minimum saturation flow at the beginning of a movement's update</param>
    /// <param name='vc'>the volume used for the update</param>
    public void SetVolumeForSingleSg(int sg, double s, double vc) {
      // Unknown ids are ignored here, unlike the restriction methods, which throw
      // KeyNotFoundException through the indexer.
      if (!sgIndex_.ContainsKey(sg)) {
        return; // this sg is not relevant for the calculation
      }
      // A volume below 1 is raised to 1, so the target column always gets a positive coefficient
      // and a zero or negative vc cannot detach or flip the target in this row.
      double volume = Math.Max(vc, 1.0d);
      int index = simplex_.AddInequation();
      // Column 0 is left unset, so the row relates volume * target to s * green. For s = 0.5,
      // green = 30 and vc = 10, the target is capped at 1.5. Maximizing the target lifts the
      // smallest of these ratios across all volume rows.
      simplex_.SetElement(sgIndex_[sg], index, -s);
      simplex_.SetElement(signalGroupGreenCount_ + barrierCount_ + 1, index,
          volume);
      // save index in volume dictionary
      if (!sgToVolume_.ContainsKey(sg)) {
        sgToVolume_.Add(sg, new List<int>());
      }
      // The row index is kept because SlackVariables is read by the same index in GetVolumeSlack
      // and GetVolumeSlacks.
      sgToVolume_[sg].Add(index);
    }

    /// <summary>
    /// Sets the volume and volume slack for a double used signalgroup.
    /// </summary>
    /// <param name='sg1'>the first signalgroup</param>
    /// <param name='s1'>the minimum saturation flow at the beginning of a movement's update for the 1st signalgroup</param>
    /// <param name='sg2'>the second signalgroup</param>
    /// <param name='s2'>the minimum saturation flow at the beginning of a movement's update for the 2nd signalgroup</param>
    /// <param name='vc'>the volume used for the update</param>
    public void SetVolumeForDoubleSg(int sg1, double s1, int sg2, double s2,
        double vc) {
      // When only one of the two groups is known, the movement is treated as served by that group
      // alone.
      if (!sgIndex_.ContainsKey(sg1) && !sgIndex_.ContainsKey(sg2)) {
        return; // movement is not relevant for signalplan
      }
      double volume = Math.Max(vc, 1.0d);
      if (!sgIndex_.ContainsKey(sg1)) {
        // only sg2 is supported
        SetVolumeForSingleSg(sg2, s2, volume);
        return;
      }
      if (!sgIndex_.ContainsKey(sg2)) {
        // only sg1 is supported
        SetVolumeForSingleSg(sg1, s1, volume);
        return;
      }
      int index = simplex_.AddInequation();
      simplex_.SetElement(sgIndex_[sg1], index, -s1);
      simplex_.SetElement(sgIndex_[sg2], index, -s2);
      simplex_.SetElement(
          signalGroupGreenCount_ + barrierCount_ + 1, index, volume);
      // save index in volume dictionary
      if (!sgToVolume_.ContainsKey(sg1)) {
        sgToVolume_.Add(sg1, new List<int>());
      }
      // The shared row is registered under both groups, so each group's slack query sees this
      // movement.
      sgToVolume_[sg1].Add(index);
      if (!sgToVolume_.ContainsKey(sg2)) {
        sgToVolume_.Add(sg2, new List<int>());
      }
      sgToVolume_[sg2].Add(index);
    }

    /// <summary>
    /// Sets the given barrier for a specific signalgroup. A barrier has a maximum
    /// period time that has to be satisfied by the signalgroups, meaning that the
    /// sum of all signalgroups used and the intergreen times has to equal to the
    /// barrier greenduration.
    /// </summary>
    /// <param name='barrier'>the barrier to set</param>
    /// <param name='sgList'>the signal groups used in the barrier</param>
    /// <param name='sumFixedTimes'>the summarized times for the intergreens</param>
    public void SetSignalgroupsToBarrier(int barrier, List<int> sgList,
        double sumFixedTimes) {
      int index = simplex_.AddEquation();
      foreach (int sg in sgList) {
        // Every id in sgList must be known, or the indexer throws. An empty list ties the barrier
        // to sumFixedTimes alone.
        simplex_.SetElement(sgIndex_[sg], index, 1.0d);
      }
      // barrier is zero-based. The row solves to barrier = sum of greens + sumFixedTimes, e.g.
      // greens 20 and 15 with 8 of intergreens give 43.
      simplex_.SetElement(signalGroupGreenCount_ + barrier + 1, index, -1.0d);
      simplex_.SetElement(0, index, -sumFixedTimes);
    }

    /// <summary>
    /// Sets the given overlap for a specific group of signalgroups. An overlap
    /// describes the time a signalgroup of a barrier is letting into an already
    /// running barrier. It is defined by a signalgroup that runs in another barrier
    /// and is reduced along the time that the two barriers run in parallel. Therefore
    /// the overlap has to be equal to the summarized greendurations of all used
    /// signalgroups.
    /// </summary>
    /// <param name='ovl'>the overlap to update</param>
    /// <param name='sgList'>the signalgroups used to cover the overlap</param>
    public void SetSignalgroupsToOverlap(int ovl, List<int> sgList) {
      int index = simplex_.AddEquation();
      foreach (int sg in sgList) {
        simplex_.SetElement(sgIndex_[sg], index, 1.0d);
      }
      // The overlap column equals the summed greens of sgList, so an overlap cannot be fixed
      // independently of those groups.
      simplex_.SetElement(sgIndex_[ovl], index, -1.0d);
    }

    /// <summary>
    /// Sets the barrier greendurations to a cycletime. The sum of all barrier
    /// greenduration has to equal to the complete cycletime.
    /// </summary>
    /// <param name='cycletime'>the cycletime of signalplan</param>
    public void SetBarriersToCycletime(int cycletime) {
      int index = simplex_.AddEquation();
      for (int i = 0; i < barrierCount_; i++) {
        // With a barrier count of 0 this row only holds the cycletime constant.
        simplex_.SetElement(signalGroupGreenCount_ + i + 1, index, 1.0d);
      }
      simplex_.SetElement(0, index, cycletime);
    }

    /// <summary>
    /// Fixes the green time of the given signalgroup.
    /// </summary>
    /// <param name="sg">the signalgroup to fix</param>
    /// <param name="green">the greentime of the given signalgroup</param>
    public void GreenDurationFix(int sg, double green) {
      int index = simplex_.AddEquation();
      simplex_.SetElement(sgIndex_[sg], index, 1.0d);
      simplex_.SetElement(0, index, green);
    }

    /// <summary>
    /// Starts the computation of the green times for the given elements via simplex
    /// algorithm.
    /// Make sure that you set at least a target function and some restrictions to
    /// the simplex-object.
    /// </summary>
    /// <param name='doTrace'>true to get trace informations for the results</param>
    /// <returns>true if there was a result</returns>
    public bool Compute(bool doTrace) {
      simplex_.TraceEnabled = false;
      simplex_.ResultTraceEnabled = doTrace;
      simplex_.InitialMatrixTraceEnabled = false;
      simplex_.Compute();
      // Both flags must be false for true. A bounded but infeasible result and an unbounded one
      // are both reported as false.
      return (!(simplex_.IsEmpty || simplex_.IsUnbounded));
    }

    /// <summary>
    /// Gets a list of results of the simplex multiplication in their order.
    /// </summary>
    public IList<double> Results {
      get {
        return simplex_.Results;
      }
    }

    /// <summary>
    /// Gets a list of the slack variables in their order.
    /// </summary>
    public IList<double> SlackVariables {
      get {
        return simplex_.SlackVariables;
      }
    }

    /// <summary>
    /// Returns true if the algorithm delivered a bounded but not solvable result.
    /// </summary>
    public bool IsEmpty {
      get {
        return simplex_.IsEmpty;
      }
    }

    /// <summary>
    /// Returns true if the algorithm calculated an unbounded result.
    /// </summary>
    public bool IsUnbounded {
      get {
        return simplex_.IsUnbounded;
      }
    }

    /// <summary>
    /// A precision value to indicate how exact any result has to be.
    /// </summary>
    public double Epsilon {
      get {
        return Simplex.EPSILON;
      }
    }

    /// <summary>
    /// Gets the greenduration for the given signalgroup after calculation.
    /// </summary>
    /// <param name='sg'>the signalgroup</param>
    /// <returns>the resulting signalgroup greenduration</returns>
    public double GetGreenForSG(int sg) {
      // Results is indexed by column, so position 0 is not a signalgroup green.
      return simplex_.Results[sgIndex_[sg]];
    }

    /// <summary>
    /// Gets the greenduration for the given barrier after calculation.
    /// </summary>
    /// <param name='barrier'>the position of the barrier</param>
    /// <returns>the resulting barrier greenduration</returns>
    public double GetGreenForBarrier(int barrier) {
      return simplex_.Results[signalGroupGreenCount_ + barrier + 1];
    }

    /// <summary>
    /// Returns the result for the target function after the simplex calculation.
    /// </summary>
    /// <returns>the result of the simplex</returns>
    public double GetTargetValue() {
      return simplex_.Results[signalGroupGreenCount_ + barrierCount_ + 1];
    }

    /// <summary>
    /// Gets the volume slack given for a specific signalgroup. The volume slack is a
    /// black box function where the result of the target function of the simplex
    /// algorithm is variable. There is no equivalent unit for the volume slack.
    /// If the result is negative, the given signal plan does not satisfy the
    /// given volume. If the result is positive, the signal plan is able to do more
    /// than is necessary for the volume.
    /// </summary>
    /// <param name='sg'>the signalgroup</param>
    /// <returns>minimum volume slack given for the signalgroup</returns>
    public double GetVolumeSlack(int sg) {
      if (sgToVolume_.ContainsKey(sg)) {
        // The large start value is returned unchanged when a group has no volume rows, so callers
        // can tell "no volume" apart from a real slack. With rows present, the smallest slack
        // across the group's movements wins.
        double minSlack = 99999999.9d;
        foreach (int index in sgToVolume_[sg]) {
          minSlack = Math.Min(minSlack, simplex_.SlackVariables[index]);
        }
        return minSlack;
      }
      // This is the same sentinel as above, returned for groups that never received a volume row.
      return 99999999.9d;
    }

    /// <summary>
    /// Gets the volume slacks given for a specific signalgroup. The volume slack is a
    /// black box function where the result of the target function of the simplex
    /// algorithm is variable. There is no equivalent unit for the volume slack.
    /// If the result is negative, the given signal plan does not satisfy the
    /// given volume. If the result is positive, the signal plan is able to do more
    /// than is necessary for the volume.
    /// </summary>
    /// <param name='sg'>the signalgroup</param>
    /// <returns>a list of volume slacks given for the signalgroup</returns>
    public List<double> GetVolumeSlacks(int sg) {
      // Returns an empty list, not null, for groups without volume rows.
      List<double> result = new List<double>();
      if (sgToVolume_.ContainsKey(sg)) {
        foreach (int index in sgToVolume_[sg]) {
          result.Add(simplex_.SlackVariables[index]);
        }
      }
      return result;
    }
  }
}
