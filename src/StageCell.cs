using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// A cell of a <see cref="StageColumn"/>: holds a <see cref="StageUsage"/> and draws its stage with a
	/// <see cref="StageRenderer"/> of its own. The signal group under the mouse is highlighted; a click on it
	/// asks the grid (an <see cref="IStageDataGridView"/>) to change its activation in the stage.
	/// </summary>
	internal class StageCell : DataGridViewTextBoxCell
	{
		#region Members

		// The distance of the stage picture from the cell's border.
		private const int margin_ = 3;

		// The distance (in the renderer's units) within which the mouse hits an arrow.
		private const float sensitivity_ = 3.0f;

		private StageRenderer renderer_ = new StageRenderer();

		// The version of the grid's stages with which the renderer computed its arrows (-1: none).
		private int arrowsVersion_ = -1;

		#endregion

		#region Public functions

		/// <summary>
		/// Returns the activation that follows the given one when the signal group is clicked: an activated
		/// group is deactivated; a deactivated one becomes of no concern if the style allows it, else activated;
		/// one of no concern is activated.
		/// </summary>
		/// <param name="activation">The current activation.</param>
		/// <param name="allowUnknown">Whether the activation <see cref="StageActivation.Unknown"/> may follow.</param>
		/// <returns>The next activation.</returns>
		public static StageActivation GetNextActivation(StageActivation activation, bool allowUnknown)
		{
			switch (activation)
			{
				case StageActivation.On:
					return StageActivation.Off;
				case StageActivation.Off:
					return allowUnknown ? StageActivation.Unknown : StageActivation.On;
				default:
					return StageActivation.On;
			}
		}

		/// <summary>
		/// Returns the id of the signal group drawn at a point of the cell.
		/// </summary>
		/// <param name="x">X of the point, relative to the cell.</param>
		/// <param name="y">Y of the point, relative to the cell.</param>
		/// <returns>The id of the signal group; 0 if there is none at the point.</returns>
		public int GetSignalGroupAt(int x, int y)
		{
			if (DataGridView == null || RowIndex < 0 || !(Value is StageUsage))
			{
				return 0;
			}

			Rectangle cellBounds = DataGridView.GetCellDisplayRectangle(ColumnIndex, RowIndex, false);
			Rectangle bounds = GetPictureBounds(cellBounds);
			PointF pt = new PointF(cellBounds.X + x - bounds.X, cellBounds.Y + y - bounds.Y);
			return renderer_.GetMatchingSignalGroup(pt, bounds, sensitivity_);
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Copies the cell; the copy has a renderer of its own.
		/// </summary>
		/// <returns>The copy.</returns>
		public override object Clone()
		{
			StageCell clone = (StageCell) base.Clone();
			clone.renderer_ = new StageRenderer();
			clone.arrowsVersion_ = -1;
			return clone;
		}

		/// <summary>
		/// Draws the stage picture; a selected cell gets a frame in the selection colour.
		/// </summary>
		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
			DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
			DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
			DataGridViewPaintParts paintParts)
		{
			using (SolidBrush brush = new SolidBrush(cellStyle.BackColor))
			{
				graphics.FillRectangle(brush, cellBounds);
			}

			if ((paintParts & DataGridViewPaintParts.Border) != 0)
			{
				PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
			}

			StageUsage stageUsage = value as StageUsage;
			StageSequenceDataGridView grid = DataGridView as StageSequenceDataGridView;
			StageStyle style = GetStyle();
			if (stageUsage == null || grid == null || style == null)
			{
				return;
			}

			bool isSelected = (cellState & DataGridViewElementStates.Selected) != 0;
			Color nameForeColor = isSelected ? cellStyle.SelectionForeColor : cellStyle.ForeColor;
			Color nameBackColor = isSelected ? cellStyle.SelectionBackColor : cellStyle.BackColor;
			int selectedSignalGroupId = grid.GetHighlightedSignalGroup(this);
			bool recomputeArrows = arrowsVersion_ != grid.StagesVersion;
			arrowsVersion_ = grid.StagesVersion;

			Rectangle bounds = GetPictureBounds(cellBounds);
			IGraphics g = new GDIGraphics(graphics);
			if (grid.UseAdvancedStageInformation)
			{
				renderer_.Render(g, stageUsage, selectedSignalGroupId, style, cellStyle.ForeColor, cellStyle.BackColor,
					nameForeColor, nameBackColor, cellStyle.Font, bounds, recomputeArrows);
			}
			else
			{
				renderer_.Render(g, stageUsage.Stage, selectedSignalGroupId, style, cellStyle.ForeColor, cellStyle.BackColor,
					nameForeColor, nameBackColor, cellStyle.Font, bounds, recomputeArrows);
			}

			if (isSelected)
			{
				using (Pen pen = new Pen(cellStyle.SelectionBackColor, 2.0f))
				{
					graphics.DrawRectangle(pen, bounds.X - 1, bounds.Y - 1, bounds.Width + 1, bounds.Height + 1);
				}
			}
		}

		/// <summary>
		/// Highlights the signal group under the mouse.
		/// </summary>
		protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
		{
			base.OnMouseMove(e);

			StageSequenceDataGridView grid = DataGridView as StageSequenceDataGridView;
			if (grid != null)
			{
				grid.SetHighlightedSignalGroup(this, GetSignalGroupAt(e.X, e.Y));
			}
		}

		/// <summary>
		/// Takes the highlight away when the mouse leaves the cell.
		/// </summary>
		protected override void OnMouseLeave(int rowIndex)
		{
			base.OnMouseLeave(rowIndex);

			StageSequenceDataGridView grid = DataGridView as StageSequenceDataGridView;
			if (grid != null)
			{
				grid.SetHighlightedSignalGroup(this, 0);
			}
		}

		/// <summary>
		/// A left click on a signal group asks the grid to change its activation in the stage
		/// (unless the grid is read-only).
		/// </summary>
		protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
		{
			base.OnMouseClick(e);

			if (e.Button != MouseButtons.Left || DataGridView == null || DataGridView.ReadOnly)
			{
				return;
			}

			int signalGroupId = GetSignalGroupAt(e.X, e.Y);
			if (signalGroupId != 0)
			{
				ChangeActivation(signalGroupId);
			}
		}

		#endregion

		#region Internal functions

		/// <summary>
		/// Asks the grid to give the signal group the activation that follows its current one in the stage
		/// (see <see cref="GetNextActivation"/>) and redraws the cell if it was changed.
		/// </summary>
		/// <param name="signalGroupId">The id of the signal group.</param>
		/// <returns>True if the activation was changed.</returns>
		internal bool ChangeActivation(int signalGroupId)
		{
			StageUsage stageUsage = Value as StageUsage;
			IStageDataGridView grid = DataGridView as IStageDataGridView;
			StageStyle style = GetStyle();
			if (stageUsage == null || grid == null || style == null)
			{
				return false;
			}

			StageActivation activation = GetNextActivation(stageUsage.Stage.GetSignalGroupActivation(signalGroupId),
				style.AllowUnknownStageActivationState);
			if (!grid.ChangeStageActivation(stageUsage.Stage, signalGroupId, activation))
			{
				return false;
			}

			DataGridView.InvalidateCell(this);
			return true;
		}

		#endregion

		#region Private functions

		/// <summary>
		/// The style of the column, or else of the grid.
		/// </summary>
		private StageStyle GetStyle()
		{
			StageColumn column = OwningColumn as StageColumn;
			if (column != null && column.Style != null)
			{
				return column.Style;
			}
			StageSequenceDataGridView grid = DataGridView as StageSequenceDataGridView;
			return grid == null ? null : grid.Style;
		}

		/// <summary>
		/// The square in which the stage is drawn, centred in the cell.
		/// </summary>
		private static Rectangle GetPictureBounds(Rectangle cellBounds)
		{
			int size = System.Math.Max(1, System.Math.Min(cellBounds.Width, cellBounds.Height) - 2 * margin_ - 1);
			return new Rectangle(
				cellBounds.X + (cellBounds.Width - size) / 2,
				cellBounds.Y + (cellBounds.Height - size) / 2,
				size, size);
		}

		#endregion
	}
}
