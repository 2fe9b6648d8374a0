using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Computes and paints the signal group programs of an interstage program. The interstage takes the
	/// middle of the rectangle; the room at its left shows the signal group in the 'from' stage (its first
	/// state running on), the room at its right the signal group in the 'to' stage (its last state running on).
	/// </summary>
	public class SignalGroupInterstageProgramRenderer : SignalGroupProgramRenderer
	{
		// The part of the rectangle at either side of the interstage.
		private const float stageAreaShare_ = 0.2f;

		/// <summary>
		/// Gets the part of a rectangle that shows the interstage: left of it is the 'from' stage, right of it the 'to' stage.
		/// </summary>
		/// <param name="bounds">The rectangle of a signal group (a cell or a row).</param>
		/// <returns>The part showing the interstage.</returns>
		public override RectangleF GetSignalGroupBounds(Rectangle bounds)
		{
			return new RectangleF(bounds.Left + bounds.Width * stageAreaShare_, bounds.Top, bounds.Width * (1 - 2 * stageAreaShare_), bounds.Height);
		}

		/// <summary>
		/// Shades the stage areas at either side of the interstage and marks the interstage's begin and end.
		/// </summary>
		protected override void PaintBackground(BaseSignalGroupProgram program, SignalProgramStyle style, IGraphics graphics, Rectangle bounds, ISecondDistribution distribution)
		{
			RectangleF interstage = GetSignalGroupBounds(bounds);
			Brush shade = new SolidBrush(Color.FromArgb(24, Color.Black));
			graphics.DrawRectangle(new RectangleF(bounds.Left, bounds.Top, interstage.Left - bounds.Left, bounds.Height), null, shade);
			graphics.DrawRectangle(new RectangleF(interstage.Right, bounds.Top, bounds.Right - interstage.Right, bounds.Height), null, shade);

			Pen pen = new Pen(style.InterstageColor);
			graphics.DrawLine(new PointF(interstage.Left, bounds.Top), new PointF(interstage.Left, bounds.Bottom - 1), pen);
			graphics.DrawLine(new PointF(interstage.Right, bounds.Top), new PointF(interstage.Right, bounds.Bottom - 1), pen);
		}
	}
}
