/*
 * Builds a linear program on the Simplex solver for an interstage, one method per constraint
 * family, then solves it and returns the raw result vector. Signal group i (counted from 1) owns
 * columns 2i-1 and 2i, and column 2n+1 is shared by all groups. Column 0 carries the constant term
 * and row 0 the target function. Callers fill the target and the rows first, then call Compute,
 * and read Results only after that.
 */
using System.Collections.Generic;
using DRAVOLIA.Vision.Vissig.Utils;

namespace DRAVOLIA.Vision.Vissig
{
    public class InterstageCalculation
    {
        private Simplex simplex_;
        private int signalGroupCount_;

        public InterstageCalculation(int signalGroupCount)
        {
            signalGroupCount_ = signalGroupCount;

            // One column pair per group plus the shared column: with 3 groups the solver gets 7
            // columns, group 2 uses columns 3 and 4, and the shared column is 7.
            simplex_ = new Simplex(2 * signalGroupCount + 1);
        }

        /// <summary>
        /// targetValues is read at positions 0 to n-1, so it needs at least n entries; the shared
        /// column gets a large negative weight.
        /// </summary>
        public void SetTargetFunction(List<int> targetValues)
        {
            //  the lambda constant is zero
            simplex_.SetElement(0, 0, 0.0);

            //  the epsilon variable gets a big negative values
            simplex_.SetElement(2*signalGroupCount_ + 1, 0, -10000.0);

            //  the target for the signal groups
            for (int i = 1; i <= signalGroupCount_; i++)
            {
                simplex_.SetElement(2*i - 1, 0, targetValues[i-1]);
            }
        }

        public void RestrictGreenDuration(List<int> minValues)
        {
            for (int i = 1; i <= signalGroupCount_; i++)
            {
                // g(start) + min(g(start)->g(end)) <= g(end)
                // g(start) + eps <= g(end)
                // g(start) + eps - g(end) <= 0
                int index = simplex_.AddInequation();
                simplex_.SetElement(2 * i - 1, index, 1);
                simplex_.SetElement(2 * signalGroupCount_ + 1, index, -1);
                simplex_.SetElement(0, index, -minValues[i - 1]);
            }
        }

        public void RestrictGreenEnd()
        {
            for (int i = 1; i <= signalGroupCount_; i++)
            {
                // g(end) + eps <= delta
                int index = simplex_.AddInequation();
                simplex_.SetElement(2 * i, index, 1);
                simplex_.SetElement(2 * signalGroupCount_ + 1, index, -1);
            }
        }

        public void RestrictMinGreen(List<int> minValues)
        {
            for (int i = 1; i <= signalGroupCount_; i++)
            {
                // g(start) + eps >= min(g(start)->g(end))
                int index = simplex_.AddInequation();
                simplex_.SetElement(2 * i - 1, index, -1);
                simplex_.SetElement(0, index, - minValues[i - 1]);
            }
        }

        public void RestrictGreenStart(List<int> minValues)
        {
            for (int i = 1; i <= signalGroupCount_; i++)
            {
                // g(start) + eps = g(end) + min(g(start)->g(end))
                int index = simplex_.AddInequation();
                simplex_.SetElement(2 * i - 1, index, 1);
                simplex_.SetElement(2*i, index, -1);
                simplex_.SetElement(0, index, -minValues[i - 1]);
            }
        }

        public void RestrictInterGreen(int sgIndexFrom, int sgIndexTo, int igValue)
        {
            // sgIndexFrom and sgIndexTo are 1-based, like the loop counters in the other methods.
            int rowIndex = simplex_.AddInequation();
            simplex_.SetElement(2 * sgIndexTo - 1, rowIndex, 1);
            simplex_.SetElement(2 * sgIndexTo, rowIndex, -1);
            simplex_.SetElement(2 * sgIndexFrom, rowIndex, 1);
            simplex_.SetElement(0, rowIndex, -igValue);
        }

        public void LimitGreenEnd(List<bool> endingGreen)
        {
            for (int i = 1; i <= signalGroupCount_; i++)
            {
                // Adds one equation per group. It links column 2i with column 2i-1 when
                // endingGreen holds for that group, and with the shared column otherwise.
                // endingGreen needs n entries.
                int rowIndex = simplex_.AddEquation();
                if (endingGreen[i - 1])
                    simplex_.SetElement(2 * i - 1, rowIndex, -1);
                else
                    simplex_.SetElement(2 * signalGroupCount_ + 1, rowIndex, -1);
                simplex_.SetElement(2 * i, rowIndex, 1);
            }
        }

        public bool Compute()
        {
            simplex_.InitialMatrixTraceEnabled = false;
            simplex_.TraceEnabled = false;
            simplex_.Compute();
            // Returns true only when the solver reports the problem as neither empty nor
            // unbounded.
            return !simplex_.IsEmpty && !simplex_.IsUnbounded;
        }
        
        public IList<double> Results
        {
            get
            {
                return simplex_.Results;
            }
        }

    }
}
