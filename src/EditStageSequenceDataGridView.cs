using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// The grid of a stage sequence: its stages in one row, numbered in their order, and between each stage
	/// and the next one (the last one and the first one close the cycle) the interstage that leads from one
	/// to the other. An interstage program is drawn as its signal group programs; where there is none, the cell
	/// offers to create it (<see cref="CreateInterstage"/>); a click on an interstage program raises
	/// <see cref="InterstageClicked"/>. The context menu removes a stage or exports the stages.
	/// </summary>
	internal class EditStageSequenceDataGridView : StageSequenceDataGridView
	{
		#region Members

		// The smallest size of a cell.
		private const int minimalCellSize_ = 40;

		// The format of the texts in an interstage cell: centred in one line, cut off with an ellipsis.
		private static readonly StringFormat textFormat_ = new StringFormat(StringFormatFlags.NoWrap)
		{
			Alignment = StringAlignment.Center,
			LineAlignment = StringAlignment.Center,
			Trimming = StringTrimming.EllipsisCharacter
		};

		// The interstage programs chosen for the sequence (set or created); they take precedence over
		// other interstage programs between the same stages.
		private List<InterstageProgram> chosenInterstages_ = new List<InterstageProgram>();

		private SignalGroupProgramLook interstageProgramLook_ = SignalGroupProgramLook.Classic;

		// The index of the stage whose cell the context menu was opened on (-1: none).
		private int contextStageIndex_ = -1;

		private ToolStripMenuItem removeStageMenu_;
		private ToolStripMenuItem exportMenu_;

		#endregion

		#region Events

		/// <summary>
		/// The interstage between two neighbouring stages is to be created.
		/// </summary>
		public event CreateInterstageEventHandler CreateInterstage;

		/// <summary>
		/// An interstage program has been clicked (the argument holds its id).
		/// </summary>
		public event ObjectIndexEventHandler InterstageClicked;

		/// <summary>
		/// The stages of the sequence are to be exported as a picture.
		/// </summary>
		public event EventHandler ExportStageSequence;

		/// <summary>
		/// A stage has been removed from the sequence (the argument holds its former index).
		/// </summary>
		public event ObjectIndexEventHandler StageRemoved;

		#endregion

		#region Construction

		/// <summary>
		/// Creates an empty stage sequence grid.
		/// </summary>
		public EditStageSequenceDataGridView()
		{
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			AllowUserToResizeColumns = false;
			AllowUserToResizeRows = false;
			ColumnHeadersVisible = false;
			RowHeadersVisible = false;
			SelectionMode = DataGridViewSelectionMode.CellSelect;
			UseAdvancedStageInformation = true;

			removeStageMenu_ = new ToolStripMenuItem(Translator.Translate("Remove stage"), null, RemoveStageMenu_Click, "removeStageMenu");
			exportMenu_ = new ToolStripMenuItem(Translator.Translate("Export stages"), null, ExportMenu_Click, "exportMenu");
			ContextMenuStrip = new ContextMenuStrip();
			ContextMenuStrip.Items.Add(removeStageMenu_);
			ContextMenuStrip.Items.Add(exportMenu_);
			ContextMenuStrip.Opening += ContextMenu_Opening;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The interstage programs of the sequence: for each stage the one leading to the next stage
		/// (from the last to the first), null where there is none.
		/// Set: the programs to take where they lead from a stage to the next; null for none.
		/// </summary>
		public List<InterstageProgram> Interstages
		{
			get
			{
				List<InterstageProgram> interstages = new List<InterstageProgram>();
				if (Stages != null)
				{
					for (int i = 0; i < Stages.Count; ++i)
					{
						interstages.Add(GetInterstage(i));
					}
				}
				return interstages;
			}
			set
			{
				chosenInterstages_ = new List<InterstageProgram>();
				if (value != null)
				{
					foreach (InterstageProgram interstage in value)
					{
						if (interstage != null)
						{
							chosenInterstages_.Add(interstage);
						}
					}
				}
				Invalidate();
			}
		}

		/// <summary>
		/// The look in which the interstage programs are drawn.
		/// </summary>
		public SignalGroupProgramLook InterstageProgramLook
		{
			get { return interstageProgramLook_; }
			set
			{
				interstageProgramLook_ = value;
				Invalidate();
			}
		}

		#endregion

		#region Public functions

		/// <summary>
		/// Translates the texts of the grid (context menu, interstage cells).
		/// </summary>
		public override void Translate()
		{
			removeStageMenu_.Text = Translator.Translate("Remove stage");
			exportMenu_.Text = Translator.Translate("Export stages");
			base.Translate();
		}

		#endregion

		#region Internal functions

		/// <summary>
		/// Does what a click on the interstage cell after a stage does: raises <see cref="InterstageClicked"/> for
		/// its interstage program or, if there is none, <see cref="CreateInterstage"/> and takes the created one.
		/// </summary>
		/// <param name="index">The index of the stage the interstage starts from.</param>
		internal void ClickInterstage(int index)
		{
			if (Stages == null || index < 0 || index >= Stages.Count || Stages.Count < 2)
			{
				return;
			}

			InterstageProgram interstage = GetInterstage(index);
			if (interstage != null)
			{
				if (InterstageClicked != null)
				{
					InterstageClicked(this, new ObjectIndexEventArgs(interstage.Id));
				}
				return;
			}

			if (CreateInterstage == null)
			{
				return;
			}

			Stage fromStage = Stages[index];
			Stage toStage = Stages[(index + 1) % Stages.Count];
			CreateInterstageEventArgs args = new CreateInterstageEventArgs(fromStage.Id, toStage.Id);
			CreateInterstage(this, args);
			if (args.Id != 0)
			{
				InterstageProgram created = Style.SignalControl.GetInterstageProgram(args.Id);
				if (created != null)
				{
					chosenInterstages_.Add(created);
				}
			}
			Invalidate();
		}

		/// <summary>
		/// Removes the stage at an index from the sequence and raises <see cref="StageRemoved"/>.
		/// </summary>
		/// <param name="index">The index of the stage.</param>
		internal void RemoveStage(int index)
		{
			if (Stages == null || index < 0 || index >= Stages.Count)
			{
				return;
			}

			List<Stage> stages = new List<Stage>(Stages);
			stages.RemoveAt(index);
			Stages = stages;
			if (StageRemoved != null)
			{
				StageRemoved(this, new ObjectIndexEventArgs(index));
			}
		}

		/// <summary>
		/// Raises <see cref="ExportStageSequence"/>.
		/// </summary>
		internal void Export()
		{
			if (ExportStageSequence != null)
			{
				ExportStageSequence(this, EventArgs.Empty);
			}
		}

		#endregion

		#region Layout

		/// <summary>
		/// One row: each stage (with its position in the sequence) followed by the interstage to the next stage;
		/// all cells are squares (see <see cref="GetCellSize"/>).
		/// </summary>
		protected override void FillCells()
		{
			List<StageUsage> stageUsages = StageUsages;
			int interstageCount = stageUsages.Count > 1 ? stageUsages.Count : 0;
			int size = GetCellSize(stageUsages.Count + interstageCount);

			Columns.Clear();
			for (int i = 0; i < stageUsages.Count; ++i)
			{
				StageColumn stageColumn = new StageColumn();
				stageColumn.Style = Style;
				stageColumn.Width = size;
				Columns.Add(stageColumn);

				if (i < interstageCount)
				{
					DataGridViewTextBoxColumn interstageColumn = new DataGridViewTextBoxColumn();
					interstageColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
					interstageColumn.ReadOnly = true;
					interstageColumn.Width = size;
					Columns.Add(interstageColumn);
				}
			}

			if (stageUsages.Count == 0)
			{
				return;
			}

			Rows.Add();
			Rows[0].Height = size;
			for (int i = 0; i < stageUsages.Count; ++i)
			{
				stageUsages[i].Position = i + 1;
				Rows[0].Cells[GetStageColumn(i)].Value = stageUsages[i];
			}
		}

		/// <summary>
		/// The grid is laid out anew when its size changes the size of the cells.
		/// </summary>
		protected override bool NeedsNewLayout()
		{
			return Rows.Count > 0 && Rows[0].Height != GetCellSize(Columns.Count);
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Draws the interstage cells: the interstage program's name and its signal group programs, or the offer
		/// to create it.
		/// </summary>
		protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
		{
			int index = GetInterstageIndex(e.ColumnIndex);
			if (e.RowIndex != 0 || index < 0 || Style == null)
			{
				base.OnCellPainting(e);
				return;
			}

			e.Graphics.FillRectangle(Brushes.White, e.CellBounds);
			e.Paint(e.ClipBounds, DataGridViewPaintParts.Border);

			Rectangle bounds = Rectangle.Inflate(e.CellBounds, -3, -3);
			Font font = e.CellStyle.Font;
			IGraphics graphics = new GDIGraphics(e.Graphics);

			InterstageProgram interstage = GetInterstage(index);
			if (interstage == null)
			{
				using (Pen pen = new Pen(Color.Gray))
				{
					pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
					e.Graphics.DrawRectangle(pen, bounds);
				}
				graphics.DrawString(Translator.Translate("Create an interstage"), font, Brushes.Blue, bounds, textFormat_);
				e.Handled = true;
				return;
			}

			RectangleF nameBounds = new RectangleF(bounds.Left, bounds.Top, bounds.Width, font.Height + 2);
			graphics.DrawString(interstage.ToString(), font, Brushes.Black, nameBounds, textFormat_);

			ICollection<BaseSignalGroupProgram> programs = interstage.SignalGroupPrograms;
			if (programs.Count != 0)
			{
				SignalProgramStyle style = new SignalProgramStyle();
				style.SignalControl = Style.SignalControl;
				style.Configuration = Style.Configuration;
				style.SignalProgram = interstage;
				style.Look = interstageProgramLook_;

				SignalGroupInterstageProgramRenderer renderer = new SignalGroupInterstageProgramRenderer();
				int top = (int) nameBounds.Bottom;
				int height = Math.Max(1, (bounds.Bottom - top) / programs.Count);
				foreach (BaseSignalGroupProgram program in programs)
				{
					Rectangle programBounds = new Rectangle(bounds.Left, top, bounds.Width, height);
					renderer.Paint(program, style, graphics, e.ClipBounds, programBounds, font, Color.White);
					top += height;
				}
			}
			e.Handled = true;
		}

		/// <summary>
		/// A left click on an interstage cell: see <see cref="ClickInterstage"/>.
		/// </summary>
		protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
		{
			base.OnCellMouseClick(e);

			int index = GetInterstageIndex(e.ColumnIndex);
			if (e.Button == MouseButtons.Left && e.RowIndex == 0 && index >= 0)
			{
				ClickInterstage(index);
			}
		}

		#endregion

		#region Private functions

		/// <summary>
		/// The interstage program from the stage at an index to the next one: the chosen one, else the
		/// first one of the signal control between the two stages; null if there is none.
		/// </summary>
		private InterstageProgram GetInterstage(int index)
		{
			if (Style == null || Stages == null || Stages.Count == 0)
			{
				return null;
			}

			SignalControl signalControl = Style.SignalControl;
			Stage fromStage = Stages[index];
			Stage toStage = Stages[(index + 1) % Stages.Count];
			foreach (InterstageProgram interstage in chosenInterstages_)
			{
				if (interstage.FromStage == fromStage.Id && interstage.ToStage == toStage.Id
					&& signalControl.GetInterstageProgram(interstage.Id) == interstage)
				{
					return interstage;
				}
			}
			return signalControl.GetInterstageProgram(fromStage.Id, toStage.Id);
		}

		/// <summary>
		/// The column of the stage at an index.
		/// </summary>
		private int GetStageColumn(int index)
		{
			return StageUsages.Count > 1 ? 2 * index : index;
		}

		/// <summary>
		/// The index of the stage whose interstage a column shows; -1 if the column shows a stage.
		/// </summary>
		private int GetInterstageIndex(int columnIndex)
		{
			if (columnIndex < 0 || StageUsages.Count < 2 || columnIndex % 2 == 0)
			{
				return -1;
			}
			return columnIndex / 2;
		}

		/// <summary>
		/// The size of a cell: the height of the grid (without a horizontal scroll bar), or less if so all
		/// cells fit into the width (but not less than a minimal size).
		/// </summary>
		/// <param name="columnCount">The number of cells in the row.</param>
		private int GetCellSize(int columnCount)
		{
			int size = ClientSize.Height - SystemInformation.HorizontalScrollBarHeight - 2;
			if (columnCount > 0)
			{
				size = Math.Min(size, (ClientSize.Width - 2) / columnCount);
			}
			return Math.Max(minimalCellSize_, size);
		}

		private void ContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			contextStageIndex_ = -1;
			DataGridViewCell cell = GetCellAtPosition(PointToClient(Control.MousePosition));
			if (cell != null && cell.Value is StageUsage)
			{
				contextStageIndex_ = StageUsages.IndexOf((StageUsage) cell.Value);
			}
			removeStageMenu_.Enabled = contextStageIndex_ >= 0;
			exportMenu_.Enabled = Stages != null && Stages.Count != 0;
		}

		private void RemoveStageMenu_Click(object sender, EventArgs e)
		{
			RemoveStage(contextStageIndex_);
		}

		private void ExportMenu_Click(object sender, EventArgs e)
		{
			Export();
		}

		#endregion
	}
}
