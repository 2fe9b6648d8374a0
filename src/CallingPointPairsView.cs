/*
 * Shows the calling-point pairs of the signal control in a grid and turns each edit in the grid
 * into a command on the command processor. Each row has six fixed columns, then a variable number
 * of log-in point columns, then a variable number of log-off point columns. The counts of variable
 * columns live in numberLogInColumns_ and numberLogOffColumns_. Initialize sets up the grid and
 * its handlers, EnterView sizes the variable columns to the widest pair and rebuilds the grid, and
 * LeaveView remembers the selected row and empties the table. Undo or redo of an add, change or
 * remove command refills the grid from the model.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
    #region CallingPointPairsView

    /// <summary>
    /// Ties this view to the CallingPointPair type and marks it as requiring the Epics package.
    /// </summary>
    [DRAVOLIA.Vision.Vissig.TypeRelatedView(typeof(CallingPointPair))]
    [RequiredPackage(PackageType.Epics)]
    public class CallingPointPairsView : CommonView
    {
        #region constructor

        public CallingPointPairsView ()
        {
            InitializeComponent ();
        }

        #endregion

        #region event handling

        /// <summary>
        /// Refills the grid after an add, change or remove of a pair is undone, since those
        /// commands alter the pairs behind the rows; any other command leaves the grid untouched.
        /// </summary>
        private void commandProcessor_CommandUndone (object sender, CommandEventArgs commandEventArgs)
        {
            if (commandEventArgs.Command is AddCallingPointPairCommand
                || commandEventArgs.Command is ChangeCallingPointPairCommand
                || commandEventArgs.Command is RemoveCallingPointPairCommand)
            {
                FillCallingPointPairsDataGrid();
            }
        }

        /// <summary>
        /// Same filter as the undo handler, so a redone pair command also shows up in the grid.
        /// </summary>
        private void commandProcessor_CommandRedone (object sender, CommandEventArgs commandEventArgs)
        {
            if (commandEventArgs.Command is AddCallingPointPairCommand
                || commandEventArgs.Command is ChangeCallingPointPairCommand
                || commandEventArgs.Command is RemoveCallingPointPairCommand)
            {
                FillCallingPointPairsDataGrid();
            }
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Scales the row header width from 41 through the user configuration, then adds the fixed
        /// columns and subscribes the grid events.
        /// </summary>
        public override void Initialize(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, 
            CommandProcessor commandProcessor)
        {
            base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);

            dataCallingPointPairs_.RowHeadersWidth = userConfiguration.GetScaledWidth(41f);

            // Subscribes handlers with +=, so calling Initialize a second time would make every
            // grid event run its handler twice.
            InitializeCallingPointPairsDataGrid();
        }

        #endregion

        #region view functions

        /// <summary>
        /// Recomputes both column counts from the current pairs before the redraw, so every pair's
        /// log points fit into the grid; each count is at least 1.
        /// </summary>
        public override void EnterView(int id)
        {
            base.EnterView(id);
            numberLogInColumns_ = GetMaxNumberLogInColumns();
            numberLogOffColumns_ = GetMaxNumberLogOffColumns();

            RedrawAndFillCallingPointPairsDataGrid();
            // A value of 0 means no row was remembered by LeaveView, so nothing is reselected.
            if( lastSelectedObject_ != 0)
            {
                dataCallingPointPairs_.SelectRowForObject(lastSelectedObject_);
            }

        }

        public override void LeaveView(bool saveConfiguration)
        {
            base.LeaveView(saveConfiguration);

            if (dataCallingPointPairs_.SelectedRows != null && dataCallingPointPairs_.SelectedRows.Count > 0)
            {
                // Column 1 of the first selected row is read as an int and kept, so the next
                // EnterView can select the row for that object again.
                lastSelectedObject_ = (int)dataCallingPointPairs_.SelectedRows[0].Cells[1].Value;
            }

            // Drops all rows while the view is hidden; EnterView fills them again from the model.
            dataCallingPointPairs_.BeginUpdate();
            dataCallingPointPairs_.Data.Clear();
            dataCallingPointPairs_.EndUpdate();
        }

        public override void TranslateView()
        {
            base.TranslateView();

            // The tooltips of the two time columns are set again here so that they follow the
            // current language.
            SetToolTipsForLogOffTimeColumns();

            dataCallingPointPairs_.Translate();
        }

        public override ICollection<ToolStripItem> GetAdditionalToolbarItems()
        {
            return dataCallingPointPairs_.GetCallingPointPairToolbarItems();
        }

        #endregion

        #region properties

        public int NumberLogInColumns
        {
            get
            {
                return numberLogInColumns_;
            }
            set
            {
                // Values of zero or below and unchanged values are ignored, so deleting the only
                // log-in column (1 to 0) does nothing. Any accepted value rebuilds all variable
                // columns and refills every row.
                if (value > 0 && value != numberLogInColumns_)
                {
                    numberLogInColumns_ = value;
                    RedrawAndFillCallingPointPairsDataGrid();
                }
            }
        }

        public int NumberLogOffColumns
        {
            get
            {
                return numberLogOffColumns_;
            }
            set
            {
                if (value > 0 && value != numberLogOffColumns_)
                {
                    numberLogOffColumns_ = value;
                    RedrawAndFillCallingPointPairsDataGrid();
                }
            }
        }

        #endregion

        #region private functions

        /// <summary>
        /// Sort rule for log points: detectors come before calling points, and within each kind the
        /// Id decides. Example: calling point 2, detector 7, detector 3 sort to detector 3,
        /// detector 7, calling point 2. Any other combination of types returns 1.
        /// </summary>
        private static int CompareLogInOffPoints(BaseObject lhs, BaseObject rhs)
        {
            if (lhs is Detector && rhs is Detector)
            {
                return lhs.Id.CompareTo(rhs.Id);
            }
            else if (lhs is CallingPoint && rhs is CallingPoint)
            {
                return lhs.Id.CompareTo(rhs.Id);
            }
            else if (lhs is Detector && rhs is CallingPoint)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Writes the sorted points into consecutive cells starting at column 6 +
        /// deltaNumberLogColumns, then sets the remaining cells up to numberLogColumns to null.
        /// Example: three log-in columns and two points fill columns 6 and 7 and clear column 8;
        /// log-off with delta 3 starts at column 9. The list is sorted in place, so callers pass a
        /// copy.
        /// </summary>
        private void FillDataRow(CallingPointPair callingPointPair, DataRow row, List<BaseObject> logPoints, 
            int numberLogColumns, int deltaNumberLogColumns)
        {
            const int numberFixColumns = 6;
            int index = 0;

            logPoints.Sort(CompareLogInOffPoints);

            foreach (BaseObject logPoint in logPoints)
            {
                row[numberFixColumns + deltaNumberLogColumns + index] = logPoint;
                index++;
            }
            for (int n = index; n < numberLogColumns; ++n)
            {
                row[numberFixColumns + deltaNumberLogColumns + n] = null;
            }
        }

        /// <summary>
        /// Works on the last row of the table, so the pair's row must already be added as the last
        /// row. Times are held in milliseconds and shown in whole seconds through integer division:
        /// 2500 shows as 2.
        /// </summary>
        private void FillDataRow(CallingPointPair callingPointPair)
        {
            DataRow row = dataCallingPointPairs_.Data.Rows[dataCallingPointPairs_.Data.Rows.Count - 1];
            // id
            FillDataRow(row, callingPointPair);
            // notes
            row[3] = callingPointPair.Notes;
            // vehicle forced log-off time
            row[4] = callingPointPair.VehicleTimeForcedLogOff / 1000;
            // signal group forced log-off time
            row[5] = callingPointPair.SignalGroupTimeForcedLogOff / 1000;

            // Log-in cells follow the fixed columns directly; log-off cells are shifted by the
            // current number of log-in columns.
            FillDataRow(callingPointPair, row, new List<BaseObject>(callingPointPair.LogInPoints), 
                numberLogInColumns_, 0);

            FillDataRow(callingPointPair, row,new List<BaseObject>(callingPointPair.LogOffPoints), 
                numberLogOffColumns_, numberLogInColumns_);
        }

        /// <summary>
        /// Clears and refills every row inside one BeginUpdate/EndUpdate and walks a copy of the
        /// pairs collection. Each row is added before FillDataRow runs because that method writes
        /// to the last row. Returns the grid validation result, which callers pass on to
        /// SetValidityOfItem.
        /// </summary>
        private bool FillCallingPointPairsDataGrid()
        {
            dataCallingPointPairs_.BeginUpdate();
            dataCallingPointPairs_.Data.Clear();

            foreach (CallingPointPair callingPointPair in new List<CallingPointPair>(SignalControl.CallingPointPairs))
            {
                DataRow row = dataCallingPointPairs_.Data.NewRow();
                dataCallingPointPairs_.Data.Rows.Add(row);
                FillDataRow(callingPointPair);
            }
            dataCallingPointPairs_.EndUpdate();

            return dataCallingPointPairs_.ValidateCallingPointPairsGrid(SignalControl);
        }

        /// <summary>
        /// Columns 4 and 5 hold the vehicle and signal group forced log-off times.
        /// </summary>
        private void SetToolTipsForLogOffTimeColumns()
        {
            dataCallingPointPairs_.Columns[4].ToolTipText = 
                DoBalanceTranslation("Time span that has to be elapsed before the vehicle is logged off by force");
            dataCallingPointPairs_.Columns[5].ToolTipText = 
                DoBalanceTranslation("Time span that the signal group has to be free before the vehicle is logged off by force");
        }

        /// <summary>
        /// Adds the notes column and the two time columns, which the row code addresses as indexes
        /// 3, 4 and 5, then connects every grid event to its handler in this view.
        /// </summary>
        private void InitializeCallingPointPairsDataGrid()
        {
            dataCallingPointPairs_.AllowEditingObjects = false;
            dataCallingPointPairs_.AddColumn("notes", "Notes", DoBalanceTranslation("Notes"), 40.0f, typeof(string), false);
            dataCallingPointPairs_.AddColumn("vehicleTimeForcedLogOff", "Veh. time log-off", 
                DoBalanceTranslation("Veh. time log-off"), 20.0f, typeof(int), false);
            dataCallingPointPairs_.AddColumn("signalGroupTimeForcedLogOff", "Sgr. time log-off", 
                DoBalanceTranslation("Sgr. time log-off"), 20.0f, typeof(int), false);

            dataCallingPointPairs_.CreatingObject += new CreateObjectEventHandler<CallingPointPair>(dataCallingPointPairs_CreatingObject);
            dataCallingPointPairs_.ObjectCreated += new ObjectEventHandler<CallingPointPair>(dataCallingPointPairs_ObjectCreated);
            dataCallingPointPairs_.ObjectHasChanged += new ObjectEventHandler<CallingPointPair>(dataCallingPointPairs_ObjectHasChanged);
            dataCallingPointPairs_.ObjectRemoved += new ObjectEventHandler<CallingPointPair>(dataCallingPointPairs_ObjectRemoved);
            dataCallingPointPairs_.ValidatingObjectId += new ObjectIdValidatingEventHandler<CallingPointPair>(dataCallingPointPairs_ValidatingObjectId);
            dataCallingPointPairs_.CreatingOrCopyingObject += new CreatingOrCopyingObjectEventHandler(dataCallingPointPairs_CreatingOrCopyingObject);
            dataCallingPointPairs_.ObjectCopied += new CopyObjectEventHandler<CallingPointPair>(dataCallingPointPairs_ObjectCopied);
            dataCallingPointPairs_.AddLogInColumn += new EventHandler(dataCallingPointPairs_AddLogInColumn);
            dataCallingPointPairs_.AddLogOffColumn += new EventHandler(dataCallingPointPairs_AddLogOffColumn);
            dataCallingPointPairs_.DeleteLogInColumn += new EventHandler(dataCallingPointPairs_DeleteLogInColumn);
            dataCallingPointPairs_.DeleteLogOffColumn += new EventHandler(dataCallingPointPairs_DeleteLogOffColumn);
        }

        /// <summary>
        /// Removes every column past the six fixed ones, adds the current number of log-in and
        /// log-off columns, then refills all rows.
        /// </summary>
        private void RedrawAndFillCallingPointPairsDataGrid()
        {
            const int numberFixColumns = 6;
            dataCallingPointPairs_.BeginUpdate();

            // remove the additional log-in / log-off point columns
            while (dataCallingPointPairs_.Data.Columns.Count > numberFixColumns)
            {
                // we have to remove the column from the table (property Columns is readonly)
                dataCallingPointPairs_.Data.Columns.RemoveAt(dataCallingPointPairs_.Data.Columns.Count - 1);
            }

            // Choice list shared by every log-in and log-off column: all detectors first, then all
            // calling points.
            List<BaseObject> logInOffPoints = new List<BaseObject>(SignalControl.Detectors);
            logInOffPoints.AddRange(SignalControl.CallingPoints);

            // add new log-in / log-off point columns
            for (int index = 1; index <= numberLogInColumns_ ; ++ index)
            {
                dataCallingPointPairs_.AddLogInPointColumn(index, logInOffPoints);
            }
            for (int index = 1; index <= numberLogOffColumns_; ++index)
            {
                dataCallingPointPairs_.AddLogOffPointColumn(index, logInOffPoints);
            }

            FillCallingPointPairsDataGrid();

            dataCallingPointPairs_.EndUpdate();
        }

        /// <summary>
        /// Largest log-in point count over all pairs, starting from 1 so the grid keeps one log-in
        /// column even with no pairs. Example: counts 2, 0 and 3 give 3.
        /// </summary>
        private int GetMaxNumberLogInColumns()
        {
            int maxNumberLogInColumns = 1;
            List<CallingPointPair> callingPointPairs = new List<CallingPointPair>(SignalControl.CallingPointPairs);
            foreach (CallingPointPair callingPointPair in callingPointPairs)
            {
                if (callingPointPair.LogInPoints.Count > maxNumberLogInColumns)
                {
                    maxNumberLogInColumns = callingPointPair.LogInPoints.Count;
                }
            }
            return maxNumberLogInColumns;
        }

        /// <summary>
        /// Same as the log-in count, for log-off points.
        /// </summary>
        private int GetMaxNumberLogOffColumns()
        {
            int maxNumberLogOffColumns = 1;
            List<CallingPointPair> callingPointPairs = new List<CallingPointPair>(SignalControl.CallingPointPairs);
            foreach (CallingPointPair callingPointPair in callingPointPairs)
            {
                if (callingPointPair.LogOffPoints.Count > maxNumberLogOffColumns)
                {
                    maxNumberLogOffColumns = callingPointPair.LogOffPoints.Count;
                }
            }
            return maxNumberLogOffColumns;
        }

        #region events for calling-point pair data grid

        /// <summary>
        /// Names the new pair with the translated prefix and its id, for example the prefix
        /// followed by 4 for id 4. The pair is looked up by id only after the add command has been
        /// handed to the command processor, and it is returned to the grid through e.Object.
        /// </summary>
        private void dataCallingPointPairs_CreatingObject(object sender, CreateObjectEventArgs<CallingPointPair> e, int id)
        {
            string name = DoBalanceTranslation("Calling-point pair") + " " + id.ToString();
            AddCallingPointPairCommand addCallingPointPairCommand = new AddCallingPointPairCommand(SignalControl, id, name);
            CommandProcessor.AddCommand(this, addCallingPointPairCommand);

            e.Object = SignalControl.GetCallingPointPair(id);
        }

        /// <summary>
        /// Fills the new row from the pair, then reports the validity of the whole grid for the
        /// CallingPointPair item.
        /// </summary>
        private void dataCallingPointPairs_ObjectCreated(object sender, ObjectRowEventArgs<CallingPointPair> e)
        {
            FillDataRow(e.Object);
            SetValidityOfItem(typeof(CallingPointPair), 0,
                dataCallingPointPairs_.ValidateCallingPointPairsGrid(SignalControl));
        }

        /// <summary>
        /// Removes the pair through a command, so the removal can be undone, then revalidates the
        /// grid and raises OnItemRemoved with the removed pair.
        /// </summary>
        private void dataCallingPointPairs_ObjectRemoved(object sender, ObjectRowEventArgs<CallingPointPair> e)
        {
            RemoveCallingPointPairCommand removeCallingPointPairCommand = 
                new RemoveCallingPointPairCommand(SignalControl, e.Object.Id);
            CommandProcessor.AddCommand(this, removeCallingPointPairCommand);
            dataCallingPointPairs_.ValidateCallingPointPairsGrid(SignalControl);

            OnItemRemoved(new ItemEventArgs(e.Object));
        }

        /// <summary>
        /// Returns true at the first fixed field that differs from the model: id, name, notes or
        /// either time, with times compared in milliseconds.
        /// </summary>
        bool FixColumnsChanged(int newId, string newName, string newNotes, int newVehicleTimeForcedLogOff, 
            int newSignalGroupTimeForcedLogOff, CallingPointPair callingPointPair)
        {
            // check if one of the fix columns has changed
            if (newId != callingPointPair.Id)
            {
                return true;
            }
            if (newName != callingPointPair.Name)
            {
                return true;
            }
            if (newNotes != callingPointPair.Notes)
            {
                return true;
            }
            if (newVehicleTimeForcedLogOff != callingPointPair.VehicleTimeForcedLogOff)
            {
                return true;
            }
            if (newSignalGroupTimeForcedLogOff != callingPointPair.SignalGroupTimeForcedLogOff)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ignores order: the lists differ only when their counts differ or an old point is missing
        /// from the new list. Example: [A, B] against [B, A] gives false; [A] against [A, B] gives
        /// true through the count.
        /// </summary>
        protected bool LogPointsChanged(List<BaseObject> newLogPoints, List<BaseObject> oldLogPoints)
        {
            if (oldLogPoints.Count != newLogPoints.Count)
            {
                return true;
            }
            foreach (BaseObject logPoint in oldLogPoints)
            {
                if (!newLogPoints.Contains(logPoint))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the edited row back into model values, sends one change command when anything
        /// differs, then refills or revalidates the grid.
        /// </summary>
        private void dataCallingPointPairs_ObjectHasChanged(object sender, ObjectRowEventArgs<CallingPointPair> e)
        {
            DataGridViewRow row = dataCallingPointPairs_.Rows[e.RowIndex];
            int newId = GetId(row);
            string newName = GetName(row);
            string newNotes = row.Cells[3].Value.ToString();
            // Converts the seconds shown in the grid back to milliseconds: 12 becomes 12000.
            int newVehicleTimeForcedLogOff = (int)(row.Cells[4].Value) * 1000;
            int newSignalGroupTimeForcedLogOff = (int)(row.Cells[5].Value) * 1000;
            bool nullValueFound = false;

            // Empty cells hold DBNull and are skipped. The HashSet drops repeats, and when Add
            // leaves the count unchanged the cell repeats a point already chosen, so
            // nullValueFound is set. Example: log-in cells A, A and empty give the set {A} and set
            // the flag.
            HashSet<BaseObject> logInPoints = new HashSet<BaseObject>();
            for (int index = 0; index < numberLogInColumns_; ++index)
            {
                if (!(row.Cells[6 + index].Value is DBNull))
                {
                    int initialCount = logInPoints.Count;
                    logInPoints.Add((BaseObject)row.Cells[numberFixColumns + index].Value);
                    if (initialCount == logInPoints.Count)
                    {
                        nullValueFound = true;
                    }
                }
            }
            HashSet<BaseObject> logOffPoints = new HashSet<BaseObject>();
            for (int index = 0; index < numberLogOffColumns_; ++index)
            {
                if (!(row.Cells[numberFixColumns + numberLogInColumns_ + index].Value is DBNull))
                {
                    int initialCount = logOffPoints.Count;
                    logOffPoints.Add((BaseObject)row.Cells[numberFixColumns + numberLogInColumns_ + index].Value);
                    if (initialCount == logOffPoints.Count)
                    {
                        nullValueFound = true;
                    }
                }
            }

            bool allValid;
            CallingPointPair modifiedNode = e.Object;
            // A HashSet keeps no defined order; FillDataRow sorts again when the rows are
            // refilled.
            List<BaseObject> logInPointsList = new List<BaseObject>(logInPoints);
            List<BaseObject> logOffPointsList = new List<BaseObject>(logOffPoints);
            List<BaseObject> modifiedLogInPointsList = new List<BaseObject>(modifiedNode.LogInPoints);
            List<BaseObject> modifiedLogOffPointsList = new List<BaseObject>(modifiedNode.LogOffPoints);
 
            bool logInPointsChanged = LogPointsChanged(logInPointsList, modifiedLogInPointsList);
            bool logOffPointsChanged = LogPointsChanged(logOffPointsList, modifiedLogOffPointsList);
            // The current id modifiedNode.Id is passed next to newId, so the command can find the
            // pair even when its id is being changed.
            if (logInPointsChanged || logOffPointsChanged ||
                FixColumnsChanged(newId, newName, newNotes, newVehicleTimeForcedLogOff, newSignalGroupTimeForcedLogOff, modifiedNode))
            {
                ChangeCallingPointPairCommand changeCallingPointPairCommand = new ChangeCallingPointPairCommand(
                    SignalControl, modifiedNode.Id, newId, newName, logInPointsList, logOffPointsList, newNotes, newVehicleTimeForcedLogOff,
                    newSignalGroupTimeForcedLogOff);
                CommandProcessor.AddCommand(this, changeCallingPointPairCommand);
            }
            // The grid is refilled from the model when log points changed or a repeat was dropped,
            // so each point then shows once and in sorted order; otherwise a validation pass is
            // enough.
            if (logInPointsChanged || logOffPointsChanged || nullValueFound)
            {
                allValid = FillCallingPointPairsDataGrid();
            }
            else
            {
                allValid = dataCallingPointPairs_.ValidateCallingPointPairsGrid(SignalControl);
            }
            SetValidityOfItem(typeof(CallingPointPair), 0, allValid);
        }

        /// <summary>
        /// Cancels the id edit when ObjectIdForbidden objects to the edited pair taking the id,
        /// given the pair that the id currently maps to.
        /// </summary>
        private void dataCallingPointPairs_ValidatingObjectId(object sender, ObjectIdValidatingEventArgs<CallingPointPair> e)
        {
            e.Cancel = ObjectIdForbidden(e.Object, SignalControl.GetCallingPointPair(e.Id));
        }

        /// <summary>
        /// The id for a new or copied pair is an unused number among the existing pairs, searched
        /// from 1.
        /// </summary>
        private void dataCallingPointPairs_CreatingOrCopyingObject(object sender, GetIdEventArgs e)
        {
            e.Id = SignalControl.GetUnusedNumber(new List<BaseObject>(SignalControl.CallingPointPairs), 1);
        }

        /// <summary>
        /// Copies the original pair under the new id through a command, then fills the new row from
        /// the copy and revalidates.
        /// </summary>
        private void dataCallingPointPairs_ObjectCopied(object sender, CopyObjectRowEventArgs<CallingPointPair> e)
        {
            CopyCallingPointPairCommand copyCallingPointPairCommand = new CopyCallingPointPairCommand(SignalControl, e.Id, e.OriginalObject.Id);
            CommandProcessor.AddCommand(this, copyCallingPointPairCommand);

            e.CopiedObject = SignalControl.GetCallingPointPair(e.Id);
            FillDataRow(e.CopiedObject);
            dataCallingPointPairs_.ValidateCallingPointPairsGrid(SignalControl);
        }

        /// <summary>
        /// The toolbar column events go through the properties, so the bound check and the redraw
        /// apply to them.
        /// </summary>
        private void dataCallingPointPairs_AddLogInColumn(object sender, EventArgs e)
        {
            NumberLogInColumns++;
        }

        private void dataCallingPointPairs_AddLogOffColumn(object sender, EventArgs e)
        {
            NumberLogOffColumns++;
        }

        private void dataCallingPointPairs_DeleteLogInColumn(object sender, EventArgs e)
        {
            NumberLogInColumns--;
        }

        private void dataCallingPointPairs_DeleteLogOffColumn(object sender, EventArgs e)
        {
            NumberLogOffColumns--;
        }

        #endregion

        #endregion

        #region member vars

        /// <summary>
        /// Number of log-in point columns after the six fixed columns; replaced in EnterView from
        /// the data.
        /// </summary>
        private int numberLogInColumns_ = 1;
        /// <summary>
        /// Number of log-off point columns, which come after the log-in point columns.
        /// </summary>
        private int numberLogOffColumns_ = 1;
        /// <summary>
        /// Value from column 1 of the row selected when the view was left; 0 means none.
        /// </summary>
        private int lastSelectedObject_ = 0;
        /// <summary>
        /// Count of fixed columns in front of the log point columns; row indexes 3 to 5 within it
        /// are notes and the two times.
        /// </summary>
        private const int numberFixColumns = 6;
        private const int minNumberLogInOffColumns = 1;
        #endregion

        #region Dispose

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Disposes the designer components only on an explicit Dispose, then lets the base
            // class release the rest.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion Dispose

        #region Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private CallingPointPairsDataGridView dataCallingPointPairs_;
        
        /// <summary>
        /// Anchors the grid to all four edges so it grows and shrinks with the view.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataCallingPointPairs_ = new DRAVOLIA.Vision.Vissig.CallingPointPairsDataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataCallingPointPairs_)).BeginInit();
            this.SuspendLayout();
            // 
            // dataCallingPointPairs_
            // 
            this.dataCallingPointPairs_.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataCallingPointPairs_.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataCallingPointPairs_.Location = new System.Drawing.Point(3, 3);
            this.dataCallingPointPairs_.Name = "dataCallingPointPairs_";
            this.dataCallingPointPairs_.Size = new System.Drawing.Size(646, 539);
            this.dataCallingPointPairs_.TabIndex = 0;
            // 
            // CallingPointPairView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.dataCallingPointPairs_);
            this.Name = "CallingPointPairView";
            this.Size = new System.Drawing.Size(652, 545);
            ((System.ComponentModel.ISupportInitialize)(this.dataCallingPointPairs_)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    }

    #endregion
}
