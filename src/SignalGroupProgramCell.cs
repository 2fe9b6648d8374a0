using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Cell of a <see cref="BaseSignalProgramDataGridView"/> showing a signal group program (its value), painted by the grid's renderer.
	/// </summary>
	public class SignalGroupProgramCell : DataGridViewTextBoxCell
	{
		/// <summary>
		/// Gets the type of the value: a signal group program.
		/// </summary>
		public override Type ValueType
		{
			get { return typeof(BaseSignalGroupProgram); }
			set { base.ValueType = value; }
		}

		/// <summary>
		/// Gets the time of the program at an x position in the cell, as the grid's renderer lays the program out.
		/// </summary>
		/// <param name="x">The x position relative to the left of the cell.</param>
		/// <param name="cycleTime">The cycle time of the program [ms].</param>
		/// <param name="round">True to round the time to the frequency of the configuration.</param>
		/// <returns>The time [ms]; below 0 or beyond the cycle time outside the program's part of the cell.</returns>
		public int PositionToMilliSecond(int x, int cycleTime, bool round)
		{
			BaseSignalProgramDataGridView grid = DataGridView as BaseSignalProgramDataGridView;
			if (grid == null || grid.Renderer == null || grid.Style == null || ColumnIndex < 0)
			{
				return 0;
			}

			int height = (RowIndex >= 0) ? OwningRow.Height : 0;
			Rectangle bounds = new Rectangle(0, 0, OwningColumn.Width, height);
			if (grid.Renderer.GetSignalGroupBounds(bounds).Width <= 0)
			{
				return 0;
			}

			int msec = grid.Renderer.LayoutSecondDistribution(grid.Style, cycleTime, bounds).GetSecond(x, false);
			if (round && grid.Style.Configuration != null)
			{
				msec = grid.Style.Configuration.RoundToFrequency(msec);
			}
			return msec;
		}

		/// <summary>
		/// Shows no text for the program.
		/// </summary>
		protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
		{
			return string.Empty;
		}

		/// <summary>
		/// Paints the background and the signal group program.
		/// </summary>
		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, string.Empty, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);

			BaseSignalProgramDataGridView grid = DataGridView as BaseSignalProgramDataGridView;
			BaseSignalGroupProgram program = value as BaseSignalGroupProgram;
			if (grid == null || grid.Renderer == null || grid.Style == null || program == null
				|| (paintParts & DataGridViewPaintParts.ContentForeground) != DataGridViewPaintParts.ContentForeground)
			{
				return;
			}

			bool selected = (cellState & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected && !grid.SelectionDisabled;
			Color backColor = selected ? cellStyle.SelectionBackColor : cellStyle.BackColor;
			Rectangle bounds = new Rectangle(cellBounds.Left, cellBounds.Top, cellBounds.Width - 1, cellBounds.Height - 1);

			System.Drawing.Drawing2D.SmoothingMode smoothingMode = graphics.SmoothingMode;
			Region clip = graphics.Clip;
			graphics.SetClip(bounds, System.Drawing.Drawing2D.CombineMode.Intersect);
			grid.Renderer.Paint(program, grid.Style, new GDIGraphics(graphics), clipBounds, bounds, grid.Font, backColor);
			graphics.Clip = clip;
			graphics.SmoothingMode = smoothingMode;
		}
	}
}
