/*
 * A two-dimensional point or direction as a mutable value type, and a line segment class built
 * from two of them. The * operator is overloaded twice: with a double it scales, and with another
 * Vector it returns the dot product, which the geometry code uses for projections and side tests.
 */
using System;
using System.Diagnostics;

namespace DRAVOLIA.Vision.Vissig.Utils
{
    [DebuggerDisplay("({x_}, {y_})")]
    public struct Vector
    {
        private double x_;
        private double y_;

        public Vector(double x, double y)
        {
            x_ = x;
            y_ = y;
        }

        public static Vector Empty()
        {
            return new Vector(0, 0);
        }

        public double Y
        {
            get { return y_; }
            set { y_ = value; }
        }

        public double X
        {
            get { return x_; }
            set { x_ = value; }
        }

        public static Vector operator +(Vector lhs, Vector rhs)
        {
            return new Vector(lhs.X + rhs.X, lhs.Y + rhs.Y);
        }

        public static Vector operator -(Vector lhs, Vector rhs)
        {
            return new Vector(lhs.X - rhs.X, lhs.Y - rhs.Y);
        }

        public static Vector operator *(Vector lhs, double x)
        {
            return new Vector(lhs.X * x, lhs.Y * x);
        }

        public static double operator *(Vector lhs, Vector rhs)
        {
            return lhs.X * rhs.X + lhs.Y * rhs.Y;
        }

        public static explicit operator Vector(System.Drawing.PointF pt)
        {
            return new Vector(pt.X, pt.Y);
        }

        /// <summary>
        /// Scales to length 1 in place; a zero vector gets NaN components, since 1/0 is infinity
        /// and 0 times infinity is NaN.
        /// </summary>
        public void Normalize()
        {
            double factor = 1.0 / this.Length;
            x_ *= factor;
            y_ *= factor;
        }

        public double Length
        {
            get
            {
                return Math.Sqrt(x_ * x_ + y_ * y_);
            }
        }

        public override string ToString()
        {
            return "(" + x_.ToString() + ", " + y_.ToString() + ")";
        }

        /// <summary>
        /// Compares coordinates exactly, with no tolerance; obj must be a boxed Vector, because any
        /// other object or null makes the cast throw.
        /// </summary>
        public override bool Equals(object obj)
        {
            Vector pt = (Vector)obj;
            return pt.X == x_ && pt.Y == y_;
        }

        public override int GetHashCode()
        {
            // Built from the same text as ToString, so vectors with identical coordinates hash
            // alike.
            return ToString().GetHashCode();
        }
    }


    [DebuggerDisplay("{begin_} -> {end_}")]
    public class Line
    {
        private Vector begin_;
        private Vector end_;

        public Line(Vector begin, Vector end)
        {
            begin_ = begin;
            end_ = end;
        }

        public Line(double x1, double y1, double x2, double y2)
        {
            begin_ = new Vector(x1, y1);
            end_ = new Vector(x2, y2);
        }

        public Vector Begin
        {
            get { return begin_; }
            set { begin_ = value; }
        }

        public Vector End
        {
            get { return end_; }
            set { end_ = value; }
        }

        /// <summary>
        /// Midpoint of the segment, reached via the unit direction; for a zero-length line
        /// Normalize yields NaN, so Mean does too.
        /// </summary>
        public Vector Mean
        {
            get
            {
                Vector offset = end_ - begin_;
                double len = offset.Length;

                offset.Normalize();
                return begin_ + offset * 0.5 * len;
            }
        }

        public void Revert()
        {
            Vector tmp = begin_;
            begin_ = end_;
            end_ = tmp;
        }

        public double Length
        {
            get
            {
                return (end_ - begin_).Length;
            }
        }

        /// <summary>
        /// Pushes End outward by back and then Begin outward by front, both in absolute units:
        /// (0,0)-&gt;(10,0) with Extend(2, 3) becomes (-2,0)-&gt;(13,0). Negative values shorten
        /// the line.
        /// </summary>
        public void Extend(double front, double back)
        {
            Vector offset = end_ - begin_;
            offset.Normalize();
            end_ += offset * back;
            offset = begin_ - end_;
            offset.Normalize();
            begin_ += offset * front;
        }

        /// <summary>
        /// Works like Extend but scales by the current length, and front is applied after End has
        /// moved: (0,0)-&gt;(10,0) with ExtendRelative(0.5, 0.5) gives End (15,0), then Begin moves
        /// by half of 15 to (-7.5,0).
        /// </summary>
        public void ExtendRelative(double front, double back)
        {
            Vector offset = end_ - begin_;
            end_ += offset * back;
            offset = begin_ - end_;
            begin_ += offset * front;
        }
    };
}
