/*
 * Displays a signal program in a grid and edits it. The constructor registers three editing logics
 * with the base class: signal states, stretch/compress and interstage extraction. It also adds
 * three entries to the inherited context menu: a second-green-time toggle, a global time axis
 * toggle and a column editor. Each entry routes its Click to ContextMenuItem_Clicked and keeps its
 * own handler in a MenuItemTag. ContextMenu_Opened refreshes the entries from Style and from the
 * row under the last click before the menu is shown. Edits are not applied here; they go out as
 * AddSecondGreenTime, RemoveSecondGreenTime, InterstageExtracted and ScaleChanged events.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	public class SignalProgramDataGridView : BaseSignalProgramDataGridView
	{
		public SignalProgramDataGridView()
		{
			Renderer = new SignalGroupSignalProgramRenderer();

			// Added first, so this logic sits at Logics[0]. Its change events go through the base
			// handlers that the other logics also use.
			SignalGroupSignalProgramLogic signalGroupListLogic = new SignalGroupSignalProgramLogic();
			signalGroupListLogic.SignalProgramHasChanged += new SignalProgramChangeEventHandler(Logic_SignalProgramHasChanged);
			signalGroupListLogic.SignalProgramIsChanging += new SignalProgramChangeCancelEventHandler(Logic_SignalProgramIsChanging);
			AddLogic(signalGroupListLogic, "Edit signal states");

			// Added second, so this logic sits at Logics[1], which
			// SignalGroupStretchCompressSignalProgramLogic relies on.
			SignalGroupStretchCompressSignalProgramLogic stretchCompressLogic = new SignalGroupStretchCompressSignalProgramLogic();
			stretchCompressLogic.SignalProgramIsChanging += new SignalProgramChangeCancelEventHandler(Logic_SignalProgramIsChanging);
			stretchCompressLogic.SignalProgramHasChanged += new SignalProgramChangeEventHandler(Logic_SignalProgramHasChanged);
			AddLogic(stretchCompressLogic, "Stretch/Compress");

			// Sits at Logics[2]. Only its InterstageExtracted event is wired, and it is re-raised
			// unchanged as this control's InterstageExtracted.
			SignalGroupExtractInterstageSignalProgramLogic extractInterstageLogic = new SignalGroupExtractInterstageSignalProgramLogic();
			extractInterstageLogic.InterstageExtracted += new DurationEventHandler(ExtractInterstageLogic_InterstageExtracted);
			AddLogic(extractInterstageLogic, "Extract interstage");


			//<Context-Menu>
			// attach to the context menu
			ContextMenuStrip menu = this.ContextMenuStrip;
			// need to know when context menu is opened
			menu.Opened += new EventHandler(ContextMenu_Opened);

			// separators, new menu items
			menu.Items.Add(new ToolStripSeparator());

			// The key "secondGreenTimeMenu" is how ContextMenu_Opened and
			// SecondGreenTimeMenu_Click find this item again, so the key must not change.
			ToolStripMenuItem secondGreenTimeMenu = new ToolStripMenuItem(Translator.Translate("Second green time"),
				null, new EventHandler(ContextMenuItem_Clicked), "secondGreenTimeMenu");
			secondGreenTimeMenu.Tag = new MenuItemTag("Second green time", true,
				   new ObjectIndexEventHandler(SecondGreenTimeMenu_Click));
			// With CheckOnClick, Checked flips before Click is raised. The click handler therefore
			// reads the requested state, not the old one.
			secondGreenTimeMenu.CheckOnClick = true;
			menu.Items.Add(secondGreenTimeMenu);

			// consider the offset on global time axis
			ToolStripMenuItem considerOffsetOnXAxisLabels = new ToolStripMenuItem(Translator.Translate("Time axis global (with offset)"),
				null, null, "considerOffsetOnXAxisLabels");
			// No CheckOnClick here: ConsiderOffsetOnXAxisLabels_Click flips Checked itself.
			// Setting both would flip it twice and cancel out.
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
		/// These accessors cast by position in Logics. Reordering the AddLogic calls in the
		/// constructor would make the casts throw.
		/// </summary>
		public SignalGroupSignalProgramLogic SignalGroupSignalProgramLogic
		{
			get { return (SignalGroupSignalProgramLogic)Logics[0].Logic; }
		}

		public SignalGroupStretchCompressSignalProgramLogic SignalGroupStretchCompressSignalProgramLogic
		{
			get { return (SignalGroupStretchCompressSignalProgramLogic)Logics[1].Logic; }
		}

		public SignalGroupExtractInterstageSignalProgramLogic SignalGroupExtractInterstageSignalProgramLogic
		{
			get { return (SignalGroupExtractInterstageSignalProgramLogic)Logics[2].Logic; }
		}


		/// <summary>Occurs when a second green time should be added to the currently selected signal group.
		/// </summary>
		public event PositionEventHandler AddSecondGreenTime;

		/// <summary>Occurs when a second green time should be removed from the currently selected signal group.
		/// </summary>
		public event PositionEventHandler RemoveSecondGreenTime;

		/// <summary>Occurs when new interstage program should be created at some position..
		/// </summary>
		public event DurationEventHandler InterstageExtracted;

		/// <summary>Occurs when the labelling of the time axis is changed.
		/// </summary>
		public event EventHandler ScaleChanged;

		#region context-menu
		/// <summary>Requests editing of the columns.
		/// </summary>
		private void ContextMenuEditColumns_Click(object sender, ObjectIndexEventArgs e)
		{
			OnContextMenuEditColumns(new EventArgs());
		}

		/// <summary>
		/// The sender is cast to ToolStripMenuItem, so this handler must be invoked with the menu
		/// item as sender. It stores the new state in Style, raises ScaleChanged, then repaints.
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

		private void ContextMenu_Opened(object sender, EventArgs e)
		{
			// The item just before the second-green-time entry is the separator added in the
			// constructor. It is hidden together with the entry whenever the style disables second
			// green times.
			int secGreenTimeIndex = this.ContextMenuStrip.Items.IndexOfKey("secondGreenTimeMenu");
			ToolStripMenuItem gItem = (ToolStripMenuItem)this.ContextMenuStrip.Items["secondGreenTimeMenu"];

			this.ContextMenuStrip.Items[secGreenTimeIndex - 1].Visible = Style.SecondGreenTimeEnabled;
			gItem.Visible = Style.SecondGreenTimeEnabled;
			if (gItem.Visible)
			{
				// The entry stays visible but is disabled when there is no current row or no row
				// under the last click.
				if (CurrentRow == null)
				{
					gItem.Enabled = false;
				}
				else
				{
					DataRow row = GetRowAtLastClickPosition();
					if (row == null)
					{
						gItem.Enabled = false;
					}
					else
					{
						// Column 3 of the bound row holds the signal group's program. Its signal
						// sequence decides whether the entry is checked and whether a second green
						// time is allowed at all.
						SignalGroupSignalProgram program = (SignalGroupSignalProgram)row[3];

						SignalStateSequence sequence = Style.Configuration.GetSignalStateSequence(program.SignalSequence);

						gItem.Checked = program.HasSecondGreenTime(sequence);
						gItem.Enabled = sequence.SecondGreenTimeAllowed();
					}
				}
			}

			((ToolStripMenuItem)this.ContextMenuStrip.Items["considerOffsetOnXAxisLabels"]).Checked = Style.ConsiderOffset;
		}

		private void ExtractInterstageLogic_InterstageExtracted(object sender, DurationEventArgs e)
		{
			OnInterstageExtracted(e);
		}

		/// <summary>
		/// e.Id picks the signal group program from Style.SignalProgram, which must be signal-group
		/// based for the cast to succeed. The group is selected before the event is raised.
		/// </summary>
		private void SecondGreenTimeMenu_Click(object sender, ObjectIndexEventArgs e)
		{
			SignalGroupSignalProgram program = (SignalGroupSignalProgram)((SignalGroupBasedSignalProgram)Style.SignalProgram).GetSignalGroupProgram(e.Id);

			SignalStateSequence sequence = Style.Configuration.GetSignalStateSequence(program.SignalSequence);

			SelectSignalGroup(Style.SignalControl.GetSignalGroup(program.Id), false);

			ToolStripMenuItem menu = (ToolStripMenuItem)this.ContextMenuStrip.Items["secondGreenTimeMenu"];

			// Checked already holds the requested state. Checked raises Add, unchecked raises
			// Remove, both at the last click position.
			if (menu.Checked)
				OnAddSecondGreenTime(new PositionEventArgs(LastClickPosition));
			else
				OnRemoveSecondGreenTime(new PositionEventArgs(LastClickPosition));

			// Resyncing from the program undoes the toggle if no subscriber changed it. Example:
			// with no second green and no handler attached, Checked goes true, Add is raised,
			// HasSecondGreenTime stays false, and the check reverts to false.
			menu.Checked = program.HasSecondGreenTime(sequence);

			Invalidate();
		}

		/// <summary>Raises the AddSecondGreenTime event.
		/// </summary>
		protected virtual void OnAddSecondGreenTime(PositionEventArgs args)
		{
			if (AddSecondGreenTime != null)
				AddSecondGreenTime(this, args);
		}

		/// <summary>Raises the RemoveSecondGreenTime event.
		/// </summary>
		protected virtual void OnRemoveSecondGreenTime(PositionEventArgs args)
		{
			if (RemoveSecondGreenTime != null)
				RemoveSecondGreenTime(this, args);
		}

		/// <summary>Raises the InterstageExtracted event.
		/// </summary>
		protected virtual void OnInterstageExtracted(DurationEventArgs args)
		{
			if (InterstageExtracted != null)
				InterstageExtracted(this, args);
		}

		/// <summary>Raises the ScaleChanged event.
		/// </summary>
		protected virtual void OnScaleChanged(EventArgs e)
		{
			if (ScaleChanged != null)
				ScaleChanged(this, e);
		}
		#endregion
	}	// class SignalProgramDataGridView
}	// namespace DRAVOLIA.Vision.Vissig
