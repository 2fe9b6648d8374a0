/*
 * Solves a linear program with a tableau simplex method. Rows live in a dictionary keyed 0 for the
 * target function and 1 upward for constraints; each row is an array whose entry 0 is the constant
 * term and whose entries 1..variablesCount_ are the variable coefficients. All inequations must be
 * added before any equation. Compute runs Step0 (elimination on the equation rows), Step1
 * (pivoting equation slacks out and dropping their columns), Step2 (pivoting until no constant is
 * negative) and Step3 (pivoting until no target coefficient is positive), and every pivot goes
 * through Transform.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace DRAVOLIA.Vision.Vissig.Utils
{
    public class Simplex
    {
        /// <summary>
        /// Creates row 0 for the target function and slot 0 of resultColumn_, so constraint keys
        /// and slack slots start at 1; resultRow_ holds slot 0 plus one slot per variable.
        /// </summary>
        public Simplex(int variablesCount)
        {
            variablesCount_ = variablesCount;

            equationsCount_ = 0;
            inequationsCount_ = 0;
            isEmpty_ = false;
            isUnbounded_ = false;
            result_ = 0.0;
            resultRow_ = new List<double>( variablesCount + 1);
            resultColumn_ = new List<double>();
            for(int i = 0; i < variablesCount + 1; ++i) {
                resultRow_.Add(0.0);
            }
            matrix_ = new Dictionary<int, double[]>();
            this.AddRow();
        }

        /// <summary>
        /// Counts the equation first, so the new row's key and the returned index both equal the
        /// new ConstraintCount.
        /// </summary>
        public int AddEquation()
        {
            equationsCount_++;
            return AddRow();
        }

        public int AddEquation(params double[] equation)
        {
            equationsCount_++;
            return AddRow(equation);
        }

        /// <summary>
        /// The length must be variablesCount_ + 1, with entry 0 as the constant; the values are
        /// copied into row 0, so the caller's array is not kept.
        /// </summary>
        public void SetTargetFunction(params double[] target) {
            if(target.Length != variablesCount_ + 1) {
                throw new ArgumentException(Translator.Translate("Target function and matrix have different number of variables"));
            }

            double[] row = matrix_[0];
            target.CopyTo(row, 0);
        }

        public int AddInequation()
        {
            if (equationsCount_ != 0)
            {
                throw new InvalidOperationException(Translator.Translate("Inequations can no longer be added, if an equation was already added"));
            }
            inequationsCount_++;
            return AddRow();
        }

        public int AddInequation(params double[] inequation)
        {
            if (equationsCount_ != 0)
            {
                throw new InvalidOperationException(Translator.Translate("Inequations can no longer be added, if an equation was already added"));
            }
            inequationsCount_++;
            return AddRow(inequation);
        }

        /// <summary>
        /// Drops the row keyed by the current count and its slack slot, taking it from the
        /// equations while any exist, since equations always follow inequations.
        /// </summary>
        public int RemoveLastCondition() {
            matrix_.Remove(ConstraintCount);
            this.resultColumn_.RemoveAt(ConstraintCount);
            if (equationsCount_ != 0) {
                equationsCount_--;
            }
            else {
                inequationsCount_--;
            }
            return ConstraintCount;
        }

        /// <summary>
        /// Tolerance below which IsElementNull and IsElementNotNull treat an entry as zero;
        /// Transform compares against exact 0.0 instead.
        /// </summary>
        public static readonly double EPSILON = 0.00000001;
        
        /// <summary>
        /// Pivots the stored rows in place and resets only result_, so a second call works on the
        /// transformed tableau with isEmpty_ and isUnbounded_ carried over. The returned value is
        /// row 0's constant after Step3; for an empty or unbounded problem it stays 0.
        /// </summary>
        public double Compute()
        {
            result_ = 0.0;

            int merg1 = ConstraintCount;
            int qerg = variablesCount_;
            // v labels the variable columns (initially 1..n) and mue labels the constraint rows
            // (initially n+1..n+m, their slacks). Transform swaps labels at each pivot, and Step3
            // reads mue to tell original variables from slacks.
            int[] v = new int[variablesCount_ + 1];
            int[] mue = new int[merg1 + 1];
            for (int i = 1; i <= variablesCount_; ++i) {
                v[i] = i;
            }
            for (int j = 1; j <= merg1; ++j) {
                mue[j] = variablesCount_ + j;
            }

            if (traceEnabled_ || initialMatrixTraceEnabled_)
            {
                PrintMatrix(0, 0, merg1, qerg, v, mue);
            }
            if (equationsCount_ != 0)
            {
                // Elimination can drop redundant rows, so merg1 shrinks to the rows still in use.
                merg1 = Step0(inequationsCount_, equationsCount_, variablesCount_, merg1, v, mue);
            }

            if (!isEmpty_)
            {
                // qerg shrinks by one for each equation, because that equation's column is
                // removed.
                qerg = Step1(inequationsCount_, merg1, qerg, v, mue);

                Step2(merg1, qerg, v, mue);

                if (!isEmpty_) {
                    Step3(merg1, variablesCount_, merg1, qerg, v, mue);
                }
            }

            if (traceEnabled_ || initialMatrixTraceEnabled_ || resultTraceEnabled_)
            {
                if (!isEmpty_ && !isUnbounded_)
                {
                    Trace.WriteLine("\nResult:");
                    PrintVector(resultRow_);
                }
                else
                {
                    if (isEmpty_)
                    {
                        Trace.WriteLine("\nEMPTY\n");
                    }
                    if (isUnbounded_)
                    {
                        Trace.WriteLine("\nUNBOUNDED\n");
                    }
                }
            }

            return result_;
        }

        /// <summary>
        /// Eliminates variables one by one from the equation rows m1+1..merg. For variable k, the
        /// first later row with a nonzero coefficient is swapped up to m12, and multiples of it are
        /// subtracted from the rows below. Rows left with all coefficients zero are dropped from
        /// the returned count; if such a row's constant is nonzero, the problem is marked empty.
        /// </summary>
        private int Step0(int m1, int m, int qerg, int merg, int[] v, int[] mue)
        {
            int[] help = new int[ConstraintCount + 1];

            int m12 = m1;
            for (int i = m12 + 1; i <= m; i++) help[i] = i;
            for (int k = 1; k <= qerg; k++)
            {
                int i = m12;
                do i++;
                while ((i <= merg) && (!IsElementNotNull(k, i)));
                if (i <= merg)
                {
                    m12++;
                    if (i != m12) SwapRows(i, m12, help);
                    int h = m12 + 1;
                    for (; h <= merg; ++h)
                    {
                        if (IsElementNotNull(k, h))
                        {
                            // The factor makes entry k of row h zero: a coefficient of 2 under a
                            // pivot of 4 gives factor -0.5.
                            AddRows(h, m12, qerg, -(GetElement(k, h) / GetElement(k, m12)));
                        }
                    }
                }
            }
            int m11 = m12 + 1;
            for (int i = m11; i <= merg; i++)
            {
                if (IsElementNotNull(0, i))
                {
                    if (traceEnabled_)
                    {
                        Trace.WriteLine("Insolvable cause of line " + i.ToString() + ".");
                    }
                    isEmpty_ = true;
                }
            }
            merg = m12;
            if (traceEnabled_)
            {
                PrintMatrix(0, 0, variablesCount_, m12, v, mue);
            }
            return merg;
        }

        /// <summary>
        /// Each equation row whose label is still its own slack (above variablesCount_ +
        /// inequationsCount_) is pivoted on the first variable column that has a nonzero entry in
        /// such a row. That column is then discarded, because an equation's slack must stay zero.
        /// qerg + m12 stays constant, since each pass lowers one and raises the other.
        /// </summary>
        private int Step1(int m1, int merg, int qerg, int[] v, int[] mue)
        {
            int i;

            int m12 = m1;
            while (m12 != merg)
            {
                int k = 0;
                bool not_satisfied = true;
                while (not_satisfied)
                {
                    k++;
                    int j = m1 + 1;
                    for (; j < merg && (mue[j] <= qerg + m12 || IsElementNull(k, j)); j++) ;
                    if ((mue[j] > qerg + m12) && (IsElementNotNull(k, j)))
                    {
                        Transform(j, k, qerg, merg, v, mue);
                        if (k < qerg)
                        {
                            // Moves the last active column qerg, its label and its entry in every
                            // row, into the freed column k, so the active columns stay contiguous
                            // at 1..qerg.
                            v[k] = v[qerg];
                            i = 0;
                            for (; i <= merg; i++) SetElement(k, i, GetElement(qerg, i));
                        }
                        qerg--;
                        m12++;
                        not_satisfied = false;
                    }
                }
            }
            return qerg;
        }

        /// <summary>
        /// Takes the row with the most negative constant and pivots on the column whose negative
        /// entry gives the smallest ratio of target-row entry to that entry; a zero target entry
        /// counts as ratio 0. If that row has no negative entry, the problem is marked empty.
        /// </summary>
        private void Step2(int merg, int qerg, int[] v, int[] mue)
        {
            int k, l;
            bool not_ready;

            not_ready = true;

            #region Step2.1
            while (not_ready)     /* Test of 2.2, if not 2.1 */
            {
                double min2_1 = 0;
                int j2_1 = -1;
                for (int j = 1; j <= merg; j++)
                {
                    if (IsElementNotNull(0, j) && GetElement(0, j) < min2_1)
                    {
                        min2_1 = GetElement(0, j);
                        j2_1 = j;
                    }
                }
                if (j2_1 < 0) /* 2.1 */
                {
                    not_ready = false;
                    continue;
                }
                #endregion
                #region Step2.2
                double min2_2 = 1E20;
                int i2_2 = -1;
                for (int i = 1; i <= qerg; i++)
                {
                    if (IsElementNotNull(i, j2_1) && (GetElement(i, j2_1) < 0))
                    {
                        double h;
                        if (GetElement(i, 0) != 0) h = GetElement(i, 0) / GetElement(i, j2_1);
                        else h = 0;
                        if (h < min2_2)
                        {
                            min2_2 = h;
                            i2_2 = i;
                        }
                    }
                }
                if (i2_2 < 0) /* unbounded */
                {
                    isEmpty_ = true;
                    not_ready = false;
                }
                else { /* go back to 2.1 */
                    k = j2_1; l = i2_2;
                    Transform(k, l, qerg, merg, v, mue);
                }
                #endregion
            }
        }

        /// <summary>
        /// Pivots on the largest positive target-row coefficient until none is left. The row is
        /// chosen by the smallest ratio of constant to positive entry, with ratio 0 when the
        /// constant is near zero. A column with no positive entry marks the problem unbounded.
        /// </summary>
        private void Step3(int m, int q, int merg, int qerg, int[] v, int[] mue)
        {
            int j, l, k;
            bool not_ready = true;

            while (not_ready)
            {
                #region 3.1
                double max3_1 = 0;
                int i3_1 = -1;
                k = 1;
                for (; k <= qerg; k++)
                {
                    if (IsElementNotNull(k, 0) && GetElement(k, 0) > max3_1)
                    {
                        max3_1 = GetElement(k, 0);
                        i3_1 = k;
                    }
                }
                // Nonbasic variables are 0, and each basic variable takes its row's constant. The
                // value goes to resultRow_ when the label is an original variable (1..q) and to
                // resultColumn_ at label - q otherwise; resultRow_[0] is left untouched.
                if (i3_1 < 0) /* 3.1 */
                {
                    result_ = GetElement(0, 0);
                    k = 1;
                    for (; k <= q; k++)
                    {
                        resultRow_[k] = 0;
                    }

                    j = 1;
                    for (; j <= m; j++)
                    {
                        resultColumn_[j] = 0;
                    }

                    j = 1;
                    for (; j <= merg; j++)
                    {
                        if (mue[j] <= q)
                            resultRow_[mue[j]] = GetElement(0, j);
                        else
                            resultColumn_[mue[j] - q] = GetElement(0, j);
                    }
                    not_ready = false;
                }
                #endregion
                #region 3.2
                else
                {
                    double minratio_3_2 = 1E20;
                    int sp3_2 = -1;
                    j = 1;
                    for (; j <= merg; j++)
                    {
                        if (IsElementNotNull(i3_1, j) && GetElement(i3_1, j) > 0)
                        {
                            double ratio;
                            if (IsElementNotNull(0, j))
                                ratio = GetElement(0, j) / GetElement(i3_1, j);
                            else ratio = 0;

                            if (ratio < minratio_3_2)
                            {
                                minratio_3_2 = ratio;
                                sp3_2 = j;
                            }
                        }
                    }
                    if (sp3_2 < 0)     /* unbounded */
                    {
                        isUnbounded_ = true;
                        not_ready = false;
                    }
                    else {
                        Transform(sp3_2, i3_1, qerg, merg, v, mue);
                    }
                }
                #endregion
            }
        }

        #region Properties
        public bool IsEmpty
        {
            get { return isEmpty_; }
        }
        public bool IsUnbounded
        {
            get { return isUnbounded_; }
        }
        /// <summary>
        /// Indexed by constraint number starting at 1; slot 0 belongs to the target row.
        /// </summary>
        public IList<double> SlackVariables {
            get { return this.resultColumn_; }
        }

        public IList<double> Results
        {
            get { return this.resultRow_; }
        }

        public int ConstraintCount {
            get { return inequationsCount_ + equationsCount_; }
        }
        #endregion

        private int AddRow()
        {
            double[] row = new double[variablesCount_ + 1];
            matrix_.Add(ConstraintCount, row);
            resultColumn_.Add(0.0);

            return ConstraintCount;
        }

        /// <summary>
        /// Stores the very array passed in, so when the caller hands over an array rather than
        /// separate values, Compute's pivots write into it.
        /// </summary>
        private int AddRow(double[] content)
        {
            if(content.Length != variablesCount_ + 1)
            {
                throw new ArgumentException(Translator.Translate("Current row and matrix have different number of variables"));
            }

            // the array has been copied
            matrix_.Add(ConstraintCount, content);
            resultColumn_.Add(0.0);

            return ConstraintCount;
        }

        /// <summary>
        /// x is the entry within a row and y is the row key, so GetElement(0, j) is row j's
        /// constant and GetElement(k, 0) is the target coefficient of variable k.
        /// </summary>
        public double GetElement(int x, int y)
        {
            return matrix_[y][x];
        }

        public void SetElement(int x, int y, double value)
        {
            matrix_[y][x] = value;
        }

        public bool IsElementNull(int x, int y)
        {
            return Math.Abs(matrix_[y][x]) <= EPSILON;
        }

        public bool IsElementNotNull(int x, int y)
        {
            return Math.Abs(matrix_[y][x]) > EPSILON;
        }

        /// <summary>
        /// positions is swapped alongside the rows, so it keeps track of each row's original index.
        /// </summary>
        private void SwapRows(int y1, int y2, int[] positions)
        {
            double[] tmp = matrix_[y1];
            matrix_[y1] = matrix_[y2];
            matrix_[y2] = tmp;

            int tmpv = positions[y1];
            positions[y1] = positions[y2];
            positions[y2] = tmpv;
        }

        private void AddRows(int y1, int y2, long variables, double factor)
        {
            for (int i = 0; i <= variables; i++)
            {
                SetElement(i, y1, GetElement(i, y1) + GetElement(i, y2) * factor);
            }
        }

        #region TransformAuxVariables
        /// <summary>
        /// Exchange step on the pivot at row k, column l. It swaps the two labels, replaces the
        /// pivot p by 1/p and divides the rest of row k by p. It then subtracts from every other
        /// row, the target row included, its column-l entry times the new row k, and finally
        /// multiplies those column-l entries by -1/p. Example: pivot 2 becomes 0.5, and a column
        /// entry of 4 in another row becomes -2.
        /// </summary>
        private void Transform(int k, int l, int qerg, int merg, int[] v, int[] mue)
        {
            int tmpv = mue[k];
            mue[k] = v[l];
            v[l] = tmpv;

            int i;
            double factor = 1 / GetElement(l, k);
            SetElement(l, k, factor);
            i = 0;
            for (; i <= qerg; i++)
            {
                if ((i != l) && (GetElement(i, k) != 0.0))
                {
                    SetElement(i, k, GetElement(i, k) * factor);
                }
            }
            int j = 0;
            for (; j <= merg; j++)
            {
                if ((j != k) && (GetElement(l, j) != 0.0))
                {
                    i = 0;
                    for (; i <= qerg; i++)
                    {
                        if ((i != l) && (GetElement(i, k) != 0.0))
                        {
                            SetElement(i, j, GetElement(i, j) - GetElement(l, j) * GetElement(i, k));
                        }
                    }
                }
            }
            j = 0;
            for (; j <= merg; j++)
            {
                if ((j != k) && (GetElement(l, j) != 0.0))
                {
                    SetElement(l, j, GetElement(l, j) * (-factor));
                }
            }
            if (traceEnabled_)
            {
                PrintMatrix(k, l, qerg, merg, v, mue);
            }
        }
        #endregion

        #region Trace

        /// <summary>
        /// traceEnabled_ logs the tableau after every pivot and step, initialMatrixTraceEnabled_
        /// logs only the starting tableau, and resultTraceEnabled_ logs only the outcome; any of
        /// the three logs the outcome.
        /// </summary>
        bool traceEnabled_;
        bool initialMatrixTraceEnabled_;
        bool resultTraceEnabled_;

        public bool TraceEnabled {
            get { return traceEnabled_; }
            set { traceEnabled_ = value; }
        }
        public bool InitialMatrixTraceEnabled {
            get { return initialMatrixTraceEnabled_; }
            set { initialMatrixTraceEnabled_ = value; }
        }
        public bool ResultTraceEnabled {
            get { return resultTraceEnabled_; }
            set { resultTraceEnabled_ = value; }
        }
        public void PrintSeparator()
        {
            Trace.WriteLine("--------------------------------------------------");
        }

        public void PrintMatrix(int k, int l, int qerg, int merg, int[] v, int[] mue)
        {
            Trace.WriteLine("k: " + k.ToString() + "\tl: " + l.ToString() + "\tqerg: " + qerg.ToString() + "\tmerg: " + merg.ToString());
            Trace.WriteLine("V:");
            PrintVector(v);
            Trace.WriteLine("\nMue:");
            PrintVector(mue);
            Trace.WriteLine("");

            // Prints every stored row, including rows that Step0 dropped from the active count.
            foreach(double[] row in matrix_.Values) {
                PrintVector(row);
            }
            
            Trace.WriteLine("");
        }

        public void PrintVector(ICollection<double> vector) {
            foreach(double element in vector) {
                Trace.Write(element.ToString("G5") + "\t");
            }
            Trace.WriteLine("");
        }

        public void PrintVector(ICollection<int> vector) {
            foreach(int element in vector) {
                Trace.Write(((double)element).ToString() + "\t");
            }
            Trace.WriteLine("");
        }
        #endregion

        private Dictionary<int, double[]> matrix_;
        private int variablesCount_;
        private int equationsCount_;
        private int inequationsCount_;
        private double result_;
        private bool isEmpty_, isUnbounded_;
        private List<double> resultRow_;
        private List<double> resultColumn_;
    }
};
