/*
 * Edits a public-transport EPICS demand: a grid of its detection points and one numeric control
 * per priority weight, with every user edit sent to the command processor as a command. Initialize
 * runs once, after the base view is set up: it hides the base controls that a public-transport
 * demand does not use, then adds the grid columns and its event handlers. EnterView loads the
 * demand, writes the weights while isFilling_ blocks commands, rebuilds the grid rows and
 * validates. The grid handlers for created, copied, changed and removed points add commands,
 * refill the rows and validate again. Travel times are stored in milliseconds but shown in whole
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// The view of an <see cref="EpicsPTDemand"/>: its detection points in a grid (calling-point pair, own lane
	/// and the fastest, slow and slowest travel time) and its weight per priority; the shared parameters of a
	/// vehicle demand and the activation come from <see cref="EpicsDemandView"/>.
	/// </summary>
	[TypeRelatedView(typeof(EpicsPTDemand))]
	[RequiredPackage(PackageType.Epics)]
	public class EpicsPTDemandView : EpicsDemandView
	{
		/// <summary>
		/// Columns 0 to 2 are the object, id and name columns; the calling-point pair, own lane and
		/// the fastest, slow and slowest travel time follow at indexes 3 to 7.
		/// </summary>
		private const int numberFixColumns = 3;
		// the length of EpicsPTDemand.Weights
		private const int numberPriorities = 4;

		/// <summary>
		/// Set by EnterView; null when the entered demand is not an EpicsPTDemand.
		/// </summary>
		private EpicsPTDemand currentEpicsPTDemand_;
		/// <summary>
		/// True only while EnterView writes the weight controls, so numWeights_Changed adds no
		/// command for those writes.
		/// </summary>
		private bool isFilling_;
		private IContainer components;
		private EpicsPTDetectionPointsDataGridView dataPTDetectionPoints_;
		private TableLayoutPanel tableLayoutWeights_;
		/// <summary>
		/// Both arrays are indexed by priority and filled by InitializeComponent;
		/// numWeights_Changed finds the priority from a control's index.
		/// </summary>
		private Label[] lblWeights_ = new Label[numberPriorities];
		private NumericUpDown[] numWeights_ = new NumericUpDown[numberPriorities];

		/// <summary>
		/// Creates the view.
		/// </summary>
		public EpicsPTDemandView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Initializes the view and its grid of detection points.
		/// </summary>
		/// <param name="signalControl">The signal control to be edited.</param>
		/// <param name="configuration">The configuration of the signal control.</param>
		/// <param name="userConfiguration">The user configuration.</param>
		/// <param name="commandProcessor">The main command processor.</param>
		public override void Initialize(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, CommandProcessor commandProcessor)
		{
			base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);

			dataPTDetectionPoints_.RowHeadersWidth = userConfiguration.GetScaledWidth(41.0f);

			// The weight, lane, flow-profile and adapt-time-requirement controls of the base view
			// apply only to individual traffic.
			HideControls();
			// Needs SignalControl, which base.Initialize has already set, to offer the
			// calling-point pairs.
			InitializeDetectionPointsDataGrid();
		}

		/// <summary>
		/// Shows the public-transport demand of the given id.
		/// </summary>
		/// <param name="id">The id of the demand.</param>
		public override void EnterView(int id)
		{
			base.EnterView(id);

			currentEpicsPTDemand_ = CurrentEpicsBaseDemand as EpicsPTDemand;
			// A demand of another type leaves the weights and the grid untouched.
			if (currentEpicsPTDemand_ == null)
			{
				return;
			}

			isFilling_ = true;
			for (int i = 0; i < numberPriorities; i++)
			{
				// NumericUpDown rejects values outside its range, so the stored weight is clamped
				// for display only: 0 is shown as 1 and 250 as 100, and the demand keeps its value
				// because isFilling_ suppresses the command.
				numWeights_[i].Value = Math.Max(numWeights_[i].Minimum, Math.Min(numWeights_[i].Maximum, currentEpicsPTDemand_.Weights[i]));
			}
			isFilling_ = false;

			// Rebinds the calling-point pair list, since pairs may have been added or removed
			// since the last visit.
			RedrawAndFillDetectionPointsDataGrid();
			// a calling-point pair removed elsewhere leaves its detection points without one
			SetValidityOfDemand();
		}

		/// <summary>
		/// Leaves the view.
		/// </summary>
		/// <param name="saveConfiguration">True if the signal control should be saved.</param>
		public override void LeaveView(bool saveConfiguration)
		{
			base.LeaveView(saveConfiguration);

			// Clearing the rows lets the next EnterView start from an empty table.
			dataPTDetectionPoints_.BeginUpdate();
			dataPTDetectionPoints_.Data.Clear();
			dataPTDetectionPoints_.EndUpdate();
		}

		/// <inheritdoc />
		public override void TranslateView()
		{
			base.TranslateView();

			for (int i = 0; i < numberPriorities; i++)
			{
				// Priorities are numbered from 0, giving labels from "Weight (priority 0):" to
				// "Weight (priority 3):".
				lblWeights_[i].Text = string.Format(DoBalanceTranslation("Weight (priority {0})"), i) + ":";
			}

			foreach (DataGridViewColumn column in dataPTDetectionPoints_.Columns)
			{
				// The column tagged "No" holds the id, which for a detection point is its travel
				// time, so its header shows the travel time in seconds.
				if ((column.Tag != null) && (column.Tag.ToString() == "No"))
				{
					column.HeaderText = DoBalanceTranslation("Travel time") + " [s]";
					column.ToolTipText = DoBalanceTranslation("Travel time from detection point to stop line [s]");
				}
			}
		}

		/// <summary>
		/// Gets the toolbar items of the grid of detection points: add, duplicate and delete.
		/// </summary>
		/// <returns>The toolbar items.</returns>
		public override ICollection<ToolStripItem> GetAdditionalToolbarItems()
		{
			return dataPTDetectionPoints_.GetAdditionalToolbarItems();
		}

		/// <summary>
		/// Checks the validity of the demand and tells the main form.
		/// </summary>
		protected override void SetValidityOfDemand()
		{
			bool areDetectionPointsValid = dataPTDetectionPoints_.ValidateDetectionPointsGrid(SignalControl, currentEpicsPTDemand_);
			bool areSignalgroupsValid = currentEpicsPTDemand_.ValidateSignalgroups(SignalControl);

			// The demand is marked valid only if both the detection points and the signal groups
			// pass.
			SetValidityOfItem(typeof(EpicsPTDemand), currentEpicsPTDemand_.Id, areDetectionPointsValid && areSignalgroupsValid);
		}

		private void HideControls()
		{
			lblWeight_.Visible = false;
			numWeight_.Visible = false;
			lblNumberLanes_.Visible = false;
			numNumberLanes_.Visible = false;
			chkUseFlowProfiles_.Visible = false;
			chkAdaptTimeRequirement_.Visible = false;
		}

		private void InitializeDetectionPointsDataGrid()
		{
			dataPTDetectionPoints_.AllowEditingObjects = false;

			HideNameColumn(dataPTDetectionPoints_);

			// The pairs offered here are those at Initialize; RedrawAndFillDetectionPointsDataGrid
			// replaces them on each EnterView.
			dataPTDetectionPoints_.AddPTDetectionPointColumns(new List<BaseObject>(SignalControl.CallingPointPairs));

			dataPTDetectionPoints_.CreatingObject += dataPTDetectionPoints_CreatingObject;
			dataPTDetectionPoints_.ObjectCreated += dataPTDetectionPoints_ObjectCreated;
			dataPTDetectionPoints_.ObjectHasChanged += dataPTDetectionPoints_ObjectHasChanged;
			dataPTDetectionPoints_.ObjectRemoved += dataPTDetectionPoints_ObjectRemoved;
			dataPTDetectionPoints_.ValidatingObjectId += dataDetectionPoints_ValidatingObjectId;
			dataPTDetectionPoints_.CreatingOrCopyingObject += dataDetectionPoints_CreatingOrCopyingObject;
			dataPTDetectionPoints_.ObjectCopied += dataPTDetectionPoints_ObjectCopied;
		}

		private void FillDetectionPointsDataRow(DataRow row, EpicsPTDetectionPoint epicsPTDetectionPoint)
		{
			FillDataRow(row, epicsPTDetectionPoint);

			// times are displayed in [s] in the data grid, but stored in [ms]
			row[1] = epicsPTDetectionPoint.TravelTime / Configuration.MillisecondsPerSecond;
			row[numberFixColumns] = epicsPTDetectionPoint.CallingPointPair;
			row[numberFixColumns + 1] = epicsPTDetectionPoint.HasOwnLane;
			row[numberFixColumns + 2] = epicsPTDetectionPoint.FastestTravelTime / Configuration.MillisecondsPerSecond;
			row[numberFixColumns + 3] = epicsPTDetectionPoint.SlowTravelTime / Configuration.MillisecondsPerSecond;
			row[numberFixColumns + 4] = epicsPTDetectionPoint.SlowestTravelTime / Configuration.MillisecondsPerSecond;
		}

		/// <summary>
		/// Overwrites the existing rows by position, so the grid must already have one row per
		/// detection point, in the order of EpicsDetectionPoints; it neither adds nor removes rows.
		/// </summary>
		private void FillDetectionPointsDataGrid()
		{
			int row = 0;

			foreach (EpicsPTDetectionPoint epicsPTDetectionPoint in currentEpicsPTDemand_.EpicsDetectionPoints)
			{
				FillDetectionPointsDataRow(dataPTDetectionPoints_.Data.Rows[row], epicsPTDetectionPoint);
				row++;
			}
		}

		private void RedrawAndFillDetectionPointsDataGrid()
		{
			dataPTDetectionPoints_.BeginUpdate();

			List<BaseObject> callingPointPairs = new List<BaseObject>(SignalControl.CallingPointPairs);
			// The combo-box data source must be replaced before the rows are added, so every
			// stored pair id has an entry to show.
			dataPTDetectionPoints_.AddComboBoxColumnDataSource((DataGridViewComboBoxColumn)dataPTDetectionPoints_.Columns[numberFixColumns], callingPointPairs);

			dataPTDetectionPoints_.Data.Clear();
			foreach (EpicsPTDetectionPoint epicsPTDetectionPoint in currentEpicsPTDemand_.EpicsDetectionPoints)
			{
				DataRow row = dataPTDetectionPoints_.Data.NewRow();
				FillDetectionPointsDataRow(row, epicsPTDetectionPoint);
				dataPTDetectionPoints_.Data.Rows.Add(row);
			}

			dataPTDetectionPoints_.EndUpdate();
		}

		/// <summary>
		/// Gets a detection point (not of the demand) with the default travel times that
		/// <see cref="EpicsPTDetectionPoint.SetDefaultTrapeze()"/> gives the travel time and the own lane.
		/// </summary>
		private static EpicsPTDetectionPoint GetDefaultTrapeze(int travelTime, bool hasOwnLane)
		{
			// The point is never added to the demand; it only supplies the default travel times
			// that SetDefaultTrapeze computes.
			EpicsPTDetectionPoint trapeze = new EpicsPTDetectionPoint(travelTime);
			trapeze.HasOwnLane = hasOwnLane;
			trapeze.SetDefaultTrapeze();
			return trapeze;
		}

		/// <summary>
		/// Creating the point and then setting its default times are grouped in one transaction
		/// named "New detection point", so both commands are committed together.
		/// </summary>
		private void dataPTDetectionPoints_CreatingObject(object sender, CreateObjectEventArgs<EpicsDetectionPoint> e, int travelTime)
		{
			// a new detection point gets the default travel times of its travel time
			using (Transaction transaction = new Transaction(CommandProcessor, DoBalanceTranslation("New detection point")))
			{
				dataDetectionPoints_CreatingObject(sender, e, travelTime);

				EpicsPTDetectionPoint epicsPTDetectionPoint = (EpicsPTDetectionPoint)e.Object;
				EpicsPTDetectionPoint trapeze = GetDefaultTrapeze(travelTime, epicsPTDetectionPoint.HasOwnLane);
				// The old and new travel times are both travelTime because the point was just
				// created with it; only the three default travel times are new.
				ChangeEpicsPTDetectionPointCommand command = new ChangeEpicsPTDetectionPointCommand(currentEpicsPTDemand_, travelTime, travelTime,
					epicsPTDetectionPoint.Name, epicsPTDetectionPoint.CallingPointPair, epicsPTDetectionPoint.HasOwnLane,
					trapeze.FastestTravelTime, trapeze.SlowTravelTime, trapeze.SlowestTravelTime);
				CommandProcessor.AddCommand(this, command);

				transaction.Commit();
			}
		}

		private void dataPTDetectionPoints_ObjectCreated(object sender, ObjectRowEventArgs<EpicsDetectionPoint> e)
		{
			// The point created last is taken to be in the last row of the table.
			DataRow row = dataPTDetectionPoints_.Data.Rows[dataPTDetectionPoints_.Data.Rows.Count - 1];
			FillDetectionPointsDataRow(row, (EpicsPTDetectionPoint)e.Object);
			SetValidityOfDemand();
		}

		private void dataPTDetectionPoints_ObjectCopied(object sender, CopyObjectRowEventArgs<EpicsDetectionPoint> e)
		{
			dataDetectionPoints_ObjectCopied(sender, e);
			DataRow row = dataPTDetectionPoints_.Data.Rows[dataPTDetectionPoints_.Data.Rows.Count - 1];
			FillDetectionPointsDataRow(row, (EpicsPTDetectionPoint)e.CopiedObject);
			SetValidityOfDemand();
		}

		private void dataPTDetectionPoints_ObjectRemoved(object sender, ObjectRowEventArgs<EpicsDetectionPoint> e)
		{
			dataDetectionPoints_ObjectRemoved(sender, e);
			SetValidityOfDemand();
		}

		private void dataPTDetectionPoints_ObjectHasChanged(object sender, ObjectRowEventArgs<EpicsDetectionPoint> e)
		{
			DataGridViewRow dataGridViewRow = dataPTDetectionPoints_.Rows[e.RowIndex];
			EpicsPTDetectionPoint epicsPTDetectionPoint = (EpicsPTDetectionPoint)e.Object;

			// The grid shows seconds, so the id and the three trapeze times are converted back to
			// milliseconds.
			int newTravelTime = GetId(dataGridViewRow) * Configuration.MillisecondsPerSecond;
			string newName = GetName(dataGridViewRow);
			int newCallingPointPair = (int)dataGridViewRow.Cells[numberFixColumns].Value;
			bool newHasOwnLane = (bool)dataGridViewRow.Cells[numberFixColumns + 1].Value;
			int newFastestTravelTime = (int)dataGridViewRow.Cells[numberFixColumns + 2].Value * Configuration.MillisecondsPerSecond;
			int newSlowTravelTime = (int)dataGridViewRow.Cells[numberFixColumns + 3].Value * Configuration.MillisecondsPerSecond;
			int newSlowestTravelTime = (int)dataGridViewRow.Cells[numberFixColumns + 4].Value * Configuration.MillisecondsPerSecond;

			// Changing the travel time or the own lane discards any trapeze times edited in the
			// same row and uses the defaults for the new values, e.g. moving a point from 20 s to
			// 30 s resets all three times.
			if ((newTravelTime != epicsPTDetectionPoint.TravelTime) || (newHasOwnLane != epicsPTDetectionPoint.HasOwnLane))
			{
				// the default travel times belong to the travel time and the own lane
				EpicsPTDetectionPoint trapeze = GetDefaultTrapeze(newTravelTime, newHasOwnLane);
				newFastestTravelTime = trapeze.FastestTravelTime;
				newSlowTravelTime = trapeze.SlowTravelTime;
				newSlowestTravelTime = trapeze.SlowestTravelTime;
			}

			// No command is added unless at least one field differs from the stored point.
			bool detectionPointChanged = (newTravelTime != epicsPTDetectionPoint.TravelTime) || (newName != epicsPTDetectionPoint.Name)
				|| (newCallingPointPair != epicsPTDetectionPoint.CallingPointPair) || (newHasOwnLane != epicsPTDetectionPoint.HasOwnLane)
				|| (newFastestTravelTime != epicsPTDetectionPoint.FastestTravelTime) || (newSlowTravelTime != epicsPTDetectionPoint.SlowTravelTime)
				|| (newSlowestTravelTime != epicsPTDetectionPoint.SlowestTravelTime);

			if (detectionPointChanged)
			{
				ChangeEpicsPTDetectionPointCommand command = new ChangeEpicsPTDetectionPointCommand(currentEpicsPTDemand_, epicsPTDetectionPoint.TravelTime,
					newTravelTime, newName, newCallingPointPair, newHasOwnLane, newFastestTravelTime, newSlowTravelTime, newSlowestTravelTime);
				CommandProcessor.AddCommand(this, command);
			}

			// Rewrites every row from the demand, so the row also shows the replaced default times
			// and the seconds rounding.
			FillDetectionPointsDataGrid();

			if (detectionPointChanged)
			{
				SetValidityOfDemand();
			}
		}

		private void numWeights_Changed(object sender, EventArgs e)
		{
			// The sender's index in numWeights_ is the priority whose weight changed.
			int priority = Array.IndexOf(numWeights_, sender);
			int value = (int)numWeights_[priority].Value;

			// avoid that a command is added when the view fills the weights or the value did not change
			if (isFilling_ || (currentEpicsPTDemand_ == null) || (value == currentEpicsPTDemand_.Weights[priority]))
			{
				return;
			}

			ChangePTWeightCommand command = new ChangePTWeightCommand(currentEpicsPTDemand_, priority, value);
			CommandProcessor.AddCommand(this, command);
		}

		/// <summary>
		/// Releases the resources of the view.
		/// </summary>
		/// <param name="disposing">True if managed resources are released.</param>
		protected override void Dispose(bool disposing)
		{
			// components is the designer container; it is disposed before the base view releases
			// its own controls.
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the detection-point grid and a table of one label and one numeric control per
		/// priority, each ranging from 1 to 100, then places the grid spanning three columns from
		/// column 0 and the weights table in column 4 of the base view's tableLayoutPanel1.
		/// </summary>
		private void InitializeComponent()
		{
			dataPTDetectionPoints_ = new EpicsPTDetectionPointsDataGridView();
			tableLayoutWeights_ = new TableLayoutPanel();
			((ISupportInitialize) dataPTDetectionPoints_).BeginInit();
			tableLayoutPanel1.SuspendLayout();
			tableLayoutWeights_.SuspendLayout();
			SuspendLayout();
			// 
			// dataPTDetectionPoints_
			// 
			dataPTDetectionPoints_.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			dataPTDetectionPoints_.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataPTDetectionPoints_.Location = new Point(0, 0);
			dataPTDetectionPoints_.Name = "dataPTDetectionPoints_";
			dataPTDetectionPoints_.TabIndex = 0;
			dataPTDetectionPoints_.SelectionMode = DataGridViewSelectionMode.CellSelect;
			// 
			// tableLayoutWeights_: the weight per priority
			// 
			tableLayoutWeights_.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			tableLayoutWeights_.AutoSize = true;
			tableLayoutWeights_.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutWeights_.ColumnCount = 2;
			tableLayoutWeights_.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			tableLayoutWeights_.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			tableLayoutWeights_.RowCount = numberPriorities;
			for (int i = 0; i < numberPriorities; i++)
			{
				tableLayoutWeights_.RowStyles.Add(new RowStyle(SizeType.AutoSize));

				lblWeights_[i] = new Label();
				lblWeights_[i].Anchor = AnchorStyles.Left;
				lblWeights_[i].AutoSize = true;
				lblWeights_[i].Name = "lblWeights_" + i;

				numWeights_[i] = new NumericUpDown();
				numWeights_[i].Anchor = AnchorStyles.Left;
				numWeights_[i].Minimum = 1;
				numWeights_[i].Maximum = 100;
				numWeights_[i].Name = "numWeights_" + i;
				numWeights_[i].Size = new Size(80, 20);
				numWeights_[i].ValueChanged += numWeights_Changed;

				tableLayoutWeights_.Controls.Add(lblWeights_[i], 0, i);
				tableLayoutWeights_.Controls.Add(numWeights_[i], 1, i);
			}
			tableLayoutWeights_.Name = "tableLayoutWeights_";
			tableLayoutWeights_.TabIndex = 1;
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.Controls.Add(dataPTDetectionPoints_, 0, 0);
			tableLayoutPanel1.SetColumnSpan(dataPTDetectionPoints_, 3);
			tableLayoutPanel1.Controls.Add(tableLayoutWeights_, 4, 0);
			// 
			// EpicsPTDemandView
			// 
			AutoScaleDimensions = new SizeF(6f, 13f);
			Controls.Add(tableLayoutPanel1);
			Name = "EpicsPTDemandView";
			Size = new Size(652, 545);
			((ISupportInitialize) dataPTDetectionPoints_).EndInit();
			tableLayoutWeights_.ResumeLayout(false);
			tableLayoutWeights_.PerformLayout();
			ResumeLayout(false);
			tableLayoutPanel1.ResumeLayout(false);
		}
	}
}
