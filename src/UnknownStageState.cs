using System;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// The state <see cref="StageActivation.Unknown"/> (e.g. no stage): drawn as a grey square with a question mark.
	/// </summary>
	internal class UnknownStageState : StateDefinition<StageActivation>
	{
		/// <summary>
		/// Creates the unknown state.
		/// </summary>
		public UnknownStageState()
			: base(StageActivation.Unknown)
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
			using (Pen border = new Pen(Color.DimGray))
			using (Brush fill = new SolidBrush(Color.LightGray))
			using (Brush text = new SolidBrush(Color.Black))
			using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(1f, size * 0.6f), FontStyle.Bold, GraphicsUnit.Pixel))
			using (StringFormat format = new StringFormat())
			{
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				grfx.DrawRectangle(square, border, fill);
				grfx.DrawString("?", font, text, square, format);
			}
		}
	}
}
