/*
 * Models a pedestrian crossing as a set of flag bits, eight corner points and up to four
 * arrowheads, and converts it to or from one PointF array. The Has* queries need both parts: each
 * combines a flag test with a check that the matching corners are not at the origin. ToPointArray
 * and FromPointArray share one layout: corners at indices 0–7, then five points per arrow in the
 * fixed order out-link, island, in-link, triangle, where an arrow is present only when its flag
 * test passes. Because the type decides which arrows are present, it must be set before points are
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig {
	class PedestrianCrossing {

		/// <summary>
		/// Flag bits that decide which Has* checks can pass and how many arrows the point array
		/// carries.
		/// </summary>
		private CrosswalkType type_;

		private PointF leftOutLink_;
		private PointF rightOutLink_;
		private PointF leftIsland_;
		private PointF rightIsland_;
		private PointF leftInLink_;
		private PointF rightInLink_;
		private PointF triangleLeft_;
		private PointF triangleRight_;


		private ArrowHead leftArrow_;
		private ArrowHead islandArrow_;
		private ArrowHead rightArrow_;
		private ArrowHead triangleArrow_;



		public PedestrianCrossing(CrosswalkType type) {
			this.type_ = type;
		}

		public PedestrianCrossing(CrosswalkType type, PointF[] pts) {
			this.type_ = type;
			// The type is assigned first because FromPointArray reads it to choose which arrows to
			// build.
			this.FromPointArray(pts);
		}

		public CrosswalkType Type {
			get { return this.type_; }
			// Setting this changes which arrows ToPointArray writes, but it does not rebuild the
			// stored arrows.
			set { this.type_ = value; }
		}


		/// <summary>
		/// True only when all four inner/outer flags are set and either both island corners or the
		/// out-link right and in-link left corners are non-zero; a corner exactly at (0,0) counts
		/// as unset.
		/// </summary>
		public bool HasIsland() {
			CrosswalkType islandType = CrosswalkType.InLinkInnerToOuter |
										CrosswalkType.OutLinkInnerToOuter |
										CrosswalkType.InLinkOuterToInner |
										CrosswalkType.OutLinkOuterToInner;

			return ((this.type_ & islandType) == islandType &&
						((this.leftIsland_ != Point.Empty && this.rightIsland_ != Point.Empty) ||
						(this.rightOutLink_ != Point.Empty && this.leftInLink_ != Point.Empty)));
		}



		public bool HasInLink() {
			// Requires every bit of InLink, while ToPointArray writes the in-link arrow when any
			// of those bits is set.
			return (this.type_ & CrosswalkType.InLink) == CrosswalkType.InLink &&
						(this.leftInLink_ != Point.Empty && this.rightInLink_ != Point.Empty);
		}


		public bool HasOutLink() {
			return (this.type_ & CrosswalkType.OutLink) == CrosswalkType.OutLink &&
						(this.leftOutLink_ != Point.Empty && this.rightOutLink_ != Point.Empty);
		}


		public bool HasTriangleIsland() {
			return (this.type_ & CrosswalkType.TriangleIsland) == CrosswalkType.TriangleIsland &&
						(this.triangleLeft_ != Point.Empty && this.triangleRight_ != Point.Empty);
		}


		public bool IsForCompleteLeg() {
			CrosswalkType forCompleteLeg = CrosswalkType.InLinkInnerToOuter |
										CrosswalkType.OutLinkInnerToOuter |
										CrosswalkType.InLinkOuterToInner |
										CrosswalkType.OutLinkOuterToInner;

			// Uses the same four flags as HasIsland, so this holds when the flags describe an
			// island crossing but HasIsland's corner checks fail.
			return (!this.HasIsland() && (this.type_ & forCompleteLeg) == forCompleteLeg);
		}



		public PointF LeftOutLink {
			get { return this.leftOutLink_; }
			set { this.leftOutLink_ = value; }
		}


		public PointF RightOutLink {
			get { return this.rightOutLink_; }
			set { this.rightOutLink_ = value; }
		}

		public PointF LeftIsland {
			get { return this.leftIsland_; }
			set { this.leftIsland_ = value; }
		}

		public PointF RightIsland {
			get { return this.rightIsland_; }
			set { this.rightIsland_ = value; }
		}

		public PointF LeftInLink {
			get { return this.leftInLink_; }
			set { this.leftInLink_ = value; }
		}

		public PointF RightInLink {
			get { return this.rightInLink_; }
			set { this.rightInLink_ = value; }
		}

		public PointF TriangleLeft {
			get { return this.triangleLeft_; }
			set { this.triangleLeft_ = value; }
		}

		public PointF TriangleRight {
			get { return this.triangleRight_; }
			set { this.triangleRight_ = value; }
		}


		public ArrowHead LeftArrow {
			get { return this.leftArrow_; }
			set { this.leftArrow_ = value; }
		}

		public ArrowHead IslandArrow {
			get { return this.islandArrow_; }
			set { this.islandArrow_ = value; }
		}

		public ArrowHead RightArrow {
			get { return this.rightArrow_; }
			set { this.rightArrow_ = value; }
		}

		public ArrowHead TriangleArrow {
			get { return this.triangleArrow_; }
			set { this.triangleArrow_ = value; }
		}


		public PointF[] ToPointArray() {
			List<PointF> pts = new List<PointF>();
			pts.Add(this.triangleLeft_);
			pts.Add(this.triangleRight_);

			pts.Add(this.leftOutLink_);
			pts.Add(this.rightOutLink_);

			pts.Add(this.leftIsland_);
			pts.Add(this.rightIsland_);

			pts.Add(this.leftInLink_);
			pts.Add(this.rightInLink_);


			// The arrow order here must match FromPointArray, which reads five points for each
			// arrow whose flag test passes.
			if ((this.type_ & CrosswalkType.OutLink) != 0) {
				pts.AddRange(this.leftArrow_.ToPointArray());
			}

			if ((this.type_ & CrosswalkType.PuTIsland) != 0) {
				pts.AddRange(this.islandArrow_.ToPointArray());
			}

			if ((this.type_ & CrosswalkType.InLink) != 0) {
				pts.AddRange(this.rightArrow_.ToPointArray());
			}

			if ((this.type_ & CrosswalkType.TriangleIsland) != 0) {
				pts.AddRange(this.triangleArrow_.ToPointArray());
			}

			return pts.ToArray();
		}




		/// <summary>
		/// Expects at least eight points plus five for each arrow whose flag test passes; a shorter
		/// array throws IndexOutOfRangeException. Corners are copied even when they are zero.
		/// </summary>
		public void FromPointArray(PointF[] pts) {
			this.triangleLeft_ = pts[0];
			this.triangleRight_ = pts[1];

			this.leftOutLink_ = pts[2];
			this.rightOutLink_ = pts[3];

			this.leftIsland_ = pts[4];
			this.rightIsland_ = pts[5];

			this.leftInLink_ = pts[6];
			this.rightInLink_ = pts[7];


			// Starts after the eight corners and advances five per arrow; if only the out-link and
			// in-link tests pass, the left arrow uses 8–12 and the right arrow uses 13–17.
			int index = 8;
			if ((this.type_ & CrosswalkType.OutLink) != 0) {
				this.leftArrow_ = new ArrowHead(
					pts[index],
					pts[index + 1],
					pts[index + 2],
					pts[index + 3],
					pts[index + 4]);
				index += 5;
			}

			if ((this.type_ & CrosswalkType.PuTIsland) != 0) {
				this.islandArrow_ = new ArrowHead(
					pts[index],
					pts[index + 1],
					pts[index + 2],
					pts[index + 3],
					pts[index + 4]);
				index += 5;
			}

			if ((this.type_ & CrosswalkType.InLink) != 0) {
				this.rightArrow_ = new ArrowHead(
					pts[index],
					pts[index + 1],
					pts[index + 2],
					pts[index + 3],
					pts[index + 4]);
				index += 5;
			}

			// This is the last block, so index is not advanced afterwards.
			if ((this.type_ & CrosswalkType.TriangleIsland) != 0) {
				this.triangleArrow_ = new ArrowHead(
					pts[index],
					pts[index + 1],
					pts[index + 2],
					pts[index + 3],
					pts[index + 4]);

			}
		}
	}
}
