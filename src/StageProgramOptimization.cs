/*
 * Builds a linear program over signal group greens, stage durations and a lambda variable, then
 * solves it with Simplex. The constructor gives each signal group id a column from 1 upward and
 * each stage id the columns after those, leaving column 0 for the constant term and the last
 * column for lambda. Each restriction method adds one inequation or equation row and fills it
 * through SetElement, mostly turning millisecond inputs into seconds by dividing by 1000. After
 * the rows are added, Compute solves and the getters read results back through the same
 * id-to-column maps.
 */
using System.Collections.Generic;
using DRAVOLIA.Vision.Vissig.Utils;

namespace DRAVOLIA.Vision.Vissig
{
    public class StageProgramOptimization
    {
        private Simplex simplex_;
        private int signalGroupGreenCount_;
        private int stageCount_;
        
        /// <summary>
        /// Signal group columns run from 1 to signalGroupGreenCount_. Stage columns are these stage
        /// numbers offset by signalGroupGreenCount_, so with 3 groups the first stage lands in
        /// column 4.
        /// </summary>
        private Dictionary<int, int> sgIndex_ = new Dictionary<int, int>();
        private Dictionary<int, int> stageIndex_ = new Dictionary<int, int>();

        public StageProgramOptimization(ICollection<SignalGroup> signalGroups, ICollection<SignalStatePair> stages)
        {
            signalGroupGreenCount_ = signalGroups.Count;
            stageCount_ = stages.Count;

            //  Create mapping from stages ids to columns and inverse mapping for signal group ids
            int index = 0;
            // Columns follow the enumeration order of the collection; Dictionary.Add throws on a
            // duplicate id.
            foreach (SignalGroup signalGroup in signalGroups)
            {
                index++;
                sgIndex_.Add(signalGroup.Id, index);
            }
            index = 0;
            foreach (SignalStatePair stage in stages)
            {
                index++;
                stageIndex_.Add(stage.State, index);
            }

            // With 3 groups and 4 stages, columns 1..3 are greens, 4..7 are stages and 8 is
            // lambda.
            simplex_ = new Simplex(signalGroupGreenCount_ + stageCount_ + 1);
        }

        public void SetTargetFunction()
        {
            //  the lambda constant is one
            simplex_.SetElement(signalGroupGreenCount_ + stageCount_ + 1, 0, 1.0);
        }

        public void RemoveLastCondition()
        {
            simplex_.RemoveLastCondition();
        }

        public void RestrictGreenDurationToCycleTime(int sg, int cycleTime)
        {
            // The green column gets 1 and the constant gets the cycle time in seconds, so 90000 ms
            // becomes 90.0.
            int index = simplex_.AddInequation();
            simplex_.SetElement(sgIndex_[sg], index, 1);
            simplex_.SetElement(0, index, cycleTime / 1000.0);
        }

        public void RestrictMinGreen(Dictionary<int, int> minValues)
        {
            foreach (int sgId in minValues.Keys)
            {
                int index = simplex_.AddInequation();
                // The coefficient and the constant are both negated: a minimum of 5000 ms gives -1
                // on the green column and -5.0 as the constant.
                simplex_.SetElement(sgIndex_[sgId], index, -1);
                simplex_.SetElement(0, index, -minValues[sgId] / 1000.0);
            }
        }

        public void RestrictMinStageDuration(Dictionary<int, int> minValues)
        {
            foreach (int stageId in minValues.Keys)
            {
                int index = simplex_.AddInequation();
                // Same negated form as RestrictMinGreen, but on the stage column found through the
                // offset.
                simplex_.SetElement(signalGroupGreenCount_ + stageIndex_[stageId], index, -1);
                simplex_.SetElement(0, index, - minValues[stageId] / 1000.0);
            }
        }

        public void RestrictSaturation(List<int> sgList, double q)
        {
            // g_yt ... sum of green in stages with intergreening with signal group y.
            // g_yt/c + q*lambda <= g_y/c the _y_ is canceled
            int index = simplex_.AddInequation();
            foreach(int sg in sgList)
            {
                simplex_.SetElement(signalGroupGreenCount_ + sgIndex_[sg], index, -1);
            }
            // q goes into the lambda column; this row gets no constant term.
            simplex_.SetElement(signalGroupGreenCount_ + stageCount_ + 1, index, q);
        }

        public int RestrictSaturation(double q)
        {
            // g_yt ... sum of green in stages with intergreening with signal group y.
            // g_yt/c + q*lambda <= g_y/c the _y_ is canceled
            int index = simplex_.AddInequation();
            // Only the lambda coefficient is set; the returned row index is left for the caller.
            simplex_.SetElement(signalGroupGreenCount_ + stageCount_ + 1, index, q);
            return index;
        }

