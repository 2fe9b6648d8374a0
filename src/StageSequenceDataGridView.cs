using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// A grid that shows stages as pictures of the junction, as many side by side as the width allows
	/// (each as wide as the first <see cref="StageColumn"/> and as high as the row template). Each cell holds a
	/// <see cref="StageUsage"/> of its stage. A click on a signal group in a picture asks, through
	/// <see cref="StageActivationHasChanged"/>, to change its activation in the stage (unless the grid is
	/// read-only); dragging selected stages raises <see cref="Drag"/>.
	/// </summary>
	internal class StageSequenceDataGridView : ContextMenuDataGridView, IStageDataGridView
	{
		#region Members

		private List<Stage> stages_;
		private List<StageUsage> stageUsages_ = new List<StageUsage>();
		private StageStyle style_;
		private bool selectionDisabled_;
		private bool useAdvancedStageInformation_;

		// The size of a stage cell, taken from the first column when the grid is filled first.
		private int stageWidth_;

		// Counts the changes of the stages and the style, so that the cells recompute their arrows.
		private int stagesVersion_;

		private StageCell highlightedCell_;
		private int highlightedSignalGroupId_;

		private Rectangle dragBox_ = Rectangle.Empty;

		// The selected cell pressed in a selection of several: selected alone if the button is released without dragging.
		private DataGridViewCell pendingCell_;
		private bool isUpdatingLayout_;

		#endregion

		#region Events

		/// <summary>
		/// A signal group in a stage picture has been clicked: its activation is to change.
		/// </summary>
		public event StageActivationChangedEventHandler StageActivationHasChanged;

		/// <summary>
		/// The user has begun to drag the selected stages.
		/// </summary>
		public event EventHandler Drag;

		#endregion

		#region Construction

		/// <summary>
		/// Creates an empty stage grid.
		/// </summary>
		public StageSequenceDataGridView()
		{
			EditMode = DataGridViewEditMode.EditProgrammatically;
			AutoGenerateColumns = false;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The stages shown, in their order; setting them fills the grid anew.
		/// </summary>
		public List<Stage> Stages
		{
			get { return stages_; }
			set
			{
				stages_ = value;
				stageUsages_ = new List<StageUsage>();
				if (stages_ != null)
				{
					foreach (Stage stage in stages_)
					{
						stageUsages_.Add(new StageUsage(stage));
					}
				}
				++stagesVersion_;
				highlightedCell_ = null;
				highlightedSignalGroupId_ = 0;
				UpdateLayout(false);
			}
		}

		/// <summary>
		/// The style with which the stages are drawn.
		/// </summary>
		public StageStyle Style
		{
			get { return style_; }
			set
			{
				style_ = value;
				++stagesVersion_;
				foreach (DataGridViewColumn column in Columns)
				{
					StageColumn stageColumn = column as StageColumn;
					if (stageColumn != null)
					{
						stageColumn.Style = style_;
					}
				}
				Invalidate();
			}
		}

		/// <summary>
		/// If true, no cell can be selected.
		/// </summary>
		public bool SelectionDisabled
		{
			get { return selectionDisabled_; }
			set { selectionDisabled_ = value; }
		}

		/// <summary>
		/// If true, a stage shows its position among the selected stages (see <see cref="StageUsage.Position"/>).
		/// </summary>
		public bool UseAdvancedStageInformation
		{
			get { return useAdvancedStageInformation_; }
			set { useAdvancedStageInformation_ = value; }
		}

		#endregion

		#region Public functions

		/// <summary>
		/// Translates the texts of the grid (the stage pictures have none of their own).
		/// </summary>
		public virtual void Translate()
		{
			Invalidate();
		}

		/// <summary>
		/// Returns the stages of the selected cells, in the order of the grid.
		/// </summary>
		/// <returns>The selected stages.</returns>
		public ICollection<Stage> GetSelectedStages()
		{
			List<Stage> stages = new List<Stage>();
			foreach (StageUsage stageUsage in stageUsages_)
			{
				DataGridViewCell cell = GetCellOf(stageUsage.Stage);
				if (cell != null && cell.Selected)
				{
					stages.Add(stageUsage.Stage);
				}
			}
			return stages;
		}

		/// <summary>
		/// Selects the cells of the given stages (and no other).
		/// </summary>
		/// <param name="stages">The stages to select.</param>
		public void SelectStages(ICollection<Stage> stages)
		{
			ClearSelection();
			foreach (Stage stage in stages)
			{
				DataGridViewCell cell = GetCellOf(stage);
				if (cell != null)
				{
					cell.Selected = true;
				}
			}
		}

		/// <summary>
		/// Redraws the picture of a stage (e.g. after one of its activations has changed).
		/// </summary>
		/// <param name="stage">The stage.</param>
		public void InvalidateStage(Stage stage)
		{
			DataGridViewCell cell = GetCellOf(stage);
			if (cell != null)
			{
				InvalidateCell(cell);
			}
		}

		/// <summary>
		/// Asks the handlers of <see cref="StageActivationHasChanged"/> to change the activation of a signal
		/// group in a stage.
		/// </summary>
		/// <param name="stage">The stage.</param>
		/// <param name="signalGroupId">The id of the signal group.</param>
		/// <param name="activation">The new activation.</param>
		/// <returns>True if a handler has taken the change (and none has cancelled it).</returns>
		public bool ChangeStageActivation(Stage stage, int signalGroupId, StageActivation activation)
		{
			if (StageActivationHasChanged == null)
			{
				return false;
			}

			StageActivationChangedEventArgs args = new StageActivationChangedEventArgs(stage, signalGroupId, activation);
			StageActivationHasChanged(this, args);
			return !args.Cancel;
		}

		#endregion

		#region Internal members

		/// <summary>
		/// Counts the changes of the stages and the style; a cell recomputes its arrows when it changes.
		/// </summary>
		internal int StagesVersion
		{
			get { return stagesVersion_; }
		}

		/// <summary>
		/// The id of the signal group highlighted in a cell (the one under the mouse); 0 if none.
		/// </summary>
		/// <param name="cell">The cell.</param>
		/// <returns>The id of the signal group.</returns>
		internal int GetHighlightedSignalGroup(StageCell cell)
		{
			return cell == highlightedCell_ ? highlightedSignalGroupId_ : 0;
		}

		/// <summary>
		/// Highlights a signal group in a cell (0: none) and redraws the cells concerned.
		/// </summary>
		/// <param name="cell">The cell.</param>
		/// <param name="signalGroupId">The id of the signal group.</param>
		internal void SetHighlightedSignalGroup(StageCell cell, int signalGroupId)
		{
			if (signalGroupId == 0 && cell != highlightedCell_)
			{
				return;
			}
			if (cell == highlightedCell_ && signalGroupId == highlightedSignalGroupId_)
			{
				return;
			}

			StageCell previous = highlightedCell_;
			highlightedCell_ = signalGroupId == 0 ? null : cell;
			highlightedSignalGroupId_ = signalGroupId;
			if (previous != null && previous != cell && previous.DataGridView == this)
			{
				InvalidateCell(previous);
			}
			InvalidateCell(cell);
		}

		/// <summary>
		/// The usages of the stages shown, in their order.
		/// </summary>
		internal List<StageUsage> StageUsages
		{
			get { return stageUsages_; }
		}

		/// <summary>
		/// The size of a stage cell.
		/// </summary>
		protected int StageWidth
		{
			get
			{
				if (stageWidth_ == 0)
				{
					stageWidth_ = Columns.Count > 0 ? Columns[0].Width : RowTemplate.Height;
				}
				return stageWidth_;
			}
		}

		#endregion

		#region Layout

		/// <summary>
		/// Lays the stages out anew: as many stage columns as fit into the width, as many rows as needed.
		/// </summary>
		/// <param name="keepSelection">True to select the same stages afterwards; false to select none.</param>
		protected void UpdateLayout(bool keepSelection)
		{
			ICollection<Stage> selected = keepSelection ? GetSelectedStages() : new List<Stage>();
			int selectedBefore = SelectedCells.Count;

			isUpdatingLayout_ = true;
			try
			{
				Rows.Clear();
				FillCells();
				SelectStages(selected);
			}
			finally
			{
				isUpdatingLayout_ = false;
			}

			if (!keepSelection && selectedBefore != 0)
			{
				base.OnSelectionChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Makes the columns and rows of the grid and puts the stage usages into the cells.
		/// </summary>
		protected virtual void FillCells()
		{
			int width = StageWidth;
			int perRow = Math.Max(1, (ClientSize.Width - 1) / Math.Max(1, width));
			perRow = Math.Max(1, Math.Min(perRow, stageUsages_.Count));

			while (Columns.Count > perRow)
			{
				Columns.RemoveAt(Columns.Count - 1);
			}
			while (Columns.Count < perRow)
			{
				Columns.Add(new StageColumn());
			}
			foreach (DataGridViewColumn column in Columns)
			{
				column.Width = width;
				StageColumn stageColumn = column as StageColumn;
				if (stageColumn != null)
				{
					stageColumn.Style = style_;
				}
			}

			int rows = (stageUsages_.Count + perRow - 1) / perRow;
			for (int row = 0; row < rows; ++row)
			{
				Rows.Add();
				Rows[row].Height = RowTemplate.Height;
			}
			for (int i = 0; i < stageUsages_.Count; ++i)
			{
				Rows[i / perRow].Cells[i % perRow].Value = stageUsages_[i];
			}
		}

		/// <summary>
		/// Tells whether the grid is to be laid out anew after its size has changed: whether another number
		/// of stages fits into a row.
		/// </summary>
		/// <returns>True if the grid is to be laid out anew.</returns>
		protected virtual bool NeedsNewLayout()
		{
			int perRow = Math.Max(1, Math.Min((ClientSize.Width - 1) / Math.Max(1, StageWidth), stageUsages_.Count));
			return perRow != Columns.Count;
		}

		/// <summary>
		/// Returns the cell that holds a stage.
		/// </summary>
		/// <param name="stage">The stage.</param>
		/// <returns>The cell, or null.</returns>
		protected DataGridViewCell GetCellOf(Stage stage)
		{
			foreach (DataGridViewRow row in Rows)
			{
				foreach (DataGridViewCell cell in row.Cells)
				{
					StageUsage stageUsage = cell.Value as StageUsage;
					if (stageUsage != null && stageUsage.Stage == stage)
					{
						return cell;
					}
				}
			}
			return null;
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Lays the stages out anew if the grid's size asks for it (see <see cref="NeedsNewLayout"/>).
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			if (stageUsages_.Count > 0 && Columns.Count > 0 && NeedsNewLayout())
			{
				UpdateLayout(true);
			}
		}

		/// <summary>
		/// Keeps the selection empty if it is disabled; tells nothing while the grid is laid out.
		/// </summary>
		protected override void OnSelectionChanged(EventArgs e)
		{
			if (isUpdatingLayout_)
			{
				return;
			}
			if (selectionDisabled_ && SelectedCells.Count != 0)
			{
				ClearSelection();
				return;
			}
			base.OnSelectionChanged(e);
		}

		/// <summary>
		/// Remembers where dragging may begin (on a stage). A press without modifier keys on a stage of a
		/// selection of several keeps the selection, so that all of them can be dragged; it selects the stage
		/// alone when the button is released without dragging.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			dragBox_ = Rectangle.Empty;
			pendingCell_ = null;

			DataGridViewCell cell = e.Button == MouseButtons.Left ? GetCellAtPosition(e.Location) : null;
			if (cell != null && cell.Value is StageUsage)
			{
				Size dragSize = SystemInformation.DragSize;
				dragBox_ = new Rectangle(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2, dragSize.Width, dragSize.Height);
				if (cell.Selected && SelectedCells.Count > 1 && Control.ModifierKeys == Keys.None)
				{
					pendingCell_ = cell;
					return;
				}
			}

			base.OnMouseDown(e);
		}

		/// <summary>
		/// Raises <see cref="Drag"/> when the mouse leaves the place where dragging may begin with the button pressed.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			if ((e.Button & MouseButtons.Left) != 0 && dragBox_ != Rectangle.Empty && !dragBox_.Contains(e.Location))
			{
				dragBox_ = Rectangle.Empty;
				pendingCell_ = null;
				if (Drag != null)
				{
					Drag(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Ends a possible dragging; selects the stage alone that was pressed in a selection of several.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			dragBox_ = Rectangle.Empty;
			if (pendingCell_ != null)
			{
				DataGridViewCell cell = pendingCell_;
				pendingCell_ = null;
				ClearSelection();
				CurrentCell = cell;
				cell.Selected = true;
			}
		}

		#endregion
	}
}
