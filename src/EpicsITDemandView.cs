/*
 * Edits one IT demand through three grids and a few controls: detection points with travel time
 * and counting-detector columns, occupancy detectors, and subtraction detectors, plus weight, lane
 * count and two check boxes. EnterView copies values from the demand into the controls, sizes each
 * grid and runs its redraw-then-fill pair. User edits become commands handed to CommandProcessor,
 * after which the affected grid is refilled from the demand and the demand's validity is reported
 * again. Each redraw builds columns and empty rows, and each fill writes values into those rows by
 * position, so a fill must follow its redraw with matching row counts. LeaveView remembers the
 * selected detection-point row and clears all grid data.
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
	/// View bound to EpicsITDemand objects; it extends the shared demand view with the IT-specific
	/// counting, occupancy and subtraction detector grids.
	/// </summary>
	[TypeRelatedView(typeof(EpicsITDemand))]
	[RequiredPackage(PackageType.Epics)]
	public class EpicsITDemandView : EpicsDemandView
	{
		/// <summary>
		/// Count of leading columns before the counting-detector columns; counting detector number
		/// col goes in column numberFixColumns + col, so with two counting columns they sit at
		/// indexes 3 and 4.
		/// </summary>
		private const int numberFixColumns = 3;
		/// <summary>
		/// Lower row limits used by DeleteButton_DropDownOpened: the counting grid can be cut down
		/// to one row but not below, the optional grids to zero.
		/// </summary>
		private const int minNumberCountingRows = 1;
		private const int minNumberOccupancyRows = 0;
		private const int minNumberSubtractionRows = 0;

		/// <summary>
		/// Value of cell 1 of the first selected detection-point row, saved in LeaveView and
		/// reselected in EnterView; 0 means nothing to restore.
		/// </summary>
		private int lastSelectedObject_;
		private EpicsITDemand currentEpicsITDemand_;
		/// <summary>
		/// Number of counting-detector columns, at least 1; the NumberCountingColumns setter
		/// rejects values of 0 or less.
		/// </summary>
		private int numberCountingColumns_;
		/// <summary>
		/// Row count of the occupancy grid; it can exceed the stored detector count after rows are
		/// added, and the extra rows show 0.
		/// </summary>
		private int numberOccupancyRows_;
		private int numberSubtractionRows_;
		/// <summary>
		/// Handler attached to the delete split button's drop-down in GetAdditionalToolbarItems; it
		/// is set in Initialize.
		/// </summary>
		private EventHandler DeleteButtonDropDownOpened;
		private IContainer components;
		private EpicsITDetectionPointsDataGridView dataITDetectionPoints_;
		private EpicsOccupancyDetectorsDataGridView dataOccupancyDetectors_;
		private EpicsSubtractionDetectorsDataGridView dataSubtractionDetectors_;
		/// <summary>
		/// Placeholder with id 1 used to fill the fixed columns of optional-detector rows, which
		/// have no object of their own; column 3 is overwritten with the detector afterwards.
		/// </summary>
		private BaseObject dummyObject_ = new BaseObject(1);

		public EpicsITDemandView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Scales the three row-header widths, then sets up each grid; the grid setup reads
		/// SignalControl.Detectors to fill the detector combo columns.
		/// </summary>
		public override void Initialize(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, CommandProcessor commandProcessor)
		{
			base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);

			dataITDetectionPoints_.RowHeadersWidth = userConfiguration.GetScaledWidth(41.0f);
			dataOccupancyDetectors_.RowHeadersWidth = userConfiguration.GetScaledWidth(41.0f);
			dataSubtractionDetectors_.RowHeadersWidth = userConfiguration.GetScaledWidth(41.0f);

			InitializeCountingDetectorsDataGrid();
			InitializeOccupancyDetectorsDataGrid();
			InitializeSubtractionDetectorsDataGrid();

			DeleteButtonDropDownOpened += DeleteButton_DropDownOpened;
		}

		public override void EnterView(int id)
		{
			base.EnterView(id);

			// Any other demand type leaves the grids untouched and currentEpicsITDemand_
			// unchanged.
			if ((CurrentEpicsBaseDemand == null) || !(CurrentEpicsBaseDemand is EpicsITDemand))
			{
				return;
			}

			currentEpicsITDemand_ = (EpicsITDemand) CurrentEpicsBaseDemand;

			// NumericUpDown throws when Value is outside Minimum..Maximum; the demand's weight is
			// then reset to 1 directly and shown. Setting Value raises numWeight_Changed, which
			// finds the value equal to the demand's and adds no command.
			try
			{
				numWeight_.Value = currentEpicsITDemand_.Weight;
			}
			catch
			{
				currentEpicsITDemand_.Weight = 1;
				numWeight_.Value = currentEpicsITDemand_.Weight;
			}

			// number lanes
			try
			{
				// numNumberLanes_ accepts 1 to 255, so for example a stored 0 throws here and the
				// demand is reset to 1 lane.
				numNumberLanes_.Value = currentEpicsITDemand_.NumberLanes;
			}
			catch
			{
				currentEpicsITDemand_.NumberLanes = 1;
				numNumberLanes_.Value = currentEpicsITDemand_.NumberLanes;
			}

			// flow profiles
			chkUseFlowProfiles_.Checked = currentEpicsITDemand_.UseFlowProfiles;

			// adapt detection points
			chkAdaptTimeRequirement_.Checked = currentEpicsITDemand_.AdaptTimeRequirement;

			// Counting columns are sized to the widest detection point (at least 1); the optional
			// grids get exactly one row per stored detector.
			numberCountingColumns_ = GetMaxNumberCountingColumns();
			numberOccupancyRows_ = currentEpicsITDemand_.OccupancyDetectors.Count;
			numberSubtractionRows_ = currentEpicsITDemand_.SubtractionDetectors.Count;

			RedrawAndFillCountingDetectorsDataGrid();
			RedrawAndFillOccupancyDetectorsDataGrid();
			RedrawAndFillSubtractionDetectorsDataGrid();

			// Reselects the row remembered by the last LeaveView.
			if (lastSelectedObject_ != 0)
			{
				dataITDetectionPoints_.SelectRowForObject(lastSelectedObject_);
			}
		}

		public override void LeaveView(bool saveConfiguration)
		{
			base.LeaveView(saveConfiguration);

			// Reads the selection before the data is cleared below, since clearing removes all
			// rows.
			if ((dataITDetectionPoints_.SelectedRows != null) && (0 < dataITDetectionPoints_.SelectedRows.Count))
			{
				lastSelectedObject_ = (int) dataITDetectionPoints_.SelectedRows[0].Cells[1].Value;
			}

			// Only the counting grid is wrapped in BeginUpdate/EndUpdate while all three tables
			// are emptied.
			dataITDetectionPoints_.BeginUpdate();
			dataITDetectionPoints_.Data.Clear();
			dataOccupancyDetectors_.Data.Clear();
			dataSubtractionDetectors_.Data.Clear();
			dataITDetectionPoints_.EndUpdate();
		}

		public override void TranslateView()
		{
			base.TranslateView();

			// weight
			toolTip_.SetToolTip(numWeight_, DoBalanceTranslation("Weight of an IT vehicle; default: 1."));
			toolTip_.SetToolTip(numTimeRequirement_, DoBalanceTranslation("Typical time required by an IT vehicle to flow off; default: 2s."));

			// Column headers are relabeled after translation because the travel-time column reuses
			// a column tagged "No".
			RenameCountingColumns();
		}

		/// <summary>
		/// Also runs when EnterView assigns Value, which is why an unchanged value is ignored.
		/// </summary>
		private void numWeight_Changed(Object sender, EventArgs e)
		{
			int value = (int) numWeight_.Value;

			// avoid that empty command object is added when the value did not actually change
			if (value == currentEpicsITDemand_.Weight)
			{
				return;
			}

			ChangeITWeightCommand command = new ChangeITWeightCommand(currentEpicsITDemand_, value);
			CommandProcessor.AddCommand(this, command);
		}

		/// <summary>
		/// Same guard as numWeight_Changed: a value equal to the demand's lane count adds no
		/// command.
		/// </summary>
		private void numNumberLanes_Changed(Object sender, EventArgs e)
		{
			int value = (int) numNumberLanes_.Value;

			// avoid that empty command object is added because the value is reloaded and evaluated after view is left already
			if (value == currentEpicsITDemand_.NumberLanes)
			{
				return;
			}

			ChangeNumberLanesCommand command = new ChangeNumberLanesCommand(currentEpicsITDemand_, value);
			CommandProcessor.AddCommand(this, command);
		}

		/// <summary>
		/// The command is given only the demand, not the check box state, so the state it sets
		/// comes from the command.
		/// </summary>
		private void chkUseFlowProfiles_Click(object sender, EventArgs e)
		{
			ChangeUseFlowProfilesCommand command = new ChangeUseFlowProfilesCommand(currentEpicsITDemand_);
			CommandProcessor.AddCommand(this, command);
		}

		private void chkAdaptTimeRequirement_Click(object sender, EventArgs e)
		{
			ChangeAdaptTimeRequirementCommand command = new ChangeAdaptTimeRequirementCommand(currentEpicsITDemand_);
			CommandProcessor.AddCommand(this, command);
		}

		/// <summary>
		/// Starts from the detection-point grid's items and adds the occupancy and subtraction
		/// items; the item at index 3 is cast to a split button whose drop-down entries 0, 1 and 2
		/// are treated as the counting, occupancy and subtraction deletes in
		/// DeleteButton_DropDownOpened.
		/// </summary>
		public override ICollection<ToolStripItem> GetAdditionalToolbarItems()
		{
			List<ToolStripItem> ids = dataITDetectionPoints_.GetITDemandToolbarItems();
			dataOccupancyDetectors_.AddOptionalDetectorItems(ids, DoBalanceTranslation("occupancy detector"));
			dataSubtractionDetectors_.AddOptionalDetectorItems(ids, DoBalanceTranslation("subtraction detector"));

			((ToolStripSplitButton) ids[3]).DropDownOpened += DeleteButtonDropDownOpened;

			return ids;
		}

		/// <summary>
		/// Setting a new positive value rebuilds the whole counting grid; for example decrementing
		/// from 1 gives 0, which is ignored, so one column always remains.
		/// </summary>
		public int NumberCountingColumns
		{
			get { return numberCountingColumns_; }

			set
			{
				if ((value > 0) && (value != numberCountingColumns_))
				{
					numberCountingColumns_ = value;
					RedrawAndFillCountingDetectorsDataGrid();
				}
			}
		}

		/// <summary>
		/// Read from the grid itself, not from a field, so it reflects the rows currently shown.
		/// </summary>
		public int NumberCountingRows
		{
			get { return dataITDetectionPoints_.RowCount; }
		}

		/// <summary>
		/// Zero is allowed, unlike NumberCountingColumns; any change redraws and refills the
		/// occupancy grid.
		/// </summary>
		public int NumberOccupancyRows
		{
			get { return numberOccupancyRows_; }

			set
			{
				if ((value >= 0) && (value != numberOccupancyRows_))
				{
					numberOccupancyRows_ = value;
					RedrawAndFillOccupancyDetectorsDataGrid();
				}
			}
		}

		/// <summary>
		/// Same rules as NumberOccupancyRows, for the subtraction grid.
		/// </summary>
		public int NumberSubtractionRows
		{
			get { return numberSubtractionRows_; }

			set
			{
				if ((value >= 0) && (value != numberSubtractionRows_))
				{
					numberSubtractionRows_ = value;
					RedrawAndFillSubtractionDetectorsDataGrid();
				}
			}
		}

		/// <summary>
		/// Fills one detection-point row: fixed columns from the base helper, then each counting
		/// detector in order, then 0 in any remaining counting column.
		/// </summary>
		private void FillCountingDetectorsDataRow(DataRow row, EpicsITDetectionPoint epicsITDetectionPoint)
		{
			FillDataRow(row, epicsITDetectionPoint);

			// Travel time is displayed in [s] in data grid, but stored in [ms]
			row[1] = (int) row[1] / 1000;

			int col = 0;

			foreach (int detector in epicsITDetectionPoint.CountingDetectors)
			{
				row[numberFixColumns + col] = detector;
				col++;
			}

			for (int i = col; i < numberCountingColumns_; i++)
			{
				row[numberFixColumns + i] = 0;
			}
		}

		private void FillOptionalDetectorsDataRow(DataRow row, int detector)
		{
			FillDataRow(row, dummyObject_);
			row[3] = detector;
		}

		/// <summary>
		/// Drops every column after the fixed ones, re-adds numberCountingColumns_ detector combo
		/// columns numbered from 1 with the current detector list, then adds one empty row per
		/// detection point so the fill can address rows by position.
		/// </summary>
		private void RedrawCountingDetectorsDataGrid()
		{
			while (dataITDetectionPoints_.Data.Columns.Count > numberFixColumns)
			{
				dataITDetectionPoints_.Data.Columns.RemoveAt(dataITDetectionPoints_.Data.Columns.Count - 1);
			}

			List<BaseObject> detectors = new List<BaseObject>(SignalControl.Detectors);

			for (int i = 1; i <= numberCountingColumns_; i++)
			{
				dataITDetectionPoints_.AddCountingDetectorColumn(i, detectors);
				dataITDetectionPoints_.GetLastColumn().SortMode = DataGridViewColumnSortMode.NotSortable;
			}

			dataITDetectionPoints_.Data.Clear();

			for (var i = 0; i < currentEpicsITDemand_.EpicsDetectionPoints.Count; i++)
			{
				DataRow row = dataITDetectionPoints_.Data.NewRow();
				dataITDetectionPoints_.Data.Rows.Add(row);
			}
		}

		/// <summary>
		/// Row i receives the i-th detection point in the demand's collection order, matching the
		/// rows made by RedrawCountingDetectorsDataGrid.
		/// </summary>
		private void FillCountingDetectorsDataGrid()
		{
			List<EpicsDetectionPoint> epicsITDetectionPoints = new List<EpicsDetectionPoint>(currentEpicsITDemand_.EpicsDetectionPoints);

			var row = 0;

			foreach (EpicsITDetectionPoint epicsITDetectionPoint in epicsITDetectionPoints)
			{
				FillCountingDetectorsDataRow(dataITDetectionPoints_.Data.Rows[row], epicsITDetectionPoint);
				row++;
			}
		}

		/// <summary>
		/// Refreshes the detector combo in column 3 with the current detectors, then rebuilds the
		/// table with numberRows empty rows.
		/// </summary>
		private void RedrawOptionalDetectorsDataGrid(EpicsOptionalDetectorsDataGridView dataGridView, int numberRows)
		{
			List<BaseObject> detectors = new List<BaseObject>(SignalControl.Detectors);
			var ids = (DataGridViewComboBoxColumn) dataGridView.Columns[3];
			dataGridView.AddComboBoxColumnDataSource(ids, detectors);

			dataGridView.Data.Clear();

			for (var i = 0; i < numberRows; i++)
			{
				DataRow row = dataGridView.Data.NewRow();
				dataGridView.Data.Rows.Add(row);
			}
		}

		/// <summary>
		/// Writes the stored detectors first, then 0 into the remaining rows; for example two
		/// stored detectors and numberRows 3 give rows detector, detector, 0. numberRows must be at
		/// least the stored count for the row indexes to exist.
		/// </summary>
		private void FillOptionalDetectorsDataGrid(EpicsOptionalDetectorsDataGridView dataGridView, int numberRows, ICollection<int> optionalDetectors)
		{
			var index = 0;

			foreach (int detector in optionalDetectors)
			{
				FillOptionalDetectorsDataRow(dataGridView.Data.Rows[index], detector);
				index++;
			}

			for (var i = optionalDetectors.Count; i < numberRows; i++)
			{
				FillOptionalDetectorsDataRow(dataGridView.Data.Rows[index], 0);
				index++;
			}
		}

		private void RedrawOccupancyDetectorsDataGrid()
		{
			RedrawOptionalDetectorsDataGrid(dataOccupancyDetectors_, NumberOccupancyRows);
		}

		private void FillOccupancyDetectorsDataGrid()
		{
			FillOptionalDetectorsDataGrid(dataOccupancyDetectors_, NumberOccupancyRows, currentEpicsITDemand_.OccupancyDetectors);
		}

		private void RedrawSubtractionDetectorsDataGrid()
		{
			RedrawOptionalDetectorsDataGrid(dataSubtractionDetectors_, NumberSubtractionRows);
		}

		private void FillSubtractionDetectorsDataGrid()
		{
			FillOptionalDetectorsDataGrid(dataSubtractionDetectors_, NumberSubtractionRows, currentEpicsITDemand_.SubtractionDetectors);
		}

		/// <summary>
		/// Columns tagged "No" are shown as travel time; dataITDetectionPoints_ObjectHasChanged
		/// reads that column through GetId and multiplies by 1000.
		/// </summary>
		private void RenameCountingColumns()
		{
			foreach (DataGridViewColumn column in dataITDetectionPoints_.Columns)
			{
				if ((column.Tag != null) && (column.Tag.ToString() == "No"))
				{
					column.HeaderText = DoBalanceTranslation("Travel time");
					column.ToolTipText = DoBalanceTranslation("Travel time from detection point to stop line [s]");
				}
			}
		}

		/// <summary>
		/// The counting grid keeps its id column, which holds travel time, and hides only the name.
		/// </summary>
		private void HideCountingColumns()
		{
			HideNameColumn(dataITDetectionPoints_);
		}

		/// <summary>
		/// Only detector column 3 stays visible in the optional grids; id and name are hidden.
		/// </summary>
		private void HideOccupancyColumns()
		{
			HideIdColumn(dataOccupancyDetectors_);
			HideNameColumn(dataOccupancyDetectors_);
		}

		private void HideSubtractionColumns()
		{
			HideIdColumn(dataSubtractionDetectors_);
			HideNameColumn(dataSubtractionDetectors_);
		}

		/// <summary>
		/// Subscribes every detection-point grid event this view handles; creation, copy, id
		/// validation and removal are forwarded to the base detection-point handlers.
		/// </summary>
		private void InitializeCountingDetectorsDataGrid()
		{
			dataITDetectionPoints_.AllowEditingObjects = false;

			HideCountingColumns();

			dataITDetectionPoints_.CreatingObject += dataITDetectionPoints_CreatingObject;
			dataITDetectionPoints_.ObjectCreated += dataITDetectionPoints_ObjectCreated;
			dataITDetectionPoints_.ObjectHasChanged += dataITDetectionPoints_ObjectHasChanged;
			dataITDetectionPoints_.ObjectRemoved += dataITDetectionPoints_ObjectRemoved;
			dataITDetectionPoints_.ValidatingObjectId += dataITDetectionPoints_ValidatingObjectId;
			dataITDetectionPoints_.CreatingOrCopyingObject += dataITDetectionPoints_CreatingOrCopyingObject;
			dataITDetectionPoints_.ObjectCopied += dataITDetectionPoints_ObjectCopied;
			dataITDetectionPoints_.AddCountingColumn += dataITDetectionPoints_AddCountingColumn;
			dataITDetectionPoints_.DeleteCountingColumn += dataITDetectionPoints_DeleteCountingColumn;
			dataITDetectionPoints_.ContextMenuOpened += dataITDetectionPoints_ContextMenuOpened;
		}

		/// <summary>
		/// Disallows duplicating and editing, hides id and name, adds a sortable detector combo
		/// column at index 3, and wires add, change and remove.
		/// </summary>
		private void InitializeOccupancyDetectorsDataGrid()
		{
			dataOccupancyDetectors_.AllowDuplicatingObjects = false;
			dataOccupancyDetectors_.AllowEditingObjects = false;

			HideOccupancyColumns();

			List<BaseObject> detectors = new List<BaseObject>(SignalControl.Detectors);
			dataOccupancyDetectors_.AddOccupancyDetectorColumn(detectors);
			dataOccupancyDetectors_.Columns[3].SortMode = DataGridViewColumnSortMode.Automatic; ;

			dataOccupancyDetectors_.CreatingObject += dataOccupancyDetectors_OccupancyDetectorAdded;
			dataOccupancyDetectors_.ObjectHasChanged += dataOccupancyDetectors_ObjectHasChanged;
			dataOccupancyDetectors_.DetectorRemoved += dataOccupancyDetectors_OccupancyDetectorRemoved;
		}

		private void InitializeSubtractionDetectorsDataGrid()
		{
			dataSubtractionDetectors_.AllowDuplicatingObjects = false;
			dataSubtractionDetectors_.AllowEditingObjects = false;

			HideSubtractionColumns();

			List<BaseObject> detectors = new List<BaseObject>(SignalControl.Detectors);
			dataSubtractionDetectors_.AddSubtractionDetectorColumn(detectors);
			dataSubtractionDetectors_.Columns[3].SortMode = DataGridViewColumnSortMode.Automatic; ;

			dataSubtractionDetectors_.CreatingObject += dataSubtractionDetectors_SubtractionDetectorAdded;
			dataSubtractionDetectors_.ObjectHasChanged += dataSubtractionDetectors_ObjectHasChanged;
			dataSubtractionDetectors_.DetectorRemoved += dataSubtractionDetectors_SubtractionDetectorRemoved;
		}

		/// <summary>
		/// The validation result is not used here; GetIsValid calls the same method when validity
		/// is reported.
		/// </summary>
		private void RedrawAndFillCountingDetectorsDataGrid()
		{
			dataITDetectionPoints_.BeginUpdate();
			RedrawCountingDetectorsDataGrid();
			FillCountingDetectorsDataGrid();
			dataITDetectionPoints_.EndUpdate();

			dataITDetectionPoints_.ValidateDetectionPointsGrid(SignalControl, currentEpicsITDemand_);
		}

		private void RedrawAndFillOccupancyDetectorsDataGrid()
		{
			dataOccupancyDetectors_.BeginUpdate();
			RedrawOccupancyDetectorsDataGrid();
			FillOccupancyDetectorsDataGrid();
			dataOccupancyDetectors_.EndUpdate();

			dataOccupancyDetectors_.ValidateOccupancyDetectorsGrid(currentEpicsITDemand_);
		}

		private void RedrawAndFillSubtractionDetectorsDataGrid()
		{
			dataSubtractionDetectors_.BeginUpdate();
			RedrawSubtractionDetectorsDataGrid();
			FillSubtractionDetectorsDataGrid();
			dataSubtractionDetectors_.EndUpdate();

			dataSubtractionDetectors_.ValidateSubtractionDetectorsGrid(currentEpicsITDemand_);
		}

		/// <summary>
		/// Returns 1 when there are no detection points or none has more than one counting
		/// detector.
		/// </summary>
		private int GetMaxNumberCountingColumns()
		{
			List<EpicsDetectionPoint> epicsITDetectionPoints = new List<EpicsDetectionPoint>(currentEpicsITDemand_.EpicsDetectionPoints);
			int maxNumberCountingColumns = 1;

			foreach (EpicsITDetectionPoint epicsITDetectionPoint in epicsITDetectionPoints)
			{
				if (epicsITDetectionPoint.CountingDetectors.Count > maxNumberCountingColumns)
				{
					maxNumberCountingColumns = epicsITDetectionPoint.CountingDetectors.Count;
				}
			}

			return maxNumberCountingColumns;
		}

		/// <summary>
		/// Each check is stored in a local before combining, so all four validations run even after
		/// one fails.
		/// </summary>
		private bool GetIsValid()
		{
			bool areCountingValuesValid = dataITDetectionPoints_.ValidateDetectionPointsGrid(SignalControl, currentEpicsITDemand_);
			bool areOccupancyValuesValid = dataOccupancyDetectors_.ValidateOccupancyDetectorsGrid(currentEpicsITDemand_);
			bool areSubtractionValuesValid = dataSubtractionDetectors_.ValidateSubtractionDetectorsGrid(currentEpicsITDemand_);
			bool areSignalgroupsValid = currentEpicsITDemand_.ValidateSignalgroups(SignalControl);

			return areCountingValuesValid && areOccupancyValuesValid && areSubtractionValuesValid && areSignalgroupsValid;
		}

		/// <summary>
		/// Validity is reported against the demand's type and id.
		/// </summary>
		protected override void SetValidityOfDemand()
		{
			SetValidityOfItem(typeof(EpicsITDemand), currentEpicsITDemand_.Id, GetIsValid());
		}

		private void dataITDetectionPoints_CreatingObject(object sender, CreateObjectEventArgs<EpicsDetectionPoint> e, int travelTime)
		{
			dataDetectionPoints_CreatingObject(sender, e, travelTime);
		}

		/// <summary>
		/// The new object's row is taken as the last data row, then filled and validity updated.
		/// </summary>
		private void dataITDetectionPoints_ObjectCreated(object sender, ObjectRowEventArgs<EpicsDetectionPoint> e)
		{
			DataRow row = dataITDetectionPoints_.Data.Rows[dataITDetectionPoints_.Data.Rows.Count - 1];
			FillCountingDetectorsDataRow(row, (EpicsITDetectionPoint) e.Object);
			SetValidityOfDemand();
		}

		private void dataITDetectionPoints_ObjectRemoved(object sender, ObjectRowEventArgs<EpicsDetectionPoint> e)
		{
			dataDetectionPoints_ObjectRemoved(sender, e);
			SetValidityOfDemand();
		}

		/// <summary>
		/// Travel times are compared in milliseconds; only when equal are the counting detector
		/// lists compared through DetectorsChanged.
		/// </summary>
		private bool DetectionPointChanged(int newTravelTime, List<int> newCountingDetectors, EpicsITDetectionPoint epicsITDetectionPoint)
		{
			if (newTravelTime != epicsITDetectionPoint.TravelTime)
			{
				return true;
			}

			List<int> countingDetectors = new List<int>(epicsITDetectionPoint.CountingDetectors);

			return DetectorsChanged(newCountingDetectors, countingDetectors);
		}

		/// <summary>
		/// Reads the edited row, builds the new detection point, adds a command only if it differs
		/// from the stored one, and always refills the grid from the demand.
		/// </summary>
		private void dataITDetectionPoints_ObjectHasChanged(object sender, ObjectRowEventArgs<EpicsDetectionPoint> e)
		{
			DataGridViewRow dataGridViewRow = dataITDetectionPoints_.Rows[e.RowIndex];

			// The id column holds seconds, so 3 becomes 3000 ms.
			var newTravelTime = GetId(dataGridViewRow) * 1000;
			var newName = GetName(dataGridViewRow);

			// Zero cells are skipped and repeats collapse, so counting cells 5, 0, 5, 7 yield the
			// detectors 5 and 7.
			HashSet<int> countingDetectorsSet = new HashSet<int>();

			for (var col = 0; col < numberCountingColumns_; col++)
			{
				var countingDetector = (int) dataGridViewRow.Cells[numberFixColumns + col].Value;

				if (countingDetector > 0)
				{
					countingDetectorsSet.Add(countingDetector);
				}
			}

			EpicsITDetectionPoint epicsITDetectionPoint = (EpicsITDetectionPoint) e.Object;
			List<int> list = new List<int>(countingDetectorsSet);

			var detectionPointChanged = DetectionPointChanged(newTravelTime, list, epicsITDetectionPoint);

			if (detectionPointChanged)
			{
				// The point's current travel time is passed along with the new travel time, name
				// and detectors; a change of name alone does not count as a change.
				ChangeEpicsITDetectionPointCommand command = new ChangeEpicsITDetectionPointCommand(currentEpicsITDemand_, epicsITDetectionPoint.TravelTime, newTravelTime, newName, list);
				CommandProcessor.AddCommand(this, command);
			}

			FillCountingDetectorsDataGrid();

			if (detectionPointChanged)
			{
				SetValidityOfDemand();
			}
		}

		private void dataITDetectionPoints_ValidatingObjectId(object sender, ObjectIdValidatingEventArgs<EpicsDetectionPoint> e)
		{
			dataDetectionPoints_ValidatingObjectId(sender, e);
		}

		private void dataITDetectionPoints_CreatingOrCopyingObject(object sender, GetIdEventArgs e)
		{
			dataDetectionPoints_CreatingOrCopyingObject(sender, e);
		}

		/// <summary>
		/// After the base copy handling, the copy's row is taken as the last data row and filled
		/// with its counting detectors.
		/// </summary>
		private void dataITDetectionPoints_ObjectCopied(object sender, CopyObjectRowEventArgs<EpicsDetectionPoint> e)
		{
			dataDetectionPoints_ObjectCopied(sender, e);
			DataRow row = dataITDetectionPoints_.Data.Rows[dataITDetectionPoints_.Data.Rows.Count - 1];
			FillCountingDetectorsDataRow(row, (EpicsITDetectionPoint) e.CopiedObject);
			SetValidityOfDemand();
		}

		/// <summary>
		/// Goes through the property, so the grid is rebuilt with one more column.
		/// </summary>
		private void dataITDetectionPoints_AddCountingColumn(object sender, EventArgs e)
		{
			NumberCountingColumns++;
		}

		/// <summary>
		/// Through the property a drop to 0 is ignored, keeping at least one column.
		/// </summary>
		private void dataITDetectionPoints_DeleteCountingColumn(object sender, EventArgs e)
		{
			NumberCountingColumns--;
		}

		/// <summary>
		/// Item 3 of the context menu is treated as remove; it stays enabled only if it already was
		/// and more than one row exists.
		/// </summary>
		private void dataITDetectionPoints_ContextMenuOpened(object sender, EventArgs e)
		{
			ContextMenuStrip contextMenuStrip = (ContextMenuStrip) sender;

			if (contextMenuStrip.Items.Count > 3)
			{
				ToolStripMenuItem removeMenuItem = (ToolStripMenuItem) contextMenuStrip.Items[3];
				removeMenuItem.Enabled = removeMenuItem.Enabled && (NumberCountingRows > 1);
			}
		}

		/// <summary>
		/// Only an empty row (detector 0) is added; the demand changes when a detector is then
		/// chosen and dataOccupancyDetectors_ObjectHasChanged runs.
		/// </summary>
		private void dataOccupancyDetectors_OccupancyDetectorAdded(object sender, CreateObjectEventArgs<BaseObject> e, int id)
		{
			NumberOccupancyRows++;
		}

		/// <summary>
		/// Queues the removal for the detector id, reports validity, then shrinks the row count,
		/// which redraws and refills from the demand.
		/// </summary>
		private void dataOccupancyDetectors_OccupancyDetectorRemoved(object sender, ObjectIndexEventArgs e)
		{
			RemoveEpicsOccupancyDetectorCommand command = new RemoveEpicsOccupancyDetectorCommand(currentEpicsITDemand_, e.Id);
			CommandProcessor.AddCommand(this, command);
			SetValidityOfDemand();

			NumberOccupancyRows--;
		}

		/// <summary>
		/// Collects the nonzero detectors of all rows without repeats; for example rows 4, 4, 9
		/// give 4 and 9, and with the row count still 3 the refill shows a 0 in the third row if
		/// the demand then holds two detectors.
		/// </summary>
		private void dataOccupancyDetectors_ObjectHasChanged(object sender, ObjectRowEventArgs<BaseObject> e)
		{
			HashSet<int> detectorsSet = new HashSet<int>();

			foreach (DataGridViewRow row in dataOccupancyDetectors_.Rows)
			{
				var detector = (int) row.Cells[3].Value;

				if (detector > 0)
				{
					detectorsSet.Add(detector);
				}
			}

			List<int> detectors = new List<int>(detectorsSet);
			List<int> storedDetectors = new List<int>(currentEpicsITDemand_.OccupancyDetectors);

			if (DetectorsChanged(detectors, storedDetectors))
			{
				ChangeEpicsOccupancyDetectorsCommand command = new ChangeEpicsOccupancyDetectorsCommand(currentEpicsITDemand_, detectors);
				CommandProcessor.AddCommand(this, command);
				SetValidityOfDemand();
			}

			FillOccupancyDetectorsDataGrid();
		}

		/// <summary>
		/// Adds an empty subtraction row with detector 0.
		/// </summary>
		private void dataSubtractionDetectors_SubtractionDetectorAdded(object sender, CreateObjectEventArgs<BaseObject> e, int id)
		{
			NumberSubtractionRows++;
		}

		/// <summary>
		/// Queues the removal for the detector id, reports validity, then shrinks the row count,
		/// which redraws the grid.
		/// </summary>
		private void dataSubtractionDetectors_SubtractionDetectorRemoved(object sender, ObjectIndexEventArgs e)
		{
			RemoveEpicsSubtractionDetectorCommand command = new RemoveEpicsSubtractionDetectorCommand(currentEpicsITDemand_, e.Id);
			CommandProcessor.AddCommand(this, command);
			SetValidityOfDemand();

			NumberSubtractionRows--;
		}

		/// <summary>
		/// Same collection and comparison as the occupancy handler, applied to the subtraction
		/// detectors.
		/// </summary>
		private void dataSubtractionDetectors_ObjectHasChanged(object sender, ObjectRowEventArgs<BaseObject> e)
		{
			HashSet<int> detectorsSet = new HashSet<int>();

			foreach (DataGridViewRow row in dataSubtractionDetectors_.Rows)
			{
				var detector = (int) row.Cells[3].Value;

				if (detector > 0)
				{
					detectorsSet.Add(detector);
				}
			}

			List<int> detectors = new List<int>(detectorsSet);
			List<int> storedDetectors = new List<int>(currentEpicsITDemand_.SubtractionDetectors);

			if (DetectorsChanged(detectors, storedDetectors))
			{
				ChangeEpicsSubtractionDetectorsCommand command = new ChangeEpicsSubtractionDetectorsCommand(currentEpicsITDemand_, detectors);
				CommandProcessor.AddCommand(this, command);
				SetValidityOfDemand();
			}

			FillSubtractionDetectorsDataGrid();
		}

		/// <summary>
		/// Each delete entry is enabled only while its grid has more rows than its minimum and a
		/// cell is selected; a counting grid with one row cannot lose it.
		/// </summary>
		private void DeleteButton_DropDownOpened(object sender, EventArgs e)
		{
			ToolStripSplitButton deleteButton = (ToolStripSplitButton)sender;

			if (deleteButton.DropDown.Items.Count > 0)
			{
				deleteButton.DropDown.Items[0].Enabled = (NumberCountingRows > minNumberCountingRows) && (dataITDetectionPoints_.SelectedCells.Count > 0);
				deleteButton.DropDown.Items[1].Enabled = (NumberOccupancyRows > minNumberOccupancyRows) && (dataOccupancyDetectors_.SelectedCells.Count > 0);
				deleteButton.DropDown.Items[2].Enabled = (NumberSubtractionRows > minNumberSubtractionRows) && (dataSubtractionDetectors_.SelectedCells.Count > 0);
			}
		}

		/// <summary>
		/// Releases the designer container when disposing, then lets the base class clean up.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the three grids, places them in tableLayoutPanel1 columns 0, 2 and 4, limits
		/// lanes to 1..255 and wires the control handlers, between paired BeginInit/EndInit and
		/// layout suspend and resume calls.
		/// </summary>
		private void InitializeComponent()
		{
			dataITDetectionPoints_ = new EpicsITDetectionPointsDataGridView();
			dataOccupancyDetectors_ = new EpicsOccupancyDetectorsDataGridView();
			dataSubtractionDetectors_ = new EpicsSubtractionDetectorsDataGridView();
			((ISupportInitialize) dataITDetectionPoints_).BeginInit();
			((ISupportInitialize) dataOccupancyDetectors_).BeginInit();
			((ISupportInitialize) dataSubtractionDetectors_).BeginInit();
			tableLayoutPanel1.SuspendLayout();
			SuspendLayout();
			// 
			// dataITDetectionPoints_
			// 
			dataITDetectionPoints_.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			dataITDetectionPoints_.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataITDetectionPoints_.Location = new Point(0, 0);
			dataITDetectionPoints_.Name = "dataITDetectionPoints_";
			dataITDetectionPoints_.TabIndex = 0;
			dataITDetectionPoints_.SelectionMode = DataGridViewSelectionMode.CellSelect;
			// 
			// dataOccupancyDetectors_
			// 
			dataOccupancyDetectors_.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			dataOccupancyDetectors_.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataOccupancyDetectors_.Location = new Point(0, 0);
			dataOccupancyDetectors_.Name = "dataOccupancyDetectors_";
			dataOccupancyDetectors_.TabIndex = 1;
			// 
			// dataSubtractionDetectors_
			// 
			dataSubtractionDetectors_.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			dataSubtractionDetectors_.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataSubtractionDetectors_.Location = new Point(0, 0);
			dataSubtractionDetectors_.Name = "dataSubtractionDetectors_";
			dataSubtractionDetectors_.TabIndex = 2;
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.Controls.Add(dataITDetectionPoints_, 0, 0);
			tableLayoutPanel1.Controls.Add(dataOccupancyDetectors_, 2, 0);
			tableLayoutPanel1.Controls.Add(dataSubtractionDetectors_, 4, 0);
			// 
			// numWeight_
			// 
			numWeight_.ValueChanged += numWeight_Changed;
			// 
			// numNumberLanes_
			// 
			numNumberLanes_.Minimum = 1;
			numNumberLanes_.Maximum = 255;
			numNumberLanes_.ValueChanged += numNumberLanes_Changed;
			// 
			// chkUseFlowProfiles_
			// 
			chkUseFlowProfiles_.Click += chkUseFlowProfiles_Click;
			// 
			// chkAdaptTimeRequirement_
			// 
			chkAdaptTimeRequirement_.Click += chkAdaptTimeRequirement_Click;
			// 
			// EpicsITDemandView
			// 
			AutoScaleDimensions = new SizeF(6f, 13f);
			Controls.Add(tableLayoutPanel1);
			Name = "EpicsITDemandView";
			Size = new Size(652, 545);
			((ISupportInitialize) dataITDetectionPoints_).EndInit();
			((ISupportInitialize) dataOccupancyDetectors_).EndInit();
			((ISupportInitialize) dataSubtractionDetectors_).EndInit();
			ResumeLayout(false);
			tableLayoutPanel1.ResumeLayout(false);
		}
	}
}