        public void RestrictStageDuration(int optDuration)
        {
            // Every stage column gets coefficient 1 against optDuration in seconds, tying the sum
            // of all stage durations to that value.
            int index = simplex_.AddEquation();
            for (int i = 1; i <= stageCount_; i++ )
            {
                simplex_.SetElement(signalGroupGreenCount_ + i, index, 1);
            }
            simplex_.SetElement(0, index, optDuration / 1000.0);
        }

        public void GreenDurationInStages(int sg, Dictionary<int, int> greenValues, int additionalGreen)
        {
            int index = simplex_.AddEquation();
            simplex_.SetElement(sgIndex_[sg], index, 1);
            // Stage columns get -1, and the constant is the sum of the dictionary values plus
            // additionalGreen: 10000 and 5000 with 2000 extra give 17.0.
            int sum = 0;
            foreach (int stage in greenValues.Keys)
            {
                simplex_.SetElement(signalGroupGreenCount_ + stageIndex_[stage], index, -1);
                sum += greenValues[stage];
            }
            simplex_.SetElement(0, index, (sum + additionalGreen) / 1000.0);
        }

        public void CapacityAndSaturation(int sg, List<int> stages, double saturation, double additionalCapacity)
        {
            // Here the stage coefficient is -saturation and additionalCapacity is written
            // unscaled.
            int index = simplex_.AddEquation();
            simplex_.SetElement(sgIndex_[sg], index, 1);
            foreach (int stage in stages)
            {
                simplex_.SetElement(signalGroupGreenCount_ + stageIndex_[stage], index, - saturation);
            }
            simplex_.SetElement(0, index, additionalCapacity);
        }

        public int CapacityAndSaturationStart(int sg)
        {
            // Split form of CapacityAndSaturation: call Start for the row, then Stage as needed,
            // then Finish with that same index.
            int index = simplex_.AddEquation();
            simplex_.SetElement(sgIndex_[sg], index, 1);
            return index;
        }

        public void CapacityAndSaturationStage(int index, List<int> stages, double saturation)
        {
            foreach (int stage in stages)
            {
                // Coefficients are scaled by 1000 here, so a saturation of 0.5 writes -500.
                simplex_.SetElement(signalGroupGreenCount_ + stageIndex_[stage], index, - saturation * 1000);
            }
        }

        public void CapacityAndSaturationFinish(int index, double additionalCapacity)
        {
            simplex_.SetElement(0, index, additionalCapacity);
        }

        public void GreenDurationFix(int sg, int green)
        {
            int index = simplex_.AddEquation();
            simplex_.SetElement(sgIndex_[sg], index, 1);
            simplex_.SetElement(0, index, green / 1000.0);
        }

        public void StageDurationFix(int stage, int green)
        {
            int index = simplex_.AddEquation();
            simplex_.SetElement(signalGroupGreenCount_ + stageIndex_[stage], index, 1);
            simplex_.SetElement(0, index, green / 1000.0);
        }

        public bool Compute(bool doTrace)
        {
            // Step tracing is always off; only the result and initial matrix traces follow
            // doTrace.
            simplex_.TraceEnabled = false;
            simplex_.ResultTraceEnabled = doTrace;
            simplex_.InitialMatrixTraceEnabled = doTrace;
            simplex_.Compute();
            // Returns true only when the solver found the problem neither empty nor unbounded.
            return !simplex_.IsEmpty && !simplex_.IsUnbounded;
        }

        public IList<double> Results
        {
            get
            {
                return simplex_.Results;
            }
        }

        public IList<double> SlackVariables
        {
            get
            {
                return simplex_.SlackVariables;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return simplex_.IsEmpty;
            }
        }

        public bool IsUnbounded
        {
            get
            {
                return simplex_.IsUnbounded;
            }
        }

        public double Epsilon
        {
            get
            {
                return Simplex.EPSILON;
            }
        }

        public double GetGreenForSG(int sg)
        {
            // Read without rescaling, so the value stays in the solver's seconds.
            return simplex_.Results[sgIndex_[sg]];
        }

        public double GetGreenForStage(int stage)
        {
            // Converted back to milliseconds: 12.5 becomes 12500.
            return simplex_.Results[signalGroupGreenCount_ + stageIndex_[stage]] * 1000.0;
        }

        public double GetTargetValue()
        {
            // The lambda column, the last one.
            return simplex_.Results[signalGroupGreenCount_ + stageCount_ + 1]; 
        }
    }
}
