/*
 * A dense matrix of doubles that can grow by one row or one column at a time, plus a helper that
 * spreads an integer change over a list.
 */
using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig.Utils
{
    public class Matrix
    {
        private double[] values_;
        private int rows_;
        private int columns_;

        public Matrix(int rows, int columns)
        {
            rows_ = rows;
            columns_ = columns;
            values_ = new double[rows * columns];
        }

        /// <summary>
        /// Storage is column-major: x is the row, y the column, and the entry sits at rows_ * y +
        /// x. Adding a row changes that stride, so AddRow has to rebuild the array.
        /// </summary>
        public double this[int x, int y]
        {
            get
            {
                return values_[rows_ * y + x];
            }
            set
            {
                values_[rows_ * y + x] = value;
            }
        }

        public void AddRow()
        {
            int oldRows = rows_;
            rows_++;
            double[] newValues = new double[rows_ * columns_];
            for (int y = 0; y < columns_; ++y)
            {
                for (int x = 0; x < oldRows; ++x)
                {
                    newValues[rows_ * y + x] = values_[oldRows * y + x];
                }
            }
            values_ = newValues;
        }

        /// <summary>
        /// The column-major layout keeps every existing entry at the same position, so the old
        /// block is copied straight across and the new last column stays zero.
        /// </summary>
        public void AddColumn()
        {
            columns_++;
            double[] newValues = new double[rows_ * columns_];

            for (int y = 0; y < columns_ - 1; ++y)
            {
                for (int x = 0; x < rows_; ++x)
                {
                    newValues[rows_ * y + x] = values_[rows_ * y + x];
                }
            }
            values_ = newValues;
        }
    }

    public class ListUtils
    {
        /// <summary>
        /// Adds value to the entries so that their total changes by exactly value, with the
        /// remainder going one unit at a time to the first entries. Example: 7 over three entries
        /// adds 3, 2, 2, and -7 adds -3, -2, -2.
        /// </summary>
        public static void Distribute(int value, List<int> lengths)
        {
            if(value != 0)
            {
                // determine average
                int average = value / lengths.Count;
                int extra = value % lengths.Count;
                // this may sum up to less than required, so an additional distribution is done 
                for (int i = 0; i < lengths.Count; i++)
                {
                    int heightChange = average;
                    if (extra != 0)
                    {
                        heightChange += Math.Sign(extra);
                        extra -= Math.Sign(extra);
                    }
                    lengths[i] += heightChange;
                }
            }
        }
    }
}
