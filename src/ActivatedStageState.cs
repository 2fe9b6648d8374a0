using System;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// The state <see cref="StageActivation.On"/> (activated, e.g. a signal group under EPICS control):
	/// drawn as a green square with a check mark.
	/// </summary>
	internal class ActivatedStageState : StateDefinition<StageActivation>
	{
		/// <summary>
		/// Creates the activated state.
		/// </summary>
		public ActivatedStageState()
			: base(StageActivation.On)
		{
		}

		/// <summary>
		/// Draws the symbol in the middle of the bounds.
		/// </summary>
		/// <param name="grfx">The graphics to draw on.</param>
		/// <param name="bounds">The bounds to draw in.</param>
		/// <param name="backColor">The background color.</param>
		public override void DrawState(IGraphics grfx, Rectangle bounds, Color backColor)
		{
			float size = Math.Min(bounds.Width, bounds.Height) - 6;
			if (size <= 0)
			{
				return;
			}
			RectangleF square = new RectangleF(bounds.Left + (bounds.Width - size) * 0.5f, bounds.Top + (bounds.Height - size) * 0.5f, size, size);
			using (Pen border = new Pen(Color.DarkGreen))
			using (Brush fill = new SolidBrush(Color.LimeGreen))
			using (Pen check = new Pen(Color.White, Math.Max(1f, size * 0.15f)))
			{
				grfx.DrawRectangle(square, border, fill);
				PointF left = new PointF(square.Left + size * 0.2f, square.Top + size * 0.5f);
				PointF bottom = new PointF(square.Left + size * 0.42f, square.Top + size * 0.75f);
				PointF right = new PointF(square.Left + size * 0.8f, square.Top + size * 0.25f);
				grfx.DrawLine(left, bottom, check);
				grfx.DrawLine(bottom, right, check);
			}
		}
	}
}
