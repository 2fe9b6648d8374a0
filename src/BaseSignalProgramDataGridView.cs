using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Base of the grids showing a signal group based program (signal program, stage program, interstage):
	/// one row per signal group of the signal control with its number, its name, its signal group program
	/// (painted by <see cref="Renderer"/> in a <see cref="SignalGroupProgramCell"/>, the time axis in the column header)
	/// and the signal state columns of a <see cref="SignalProgramDataTable"/>.
	/// The signal group programs are edited with the mouse through the selected <see cref="SignalProgramLogic"/>:
	/// a press of the left button in a program cell calls BeginEdit (the edit runs if it returns a mode other than
	/// EditMode.Undefined), each move DoEditing, the release CommitEditing with the row index as tag (the logic then
	/// raises its change events, which the grid passes on as <see cref="SignalProgramIsChanging"/> /
	/// <see cref="SignalProgramHasChanged"/>), Escape or a lost capture CancelEditing. Without a pressed button
	/// GetEditMode gives the cursor and GetStatusMessage the status sent with <see cref="SecondHasChanged"/>.
	/// </summary>
	public class BaseSignalProgramDataGridView : SignalProgramStyleDataGridView
	{
		#region nested types

		/// <summary>
		/// A logic of the grid with the name it is offered under.
		/// </summary>
		public class LogicItem
		{
			private SignalProgramLogic logic_;
			private string name_;

			/// <summary>
			/// Creates the item.
			/// </summary>
			/// <param name="logic">The logic.</param>
			/// <param name="name">The (untranslated) name of the logic.</param>
			public LogicItem(SignalProgramLogic logic, string name)
			{
				logic_ = logic;
				name_ = name;
			}

			/// <summary>
			/// Gets the logic.
			/// </summary>
			public SignalProgramLogic Logic
			{
				get { return logic_; }
			}

			/// <summary>
			/// Gets the (untranslated) name of the logic.
			/// </summary>
			public string Name
			{
				get { return name_; }
			}
		}

		#endregion

		#region private variables

		private const string programColumnName_ = "colProgram_";

		private SignalGroupProgramRenderer renderer_;
		private List<LogicItem> logics_ = new List<LogicItem>();
		private SignalProgramLogic selectedLogic_;
		private SignalProgramDataTable table_;
		private bool selectionDisabled_;
		private bool isClearingSelection_;
		private Point lastClickPosition_;

		// The running mouse edit.
		private bool isEditing_;
		private EditMode editMode_;
		private int editRowIndex_ = -1;
		private BaseSignalGroupProgram editProgram_;

		#endregion

		#region construction

		/// <summary>
		/// Creates the grid with its context menu (export, look, automatic resize, full interstage names).
		/// </summary>
		public BaseSignalProgramDataGridView()
		{
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			AutoGenerateColumns = false;

			ContextMenuStrip menu = new ContextMenuStrip();

			ToolStripMenuItem exportMenu = new ToolStripMenuItem(Translator.Translate("Export..."), null, null, "exportMenu");
			exportMenu.Tag = new MenuItemTag("Export...", false, new ObjectIndexEventHandler(ContextMenuExport_Click));
			exportMenu.Click += new EventHandler(ContextMenuItem_Clicked);
			menu.Items.Add(exportMenu);

			ToolStripMenuItem lookMenu = new ToolStripMenuItem(Translator.Translate("Look"), null, null, "lookMenu");
			lookMenu.Tag = new MenuItemTag("Look", false, null);
			AddLookMenuItem(lookMenu, "Classic", SignalGroupProgramLook.Classic);
			AddLookMenuItem(lookMenu, "3D tube", SignalGroupProgramLook.Tube3d);
			AddLookMenuItem(lookMenu, "3D box", SignalGroupProgramLook.Box3d);
			menu.Items.Add(lookMenu);

			ToolStripMenuItem autoResizeMenu = new ToolStripMenuItem(Translator.Translate("Automatic resize"), null, null, "autoResizeMenu");
			autoResizeMenu.Tag = new MenuItemTag("Automatic resize", false, new ObjectIndexEventHandler(ContextMenuAutoResize_Click));
			autoResizeMenu.Click += new EventHandler(ContextMenuItem_Clicked);
			menu.Items.Add(autoResizeMenu);

			ToolStripMenuItem fullNameMenu = new ToolStripMenuItem(Translator.Translate("Full interstage names"), null, null, "fullInterstageNameMenu");
			fullNameMenu.Tag = new MenuItemTag("Full interstage names", false, new ObjectIndexEventHandler(ContextMenuFullInterstageName_Click));
			fullNameMenu.Click += new EventHandler(ContextMenuItem_Clicked);
			menu.Items.Add(fullNameMenu);

			menu.Opened += new EventHandler(BaseContextMenu_Opened);
			ContextMenuStrip = menu;
		}

		private void AddLookMenuItem(ToolStripMenuItem lookMenu, string name, SignalGroupProgramLook look)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(Translator.Translate(name), null, null, "look" + look.ToString());
			item.Tag = new ExtendedMenuItemTag(name, false, new ObjectIndexEventHandler(ContextMenuLook_Click), look);
			item.Click += new EventHandler(ContextMenuItem_Clicked);
			lookMenu.DropDownItems.Add(item);
		}

		#endregion

		#region events

		/// <summary>Occurs while a logic changes signal group programs (cancelable).</summary>
		public event SignalProgramChangeCancelEventHandler SignalProgramIsChanging;

		/// <summary>Occurs when a logic has changed signal group programs.</summary>
		public event SignalProgramChangeEventHandler SignalProgramHasChanged;

		/// <summary>Occurs when the selected logic has changed.</summary>
		public event EventHandler LogicHasChanged;

		/// <summary>Occurs when the mouse points to another time of a signal group program (second -1: to none).</summary>
		public event SecondEventHandler SecondHasChanged;

		/// <summary>Occurs when the export is chosen in the context menu.</summary>
		public event EventHandler ContextMenuExport;

		/// <summary>Occurs when editing the columns is chosen in the context menu.</summary>
		public event EventHandler ContextMenuEditColumns;

		#endregion

		#region properties

		/// <summary>
		/// Gets or sets the renderer painting the signal group programs and the time axis.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SignalGroupProgramRenderer Renderer
		{
			get { return renderer_; }
			set { renderer_ = value; }
		}

		/// <summary>
		/// Gets the logics of the grid in the order they were added.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IList<LogicItem> Logics
		{
			get { return logics_.AsReadOnly(); }
		}

		/// <summary>
		/// Gets or sets the logic the mouse edits with.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SignalProgramLogic SelectedLogic
		{
			get { return selectedLogic_; }
			set
			{
				if (selectedLogic_ == value)
				{
					return;
				}
				if (isEditing_)
				{
					CancelMouseEditing();
				}
				selectedLogic_ = value;
				OnLogicHasChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets the table the grid shows.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SignalProgramDataTable Table
		{
			get { return table_; }
		}

		/// <summary>
		/// Gets or sets whether the rows can not be selected.
		/// </summary>
		[DefaultValue(false)]
		public bool SelectionDisabled
		{
			get { return selectionDisabled_; }
			set
			{
				selectionDisabled_ = value;
				if (value)
				{
					ClearSelection();
				}
			}
		}

		/// <summary>
		/// Gets the position (client coordinates) of the last mouse press.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Point LastClickPosition
		{
			get { return lastClickPosition_; }
		}

		/// <summary>
		/// Gets the shown signal group based program (null if none).
		/// </summary>
		protected SignalGroupBasedSignalProgram SignalProgram
		{
			get { return (Style == null) ? null : Style.SignalProgram as SignalGroupBasedSignalProgram; }
		}

		#endregion

		#region initialization and filling

		/// <summary>
		/// Adds a logic; the first one added is selected.
		/// </summary>
		/// <param name="logic">The logic.</param>
		/// <param name="name">The (untranslated) name of the logic.</param>
		public void AddLogic(SignalProgramLogic logic, string name)
		{
			logics_.Add(new LogicItem(logic, name));
			if (selectedLogic_ == null)
			{
				selectedLogic_ = logic;
			}
		}

		/// <summary>
		/// Creates the table and the columns: number, name, (signal state sequence,) signal group program and the signal state columns.
		/// The style (its configuration) must be set.
		/// </summary>
		/// <param name="userConfiguration">The user configuration.</param>
		/// <param name="multiSelect">Whether several signal groups can be selected at once.</param>
		/// <param name="columns">The columns to show.</param>
		public void Initialize(UserConfiguration userConfiguration, bool multiSelect, SignalProgramColumns columns)
		{
			DataSource = null;
			Columns.Clear();
			AutoGenerateColumns = false;
			MultiSelect = multiSelect;

			table_ = new SignalProgramDataTable(Style.Configuration, userConfiguration, columns);
			table_.CreateColumns(false);

			DataGridViewTextBoxColumn idColumn = new DataGridViewTextBoxColumn();
			idColumn.Name = "colId_";
			idColumn.DataPropertyName = "id";
			idColumn.HeaderText = Translator.Translate("No");
			idColumn.ReadOnly = true;
			idColumn.Width = userConfiguration.GetScaledWidth(40f);
			idColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
			Columns.Add(idColumn);

			DataGridViewTextBoxColumn nameColumn = new DataGridViewTextBoxColumn();
			nameColumn.Name = "colName_";
			nameColumn.DataPropertyName = "name";
			nameColumn.HeaderText = Translator.Translate("Signal group");
			nameColumn.ReadOnly = true;
			nameColumn.Width = userConfiguration.GetScaledWidth(80f);
			nameColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
			Columns.Add(nameColumn);

			if ((columns & SignalProgramColumns.SignalStateSequenceColumn) == SignalProgramColumns.SignalStateSequenceColumn)
			{
				SignalStateSequenceColumn sequenceColumn = new SignalStateSequenceColumn();
				sequenceColumn.Name = "colSequence_";
				sequenceColumn.DataPropertyName = "sequence";
				sequenceColumn.HeaderText = Translator.Translate("Signal state sequence");
				sequenceColumn.ReadOnly = true;
				foreach (SignalStateSequence sequence in Style.Configuration.SignalSequences)
				{
					sequenceColumn.Items.Add(sequence);
				}
				Columns.Add(sequenceColumn);
			}

			DataGridViewColumn programColumn = new DataGridViewColumn(new SignalGroupProgramCell());
			programColumn.Name = programColumnName_;
			programColumn.DataPropertyName = "program";
			programColumn.HeaderText = string.Empty;
			programColumn.ReadOnly = true;
			programColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			programColumn.MinimumWidth = 100;
			programColumn.Width = userConfiguration.GetScaledWidth(400f);
			programColumn.FillWeight = 100;
			Columns.Add(programColumn);

			int number = 0;
			foreach (SignalStateRun run in table_.States)
			{
				if (run.State.IsFixedDuration)
				{
					AddSignalStateColumn(run.State, run.Run, number++, SignalStateDisplayTypeFlags.Fixed, Style, userConfiguration);
					continue;
				}

				SignalStateDisplayTypeFlags configuration = userConfiguration.GetSignalStateColumnConfiguration(run.State.Display);
				foreach (SignalStateDisplayTypeFlags flag in new SignalStateDisplayTypeFlags[] { SignalStateDisplayTypeFlags.Begin, SignalStateDisplayTypeFlags.End, SignalStateDisplayTypeFlags.Length })
				{
					if ((configuration & flag) == flag)
					{
						AddSignalStateColumn(run.State, run.Run, number++, flag, Style, userConfiguration);
					}
				}
			}

			ApplyAutoResize();
			DataSource = table_;
		}

		/// <summary>
		/// Fills the table with the signal group programs of the style's signal program.
		/// </summary>
		public void Fill()
		{
			if (table_ == null)
			{
				return;
			}
			CancelMouseEditing();
			table_.Clear();

			SignalGroupBasedSignalProgram program = SignalProgram;
			if (program == null || Style.SignalControl == null)
			{
				return;
			}
			table_.Fill(Style.SignalControl, program);
			ApplyAutoResize();
			if (selectionDisabled_)
			{
				ClearSelection();
			}
			Invalidate();
		}

		/// <summary>
		/// Updates a row from the current signal group program of its signal group.
		/// </summary>
		/// <param name="row">The row of the table.</param>
		/// <returns>True if the values of the row have changed.</returns>
		public bool UpdateSignalStates(DataRow row)
		{
			SignalGroupBasedSignalProgram program = SignalProgram;
			if (program == null || row == null || row.RowState == DataRowState.Detached || row.RowState == DataRowState.Deleted)
			{
				return false;
			}

			BaseSignalGroupProgram signalGroupProgram = program.GetSignalGroupProgram((int)row[0]);
			int programColumn = table_.SignalGroupProgramColumn;
			if (signalGroupProgram == null)
			{
				row[programColumn] = DBNull.Value;
			}
			else if (row[programColumn] != signalGroupProgram)
			{
				row[programColumn] = signalGroupProgram;
			}
			bool changed = table_.UpdateSignalStates(row, Style.SignalControl, program, signalGroupProgram);
			InvalidateProgramCell(row);
			return changed;
		}

		/// <summary>
		/// Validates the signal group programs of all rows (the error text of a row tells the faults) and the signal program.
		/// </summary>
		/// <returns>True if all are valid.</returns>
		public bool ValidateSignalProgramGrid()
		{
			SignalGroupBasedSignalProgram program = SignalProgram;
			if (program == null)
			{
				return true;
			}

			bool valid = true;
			foreach (DataGridViewRow gridRow in Rows)
			{
				DataRowView view = gridRow.DataBoundItem as DataRowView;
				if (view == null)
				{
					continue;
				}

				BaseSignalGroupProgram signalGroupProgram = program.GetSignalGroupProgram((int)view.Row[0]);
				string errorText = null;
				if (signalGroupProgram != null && !signalGroupProgram.Validate(Style.SignalControl, Style.Configuration, Style.UserConfiguration, out errorText))
				{
					valid = false;
				}
				gridRow.ErrorText = (errorText == null) ? string.Empty : errorText.TrimEnd('\n');
			}

			if (!program.Validate(Style.SignalControl, Style.Configuration, Style.UserConfiguration))
			{
				valid = false;
			}
			return valid;
		}

		/// <summary>
		/// Updates the layout after the length of the program has changed.
		/// </summary>
		public void UpdateLayout()
		{
			ApplyAutoResize();
			DataGridViewColumn column = ProgramColumn;
			if (column != null)
			{
				InvalidateColumn(column.Index);
			}
			Invalidate();
		}

		/// <summary>
		/// Makes all rows visible.
		/// </summary>
		public void ShowAllRows()
		{
			CurrencyManager manager = (DataSource == null) ? null : (CurrencyManager)BindingContext[DataSource];
			if (manager != null)
			{
				manager.SuspendBinding();
			}
			foreach (DataGridViewRow row in Rows)
			{
				row.Visible = true;
			}
			if (manager != null)
			{
				manager.ResumeBinding();
			}
		}

		/// <summary>
		/// Translates the column headers and the context menu.
		/// </summary>
		public void Translate()
		{
			if (Columns.Contains("colId_"))
			{
				Columns["colId_"].HeaderText = Translator.Translate("No");
			}
			if (Columns.Contains("colName_"))
			{
				Columns["colName_"].HeaderText = Translator.Translate("Signal group");
			}
			if (Columns.Contains("colSequence_"))
			{
				Columns["colSequence_"].HeaderText = Translator.Translate("Signal state sequence");
			}
			if (ContextMenuStrip != null)
			{
				TranslateContextMenu(true);
			}
		}

		#endregion

		#region selection

		/// <summary>
		/// Selects the row of a signal group (only it).
		/// </summary>
		/// <param name="signalGroup">The signal group.</param>
		/// <param name="ensureVisible">True to scroll the row into view.</param>
		public void SelectSignalGroup(SignalGroup signalGroup, bool ensureVisible)
		{
			List<SignalGroup> signalGroups = new List<SignalGroup>();
			if (signalGroup != null)
			{
				signalGroups.Add(signalGroup);
			}
			SelectSignalGroups(signalGroups, ensureVisible);
		}

		/// <summary>
		/// Selects the rows of signal groups (only them).
		/// </summary>
		/// <param name="signalGroups">The signal groups.</param>
		/// <param name="ensureVisible">True to scroll the first of the rows into view.</param>
		public void SelectSignalGroups(ICollection<SignalGroup> signalGroups, bool ensureVisible)
		{
			if (selectionDisabled_)
			{
				return;
			}

			List<int> ids = new List<int>();
			foreach (SignalGroup signalGroup in signalGroups)
			{
				ids.Add(signalGroup.Id);
			}

			ClearSelection();
			DataGridViewRow first = null;
			foreach (DataGridViewRow row in Rows)
			{
				DataRowView view = row.DataBoundItem as DataRowView;
				if (view != null && ids.Contains((int)view.Row[0]))
				{
					row.Selected = true;
					if (first == null)
					{
						first = row;
					}
				}
			}

			if (ensureVisible && first != null && first.Visible)
			{
				FirstDisplayedScrollingRowIndex = first.Index;
			}
		}

		/// <summary>
		/// Gets the signal groups of the selected rows.
		/// </summary>
		/// <returns>The signal groups.</returns>
		public ICollection<SignalGroup> GetSelectedSignalGroups()
		{
			List<SignalGroup> signalGroups = new List<SignalGroup>();
			foreach (DataGridViewRow row in SelectedRows)
			{
				DataRowView view = row.DataBoundItem as DataRowView;
				SignalGroup signalGroup = (view == null || Style == null) ? null : Style.SignalControl.GetSignalGroup((int)view.Row[0]);
				if (signalGroup != null)
				{
					signalGroups.Add(signalGroup);
				}
			}
			return signalGroups;
		}

		/// <summary>
		/// Keeps the selection empty while the selection is disabled.
		/// </summary>
		protected override void OnSelectionChanged(EventArgs e)
		{
			if (selectionDisabled_ && !isClearingSelection_ && SelectedCells.Count > 0)
			{
				isClearingSelection_ = true;
				ClearSelection();
				isClearingSelection_ = false;
			}
			base.OnSelectionChanged(e);
		}

		#endregion

		#region positions

		/// <summary>
		/// Gets the table row at the position of the last mouse press.
		/// </summary>
		/// <returns>The row or null.</returns>
		public DataRow GetRowAtLastClickPosition()
		{
			DataGridViewRow row = GetRowAtPosition(lastClickPosition_);
			DataRowView view = (row == null) ? null : row.DataBoundItem as DataRowView;
			return (view == null) ? null : view.Row;
		}

		/// <summary>
		/// Gets the stage an interstage at the position of the last mouse press leads from (0: none; only stage programs show interstages).
		/// </summary>
		/// <returns>The id of the stage.</returns>
		protected virtual int GetFromStageOfInterstageAtCurPosition()
		{
			return 0;
		}

		/// <summary>
		/// Gets the column of the signal group programs.
		/// </summary>
		protected DataGridViewColumn ProgramColumn
		{
			get { return Columns.Contains(programColumnName_) ? Columns[programColumnName_] : null; }
		}

		private void InvalidateProgramCell(DataRow row)
		{
			DataGridViewColumn column = ProgramColumn;
			if (column == null)
			{
				return;
			}
			foreach (DataGridViewRow gridRow in Rows)
			{
				DataRowView view = gridRow.DataBoundItem as DataRowView;
				if (view != null && view.Row == row)
				{
					InvalidateCell(column.Index, gridRow.Index);
					return;
				}
			}
		}

		private void ApplyAutoResize()
		{
			DataGridViewColumn column = ProgramColumn;
			if (column != null && Style != null)
			{
				column.AutoSizeMode = Style.AutoResize ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.NotSet;
			}
		}

		#endregion

		#region painting

		/// <summary>
		/// Paints the time axis into the header of the program column.
		/// </summary>
		protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
		{
			// the time axis goes into a column header only: the program column is looked up (by name) for header cells alone
			DataGridViewColumn column = (e.RowIndex < 0) ? ProgramColumn : null;
			if (column != null && e.ColumnIndex == column.Index && renderer_ != null && Style != null && Style.SignalProgram != null)
			{
				e.PaintBackground(e.ClipBounds, false);
				Rectangle bounds = new Rectangle(e.CellBounds.Left, e.CellBounds.Top, e.CellBounds.Width - 1, e.CellBounds.Height - 1);
				renderer_.PaintXAxis(Style, new GDIGraphics(e.Graphics), e.ClipBounds, bounds, Font, true, e.CellStyle.BackColor);
				e.Handled = true;
				return;
			}
			base.OnCellPainting(e);
		}

		#endregion

		#region mouse editing

		/// <summary>
		/// Remembers the position and begins an edit with the selected logic in a program cell.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			lastClickPosition_ = e.Location;
			if (e.Button == MouseButtons.Left && !isEditing_ && selectedLogic_ != null)
			{
				int msec;
				int rowIndex;
				BaseSignalGroupProgram program = GetProgramAt(e.Location, out rowIndex, out msec);
				if (program != null)
				{
					EditMode mode = selectedLogic_.BeginEdit(msec, program, Style);
					if (mode != DRAVOLIA.Vision.Vissig.EditMode.Undefined)
					{
						isEditing_ = true;
						editMode_ = mode;
						editRowIndex_ = rowIndex;
						editProgram_ = program;
						Capture = true;
						OnSecondHasChanged(new SecondEventArgs(msec, selectedLogic_.GetStatusMessage(mode, program, msec, Style)));
						return;
					}
				}
			}
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Edits while the button is pressed, else shows the edit mode as cursor and the time and status.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (isEditing_)
			{
				int msec = GetMilliSecondInRow(editRowIndex_, e.X);
				if (selectedLogic_.DoEditing(editMode_, msec, editProgram_, Style))
				{
					InvalidateEditRow();
				}
				OnSecondHasChanged(new SecondEventArgs(msec, selectedLogic_.GetStatusMessage(editMode_, editProgram_, msec, Style)));
				return;
			}

			base.OnMouseMove(e);

			int time;
			int rowIndex;
			BaseSignalGroupProgram program = GetProgramAt(e.Location, out rowIndex, out time);
			if (program == null)
			{
				Cursor = Cursors.Default;
				OnSecondHasChanged(new SecondEventArgs(-1, null));
				return;
			}

			EditMode mode = (selectedLogic_ == null) ? DRAVOLIA.Vision.Vissig.EditMode.Undefined : selectedLogic_.GetEditMode(time, program, Style);
			Cursor = GetCursor(mode);
			string status = (selectedLogic_ == null) ? null : selectedLogic_.GetStatusMessage(mode, program, time, Style);
			OnSecondHasChanged(new SecondEventArgs(time, status));
		}

		/// <summary>
		/// Commits a running edit.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (isEditing_)
			{
				isEditing_ = false;
				Capture = false;
				int rowIndex = editRowIndex_;
				BaseSignalGroupProgram program = editProgram_;
				editProgram_ = null;
				editRowIndex_ = -1;
				selectedLogic_.CommitEditing(editMode_, program, Style, rowIndex);
				Invalidate();
				return;
			}
			base.OnMouseUp(e);
		}

		/// <summary>
		/// Clears the time shown when the mouse leaves the grid.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (!isEditing_)
			{
				Cursor = Cursors.Default;
				OnSecondHasChanged(new SecondEventArgs(-1, null));
			}
		}

		/// <summary>
		/// Cancels a running edit when the mouse capture is lost.
		/// </summary>
		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			base.OnMouseCaptureChanged(e);
			if (isEditing_ && !Capture)
			{
				CancelMouseEditing();
			}
		}

		/// <summary>
		/// Cancels a running edit on Escape.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (isEditing_ && keyData == Keys.Escape)
			{
				CancelMouseEditing();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		private void CancelMouseEditing()
		{
			if (!isEditing_)
			{
				return;
			}
			isEditing_ = false;
			BaseSignalGroupProgram program = editProgram_;
			editProgram_ = null;
			editRowIndex_ = -1;
			Capture = false;
			selectedLogic_.CancelEditing(editMode_, program, Style);
			Invalidate();
		}

		private void InvalidateEditRow()
		{
			DataGridViewColumn column = ProgramColumn;
			if (column != null && editRowIndex_ >= 0 && editRowIndex_ < Rows.Count)
			{
				InvalidateCell(column.Index, editRowIndex_);
			}
		}

		private static Cursor GetCursor(EditMode mode)
		{
			switch (mode)
			{
				case DRAVOLIA.Vision.Vissig.EditMode.Move:
				case DRAVOLIA.Vision.Vissig.EditMode.MoveState:
					return Cursors.SizeWE;
				case DRAVOLIA.Vision.Vissig.EditMode.ChangeSize:
					return Cursors.VSplit;
				case DRAVOLIA.Vision.Vissig.EditMode.Cut:
					return Cursors.Cross;
				default:
					return Cursors.Default;
			}
		}

		/// <summary>
		/// Gets the signal group program in the program cell at a position and the time there.
		/// </summary>
		private BaseSignalGroupProgram GetProgramAt(Point position, out int rowIndex, out int msec)
		{
			rowIndex = -1;
			msec = 0;
			SignalGroupProgramCell cell = GetCellAtPosition(position) as SignalGroupProgramCell;
			SignalGroupBasedSignalProgram program = SignalProgram;
			if (cell == null || program == null || Style == null)
			{
				return null;
			}

			DataRowView view = Rows[cell.RowIndex].DataBoundItem as DataRowView;
			BaseSignalGroupProgram signalGroupProgram = (view == null) ? null : program.GetSignalGroupProgram((int)view.Row[0]);
			if (signalGroupProgram == null)
			{
				return null;
			}

			rowIndex = cell.RowIndex;
			msec = GetMilliSecondInRow(rowIndex, position.X);
			return signalGroupProgram;
		}

		/// <summary>
		/// Gets the time at an x position (client coordinates) in the program cell of a row.
		/// </summary>
		private int GetMilliSecondInRow(int rowIndex, int x)
		{
			DataGridViewColumn column = ProgramColumn;
			SignalGroupBasedSignalProgram program = SignalProgram;
			if (column == null || program == null || rowIndex < 0 || rowIndex >= Rows.Count)
			{
				return 0;
			}
			SignalGroupProgramCell cell = (SignalGroupProgramCell)Rows[rowIndex].Cells[column.Index];
			Rectangle rect = GetCellDisplayRectangle(column.Index, rowIndex, false);
			return cell.PositionToMilliSecond(x - rect.Left, program.CycleTime, true);
		}

		#endregion

		#region logic events

		/// <summary>
		/// Passes a logic's SignalProgramHasChanged on.
		/// </summary>
		protected void Logic_SignalProgramHasChanged(object sender, SignalProgramChangeEventArgs e)
		{
			OnSignalProgramHasChanged(e);
		}

		/// <summary>
		/// Passes a logic's SignalProgramIsChanging on.
		/// </summary>
		protected void Logic_SignalProgramIsChanging(object sender, SignalProgramChangeCancelEventArgs e)
		{
			OnSignalProgramIsChanging(e);
		}

		/// <summary>
		/// Raises the SignalProgramHasChanged event.
		/// </summary>
		protected virtual void OnSignalProgramHasChanged(SignalProgramChangeEventArgs e)
		{
			if (SignalProgramHasChanged != null)
			{
				SignalProgramHasChanged(this, e);
			}
		}

		/// <summary>
		/// Raises the SignalProgramIsChanging event.
		/// </summary>
		protected virtual void OnSignalProgramIsChanging(SignalProgramChangeCancelEventArgs e)
		{
			if (SignalProgramIsChanging != null)
			{
				SignalProgramIsChanging(this, e);
			}
		}

		/// <summary>
		/// Raises the LogicHasChanged event.
		/// </summary>
		protected virtual void OnLogicHasChanged(EventArgs e)
		{
			if (LogicHasChanged != null)
			{
				LogicHasChanged(this, e);
			}
		}

		/// <summary>
		/// Raises the SecondHasChanged event.
		/// </summary>
		protected virtual void OnSecondHasChanged(SecondEventArgs e)
		{
			if (SecondHasChanged != null)
			{
				SecondHasChanged(this, e);
			}
		}

		#endregion

		#region context menu

		/// <summary>
		/// Calls the handler of a context menu entry with the signal group of the row at the last click position
		/// (-1: none); for an entry only for interstages with the stage the interstage there leads from.
		/// </summary>
		protected override void ContextMenuItem_Clicked(object sender, EventArgs e)
		{
			MenuItemTag tag = ((ToolStripItem)sender).Tag as MenuItemTag;
			if (tag == null || tag.EventHandler == null)
			{
				return;
			}

			int id = -1;
			MenuItemTagWithInterstageSelection interstageTag = tag as MenuItemTagWithInterstageSelection;
			if (interstageTag != null && interstageTag.OnlyForInterstageSelection)
			{
				id = GetFromStageOfInterstageAtCurPosition();
			}
			else
			{
				DataRow row = GetRowAtLastClickPosition();
				if (row != null)
				{
					id = (int)row[0];
				}
			}
			tag.EventHandler.Invoke(sender, new ObjectIndexEventArgs(id));
		}

		/// <summary>
		/// Raises the ContextMenuEditColumns event.
		/// </summary>
		protected virtual void OnContextMenuEditColumns(EventArgs e)
		{
			if (ContextMenuEditColumns != null)
			{
				ContextMenuEditColumns(this, e);
			}
		}

		/// <summary>
		/// Raises the ContextMenuExport event.
		/// </summary>
		protected virtual void OnContextMenuExport(EventArgs e)
		{
			if (ContextMenuExport != null)
			{
				ContextMenuExport(this, e);
			}
		}

		private void ContextMenuExport_Click(object sender, ObjectIndexEventArgs e)
		{
			OnContextMenuExport(EventArgs.Empty);
		}

		private void ContextMenuLook_Click(object sender, ObjectIndexEventArgs e)
		{
			ExtendedMenuItemTag tag = (ExtendedMenuItemTag)((ToolStripItem)sender).Tag;
			Style.Look = (SignalGroupProgramLook)tag.Tag;
			Invalidate();
		}

		private void ContextMenuAutoResize_Click(object sender, ObjectIndexEventArgs e)
		{
			Style.AutoResize = !Style.AutoResize;
			UpdateLayout();
		}

		private void ContextMenuFullInterstageName_Click(object sender, ObjectIndexEventArgs e)
		{
			Style.ShowFullInterstageName = !Style.ShowFullInterstageName;
			Invalidate();
		}

		private void BaseContextMenu_Opened(object sender, EventArgs e)
		{
			if (Style == null)
			{
				return;
			}
			ToolStripMenuItem lookMenu = (ToolStripMenuItem)ContextMenuStrip.Items["lookMenu"];
			foreach (ToolStripItem item in lookMenu.DropDownItems)
			{
				((ToolStripMenuItem)item).Checked = (SignalGroupProgramLook)((ExtendedMenuItemTag)item.Tag).Tag == Style.Look;
			}
			((ToolStripMenuItem)ContextMenuStrip.Items["autoResizeMenu"]).Checked = Style.AutoResize;
			((ToolStripMenuItem)ContextMenuStrip.Items["fullInterstageNameMenu"]).Checked = Style.ShowFullInterstageName;
		}

		#endregion
	}
}
