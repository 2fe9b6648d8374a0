/*
 * Shows and edits the balance parameters of one stage program in two grids: interstage parameters
 * in the upper panel and signal-group conditions in the lower one. Initialize adds the columns and
 * subscribes the grid events once. EnterView then loads the program for an id and fills both
 * grids, and LeaveView remembers the selected rows and empties the grids. User edits arrive as
 * grid events. The handlers convert cell seconds to milliseconds, send each change to
 * CommandProcessor as a command on currentProgram_, then revalidate the grids and raise item
 * events. A program that is not a StageProgram disables the view.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// The same type is passed to SetValidityOfItem when an interstage row has been created.
    /// </summary>
    [TypeRelatedView(typeof(EpicsBalanceParameter))]
    [RequiredPackage(PackageType.Epics)]

    public class BalanceParametersView : CommonView
    {
        /// <summary>
        /// Holds the value of cell 1 of the first selected signal-group row, saved in LeaveView and
        /// reselected in EnterView. Zero means nothing is remembered, so a row whose cell holds 0
        /// is never reselected.
        /// </summary>
        private int lastSelectedStageObject_;
        /// <summary>
        /// Works like lastSelectedStageObject_, but for the interstage grid.
        /// </summary>
        private int lastSelectedInterstageObject_;

        /// <summary>
        /// Set by EnterView and used by every fill method and handler below. It is null while the
        /// view shows a program that is not a StageProgram, and the view is disabled in that state.
        /// </summary>
        private StageProgram currentProgram_;

        private IContainer components;
        private BalanceSignalGroupParametersDataGridView dataBalanceSignalGroupParameters_;
        private BalanceInterstageParametersDataGridView dataBalanceInterstageParameters_;
        private SplitContainer splitContainer_;
        private Label lblInterstageParameters_;
        private Label lblSignalGroupConditions_;

        /// <summary>
        /// Builds only the controls and layout. The data columns and event handlers are added
        /// later, in Initialize.
        /// </summary>
        public BalanceParametersView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The grid setup runs after base.Initialize. It reads SignalControl for the interstage
        /// list and uses DoBalanceTranslation for headers and tooltips.
        /// </summary>
        public override void Initialize(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, CommandProcessor commandProcessor)
        {
            //Now invoke the base class algorithm to finish the initialization:
            base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);

            // Both grids get the same row-header width, 41 units scaled through the user
            // configuration.
            dataBalanceInterstageParameters_.RowHeadersWidth = userConfiguration.GetScaledWidth(41);
            dataBalanceSignalGroupParameters_.RowHeadersWidth = userConfiguration.GetScaledWidth(41);

            // Each initializer appends columns and subscribes handlers with +=. A second call to
            // Initialize would add the columns and handlers again.
            InitializeBalanceSignalGroupParametersDataGrid();
            InitializeBalanceInterstageParametersDataGrid();

        }

        #region CommonView Members

        public override void EnterView(int id)
        {
            base.EnterView(id);

            // The id selects which signal program the view edits. Each visit re-reads the program,
            // so the view holds no parameter values between visits.
            SignalGroupBasedSignalProgram program = SignalControl.GetSignalProgram(id);

            // Only a StageProgram carries the balance parameters used here. Any other program type
            // disables the view and returns before any fill, so the grids stay as LeaveView left
            // them, empty.
            if (program is StageProgram)
            {
                currentProgram_ = (StageProgram)program;
                Enabled = true;
            }
            else
            {
                currentProgram_ = null;
                Enabled = false;
                return;
            }

            // The signal-group grid is filled first. The interstage grid then refreshes its combo
            // list before its rows are filled.
            FillBalanceSignalGroupParameterDataGrid();

            RedrawAndFillBalanceInterstageParameterDataGrid();

            // Selection is restored only after both grids have been refilled, because
            // SelectRowForObject searches the rows that now exist.
            if ( lastSelectedStageObject_ != 0)
            {
                dataBalanceSignalGroupParameters_.SelectRowForObject(lastSelectedStageObject_);
            }

            if ( lastSelectedInterstageObject_ != 0)
            {
                dataBalanceInterstageParameters_.SelectRowForObject(lastSelectedInterstageObject_);
            }

        }

        public override void LeaveView(bool saveConfiguration)
        {
            base.LeaveView(saveConfiguration);

            // Cell 1 of the first selected row is unboxed to int. It must hold a boxed int, or the
            // cast throws before the grids are cleared.
            if (dataBalanceSignalGroupParameters_.SelectedRows != null && 0<dataBalanceSignalGroupParameters_.SelectedRows.Count)
            {
                lastSelectedStageObject_ = (int)dataBalanceSignalGroupParameters_.SelectedRows[0].Cells[1].Value;
            }

            if (dataBalanceInterstageParameters_.SelectedRows != null && 0< dataBalanceInterstageParameters_.SelectedRows.Count)
            {
                lastSelectedInterstageObject_ = (int)dataBalanceInterstageParameters_.SelectedRows[0].Cells[1].Value;
            }

            // Clearing inside BeginUpdate/EndUpdate empties each grid's table in one update. The
            // next EnterView then starts from empty tables.
            dataBalanceSignalGroupParameters_.BeginUpdate();
            dataBalanceSignalGroupParameters_.Data.Clear();
            dataBalanceSignalGroupParameters_.EndUpdate();

            dataBalanceInterstageParameters_.BeginUpdate();
            dataBalanceInterstageParameters_.Data.Clear();
            dataBalanceInterstageParameters_.EndUpdate();
        }

        /// <summary>
        /// RenameColumns runs after both grids' Translate calls, so its texts are the final headers
        /// for the columns tagged "No" and "Name".
        /// </summary>
        public override void TranslateView()
        {
            base.TranslateView();

            lblInterstageParameters_.Text = DoBalanceTranslation("Interstage parameters") + ":";
            lblSignalGroupConditions_.Text = DoBalanceTranslation("Signal-group conditions") + ":";

            dataBalanceSignalGroupParameters_.Translate();
            dataBalanceInterstageParameters_.Translate();
            RenameColumns();
        }

        /// <summary>
        /// Takes the interstage grid's own toolbar items and retitles items 0 and 3 as the add and
        /// delete buttons. The list must hold at least four items, or the indexing throws. The same
        /// indices 0 and 3 are used for add and delete in the context-menu handler.
        /// </summary>
        public override ICollection<ToolStripItem> GetAdditionalToolbarItems()
        {
            List<ToolStripItem> toolStripItems = new List<ToolStripItem>(dataBalanceInterstageParameters_.GetAdditionalToolbarItems());

            toolStripItems[0].ToolTipText = Translator.DoBalanceTranslation("Add BALANCE interstage");
            toolStripItems[3].ToolTipText = Translator.DoBalanceTranslation("Delete BALANCE interstage");

            return toolStripItems;
        }
        #endregion

        #region BalanceSignalGroupParameters

        /// <summary>
        /// Writes into the last row of the table, so the caller must add an empty row before
        /// calling. Cells 3 to 7 follow the order in which
        /// InitializeBalanceSignalGroupParametersDataGrid appends its five columns after the first
        /// three.
        /// </summary>
        private void FillBalanceSignalGroupParametersDataRow(SignalGroup signalGroup)
        {
            DataRow dataRow = dataBalanceSignalGroupParameters_.Data.Rows[dataBalanceSignalGroupParameters_.Data.Rows.Count - 1];

            BalanceSignalGroupParameter balanceSignalGroupParameter =
                currentProgram_.GetBalanceSignalGroupParameter(signalGroup.Id);

            FillDataRow(dataRow, balanceSignalGroupParameter);
            //affine mapping [s]<->[ms]
            dataRow[3] = balanceSignalGroupParameter.BalMinGreen / Configuration.MillisecondsPerSecond;
            // Times are stored in milliseconds and shown in seconds. For example, if
            // MillisecondsPerSecond is 1000, a stored 45000 is shown as 45.
            dataRow[4] = balanceSignalGroupParameter.BalOrigGreen / Configuration.MillisecondsPerSecond;
            dataRow[5] = balanceSignalGroupParameter.BalMaxGreen / Configuration.MillisecondsPerSecond;
            dataRow[6] = balanceSignalGroupParameter.BalWeightDelay;
            dataRow[7] = balanceSignalGroupParameter.Notes;

        }

        /// <summary>
        /// Builds one row per signal group in SignalControl.SignalGroups and looks up that group's
        /// balance parameter by group id. The row count therefore follows the signal groups, not
        /// the program's parameter list.
        /// </summary>
        private void FillBalanceSignalGroupParameterDataGrid()
        {
            dataBalanceSignalGroupParameters_.Data.Clear();

            foreach (SignalGroup signalGroup in SignalControl.SignalGroups)
            {
                DataRow dataRow = dataBalanceSignalGroupParameters_.Data.NewRow();

                // The row is added to the table before it is filled, because the fill helper
                // always takes the last row.
                dataBalanceSignalGroupParameters_.Data.Rows.Add(dataRow);

                FillBalanceSignalGroupParametersDataRow(signalGroup);
            }

            // Validation runs once, after all rows exist, so any cross-row checks see the complete
            // table.
            dataBalanceSignalGroupParameters_.ValidateBalanceSignalGroupParametersGrid();
        }

        #endregion

        #region BalanceInterstageParameters

        /// <summary>
        /// Column 3 is the interstage combo column that AddInterstageColumn appended during setup.
        /// Its item source is rebuilt from the current interstage programs, so programs added since
        /// the last visit can be picked.
        /// </summary>
        private void RedrawBalanceInterstageParameterDataGrid()
        {
            List<BaseObject> list = new List<BaseObject>(SignalControl.InterstagePrograms);

            DataGridViewComboBoxColumn comboBoxColumn;
            comboBoxColumn = (DataGridViewComboBoxColumn)dataBalanceInterstageParameters_.Columns[3];

            dataBalanceInterstageParameters_.AddComboBoxColumnDataSource(comboBoxColumn, list);
        }

        /// <summary>
        /// Also writes into the last row. Cell 3 receives the parameter's Id, which the combo
        /// column shows as its interstage. Cells 4 to 6 are start times converted from milliseconds
        /// to seconds, in the same way as the green times.
        /// </summary>
        private void FillBalanceInterstageParametersDataRow(BalanceInterstageParameter balanceInterstageParameter)
        {
            DataRow dataRow = dataBalanceInterstageParameters_.Data.Rows[dataBalanceInterstageParameters_.Data.Rows.Count - 1];

            FillDataRow(dataRow, balanceInterstageParameter);
            //affine mapping [s]<->[ms]
            dataRow[3] = balanceInterstageParameter.Id;
            dataRow[4] = balanceInterstageParameter.EarliestInterstageStart / Configuration.MillisecondsPerSecond;
            dataRow[5] = balanceInterstageParameter.OriginalInterstageStart / Configuration.MillisecondsPerSecond;
            dataRow[6] = balanceInterstageParameter.LatestInterstageStart / Configuration.MillisecondsPerSecond;
            dataRow[7] = balanceInterstageParameter.Notes;
        }

        /// <summary>
        /// Builds one row per BalanceInterstageParameter of currentProgram_. The interstage grid
        /// therefore lists only interstages already chosen for the program, not all of them.
        /// </summary>
        private void FillBalanceInterstageParameterDataGrid()
        {
            dataBalanceInterstageParameters_.Data.Clear();

            foreach (BalanceInterstageParameter balanceInterstageParameter in currentProgram_.BalanceInterstageParameters)
            {
                DataRow dataRow = dataBalanceInterstageParameters_.Data.NewRow();

                dataBalanceInterstageParameters_.Data.Rows.Add(dataRow);

                FillBalanceInterstageParametersDataRow(balanceInterstageParameter);
            }

            dataBalanceInterstageParameters_.ValidateBalanceInterstageParametersGrid();
        }

        /// <summary>
        /// The redraw runs before the fill, so the combo column already lists every id that the
        /// filled rows put into cell 3.
        /// </summary>
        private void RedrawAndFillBalanceInterstageParameterDataGrid()
        {
            dataBalanceInterstageParameters_.BeginUpdate();
            RedrawBalanceInterstageParameterDataGrid();
            FillBalanceInterstageParameterDataGrid();
            dataBalanceInterstageParameters_.EndUpdate();
        }

        #endregion

        #region Data-grid methods

        /// <summary>
        /// Columns are found by their Tag text, not by index. Both grids use "No" and "Name" for
        /// the same two columns, and each grid gets its own header texts. Both columns are made
        /// read-only.
        /// </summary>
        private void RenameColumns()
        {
            foreach (DataGridViewColumn dataGridViewcolumn in dataBalanceSignalGroupParameters_.Columns)
            {
                if (dataGridViewcolumn.Tag != null && dataGridViewcolumn.Tag.ToString() == "No")
                {
                    dataGridViewcolumn.HeaderText = DoBalanceTranslation("Signal Group Nr.");
                    dataGridViewcolumn.ReadOnly = true;
                }
                if (dataGridViewcolumn.Tag != null && dataGridViewcolumn.Tag.ToString() == "Name")
                {
                    dataGridViewcolumn.HeaderText = DoBalanceTranslation("Signal Group Name");
                    dataGridViewcolumn.ReadOnly = true;
                }
            }

            foreach (DataGridViewColumn dataGridViewcolumn in dataBalanceInterstageParameters_.Columns)
            {
                if (dataGridViewcolumn.Tag != null && dataGridViewcolumn.Tag.ToString() == "No")
                {
                    dataGridViewcolumn.HeaderText = DoBalanceTranslation("Interstage Nr.");
                    dataGridViewcolumn.ReadOnly = true;
                }
                if (dataGridViewcolumn.Tag != null && dataGridViewcolumn.Tag.ToString() == "Name")
                {
                    dataGridViewcolumn.HeaderText = DoBalanceTranslation("Interstage Name");
                    dataGridViewcolumn.ReadOnly = true;
                }

            }

        }

        /// <summary>
        /// Every create, remove, duplicate and edit-object option is switched off. The rows always
        /// match the signal groups and cannot be added or removed here.
        /// </summary>
        private void InitializeBalanceSignalGroupParametersDataGrid()
        {
            dataBalanceSignalGroupParameters_.BeginUpdate();

            dataBalanceSignalGroupParameters_.AllowCreatingObjects = false;
            dataBalanceSignalGroupParameters_.AllowRemovingObjects = false;
            dataBalanceSignalGroupParameters_.AllowDuplicatingObjects = false;
            dataBalanceSignalGroupParameters_.AllowEditingObjects = false;

            // Columns 1 and 2 are adjusted only if more than two columns already exist.
            if (dataBalanceSignalGroupParameters_.Columns.Count > 2)
            {
                dataBalanceSignalGroupParameters_.Columns[1].FillWeight = 10;
                dataBalanceSignalGroupParameters_.Columns[2].FillWeight = 20;
            }

            //affine mapping [s]<->[ms]
            dataBalanceSignalGroupParameters_.AddColumn("minimum_green", "Minimum Green", DoBalanceTranslation("Minimum Green"), 10, typeof(int), false);
            dataBalanceSignalGroupParameters_.GetLastColumn().ToolTipText = DoBalanceTranslation("Minimum green time of the signal group.");
            dataBalanceSignalGroupParameters_.AddColumn("original_green", "Original Green", DoBalanceTranslation("Original Green"), 10, typeof(int), false);
            dataBalanceSignalGroupParameters_.GetLastColumn().ToolTipText = DoBalanceTranslation("Original green time of the signal group.");
            dataBalanceSignalGroupParameters_.AddColumn("maximum_green", "Maximum Green", DoBalanceTranslation("Maximum Green"), 10, typeof(int), false);
            dataBalanceSignalGroupParameters_.GetLastColumn().ToolTipText = DoBalanceTranslation("Maximum green time of the signal group.");
            dataBalanceSignalGroupParameters_.AddColumn("weight_delay", "Weight", DoBalanceTranslation("Weight"), 10, typeof(Double), false);
            dataBalanceSignalGroupParameters_.GetLastColumn().ToolTipText = DoBalanceTranslation("Weight used for the signal group in the optimization.");
            dataBalanceSignalGroupParameters_.AddColumn("notes", "Notes", DoBalanceTranslation("Notes"), 20, typeof(string), false);

            // Column 6 is the weight column, the only double among the added columns. N1 shows it
            // with one decimal place.
            dataBalanceSignalGroupParameters_.Columns[6].DefaultCellStyle.Format = "N1";

            dataBalanceSignalGroupParameters_.ObjectHasChanged += dataBalanceSignalGroupParameters__ObjectHasChanged;
            dataBalanceSignalGroupParameters_.ResetTable += dataBalanceSignalGroupParameters__ResetTable;

            dataBalanceSignalGroupParameters_.EndUpdate();
        }

        /// <summary>
        /// Editing and duplicating are switched off, while creating and removing are left as the
        /// grid defaults. Rows are added and removed through the CreatingObject and ObjectRemoved
        /// handlers below.
        /// </summary>
        private void InitializeBalanceInterstageParametersDataGrid()
        {
            dataBalanceInterstageParameters_.BeginUpdate();

            dataBalanceInterstageParameters_.AllowEditingObjects = false;
            dataBalanceInterstageParameters_.AllowDuplicatingObjects = false;

            // The combo column is added only when the grid already has more than two columns. That
            // makes it column 3, the index that RedrawBalanceInterstageParameterDataGrid and the
            // change handler rely on.
            if (dataBalanceInterstageParameters_.Columns.Count > 2)
            {
                dataBalanceInterstageParameters_.Columns[1].Visible = false;
                dataBalanceInterstageParameters_.Columns[2].Visible = false;


                List<BaseObject> list = new List<BaseObject>(SignalControl.InterstagePrograms);
                dataBalanceInterstageParameters_.AddInterstageColumn(list);
                dataBalanceInterstageParameters_.GetLastColumn().SortMode = DataGridViewColumnSortMode.Automatic;
                dataBalanceInterstageParameters_.GetLastColumn().ToolTipText = DoBalanceTranslation("Interstages used for the BALANCE optimization.");

            }
            dataBalanceInterstageParameters_.AddColumn("earliest_start", "Earliest Start", DoBalanceTranslation("Earliest Start"), 10, typeof(int), false);
            dataBalanceInterstageParameters_.GetLastColumn().ToolTipText = DoBalanceTranslation("Earliest interstage start within the cycle.");
            dataBalanceInterstageParameters_.AddColumn("original_start", "Original Start", DoBalanceTranslation("Original Start"), 10, typeof(int), false);
            dataBalanceInterstageParameters_.GetLastColumn().ToolTipText = DoBalanceTranslation("Default value of the interstage start,\ne.g. taken from the fixed-time program.");
            dataBalanceInterstageParameters_.AddColumn("latest_start", "Latest Start", DoBalanceTranslation("Latest Start"), 10, typeof(int), false);
            dataBalanceInterstageParameters_.GetLastColumn().ToolTipText = DoBalanceTranslation("Latest interstage start within the cycle.");
            dataBalanceInterstageParameters_.AddColumn("notes", "Notes", DoBalanceTranslation("Notes"), 20, typeof(string), false);

            dataBalanceInterstageParameters_.CreatingObject += dataBalanceInterstageParameters__CreatingObject;
            dataBalanceInterstageParameters_.ObjectCreated += dataBalanceInterstageParameters__ObjectCreated;
            dataBalanceInterstageParameters_.ObjectHasChanged += dataBalanceInterstageParameters__ObjectHasChanged;
            dataBalanceInterstageParameters_.ObjectRemoved += dataBalanceInterstageParameters__ObjectRemoved;
            dataBalanceInterstageParameters_.CreatingOrCopyingObject += dataBalanceInterstageParameters__CreatingOrCopyingObject;
            dataBalanceInterstageParameters_.ContextMenuOpened += dataBalanceInterstageParameters__ContextMenuOpened;
            dataBalanceInterstageParameters_.ResetTable += dataBalanceInterstageParameters__ResetTable;
            dataBalanceInterstageParameters_.EndUpdate();
        }

        /// <summary>
        /// Builds the add command for the interstage program with this id and runs it through
        /// CommandProcessor. It then reads the new parameter back from currentProgram_ and hands it
        /// to the grid. The command must have applied the addition by the time AddCommand returns,
        /// or the lookup finds nothing.
        /// </summary>
        private void dataBalanceInterstageParameters__CreatingObject(object sender, CreateObjectEventArgs<BalanceInterstageParameter> e, int id)
        {
            string name = SignalControl.GetInterstageProgram(id).Name;

            AddBalanceInterstageParameterCommand command = new AddBalanceInterstageParameterCommand(SignalControl, Configuration, currentProgram_, id, name);

            CommandProcessor.AddCommand(this, command);

            BalanceInterstageParameter balanceInterstageParameter = currentProgram_.GetBalanceInterstageParameter(id);

            e.Object = balanceInterstageParameter;
        }

        /// <summary>
        /// Fills the new last row from the created parameter, then revalidates both grids. A new
        /// interstage can change which signal-group entries pass validation.
        /// </summary>
        private void dataBalanceInterstageParameters__ObjectCreated(object sender, ObjectRowEventArgs<BalanceInterstageParameter> e)
        {
             FillBalanceInterstageParametersDataRow(e.Object);
             //validate entries
             bool interstageParamDataGridValid = dataBalanceInterstageParameters_.ValidateBalanceInterstageParametersGrid();
             //revalidate original start for EPICS number used, because new interstage available
             bool signalGroupDataGridValid = dataBalanceSignalGroupParameters_.ValidateBalanceSignalGroupParametersGrid();

             //set the validity of the program
             SetValidityOfItem(typeof(EpicsBalanceParameter), currentProgram_.Id, interstageParamDataGridValid && signalGroupDataGridValid);
        }

        /// <summary>
        /// Removal is applied only while more than one parameter exists. For example, with two
        /// parameters, one is removed and both grids are revalidated.
        /// </summary>
        private void dataBalanceInterstageParameters__ObjectRemoved(object sender, ObjectRowEventArgs<BalanceInterstageParameter> e)
        {
            //at least one BALANCE interstage parameter must remain
            if (currentProgram_.BalanceInterstageParameters.Count > 1)
            {
                RemoveBalanceInterstageParameterCommand command = new RemoveBalanceInterstageParameterCommand(currentProgram_, e.Object.Id);

                CommandProcessor.AddCommand(this, command);

                //revalidate original start for EPICS number used
                dataBalanceInterstageParameters_.ValidateBalanceInterstageParametersGrid();
                dataBalanceSignalGroupParameters_.ValidateBalanceSignalGroupParametersGrid();
                OnItemRemoved(new ItemEventArgs(e.Object));
            }
            else
            {
                // With a single parameter no command is issued. Rebuilding the grid from the
                // program brings the removed row back.
                FillBalanceInterstageParameterDataGrid();
            }
        }

        /// <summary>
        /// Reads the edited row back into model units. For example, if MillisecondsPerSecond is
        /// 1000, an entry of 12 in cell 3 gives a minimum green of 12000. Cells 3 to 5 must hold
        /// ints, cell 6 a double and cell 7 a non-null value, or the casts and ToString throw.
        /// </summary>
        private void dataBalanceSignalGroupParameters__ObjectHasChanged(object sender, ObjectRowEventArgs<BalanceSignalGroupParameter> e)
        {
            DataGridViewRow modifiedRow = dataBalanceSignalGroupParameters_.Rows[e.RowIndex];
            BalanceSignalGroupParameter balanceSignalGroupParameter = e.Object;

            //affine mapping [s]<->[ms]
            int minGreen = (int)modifiedRow.Cells[3].Value * Configuration.MillisecondsPerSecond;
            int origGreen = (int)modifiedRow.Cells[4].Value * Configuration.MillisecondsPerSecond;
            int maxGreen = (int)modifiedRow.Cells[5].Value * Configuration.MillisecondsPerSecond;
            double delayWeight = (double)modifiedRow.Cells[6].Value;
            string notes = modifiedRow.Cells[7].Value.ToString();

            // If every value equals the stored parameter, no command is created, so a row that did
            // not really change adds nothing to the command history.
            if (minGreen == balanceSignalGroupParameter.BalMinGreen && origGreen == balanceSignalGroupParameter.BalOrigGreen && maxGreen == balanceSignalGroupParameter.BalMaxGreen && delayWeight == balanceSignalGroupParameter.BalWeightDelay && notes == balanceSignalGroupParameter.Notes)
            {
                return;
            }

            // The command stores the millisecond values and notes for this signal group in
            // currentProgram_. Validation and OnItemChanged follow it so they see the new values.
            ChangeBalanceSignalGroupParameterCommand command = new ChangeBalanceSignalGroupParameterCommand(currentProgram_, balanceSignalGroupParameter.Id, minGreen, origGreen, maxGreen, delayWeight, notes);

            CommandProcessor.AddCommand(this, command);

            dataBalanceSignalGroupParameters_.ValidateBalanceSignalGroupParametersGrid();

            OnItemChanged(new ItemEventArgs(balanceSignalGroupParameter));
        }

        /// <summary>
        /// Works like the signal-group handler, but cell 3 here is the interstage id chosen in the
        /// combo column. It can differ from the parameter's current Id when the user picks another
        /// interstage.
        /// </summary>
        private void dataBalanceInterstageParameters__ObjectHasChanged(object sender, ObjectRowEventArgs<BalanceInterstageParameter> e)
        {
            DataGridViewRow modifiedRow = dataBalanceInterstageParameters_.Rows[e.RowIndex];
            BalanceInterstageParameter balanceInterstageParameter = e.Object;

            int id = (int)modifiedRow.Cells[3].Value;
            //affine mapping [s]<->[ms]
            int earliestInterstageStart = (int)modifiedRow.Cells[4].Value * Configuration.MillisecondsPerSecond;
            int originalInterstageStart = (int)modifiedRow.Cells[5].Value * Configuration.MillisecondsPerSecond;
            int latestInterstageStart = (int)modifiedRow.Cells[6].Value * Configuration.MillisecondsPerSecond;
            string notes = modifiedRow.Cells[7].Value.ToString();

            if (id == balanceInterstageParameter.Id && earliestInterstageStart == balanceInterstageParameter.EarliestInterstageStart && originalInterstageStart == balanceInterstageParameter.OriginalInterstageStart && latestInterstageStart == balanceInterstageParameter.LatestInterstageStart && notes == balanceInterstageParameter.Notes)
            {
                return;
            }

            // Both the old Id and the new id are passed, so the command can move the parameter to
            // another interstage while it sets the times and notes.
            ChangeBalanceInterstageParameterCommand command = new ChangeBalanceInterstageParameterCommand(SignalControl, Configuration, currentProgram_, balanceInterstageParameter.Id, id, earliestInterstageStart, originalInterstageStart, latestInterstageStart, notes);

            CommandProcessor.AddCommand(this, command);
            // When the interstage itself changed, the signal-group grid is revalidated. The
            // interstage grid is also rebuilt from the program so its rows show the values after
            // the change.
            if (id != balanceInterstageParameter.Id)
            {
                //revalidate original start for EPICS number used
                dataBalanceSignalGroupParameters_.ValidateBalanceSignalGroupParametersGrid();
                FillBalanceInterstageParameterDataGrid();
            }
            dataBalanceInterstageParameters_.ValidateBalanceInterstageParametersGrid();
            OnItemChanged(new ItemEventArgs(balanceInterstageParameter));
        }

        /// <summary>
        /// Provides the id for a new row, taken as an unused balance interstage number of the
        /// current program.
        /// </summary>
        private void dataBalanceInterstageParameters__CreatingOrCopyingObject(object sender, GetIdEventArgs e)
        {
            e.Id = currentProgram_.GetUnusedBalanceInterstageNumber(SignalControl);
        }

        /// <summary>
        /// A negative columnIndex resets the whole signal-group table with an empty column name.
        /// Any other index resets one column, and its header text is shown in the question and
        /// passed to the command.
        /// </summary>
        private void dataBalanceSignalGroupParameters__ResetTable(object sender, EventArgs e, int columnIndex)
        {
            string question;
            string columnName;

            if (columnIndex < 0)
            {
                columnName = "";
                question = Translator.DoBalanceTranslation("The BALANCE signal-group conditions are reset to their default values.\nContinue?");
            }
            else
            {
                columnName = dataBalanceSignalGroupParameters_.Columns[columnIndex].HeaderText;
                question = string.Format(Translator.DoBalanceTranslation("The entries of column '{0}' are reset to their default values.\nContinue?"), columnName);
            }

            // Nothing changes unless the user answers Yes. Then the command runs, the grid is
            // refilled from the program, and OnItemChanged is raised with no specific item.
            if (MessageBox.Show(ParentForm, question, Translator.DoBalanceTranslation(UserConfiguration.DisplayName), MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                ResetBalanceSignalGroupParametersCommand command = new ResetBalanceSignalGroupParametersCommand(SignalControl, currentProgram_, columnIndex, columnName);

                CommandProcessor.AddCommand(this, command);
                FillBalanceSignalGroupParameterDataGrid();
                OnItemChanged(new ItemEventArgs(null));
            }
        }

        /// <summary>
        /// The interstage grid uses two negative codes. -2 or lower resets and takes the
        /// interstages from the fixed-time program, -1 resets and keeps the selected interstages,
        /// and 0 or higher resets one column. columnName stays null for both whole-table cases.
        /// </summary>
        private void dataBalanceInterstageParameters__ResetTable(object sender, EventArgs e, int columnIndex)
        {
            string question;
            string columnName = null;

            if (columnIndex < -1)
            {
                question = Translator.DoBalanceTranslation("The BALANCE interstage parameters are reset to their default values.\nThe selected interstages are taken from the fixed-time program.\nContinue?");
            }
            else if (columnIndex < 0)
            {
                question = Translator.DoBalanceTranslation("The BALANCE interstage parameters are reset to their default values.\nThe selected interstages remain unchanged.\nContinue?");
            }
            else
            {
                columnName = dataBalanceInterstageParameters_.Columns[columnIndex].HeaderText;
                question = string.Format(Translator.DoBalanceTranslation("The entries of column '{0}' are reset to their default values.\nContinue?"), columnName);
            }

            if (MessageBox.Show(ParentForm, question, Translator.DoBalanceTranslation(UserConfiguration.DisplayName), MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                ResetBalanceInterstageParametersCommand command = new ResetBalanceInterstageParametersCommand(SignalControl, Configuration, currentProgram_, columnIndex, columnName);

                CommandProcessor.AddCommand(this, command);
                FillBalanceInterstageParameterDataGrid();
                OnItemChanged(new ItemEventArgs(null));
            }
        }

        /// <summary>
        /// Item 0 (add) is enabled only while the program has fewer parameters than there are
        /// interstage programs. For example, with 3 interstage programs and 3 parameters, add is
        /// disabled.
        /// </summary>
        private void dataBalanceInterstageParameters__ContextMenuOpened(object sender, EventArgs e)
        {
            ContextMenuStrip contextMenu = (ContextMenuStrip)sender;

            if (contextMenu.Items.Count > 3)
            {
                ((ToolStripMenuItem)contextMenu.Items[0]).Enabled = currentProgram_.BalanceInterstageParameters.Count < SignalControl.InterstagePrograms.Count;

                // Delete keeps whatever enabled state the grid gave it, and it also needs more
                // than one parameter, the same limit that the ObjectRemoved handler enforces.
                ToolStripMenuItem deleteMenu = (ToolStripMenuItem)contextMenu.Items[3];
                deleteMenu.Enabled = deleteMenu.Enabled && currentProgram_.BalanceInterstageParameters.Count > 1;
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Disposes components only when disposing is true and components is set, then lets the
        /// base class release the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a horizontal split. The interstage label and grid go in the upper Panel1 and
        /// the signal-group label and grid in the lower Panel2, with each grid at y 20 below its
        /// label. The BeginInit and SuspendLayout calls at the start are paired with EndInit and
        /// ResumeLayout at the end.
        /// </summary>
        private void InitializeComponent()
        {
            dataBalanceSignalGroupParameters_ = new BalanceSignalGroupParametersDataGridView();
            dataBalanceInterstageParameters_ = new BalanceInterstageParametersDataGridView();
            lblInterstageParameters_ = new Label();
            lblSignalGroupConditions_ = new Label();
            splitContainer_ = new SplitContainer();
            ((ISupportInitialize)dataBalanceInterstageParameters_).BeginInit();
            ((ISupportInitialize)dataBalanceSignalGroupParameters_).BeginInit();
            splitContainer_.Panel1.SuspendLayout();
            splitContainer_.Panel2.SuspendLayout();
            splitContainer_.SuspendLayout();
            SuspendLayout();
            // 
            // dataBalanceSignalGroupParameters_
            // 
            dataBalanceSignalGroupParameters_.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dataBalanceSignalGroupParameters_.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataBalanceSignalGroupParameters_.Location = new Point(0, 20);
            dataBalanceSignalGroupParameters_.Name = "dataBalanceSignalGroupParameters_";
            dataBalanceSignalGroupParameters_.Size = new Size(643, 325);
            dataBalanceSignalGroupParameters_.TabIndex = 0;
            // 
            // dataBalanceInterstageParameters_
            // 
            dataBalanceInterstageParameters_.AllowUserToAddRows = false;
            dataBalanceInterstageParameters_.AllowUserToDeleteRows = false;
            dataBalanceInterstageParameters_.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dataBalanceInterstageParameters_.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dataBalanceInterstageParameters_.BackgroundColor = SystemColors.Control;
            dataBalanceInterstageParameters_.BorderStyle = BorderStyle.None;
            dataBalanceInterstageParameters_.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataBalanceInterstageParameters_.Location = new Point(0, 20);
            dataBalanceInterstageParameters_.Name = "dataBalanceInterstageParameters_";
            dataBalanceInterstageParameters_.Size = new Size(643, 172);
            dataBalanceInterstageParameters_.TabIndex = 0;
            lblInterstageParameters_.AutoSize = true;
            lblSignalGroupConditions_.AutoSize = true;
            // 
            // splitContainer_
            // 
            splitContainer_.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            splitContainer_.Location = new Point(3, 3);
            splitContainer_.Name = "splitContainer_";
            splitContainer_.Orientation = System.Windows.Forms.Orientation.Horizontal;
            splitContainer_.Size = new Size(646, 548);
            splitContainer_.SplitterDistance = 200;
            splitContainer_.TabIndex = 0;
            splitContainer_.Panel2.Controls.Add(dataBalanceSignalGroupParameters_);
            splitContainer_.Panel2.Controls.Add(lblSignalGroupConditions_);
            splitContainer_.Panel1.Controls.Add(dataBalanceInterstageParameters_);
            splitContainer_.Panel1.Controls.Add(lblInterstageParameters_);
            // 
            // lblInterstageParameters_
            // 
            lblInterstageParameters_.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            lblInterstageParameters_.Location = new Point(0, 0);
            lblInterstageParameters_.Name = "lblInterstageParameters_";
            lblInterstageParameters_.Size = new Size(130, 15);
            lblInterstageParameters_.Text = "Interstage parameters:";
            lblInterstageParameters_.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblSignalGroupConditions_
            // 
            lblSignalGroupConditions_.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            lblSignalGroupConditions_.Location = new Point(0, 0);
            lblSignalGroupConditions_.Name = "lblSignalGroupConditions_";
            lblSignalGroupConditions_.Size = new Size(130, 15);
            lblSignalGroupConditions_.Text = "Signal-group conditions:";
            lblSignalGroupConditions_.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // BalanceParametersView
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            Controls.Add(splitContainer_);
            Name = "BalanceParametersView";
            Size = new Size(652, 545);
            ((ISupportInitialize)dataBalanceInterstageParameters_).EndInit();
            ((ISupportInitialize)dataBalanceSignalGroupParameters_).EndInit();
            splitContainer_.Panel1.ResumeLayout(false);
            splitContainer_.Panel2.ResumeLayout(false);
            splitContainer_.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
