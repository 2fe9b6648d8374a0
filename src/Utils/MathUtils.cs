/*
 * Plane-geometry helpers on Line and Vector: side tests from the sign of a dot product with a
 * rotated direction, point-to-line distance found by removing the projection, intersection of two
 * infinite lines, and a private line–circle quadratic solver. GetCirclePolyline combines them. It
 * intersects the approach and exit lines and sizes a circle around the center so both lines cross
 * it. It then finds where the lines enter that circle and builds a polyline from fromLine's end to
 * toLine's start whose inner points lie on or near the arc.
 */
using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig.Utils
{
    /// <summary>
    /// mathematical utilities for plane geometry with special
    /// algorithms for intersection calculations 
    /// </summary>
    public class MathUtils
    {
        /// <summary>
        /// Returns true when pt lies on the side of the counter-clockwise normal of Begin→End, the
        /// left side when y points up. For Begin (0,0), End (1,0), pt (0,1) the normal is (0,1) and
        /// the product is 1, so true. Points exactly on the line give false here and in
        /// IsRightOfLine.
        /// </summary>
        public static bool IsLeftOfLine(Line line, Vector pt)
        {
            Vector x1 = pt - line.Begin;
            Vector x2 = line.End - line.Begin;
            return (new Vector(-x2.Y, x2.X) * x1) > 0;
        }

        /// <summary>
        /// Mirror of IsLeftOfLine: the same dot product, true only when it is negative.
        /// </summary>
        public static bool IsRightOfLine(Line line, Vector pt)
        {
            Vector x1 = pt - line.Begin;
            Vector x2 = line.End - line.Begin;
            return (new Vector(-x2.Y, x2.X) * x1) < 0;
        }

        /// <summary>
        /// Returns the perpendicular distance from pt to the infinite line through Begin and End.
        /// With onlySegment, returns NaN when the foot of the perpendicular falls outside the
        /// segment, so callers must test with double.IsNaN rather than compare.
        /// </summary>
        public static double Distance(Line line, Vector pt, bool onlySegment)
        {
            Vector x1;
            Vector x2 = line.End - line.Begin;
            Vector x4 = pt - line.Begin;
            Vector x0 = line.Begin;

            // When Begin equals End there is no direction to project on, so the plain distance
            // from Begin to pt is returned, even with onlySegment set.
            if (x0.Equals(line.End))
            { // degenerated
                x0 = pt - line.Begin;
                return x0.Length;
            }

            // Subtracts the projection of pt-Begin onto the direction, leaving the perpendicular
            // component. For Begin (0,0), End (4,0), pt (2,3) the projection is (2,0), the
            // remainder (0,3), and the distance 3.
            x1 = x4 - x2 * ((x2 * x4) / (x2 * x2));
            double erg = x1.Length;

            if (onlySegment)
            {
                x0 = x4 - x1;
                // v is the signed length of the projection along the line. In the example v = 8/4
                // = 2, inside [0,4], so 3 is returned, whereas pt (6,3) gives v = 6 and NaN.
                double v = (x2 * x0) / x2.Length;
                if (v < 0 || x2.Length < v) return double.NaN;
            }

            return erg;
        }

        /// <summary>
        /// Intersects the infinite lines, not the segments: line1 is End + x·(Begin - End) and x is
        /// not range-checked. Returns null when the denominator is exactly zero, meaning parallel
        /// or collinear lines. For line1 (0,0)→(2,2) and line2 (0,2)→(2,0), the denominator is -8,
        /// x is 0.5, and the result is (1,1).
        /// </summary>
        public static Vector? GetIntersection(Line line1, Line line2)
        {
            double ax = line1.End.X;
            double ay = line1.End.Y;
            double bx = line1.Begin.X;
            double by = line1.Begin.Y;
            double cx = line2.End.X;
            double cy = line2.End.Y;
            double dx = line2.Begin.X;
            double dy = line2.Begin.Y;

            double denominator = ((dy - cy) * (bx - ax)) - ((dx - cx) * (by - ay));
            if (denominator != 0)
            {
                double x = ((dx - cx) * (ay - cy) - (dy - cy) * (ax - cx)) / denominator;

                return new Vector(ax + (x * (bx - ax)), ay + (x * (by - ay)));
            }
            return null;
        }

        /// <summary>
        /// Solves |to + u·(from - to) - mid|² = radius² for u, so u = 0 is `to` and u = 1 is
        /// `from`. When sign is true it takes the larger root, otherwise the smaller. When the line
        /// misses the circle it returns `to` unchanged.
        /// </summary>
        private static Vector IntersectLineWithCircle(Vector from, Vector to, Vector mid, double radius, bool sign)
        {
            // line intersects circle
            double cx = mid.X;
            double cy = mid.Y;
            double ax = to.X;
            double ay = to.Y;
            double bx = from.X;
            double by = from.Y;
            // compute quadratic terms for line-sphere intersection
            double U = (bx - ax) * (bx - ax) +
                            (by - ay) * (by - ay);
            double V = 2 * ((bx - ax) * (ax - cx) +
                            (by - ay) * (ay - cy));
            double W = cx * cx + cy * cy +
                            ax * ax + ay * ay -
                            2 * (cx * ax + cy * ay) -
                            radius * radius;
            // B is the discriminant: zero means a tangent with one touching point, negative means
            // no crossing.
            double B = V * V - 4 * U * W;
            double u;
            if (B == 0)
            {
                u = ((-1 * V) + 0) / (2 * U);
            }
            else if (B > 0)
            {
                if (sign)
                {
                    u = ((-1 * V) + Math.Sqrt(B)) / (2 * U);
                }
                else
                {
                    u = ((-1 * V) - Math.Sqrt(B)) / (2 * U);
                }
            }
            else
            {
                u = 0.0;
            }
            return new Vector(ax + (u * (bx - ax)), ay + (u * (by - ay)));
        }

        public static List<Vector> GetCirclePolyline(int pointsCount,
                                               Line fromLine,
                                               Line toLine,
                                               Vector center,
                                               Vector handle)
        {
            double radius = (long)Math.Sqrt(Math.Pow(center.X - handle.X, 2.0)
                                + Math.Pow(center.Y - handle.Y, 2.0));

            // parallel lines (driving straight through) meet nowhere: take the middle between them
            Vector isect = GetIntersection(fromLine, toLine) ?? new Vector((fromLine.End.X + toLine.Begin.X) / 2,
                                                                       (fromLine.End.Y + toLine.Begin.Y) / 2);
            Vector from = fromLine.End;
            Vector to = toLine.Begin;
            // The circle is made 10 larger than the farther of the center's distances to the two
            // lines, so both lines cross it strictly and each intersection has two roots.
            radius = Math.Max(MathUtils.Distance(new Line(from, isect),
                                                center,
                                                false),
                            MathUtils.Distance(new Line(isect, to),
                                                center,
                                                false)
            ) + 10;

            // phase1 takes the root farther toward `from` on the line isect→from. phase2 takes the
            // root farther toward isect on the line to→isect.
            Vector phase1 = IntersectLineWithCircle(from, isect, center, radius, true);

            Vector phase2 = IntersectLineWithCircle(isect, to, center, radius, true);

            List<Vector> newPolyline = new List<Vector>();

            // minimum 4 point, because we want to 
            // meet driving straight through intersection
            if (pointsCount < 6)
            {
                newPolyline.Add(from);
                newPolyline.Add(phase1);
                if (pointsCount == 5)
                {
                    newPolyline.Add(new Vector((phase1.X + phase2.X) / 2,
                                            (phase1.Y + phase2.Y) / 2));
                }
                newPolyline.Add(phase2);
                newPolyline.Add(to);
                return newPolyline;
            }

            newPolyline.Clear();


            // skinnycircle costs us safety distance, with 5 points we can
            // use the whole distance

            Vector line1 = phase1 - from;
            Vector line2 = phase2 - phase1;
            Vector line3 = to - phase2;

            newPolyline.Add(from);
            long index = 1;
            long midIndex = 0;

            // When the exit leg is more than half the chord, one slot after phase2 is kept for
            // that leg's midpoint, so the arc points stop one index earlier.
            if (line3.Length * 2 > line2.Length)
            {
                midIndex = pointsCount - 3;
            }
            else
            {
                midIndex = pointsCount - 2;
            }

            // A circle of half the leg's length around `from`, taking the smaller root, lands at u
            // = 0.5, the midpoint of from and phase1. index counts the points added so far.
            if (line1.Length * 2 > line2.Length)
            {
                Vector p3 = IntersectLineWithCircle(from, phase1, from, line1.Length / 2, false);
                newPolyline.Add(p3);
                index++;
            }

            newPolyline.Add(phase1);
            index++;
            // Adds midIndex - index arc points, so counts of 6 or more yield exactly pointsCount
            // points. For 8 with no leg midpoints: index 2, midIndex 6, four points at 1/5 to 4/5
            // of the chord.
            for (long i = index; i < midIndex; ++i)
            {
                // The smaller root on a circle around phase1 is the point at that distance from
                // phase1 toward phase2.
                Vector p = IntersectLineWithCircle(phase1,
                                                    phase2,
                                                    phase1,
                                                    line2.Length * (i - index + 1) / (midIndex - index + 1),
                                                    false);

                // The smaller root gives center + radius·(p - center)/|p - center|, pushing the
                // chord point radially onto the arc.
                p = IntersectLineWithCircle(center,
                                            p,
                                            center,
                                            radius,
                                            false);

                newPolyline.Add(p);
            }

            // point at the end?
            if (midIndex == pointsCount - 3)
            {
                newPolyline.Add(phase2);

                // Midpoint of the exit leg, found by the same half-length circle around `to`.
                Vector p3 = IntersectLineWithCircle(to, phase2, to, line3.Length / 2, false);
                newPolyline.Add(p3);
                newPolyline.Add(to);
            }
            else
            {
                newPolyline.Add(phase2);
                newPolyline.Add(to);
            }

            return newPolyline;
        }
    }
}
