using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;


namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// An EpicsPedDemandView is a <see cref="UserControl"/>-derived class, providing a user interface for modifying the
    /// properties of <see cref="EpicsPedDemand"/>s.
    /// </summary>
    [TypeRelatedView(typeof(EpicsPedDemand))]
    [RequiredPackage(PackageType.Epics)]
    public partial class EpicsPedDemandView : EpicsDemandView
    {
        /// <summary>
        /// Number of leading fixed columns. The detector column sits at this index.
        /// </summary>
        private const int numberFixColumns = 3;
        /// <summary>
        /// Lower bound for the row count; the delete button and the delete menu entry are disabled
        /// at this count.
        /// </summary>
        private const int minNumberPedestrianRows = 1;
        /// <summary>
        /// 0 means no row to reselect on the next EnterView.
        /// </summary>
        private int lastSelectedObject_;
        private EpicsPedDemand currentEpicsPedDemand_;
        private ToolStripButton deleteButton_;
        private int numberPedestrianRows_;
        /// <summary>
        /// Fills the fixed columns of every row, since the rows stand for detector ids and not for
        /// objects of their own.
        /// </summary>
        private BaseObject dummyObject_ = new BaseObject(1);

        /// <summary>
        /// Constructs an <see cref="EpicsPedDemandView" />.
        /// </summary>
        public EpicsPedDemandView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Initializes this view, and assigns all shared properties to their corresponding parameters.
        /// This view has to be initialized before it can be used. <br />
        /// This method should only be called by a <see cref="VisigViewContainer" />.
        /// </summary>
        /// <param name="signalControl">The <see cref="SignalControl" /> to be edited.</param>
        /// <param name="configuration">The <see cref="Configuration" /> of the <paramref name="signalControl" />.</param>
        /// <param name="userConfiguration">The <see cref="UserConfiguration" /> of the <paramref name="signalControl" />.</param>
        /// <param name="commandProcessor">A reference to the main <see cref="CommandProcessor" />.</param>
        public override void Initialize(SignalControl signalControl, Configuration configuration,
                                        UserConfiguration userConfiguration, CommandProcessor commandProcessor)
        {
            base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);

            // Adapt to DPI setting in Windows dialog
            dataPedestrianDetectors_.RowHeadersWidth = userConfiguration.GetScaledWidth(41);

            HideControls();
            // Runs after base.Initialize, because it reads SignalControl.Detectors.
            InitializePedestrianDetectorsDataGrid();
        }
        /// <summary>
        /// Notifies this <see cref="IVissigView" /> that it is will be displayed.
        /// </summary>
        /// <param name="id">The id of the <see cref="Signal" /> to be displayed.</param>
        public override void EnterView(int id)
        {
            base.EnterView(id);
            // For a demand of another type the view returns and keeps the previous
            // currentEpicsPedDemand_.
            if (CurrentEpicsBaseDemand != null && CurrentEpicsBaseDemand is EpicsPedDemand)
            {
                currentEpicsPedDemand_ = (EpicsPedDemand)CurrentEpicsBaseDemand;
            }
            else
            {
                return;
            }

            // Assigning a value outside the control's Minimum..Maximum range throws
            // ArgumentOutOfRangeException.
            try
            {
                numWeight_.Value = (decimal)currentEpicsPedDemand_.Weight;
            }
            catch (Exception)
            {
                // old config files have not got a weight therefore set default 5, very importand to do that,
                // when you delete a signalgroup, the numWeight_ will not update his value after deliting the group from config-file
                currentEpicsPedDemand_.Weight = 5;
                // Here the model is changed directly, not through a command.
                numWeight_.Value = (decimal)currentEpicsPedDemand_.Weight;
            }

            // An empty detector list still gets one blank row, so the user has a row to pick from:
            // 0 detectors give 1 row, 3 detectors give 3 rows.
            numberPedestrianRows_ = Math.Max(currentEpicsPedDemand_.PedestrianDetectors.Count,
                                             minNumberPedestrianRows);

            RedrawAndFillPedestrianDetectorsDataGrid();

            // reselct the object after tabchange
            if (lastSelectedObject_ != 0)
            {
                dataPedestrianDetectors_.SelectRowForObject(lastSelectedObject_);
            }
        }
        /// <summary>
        /// Notifies this <see cref="IVissigView" /> that it is going to be hidden.
        /// </summary>
        /// <param name="saveConfiguration"><c>true</c> if the <see cref="SignalControl" /> should be saved.</param>
        public override void LeaveView(bool saveConfiguration)
        {
            base.LeaveView(saveConfiguration);

            // we need this in EnterView to reselect the Object after tabchange
            if (dataPedestrianDetectors_.SelectedRows != null && dataPedestrianDetectors_.SelectedRows.Count > 0)
            {
                // Cell 1 holds the row's object id. A value of 0 in lastSelectedObject_ means
                // there is nothing to reselect.
                lastSelectedObject_ = (int)dataPedestrianDetectors_.SelectedRows[0].Cells[1].Value;
            }

            // The grid data is dropped on leaving and rebuilt by EnterView.
            dataPedestrianDetectors_.BeginUpdate();
            dataPedestrianDetectors_.Data.Clear();
            dataPedestrianDetectors_.EndUpdate();
        }
        /// <inheritdoc />
        public override void TranslateView()
        {
            base.TranslateView();
            toolTip_.SetToolTip(numWeight_, DoBalanceTranslation("Weight of a pedestrian demand ('pushing the button'); default: 5."));
        }
        //=========================================Events=========================================
        /// <summary>
        /// Verification and implementation of change in the value of numWeight_.
        /// </summary>
        /// <param name="sender">The <see cref="NumericUpDown" /> whose value has changed.</param>
        /// <param name="e">The <see cref="EventArgs" /> of this event.</param>
        private void numWeight_Changed(object sender, EventArgs e)
        {
            // The cast truncates the decimal value toward zero.
            int newWeight = (int)numWeight_.Value;

            // Assigning numWeight_.Value in EnterView raises ValueChanged. This check keeps that
            // from issuing a command when the control already matches the model.
            if (newWeight == currentEpicsPedDemand_.Weight)
            {
                return;
            }

            ChangePedWeightCommand command = new ChangePedWeightCommand(currentEpicsPedDemand_, newWeight);
            CommandProcessor.AddCommand(this, command);
        }
        //==========================================================================================
        /// <summary>
        /// Implementation of delete row in the toolbar and binding, add row to the toolbar and binding
        /// </summary>
        public override ICollection<ToolStripItem> GetAdditionalToolbarItems()
        {
            List<ToolStripItem> items =
                new List<ToolStripItem>(dataPedestrianDetectors_.GetPedestrianToolbarItems());

            // Depends on the delete button being at index 3 of the list returned by
            // GetPedestrianToolbarItems.
            deleteButton_ = (ToolStripButton)items[3];
            deleteButton_.Enabled = numberPedestrianRows_ > minNumberPedestrianRows;
            return items;
        }
        //=========================================Properties=========================================
        /// <summary>
        /// Gets or sets the number of rows in the pedestrian detector table.
        /// </summary>
        public int NumberPedestrianRows
        {
            get
            {
                return numberPedestrianRows_;
            }
            set
            {
                // Negative or unchanged values are ignored. deleteButton_ is assigned in
                // GetAdditionalToolbarItems, which must have run before a change reaches here.
                if (value >= 0 && value != numberPedestrianRows_)
                {
                    numberPedestrianRows_ = value;
                    // Deleting is disabled at the minimum row count, so the table never drops
                    // below one row.
                    deleteButton_.Enabled = numberPedestrianRows_ > minNumberPedestrianRows;
                    RedrawAndFillPedestrianDetectorsDataGrid();
                }
            }
        }
        /// <summary>
        /// Fills a single row in the pedestrian detector table.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="detector">The pedestrian detector.</param>
        private void FillPedestrianDetectorsDataRow(DataRow row, int detector)
        {
            FillDataRow(row, dummyObject_);
            // 0 leaves the detector combo box empty.
            row[numberFixColumns] = detector;
        }
        /// <summary>
        /// Redraws the pedestrian detector grid.
        /// </summary>
        private void RedrawPedestrianDetectorsDataGrid()
        {
            List<BaseObject> dets = new List<BaseObject>(SignalControl.Detectors);
            // The combo source is rebuilt from SignalControl.Detectors on every redraw, so the
            // list follows changes made elsewhere.
            var dummyColumn = (DataGridViewComboBoxColumn)dataPedestrianDetectors_.Columns[numberFixColumns];

            // NumberFixColumns = 3
            dataPedestrianDetectors_.AddComboBoxColumnDataSource(dummyColumn, dets);

            // add the right number of rows
            dataPedestrianDetectors_.Data.Clear();
            // The rows are created blank. FillPedestrianDetectorsDataGrid must follow to put
            // values in them.
            for (int i = 0; i < numberPedestrianRows_; i++)
            {
                DataRow row = dataPedestrianDetectors_.Data.NewRow();
                dataPedestrianDetectors_.Data.Rows.Add(row);
            }
        }
        /// <summary>
        /// Fills the pedestrian detector table.
        /// </summary>
        private void FillPedestrianDetectorsDataGrid()
        {
            int i = 0;
            foreach (int detector in currentEpicsPedDemand_.PedestrianDetectors)
            {
                FillPedestrianDetectorsDataRow(dataPedestrianDetectors_.Data.Rows[i], detector);
                i++;
            }
            // Pads the rows beyond the model's detectors with 0. With 2 detectors and 4 rows, rows
            // 2 and 3 become empty. This relies on RedrawPedestrianDetectorsDataGrid having
            // created numberPedestrianRows_ rows.
            for (int j = currentEpicsPedDemand_.PedestrianDetectors.Count; j < numberPedestrianRows_; j++)
            {
                FillPedestrianDetectorsDataRow(dataPedestrianDetectors_.Data.Rows[i], 0);
                i++;
            }
        }
        /// <summary>
        /// Hides the id and name columns of the pedestrian detector table.
        /// </summary>
        private void HidePedestrianColumns()
        {
            HideIdColumn(dataPedestrianDetectors_);
            HideNameColumn(dataPedestrianDetectors_);
        }
        /// <summary>
        /// Hides the configuration controls.
        /// </summary>
        private void HideControls()
        {
            lblNumberLanes_.Visible = false;
            numNumberLanes_.Visible = false;
            lblHelpSignalGroup_.Visible = false;
            cmbHelpSignalGroup_.Visible = false;
            lblCompetingSignalGroup_.Visible = false;
            cmbCompetingSignalGroup_.Visible = false;
            lblMaximumSpeed_.Visible = false;
            numMaximumSpeed_.Visible = false;
            lblTimeRequirement_.Visible = false;
            numTimeRequirement_.Visible = false;
            chkUseFlowProfiles_.Visible = false;
            chkAdaptTimeRequirement_.Visible = false;
        }
        /// <summary>
        /// Initializes the pedestrian detector table.
        /// </summary>
        private void InitializePedestrianDetectorsDataGrid()
        {
            // Rows stand for detector ids only, so duplicating and editing objects is turned off.
            dataPedestrianDetectors_.AllowDuplicatingObjects = false;
            dataPedestrianDetectors_.AllowEditingObjects = false;

            HidePedestrianColumns();

            List<BaseObject> dets = new List<BaseObject>(SignalControl.Detectors);
            dataPedestrianDetectors_.AddPedestrianDetectorColumn(dets);
            dataPedestrianDetectors_.Columns[numberFixColumns].SortMode = DataGridViewColumnSortMode.Automatic;

            // Adding events
            dataPedestrianDetectors_.CreatingObject += dataPedestrianDetectors_PedestrianDetectorAdded;
            dataPedestrianDetectors_.ObjectHasChanged += dataPedestrianDetectors_ObjectHasChanged;
            dataPedestrianDetectors_.DetectorRemoved += dataPedestrianDetectors_PedestrianDetectorRemoved;
            dataPedestrianDetectors_.ContextMenuOpened += dataPedestrianDetectors_ContextMenuOpened;
        }
        /// <summary>
        /// Checks the validity and sets the validity of the signal.
        /// </summary>
        protected override void SetValidityOfDemand()
        {
            // The validity is stored under this demand's id, using the result of the grid check.
            SetValidityOfItem(typeof(EpicsPedDemand), currentEpicsPedDemand_.Id,
                              dataPedestrianDetectors_.ValidatePedestrianDetectorsGrid(currentEpicsPedDemand_));
        }
        //======================================== Begin.Update ===========================================
        /// <summary>
        /// Redraws the and fills pedestrian detector data grid.
        /// </summary>
        private void RedrawAndFillPedestrianDetectorsDataGrid()
        {
            dataPedestrianDetectors_.BeginUpdate();
            RedrawPedestrianDetectorsDataGrid();
            FillPedestrianDetectorsDataGrid();
            dataPedestrianDetectors_.EndUpdate();
            dataPedestrianDetectors_.ValidatePedestrianDetectorsGrid(currentEpicsPedDemand_);
        }
        //======================================= End.Update =============================================
        //=========================================Events=========================================
        // Handling of all Events of the Datagrid in Vissig, back and forth to Epics Dialog Commands
        /// <summary>
        /// Implementation of the add pedestrian DetectorCommand to the ListHolder.
        /// </summary>
        /// <param name="sender">PedestrianDetectorGrid.</param>
        /// <param name="e">Empty.</param>
        /// <param name="id">MaximumItemId.</param>
        private void dataPedestrianDetectors_PedestrianDetectorAdded(object sender, CreateObjectEventArgs<BaseObject> e, int id)
        {
            // Adding only grows the table. The model gains a detector once a value is picked in
            // the new row, through ObjectHasChanged.
            NumberPedestrianRows++;
        }
        /// <summary>
        /// Implementation of the remove pedestrian DetectorCommand to the ListHolder.
        /// </summary>
        /// <param name="sender">PedestrianDetectorGrid.</param>
        /// <param name="e">contains the id of the pedestrian detector to be deleted.</param>
        private void dataPedestrianDetectors_PedestrianDetectorRemoved(object sender, ObjectIndexEventArgs e)
        {
            // The detector is removed before the row count shrinks. The setter below redraws and
            // refills from PedestrianDetectors, which must never hold more entries than there are
            // rows.
            var command = new RemoveEpicsPedestrianDetectorCommand(currentEpicsPedDemand_, e.Id);
            CommandProcessor.AddCommand(this, command);

            SetValidityOfDemand();

            NumberPedestrianRows--;
        }
        /// <summary>
        /// Implementation of the change pedestrian DetectorCommand  to the ListHolder.
        /// </summary>
        /// <param name="sender">PedestrianDetectorGrid.</param>
        /// <param name="e">Empty.</param>
        private void dataPedestrianDetectors_ObjectHasChanged(object sender, ObjectRowEventArgs<BaseObject> e)
        {
            // A set drops rows left at 0 (no detector chosen) and collapses repeats. Two rows both
            // set to detector 7 yield a single 7 in the model.
            HashSet<int> pendetectors = new HashSet<int>();
            foreach (DataGridViewRow row in dataPedestrianDetectors_.Rows)
            {
                int det = (int)row.Cells[numberFixColumns].Value;
                if (det > 0)
                {
                    pendetectors.Add(det);
                }
            }

            var newDets = new List<int>(pendetectors);
            var oldDets = new List<int>(currentEpicsPedDemand_.PedestrianDetectors);

            // A command is only issued when DetectorsChanged reports a difference, so re-selecting
            // the same detectors adds nothing to the command processor.
            if (DetectorsChanged(newDets, oldDets))
            {
                ChangeEpicsPedestrianDetectorsCommand command =
                    new ChangeEpicsPedestrianDetectorsCommand(currentEpicsPedDemand_, newDets);
                CommandProcessor.AddCommand(this, command);
            }

            // Refills the rows from the model, so collapsed duplicates show as a blank row instead
            // of a second copy.
            FillPedestrianDetectorsDataGrid();
            SetValidityOfDemand();
        }
        /// <summary>
        /// Implementation of the  contextMenu to the ListHolder.
        /// </summary>
        /// <param name="sender">ContextMenuStrip.</param>
        /// <param name="e">Empty.</param>
        private void dataPedestrianDetectors_ContextMenuOpened(object sender, EventArgs e)
        {
            var contextMenuStrip = (ContextMenuStrip)sender;
            // The Count check keeps the index in range. Position numberFixColumns of the menu is
            // treated as the delete entry.
            if (contextMenuStrip.Items.Count > numberFixColumns)
            {
                var deleteItem = (ToolStripMenuItem)contextMenuStrip.Items[numberFixColumns];
                // It stays disabled if the grid already disabled it, and is also disabled when
                // only one row is left.
                deleteItem.Enabled = deleteItem.Enabled && numberPedestrianRows_ > minNumberPedestrianRows;
            }
        }
        //==========================================================================================
    }
}
