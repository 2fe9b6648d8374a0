using System.Collections.Generic;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// An arrow of a signal group in a stage picture: a line from its start to the branch point, from where
	/// it branches to one or more heads (one per target of the signal group).
	/// </summary>
	internal class Arrow
	{
		#region Members

		private PointF fromPoint_;
		private PointF branchPoint_;
		private List<ArrowHead> toPoints_ = new List<ArrowHead>();

		#endregion

		#region Construction

		/// <summary>
		/// Creates an arrow without heads.
		/// </summary>
		/// <param name="fromPoint">The start.</param>
		/// <param name="branchPoint">The branch point.</param>
		public Arrow(PointF fromPoint, PointF branchPoint)
		{
			fromPoint_ = fromPoint;
			branchPoint_ = branchPoint;
		}

		/// <summary>
		/// Creates an arrow with one head.
		/// </summary>
		/// <param name="fromPoint">The start.</param>
		/// <param name="branchPoint">The branch point.</param>
		/// <param name="head">The head.</param>
		public Arrow(PointF fromPoint, PointF branchPoint, ArrowHead head)
			: this(fromPoint, branchPoint)
		{
			toPoints_.Add(head);
		}

		/// <summary>
		/// Creates an arrow from its points (see <see cref="ToPointArray"/>).
		/// </summary>
		/// <param name="pts">The points.</param>
		public Arrow(PointF[] pts)
		{
			FromPointArray(pts);
		}

		#endregion

		#region Public functions

		/// <summary>
		/// Returns the points of the arrow: the start, the branch point and the five points of each head.
		/// </summary>
		/// <returns>The points.</returns>
		public PointF[] ToPointArray()
		{
			List<PointF> pts = new List<PointF>();
			pts.Add(fromPoint_);
			pts.Add(branchPoint_);
			foreach (ArrowHead head in toPoints_)
			{
				pts.AddRange(head.ToPointArray());
			}
			return pts.ToArray();
		}

		/// <summary>
		/// Takes the points of the arrow (see <see cref="ToPointArray"/>); the heads are made anew.
		/// </summary>
		/// <param name="pts">The points.</param>
		public void FromPointArray(PointF[] pts)
		{
			fromPoint_ = pts[0];
			branchPoint_ = pts[1];
			toPoints_.Clear();
			for (int index = 2; index + 4 < pts.Length; index += 5)
			{
				toPoints_.Add(new ArrowHead(pts[index], pts[index + 1], pts[index + 2], pts[index + 3], pts[index + 4]));
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The start.
		/// </summary>
		public PointF FromPoint
		{
			get { return fromPoint_; }
		}

		/// <summary>
		/// The branch point.
		/// </summary>
		public PointF BranchPoint
		{
			get { return branchPoint_; }
		}

		/// <summary>
		/// The heads.
		/// </summary>
		public List<ArrowHead> ToPoints
		{
			get { return toPoints_; }
		}

		#endregion
	}
}
