/*
 * Shows the controller's signal groups in an editable grid and turns each grid edit into a command
 * run by the shared command processor, so every change goes through that processor. When the view
 * is entered, the grid is rebuilt from the signal groups sorted by id, and the selected group id
 * is remembered when the view is left. When the EPICS package is licensed, the grid has five fixed
 * columns followed by three columns per stage program: cyclical, minimum red and maximum red.
 * Those per-program columns are rebuilt only when the set or order of stage programs no longer
 * matches them. Grid events for create, copy, remove, edit, checkbox toggle and id validation are
 * wired once during Initialize, and each handler revalidates the grid and raises the matching item
 * event.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    [RequiredPackage(PackageType.Simple | PackageType.Full | PackageType.Epics)]
    public class SignalGroupsView : CommonView
    {
        /// <summary>
        /// lastSelectedObject_ holds the id of the group selected when the view was last left, and
        /// 0 means nothing is remembered. In EPICS mode the fixed columns are the indexes 0 to 4,
        /// and the block for program index k starts at 5 + 3k.
        /// </summary>
        private int lastSelectedObject_; const int numberFixColumnsEpics = 5; const int numberColumnsPerProgram = 3;
        private System.ComponentModel.IContainer components;
        private SignalGroupsDataGridView dataSignalGroups_;

        public SignalGroupsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the whole grid only when the undone command added, changed or removed a signal
        /// group; other commands leave the rows as they are.
        /// </summary>
        void commandProcessor_CommandUndone(object sender, CommandEventArgs commandEventArgs)
        {
            if (commandEventArgs.Command is AddSignalGroupCommand || commandEventArgs.Command is ChangeSignalGroupCommand
                || commandEventArgs.Command is RemoveSignalGroupCommand)
            {
                FillSignalGroupDataGrid();
            }
        }

        /// <summary>
        /// Uses the same filter as the undo handler, so a redo of a signal group add, change or
        /// remove shows up in the grid.
        /// </summary>
        void commandProcessor_CommandRedone(object sender, CommandEventArgs commandEventArgs)
        {
            if (commandEventArgs.Command is AddSignalGroupCommand || commandEventArgs.Command is ChangeSignalGroupCommand
                || commandEventArgs.Command is RemoveSignalGroupCommand)
            {
                FillSignalGroupDataGrid();
            }
        }

        public override void Initialize(SignalControl signalControl, Configuration configuration,
            UserConfiguration userConfiguration, CommandProcessor commandProcessor)
        {
            base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);
            // Row header width comes from a base of 41 scaled by the user configuration, so the
            // header keeps its proportion under display scaling.
            this.dataSignalGroups_.RowHeadersWidth = userConfiguration.GetScaledWidth(41F);
            // Columns are created here, after base.Initialize, because IsEpicsMode reads the
            // licence from UserConfiguration, which the base call provides.
            InitializeSignalGroupsDataGrid();
        }

        public override void EnterView(int id)
        {
            base.EnterView(id);
            // The grid is emptied when the view is left, so it must be refilled here before a
            // remembered row can be selected again.
            FillSignalGroupDataGrid();
            // Because 0 doubles as "nothing remembered", a group whose id is 0 is never selected
            // again.
            if (lastSelectedObject_ != 0)
            {
                dataSignalGroups_.SelectRowForObject(lastSelectedObject_);
            }
        }

        public override void LeaveView(bool saveConfiguration)
        {
            base.LeaveView(saveConfiguration);
            if (dataSignalGroups_.SelectedRows != null && 0 < dataSignalGroups_.SelectedRows.Count)
            {
                // Column 1 holds the signal group id, and only the first selected row is
                // remembered.
                lastSelectedObject_ = (int)dataSignalGroups_.SelectedRows[0].Cells[1].Value;
            }
            // Clearing the data table between BeginUpdate and EndUpdate drops every row, so the
            // grid does not keep stale data while another view is active.
            this.dataSignalGroups_.BeginUpdate();
            this.dataSignalGroups_.Data.Clear();
            this.dataSignalGroups_.EndUpdate();
        }

        public override void TranslateView()
        {
            base.TranslateView();
            dataSignalGroups_.Translate();
            foreach (DataGridViewColumn viewColumn in dataSignalGroups_.Columns)
            {
                // Only per-program columns are matched here, by their data property prefix,
                // because their headers end in a program id that the base Translate cannot supply.
                if ((viewColumn.DataPropertyName).StartsWith("cyclical_") || (viewColumn.DataPropertyName).StartsWith("minimum_red_") || (viewColumn.DataPropertyName).StartsWith("maximum_red_"))
                {
                    // The header is the translated Tag text followed by whatever follows the last
                    // underscore. For example, "maximum_red_3" keeps "3", the program id, as its
                    // suffix.
                    viewColumn.HeaderText = Translator.Translate(viewColumn.Tag.ToString()) + viewColumn.DataPropertyName.Substring(viewColumn.DataPropertyName.LastIndexOf('_') + 1);
                }
            }
        }
        
        public override ICollection<ToolStripItem> GetAdditionalToolbarItems()
        {
            return dataSignalGroups_.GetAdditionalToolbarItems();
        }

        bool IsEpicsMode()
        {
            return UserConfiguration.License.IsPackageType(PackageType.Epics);
        }

        /// <summary>
        /// Writes into the last row of the data table, so the caller must add the row for this
        /// group before calling. The shared overload fills the leading columns, and this method
        /// adds notes and the EPICS columns.
        /// </summary>
        private void FillDataRow(SignalGroup signalGroup)
        {
            DataRow dataRow = dataSignalGroups_.Data.Rows[dataSignalGroups_.Data.Rows.Count - 1];
            this.FillDataRow(dataRow, signalGroup);
            dataRow[3] = signalGroup.Notes;
            if (IsEpicsMode())
            {
                dataRow[4] = ObjectsDataGridView<SignalGroup>.BoolToStageActivation(signalGroup.UnderEpicsControl);
                int programIndex = 0;
                // Walks the stage programs in the same order used to build the columns, so
                // programIndex k fills the block at 5 + 3k. For example, k = 2 fills columns 11,
                // 12 and 13.
                foreach (StageProgram stageProgram in SignalControl.StagePrograms())
                {
                    EpicsSignalGroupParameter epicsParameter = stageProgram.GetEpicsSignalGroupParameter(signalGroup.Id);
                    dataRow[5 + programIndex * SignalGroupsView.numberColumnsPerProgram] = ObjectsDataGridView<SignalGroup>.BoolToStageActivation(epicsParameter.Cyclical);
                    // The stored red times are divided by 1000 for display, so a stored 5000
                    // appears as 5. The edit handler multiplies by 1000 on the way back.
                    dataRow[6 + programIndex * SignalGroupsView.numberColumnsPerProgram] = epicsParameter.EpicsMinRed / 1000;
                    dataRow[7 + programIndex * SignalGroupsView.numberColumnsPerProgram] = epicsParameter.EpicsMaxRed / 1000;
                    programIndex++;
                }
            }
        }

        private void FillSignalGroupDataGrid()
        {
            dataSignalGroups_.BeginUpdate();
            dataSignalGroups_.Data.Clear();
            // Columns are brought in line with the current stage programs before any row is
            // filled, so the per-program indexes used by FillDataRow exist.
            if (IsEpicsMode())
            {
                UpdateEpicsSignalGroupParameterColumns();
            }
            // Sorts a copy of the groups, so the grid lists them by ascending id while the
            // controller's own collection keeps its order.
            List<SignalGroup> signalGroups = new List<SignalGroup>(SignalControl.SignalGroups);
            signalGroups.Sort(delegate(SignalGroup lhs, SignalGroup rhs) { return lhs.Id.CompareTo(rhs.Id); });
            foreach (SignalGroup signalGroup in signalGroups)
            {
                DataRow dataRow = dataSignalGroups_.Data.NewRow();
                // The row is added before FillDataRow runs, because FillDataRow always writes into
                // the last row of the table.
                dataSignalGroups_.Data.Rows.Add(dataRow);
                FillDataRow(signalGroup);
            }
            dataSignalGroups_.ValidateSignalGroupsGrid(SignalControl, IsEpicsMode());
            dataSignalGroups_.EndUpdate();
        }

        /// <summary>
        /// Column layout depends on the licence at Initialize time. In EPICS mode the "under EPICS
        /// control" column lands at index 4, after the notes column at index 3, which gives the
        /// five fixed columns.
        /// </summary>
        private void InitializeSignalGroupsDataGrid()
        {
            dataSignalGroups_.BeginUpdate();
            dataSignalGroups_.AllowCreatingObjects = true;
            dataSignalGroups_.AddColumn("notes", "Notes", Translate("Notes"), 40, typeof (string), true);
            if (IsEpicsMode())
            {
                dataSignalGroups_.AddEpicsActivationColumn("under_epics_control", "Under EPICS control", DoBalanceTranslation("Under EPICS control"), 10, false);
                // Columns 1 to 3 get weights of 5, 10 and 20, so the notes column takes the
                // largest share of the width among these three.
                dataSignalGroups_.Columns[1].FillWeight = 5;
                dataSignalGroups_.Columns[2].FillWeight = 10;
                dataSignalGroups_.Columns[3].FillWeight = 20;
                dataSignalGroups_.Columns[4].ToolTipText = DoBalanceTranslation("A signal group controlled by EPICS is respected in identifying the current stage.");
                RedrawEpicsSignalGroupParameterColumns();
            }
            // Handlers are attached once, here, and stay for the life of the view, while the
            // grid's rows are refilled on each visit.
            dataSignalGroups_.CreatingObject += dataSignalGroups_CreatingObject;
            dataSignalGroups_.ObjectCreated += dataSignalGroups_ObjectCreated;
            dataSignalGroups_.ObjectHasChanged += dataSignalGroups_ObjectHasChanged;
            dataSignalGroups_.ObjectRemoved += dataSignalGroups_ObjectRemoved;
            dataSignalGroups_.ValidatingObjectId += dataSignalGroups_ValidatingObjectId;
            dataSignalGroups_.CreatingOrCopyingObject += dataSignalGroups_CreatingOrCopyingObject;
            dataSignalGroups_.ObjectCopied += dataSignalGroups_ObjectCopied;
            dataSignalGroups_.GotoObject += dataSignalGroups_GotoObject;
            dataSignalGroups_.BoolValueHasChanged += dataSignalGroups_BoolValueHasChanged;
            dataSignalGroups_.EndUpdate();
        }

        /// <summary>
        /// Trims the data table back to the five fixed columns and then appends three columns per
        /// stage program in enumeration order. The names embed the program id, as in "cyclical_4",
        /// so they can be matched later.
        /// </summary>
        private void RedrawEpicsSignalGroupParameterColumns()
        {
            while (dataSignalGroups_.Data.Columns.Count > numberFixColumnsEpics)
            {
                dataSignalGroups_.Data.Columns.RemoveAt(dataSignalGroups_.Data.Columns.Count - 1);
            }
            foreach (StageProgram stageProgram in SignalControl.StagePrograms())
            {
                dataSignalGroups_.AddEpicsActivationColumn("cyclical_" + stageProgram.Id, "Cyclical in P", DoBalanceTranslation("Cyclical in P") + stageProgram.Id, 10, false);
                DataGridViewColumn dataGridViewColumn = dataSignalGroups_.GetLastColumn();
                // Per-program columns are marked not sortable, so the row order stays the
                // ascending id order set when the grid is filled.
                dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridViewColumn.ToolTipText = DoBalanceTranslation("A non-cyclical signal group gets Green only on demand.");
                dataSignalGroups_.AddColumn("minimum_red_" + stageProgram.Id, "Minimum Red in P", DoBalanceTranslation("Minimum Red in P") + stageProgram.Id, 10, typeof (int), false);
                DataGridViewColumn dataGridViewColumn2 = dataSignalGroups_.GetLastColumn();
                dataGridViewColumn2.SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridViewColumn2.ToolTipText = DoBalanceTranslation("Time span before which the signal group may not get Green.");
                dataSignalGroups_.AddColumn("maximum_red_" + stageProgram.Id, "Maximum Red in P", DoBalanceTranslation("Maximum Red in P") + stageProgram.Id, 10, typeof (int), false);
                DataGridViewColumn dataGridViewColumn3 = dataSignalGroups_.GetLastColumn();
                dataGridViewColumn3.SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridViewColumn3.ToolTipText = DoBalanceTranslation("Time span after which the signal group must get Green,\nstarting either with the end of last Green (cyclical) or with a demand (non-cyclical).");
            }
        }

        /// <summary>
        /// Reports true when the column layout is stale, either because the column count differs or
        /// because a cyclical column name does not match the program at that position. For example,
        /// two programs need 5 + 2 × 3 = 11 columns, with "cyclical_&lt;id&gt;" at indexes 5 and 8.
        /// </summary>
        private bool SignalProgramsChanged()
        {
            if (dataSignalGroups_.Data.Columns.Count != (numberFixColumnsEpics + (SignalControl.StagePrograms().Count * numberColumnsPerProgram)))
            {
                return true;
            }
            int programIndex = 0;
            foreach (StageProgram stageProgram in SignalControl.StagePrograms())
            {
                // Only the cyclical column of each block is checked, since all three columns of a
                // block are always created together by the redraw.
                if (dataSignalGroups_.Data.Columns[5 + programIndex * numberColumnsPerProgram].ColumnName != "cyclical_" + stageProgram.Id)
                {
                    return true;
                }
                programIndex++;
            }
            return false;
        }

        private void UpdateEpicsSignalGroupParameterColumns()
        {
            dataSignalGroups_.BeginUpdate();
            // Columns are redrawn only when the layout is stale, so a plain refill keeps the
            // existing program columns.
            if (SignalProgramsChanged())
            {
                RedrawEpicsSignalGroupParameterColumns();
            }
            dataSignalGroups_.EndUpdate();
        }

        /// <summary>
        /// The grid supplies the new id. The group is created through a command and then read back
        /// from the controller by that id, so the row is bound to the stored object.
        /// </summary>
        private void dataSignalGroups_CreatingObject(object sender, CreateObjectEventArgs<SignalGroup> e, int id)
        {
            // Default name is the translated "Signal group" followed by the id, as in "Signal
            // group 7".
            var name = Translate("Signal group") + " " + id;
            int sequenceId = SignalStateSequence.GERMANY_CAR;
            bool startGreenAsNormalFirstSignalGroup = true;
            // When the calling application is "VISUM", the VISUM default sequence is used, and the
            // start-green flag follows the EPICS package instead of staying true.
            if (UserConfiguration.CallingApplication == "VISUM")
            {
                sequenceId = SignalStateSequence.VISUM_DEFAULT;
                startGreenAsNormalFirstSignalGroup = UserConfiguration.License.IsPackageType(PackageType.Epics);
            }
            var addSignalGroupCommand = new AddSignalGroupCommand(SignalControl, Configuration, UserConfiguration, id, name, sequenceId, startGreenAsNormalFirstSignalGroup);
            CommandProcessor.AddCommand(this, addSignalGroupCommand);
            SignalGroup signalGroup = SignalControl.GetSignalGroup(id);
            e.Object = signalGroup;
        }

        private void dataSignalGroups_ObjectCreated(object sender, ObjectRowEventArgs<SignalGroup> e)
        {
            // Relies on the new row being the last row of the data table, because FillDataRow
            // writes there.
            FillDataRow(e.Object);
            // The validation result is passed on as the validity of the signal group item type.
            SetValidityOfItem(typeof(SignalGroup), 0, dataSignalGroups_.ValidateSignalGroupsGrid(SignalControl, IsEpicsMode()));
            OnItemAdded(new ItemEventArgs(e.Object));
        }
        
        private void dataSignalGroups_ObjectRemoved(object sender, ObjectRowEventArgs<SignalGroup> e)
        {
            // The removal runs as a command first, so it can be undone, and listeners are notified
            // afterwards.
            RemoveSignalGroupCommand removeSignalGroupCommand = new RemoveSignalGroupCommand(SignalControl, e.Object.Id);
            CommandProcessor.AddCommand(this, removeSignalGroupCommand);
            OnItemRemoved(new ItemEventArgs(e.Object));
        }

        private void dataSignalGroups_ObjectHasChanged(object sender, ObjectRowEventArgs<SignalGroup> e)
        {
            DataGridViewRow dataGridViewRow = dataSignalGroups_.Rows[e.RowIndex];
            SignalGroup signalGroup = e.Object;
            // Id and name are read back from the edited grid row and compared with the stored
            // group, so an edit that leaves them unchanged adds no command.
            int newSignalGroupId = GetId(dataGridViewRow);
            var newSignalGroupName = GetName(dataGridViewRow);
            bool changedSomething = false;

            if (newSignalGroupId != signalGroup.Id || newSignalGroupName != signalGroup.Name)
            {
                changedSomething = true;
                // The command takes the old id to find the group, together with the new id and
                // name. The group's current notes are passed on unchanged.
                ChangeSignalGroupCommand changeSignalGroupCommand = new ChangeSignalGroupCommand(SignalControl, signalGroup.Id, newSignalGroupId, newSignalGroupName, signalGroup.Notes);
                CommandProcessor.AddCommand(this, changeSignalGroupCommand);
            }
            if (IsEpicsMode())
            {
                int programIndex = 0;
                foreach (StageProgram stageProgram in SignalControl.StagePrograms())
                {
                    EpicsSignalGroupParameter epicsParameter = stageProgram.GetEpicsSignalGroupParameter(signalGroup.Id);
                    // Grid values are in the display unit and are multiplied by 1000 to match the
                    // stored values. For example, an entered 7 becomes 7000.
                    var newEpicsMinRed = 1000 * (int)dataGridViewRow.Cells[6 + programIndex * numberColumnsPerProgram].Value;
                    var newEpicsMaxRed = 1000 * (int)dataGridViewRow.Cells[7 + programIndex * numberColumnsPerProgram].Value;
                    // Minimum and maximum red are compared separately, so each changed value gets
                    // its own command and can be undone on its own.
                    if (epicsParameter.EpicsMinRed != newEpicsMinRed)
                    {
                        changedSomething = true;
                        ChangeEpicsMinRedCommand changeEpicsMinRedCommand = new ChangeEpicsMinRedCommand(stageProgram, signalGroup.Id, newEpicsMinRed);
                        CommandProcessor.AddCommand(this, changeEpicsMinRedCommand);
                    }
                    if (epicsParameter.EpicsMaxRed != newEpicsMaxRed)
                    {
                        changedSomething = true;
                        ChangeEpicsMaxRedCommand changeEpicsMaxRedCommand = new ChangeEpicsMaxRedCommand(stageProgram, signalGroup.Id, newEpicsMaxRed);
                        CommandProcessor.AddCommand(this, changeEpicsMaxRedCommand);
                    }
                    programIndex++;
                }
            }
            // Validation and the change event happen only when at least one command was added.
            if (changedSomething)
            {
                dataSignalGroups_.ValidateSignalGroupsGrid(SignalControl, IsEpicsMode());
                base.OnItemChanged(new ItemEventArgs(signalGroup));
            }
        }

        private void dataSignalGroups_ValidatingObjectId(object sender, ObjectIdValidatingEventArgs<SignalGroup> e)
        {
            // Cancels the id edit when ObjectIdForbidden rejects it, given the edited object and
            // the group that already has that id, which may be absent.
            e.Cancel = ObjectIdForbidden(e.Object, SignalControl.GetSignalGroup(e.Id));
        }

        private void dataSignalGroups_CreatingOrCopyingObject(object sender, GetIdEventArgs e)
        {
            // New and copied rows both start from an id that the controller reports as unused.
            e.Id = SignalControl.GetUnusedSignalGroupNumber();
        }

        private void dataSignalGroups_ObjectCopied(object sender, CopyObjectRowEventArgs<SignalGroup> e)
        {
            // The copy command receives the new id and the source id. The copy is then read back
            // by the new id and handed to the grid before the row is filled.
            CopySignalGroupCommand copySignalGroupCommand = new CopySignalGroupCommand(SignalControl, Configuration, e.Id, e.OriginalObject.Id);
            CommandProcessor.AddCommand(this, copySignalGroupCommand);
            var signalGroup = SignalControl.GetSignalGroup(e.Id);
            e.CopiedObject = signalGroup;
            FillDataRow(signalGroup);
            SetValidityOfItem(typeof(SignalGroup), 0, dataSignalGroups_.ValidateSignalGroupsGrid(SignalControl, IsEpicsMode()));
            OnItemAdded(new ItemEventArgs(signalGroup));
        }

        private void dataSignalGroups_GotoObject(object sender, ObjectRowEventArgs<SignalGroup> e)
        {
            SelectItem(typeof(SignalGroup), e.Object.Id);
        }

        /// <summary>
        /// colIndex 4 is the "under EPICS control" checkbox, and the cyclical checkbox of program
        /// index k is at 5 + 3k, for example 5, 8 and 11 for three programs. The commands carry no
        /// new value, only the group and program.
        /// </summary>
        private void dataSignalGroups_BoolValueHasChanged(object sender, ObjectRowEventArgs<SignalGroup> e, int colIndex)
        {
            DataGridViewRow dataGridViewRow = dataSignalGroups_.Rows[e.RowIndex];
            int programIndex = 0; SignalGroup signalGroup = e.Object;
            if (colIndex == 4)
            {
                ChangeSignalGroupUnderEpicsControlCommand changeEventHandlingCommand = new ChangeSignalGroupUnderEpicsControlCommand(SignalControl, signalGroup);
                CommandProcessor.AddCommand(this, changeEventHandlingCommand);
            }
            foreach (StageProgram stageProgram in SignalControl.StagePrograms())
            {
                if (colIndex == 5 + (programIndex * numberColumnsPerProgram))
                {
                    ChangeCyclicalityCommand changeEventHandlingCommand = new ChangeCyclicalityCommand(SignalControl, stageProgram, signalGroup.Id);
                    CommandProcessor.AddCommand(this, changeEventHandlingCommand);
                }
                programIndex++;
            }
            // Validation and the change event run after every checkbox event, even when the column
            // matched none of the cases above.
            dataSignalGroups_.ValidateSignalGroupsGrid(SignalControl, IsEpicsMode());
            base.OnItemChanged(new ItemEventArgs(e.Object));
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only during an explicit dispose and only when it was created,
            // so a finalizer call or a view that never created a container skips it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a single grid anchored on all four sides fills the view, with a 3-pixel
        /// margin on each side.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataSignalGroups_ = new SignalGroupsDataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataSignalGroups_)).BeginInit();
            this.SuspendLayout();
            this.dataSignalGroups_.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.dataSignalGroups_.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataSignalGroups_.Location = new System.Drawing.Point(3, 3);
            this.dataSignalGroups_.Name = "dataSignalGroups_";
            this.dataSignalGroups_.Size = new System.Drawing.Size(646, 539);
            this.dataSignalGroups_.TabIndex = 0;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.dataSignalGroups_);
            this.Name = "SignalGroupView";
            this.Size = new System.Drawing.Size(652, 545);
            ((System.ComponentModel.ISupportInitialize)(this.dataSignalGroups_)).EndInit();
            this.ResumeLayout(false);
        }
    
    }
}
