/*
 * Edits which signal groups are active in each stage through two linked grids: an activation grid
 * with a row per signal group and a column per stage, and a stage sequence grid, plus a combo box
 * for the default intergreen matrix. Initialize wires the grid events once; EnterView fills the
 * combo box and grids from SignalControl, and LeaveView empties them again. An activation edit in
 * either grid goes through Data_StageActivationHasChanged, which checks the signal group, submits
 * a command, mirrors the change into the other grid and revalidates. The shared isInitializing_
 * flag makes every handler return early while the view fills itself or syncs one grid's selection
 * into the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Stage Assignment view.
	/// </summary>
	[TypeRelatedView(typeof(Stage))]
	[RequiredPackage(PackageType.Full | PackageType.Epics)]
	public partial class EditStageAssignmentView : CommonView
	{
		/// <summary>
		/// While true, the selection, activation and combo handlers return at once, so changes made
		/// by code are not treated as user edits.
		/// </summary>
		private bool isInitializing_ = false;

		/// <summary>
		/// Initializes a new instance of the EditStageAssignmentView class.
		/// </summary>
		public EditStageAssignmentView()
		{
			InitializeComponent();
		}

		#region CommonView methods

		/// <see cref="CommonView.Initialize"/>
		public override void Initialize(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, CommandProcessor commandProcessor)
		{
			base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);

			// Header sizes are scaled from 75 through the user configuration so they follow the
			// display scaling.
			dataAssignments_.RowHeadersWidth = userConfiguration.GetScaledWidth(75);
			dataAssignments_.ColumnHeadersHeight = userConfiguration.GetScaledHeight(75);

			this.InitializeDatagrids();
		}

		/// <see cref="CommonView.EnterView"/>
		public override void EnterView(int id)
		{
			base.EnterView(id);

			// The previous value is restored at the end rather than reset to false, so a call made
			// from an already guarded section leaves the flag as it found it.
			bool wasInitializing = isInitializing_;
			isInitializing_ = true;

			dataStages_.Style.ShowSignalgroupIds = UserConfiguration.StagesShowSignalGroupIds;
			dataStages_.Style.UseCompactView = UserConfiguration.StagesUseCompactView;

			int selectedIndex = 0;
			cmbIntergreenMatrices_.SuspendLayout();
			// A "None" entry with id 0 always sits at index 0 and stays selected when no matrix
			// matches; with matrices 3 and 5 and default 5, the items are None, 3, 5 and
			// selectedIndex becomes 2.
			cmbIntergreenMatrices_.Items.Add(new DescriptorItem<int>(this.Translate("None"), 0));
			foreach (IntergreenMatrix iMatrix in SignalControl.Intergreens)
			{
				cmbIntergreenMatrices_.Items.Add(new DescriptorItem<int>(iMatrix.ToString(), iMatrix.Id));
				if (SignalControl.DefaultIntergreenMatrix == iMatrix.Id)
				{
					selectedIndex = cmbIntergreenMatrices_.Items.Count - 1;
				}
			}
			// This raises SelectedIndexChanged, but the handler returns early because the flag is
			// set, so no command is created.
			cmbIntergreenMatrices_.SelectedIndex = selectedIndex;
			cmbIntergreenMatrices_.ResumeLayout();

			this.FillDatagrids();

			isInitializing_ = wasInitializing;
		}

		/// <see cref="CommonView.LeaveView"/>
		public override void LeaveView(bool saveConfiguration)
		{
			base.LeaveView(saveConfiguration);

			bool wasInitializing = isInitializing_;
			isInitializing_ = true;

			// Cleared here so the next EnterView does not add the entries a second time.
			cmbIntergreenMatrices_.Items.Clear();

			dataAssignments_.IntergreenMatrix = null;
			dataAssignments_.Stages.Clear();
			dataAssignments_.SignalGroups.Clear();

			dataStages_.Stages.Clear();

			// Display options are written back only on request; AddStage_Click passes false when
			// it rebuilds the view.
			if (saveConfiguration)
			{
				UserConfiguration.StagesShowSignalGroupIds = dataStages_.Style.ShowSignalgroupIds;
				UserConfiguration.StagesUseCompactView = dataStages_.Style.UseCompactView;
			}

			isInitializing_ = wasInitializing;
		}

		/// <see cref="CommonView.TranslateView()"/>
		public override void TranslateView()
		{
			base.TranslateView();

			this.dataStages_.Translate();
			this.lblIntergreens_.Text = Translate("Default Intergreen matrix")
				+ ":";
		}

		/// <see cref="CommonView.GetAdditionalToolbarItems"/>
		public override ICollection<ToolStripItem> GetAdditionalToolbarItems()
		{
			List<ToolStripItem> items = new List<ToolStripItem>();
			ToolStripButton button = new ToolStripButton(this.Translate("New stage"), EmilIcons.GetIcon(EmilIconType.Add), new EventHandler(this.AddStage_Click));
			button.DisplayStyle = ToolStripItemDisplayStyle.Image;
			items.Add(button);
			return items;
		}

		#endregion CommonView methods

		#region Private methods

		/// <summary>
		/// Fill de datagrids with the containing data from the signal control and the configuration.
		/// </summary>
		private void FillDatagrids()
		{
			// Stages and SignalGroups must be filled before Initialize builds the grid; cell
			// (signal group index, stage index) then receives that stage's activation for the
			// group.
			dataAssignments_.Stages.AddRange(this.SignalControl.Stages);
			dataAssignments_.SignalGroups.AddRange(this.SignalControl.SignalGroups);
			dataAssignments_.Initialize();

			foreach (Stage stage in this.SignalControl.Stages)
			{
				int iStageIndex = dataAssignments_.Stages.IndexOf(stage);
				foreach (SignalGroup sg in this.SignalControl.SignalGroups)
				{
					int iSignalIdex = dataAssignments_.SignalGroups.IndexOf(sg);
					dataAssignments_.Rows[iSignalIdex].Cells[iStageIndex].Value = stage.GetSignalGroupActivation(sg.Id);
				}
			}

			// The sequence grid gets its own list copy, so clearing it in LeaveView leaves
			// SignalControl.Stages untouched.
			dataStages_.Stages = new List<Stage>(this.SignalControl.Stages);

			dataAssignments_.IntergreenMatrix = this.SignalControl.GetIntergreenMatrix(this.SignalControl.DefaultIntergreenMatrix);

			// Validate the stage assignments.
			dataAssignments_.ValidateStageActivationGrid(this.Configuration);
		}

		/// <summary>
		/// Set up the stage assignment grid.
		/// </summary>
		private void InitializeDatagrids()
		{
			// Inititalize the grid.
			dataAssignments_.Initialize();

			// Listen to stage activation requests.
			dataAssignments_.StageActivationHasChanged += Data_StageActivationHasChanged;
			dataAssignments_.SelectionChanged += DataAssignments_SelectionChanged;

			// Set up the stage style.
			StageStyle style = new StageStyle(SignalControl, Configuration);
			// In simple work mode the style forbids the unknown activation state.
			if (UserConfiguration.WorkMode == WorkMode.Simple)
			{
				style.AllowUnknownStageActivationState = false;
			}

			dataStages_.Style = style;

			// Listen to stage activation requests.
			dataStages_.StageActivationHasChanged += Data_StageActivationHasChanged;
			dataStages_.SelectionChanged += DataStages_SelectionChanged;
		}

		/// <summary>
		/// Stages in stage sequence view changed.
		/// </summary>
		/// <param name="sender">Ignored.</param>
		/// <param name="e">The arguments to check.</param>
		private void DataStages_SelectionChanged(object sender, EventArgs e)
		{
			if (isInitializing_)
			{
				return;
			}

			// Set so the selection changes below do not fire DataAssignments_SelectionChanged back
			// into this grid.
			isInitializing_ = true;

			ICollection<Stage> stages = dataStages_.GetSelectedStages();
			if ((stages.Count != 0) && (dataAssignments_.SelectedCells.Count != 0))
			{
				// The signal group row of the first selected assignment cell is kept, and only the
				// first selected stage is used because the loop breaks; e.g. with cell (row 2,
				// column 0) selected and the stage of column 3 picked, selection moves to (2, 3).
				DataGridViewRow owningRow = dataAssignments_.SelectedCells[0].OwningRow;

				dataAssignments_.ClearSelection();

				foreach (Stage stage in stages)
				{
					owningRow.Cells[dataAssignments_.Stages.IndexOf(stage)].Selected = true;
					break;
				}
			}

			isInitializing_ = false;
		}

		/// <summary>
		/// Stages in assignment grid changed.
		/// </summary>
		/// <param name="sender">Ignored.</param>
		/// <param name="e">The arguments to check.</param>
		private void DataAssignments_SelectionChanged(object sender, EventArgs e)
		{
			if (isInitializing_)
			{
				return;
			}

			isInitializing_ = true;

			List<Stage> stages = new List<Stage>();

			foreach (DataGridViewCell cell in dataAssignments_.SelectedCells)
			{
				// Column index equals the stage's index in Stages; several selected cells in one
				// column add the same stage more than once.
				Stage stage = dataAssignments_.Stages[cell.ColumnIndex];
				stages.Add(stage);
			}

			if (stages.Count != 0)
			{
				dataStages_.SelectStages(stages);
			}

			isInitializing_ = false;
		}

		/// <summary>
		/// Stage activation has changed.
		/// </summary>
		/// <param name="sender">Ignored.</param>
		/// <param name="e">The arguments to check.</param>
		private void Data_StageActivationHasChanged(object sender, StageActivationChangedEventArgs e)
		{
			if (isInitializing_)
			{
				return;
			}

			// Get activated signal group.
			SignalGroup signalGroup = this.SignalControl.GetSignalGroup(e.Id);

			// Validate default signal state sequence.
			SignalStateSequence sequence = this.Configuration.GetSignalStateSequence(signalGroup.DefaultSignalSequence);
			// Activation is refused when the signal group's default sequence is missing or lacks a
			// green or red state; e.Cancel tells the grid to reject the edit.
			if ((sequence == null)
				|| (sequence.GetGreenState() == null)
				|| (sequence.GetRedState() == null))
			{
				// No valid signal state sequence, don't activate!
				MessageBox.Show(
					this,
					this.Translate("You should specify a default signal state sequence for the signal group!"),
					this.Translate(UserConfiguration.DisplayName),
					MessageBoxButtons.OK,
					MessageBoxIcon.Hand);

				e.Cancel = true;
				return;
			}

			// Make stage/signal group activation command.
			ICommand command = new ChangeSignalGroupActivationInStageCommand(
				this.SignalControl,
				e.Stage.Id,
				e.Id,
				e.Activation);

			// The command processor's answer decides whether the edit stands; when it is refused,
			// neither grid nor any validity is updated.
			e.Cancel = !this.CommandProcessor.AddCommand(this, command);
			if (e.Cancel)
			{
				return;
			}

			// Only the grid that did not raise the event is updated, since the sender already
			// shows the change.
			if (sender == dataAssignments_)
			{
				dataStages_.InvalidateStage(e.Stage);
			}
			else
			{
				dataAssignments_.SetActivation(e.Stage, signalGroup, e.Activation);
			}

			// The assignment column is redrawn for either sender.
			int iStageIndex = dataAssignments_.Stages.IndexOf(e.Stage);
			dataAssignments_.InvalidateColumn(iStageIndex);

			// Only interstage programs leading from or to the changed stage are revalidated.
			foreach (InterstageProgram ip in this.SignalControl.InterstagePrograms)
			{
				if ((ip.FromStage == e.Stage.Id) || (ip.ToStage == e.Stage.Id))
				{
					this.SetValidityOfItem(typeof(InterstageProgram), ip.Id, ip.Validate(this.SignalControl, this.Configuration, this.UserConfiguration));
				}
			}

			// Validity of the whole stage grid is recorded under item id 0.
			this.SetValidityOfItem(typeof(Stage), 0, dataAssignments_.ValidateStageActivationGrid(this.Configuration));
		}

		/// <summary>
		/// On selected intergreen matrix change.
		/// </summary>
		/// <param name="sender">Ignored.</param>
		/// <param name="e">The arguments to check.</param>
		private void cmbIntergreenMatrices_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (isInitializing_)
			{
				return;
			}

			// Id 0 is the "None" entry and leads to a null matrix below.
			int id = ((DescriptorItem<int>)(cmbIntergreenMatrices_.SelectedItem)).Id;
			// Reselecting the current matrix creates no command.
			if (SignalControl.DefaultIntergreenMatrix == id)
			{
				return;
			}

			// Name and notes are passed unchanged, so only the default intergreen matrix id
			// changes.
			ICommand command = new ChangeSignalControlCommand(
				SignalControl,
				SignalControl.Name,
				id,
				SignalControl.Notes);

			CommandProcessor.AddCommand(this, command);
			this.dataAssignments_.IntergreenMatrix = id == 0 ? null : SignalControl.GetIntergreenMatrix(id);
			this.dataAssignments_.Invalidate();
			this.SetValidityOfItem(typeof(Stage), 0, dataAssignments_.ValidateStageActivationGrid(this.Configuration));
			OnItemChanged(new ItemEventArgs(this.dataAssignments_.IntergreenMatrix));
		}

		/// <summary>
		/// Creates a new stage (named as the signal groups view names a new signal group) in which every
		/// signal group is deactivated.
		/// </summary>
		/// <param name="sender">Ignored.</param>
		/// <param name="e">Ignored.</param>
		private void AddStage_Click(object sender, EventArgs e)
		{
			// The new stage id comes from GetUnusedNumber over the existing stages with 1 as the
			// second argument; the same number is used in the stage name.
			int id = this.SignalControl.GetUnusedNumber(new List<BaseObject>(this.SignalControl.Stages), 1);
			Dictionary<int, StageActivation> activations = new Dictionary<int, StageActivation>();
			foreach (SignalGroup signalGroup in this.SignalControl.SignalGroups)
			{
				// Every signal group starts as Off in the new stage.
				activations.Add(signalGroup.Id, StageActivation.Off);
			}

			string name = this.Translate("Stage") + " " + id;
			ICommand command = new AddStageCommand(this.SignalControl, this.Configuration, this.UserConfiguration, id, name, activations);
			if (this.CommandProcessor.AddCommand(this, command))
			{
				// Only after the command is accepted, the view is rebuilt with LeaveView then
				// EnterView so both grids and the combo box include the new stage, without saving
				// display options.
				this.LeaveView(false);
				this.EnterView(0);
				OnItemAdded(new ItemEventArgs(this.SignalControl.GetStage(id)));
			}
		}
		#endregion Private methods
	}
}
