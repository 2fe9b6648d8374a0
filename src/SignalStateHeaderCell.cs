/*
 * Paints the header of a signal state column. It fills the cell with the style's back colour and,
 * when the grid has a style and the column a definition, it paints the border as requested.
 */
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

namespace DRAVOLIA.Vision.Vissig
{
	public class SignalStateHeaderCell : DataGridViewColumnHeaderCell
	{
		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			graphics.FillRectangle(new SolidBrush(cellStyle.BackColor), cellBounds);

			SignalProgramStyle style = ((SignalProgramStyleDataGridView) DataGridView).Style;
			SignalStateDefinition definition = ((SignalStateColumn) OwningColumn).HeaderValue;
			graphics.SmoothingMode = SmoothingMode.HighQuality;
			// A missing style or definition ends painting right after the fill, with no border and
			// with smoothing left at high quality.
			if (style == null || definition == null)
				return;

			new SignalStateCellRenderer();

			graphics.SmoothingMode = SmoothingMode.None;

			if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
				PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
		}
	}
}
