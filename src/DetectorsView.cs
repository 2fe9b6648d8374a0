/*
 * Shows the detectors of the signal control in a DetectorsDataGridView and turns each grid event
 * (create, copy, change, remove, id check) into a command on the CommandProcessor or an answer to
 * the grid. Initialize adds the notes column and subscribes the grid's events once. EnterView
 * fills the grid from SignalControl.Detectors and reselects the detector that LeaveView
 * remembered; LeaveView then empties the table again. After each change the grid is validated
 * again, the result is recorded with SetValidityOfItem, and an item event is raised so the rest of
 * the program learns of the change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// View listing the detectors of the signal control (used by the EPICS demands and the calling-point pairs):
    /// add, copy, rename (id, name, notes) and remove detectors.
    /// </summary>
    [TypeRelatedView(typeof(Detector))]
    [RequiredPackage(PackageType.Epics)]
    public class DetectorsView : CommonView
    {
        /// <summary>
        /// Id of the detector in the first selected row when the view was last left; EnterView
        /// skips reselection while it is 0.
        /// </summary>
        private int lastSelectedObject_;
        private System.ComponentModel.IContainer components;
        private DetectorsDataGridView dataDetectors_;

        /// <summary>
        /// Creates the view.
        /// </summary>
        public DetectorsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// One-time initialization of the view.
        /// </summary>
        public override void Initialize(SignalControl signalControl, Configuration configuration,
            UserConfiguration userConfiguration, CommandProcessor commandProcessor)
        {
            base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);
            this.dataDetectors_.RowHeadersWidth = userConfiguration.GetScaledWidth(41F);
            // Called only here, because it adds the notes column and subscribes the event
            // handlers, and a second call would add and subscribe them again.
            InitializeDetectorsDataGrid();
        }

        /// <summary>
        /// Fills the grid with the detectors.
        /// </summary>
        /// <param name="id">Not used.</param>
        public override void EnterView(int id)
        {
            base.EnterView(id);
            FillDetectorsDataGrid();
            // Reselects the detector that was selected when the view was last left.
            if (lastSelectedObject_ != 0)
            {
                dataDetectors_.SelectRowForObject(lastSelectedObject_);
            }
        }

        /// <summary>
        /// Keeps the selected detector and empties the grid.
        /// </summary>
        public override void LeaveView(bool saveConfiguration)
        {
            base.LeaveView(saveConfiguration);
            // The null check and the count guard let LeaveView run with no selection;
            // lastSelectedObject_ then keeps its earlier value.
            if (dataDetectors_.SelectedRows != null && 0 < dataDetectors_.SelectedRows.Count)
            {
                // Cell 1 is read as the detector id; the unboxing cast needs the cell to hold an
                // int.
                lastSelectedObject_ = (int)dataDetectors_.SelectedRows[0].Cells[1].Value;
            }
            // The table is emptied on leave and filled again from SignalControl on the next
            // EnterView, so the grid never shows stale detectors.
            this.dataDetectors_.BeginUpdate();
            this.dataDetectors_.Data.Clear();
            this.dataDetectors_.EndUpdate();
        }

        /// <summary>
        /// Translates the view.
        /// </summary>
        public override void TranslateView()
        {
            base.TranslateView();
            dataDetectors_.Translate();
        }

        /// <summary>
        /// The toolbar items of the grid (add, copy, remove).
        /// </summary>
        public override ICollection<ToolStripItem> GetAdditionalToolbarItems()
        {
            return dataDetectors_.GetAdditionalToolbarItems();
        }

        /// <summary>
        /// Fills the last row of the table, not a row found by id, so the row for this detector
        /// must be the one appended just before the call.
        /// </summary>
        private void FillDataRow(Detector detector)
        {
            DataRow dataRow = dataDetectors_.Data.Rows[dataDetectors_.Data.Rows.Count - 1];
            this.FillDataRow(dataRow, detector);
            // Column 3 holds the notes; dataDetectors_ObjectHasChanged reads them back from the
            // same index.
            dataRow[3] = detector.Notes;
        }

        private void FillDetectorsDataGrid()
        {
            dataDetectors_.BeginUpdate();
            dataDetectors_.Data.Clear();
            foreach (Detector detector in SignalControl.Detectors)
            {
                DataRow dataRow = dataDetectors_.Data.NewRow();
                // The row is added before FillDataRow because FillDataRow writes into the last row
                // of the table.
                dataDetectors_.Data.Rows.Add(dataRow);
                FillDataRow(detector);
            }
            // Validation runs once, after all rows are in, and is recorded under id 0 for the
            // detectors as a whole.
            SetValidityOfItem(typeof(Detector), 0, dataDetectors_.ValidateDetectorsGrid(SignalControl));
            dataDetectors_.EndUpdate();
        }

        private void InitializeDetectorsDataGrid()
        {
            dataDetectors_.BeginUpdate();
            dataDetectors_.AllowCreatingObjects = true;
            dataDetectors_.AllowEditingObjects = false;
            // The notes column comes after the columns the grid creates itself, which puts it at
            // index 3.
            dataDetectors_.AddColumn("notes", "Notes", Translate("Notes"), 40, typeof(string), false);
            dataDetectors_.CreatingObject += dataDetectors_CreatingObject;
            dataDetectors_.ObjectCreated += dataDetectors_ObjectCreated;
            dataDetectors_.ObjectHasChanged += dataDetectors_ObjectHasChanged;
            dataDetectors_.ObjectRemoved += dataDetectors_ObjectRemoved;
            dataDetectors_.ValidatingObjectId += dataDetectors_ValidatingObjectId;
            dataDetectors_.CreatingOrCopyingObject += dataDetectors_CreatingOrCopyingObject;
            dataDetectors_.ObjectCopied += dataDetectors_ObjectCopied;
            dataDetectors_.EndUpdate();
        }

        /// <summary>
        /// Builds the default name from the translated word and the id (in English, id 4 gives
        /// "Detector 4"), adds the detector through a command, then reads it back from
        /// SignalControl so the grid gets the instance the command created.
        /// </summary>
        private void dataDetectors_CreatingObject(object sender, CreateObjectEventArgs<Detector> e, int id)
        {
            string name = DoBalanceTranslation("Detector") + " " + id;
            AddDetectorCommand addDetectorCommand = new AddDetectorCommand(SignalControl, id, name);
            CommandProcessor.AddCommand(this, addDetectorCommand);
            e.Object = SignalControl.GetDetector(id);
        }

        private void dataDetectors_ObjectCreated(object sender, ObjectRowEventArgs<Detector> e)
        {
            FillDataRow(e.Object);
            SetValidityOfItem(typeof(Detector), 0, dataDetectors_.ValidateDetectorsGrid(SignalControl));
            // OnItemAdded is raised after the row is filled and validated, so listeners see the
            // finished detector.
            OnItemAdded(new ItemEventArgs(e.Object));
        }

        private void dataDetectors_ObjectRemoved(object sender, ObjectRowEventArgs<Detector> e)
        {
            // The removal goes through a command carrying only the id of e.Object.
            RemoveDetectorCommand removeDetectorCommand = new RemoveDetectorCommand(SignalControl, e.Object.Id);
            CommandProcessor.AddCommand(this, removeDetectorCommand);
            SetValidityOfItem(typeof(Detector), 0, dataDetectors_.ValidateDetectorsGrid(SignalControl));
            OnItemRemoved(new ItemEventArgs(e.Object));
        }

        private void dataDetectors_ObjectHasChanged(object sender, ObjectRowEventArgs<Detector> e)
        {
            // e.RowIndex is used to index Rows directly here, so the row must still exist when
            // this event is raised.
            DataGridViewRow dataGridViewRow = dataDetectors_.Rows[e.RowIndex];
            Detector detector = e.Object;
            int newDetectorId = GetId(dataGridViewRow);
            string newDetectorName = GetName(dataGridViewRow);
            // Convert.ToString turns an empty cell (DBNull) into an empty string.
            string newDetectorNotes = Convert.ToString(dataGridViewRow.Cells[3].Value);

            // A command is issued only when the id, the name or the notes differ, so a row edit
            // that leaves all three unchanged adds no command.
            if (newDetectorId != detector.Id || newDetectorName != detector.Name || newDetectorNotes != detector.Notes)
            {
                // The command gets the old id to find the detector and the new id, name and notes
                // to apply.
                ChangeDetectorCommand changeDetectorCommand = new ChangeDetectorCommand(SignalControl, detector.Id, newDetectorId, newDetectorName, newDetectorNotes);
                CommandProcessor.AddCommand(this, changeDetectorCommand);
                SetValidityOfItem(typeof(Detector), 0, dataDetectors_.ValidateDetectorsGrid(SignalControl));
                OnItemChanged(new ItemEventArgs(detector));
            }
        }

        private void dataDetectors_ValidatingObjectId(object sender, ObjectIdValidatingEventArgs<Detector> e)
        {
            // Cancels the id when ObjectIdForbidden rejects it, judged from the edited detector
            // and whichever detector already has the requested id (null if none).
            e.Cancel = ObjectIdForbidden(e.Object, SignalControl.GetDetector(e.Id));
        }

        private void dataDetectors_CreatingOrCopyingObject(object sender, GetIdEventArgs e)
        {
            // Proposes the id for both a new and a copied detector, searched among the existing
            // detectors with 1 as the start value.
            e.Id = SignalControl.GetUnusedNumber(new List<BaseObject>(SignalControl.Detectors), 1);
        }

        private void dataDetectors_ObjectCopied(object sender, CopyObjectRowEventArgs<Detector> e)
        {
            // The copy is made through a command from the original's id to the new id, then read
            // back from SignalControl and written into the last row, which must be the copy's row.
            CopyDetectorCommand copyDetectorCommand = new CopyDetectorCommand(SignalControl, e.Id, e.OriginalObject.Id);
            CommandProcessor.AddCommand(this, copyDetectorCommand);
            Detector detector = SignalControl.GetDetector(e.Id);
            e.CopiedObject = detector;
            FillDataRow(detector);
            SetValidityOfItem(typeof(Detector), 0, dataDetectors_.ValidateDetectorsGrid(SignalControl));
            OnItemAdded(new ItemEventArgs(detector));
        }

        /// <summary>
        /// Releases the resources of the view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds designer-created components; the grid itself is released as a child
            // control by the base class.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.dataDetectors_ = new DetectorsDataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataDetectors_)).BeginInit();
            this.SuspendLayout();
            this.dataDetectors_.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.dataDetectors_.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataDetectors_.Location = new System.Drawing.Point(3, 3);
            this.dataDetectors_.Name = "dataDetectors_";
            this.dataDetectors_.Size = new System.Drawing.Size(646, 539);
            this.dataDetectors_.TabIndex = 0;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.dataDetectors_);
            this.Name = "DetectorsView";
            this.Size = new System.Drawing.Size(652, 545);
            ((System.ComponentModel.ISupportInitialize)(this.dataDetectors_)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
