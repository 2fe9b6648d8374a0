using System;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// The state <see cref="StageActivation.Off"/> (deactivated, e.g. a signal group not under EPICS control):
	/// drawn as a red square with a cross.
	/// </summary>
	internal class DeactivatedStageState : StateDefinition<StageActivation>
	{
		/// <summary>
		/// Creates the deactivated state.
		/// </summary>
		public DeactivatedStageState()
			: base(StageActivation.Off)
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
			using (Pen border = new Pen(Color.DarkRed))
			using (Brush fill = new SolidBrush(Color.Red))
			using (Pen cross = new Pen(Color.White, Math.Max(1f, size * 0.15f)))
			{
				grfx.DrawRectangle(square, border, fill);
				float inset = size * 0.25f;
				grfx.DrawLine(new PointF(square.Left + inset, square.Top + inset), new PointF(square.Right - inset, square.Bottom - inset), cross);
				grfx.DrawLine(new PointF(square.Left + inset, square.Bottom - inset), new PointF(square.Right - inset, square.Top + inset), cross);
			}
		}
	}
}
