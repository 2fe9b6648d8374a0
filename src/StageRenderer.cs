/*
 * Draws a traffic signal stage as a diagram. Each signal group's mappings become arrows, laid out
 * per approach leg in a fixed 100 by 100 model space. Pedestrian crosswalks become crossing lines
 * with arrow heads, and groups without mappings appear as numbered labels on a ring. ComputeArrows
 * builds the geometry once into arrows_, crossings_, notAssigned_ and diameter_; Render rebuilds
 * it only when arrows_ is null or recomputation is forced, then scales the model into the cell and
 * draws crossings, unselected arrows, unassigned labels and, last, the selected group.
 * GetMatchingSignalGroup reverses Render's scaling to hit-test a point and relies on rectangles
 * that Render stores for unassigned groups.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using DRAVOLIA.Vision.Vissig.Utils;
using Line=DRAVOLIA.Vision.Vissig.Utils.Line;
using Matrix=System.Drawing.Drawing2D.Matrix;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// This class renders a stage.
    /// </summary>
    internal class StageRenderer
    {
        // The width of a stage.
        private static readonly float width_ = 100.0f;

        // The height of a stage.
        private static readonly float height_ = 100.0f;

        // The diameter of the circle if the stage has no assigned signal groups.
        private float diameter_;

        // Signal groups which are not assigned with any mapping.
        private Dictionary<int, RectangleF> notAssigned_;

        // Signal groups that have mappings (mapping the signal group to one or more arrows).
        private Dictionary<int, List<Arrow>> arrows_;

        // The pedestrian crossings.
        private List<PedestrianCrossing> crossings_;

        // The X-offset for rendering.        
        private float offsetX_;

        // The Y-offset for rendering.        
        private float offsetY_;

        #region Construction

        /// <summary>
        /// Initializes a default instance of the StageRenderer.
        /// </summary>
        public StageRenderer() {}
        #endregion

        /// <summary>
        /// Model-space width that every layout constant is based on; Width returns the same value.
        /// </summary>
        public static float DefaultWidth
        {
            get { return width_; }
        }

        /// <summary>
        /// Model-space height; ComputeArrows derives diameter_ from it.
        /// </summary>
        public static float DefaultHeight
        {
            get { return height_; }
        }

        /// <summary>
        /// Gets or sets the X-offset for rendering.
        /// </summary>
        public float OffsetX
        {
            get { return offsetX_; }
            set { offsetX_ = value; }
        }

        /// <summary>
        /// Gets or sets the Y-offset for rendering.
        /// </summary>
        public float OffsetY
        {
            get { return offsetY_; }
            set { offsetY_ = value; }
        }

        #region Private methods

        /// <summary>
        /// Computes the distribution of signal groups' mappings by orientation.
        /// </summary>
        private Dictionary<Orientation, IList<KeyValuePair<int, SignalGroupMapping>>>
            GetSignalGroupMappingsSortedByOrientation(SignalControl signalControl)
        {
            // Groups every mapping of every signal group under the mapping's own orientation,
            // paired with the group Id. A group with mappings on three legs appears in three
            // lists, and two mappings on one leg appear twice in one list. The dictionary keeps no
            // particular order. Every value is created as a List, which ComputeArrows relies on
            // when it casts the IList back in order to sort it in place.
            Dictionary<Orientation, IList<KeyValuePair<int, SignalGroupMapping>>>
                result = new Dictionary<Orientation, IList<KeyValuePair<int, SignalGroupMapping>>>();

            // Rebuilt on each call, so label rectangles stored by earlier Renders are discarded.
            // Dictionary.Add throws if two signal groups without mappings share an Id.
            notAssigned_ = new Dictionary<int, RectangleF>();
            foreach (SignalGroup signalGroup in signalControl.SignalGroups)
            {
                // A group with no mappings gets no arrows; Render shows it as a label on the ring
                // instead.
                if (signalGroup.Mappings.Count == 0)
                {
                    notAssigned_.Add(signalGroup.Id, RectangleF.Empty);
                }
                else
                {
                    foreach (SignalGroupMapping signalGroupMapping in signalGroup.Mappings)
                    {
                        if (result.ContainsKey(signalGroupMapping.Orientation))
                        {
                            result[signalGroupMapping.Orientation].Add(new KeyValuePair<int, SignalGroupMapping>(signalGroup.Id, signalGroupMapping));
                        }
                        else
                        {
                            // The first mapping seen for an orientation opens that orientation's
                            // list; later ones append above.
                            List<KeyValuePair<int, SignalGroupMapping>>
                                list = new List<KeyValuePair<int, SignalGroupMapping>>();
                            list.Add(new KeyValuePair<int, SignalGroupMapping>(signalGroup.Id, signalGroupMapping));
                            result[signalGroupMapping.Orientation] = list;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the smallest gap, in orientation numbers, between two legs that have mappings,
        /// including the gap that wraps from the last leg back round to the first. Example, if
        /// NorthWest numbers 7 and the legs number 0, 2 and 6: the gaps are 2 and 4, the wrap is 0
        /// + 8 − 6 = 2, so the result is 2. A single leg yields the NorthWest number plus one.
        /// ComputeArrows picks the narrower lane band when the result is below 2.
        /// </summary>
        private int NeighborDistance
            (Dictionary<Orientation, IList<KeyValuePair<int, SignalGroupMapping>>> mappings)
        {
            int startOrientationNumber = -1;
            int previousOrientationNumber = -1;
            int minimumDistance = Int32.MaxValue;

            List<Orientation> orientations =
                new List<Orientation>(mappings.Keys);
            // Orientations are visited in ascending enum order and numbered through
            // OrientationUtils.OrientationToNumber.
            orientations.Sort();

            foreach (Orientation orientation in orientations)
            {
                int currentOrientationNumber =
                    OrientationUtils.OrientationToNumber(orientation);

                // Set once, from the first visited orientation. Shifting it by the NorthWest
                // number plus one lets the final subtraction measure the wrap-around gap.
                if (startOrientationNumber == -1)
                {
                    startOrientationNumber = currentOrientationNumber +
                        OrientationUtils.OrientationToNumber(Orientation.NorthWest) + 1;
                }

                if (previousOrientationNumber != -1)
                {
                    int distance = currentOrientationNumber - previousOrientationNumber;
                    if (distance < minimumDistance)
                    {
                        minimumDistance = distance;
                    }
                }

                previousOrientationNumber = currentOrientationNumber;
            }

            // Gap from the last orientation forward past NorthWest to the first; the smaller of
            // this and the inner gaps is returned.
            int lastDistance = startOrientationNumber - previousOrientationNumber;
            return (lastDistance < minimumDistance) ? lastDistance : minimumDistance;
        }

        /// <summary>
        /// Rebuilds arrows_ and crossings_ from the grouped mappings. Car lanes share a band of
        /// width DefaultWidth × factor centred across the top of the model; with factor 0.2 the
        /// band runs from 40 to 60. Each leg is laid out in this unrotated position and then
        /// rotated about the model centre by 45 degrees per orientation number, its crossings
        /// included. Pedestrian mappings take their arrows from the crossings that CreateCrosswalks
        /// builds for the same leg.
        /// </summary>
        private void ComputeArrows
            (Dictionary<Orientation, IList<KeyValuePair<int, SignalGroupMapping>>> mappings,
            Infrastructure infrastructure, bool useCompactVersion)
        {
            // Replaced on every call, so arrows from a previous style never mix with the new ones.
            arrows_ = new Dictionary<int, List<Arrow>>();
            crossings_ = new List<PedestrianCrossing>();

            // With nothing mapped, only unassigned labels are drawn, on a ring sized from the full
            // model (diameter 100).
            if (mappings.Count == 0)
            {
                diameter_ = Math.Min(DefaultWidth, DefaultHeight);
                return;
            }

            PointF centerPoint = new PointF(DefaultWidth * 0.5f, DefaultHeight * 0.5f);

            // Starts at 1 so that legs with only pedestrian mappings still leave a nonzero divisor
            // below. It ends as the largest number of car mappings on any leg, which sets the same
            // lane width for every leg.
            int maxsgcount = 1;
            foreach (KeyValuePair<Orientation, IList<KeyValuePair<int, SignalGroupMapping>>> entry in mappings)
            {
                int sgcount = 0;
                foreach (KeyValuePair<int, SignalGroupMapping> sg in entry.Value)
                {
                    if (sg.Value.IsForCars)
                    {
                        ++sgcount;
                    }
                }

                if (maxsgcount < sgcount)
                {
                    maxsgcount = sgcount;
                }
            }

            // Legs one step apart (distance below 2) get the 12-unit band instead of the 20-unit
            // one. Example: factor 0.2 and maxsgcount 2 give widthPerSignalGroup 10, left 40 and
            // right 60.
            float factor = (NeighborDistance(mappings) < 2) ? 0.12f : 0.2f;
            float widthPerSignalGroup = DefaultWidth * factor / (float) maxsgcount;
            float left = DefaultWidth * 0.5f - widthPerSignalGroup * maxsgcount * 0.5f;
            float right = DefaultWidth * 0.5f + widthPerSignalGroup * maxsgcount * 0.5f;

            float dx;
            // The compact view uses the whole band for car lanes. Otherwise lanes shrink to 60% of
            // the band, and in left-hand traffic dx pushes them to the band's right side. With the
            // 40–60 band and maxsgcount 2, lanes are 6 wide and dx = 60 − 12 − 40 = 8, so lanes
            // span 48 to 60. In right-hand traffic they span 40 to 52.
            if (useCompactVersion)
            {
                dx = 0.0f;
            }
            else
            {
                widthPerSignalGroup = (right - left) * 0.6f / (float) maxsgcount;
                dx = infrastructure.IsLeftHandTraffic ?
                     (right - widthPerSignalGroup * maxsgcount - left) : 0.0f;
            }

            // sy is the lane length: car stems run from y = minTiny to y = sy. tiny and tiny2 size
            // the car arrow head from the lane width, each capped at 2 units.
            const float minTiny = 2.0f;
            float sy = DefaultHeight * factor;
            float tiny = Math.Min(2.0f, widthPerSignalGroup * 0.2f);
            float tiny2 = Math.Min(2.0f, widthPerSignalGroup * 0.3f);
            
            // bottom1 is the y of an unrotated car arrow tip. top1 is the y of the crossings,
            // nearer the centre than the car arrows. For factor 0.2: sy 20, bottom1 10, top1 32,
            // diameter_ = 100 − 64 = 36. For factor 0.12: sy 12, bottom1 6, top1 20, diameter_ 60.
            float bottom1 = Math.Max(sy * 0.5f, minTiny);
            float top1 = sy + sy - bottom1 + 2.0f;

            diameter_ = DefaultHeight - (top1 + top1);

            foreach (KeyValuePair<Orientation, IList<KeyValuePair<int, SignalGroupMapping>>> entry in mappings)
            {
                // A fresh matrix per leg, so the rotations of earlier legs do not accumulate.
                Matrix matrix = new Matrix();
                
                int orientationNumber = OrientationUtils.OrientationToNumber(entry.Key);

                // The cast holds because every list was created as a List. Sorting in place also
                // reorders the list held in the dictionary entry.
                List<KeyValuePair<int, SignalGroupMapping>> list =
                    (List<KeyValuePair<int, SignalGroupMapping>>) entry.Value;
                
                // Car mappings take lanes in list order, so this order decides which lane each one
                // gets; see OrientationOrientedComparer.
                list.Sort(new OrientationOrientedComparer(entry.Key));

                // This counts only this leg's car mappings; the lanes are centred by comparing
                // this count with maxsgcount.
                int numberOfCarMappings = 0;
                foreach (KeyValuePair<int, SignalGroupMapping> sg in entry.Value)
                {
                    if (sg.Value.IsForCars)
                    {
                        ++numberOfCarMappings;
                    }
                }

                float xleft, px;
                
                // Centres this leg's car lanes inside the maxsgcount slots. With left 40, dx 0,
                // lanes of 10, maxsgcount 2 and one car mapping: xleft = 40 + (20 − 10) × 0.5 =
                // 45, so that mapping's stem sits at px = 50.
                xleft = left + dx + ((widthPerSignalGroup * maxsgcount) - (widthPerSignalGroup * numberOfCarMappings)) * 0.5f;
                // Rotation about the model centre (50, 50); orientation number 2 turns the leg by
                // 90 degrees.
                float rotation = orientationNumber * 45.0f;
                matrix.RotateAt(rotation, centerPoint);
                // Crossings are built for every leg that has mappings, whether or not any mapping
                // is for pedestrians. They come back already rotated by matrix.
                PedestrianCrossing crossing1, crossing2;
                CreateCrosswalks(entry.Key, infrastructure, matrix, left, right,
                    top1, useCompactVersion, out crossing1, out crossing2);

                for (int i = 0; i < list.Count; ++i)
                {
                    int sgId = list[i].Key;
                    SignalGroupMapping sg = list[i].Value;

                    // Centre of the current lane. Pedestrian mappings also compute it but do not
                    // advance xleft.
                    px = xleft + widthPerSignalGroup * 0.5f;

                    // crossing1 is null only when the infrastructure returned no crosswalk
                    // collection for this leg, and crossing2 is then null as well.
                    if (sg.IsForPedestrians && crossing1 != null)
                    {
                        // A local copy of the crosswalk direction bits, masked below without
                        // changing the mapping.
                        CrosswalkType crossings = sg.TargetsPedestrian;

                        // For a crosswalk spanning the whole leg, each matching pair of direction
                        // bits becomes one arrow across the full crossing. OutLinkInnerToOuter
                        // with InLinkOuterToInner uses crossing1 and its RightArrow;
                        // InLinkInnerToOuter with OutLinkOuterToInner uses crossing2 and its
                        // LeftArrow.
                        if (crossing1.IsForCompleteLeg() && crossing2.IsForCompleteLeg())
                        {
                            if ((crossings & (CrosswalkType.OutLinkInnerToOuter |
                                CrosswalkType.InLinkOuterToInner)) ==
                                (CrosswalkType.OutLinkInnerToOuter | CrosswalkType.InLinkOuterToInner))
                            {
                                Arrow arrow = new Arrow(crossing1.RightInLink, crossing1.LeftOutLink,
                                    crossing1.RightArrow);
                                AddArrowForSignalGroup(sgId, arrow);
                            }

                            if ((crossings & (CrosswalkType.InLinkInnerToOuter |
                                CrosswalkType.OutLinkOuterToInner)) ==
                                (CrosswalkType.InLinkInnerToOuter | CrosswalkType.OutLinkOuterToInner))
                            {
                                Arrow arrow = new Arrow(crossing2.RightInLink, crossing2.LeftOutLink,
                                    crossing2.LeftArrow);
                                AddArrowForSignalGroup(sgId, arrow);
                            }

                            // Keeps only bits shared with TriangleIsland. Link bits are dropped
                            // here even when their partner bit was not set, so none of them reach
                            // the per-bit loop.
                            crossings &= CrosswalkType.TriangleIsland;
                        }

                        // Tests the eight low bits one at a time. Inner-to-outer directions take
                        // their points and head from crossing2, outer-to-inner ones from
                        // crossing1. Bits that the switch does not name skip to the next bit
                        // without adding an arrow.
                        for (int bitmask = 0x0001; bitmask < 256; bitmask <<= 1)
                        {
                            if (((int) crossings & bitmask) != 0)
                            {
                                Arrow arrow;

                                switch ((CrosswalkType) bitmask)
                                {
                                    case CrosswalkType.InLinkInnerToOuter:
                                        arrow = new Arrow(crossing2.LeftInLink, crossing2.RightInLink,
                                            crossing2.RightArrow);
                                        break;

                                    case CrosswalkType.InLinkOuterToInner:
                                        arrow = new Arrow(crossing1.RightInLink, crossing1.LeftInLink,
                                            crossing1.RightArrow);
                                        break;

                                    case CrosswalkType.OutLinkInnerToOuter:
                                        arrow = new Arrow(crossing2.LeftOutLink, crossing2.RightOutLink,
                                            crossing2.LeftArrow);
                                        break;

                                    case CrosswalkType.OutLinkOuterToInner:
                                        arrow = new Arrow(crossing1.RightOutLink, crossing1.LeftOutLink,
                                            crossing1.LeftArrow);
                                        break;

                                    case CrosswalkType.PuTIslandInnerToOuter:
                                        arrow = new Arrow(crossing2.LeftIsland, crossing2.RightIsland,
                                            crossing2.IslandArrow);
                                        break;

                                    case CrosswalkType.PuTIslandOuterToInner:
                                        arrow = new Arrow(crossing1.RightIsland, crossing1.LeftIsland,
                                            crossing1.IslandArrow);
                                        break;

                                    case CrosswalkType.TriangleIslandInnerToOuter:
                                        arrow = new Arrow(crossing2.TriangleLeft, crossing2.TriangleRight,
                                            crossing2.TriangleArrow);
                                        break;

                                    case CrosswalkType.TriangleIslandOuterToInner:
                                        arrow = new Arrow(crossing1.TriangleRight, crossing1.TriangleLeft,
                                            crossing1.TriangleArrow);
                                        break;

                                    default:
                                        continue;
                                }
                                AddArrowForSignalGroup(sgId, arrow);
                            }
                        }
                    }

                    // Each car mapping gets one stem at its lane centre, plus one head per target
                    // direction set in TargetsCar.
                    if (sg.IsForCars)
                    {
                        Orientation carMappings = sg.TargetsCar;
                        Arrow arrow = new Arrow(new PointF(px, minTiny), new PointF(px, sy));

                        for (int bitmask = 0x0001; bitmask < 256; bitmask <<= 1)
                        {
                            if (((int) carMappings & bitmask) != 0)
                            {
                                // n is the target's number relative to this leg; a negative
                                // difference has 8 added. Leg 6 and target 2 give −4, then 4, so
                                // the head turns 180 degrees.
                                int n = OrientationUtils.OrientationToNumber((Orientation) bitmask);
                                n -= orientationNumber;
                                if (n < 0)
                                {
                                    n = 8 + n;
                                }
                                // The head is built pointing toward smaller y with its tip at
                                // bottom1. The second and third points are the open barbs; the
                                // last two lie level with the tip, so an inactive head draws as a
                                // flat bar across the tip.
                                PointF[] arrowPoints =
                                {
                                    new PointF(px, bottom1),
                                    new PointF(px - tiny, bottom1 + tiny2),
                                    new PointF(px + tiny, bottom1 + tiny2),
                                    new PointF(px - tiny, bottom1),
                                    new PointF(px + tiny, bottom1)
                                };

                                // The head is rotated about the branch point while that point is
                                // still unrotated. The leg rotation is applied only afterwards, to
                                // stem and heads together; in the reverse order the heads would
                                // turn about the wrong centre.
                                Matrix m = new Matrix();
                                m.RotateAt(n * 45, arrow.BranchPoint);
                                m.TransformPoints(arrowPoints);

                                // One head per set target bit, so a mapping with three targets
                                // gets three heads sharing one stem.
                                arrow.ToPoints.Add
                                    (new ArrowHead(arrowPoints[0], arrowPoints[1],
                                                   arrowPoints[2], arrowPoints[3], arrowPoints[4]));
                            }
                        }

                        // The whole arrow is moved into the leg's position through its flat point
                        // array.
                        PointF[] pts = arrow.ToPointArray();
                        matrix.TransformPoints(pts);
                        arrow.FromPointArray(pts);

                        AddArrowForSignalGroup(sgId, arrow);

                        // Only car mappings take a lane, so the next car mapping starts one lane
                        // further right.
                        xleft += widthPerSignalGroup;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the two PedestrianCrossing objects of one leg at height y and appends both to
        /// crossings_. Eight x-positions split the band into the triangle island ([0]–[1]), in link
        /// ([2]–[3]), PuT island ([4]–[5]) and out link ([6]–[7]); a crosswalk over the whole leg
        /// spans [2]–[7]. The first line and head of each crosswalk go to crossing1, the second to
        /// crossing2. With ProgressivePedestrians the two lines lie at y and y + 2; otherwise both
        /// share y + 1.
        /// </summary>
        private void CreateCrosswalks(Orientation orientation, Infrastructure infrastructure,
            Matrix matrix, float left, float right, float y, bool useCompactVersion,
            out PedestrianCrossing crossing1, out PedestrianCrossing crossing2)
        {
            ICollection<Crosswalk> crosswalks = infrastructure.GetCrosswalks(orientation);
            // A null collection leaves both crossings null, so ComputeArrows adds no pedestrian
            // arrows for this leg. An empty collection still yields two crossings without type
            // bits.
            if (crosswalks == null)
            {
                crossing1 = null;
                crossing2 = null;
                return;
            }

            Crosswalk specialCrosswalk = null;
            Crosswalk puTCrosswalk = null;
            Crosswalk inCrosswalk = null;
            Crosswalk outCrosswalk = null;

            // size is one fifth of the band; minimumHeightCrosswalk is the gap between the two
            // lines of a progressive crossing.
            int divisionFactor = 5;
            const float minimumHeightCrosswalk = 2.0f;

            CrosswalkType crosswalkTypes = 0x0000;
            // Each crosswalk is classified by exact equality of its type, and a later crosswalk of
            // the same kind replaces an earlier one. A crosswalk carrying all four link
            // directions, with or without both PuT island directions, counts as one crosswalk over
            // the whole leg. It then sets inCrosswalk and outCrosswalk to the same object, which
            // is what the equality test further down detects.
            foreach (Crosswalk c in crosswalks)
            {
                if (c.Crosswalks == CrosswalkType.TriangleIsland)
                {
                    specialCrosswalk = c;
                    crosswalkTypes |= CrosswalkType.TriangleIsland;
                }

                if (c.Crosswalks == CrosswalkType.PuTIsland)
                {
                    puTCrosswalk = c;
                    crosswalkTypes |= CrosswalkType.PuTIsland;
                }

                if (c.Crosswalks == CrosswalkType.InLink)
                {
                    inCrosswalk = c;
                    crosswalkTypes |= CrosswalkType.InLink;
                }

                if (c.Crosswalks == CrosswalkType.OutLink)
                {
                    outCrosswalk = c;
                    crosswalkTypes |= CrosswalkType.OutLink;
                }

                if ((c.Crosswalks == (CrosswalkType.InLinkInnerToOuter |
                    CrosswalkType.OutLinkInnerToOuter |
                    CrosswalkType.InLinkOuterToInner | CrosswalkType.OutLinkOuterToInner)) ||
                    (c.Crosswalks == (CrosswalkType.InLinkInnerToOuter |
                    CrosswalkType.PuTIslandInnerToOuter |
                    CrosswalkType.OutLinkInnerToOuter |
                    CrosswalkType.InLinkOuterToInner |
                    CrosswalkType.PuTIslandOuterToInner |
                    CrosswalkType.OutLinkOuterToInner)))
                {
                    inCrosswalk = c;
                    outCrosswalk = c;

                    crosswalkTypes |= (CrosswalkType.InLinkInnerToOuter |
                        CrosswalkType.OutLinkInnerToOuter |
                        CrosswalkType.InLinkOuterToInner | CrosswalkType.OutLinkOuterToInner);
                }
            }

            // Both crossings carry the same collected type bits, which DrawPedestrianCrossing and
            // IsForCompleteLeg read.
            crossing1 = new PedestrianCrossing(crosswalkTypes);
            crossing2 = new PedestrianCrossing(crosswalkTypes);

            // For the 40–60 band: size 4 and arrowHeadLength = min(2, 1.4) = 1.4.
            float size = (right - left) / divisionFactor;

            float arrowHeadLength = Math.Min(2.0f, size * 0.35f);

            float[] positions;
            float rotation;
            float p;

            // The left-hand tables mirror the right-hand ones about the band centre. Right-hand,
            // non-compact, band 40–60: triangle 36–40, in link 40–51, PuT island 52–54, out link
            // 55–60. Right-hand compact: in link 40–47, island 48–52, out link 53–60.
            if (infrastructure.IsLeftHandTraffic)
            {
                if (useCompactVersion)
                {
                    positions = new float[]
                    {
                        left + 6 * size,
                        left + 5 * size, left + 5 * size,
                        left + 3 * size + 1,
                        left + 3 * size,
                        left + 2 * size,
                        left + 2 * size - 1,
                        left
                    };
                }
                else
                {
                    positions = new float[]
                    {
                        left + 6 * size,
                        left + 5 * size, left + 5 * size,
                        left + size * 2.0f + 1,
                        left + 2 * size, left + 1.5f * size,
                        left + 1.5f * size - 1, left
                    };
                }

                // p equals positions[1] in both branches, so the triangle-island line tilts 45
                // degrees about that end; the sign of the tilt follows the traffic side.
                rotation = -45.0f;
                p = left + 5 * size;
            }
            else
            {
                if (useCompactVersion)
                {
                    positions = new float[]
                    {
                        left - size, left, left, left + 2 * size - 1,
                        left + 2 * size, left + 3 * size, left + 3 * size + 1,
                        left + 5 * size
                    };
                }
                else
                {
                    positions = new float[]
                    {
                        left - size, left, left,
                        left + 3 * size - 1, left + 3 * size, left + 3.5f * size,
                        left + 3.5f * size + 1, left + 5 * size
                    };
                }

                rotation = 45.0f;
                p = left;
            }

            if (specialCrosswalk != null)
            {
                Matrix m = new Matrix();
                m.RotateAt(rotation, new PointF(p, y));

                PointF[] pts;
                if (specialCrosswalk.ProgressivePedestrians)
                {
                    PointF pedestrianCrossingTriangleLeft1
                        = new PointF(positions[0], y);

                    PointF pedestrianCrossingTriangleRight1
                        = new PointF(positions[1], y);

                    PointF pedestrianCrossingTriangleLeft2
                        = new PointF(positions[0], y + minimumHeightCrosswalk);

                    PointF pedestrianCrossingTriangleRight2
                        = new PointF(positions[1], y + minimumHeightCrosswalk);

                    ArrowHead triangleArrow1, triangleArrow2;
                    CreateCrosswalkArrowHead(
                        pedestrianCrossingTriangleLeft1.X, pedestrianCrossingTriangleRight1.X,
                        pedestrianCrossingTriangleLeft1.Y, pedestrianCrossingTriangleLeft2.Y,
                        arrowHeadLength, infrastructure.IsLeftHandTraffic,
                        out triangleArrow1, out triangleArrow2);

                    pts = CrosswalkToPointArray(
                        pedestrianCrossingTriangleLeft1, pedestrianCrossingTriangleRight1,
                        triangleArrow1, pedestrianCrossingTriangleLeft2, pedestrianCrossingTriangleRight2,
                        triangleArrow2);
                }
                else
                {
                    // Non-progressive: one line at y + 1 is passed twice, so crossing1 and
                    // crossing2 share the line and differ only in their heads.
                    PointF pedestrianCrossingTriangleLeft
                        = new PointF(positions[0], y + 1);

                    PointF pedestrianCrossingTriangleRight
                        = new PointF(positions[1], y + 1);

                    ArrowHead triangleArrow1, triangleArrow2;
                    CreateCrosswalkArrowHead(
                        pedestrianCrossingTriangleLeft.X, pedestrianCrossingTriangleRight.X,
                        pedestrianCrossingTriangleLeft.Y, arrowHeadLength,
                        infrastructure.IsLeftHandTraffic, out triangleArrow1, out triangleArrow2);

                    pts = CrosswalkToPointArray(pedestrianCrossingTriangleLeft, pedestrianCrossingTriangleRight,
                        triangleArrow1, pedestrianCrossingTriangleLeft, pedestrianCrossingTriangleRight,
                        triangleArrow2);
                }
                // The triangle gets its own tilt first and then the leg rotation; every other
                // crosswalk below gets only the leg rotation.
                m.TransformPoints(pts);

                matrix.TransformPoints(pts);

                // Indices follow CrosswalkToPointArray: 0–1 first line, 2–6 first head, 7–8 second
                // line, 9–13 second head.
                crossing1.TriangleLeft = pts[0];
                crossing1.TriangleRight = pts[1];
                crossing1.TriangleArrow = new ArrowHead(pts[2], pts[3], pts[4], pts[5], pts[6]);

                crossing2.TriangleLeft = pts[7];
                crossing2.TriangleRight = pts[8];
                crossing2.TriangleArrow = new ArrowHead(pts[9], pts[10], pts[11],
                    pts[12], pts[13]);
            }
            else
            {
                // Point.Empty converts to the origin. DrawPedestrianCrossing reads these fields
                // only when the type has triangle-island bits, which requires a triangle
                // crosswalk.
                crossing1.TriangleLeft = Point.Empty;
                crossing1.TriangleRight = Point.Empty;

                crossing2.TriangleLeft = Point.Empty;
                crossing2.TriangleRight = Point.Empty;
            }

            // Whole-leg crosswalk: only LeftOutLink, RightInLink and the two arrows are used,
            // spanning positions[2] to positions[7], and the separate link and island points are
            // cleared. Both crossings get the same pair of heads: the head at positions[2] as
            // RightArrow, the one at positions[7] as LeftArrow. In the progressive case the second
            // line is listed from positions[7] back to positions[2].
            if (inCrosswalk != null && inCrosswalk == outCrosswalk)
            {
                crossing1.LeftInLink = Point.Empty;
                crossing1.RightOutLink = Point.Empty;
                crossing1.LeftIsland = Point.Empty;
                crossing1.RightIsland = Point.Empty;

                crossing2.LeftInLink = Point.Empty;
                crossing2.RightOutLink = Point.Empty;
                crossing2.LeftIsland = Point.Empty;
                crossing2.RightIsland = Point.Empty;

                PointF[] pts;
                if (inCrosswalk.ProgressivePedestrians)
                {
                    PointF pedestrianCrossingLeftOutLink1
                        = new PointF(positions[2], y);

                    PointF pedestrianCrossingRightInLink1
                        = new PointF(positions[7], y);

                    PointF pedestrianCrossingRightInLink2
                        = new PointF(positions[7], y + minimumHeightCrosswalk);

                    PointF pedestrianCrossingLeftOutLink2
                        = new PointF(positions[2], y + minimumHeightCrosswalk);

                    ArrowHead arrow1, arrow2;
                    CreateCrosswalkArrowHead(
                        pedestrianCrossingLeftOutLink1.X, pedestrianCrossingRightInLink1.X,
                        pedestrianCrossingLeftOutLink1.Y, pedestrianCrossingLeftOutLink2.Y,
                        arrowHeadLength, infrastructure.IsLeftHandTraffic, out arrow1, out arrow2);

                    pts = CrosswalkToPointArray(
                        pedestrianCrossingLeftOutLink1, pedestrianCrossingRightInLink1,
                        arrow1, pedestrianCrossingRightInLink2, pedestrianCrossingLeftOutLink2, arrow2);
                }
                else
                {
                    PointF pedestrianCrossingLeftOutLink
                        = new PointF(positions[2], y + 1);

                    PointF pedestrianCrossingRightInLink
                        = new PointF(positions[7], y + 1);

                    ArrowHead arrow1, arrow2;
                    CreateCrosswalkArrowHead(
                        pedestrianCrossingLeftOutLink.X, pedestrianCrossingRightInLink.X,
                        pedestrianCrossingLeftOutLink.Y, arrowHeadLength,
                        infrastructure.IsLeftHandTraffic, out arrow1, out arrow2);

                    pts = CrosswalkToPointArray(pedestrianCrossingLeftOutLink, pedestrianCrossingRightInLink,
                        arrow1, pedestrianCrossingLeftOutLink, pedestrianCrossingRightInLink, arrow2);
                }

                // Only the leg rotation applies, so these lines stay parallel to the band.
                matrix.TransformPoints(pts);

                crossing1.LeftOutLink = pts[0];
                crossing1.RightInLink = pts[1];
                crossing1.LeftArrow = new ArrowHead(pts[9], pts[10], pts[11], pts[12], pts[13]);
                crossing1.RightArrow = new ArrowHead(pts[2], pts[3], pts[4], pts[5], pts[6]);

                crossing2.LeftOutLink = pts[7];
                crossing2.RightInLink = pts[8];
                crossing2.LeftArrow = new ArrowHead(pts[9], pts[10], pts[11], pts[12], pts[13]);
                crossing2.RightArrow = new ArrowHead(pts[2], pts[3], pts[4], pts[5], pts[6]);
            }
            else
            {
                // Separate crosswalks: each present one fills its own pair of points and one head
                // per crossing (RightArrow for the in link, IslandArrow, LeftArrow for the out
                // link). Missing ones are set to the origin.
                if (inCrosswalk != null)
                {
                    PointF[] pts;
                    if (inCrosswalk.ProgressivePedestrians)
                    {
                        PointF pedestrianCrossingLeftInLink1
                            = new PointF(positions[2], y);

                        PointF pedestrianCrossingRightInLink1
                            = new PointF(positions[3], y);

                        PointF pedestrianCrossingLeftInLink2
                            = new PointF(positions[2], y + minimumHeightCrosswalk);

                        PointF pedestrianCrossingRightInLink2
                            = new PointF(positions[3], y + minimumHeightCrosswalk);

                        ArrowHead arrow1, arrow2;
                        CreateCrosswalkArrowHead(
                            pedestrianCrossingLeftInLink1.X, pedestrianCrossingRightInLink1.X,
                            pedestrianCrossingLeftInLink1.Y, pedestrianCrossingLeftInLink2.Y,
                            arrowHeadLength, infrastructure.IsLeftHandTraffic, out arrow1, out arrow2);

                        pts = CrosswalkToPointArray(
                            pedestrianCrossingLeftInLink1, pedestrianCrossingRightInLink1,
                            arrow1, pedestrianCrossingLeftInLink2, pedestrianCrossingRightInLink2, arrow2);
                    }
                    else
                    {
                        PointF pedestrianCrossingLeftInLink
                            = new PointF(positions[2], y + 1);

                        PointF pedestrianCrossingRightInLink
                            = new PointF(positions[3], y + 1);

                        ArrowHead arrow1, arrow2;
                        CreateCrosswalkArrowHead(
                            pedestrianCrossingLeftInLink.X, pedestrianCrossingRightInLink.X,
                            pedestrianCrossingLeftInLink.Y, arrowHeadLength,
                            infrastructure.IsLeftHandTraffic, out arrow1, out arrow2);

                        pts = CrosswalkToPointArray(pedestrianCrossingLeftInLink, pedestrianCrossingRightInLink,
                            arrow1, pedestrianCrossingLeftInLink, pedestrianCrossingRightInLink, arrow2);
                    }

                    matrix.TransformPoints(pts);

                    crossing1.LeftInLink = pts[0];
                    crossing1.RightInLink = pts[1];
                    crossing1.RightArrow = new ArrowHead(pts[2], pts[3], pts[4], pts[5], pts[6]);

                    crossing2.LeftInLink = pts[7];
                    crossing2.RightInLink = pts[8];
                    crossing2.RightArrow = new ArrowHead(pts[9], pts[10], pts[11], pts[12], pts[13]);
                }
                else
                {
                    crossing1.LeftInLink = Point.Empty;
                    crossing1.RightInLink = Point.Empty;

                    crossing2.LeftInLink = Point.Empty;
                    crossing2.RightInLink = Point.Empty;
                }

                if (puTCrosswalk != null)
                {
                    PointF[] pts;
                    if (puTCrosswalk.ProgressivePedestrians)
                    {
                        PointF pedestrianCrossingLeftIsland1
                            = new PointF(positions[4], y);

                        PointF pedestrianCrossingRightIsland1
                            = new PointF(positions[5], y);

                        PointF pedestrianCrossingLeftIsland2
                            = new PointF(positions[4], y + minimumHeightCrosswalk);

                        PointF pedestrianCrossingRightIsland2
                            = new PointF(positions[5], y + minimumHeightCrosswalk);

                        ArrowHead arrow1, arrow2;
                        CreateCrosswalkArrowHead(
                            pedestrianCrossingLeftIsland1.X, pedestrianCrossingRightIsland1.X,
                            pedestrianCrossingLeftIsland1.Y, pedestrianCrossingLeftIsland2.Y,
                            arrowHeadLength, infrastructure.IsLeftHandTraffic, out arrow1, out arrow2);

                        pts = CrosswalkToPointArray(
                            pedestrianCrossingLeftIsland1, pedestrianCrossingRightIsland1,
                            arrow1, pedestrianCrossingLeftIsland2, pedestrianCrossingRightIsland2, arrow2);
                    }
                    else
                    {
                        PointF pedestrianCrossingLeftIsland
                            = new PointF(positions[4], y + 1);

                        PointF pedestrianCrossingRightIsland
                            = new PointF(positions[5], y + 1);

                        ArrowHead arrow1, arrow2;
                        CreateCrosswalkArrowHead(
                            pedestrianCrossingLeftIsland.X, pedestrianCrossingRightIsland.X,
                            pedestrianCrossingLeftIsland.Y, arrowHeadLength,
                            infrastructure.IsLeftHandTraffic, out arrow1, out arrow2);

                        pts = CrosswalkToPointArray(pedestrianCrossingLeftIsland, pedestrianCrossingRightIsland,
                            arrow1, pedestrianCrossingLeftIsland,
                            pedestrianCrossingRightIsland, arrow2);
                    }

                    matrix.TransformPoints(pts);

                    crossing1.LeftIsland = pts[0];
                    crossing1.RightIsland = pts[1];
                    crossing1.IslandArrow = new ArrowHead(pts[2], pts[3], pts[4], pts[5], pts[6]);

                    crossing2.LeftIsland = pts[7];
                    crossing2.RightIsland = pts[8];
                    crossing2.IslandArrow = new ArrowHead(pts[9], pts[10], pts[11], pts[12], pts[13]);
                }
                else
                {
                    crossing1.LeftIsland = Point.Empty;
                    crossing1.RightIsland = Point.Empty;

                    crossing2.LeftIsland = Point.Empty;
                    crossing2.RightIsland = Point.Empty;
                }

                if (outCrosswalk != null)
                {
                    PointF[] pts;
                    if (outCrosswalk.ProgressivePedestrians)
                    {
                        PointF pedestrianCrossingLeftOutLink1
                            = new PointF(positions[6], y);

                        PointF pedestrianCrossingRightOutLink1
                            = new PointF(positions[7], y);

                        PointF pedestrianCrossingLeftOutLink2
                            = new PointF(positions[6], y + minimumHeightCrosswalk);

                        PointF pedestrianCrossingRightOutLink2
                            = new PointF(positions[7], y + minimumHeightCrosswalk);

                        ArrowHead arrow1, arrow2;
                        CreateCrosswalkArrowHead(
                            pedestrianCrossingLeftOutLink1.X, pedestrianCrossingRightOutLink1.X,
                            pedestrianCrossingLeftOutLink1.Y, pedestrianCrossingLeftOutLink2.Y,
                            arrowHeadLength, infrastructure.IsLeftHandTraffic, out arrow1, out arrow2);

                        pts = CrosswalkToPointArray(
                            pedestrianCrossingLeftOutLink1, pedestrianCrossingRightOutLink1,
                            arrow1, pedestrianCrossingLeftOutLink2, pedestrianCrossingRightOutLink2, arrow2);
                    }
                    else
                    {
                        PointF pedestrianCrossingLeftOutLink = new PointF(positions[6], y + 1);
                        PointF pedestrianCrossingRightOutLink = new PointF(positions[7], y + 1);

                        ArrowHead arrow1, arrow2;
                        CreateCrosswalkArrowHead(pedestrianCrossingLeftOutLink.X,
                            pedestrianCrossingRightOutLink.X, pedestrianCrossingLeftOutLink.Y,
                            arrowHeadLength, infrastructure.IsLeftHandTraffic, out arrow1, out arrow2);

                        pts = CrosswalkToPointArray(
                            pedestrianCrossingLeftOutLink, pedestrianCrossingRightOutLink,
                            arrow1, pedestrianCrossingLeftOutLink, pedestrianCrossingRightOutLink, arrow2);
                    }

                    matrix.TransformPoints(pts);

                    crossing1.LeftOutLink = pts[0];
                    crossing1.RightOutLink = pts[1];
                    crossing1.LeftArrow = new ArrowHead(pts[2], pts[3], pts[4], pts[5], pts[6]);

                    crossing2.LeftOutLink = pts[7];
                    crossing2.RightOutLink = pts[8];
                    crossing2.LeftArrow = new ArrowHead(pts[9], pts[10], pts[11], pts[12], pts[13]);
                }
                else
                {
                    crossing1.LeftOutLink = Point.Empty;
                    crossing1.RightOutLink = Point.Empty;

                    crossing2.LeftOutLink = Point.Empty;
                    crossing2.RightOutLink = Point.Empty;
                }
            }

            // Appended as a pair, so crossings_ holds crossing1 then crossing2 for each leg, in
            // the order ComputeArrows visits the legs.
            crossings_.Add(crossing1);
            crossings_.Add(crossing2);
        }

        /// <summary>
        /// Flattens two lines and their heads into 14 points so that one matrix call transforms
        /// them all. The ArrowHead field order here matches the order in which callers pass indices
        /// 2–6 and 9–13 back to the ArrowHead constructor.
        /// </summary>
        private PointF[] CrosswalkToPointArray(PointF fromPoint1, PointF toPoint1, ArrowHead  arrowHead1,
            PointF fromPoint2, PointF toPoint2, ArrowHead  arrowHead2)
        {
            return new PointF[]
                {
                    fromPoint1, toPoint1, arrowHead1.HeadPoint, arrowHead1.LeftPointActivated,
                    arrowHead1.RightPointActivated, arrowHead1.LeftPointDeactivated,
                    arrowHead1.RightPointDeactivated, fromPoint2, toPoint2, arrowHead2.HeadPoint,
                    arrowHead2.LeftPointActivated, arrowHead2.RightPointActivated,
                    arrowHead2.LeftPointDeactivated, arrowHead2.RightPointDeactivated
                };
        }

        /// <summary>
        /// Heads for two parallel lines at y1 and y2. Each open head has a single barb, above the
        /// line for the first head and below it for the second. Its inactive form collapses to a
        /// short segment through the tip. Right-hand, left 40, length 1.4, width 0.84: tip (40,
        /// y1), barbs (41.4, y1 − 0.84) and (41.4, y1). With the mirrored position tables, each
        /// head points away from the other end of its line.
        /// </summary>
        private void CreateCrosswalkArrowHead(float left, float right, float y1, float y2,
            float arrowHeadLength, bool isLeftHandTraffic, out ArrowHead arrowHead1, out ArrowHead arrowHead2)
        {
            float width = 0.6f * arrowHeadLength;

            if (isLeftHandTraffic)
            {
                arrowHead1 = new ArrowHead(new PointF(left, y1), new PointF(left - arrowHeadLength, y1 - width), new PointF(left - arrowHeadLength, y1), new PointF(left, y1 - width), new PointF(left, y1));
                arrowHead2 = new ArrowHead(new PointF(right, y2), new PointF(right + arrowHeadLength, y2 + width), new PointF(right + arrowHeadLength, y2), new PointF(right, y2 + width), new PointF(right, y2));
            }
            else
            {
                arrowHead1 = new ArrowHead(new PointF(left, y1), new PointF(left + arrowHeadLength, y1 - width), new PointF(left + arrowHeadLength, y1), new PointF(left, y1 - width), new PointF(left, y1));
                arrowHead2 = new ArrowHead(new PointF(right, y2), new PointF(right - arrowHeadLength, y2 + width), new PointF(right - arrowHeadLength, y2), new PointF(right, y2 + width), new PointF(right, y2));
            }
        }

        /// <summary>
        /// Single-line variant: both heads sit on one line at y, with symmetric barbs at y ± width.
        /// The inactive form is a bar of length 2 × width through the tip. Barb direction follows
        /// the traffic side as in the two-line variant.
        /// </summary>
        private void CreateCrosswalkArrowHead(float left, float right, float y,
            float arrowHeadLength, bool isLeftHandTraffic, out ArrowHead arrowHead1, out ArrowHead arrowHead2)
        {
            float width = 0.6f * arrowHeadLength;

            if (isLeftHandTraffic)
            {
                arrowHead1 = new ArrowHead(new PointF(left, y), new PointF(left - arrowHeadLength, y - width), new PointF(left - arrowHeadLength, y + width), new PointF(left, y - width), new PointF(left, y + width));
                arrowHead2 = new ArrowHead(new PointF(right, y), new PointF(right + arrowHeadLength, y - width), new PointF(right + arrowHeadLength, y + width), new PointF(right, y - width), new PointF(right, y + width));
            }
            else
            {
                arrowHead1 = new ArrowHead(new PointF(left, y), new PointF(left + arrowHeadLength, y - width), new PointF(left + arrowHeadLength, y + width), new PointF(left, y - width), new PointF(left, y + width));
                arrowHead2 = new ArrowHead(new PointF(right, y), new PointF(right - arrowHeadLength, y - width), new PointF(right - arrowHeadLength, y + width), new PointF(right, y - width), new PointF(right, y + width));
            }
        }

        /// <summary>
        /// Appends to the group's list and creates the list on first use, so a group keeps every
        /// arrow from every leg.
        /// </summary>
        private void AddArrowForSignalGroup(int signalGroupId, Arrow arrow)
        {
            if (arrows_.ContainsKey(signalGroupId))
            {
                arrows_[signalGroupId].Add(arrow);
            }
            else
            {
                List<Arrow> list = new List<Arrow>();
                list.Add(arrow);
                arrows_.Add(signalGroupId, list);
            }
        }
        
        #endregion

        #region Public members

        /// <summary>
        /// Rebuilds all geometry for the style's signal control. It also resets the unassigned
        /// label rectangles, so hit-testing those groups works again only after the next Render.
        /// Render calls this itself only when arrows_ is null or recomputation is forced, so a
        /// changed style or infrastructure shows only through one of those.
        /// </summary>
        public void ComputeArrows(StageStyle style)
        {
            Dictionary<Orientation, IList<KeyValuePair<int, SignalGroupMapping>>>
                mappings = GetSignalGroupMappingsSortedByOrientation(style.SignalControl);

            ComputeArrows(mappings, style.SignalControl.Infrastructure, style.UseCompactView);
        }

        /// <summary>
        /// Renders the stage with the specified style.
        /// </summary>
        /// <param name="graphics">Graphics instance to use.</param>
        /// <param name="stageUsage">Stage to render.</param>
        /// <param name="selectedSignalGroupId">Id of the signal group to highlight (set 0 if none).</param>
        /// <param name="style">Style to use.</param>
        /// <param name="foreColor">Foreground color to use.</param>
        /// <param name="backColor">Background color to use.</param>
        /// <param name="nameForeColor">Foreground color to use for the stage name.</param>
        /// <param name="nameBackColor">Background color to use for the stage name.</param>
        /// <param name="font">Font to use.</param>
        /// <param name="cellBounds">Bounds of the cell in which the stage
        /// is to be rendered.</param>
        /// <param name="forceRecomputationOfArrows">Whether the arrows need
        /// to be recomputed.</param>
        public void Render(IGraphics graphics, StageUsage stageUsage, int selectedSignalGroupId, StageStyle style, Color foreColor, Color backColor, Color nameForeColor, Color nameBackColor, Font font, Rectangle cellBounds, bool forceRecomputationOfArrows)
        {
            // The diagram is drawn first, so the position number lies on top of it.
            Render(graphics, stageUsage.Stage, selectedSignalGroupId, style, foreColor, backColor, nameForeColor, nameBackColor, font, cellBounds, forceRecomputationOfArrows);
            // A position of −1 draws no number. The overlay uses the model-to-cell scale without
            // offsets: a 200 × 150 cell gives factor 1.5, a 150-pixel square at the cell's
            // top-left and a 30-point bold number at alpha 127.
            if (stageUsage.Position != -1)
            {
                float factor1 = cellBounds.Width / width_;
                float factor2 = cellBounds.Height / height_;
                float factor = Math.Min(factor1, factor2);
                float w = 100 * factor;
                float fs = 20 * factor;
                Font f = new Font(font.FontFamily, fs, FontStyle.Bold);
                string s = stageUsage.Position.ToString();
                Color c = Color.FromArgb(127, foreColor);
                // draw text (centered)
                StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                graphics.DrawString(s, f, new SolidBrush(c), new RectangleF(cellBounds.Left, cellBounds.Top, w,w),
                    format);
            }
        }

        /// <summary>
        /// Renders the stage with the specified style.
        /// </summary>
        /// <param name="graphics">Graphics instance to use.</param>
        /// <param name="stage">Stage to render.</param>
        /// <param name="selectedSignalGroupId">Id of the signal group to highlight (set 0 if none).</param>
        /// <param name="style">Style to use.</param>
        /// <param name="foreColor">Foreground color to use.</param>
        /// <param name="backColor">Background color to use.</param>
        /// <param name="nameForeColor">Foreground color to use for the stage name.</param>
        /// <param name="nameBackColor">Background color to use for the stage name.</param>
        /// <param name="font">Font to use.</param>
        /// <param name="cellBounds">Bounds of the cell in which the stage
        /// is to be rendered.</param>
        /// <param name="forceRecomputationOfArrows">Whether the arrows need
        /// to be recomputed.</param>
        public void Render(IGraphics graphics, Stage stage, int selectedSignalGroupId,
            StageStyle style, Color foreColor, Color backColor, Color nameForeColor, Color nameBackColor,
            Font font, Rectangle cellBounds, bool forceRecomputationOfArrows)
        {
            // Geometry is cached between calls, and a null arrows_ means it was never computed.
            if ((arrows_ == null) || forceRecomputationOfArrows)
            {
                ComputeArrows(style);
            }

            graphics.DrawRectangle(cellBounds, null, new SolidBrush(backColor));

            // A uniform scale that fits the model region from the offset to DefaultWidth and
            // DefaultHeight into the cell. A 200 × 150 cell with no offsets gives min(2, 1.5) =
            // 1.5.
            float factor1 = cellBounds.Width / (DefaultWidth - offsetX_);
            float factor2 = cellBounds.Height / (DefaultHeight - offsetY_);

            float factor = Math.Min(factor1, factor2);

            // Matrix.Scale and Translate prepend by default, so points are translated by the
            // negative offset first and scaled second: model point p becomes (p − offset) × factor
            // relative to the cell. The draw methods add cellBounds.Left and Top afterwards.
            Matrix transformMatrix = new Matrix();
            transformMatrix.Scale(factor, factor);
            transformMatrix.Translate(-offsetX_, -offsetY_);

            // Labels shrink with the diagram but never exceed the given font. A 12-point font at
            // factor 1.5 gives 4.5; only a factor of 4 or more keeps 12.
            float smallFontSize = Math.Min(font.Size, font.Size * factor * 0.25f);
            Font smallFont = new Font(font.FontFamily, smallFontSize);

            if (style.ShowStageName)
            {
                // The name box is sized in pixels, not model units: 60 pixels wide plus 2-pixel
                // margins and one line of font1 high. Only the font shrinks, when factor is below
                // 1.
                Font font1 = new Font(font.FontFamily, Math.Min(font.Size, font.Size * factor));

                PointF[] points =
                {
                    new PointF(2.0f, 2.0f),
                    new PointF(DefaultWidth * 0.6f, font1.Height + 1.0f)
                };

                StringFormat format = new StringFormat(StringFormatFlags.LineLimit);
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.Alignment = StringAlignment.Near;
                format.LineAlignment = StringAlignment.Center;

                RectangleF rect1 = new RectangleF(
                    cellBounds.Left, cellBounds.Top,
                    2.0f * points[0].X + points[1].X,
                    2.0f * points[0].Y + points[1].Y);

                // The gradient rectangle is 2 pixels wider than the filled one, so the gradient's
                // end colour lies just beyond the filled area.
                RectangleF rect2 = new RectangleF(rect1.Left, rect1.Top, rect1.Width + 2.0f, rect1.Height);

                graphics.DrawRectangle(rect1, null,
                    new LinearGradientBrush(rect2,
                    Color.FromArgb(255, style.SelectedNeutralSignalGroupColor),
                    Color.FromArgb(255, nameBackColor), 0.0f));

                graphics.DrawString(stage.ToString(), font1, new SolidBrush(nameForeColor),
                    new RectangleF(
                    points[0].X + cellBounds.Left, points[0].Y + cellBounds.Top,
                    points[1].X, points[1].Y), format);

            }

            // Crossings are drawn first, so arrows paint over them. A crossing with any
            // transformed point at a negative coordinate is skipped entirely. The pen thickens
            // only when the diagram is drawn at model size or larger.
            foreach (PedestrianCrossing targetCrossing in crossings_)
            {
                PointF[] crossingLine = targetCrossing.ToPointArray();
                transformMatrix.TransformPoints(crossingLine);

                if (ShouldDrawPoints(crossingLine))
                {
                    // A new crossing is built from the transformed points, while the model-space
                    // entry in crossings_ is reused on the next Render.
                    PedestrianCrossing crossingTransformed =
                        new PedestrianCrossing(targetCrossing.Type, crossingLine);

                    DrawPedestrianCrossing(graphics, crossingTransformed, style.PedestrianColor, cellBounds,
                                           factor >= 1.0f);
                }
            }

            // Groups are visited in SignalControl order. The selected group is skipped here and
            // drawn after the labels, so its arrows lie over the rest. A group absent from arrows_
            // draws nothing in this loop.
            foreach (SignalGroup signalGroup in style.SignalControl.SignalGroups)
            {
                if (arrows_.ContainsKey(signalGroup.Id))
                {
                    StageActivation activation = stage.GetSignalGroupActivation(signalGroup.Id);

                    bool isActivated;
                    // Activation decides both the colour and whether heads draw open or collapsed.
                    Color color = GetActivationColor(style, activation, false, out isActivated);

                    if (selectedSignalGroupId != signalGroup.Id)
                    {
                        foreach (Arrow arrow in arrows_[signalGroup.Id])
                        {
                            PointF[] pts = arrow.ToPointArray();

                            transformMatrix.TransformPoints(pts);

                            if (ShouldDrawPoints(pts))
                            {
                                // Arrows are transformed through their point array and rebuilt as
                                // a new Arrow just for drawing, while arrows_ stays in model
                                // space.
                                Arrow transformedArrow = new Arrow(pts);
                                transformedArrow.FromPointArray(pts);
                                // Ids are drawn only when the style asks for them; the selected
                                // group's arrows further down always get one.
                                DrawArrow(graphics, signalGroup.Id, transformedArrow, color, isActivated, cellBounds, style.ShowSignalgroupIds ? smallFont : null);
                            }
                        }
                    }
                }
            }

            // Unassigned groups are spread evenly on a ring around the model centre, starting
            // straight above it and turning clockwise on screen. Four groups sit at 0, 90, 180 and
            // 270 degrees. The centre is the cell's top-left plus half the model size, scaled. The
            // radius is 0.3 × diameter_ × factor, for example 10.8 × factor when diameter_ is 36.
            if (notAssigned_.Count != 0)
            {
                float stepInDegrees = 360.0f / notAssigned_.Count;
                float currentAngleInDegrees = 0.0f;

                float min = Math.Min(DefaultWidth, DefaultHeight);
                float distance = (min * 0.5f) * factor;

                PointF center =
                    new PointF(cellBounds.Left + distance, cellBounds.Top + distance);

                // The keys are copied so that the loop can write each label rectangle back into
                // notAssigned_ while walking them.
                List<int> keys = new List<int>(notAssigned_.Keys);
                foreach (int signalgroup in keys)
                {
                    PointF[] pts =
                    {
                        new PointF(center.X, center.Y - diameter_ * 0.3f * factor)
                    };

                    Matrix m = new Matrix();
                    m.RotateAt(currentAngleInDegrees, center);
                    m.TransformPoints(pts);

                    bool isActivated;
                    bool isSelected = (selectedSignalGroupId == signalgroup);
                    
                    Color c = GetActivationColor(style, 
                        stage.GetSignalGroupActivation(signalgroup), isSelected,
                        out isActivated);

                    Pen pen = new Pen(c);
                    SolidBrush brush = new SolidBrush(c);
                    string str = signalgroup.ToString();

                    // The label box fits the measured text exactly and is centred on the ring
                    // point.
                    SizeF stringSize = graphics.MeasureString(str, smallFont);

                    PointF pos = pts[0];
                    RectangleF rect =
                            new RectangleF(pos.X - (stringSize.Width * 0.5f),
                            pos.Y - (stringSize.Height * 0.5f),
                            stringSize.Width, stringSize.Height);

                    // Stored in absolute graphics coordinates, which is how GetMatchingSignalGroup
                    // reads it.
                    notAssigned_[signalgroup] = rect;

                    graphics.DrawRectangle(rect, pen, Brushes.White);

                    StringFormat format = new StringFormat();
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    graphics.DrawString(str, smallFont, brush, rect, format);

                    currentAngleInDegrees += stepInDegrees;
                }
            }

            // Drawn last so the selected group covers the others; Id 0 means no selection. A
            // selected group without arrows is highlighted only through its ring label above.
            if (selectedSignalGroupId != 0 && arrows_.ContainsKey(selectedSignalGroupId))
            {
                StageActivation activation = stage.GetSignalGroupActivation(selectedSignalGroupId);
                bool isActivated;
                Color color = GetActivationColor(style, activation, true, out isActivated);

                foreach (Arrow arrow in arrows_[selectedSignalGroupId])
                {
                    PointF[] pts = arrow.ToPointArray();

                    transformMatrix.TransformPoints(pts);

                    if (ShouldDrawPoints(pts))
                    {
                        Arrow transformedArrow = new Arrow(pts);
                        transformedArrow.FromPointArray(pts);
                        DrawArrow(graphics, selectedSignalGroupId, transformedArrow, color, isActivated, cellBounds, smallFont);
                    }
                }
            }
        }

        /// <summary>
        /// Maps an activation to a style colour, using the selected set when isSelected is true. On
        /// gives isActivated true and Off gives false. Any other value takes the neutral colour
        /// with isActivated true, so neutral heads draw open like active ones.
        /// </summary>
        private Color GetActivationColor(StageStyle style, StageActivation activation,
            bool isSelected, out bool isActivated)
        {
            Color color;

            if (isSelected)
            {
                switch (activation)
                {
                    case StageActivation.On:
                        color = style.SelectedActiveSignalGroupColor;
                        isActivated = true;
                        break;

                    case StageActivation.Off:
                        color = style.SelectedInactiveSignalGroupColor;
                        isActivated = false;
                        break;

                    default:
                        color = style.SelectedNeutralSignalGroupColor;
                        isActivated = true;
                        break;
                }
            }
            else
            {
                switch (activation)
                {
                    case StageActivation.On:
                        color = style.ActiveSignalGroupColor;
                        isActivated = true;
                        break;

                    case StageActivation.Off:
                        color = style.InactiveSignalGroupColor;
                        isActivated = false;
                        break;

                    default:
                        color = style.NeutralSignalGroupColor;
                        isActivated = true;
                        break;
                }
            }

            return color;
        }

        /// <summary>
        /// Determines whether all points should be drawn depending on whether
        /// they are inside the visual bounds.
        /// </summary>
        /// <param name="pts">Points to test.</param>
        /// <returns>Whether the points should be drawn.</returns>
        public bool ShouldDrawPoints(PointF[] pts)
        {
            // Only negative coordinates reject. Points beyond the cell's right or bottom edge
            // still pass, and an empty array returns true.
            foreach (PointF pt in pts)
            {
                if (pt.X < 0.0f || pt.Y < 0.0f)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the Id of the first group whose arrow passes within sensitivity of pt, else the
        /// first unassigned label containing pt, else 0. pt is relative to the cell's top-left. The
        /// arrow test runs in model space, so sensitivity is in model units: at factor 2, a
        /// sensitivity of 3 covers 6 pixels. Before any geometry exists the result is 0, the same
        /// as for a miss.
        /// </summary>
        public int GetMatchingSignalGroup(PointF pt, Rectangle cellBounds, float sensitivity)
        {
            if (arrows_ == null) return 0;

            float scaleX = cellBounds.Width / (DefaultWidth - offsetX_);
            float scaleY = cellBounds.Height / (DefaultHeight - offsetY_);
            // Inverse of Render's transform. With prepend order the scale runs first and the
            // translation second, so a cell point q becomes q / factor + offset. Example: factor
            // 1.5, no offset, q = (75, 30) gives (50, 20).
            float factor = 1.0f / (Math.Min(scaleX, scaleY));

            Matrix m = new Matrix();
            m.Translate(offsetX_, offsetY_);
            m.Scale(factor, factor);

            PointF[] pts = new PointF[] {pt};
            m.TransformPoints(pts);

            Utils.Vector vector = (Vector) pts[0];

            // Groups are tried in dictionary order and the first hit wins, so overlapping arrows
            // resolve to whichever group comes first. Each arrow is tested as its stem, from
            // FromPoint to BranchPoint, and then as one segment from the branch point to each head
            // tip; the curves Render draws are not tested.
            foreach (KeyValuePair<int, List<Arrow>> pair in arrows_)
            {
                foreach (Arrow arrow in pair.Value)
                {
                    Utils.Vector bp = (Vector) arrow.BranchPoint;
                    double distance = Utils.MathUtils.Distance(new Line((Vector) arrow.FromPoint, bp), vector, true);
                    if (distance <= sensitivity)
                    {
                        return pair.Key;
                    }

                    double sensitivity2 = sensitivity;
                    foreach (ArrowHead head in arrow.ToPoints)
                    {
                        Utils.Vector hp = (Vector) head.HeadPoint;
                        distance = Utils.MathUtils.Distance(new Line(bp, hp), vector, true);
                        if (distance <= sensitivity2)
                        {
                            return pair.Key;
                        }
                    }
                }
            }

            if (notAssigned_.Count != 0)
            {
                // The rectangles were stored in absolute coordinates, so pt is shifted by the cell
                // origin. The test is half-open: the left and top edges count, the right and
                // bottom edges do not.
                float x = cellBounds.Left + pt.X;
                float y = cellBounds.Top + pt.Y;

                foreach (KeyValuePair<int, RectangleF> pair in notAssigned_)
                {
                    RectangleF r = pair.Value;

                    if ((r.Left <= x && x < r.Right) &&
                        (r.Top <= y && y < r.Bottom))
                    {
                        return pair.Key;
                    }
                }
            }
            return 0;
        }

        #endregion

        #region Draw members

        /// <summary>
        /// Points arrive already scaled; adding the cell origin places them in the cell. The
        /// triangle-island line is drawn whenever the type has a triangle bit. A whole-leg crossing
        /// draws one line from LeftOutLink to RightInLink; otherwise each present link or island
        /// draws its own line.
        /// </summary>
        private void DrawPedestrianCrossing(IGraphics graphics, PedestrianCrossing crossing,
            Color foreColor, Rectangle cellBounds, bool useThickPen)
        {
            Pen pen = new Pen(foreColor);
            if(useThickPen)
            {
                pen.Width = 1.5f;
            }


            if ((crossing.Type & CrosswalkType.TriangleIsland) != 0)
            {
                graphics.DrawLine(
                    new PointF(crossing.TriangleLeft.X + cellBounds.Left, crossing.TriangleLeft.Y + cellBounds.Top),
                    new PointF(crossing.TriangleRight.X + cellBounds.Left, crossing.TriangleRight.Y + cellBounds.Top),
                    pen);
            }

            if (crossing.IsForCompleteLeg())
            {
                graphics.DrawLine(
                    new PointF(crossing.LeftOutLink.X + cellBounds.Left, crossing.LeftOutLink.Y + cellBounds.Top),
                    new PointF(crossing.RightInLink.X + cellBounds.Left, crossing.RightInLink.Y + cellBounds.Top),
                    pen);
            }
            else
            {
                if ((crossing.Type & CrosswalkType.OutLink) != 0)
                {
                    graphics.DrawLine(
                        new PointF(crossing.LeftOutLink.X + cellBounds.Left, crossing.LeftOutLink.Y + cellBounds.Top),
                        new PointF(crossing.RightOutLink.X + cellBounds.Left, crossing.RightOutLink.Y + cellBounds.Top),
                        pen);
                }

                if ((crossing.Type & CrosswalkType.PuTIsland) != 0)
                {
                    graphics.DrawLine(
                        new PointF(crossing.LeftIsland.X + cellBounds.Left, crossing.LeftIsland.Y + cellBounds.Top),
                        new PointF(crossing.RightIsland.X + cellBounds.Left, crossing.RightIsland.Y + cellBounds.Top),
                        pen);
                }

                if ((crossing.Type & CrosswalkType.InLink) != 0)
                {
                    graphics.DrawLine(
                        new PointF(crossing.LeftInLink.X + cellBounds.Left, crossing.LeftInLink.Y + cellBounds.Top),
                        new PointF(crossing.RightInLink.X + cellBounds.Left, crossing.RightInLink.Y + cellBounds.Top),
                        pen);
                }
            }
        }

        /// <summary>
        /// Draws the stem, then for each head a curve from the stem's end through the head segment
        /// and the head itself, then the Id label centred on the stem if a font is given.
        /// </summary>
        private void DrawArrow(IGraphics graphics, int signalGroup, Arrow arrow, Color foreColor, bool isActivated, Rectangle cellBounds, Font font)
        {
            Pen pen = new Pen(foreColor);
            SolidBrush brush = new SolidBrush(foreColor);

            Line line = new Line(
                arrow.FromPoint.X + cellBounds.Left,
                arrow.FromPoint.Y + cellBounds.Top,
                arrow.BranchPoint.X + cellBounds.Left,
                arrow.BranchPoint.Y + cellBounds.Top);

            // The midpoint is read before ExtendRelative changes the line, so the label stays
            // centred on the full stem.
            Utils.Vector mean = line.Mean;

            line.ExtendRelative(0.0, -0.2);

            graphics.DrawLine(new PointF((float)line.Begin.X, (float)line.Begin.Y),
                new PointF((float)line.End.X, (float)line.End.Y),
                pen);

            foreach (ArrowHead arrowHead in arrow.ToPoints)
            {
                Line line2 = new Line(
                    arrow.BranchPoint.X + cellBounds.Left,
                    arrow.BranchPoint.Y + cellBounds.Top,
                    arrowHead.HeadPoint.X + cellBounds.Left,
                    arrowHead.HeadPoint.Y + cellBounds.Top);
                line2.ExtendRelative(-0.2, 0.0);

                // A three-point curve joins the stem's end to the head segment, giving a bend
                // rather than a corner at the branch point.
                graphics.DrawCurve(new PointF[]
					{
						new PointF((float)line.End.X, (float)line.End.Y),
						new PointF((float)line2.Begin.X, (float)line2.Begin.Y),
						new PointF((float)line2.End.X, (float)line2.End.Y)
					},
                    pen);

                DrawArrowHead(graphics, arrowHead, isActivated, cellBounds, brush, pen);
            }

            // No label when no font is passed (Render passes null unless Ids are shown) or when
            // the stem has zero length.
            if ((font != null) &&  (line.Length > 0))
            {
                string s = signalGroup.ToString();
                SizeF size = graphics.MeasureString(s, font);
                RectangleF rect = new RectangleF(
                    (float)mean.X - size.Width * 0.5f,
                    (float)mean.Y - size.Height * 0.5f,
                    size.Width, size.Height);

                graphics.DrawRectangle(rect, pen, Brushes.White);

                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                graphics.DrawString(s, font, brush, rect, format);
            }
        }

        /// <summary>
        /// Fills and outlines the triangle formed by the tip and either the open or the collapsed
        /// barb points. The collapsed points lie on a line through the tip, so an inactive head
        /// draws as a bar or tick rather than a filled triangle.
        /// </summary>
        private void DrawArrowHead(IGraphics graphics, ArrowHead arrowHead,
            bool isActivated, Rectangle cellBounds, Brush brush, Pen pen)
        {
            PointF[] pts;

            if (isActivated)
            {
                pts = new PointF[]
                {
                    new PointF(arrowHead.HeadPoint.X + cellBounds.Left, arrowHead.HeadPoint.Y + cellBounds.Top),
                    new PointF(arrowHead.LeftPointActivated.X + cellBounds.Left, arrowHead.LeftPointActivated.Y + cellBounds.Top),
                    new PointF(arrowHead.RightPointActivated.X + cellBounds.Left, arrowHead.RightPointActivated.Y + cellBounds.Top)
                };
            }
            else
            {
                pts = new PointF[]
                {
                    new PointF(arrowHead.HeadPoint.X + cellBounds.Left, arrowHead.HeadPoint.Y + cellBounds.Top),
                    new PointF(arrowHead.LeftPointDeactivated.X + cellBounds.Left, arrowHead.LeftPointDeactivated.Y + cellBounds.Top),
                    new PointF(arrowHead.RightPointDeactivated.X + cellBounds.Left, arrowHead.RightPointDeactivated.Y + cellBounds.Top)
                };
            }

            graphics.DrawPolygon(pts, pen, brush);
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets the width of the stage.
        /// </summary>
        public float Width
        {
            // Every instance reports the same fixed model size.
            get { return DefaultWidth; }
        }

        /// <summary>
        /// Gets the height of the stage.
        /// </summary>
        public float Height
        {
            get { return DefaultHeight; }
        }

        #endregion

        /// <summary>
        /// Orders the mappings of one leg. Two car mappings with equal TargetsCar compare equal.
        /// Otherwise they compare by the largest of their targets after NormalizeToNorth relative
        /// to this leg, larger first. A car mapping against a non-car one gives −1. When the first
        /// mapping is not for cars, the two TargetsPedestrian values are compared in ascending
        /// order.
        /// </summary>
        private class OrientationOrientedComparer
            : IComparer<KeyValuePair<int, SignalGroupMapping>>
        {
            /// <summary>
            /// The leg against which car targets are normalized.
            /// </summary>
            private Orientation orientation_;

            public OrientationOrientedComparer(Orientation orientation)
            {
                orientation_ = orientation;
            }

            #region IComparer<KeyValuePair<int,SignalGroupMapping>> Members

            public int Compare(KeyValuePair<int, SignalGroupMapping> x,
                               KeyValuePair<int, SignalGroupMapping> y)
            {
                SignalGroupMapping sg1 = x.Value;
                SignalGroupMapping sg2 = y.Value;

                if (sg1.IsForCars && sg2.IsForCars)
                {
                    if (sg1.TargetsCar == sg2.TargetsCar)
                    {
                        return 0;
                    }
                    else
                    {
                        Orientation first = 0;
                        Orientation second = 0;

                        // Visits all eight single-bit orientations and keeps, for each mapping,
                        // the largest normalized value among its set bits; it stays 0 if no bit is
                        // set.
                        for (int bit = 0x01; bit <= 0x80; bit <<= 1)
                        {
                            if (((int) sg1.TargetsCar & bit) != 0)
                            {
                                Orientation o = OrientationUtils.NormalizeToNorth(orientation_, (Orientation) bit);
                                if (first < o)
                                {
                                    first = o;
                                }
                            }

                            if (((int) sg2.TargetsCar & bit) != 0)
                            {
                                Orientation o =
                                    OrientationUtils.NormalizeToNorth(orientation_, (Orientation) bit);
                                if (second < o)
                                {
                                    second = o;
                                }
                            }
                        }
                        // Reversed comparison, so the mapping with the larger normalized target
                        // sorts first and takes the leftmost lane.
                        return second.CompareTo(first);
                    }
                }
                else
                {
                    if (sg1.IsForCars)
                    {
                        return -1; /* sort cars first */
                    }
                    else
                    {
                        return sg1.TargetsPedestrian.CompareTo(sg2.TargetsPedestrian);
                    }
                }
            }
            #endregion

        }
    }
}
