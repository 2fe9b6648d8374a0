/*
 * Paints one signal state as a single square with its pattern. For begin or end display types it
 * adds a downward arrow along the left or right edge of the square.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using System.Drawing.Drawing2D;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace DRAVOLIA.Vision.Vissig
{
	public class SignalStateCellRenderer
	{
		public void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, ContentAlignment alignment, SignalStateDefinition definition, SignalStateDisplayTypeFlags displayType, SignalProgramStyle style)
		{
			// The square keeps 3 px free on each side. For a 40x30 cell and a scaled height of 15,
			// size = min(15, min(24, 34)) = 15.
			float size = Math.Min((float) style.UserConfiguration.GetScaledHeight(15), Math.Min(cellBounds.Height - 6, cellBounds.Width - 6));
			if (size <= 0)
				return;

			float top = cellBounds.Top;
			float left = cellBounds.Left;
			// Middle alignments centre the square, so in that 40x30 cell top moves by 7.5 and left
			// by 12.5. Bottom alignments centre it across and keep it 5 px above the cell bottom,
			// never above the cell top. Top alignments leave it at the top-left corner.
			switch (alignment)
			{
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.MiddleRight:
					top += cellBounds.Height * 0.5f - size * 0.5f;
					left += cellBounds.Width * 0.5f - size * 0.5f;
					break;
				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
					top += Math.Max(0f, cellBounds.Height - size - 5);
					left += cellBounds.Width * 0.5f - size * 0.5f;
					break;
			}

			graphics.FillRectangle(new SolidBrush(style.InactiveBackColor), left, top, size, size);
			style.DrawPattern(new GDIGraphics(graphics), left, top, size, size, size * 0.30f, definition, 0);

			Pen pen = new Pen(Color.Black);
			pen.EndCap = LineCap.ArrowAnchor;
			// Begin is tested first, so a value with both flags set gets only the left arrow. Each
			// line runs downward, so the arrow head sits at the bottom.
			if ((displayType & SignalStateDisplayTypeFlags.Begin) == SignalStateDisplayTypeFlags.Begin)
				graphics.DrawLine(pen, left + 2, top + 2, left + 2, top + size);
			else if ((displayType & SignalStateDisplayTypeFlags.End) == SignalStateDisplayTypeFlags.End)
				graphics.DrawLine(pen, left + size - 2, top + 2, left + size - 2, top + size);
		}
	}
}
