using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// The grid of the stage assignments: a column per stage, a row per signal group, each cell showing the
	/// activation of the signal group in the stage (green: activated, red: deactivated, grey: of no concern).
	/// A click on a cell asks, through <see cref="StageActivationHasChanged"/>, to activate the signal group in
	/// the stage or, if it is activated, to deactivate it; the cell then shows the activation the stage has.
	/// </summary>
	internal class StageActivationDataGridView : DataGridView
	{
		#region Members

		private List<Stage> stages_ = new List<Stage>();
		private List<SignalGroup> signalGroups_ = new List<SignalGroup>();
		private IntergreenMatrix intergreenMatrix_;

		private static readonly Color activeColor_ = Color.Green;
		private static readonly Color inactiveColor_ = Color.Red;
		private static readonly Color neutralColor_ = Color.Gray;

		#endregion

		#region Events

		/// <summary>
		/// A cell has been clicked: the activation of its signal group in its stage is to change.
		/// </summary>
		public event StageActivationChangedEventHandler StageActivationHasChanged;

		#endregion

		#region Construction

		/// <summary>
		/// Creates an empty grid.
		/// </summary>
		public StageActivationDataGridView()
		{
			EditMode = DataGridViewEditMode.EditProgrammatically;
			SelectionMode = DataGridViewSelectionMode.CellSelect;
			AutoGenerateColumns = false;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The stages, one column each (in this order after <see cref="Initialize"/>).
		/// </summary>
		public List<Stage> Stages
		{
			get { return stages_; }
		}

		/// <summary>
		/// The signal groups, one row each (in this order after <see cref="Initialize"/>).
		/// </summary>
		public List<SignalGroup> SignalGroups
		{
			get { return signalGroups_; }
		}

		/// <summary>
		/// The intergreen matrix against which the activations are validated (null: none): two signal groups
		/// with an intergreen time between them may not both be activated in a stage.
		/// </summary>
		public IntergreenMatrix IntergreenMatrix
		{
			get { return intergreenMatrix_; }
			set { intergreenMatrix_ = value; }
		}

		#endregion

		#region Public functions

		/// <summary>
		/// Makes the columns and rows for the <see cref="Stages"/> and <see cref="SignalGroups"/>; every cell shows
		/// the activation <see cref="StageActivation.Unknown"/> until it is set.
		/// </summary>
		public void Initialize()
		{
			Rows.Clear();
			Columns.Clear();

			foreach (Stage stage in stages_)
			{
				DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
				column.Name = "stage" + stage.Id;
				column.HeaderText = stage.ToString();
				column.SortMode = DataGridViewColumnSortMode.NotSortable;
				column.ValueType = typeof(StageActivation);
				column.ReadOnly = true;
				Columns.Add(column);
			}

			if (Columns.Count == 0)
			{
				return;
			}

			foreach (SignalGroup signalGroup in signalGroups_)
			{
				int index = Rows.Add();
				DataGridViewRow row = Rows[index];
				row.HeaderCell.Value = signalGroup.ToString();
				foreach (DataGridViewCell cell in row.Cells)
				{
					cell.Value = StageActivation.Unknown;
				}
			}
		}

		/// <summary>
		/// Shows the activation of a signal group in a stage.
		/// </summary>
		/// <param name="stage">The stage.</param>
		/// <param name="signalGroup">The signal group.</param>
		/// <param name="activation">The activation.</param>
		public void SetActivation(Stage stage, SignalGroup signalGroup, StageActivation activation)
		{
			int columnIndex = stages_.IndexOf(stage);
			int rowIndex = signalGroups_.IndexOf(signalGroup);
			if (columnIndex < 0 || rowIndex < 0 || rowIndex >= Rows.Count || columnIndex >= Columns.Count)
			{
				return;
			}

			Rows[rowIndex].Cells[columnIndex].Value = activation;
			InvalidateCell(columnIndex, rowIndex);
		}

		/// <summary>
		/// Validates the activations shown and marks each faulty cell with its error: a signal group that a stage
		/// activates or deactivates needs a default signal state sequence with a green and a red state, and two
		/// signal groups with an intergreen time between them (in the <see cref="IntergreenMatrix"/>) may not both
		/// be activated in a stage.
		/// </summary>
		/// <param name="configuration">The configuration (signal state sequences).</param>
		/// <returns>True if no cell has an error.</returns>
		public bool ValidateStageActivationGrid(Configuration configuration)
		{
			bool isValid = true;
			for (int columnIndex = 0; columnIndex < Columns.Count && columnIndex < stages_.Count; ++columnIndex)
			{
				for (int rowIndex = 0; rowIndex < Rows.Count && rowIndex < signalGroups_.Count; ++rowIndex)
				{
					string errorText = GetError(configuration, columnIndex, rowIndex);
					Rows[rowIndex].Cells[columnIndex].ErrorText = errorText;
					if (errorText.Length != 0)
					{
						isValid = false;
					}
				}
			}
			return isValid;
		}

		#endregion

		#region Internal functions

		/// <summary>
		/// Does what a click on a cell does: asks to activate the signal group in the stage, or to deactivate it if
		/// it is activated, and shows the activation the stage has afterwards.
		/// </summary>
		/// <param name="rowIndex">The row of the signal group.</param>
		/// <param name="columnIndex">The column of the stage.</param>
		/// <returns>True if the activation has been changed.</returns>
		internal bool ToggleActivation(int rowIndex, int columnIndex)
		{
			if (rowIndex < 0 || columnIndex < 0 || rowIndex >= signalGroups_.Count || columnIndex >= stages_.Count)
			{
				return false;
			}

			Stage stage = stages_[columnIndex];
			SignalGroup signalGroup = signalGroups_[rowIndex];
			StageActivation activation = StageCell.GetNextActivation(stage.GetSignalGroupActivation(signalGroup.Id), false);

			bool isChanged = false;
			if (StageActivationHasChanged != null)
			{
				StageActivationChangedEventArgs args = new StageActivationChangedEventArgs(stage, signalGroup.Id, activation);
				StageActivationHasChanged(this, args);
				isChanged = !args.Cancel && stage.GetSignalGroupActivation(signalGroup.Id) == activation;
			}

			Rows[rowIndex].Cells[columnIndex].Value = stage.GetSignalGroupActivation(signalGroup.Id);
			InvalidateCell(columnIndex, rowIndex);
			return isChanged;
		}

		#endregion

		#region Overrides

		/// <summary>
		/// A left click on a cell: see <see cref="ToggleActivation"/>.
		/// </summary>
		protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
		{
			base.OnCellMouseClick(e);

			if (e.Button == MouseButtons.Left && e.RowIndex >= 0 && e.ColumnIndex >= 0)
			{
				ToggleActivation(e.RowIndex, e.ColumnIndex);
			}
		}

		/// <summary>
		/// Draws a cell as a field in the colour of its activation.
		/// </summary>
		protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
		{
			if (e.RowIndex < 0 || e.ColumnIndex < 0 || !(e.Value is StageActivation))
			{
				base.OnCellPainting(e);
				return;
			}

			bool isSelected = (e.State & DataGridViewElementStates.Selected) != 0;
			using (SolidBrush back = new SolidBrush(isSelected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor))
			{
				e.Graphics.FillRectangle(back, e.CellBounds);
			}
			using (Pen grid = new Pen(GridColor))
			{
				e.Graphics.DrawLine(grid, e.CellBounds.Left, e.CellBounds.Bottom - 1, e.CellBounds.Right - 1, e.CellBounds.Bottom - 1);
				e.Graphics.DrawLine(grid, e.CellBounds.Right - 1, e.CellBounds.Top, e.CellBounds.Right - 1, e.CellBounds.Bottom - 1);
			}

			Rectangle field = Rectangle.Inflate(e.CellBounds, -4, -4);
			if (field.Width > 0 && field.Height > 0)
			{
				StageActivation activation = (StageActivation) e.Value;
				if (activation == StageActivation.Unknown)
				{
					using (Pen pen = new Pen(neutralColor_))
					{
						e.Graphics.DrawRectangle(pen, field);
					}
				}
				else
				{
					using (SolidBrush brush = new SolidBrush(activation == StageActivation.On ? activeColor_ : inactiveColor_))
					{
						e.Graphics.FillRectangle(brush, field);
					}
				}
			}

			string errorText = Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText;
			if (!string.IsNullOrEmpty(errorText))
			{
				int size = Math.Min(12, Math.Min(field.Width, field.Height));
				Rectangle mark = new Rectangle(field.Right - size, field.Top, size, size);
				e.Graphics.FillEllipse(Brushes.Yellow, mark);
				e.Graphics.DrawEllipse(Pens.Black, mark);
			}
			e.Handled = true;
		}

		#endregion

		#region Private functions

		/// <summary>
		/// The error of a cell; empty if it has none.
		/// </summary>
		private string GetError(Configuration configuration, int columnIndex, int rowIndex)
		{
			Stage stage = stages_[columnIndex];
			SignalGroup signalGroup = signalGroups_[rowIndex];
			StageActivation activation = stage.GetSignalGroupActivation(signalGroup.Id);
			if (activation == StageActivation.Unknown)
			{
				return string.Empty;
			}

			SignalStateSequence sequence = configuration.GetSignalStateSequence(signalGroup.DefaultSignalSequence);
			if (sequence == null || sequence.GetGreenState() == null || sequence.GetRedState() == null)
			{
				return string.Format(Translator.Translate("Signal group {0} has no default signal state sequence with a green and a red state."), signalGroup.Id);
			}

			if (activation == StageActivation.On && intergreenMatrix_ != null)
			{
				foreach (SignalGroup other in signalGroups_)
				{
					if (other != signalGroup && stage.GetSignalGroupActivation(other.Id) == StageActivation.On
						&& (intergreenMatrix_.GetItem(signalGroup.Id, other.Id) != null || intergreenMatrix_.GetItem(other.Id, signalGroup.Id) != null))
					{
						return string.Format(Translator.Translate("Signal groups {0} and {1} are activated together, though they have an intergreen time."), signalGroup.Id, other.Id);
					}
				}
			}
			return string.Empty;
		}

		#endregion
	}
}
