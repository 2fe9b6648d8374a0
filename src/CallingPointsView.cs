/*
 * Shows the signal control's calling points in an editable grid and turns each grid edit into a
 * command that goes to the command processor. Initialize sets up the grid once: the row header
 * width, a notes column and the event handlers. EnterView rebuilds the rows from
 * SignalControl.CallingPoints and reselects the calling point that LeaveView kept; LeaveView then
 * empties the grid. The create, copy, change and remove handlers each build the matching command,
 * pass it to CommandProcessor and raise the added, changed or removed notification.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// View listing the public-transport calling points of the signal control (the log-in and log-off points
    /// of the calling-point pairs, beside the detectors): add, copy, rename (id, name, notes) and remove calling points.
    /// </summary>
    [TypeRelatedView(typeof(CallingPoint))]
    [RequiredPackage(PackageType.Epics)]
    public class CallingPointsView : CommonView
    {
        /// <summary>
        /// Holds the id of the calling point that was selected when the view was left; 0 means
        /// nothing is kept, and 0 is the starting value.
        /// </summary>
        private int lastSelectedObject_;
        private System.ComponentModel.IContainer components;
        private ObjectsDataGridView<CallingPoint> dataCallingPoints_;

        /// <summary>
        /// Creates the view.
        /// </summary>
        public CallingPointsView()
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
            // The base width of 41 is scaled through the user configuration, so the row headers
            // follow the display scaling.
            this.dataCallingPoints_.RowHeadersWidth = userConfiguration.GetScaledWidth(41F);
            InitializeCallingPointsDataGrid();
        }

        /// <summary>
        /// Fills the grid with the calling points.
        /// </summary>
        /// <param name="id">Not used.</param>
        public override void EnterView(int id)
        {
            base.EnterView(id);
            FillCallingPointsDataGrid();
            // A kept value of 0 skips reselection, so the first visit to the view selects nothing.
            if (lastSelectedObject_ != 0)
            {
                dataCallingPoints_.SelectRowForObject(lastSelectedObject_);
            }
        }

        /// <summary>
        /// Keeps the selected calling point and empties the grid.
        /// </summary>
        public override void LeaveView(bool saveConfiguration)
        {
            base.LeaveView(saveConfiguration);
            if (dataCallingPoints_.SelectedRows != null && 0 < dataCallingPoints_.SelectedRows.Count)
            {
                // The value in cell 1 of the first selected row is cast to int and later passed to
                // SelectRowForObject as the object to select.
                lastSelectedObject_ = (int)dataCallingPoints_.SelectedRows[0].Cells[1].Value;
            }
            // The rows are cleared inside BeginUpdate and EndUpdate, so the grid is refreshed once
            // instead of once per row.
            this.dataCallingPoints_.BeginUpdate();
            this.dataCallingPoints_.Data.Clear();
            this.dataCallingPoints_.EndUpdate();
        }

        /// <summary>
        /// Translates the view.
        /// </summary>
        public override void TranslateView()
        {
            base.TranslateView();
            dataCallingPoints_.Translate();
        }

        /// <summary>
        /// The toolbar items of the grid (add, copy, remove).
        /// </summary>
        public override ICollection<ToolStripItem> GetAdditionalToolbarItems()
        {
            return dataCallingPoints_.GetAdditionalToolbarItems();
        }

        /// <summary>
        /// Writes into the last row of the table, so the caller must have just appended the row for
        /// this calling point. Column 3 is the notes column that the change handler reads back.
        /// </summary>
        private void FillDataRow(CallingPoint callingPoint)
        {
            DataRow dataRow = dataCallingPoints_.Data.Rows[dataCallingPoints_.Data.Rows.Count - 1];
            this.FillDataRow(dataRow, callingPoint);
            dataRow[3] = callingPoint.Notes;
        }

        private void FillCallingPointsDataGrid()
        {
            dataCallingPoints_.BeginUpdate();
            dataCallingPoints_.Data.Clear();
            foreach (CallingPoint callingPoint in SignalControl.CallingPoints)
            {
                // The row is added before it is filled because FillDataRow always writes to the
                // last row.
                DataRow dataRow = dataCallingPoints_.Data.NewRow();
                dataCallingPoints_.Data.Rows.Add(dataRow);
                FillDataRow(callingPoint);
            }
            dataCallingPoints_.EndUpdate();
        }

        private void InitializeCallingPointsDataGrid()
        {
            dataCallingPoints_.BeginUpdate();
            dataCallingPoints_.AllowCreatingObjects = true;
            dataCallingPoints_.AllowEditingObjects = false;
            // Only the notes column is added here. The cell index 3 used by FillDataRow and the
            // change handler refers to this column.
            dataCallingPoints_.AddColumn("notes", "Notes", Translate("Notes"), 40, typeof(string), false);
            dataCallingPoints_.CreatingObject += dataCallingPoints_CreatingObject;
            dataCallingPoints_.ObjectCreated += dataCallingPoints_ObjectCreated;
            dataCallingPoints_.ObjectHasChanged += dataCallingPoints_ObjectHasChanged;
            dataCallingPoints_.ObjectRemoved += dataCallingPoints_ObjectRemoved;
            dataCallingPoints_.ValidatingObjectId += dataCallingPoints_ValidatingObjectId;
            dataCallingPoints_.CreatingOrCopyingObject += dataCallingPoints_CreatingOrCopyingObject;
            dataCallingPoints_.ObjectCopied += dataCallingPoints_ObjectCopied;
            dataCallingPoints_.EndUpdate();
        }

        private void dataCallingPoints_CreatingObject(object sender, CreateObjectEventArgs<CallingPoint> e, int id)
        {
            // The default name is the translated label followed by the id, so id 5 gives "Calling
            // point 5".
            string name = DoBalanceTranslation("Calling point") + " " + id;
            AddCallingPointCommand addCallingPointCommand = new AddCallingPointCommand(SignalControl, id, name);
            CommandProcessor.AddCommand(this, addCallingPointCommand);
            // The grid receives the calling point that the signal control holds under this id once
            // the command has been passed to the processor.
            e.Object = SignalControl.GetCallingPoint(id);
        }

        private void dataCallingPoints_ObjectCreated(object sender, ObjectRowEventArgs<CallingPoint> e)
        {
            FillDataRow(e.Object);
            OnItemAdded(new ItemEventArgs(e.Object));
        }

        private void dataCallingPoints_ObjectRemoved(object sender, ObjectRowEventArgs<CallingPoint> e)
        {
            RemoveCallingPointCommand removeCallingPointCommand = new RemoveCallingPointCommand(SignalControl, e.Object.Id);
            CommandProcessor.AddCommand(this, removeCallingPointCommand);
            OnItemRemoved(new ItemEventArgs(e.Object));
        }

        private void dataCallingPoints_ObjectHasChanged(object sender, ObjectRowEventArgs<CallingPoint> e)
        {
            DataGridViewRow dataGridViewRow = dataCallingPoints_.Rows[e.RowIndex];
            CallingPoint callingPoint = e.Object;
            int newCallingPointId = GetId(dataGridViewRow);
            string newCallingPointName = GetName(dataGridViewRow);
            // The values are compared with the calling point's current ones. A command is issued
            // only if the id, name or notes differ; editing only the notes still sends the current
            // id as the new id.
            string newCallingPointNotes = Convert.ToString(dataGridViewRow.Cells[3].Value);

            if (newCallingPointId != callingPoint.Id || newCallingPointName != callingPoint.Name || newCallingPointNotes != callingPoint.Notes)
            {
                ChangeCallingPointCommand changeCallingPointCommand = new ChangeCallingPointCommand(SignalControl, callingPoint.Id,
                    newCallingPointId, newCallingPointName, newCallingPointNotes);
                CommandProcessor.AddCommand(this, changeCallingPointCommand);
                OnItemChanged(new ItemEventArgs(callingPoint));
            }
        }

        private void dataCallingPoints_ValidatingObjectId(object sender, ObjectIdValidatingEventArgs<CallingPoint> e)
        {
            // Cancels the id edit when ObjectIdForbidden rejects it for the edited calling point
            // and whatever calling point already holds that id.
            e.Cancel = ObjectIdForbidden(e.Object, SignalControl.GetCallingPoint(e.Id));
        }

        private void dataCallingPoints_CreatingOrCopyingObject(object sender, GetIdEventArgs e)
        {
            // Both new and copied calling points get their proposed id from GetUnusedNumber, which
            // receives the existing calling points and 1.
            e.Id = SignalControl.GetUnusedNumber(new List<BaseObject>(SignalControl.CallingPoints), 1);
        }

        private void dataCallingPoints_ObjectCopied(object sender, CopyObjectRowEventArgs<CallingPoint> e)
        {
            // The copy gets the new id e.Id, and the original is found by its own id. The copied
            // object is then looked up under the new id and written into the newly added last row.
            CopyCallingPointCommand copyCallingPointCommand = new CopyCallingPointCommand(SignalControl, e.Id, e.OriginalObject.Id);
            CommandProcessor.AddCommand(this, copyCallingPointCommand);
            CallingPoint callingPoint = SignalControl.GetCallingPoint(e.Id);
            e.CopiedObject = callingPoint;
            FillDataRow(callingPoint);
            OnItemAdded(new ItemEventArgs(callingPoint));
        }

        /// <summary>
        /// Releases the resources of the view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only when it was created.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the grid and places it at (3, 3), anchored to all four sides, so that it fills
        /// the view and grows with it.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataCallingPoints_ = new ObjectsDataGridView<CallingPoint>();
            ((System.ComponentModel.ISupportInitialize)(this.dataCallingPoints_)).BeginInit();
            this.SuspendLayout();
            this.dataCallingPoints_.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.dataCallingPoints_.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataCallingPoints_.Location = new System.Drawing.Point(3, 3);
            this.dataCallingPoints_.Name = "dataCallingPoints_";
            this.dataCallingPoints_.Size = new System.Drawing.Size(646, 539);
            this.dataCallingPoints_.TabIndex = 0;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.dataCallingPoints_);
            this.Name = "CallingPointsView";
            this.Size = new System.Drawing.Size(652, 545);
            ((System.ComponentModel.ISupportInitialize)(this.dataCallingPoints_)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
