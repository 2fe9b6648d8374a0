using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// The head of an arrow in a stage picture: its tip and the two base points drawn when the signal group
	/// is activated (a triangle) and when it is deactivated (a bar across the tip).
	/// </summary>
	internal class ArrowHead
	{
		#region Members

		private PointF headPoint_;
		private PointF leftPointActivated_;
		private PointF rightPointActivated_;
		private PointF leftPointDeactivated_;
		private PointF rightPointDeactivated_;

		#endregion

		#region Construction

		/// <summary>
		/// Creates an arrow head.
		/// </summary>
		/// <param name="headPoint">The tip.</param>
		/// <param name="leftPointActivated">The left base point of the activated head.</param>
		/// <param name="rightPointActivated">The right base point of the activated head.</param>
		/// <param name="leftPointDeactivated">The left point of the deactivated head.</param>
		/// <param name="rightPointDeactivated">The right point of the deactivated head.</param>
		public ArrowHead(PointF headPoint, PointF leftPointActivated, PointF rightPointActivated,
			PointF leftPointDeactivated, PointF rightPointDeactivated)
		{
			headPoint_ = headPoint;
			leftPointActivated_ = leftPointActivated;
			rightPointActivated_ = rightPointActivated;
			leftPointDeactivated_ = leftPointDeactivated;
			rightPointDeactivated_ = rightPointDeactivated;
		}

		#endregion

		#region Public functions

		/// <summary>
		/// Returns the five points of the head in the order of the constructor's parameters.
		/// </summary>
		/// <returns>The points.</returns>
		public PointF[] ToPointArray()
		{
			return new PointF[]
				{
					headPoint_, leftPointActivated_, rightPointActivated_, leftPointDeactivated_, rightPointDeactivated_
				};
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The tip.
		/// </summary>
		public PointF HeadPoint
		{
			get { return headPoint_; }
		}

		/// <summary>
		/// The left base point of the activated head.
		/// </summary>
		public PointF LeftPointActivated
		{
			get { return leftPointActivated_; }
		}

		/// <summary>
		/// The right base point of the activated head.
		/// </summary>
		public PointF RightPointActivated
		{
			get { return rightPointActivated_; }
		}

		/// <summary>
		/// The left point of the deactivated head.
		/// </summary>
		public PointF LeftPointDeactivated
		{
			get { return leftPointDeactivated_; }
		}

		/// <summary>
		/// The right point of the deactivated head.
		/// </summary>
		public PointF RightPointDeactivated
		{
			get { return rightPointDeactivated_; }
		}

		#endregion
	}
}
