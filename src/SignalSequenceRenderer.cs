/*
 * Paints a signal state sequence into a rectangle as a left-to-right row of equal squares, each
 * filled with the style's inactive colour and overdrawn with its state's pattern, and then a name
 * label in the width that is left.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Drawing2D;

namespace DRAVOLIA.Vision.Vissig
{
	public class SignalSequenceRenderer
	{
		public void Paint(Graphics graphics, Rectangle cellBounds, Font font, Color backColor, Color foreColor, SignalStateSequence sequence, string name, SignalProgramStyle style)
		{
			// Squares are 15 scaled units high but shrink to keep 3 px free above and below. A
			// cell too low for even that gets nothing painted, not even its background.
			float size = Math.Min(style.UserConfiguration.GetScaledHeight(15), cellBounds.Height - 6);
			if (size <= 0)
				return;

			graphics.FillRectangle(new SolidBrush(backColor), cellBounds);

			float top = cellBounds.Top + (cellBounds.Height - size) * 0.5f;
			float left = cellBounds.Left + 3;
			foreach (SignalState state in sequence.SignalStates)
			{
				SignalStateDefinition def = style.Configuration.GetSignalStateDefinition(state.Display);
				graphics.FillRectangle(new SolidBrush(style.InactiveBackColor), left, top, size, size);
				style.DrawPattern(new GDIGraphics(graphics), left, top, size, size, size * 0.30f, def, 0);

				left += size + 6;
			}

			float textTop = cellBounds.Top + (cellBounds.Height - font.Height) * 0.5f;
			// The label starts 6 px after the gap that follows the last square. With size 14 and
			// two squares starting at Left + 3, left ends at Left + 43 and the label at Left + 49.
			Rectangle labelBounds = new Rectangle((int) left + 6, (int) textTop, cellBounds.Width + cellBounds.Left - (int) left - 6, font.Height);
			graphics.DrawString(name, font, new SolidBrush(foreColor), labelBounds);
		}
	}
}
