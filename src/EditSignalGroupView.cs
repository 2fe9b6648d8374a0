/*
 * A WinForms view for editing one signal group: its name, notes, default signal sequence and the
 * default (minimum) duration of each state in that sequence. Every edit is applied as a command
 * through CommandProcessor.AddCommand, and item-changed events are raised only when the processor
 * accepts it. The isInitializing_ flag mutes the edit handlers while EnterView and LeaveView fill
 * or clear the controls. Before a new sequence, or a longer fixed-state duration, is accepted, an
 * AsyncTask is run under a WaitDialog. It lists the interstage programs that would need
 * recalculating, and the user must confirm before that list goes into the command. Initialize must
 * run before EnterView, because it sets the grid style that FillDefaultDurations and the combo
 * renderer both use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	[TypeRelatedView(typeof(SignalGroup))]
	[RequiredPackage(PackageType.Simple | PackageType.Full | PackageType.Epics)]
	public class EditSignalGroupView : CommonView
	{
		#region Private Fields

		/// <summary>
		/// Set by EnterView from the given id; stays null when SignalControl knows no such group,
		/// and EnterView then leaves the controls unfilled.
		/// </summary>
		private SignalGroup currentSignalGroup_ = null;
		/// <summary>
		/// While true, the combo, text and grid handlers return at once, so programmatic changes to
		/// the controls never become commands.
		/// </summary>
		private bool isInitializing_ = false;

		/// <summary>
		/// Passed from CellValidating to CellValidated for the same edit. Null means no interstage
		/// program needs recalculating.
		/// </summary>
		private ICollection<int> adjustableInterstagePrograms_ = null;

		private IContainer components = null;
		private SignalProgramStyleDataGridView dataDefaultDurations_;
		private TextBox txtName_;
		private Label lblName_;
		private Label lblDefaultDurations_;
		private ComboBox cmbDefaultSignalSequence_;
		private Label lblDefaultSequence_;
		private TextBox txtNotes_;
		private Label lblNotes_;
		#endregion


		#region Constructor

		public EditSignalGroupView()
		{
			InitializeComponent();

			// Stretches the notes box from its top edge to the bottom of the view.
			txtNotes_.Height = Height - txtNotes_.Top;
		}
		
		#endregion


		#region Public Methods

		/// <summary>
		/// Initializes the view.
		/// </summary>
		/// <param name="signalControl"></param>
		/// <param name="configuration"></param>
		/// <param name="userConfiguration"></param>
		/// <param name="commandProcessor"></param>
		public override void Initialize(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration,
			CommandProcessor commandProcessor)
		{
			base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);

			// Both heights are scaled from the designer's 20 and 30 pixels through the user
			// configuration; FillDefaultDurations later disables header resizing so the scaled
			// header height stays.
			this.dataDefaultDurations_.ColumnHeadersHeight = userConfiguration.GetScaledHeight(20);
			this.cmbDefaultSignalSequence_.ItemHeight = userConfiguration.GetScaledHeight(30);

			//--
			InitializeDefaultDurations();
		}

		/// <summary>
		/// Setting the identifier of the current item.
		/// </summary>
		/// <param name="id"></param>
		public override void EnterView(int id)
		{
			base.EnterView(id);

			currentSignalGroup_ = this.SignalControl.GetSignalGroup(id);

			if (currentSignalGroup_ == null)
			{
				return;
			}

			// Raised before filling so that adding combo items and setting the selection do not
			// run the change-check in cmbDefaultSignalSequence_SelectedIndexChanged.
			isInitializing_ = true;
		
			txtName_.Text = currentSignalGroup_.Name;
			txtNotes_.Text = currentSignalGroup_.Notes;
		
			cmbDefaultSignalSequence_.SuspendLayout();

			foreach (SignalStateSequence sig in this.Configuration.SignalSequences)
			{
				// Only sequences that have both a green and a red state are offered as a default
				// sequence.
				if (sig.GetGreenState() != null && sig.GetRedState() != null)
				{
					cmbDefaultSignalSequence_.Items.Add(new DescriptorItem<int>(sig.ToString(), sig.Id));
				}
			}

			SignalStateSequence defaultSignalSequence = this.Configuration.GetSignalStateSequence(currentSignalGroup_.DefaultSignalSequence);
			// When the group's sequence id is not found, the first listed sequence is selected and
			// the durations grid stays empty.
			if (defaultSignalSequence == null)
			{
				cmbDefaultSignalSequence_.SelectedIndex = 0;
			}
			else
			{
				cmbDefaultSignalSequence_.SelectedItem = currentSignalGroup_.DefaultSignalSequence;
				// Builds the single grid row from the group's current state lengths in this
				// sequence.
				FillDefaultDurations(defaultSignalSequence);
			}

			cmbDefaultSignalSequence_.ResumeLayout();

			isInitializing_ = false;
		}
		
		/// <summary>
		/// Leaves the view.
		/// </summary>
		/// <param name="saveConfiguration"></param>
		public override void LeaveView(bool saveConfiguration)
		{
			// Clearing the combo items changes its selection; the flag keeps that from running the
			// change-check or issuing a command.
			isInitializing_ = true;
		
			// FillDefaultDurations only appends columns, so they must be cleared here or the next
			// EnterView would add a second set.
			dataDefaultDurations_.Columns.Clear();
			dataDefaultDurations_.DataSource = null;
		
			cmbDefaultSignalSequence_.Items.Clear();

			cmbDefaultSignalSequence_.Enabled = true;
			dataDefaultDurations_.Enabled = true;
			
			base.LeaveView(saveConfiguration);

			isInitializing_ = false;
		}

		/// <summary>
		/// Translates this user control into another lanugage.
		/// </summary>
		public override void TranslateView()
		{
			base.TranslateView();

			lblName_.Text = Translate("Name") + ":";
			lblNotes_.Text = Translate("Notes") + ":";

			lblDefaultSequence_.Text = Translate("Default sequence") + ":";
			lblDefaultDurations_.Text = Translate("(Minimum) durations") + ":";
		}

		/// <summary>
		/// Gets the view specific toolbar items.
		/// </summary>
		/// <returns>The view specific toolbar items.</returns>
		public override ICollection<ToolStripItem> GetAdditionalToolbarItems()
		{
			// Returns an empty list unless the view sits in an EmilDialog and the licence includes
			// the Epics package.
			List<ToolStripItem> items = new List<ToolStripItem>();

			EmilDialog dlg = this.ParentForm as EmilDialog;
			if (dlg != null)
			{
				if (this.UserConfiguration.License.IsPackageType(PackageType.Epics))
				{
					// All three buttons share the dialog's ContextMenuAddDemand handler. With
					// image-only display, their translated text is not drawn on the button.
					EventHandler handler = new EventHandler(dlg.ContextMenuAddDemand);

					ToolStripButton button = new ToolStripButton(Translator.DoBalanceTranslation("Add individual traffic demand"),
						EmilIcons.GetIcon(EmilIconType.AddDemandIT), handler);
					button.DisplayStyle = ToolStripItemDisplayStyle.Image;
					items.Add(button);

					button = new ToolStripButton(Translator.DoBalanceTranslation("Add public transport demand"),
						EmilIcons.GetIcon(EmilIconType.AddDemandPT), handler);
					button.DisplayStyle = ToolStripItemDisplayStyle.Image;
					items.Add(button);

					button = new ToolStripButton(Translator.DoBalanceTranslation("Add pedestrian demand"),
						EmilIcons.GetIcon(EmilIconType.AddDemandPed), handler);
					button.DisplayStyle = ToolStripItemDisplayStyle.Image;
					items.Add(button);
				}
			}

			return items;
		}

		/// <summary>
		/// Adds an EPICS demand of the given type (EpicsITDemand, EpicsPTDemand or EpicsPedDemand) under an
		/// unused demand id to the signal group and shows it.
		/// </summary>
		/// <param name="demandType">The type of the demand.</param>
		internal void AddDemand(Type demandType)
		{
			if (currentSignalGroup_ == null)
			{
				return;
			}

			// Any demandType other than the PT and pedestrian types, including EpicsITDemand
			// itself, produces an individual-traffic demand.
			int id = this.SignalControl.GetUnusedDemandNumber();
			EpicsBaseDemand demand;
			if (demandType == typeof(EpicsPTDemand))
			{
				demand = new EpicsPTDemand(id);
			}
			else if (demandType == typeof(EpicsPedDemand))
			{
				demand = new EpicsPedDemand(id);
			}
			else
			{
				demand = new EpicsITDemand(id);
			}

			// The item-added event and the selection happen only if the command processor accepted
			// the add command.
			if (this.CommandProcessor.AddCommand(this, new AddEpicsDemandCommand(demand, currentSignalGroup_)))
			{
				OnItemAdded(new ItemEventArgs(demand));
				SelectItem(demand.GetType(), demand.Id);
			}
		}

		#endregion


		#region Private Methods

		private void cmbDefaultSignalSequence_DrawItem(object sender, DrawItemEventArgs e)
		{
			// The combo can ask to draw index -1, for example when nothing is selected; there is
			// no item to render then.
			if (e.Index == -1)
			{
				return;
			}

			e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
			
			// Every item is a DescriptorItem<int> added in EnterView, and its Id is the sequence
			// id.
			DescriptorItem<int> item = (DescriptorItem<int>)cmbDefaultSignalSequence_.Items[e.Index];
			
			SignalStateSequence signalStateSequence = this.Configuration.GetSignalStateSequence(item.Id);

			SignalSequenceRenderer renderer = new SignalSequenceRenderer();
			// Draws the sequence's state graphic with its name, using the grid's style, which
			// InitializeDefaultDurations must already have set.
			renderer.Paint(e.Graphics, e.Bounds,
				e.Font, e.BackColor, e.ForeColor,
				signalStateSequence, item.Name,
				dataDefaultDurations_.Style);

			e.Graphics.SmoothingMode = SmoothingMode.None;
		}

		/// <summary>
		/// Turns the grid into one fixed, non-editable-in-shape row of durations. It wires the two
		/// validation handlers and gives it a SignalProgramStyle built from the current
		/// configurations.
		/// </summary>
		private void InitializeDefaultDurations()
		{
			this.dataDefaultDurations_.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;

			this.dataDefaultDurations_.AllowUserToAddRows = false;
			this.dataDefaultDurations_.AllowUserToDeleteRows = false;
			this.dataDefaultDurations_.RowHeadersVisible = false;

			this.dataDefaultDurations_.CellValidating += new DataGridViewCellValidatingEventHandler(dataDefaultDurations_CellValidating);
			this.dataDefaultDurations_.CellValidated += new DataGridViewCellEventHandler(dataDefaultDurations_CellValidated);

			SignalProgramStyle style = new SignalProgramStyle();
			style.UserConfiguration = this.UserConfiguration;
			style.Configuration = this.Configuration;
			style.SignalControl = this.SignalControl;
			style.Look = this.UserConfiguration.SignalProgramVisualizationMode;
			this.dataDefaultDurations_.Style = style;
		}
		
		/// <summary>
		/// Decides whether a typed duration may be committed. Shortening a state or leaving it
		/// unchanged, and any change to a state without a fixed duration, pass without checks. A
		/// longer fixed duration runs the interstage check, and the edit is cancelled if the wait
		/// dialog is not OK or the user declines.
		/// </summary>
		private void dataDefaultDurations_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (isInitializing_)
			{
				return;
			}

			// Cleared first so that a list left over from an earlier edit is never handed to
			// CellValidated.
			adjustableInterstagePrograms_ = null;

			// Yep, it is actually a SignalStateColumn...
			int sig = ((SignalStateColumn)dataDefaultDurations_.Columns[e.ColumnIndex]).HeaderValue.Id;
			DataGridViewRow row = dataDefaultDurations_.Rows[e.RowIndex];

			// Mono passes the parsed value (milliseconds) as the formatted value
			int newValue = e.FormattedValue is int ? (int)e.FormattedValue : (int)(((float)e.FormattedValue) * 1000);

			SignalStateSequence signalSequence = this.Configuration.GetSignalStateSequence(currentSignalGroup_.DefaultSignalSequence);

			// Compares against the length the group now holds for this state, so only increases go
			// on to the checks.
			if (newValue <= currentSignalGroup_.GetDefaultSignalStateLength(sig, signalSequence.GetSignalState(sig).DefaultDuration))
			{
				return;
			}

			if (!signalSequence.GetSignalState(sig).IsFixedDuration)
			{
				return;
			}

			ChangeDefaultDurationCheckAsncTask task = new ChangeDefaultDurationCheckAsncTask(this.SignalControl,
				this.Configuration, this.UserConfiguration, currentSignalGroup_, sig, newValue);
			WaitDialog dialog = new WaitDialog(task);
			if (dialog.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
			{
				e.Cancel = true;
				return;
			}

			// Kept for CellValidated, which passes it to the change command so those interstages
			// are recalculated with it.
			adjustableInterstagePrograms_ = task.InterstagePrograms;

			if (adjustableInterstagePrograms_ != null && !ConfirmChangingInterstagePrograms(adjustableInterstagePrograms_))
			{
				adjustableInterstagePrograms_ = null;
				e.Cancel = true;
				return;
			}
		}

		/// <summary>
		/// Runs after a successful validation. It reads the value now committed to the cell and
		/// issues a change command only if that value differs from the group's stored length. It
		/// then re-checks stage programs and raises an item-changed event.
		/// </summary>
		private void dataDefaultDurations_CellValidated(object sender, DataGridViewCellEventArgs e)
		{
			if (isInitializing_)
			{
				return;
			}

			// Yep, it is actually a SignalStateColumn...
			int sig = ((SignalStateColumn)dataDefaultDurations_.Columns[e.ColumnIndex]).HeaderValue.Id;

			// The DataTable columns are typed int, so the committed cell value unboxes as an int
			// in milliseconds.
			int oldValue = (int)dataDefaultDurations_.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
			
			SignalStateSequence signalSequence = this.Configuration.GetSignalStateSequence(
				currentSignalGroup_.DefaultSignalSequence);
			if (currentSignalGroup_.GetDefaultSignalStateLength(sig, signalSequence.GetSignalState(sig).DefaultDuration) == oldValue)
			{
				return;
			}
			
			ChangeDefaultDurationForStateInSignalGroupCommand cmd = new ChangeDefaultDurationForStateInSignalGroupCommand(this.SignalControl,
				this.Configuration, this.UserConfiguration, currentSignalGroup_.Id, sig, oldValue,
				adjustableInterstagePrograms_);
			if (this.CommandProcessor.AddCommand(this, cmd))
			{
				CheckStagePrograms();

				OnItemChanged(new ItemEventArgs(currentSignalGroup_));
			}
		}

		/// <summary>
		/// Builds a comma-separated list of the ids, so {3, 7} gives "3, 7". It picks a singular or
		/// plural warning by count and returns true only when the user answers Yes.
		/// </summary>
		private bool ConfirmChangingInterstagePrograms(ICollection<int> interstagePrograms)
		{
			string names = string.Empty;
			foreach (int i in interstagePrograms)
			{
				if (names != string.Empty)
				{
					names += ", ";
				}

				names += i.ToString();
			}

			string msg;
			if (interstagePrograms.Count == 1)
			{
				msg = Translator.Translate("The interstage {0} has to be recalculated to apply the changes. " +
					"Do you really want to change the default sequence?");
			}
			else
			{
				msg = Translator.Translate("The interstages {0} have to be recalculated to apply the changes. " +
					"Do you really want to change the default sequence?");
			}

			return MessageBox.Show(this.ParentForm, string.Format(msg, names),
				Translator.Translate(this.UserConfiguration.DisplayName), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
		}

		/// <summary>
		/// Fills the controls of the upper side.
		/// </summary>
		private void FillDefaultDurations(SignalStateSequence sequence)
		{
			DataTable table = new DataTable();

			// One DataTable column of type int is added per state, named "state" plus its display
			// value, alongside a matching grid column drawn as a length.
			float w = 100f / sequence.SignalStates.Count;
			foreach (SignalState s in sequence.SignalStates)
			{
				string id = "state" + s.Display.ToString();
				table.Columns.Add(new DataColumn(id, typeof(int)));

				dataDefaultDurations_.AddSignalStateColumn(s, -1, s.Display, SignalStateDisplayTypeFlags.Length,
					dataDefaultDurations_.Style, this.UserConfiguration);
			}

			int i = 0;
			object[] items = new object[sequence.SignalStates.Count];
			// Values are taken in the same state order as the columns, so each one lines up with
			// its state's column in the single row.
			foreach (SignalState s in sequence.SignalStates)
			{
				items[i] = currentSignalGroup_.GetDefaultSignalStateLength(s.Display, sequence);
				++i;
			}

			table.Rows.Add(items);

			// Header height is fixed here so it keeps the scaled height set in Initialize instead
			// of auto-sizing.
			dataDefaultDurations_.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			dataDefaultDurations_.DataSource = table;
		}

		/// <summary>
		/// Handles a user's choice of a new default sequence. The flag is raised for the whole
		/// handler, because selecting the old item again on cancel fires this event once more. The
		/// change is applied only after the check task finishes OK and any affected interstages are
		/// confirmed.
		/// </summary>
		private void cmbDefaultSignalSequence_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cmbDefaultSignalSequence_.SelectedIndex < 0 || isInitializing_)
			{
				return;
			}

			isInitializing_ = true;
			int newId = ((DescriptorItem<int>)cmbDefaultSignalSequence_.SelectedItem).Id;

			ChangeSignalStateSequenceCheckAsncTask task = new ChangeSignalStateSequenceCheckAsncTask(this.SignalControl,
				this.Configuration, this.UserConfiguration, currentSignalGroup_, newId);
			WaitDialog dialog = new WaitDialog(task);
			if (dialog.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
			{
				// On a cancelled check, the combo goes back to the item whose id matches the
				// group's current default sequence.
				foreach (DescriptorItem<int> item in cmbDefaultSignalSequence_.Items)
				{
					if (item.Id == currentSignalGroup_.DefaultSignalSequence)
					{
						cmbDefaultSignalSequence_.SelectedItem = item;
						break;
					}
				}

				isInitializing_ = false;
				return;
			}

			ICollection<int> interstagePrograms = task.InterstagePrograms;
			if (interstagePrograms != null && !ConfirmChangingInterstagePrograms(interstagePrograms))
			{
				foreach (DescriptorItem<int> item in cmbDefaultSignalSequence_.Items)
				{
					if (item.Id == currentSignalGroup_.DefaultSignalSequence)
					{
						cmbDefaultSignalSequence_.SelectedItem = item;
						break;
					}
				}

				isInitializing_ = false;
				return;
			}

			ICommand cmd = new ChangeDefaultSignalStateSequenceInSignalGroupCommand(this.SignalControl,
				this.Configuration, this.UserConfiguration,
				currentSignalGroup_.Id, newId, interstagePrograms);
			if (this.CommandProcessor.AddCommand(this, cmd))
			{
				SignalStateSequence newSequence = this.Configuration.GetSignalStateSequence(newId);
				// The old sequence's columns are removed before the new ones are added. If the new
				// id is unknown, the grid is left with no columns.
				dataDefaultDurations_.Columns.Clear();
				if (newSequence != null)
				{
					FillDefaultDurations(newSequence);
				}

				CheckStagePrograms();

				OnItemChanged(new ItemEventArgs(currentSignalGroup_));
			}

			isInitializing_ = false;
		}

		/// <summary>
		/// Changing a sequence or duration can invalidate stage programs. Each non-null one is
		/// initialized again, and its boolean result is recorded as that item's validity.
		/// </summary>
		private void CheckStagePrograms()
		{
			foreach (StageProgram sp in this.SignalControl.StagePrograms())
			{
				if (sp != null)
				{
					SetValidityOfItem(typeof(StageProgram), sp.Id,
						sp.Initialize(this.SignalControl, this.Configuration, this.UserConfiguration));
				}
			}
		}
		#endregion


		#region Event Handlers

		private void txtName_Leave(object sender, EventArgs e)
		{
			// No command is issued when the text is unchanged; the command keeps the id and notes
			// and replaces only the name.
			if (txtName_.Text == currentSignalGroup_.Name || isInitializing_)
			{
				return;
			}

			ICommand cmd = new ChangeSignalGroupCommand(this.SignalControl, currentSignalGroup_.Id, currentSignalGroup_.Id,
				txtName_.Text, currentSignalGroup_.Notes);
			if (this.CommandProcessor.AddCommand(this, cmd))
			{
				OnItemChanged(new ItemEventArgs(currentSignalGroup_));
			}
		}

		private void txtNotes_Leave(object sender, EventArgs e)
		{
			// Same as the name edit, but only the notes are replaced.
			if (txtNotes_.Text == currentSignalGroup_.Notes || isInitializing_)
			{
				return;
			}

			ICommand cmd = new ChangeSignalGroupCommand(this.SignalControl, currentSignalGroup_.Id, currentSignalGroup_.Id,
				currentSignalGroup_.Name, txtNotes_.Text);
			if (this.CommandProcessor.AddCommand(this, cmd))
			{
				OnItemChanged(new ItemEventArgs(currentSignalGroup_));
			}
		}
		#endregion


		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer-built layout. The combo is owner-drawn with a fixed item height, which
		/// Initialize later rescales, and the notes box is anchored on all four sides.
		/// </summary>
		private void InitializeComponent()
		{
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			this.dataDefaultDurations_ = new SignalProgramStyleDataGridView();
			this.txtName_ = new TextBox();
			this.lblName_ = new Label();
			this.lblDefaultDurations_ = new Label();
			this.cmbDefaultSignalSequence_ = new ComboBox();
			this.lblDefaultSequence_ = new Label();
			this.txtNotes_ = new TextBox();
			this.lblNotes_ = new Label();
			((ISupportInitialize)(this.dataDefaultDurations_)).BeginInit();
			this.SuspendLayout();
			// 
			// dataDefaultDurations_
			// 
			dataGridViewCellStyle1.BackColor = Color.WhiteSmoke;
			this.dataDefaultDurations_.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
			this.dataDefaultDurations_.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.dataDefaultDurations_.BackgroundColor = SystemColors.Control;
			this.dataDefaultDurations_.BorderStyle = BorderStyle.None;
			this.dataDefaultDurations_.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataDefaultDurations_.Location = new Point(10, 149);
			this.dataDefaultDurations_.Margin = new Padding(3, 4, 3, 4);
			this.dataDefaultDurations_.Name = "dataDefaultDurations_";
			dataGridViewCellStyle2.BackColor = Color.White;
			this.dataDefaultDurations_.RowsDefaultCellStyle = dataGridViewCellStyle2;
			this.dataDefaultDurations_.RowTemplate.Height = 28;
			this.dataDefaultDurations_.ShowCellToolTips = false;
			this.dataDefaultDurations_.Size = new Size(769, 65);
			this.dataDefaultDurations_.TabIndex = 0;
			// 
			// txtName_
			// 
			this.txtName_.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.txtName_.Location = new Point(10, 26);
			this.txtName_.Margin = new Padding(3, 4, 3, 4);
			this.txtName_.Name = "txtName_";
			this.txtName_.Size = new Size(768, 23);
			this.txtName_.TabIndex = 1;
			this.txtName_.Leave += new EventHandler(this.txtName_Leave);
			// 
			// lblName_
			// 
			this.lblName_.AutoSize = true;
			this.lblName_.Location = new Point(7, 0);
			this.lblName_.Name = "lblName_";
			this.lblName_.Size = new Size(42, 15);
			this.lblName_.TabIndex = 2;
			this.lblName_.Text = "Name:";
			this.lblName_.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// lblDefaultDurations_
			// 
			this.lblDefaultDurations_.AutoSize = true;
			this.lblDefaultDurations_.Location = new Point(7, 127);
			this.lblDefaultDurations_.Name = "lblDefaultDurations_";
			this.lblDefaultDurations_.Size = new Size(124, 15);
			this.lblDefaultDurations_.TabIndex = 3;
			this.lblDefaultDurations_.Text = "(Minimum) durations:";
			// 
			// cmbDefaultSignalSequence_
			// 
			this.cmbDefaultSignalSequence_.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.cmbDefaultSignalSequence_.DrawMode = DrawMode.OwnerDrawFixed;
			this.cmbDefaultSignalSequence_.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbDefaultSignalSequence_.FormattingEnabled = true;
			this.cmbDefaultSignalSequence_.ItemHeight = 30;
			this.cmbDefaultSignalSequence_.Location = new Point(10, 80);
			this.cmbDefaultSignalSequence_.Margin = new Padding(3, 4, 3, 4);
			this.cmbDefaultSignalSequence_.Name = "cmbDefaultSignalSequence_";
			this.cmbDefaultSignalSequence_.Size = new Size(768, 36);
			this.cmbDefaultSignalSequence_.TabIndex = 4;
			this.cmbDefaultSignalSequence_.DrawItem += new DrawItemEventHandler(this.cmbDefaultSignalSequence_DrawItem);
			this.cmbDefaultSignalSequence_.SelectedIndexChanged += new EventHandler(this.cmbDefaultSignalSequence_SelectedIndexChanged);
			// 
			// lblDefaultSequence_
			// 
			this.lblDefaultSequence_.AutoSize = true;
			this.lblDefaultSequence_.Location = new Point(7, 55);
			this.lblDefaultSequence_.Name = "lblDefaultSequence_";
			this.lblDefaultSequence_.Size = new Size(161, 15);
			this.lblDefaultSequence_.TabIndex = 5;
			this.lblDefaultSequence_.Text = "Default signal stateSequence:";
			this.lblDefaultSequence_.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// txtNotes_
			// 
			this.txtNotes_.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.txtNotes_.Location = new Point(10, 236);
			this.txtNotes_.Margin = new Padding(3, 4, 3, 4);
			this.txtNotes_.Multiline = true;
			this.txtNotes_.Name = "txtNotes_";
			this.txtNotes_.Size = new Size(768, 259);
			this.txtNotes_.TabIndex = 14;
			this.txtNotes_.Leave += new EventHandler(this.txtNotes_Leave);
			// 
			// lblNotes_
			// 
			this.lblNotes_.AutoSize = true;
			this.lblNotes_.Location = new Point(7, 217);
			this.lblNotes_.Name = "lblNotes_";
			this.lblNotes_.Size = new Size(41, 15);
			this.lblNotes_.TabIndex = 13;
			this.lblNotes_.Text = "Notes:";
			this.lblNotes_.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// EditSignalGroupView
			// 
			this.AutoScaleDimensions = new SizeF(7F, 15F);
			this.Controls.Add(this.txtNotes_);
			this.Controls.Add(this.lblNotes_);
			this.Controls.Add(this.lblDefaultSequence_);
			this.Controls.Add(this.cmbDefaultSignalSequence_);
			this.Controls.Add(this.lblDefaultDurations_);
			this.Controls.Add(this.lblName_);
			this.Controls.Add(this.txtName_);
			this.Controls.Add(this.dataDefaultDurations_);
			this.Margin = new Padding(3, 4, 3, 4);
			this.Name = "EditSignalGroupView";
			this.Size = new Size(791, 501);
			((ISupportInitialize)(this.dataDefaultDurations_)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}

	/// <summary>
	/// Background check for a proposed longer duration of one state. Do collects the ids of
	/// interstage programs that report needing increased cycle times for that group, state and
	/// duration. InterstagePrograms is meaningful only after Do has run.
	/// </summary>
	internal class ChangeDefaultDurationCheckAsncTask : AsyncTask
	{
		private SignalControl signalControl_ = null;
		private Configuration configuration_ = null;
		private UserConfiguration userConfiguration_ = null;
		private SignalGroup signalGroup_ = null;
		/// <summary>
		/// The -1 defaults are always replaced by the constructor arguments.
		/// </summary>
		private int state_ = -1;
		private int duration_ = -1;

		private ICollection<int> retVal_ = null;

		public ChangeDefaultDurationCheckAsncTask(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration,
			SignalGroup signalGroup, int state, int duration)
		{
			signalControl_ = signalControl;
			configuration_ = configuration;
			userConfiguration_ = userConfiguration;
			signalGroup_ = signalGroup;
			state_ = state;
			duration_ = duration;
		}

		public override void Do()
		{
			retVal_ = new List<int>();
			foreach (InterstageProgram i in signalControl_.InterstagePrograms)
			{
				if (i.RequiresIncreasingCycleTimes(signalControl_, configuration_, userConfiguration_, signalGroup_.Id, state_, duration_))
				{
					retVal_.Add(i.Id);
				}
			}

			// An empty result becomes null, so callers test for null rather than for an empty
			// collection.
			if (retVal_.Count == 0)
			{
				retVal_ = null;
			}
		}

		public ICollection<int> InterstagePrograms
		{
			get { return retVal_; }
		}
	}

	/// <summary>
	/// Same check as the duration task, but for switching the group to a different sequence id; it
	/// uses the overload without a state or duration.
	/// </summary>
	internal class ChangeSignalStateSequenceCheckAsncTask : AsyncTask
	{
		private SignalControl signalControl_ = null;
		private Configuration configuration_ = null;
		private UserConfiguration userConfiguration_ = null;
		private SignalGroup signalGroup_ = null;
		private int newSequence_ = -1;

		private ICollection<int> retVal_ = null;

		public ChangeSignalStateSequenceCheckAsncTask(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration,
			SignalGroup signalGroup, int newSequence)
		{
			signalControl_ = signalControl;
			configuration_ = configuration;
			userConfiguration_ = userConfiguration;
			signalGroup_ = signalGroup;
			newSequence_ = newSequence;
		}

		public override void Do()
		{
			retVal_ = new List<int>();
			foreach (InterstageProgram i in signalControl_.InterstagePrograms)
			{
				if (i.RequiresIncreasingCycleTimes(signalControl_, configuration_, userConfiguration_, signalGroup_.Id, newSequence_))
				{
					retVal_.Add(i.Id);
				}
			}

			if (retVal_.Count == 0)
			{
				// As in the duration task, no affected interstages gives null rather than an empty
				// list.
				retVal_ = null;
			}
		}

		public ICollection<int> InterstagePrograms
		{
			get { return retVal_; }
		}
	}
}
