/*
 * Displays a stage program in a grid and edits it. The constructor registers a stage-area editing
 * logic and a stretch/compress logic with the base class, and both report changes through this
 * control's StageProgramHasChanged event. It also extends the inherited context menu with entries
 * for creating a signal program, a global time axis toggle and a column editor; each entry raises
 * an event instead of acting directly. The GetFromStageOfInterstageAtCurPosition override maps the
 * last click to an interstage. ContextMenu_Opened uses it to show the "userEditInterstage" entry
 * only over an interstage.
 */
using System;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	public class StageProgramDataGridView : BaseSignalProgramDataGridView
	{
		public StageProgramDataGridView()
		{
			Renderer = new SignalGroupStageProgramRenderer();

			// Added first, so this logic sits at Logics[0]; the accessor below depends on that
			// order.
			StageSignalProgramLogic stageSignalProgramLogic = new StageSignalProgramLogic();
			stageSignalProgramLogic.StageProgramHasChanged += new StageProgramChangeEventHandler(Logic_StageProgramHasChanged);
			AddLogic(stageSignalProgramLogic, "Edit stage areas");

			// Sits at Logics[1]. Like the logic above, it reports changes through
			// Logic_StageProgramHasChanged.
			SignalGroupStretchCompressStageProgramLogic stretchCompressLogic = new SignalGroupStretchCompressStageProgramLogic();
			stretchCompressLogic.StageProgramHasChanged += new StageProgramChangeEventHandler(Logic_StageProgramHasChanged);
			AddLogic(stretchCompressLogic, "Stretch/Compress");


			//<Context-Menu>
			// attach to the context menu
			ContextMenuStrip menu = this.ContextMenuStrip;
			// need to know when context menu is opened
			menu.Opened += new EventHandler(ContextMenu_Opened);

			// separators, new menu items
			menu.Items.Add(new ToolStripSeparator());

			// create a signal program from the stage program
			ToolStripMenuItem createSignalProgramMenu = new ToolStripMenuItem(Translator.Translate("Create signal program"),
				null, new EventHandler(ContextMenuItem_Clicked), "createSignalProgramMenu");
			// The tag's handler only raises CreateSignalProgram; building the program is left to
			// subscribers.
			createSignalProgramMenu.Tag = new MenuItemTag("Create signal program", false,
				new ObjectIndexEventHandler(CreateSignalProgramMenuItem_Click));
			menu.Items.Add(createSignalProgramMenu);

			// consider the offset on global time axis
			ToolStripMenuItem considerOffsetOnXAxisLabels = new ToolStripMenuItem(Translator.Translate("Time axis global (with offset)"),
				null, null, "considerOffsetOnXAxisLabels");
			considerOffsetOnXAxisLabels.Tag = new MenuItemTag("Time axis global (with offset)", false,
				new ObjectIndexEventHandler(ConsiderOffsetOnXAxisLabels_Click));
			considerOffsetOnXAxisLabels.Click += new EventHandler(ContextMenuItem_Clicked);

			menu.Items.Add(considerOffsetOnXAxisLabels);

			// edit columns entry
			ToolStripMenuItem editColumnsMenu = new ToolStripMenuItem(Translator.Translate("Edit columns..."),
				null, null, "editColumnsMenu");
			editColumnsMenu.Tag = new MenuItemTag("Edit columns...", false,
				new ObjectIndexEventHandler(ContextMenuEditColumns_Click));
			editColumnsMenu.Click += new EventHandler(ContextMenuItem_Clicked);

			menu.Items.Add(editColumnsMenu);


			// some of the changes in base renderer need executing
			InitializeCustomContextMenuEntries();
			//</Context-Menu>
		}

		/// <summary>
		/// Returns the stage logic at Logics[0] despite the property's name. It throws if the
		/// constructor's AddLogic order changes.
		/// </summary>
		public StageSignalProgramLogic SignalGroupSignalProgramLogic
		{
			get { return (StageSignalProgramLogic)Logics[0].Logic; }
		}

		public SignalGroupStretchCompressStageProgramLogic SignalGroupStretchCompressSignalProgramLogic
		{
			get { return (SignalGroupStretchCompressStageProgramLogic)Logics[1].Logic; }
		}


		/// <summary>Occurs when the stages of the program have been modified.
		/// </summary>
		public event StageProgramChangeEventHandler StageProgramHasChanged;
		/// <summary>Calls in OnStageProgramHasChanged.
		/// </summary>
		protected void Logic_StageProgramHasChanged(object sender, StageProgramChangeEventArgs e)
		{
			OnStageProgramHasChanged(e);
		}
		/// <summary>Raises the StageProgramHasChanged event.
		/// </summary>
		protected virtual void OnStageProgramHasChanged(StageProgramChangeEventArgs e)
		{
			if (StageProgramHasChanged != null)
				StageProgramHasChanged(this, e);
		}


		/// <summary>
		/// Converts the last click's X offset inside the cell into a time within the program cycle.
		/// The first interstage whose window contains that time gives the result. The return is 0
		/// when the click is not on a program cell or hits no interstage, and callers treat any
		/// value above 0 as a hit.
		/// </summary>
		protected override int GetFromStageOfInterstageAtCurPosition()
		{
			SignalGroupProgramCell cell = GetCellAtPosition(LastClickPosition) as SignalGroupProgramCell;
			if (cell != null)
			{
				SignalProgramStyle style = Style;
				StageProgram program = style.SignalProgram as StageProgram;

				int cellStart = GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, false).Left - ClientRectangle.Left;
				int time = cell.PositionToMilliSecond(LastClickPosition.X - cellStart, program.CycleTime, true);

				foreach (SignalStatePair pair in program.Interstages)
				{
					InterstageProgram iProg = style.SignalControl.GetInterstageProgram(pair.State);
					// Normally the window runs from the interstage start to start plus its cycle
					// time. An interstage shorter than 1000 gets a window of 1000 on each side of
					// its start so it can still be hit. Example: Time 20000 with cycle 5000 gives
					// 20000..25000; with cycle 500 it gives 19000..21000.
					bool isFiveSecondsRule = (iProg.CycleTime < 1000);

					int start = (isFiveSecondsRule) ? pair.Time - 1000 : pair.Time;
					int end = (isFiveSecondsRule) ? pair.Time + 1000 : pair.Time + iProg.CycleTime;
					if (time >= start && time <= end)
						return iProg.FromStage;
				}
			}

			return 0;
		}

		/// <summary>
		/// The offset check is resynced from Style each time the menu opens.
		/// </summary>
		private void ContextMenu_Opened(object sender, EventArgs e)
		{
			((ToolStripMenuItem)this.ContextMenuStrip.Items["considerOffsetOnXAxisLabels"]).Checked = Style.ConsiderOffset;

			// The string indexer returns null when no item has this key, so the entry is only
			// adjusted when it exists. It is hidden and disabled first, then shown only when the
			// click falls inside an interstage.
			ToolStripMenuItem userEditItem = (ToolStripMenuItem)this.ContextMenuStrip.Items["userEditInterstage"];
			if (userEditItem != null)
			{
				userEditItem.Enabled = false;
				userEditItem.Visible = false;

				if (GetFromStageOfInterstageAtCurPosition() > 0)
				{
					userEditItem.Enabled = true;
					userEditItem.Visible = true;
				}
			}
		}


		/// <summary>Occurs when a new signal program should be created from the stage program.
		/// </summary>
		public event EventHandler CreateSignalProgram;

		/// <summary>Raises the CreateSignalProgram event.
		/// </summary>
		protected virtual void OnCreateSignalProgram(EventArgs e)
		{
			if (CreateSignalProgram != null)
				CreateSignalProgram(this, e);
		}

		/// <summary>Occurs when the labelling of the time axis is changed.
		/// </summary>
		public event EventHandler ScaleChanged;

		/// <summary>Raises the ScaleChanged event.
		/// </summary>
		protected virtual void OnScaleChanged(EventArgs e)
		{
			if (ScaleChanged != null)
				ScaleChanged(this, e);
		}

		private void CreateSignalProgramMenuItem_Click(object sender, ObjectIndexEventArgs e)
		{
			OnCreateSignalProgram(new EventArgs());
		}

		private void ContextMenuEditColumns_Click(object sender, ObjectIndexEventArgs e)
		{
			OnContextMenuEditColumns(new EventArgs());
		}

		/// <summary>
		/// Same toggle as the offset handler in the signal program grid. The item is not
		/// CheckOnClick, so Checked is flipped here, stored in Style, announced through
		/// ScaleChanged and repainted.
		/// </summary>
		private void ConsiderOffsetOnXAxisLabels_Click(object sender, ObjectIndexEventArgs e)
		{
			ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;

			menuItem.Checked = !menuItem.Checked;
			Style.ConsiderOffset = menuItem.Checked;

			// tell to change rows marker
			OnScaleChanged(new EventArgs());

			Invalidate();
		}
	}
}
