/*
 * Edits one interstage program: its name, its from and to stages, its begin, end and virtual end
 * times, and the per-signal-group state times shown in an interstage grid. Initialize must run
 * first, because it sizes the grid headers and creates the width storage. EnterView then loads the
 * program for an id into the controls and grid, and LeaveView saves the grid's display options and
 * sizes, clears everything and detaches the grid handlers. Each user change is wrapped in a
 * command and passed to the command processor; depending on the handler, the view then resets the
 * time controls, refills the grid, re-validates the program and the stage programs that use it,
 * and raises OnItemChanged. The shared isInitializing_ flag mutes the handlers while the view
 * changes controls itself, so programmatic updates are not taken for user edits. The program holds
 * times in milliseconds, and the numeric controls show them in seconds.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Displays signal programs in a table and graphical way.
    /// </summary>
    [TypeRelatedView(typeof(InterstageProgram))]
    [RequiredPackage(PackageType.Full | PackageType.Epics)]
    public class EditInterstageView : CommonView
    {
        /// <summary>True during initialization. No events.</summary>
        private bool isInitializing_;

        /// <summary>The current signal program to edit.</summary>
        private InterstageProgram currentProgram_;

        /// <summary>Storage of column widths and row heights.</summary>
        private WidthStorage storage_;

        /// <summary>Container of the designer components.</summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Special initialization.
        /// </summary>
        public EditInterstageView()
        {
            // Creates and lays out the designer controls and wires their events. The width storage
            // and the current program are only set later, by Initialize and EnterView.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes the window.
        /// </summary>
        /// <param name="signalControl">Reference to the signal control.</param>
        /// <param name="configuration">Reference to the global configuration.</param>
        /// <param name="userConfiguration">Reference to the user configuration.</param>
        /// <param name="commandProcessor">Reference to the command processor.</param>
        public override void Initialize(SignalControl signalControl,
                                        Configuration configuration,
                                        UserConfiguration userConfiguration,
                                        CommandProcessor commandProcessor)
        {
            base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);

            // Header sizes are given unscaled, 41 wide and 34 high, and are converted by the user
            // configuration's scaling methods before the grid gets them.
            dataInterstage_.RowHeadersWidth = userConfiguration.GetScaledWidth(41f);
            dataInterstage_.ColumnHeadersHeight = userConfiguration.GetScaledHeight(34f);
            // The storage gets no column width dictionary (null) and is built on the user
            // configuration's row heights. LeaveView saves into this storage and EnterView loads
            // from it, so grid sizes carry over between visits of the view.
            storage_ = new WidthStorage((Dictionary<string, LengthItem>)null, userConfiguration.RowHeights);

            // The virtual-end label and control start hidden, although EnterView still fills
            // numVirtualEnd_ in Epics mode.
            lblVirtualEnd_.Visible = false;
            numVirtualEnd_.Visible = false;
        }

        /// <summary>
        /// Enters the window with this element.
        /// </summary>
        /// <param name="id">The ID of the element to show.</param>
        public override void EnterView(int id)
        {
            base.EnterView(id);
            // Mutes the handlers while the controls are filled. Setting numStart_ and numEnd_
            // raises ValueChanged, and setting SelectedIndex on the combo boxes raises
            // SelectedValueChanged; both handlers return early while this flag is true.
            isInitializing_ = true;

            this.currentProgram_ = this.SignalControl.GetInterstageProgram(id);
            // If the id names no interstage program, the method returns with the flag still set
            // and the controls left as they were.
            if (currentProgram_ == null)
            {
                return;
            }

            this.Enabled = true;

            txtName_.Text = currentProgram_.Name;
            // Begin is always shown as 0, both here and after every refresh. A non-zero begin
            // exists only while the user edits it, until NumStartEnd_Leave hands it to the
            // cycle-time command together with the end.
            numStart_.Value = 0.0M;
            SetNumEnd();
            if (IsEpicsMode())
            {
                // Setting a NumericUpDown Value outside its Minimum..Maximum range throws
                // ArgumentOutOfRangeException. numVirtualEnd_ allows at most 600 seconds, so a
                // virtual cycle time above 600000 ms lands in the catch.
                try
                {
                    SetNumVirtualEnd();
                }
                catch
                {
                    // The fallback writes the cycle time into the program itself, not only into
                    // the control, and then shows it.
                    currentProgram_.VirtualCycleTime = currentProgram_.CycleTime;
                    SetNumVirtualEnd();
                }
            }

            // Both indices default to 0, which is the "unknown" entry added first. A program whose
            // from or to stage matches no stage id therefore selects "unknown".
            int fromStageIndex = 0;
            int toStageIndex = 0;

            cmbFromStage_.SuspendLayout();
            cmbToStage_.SuspendLayout();
            cmbFromStage_.Items.Clear();
            cmbToStage_.Items.Clear();
            // Each list starts with an "unknown" item whose stage is null. The draw handlers draw
            // it as an unknown stage, and the selection handlers turn it into stage id 0 in their
            // commands.
            cmbFromStage_.Items.Add(new DescriptorItem<Stage>(Translator.Translate("unknown"), null));
            cmbToStage_.Items.Add(new DescriptorItem<Stage>(Translator.Translate("unknown"), null));
            // Both lists get the same items in the same order, so an index means the same stage in
            // either list. Items.Count - 1 is the index of the item just added; for example, with
            // stages A, B and C and FromStage equal to B's id, fromStageIndex becomes 2.
            foreach (Stage stage in this.SignalControl.Stages)
            {
                cmbFromStage_.Items.Add(new DescriptorItem<Stage>(stage.Name, stage));
                cmbToStage_.Items.Add(new DescriptorItem<Stage>(stage.Name, stage));
                if (currentProgram_.FromStage == stage.Id)
                {
                    fromStageIndex = cmbFromStage_.Items.Count - 1;
                }
                if (currentProgram_.ToStage == stage.Id)
                {
                    toStageIndex = cmbToStage_.Items.Count - 1;
                }
            }
            // Selecting raises SelectedValueChanged, which returns at once because isInitializing_
            // is still true.
            cmbFromStage_.SelectedIndex = fromStageIndex;
            cmbToStage_.SelectedIndex = toStageIndex;
            cmbFromStage_.ResumeLayout();
            cmbToStage_.ResumeLayout();

            // InitializeDataInterstage sets a fresh style and attaches the grid handlers. Removing
            // the handlers before the second call offsets the first call's subscription, so the
            // pair adds only one subscription per handler, and LeaveView removes it again. The
            // second call also initializes the grid on cleared columns.
            InitializeDataInterstage();
            dataInterstage_.Columns.Clear();
            dataInterstage_.SignalProgramHasChanged -= new SignalProgramChangeEventHandler(DataInterstage_SignalProgramHasChanged);
            dataInterstage_.ContextMenuExport -= DataInterstage_ContextMenuExport;
            dataInterstage_.CellValidating -= DataInterstage_CellValidating;
            dataInterstage_.CellValidated -= DataInterstage_CellValidated;
            dataInterstage_.FromStageActivationClicked -= DataInterstage_FromStageActivationClicked;
            dataInterstage_.ToStageActivationClicked -= DataInterstage_ToStageActivationClicked;
            dataInterstage_.SecondHasChanged -= DataInterstage_SecondHasChanged;
            InitializeDataInterstage();
            // The grid's display options come from the user configuration. LeaveView writes them
            // back when it is asked to save.
            dataInterstage_.Style.AutoResize = this.UserConfiguration.SignalProgramViewAutoResize;
            dataInterstage_.Style.ShowFullInterstageName = this.UserConfiguration.StageProgramViewShowFullInterstageName;
            dataInterstage_.Style.ConsiderOffset = this.UserConfiguration.SignalProgramViewConsiderOffsetForXAxis;
            // FillDataInterstage puts the program into the style just created, then fills and
            // validates the rows.
            FillDataInterstage();
            dataInterstage_.ShowAllRows();
            // The storage is null until Initialize has run, and width loading is skipped then.
            if (storage_ != null)
            {
                dataInterstage_.LoadWidths(storage_);
            }

            isInitializing_ = false;
            // Runs after the flag is cleared, because SetColorNumStartEnd does nothing while the
            // flag is set. It colours the end control and sets its tool tip for the loaded
            // program.
            SetColorNumStartEnd(numEnd_);
        }

        /// <summary>
        /// Leaves the window.
        /// </summary>
        /// <param name="saveConfiguration">True to save all values from the window.</param>
        public override void LeaveView(bool saveConfiguration)
        {
            base.LeaveView(saveConfiguration);
            // Clearing the numeric controls below raises ValueChanged. The flag makes
            // SetColorNumStartEnd return instead of checking a command against the emptied values.
            isInitializing_ = true;

            if (saveConfiguration)
            {
                this.UserConfiguration.SignalProgramViewAutoResize = dataInterstage_.Style.AutoResize;
                this.UserConfiguration.StageProgramViewShowFullInterstageName = dataInterstage_.Style.ShowFullInterstageName;
                this.UserConfiguration.SignalProgramViewConsiderOffsetForXAxis = dataInterstage_.Style.ConsiderOffset;
            }
            // Sizes are saved whether or not saveConfiguration is set; only the style options
            // depend on that flag.
            dataInterstage_.SaveWidths(storage_);
            dataInterstage_.Table.Clear();
            // With the table cleared and the program removed from the style, the grid stays empty
            // until the next EnterView.
            dataInterstage_.Style.SignalProgram = null;
            this.Enabled = false;
            txtName_.Text = string.Empty;
            numStart_.Value = 0.0M;
            numEnd_.Value = 0.0M;
            numVirtualEnd_.Value = 0.0M;
            dataInterstage_.Columns.Clear();
            // Mirrors the subscriptions made by InitializeDataInterstage, so a later EnterView
            // starts with no grid handlers attached.
            dataInterstage_.SignalProgramHasChanged -= new SignalProgramChangeEventHandler(DataInterstage_SignalProgramHasChanged);
            dataInterstage_.ContextMenuExport -= DataInterstage_ContextMenuExport;
            dataInterstage_.CellValidating -= DataInterstage_CellValidating;
            dataInterstage_.CellValidated -= DataInterstage_CellValidated;
            dataInterstage_.FromStageActivationClicked -= DataInterstage_FromStageActivationClicked;
            dataInterstage_.ToStageActivationClicked -= DataInterstage_ToStageActivationClicked;
            dataInterstage_.SecondHasChanged -= DataInterstage_SecondHasChanged;

            isInitializing_ = false;
        }

        /// <summary>
        /// Translates the element.
        /// </summary>
        public override void TranslateView()
        {
            base.TranslateView();

            btnRecalculate_.Text = Translate("Recalculate");
            lblName_.Text = Translate("Name") + ":";
            lblFromStage_.Text = Translate("From stage") + ":";
            lblToStage_.Text = Translate("To stage") + ":";
            lblStart_.Text = Translate("Begin") + ":";
            lblEnd_.Text = Translate("End") + ":";
            // The virtual-end label is translated with DoBalanceTranslation rather than Translate,
            // like the Epics end warning in SetColorNumStartEnd.
            lblVirtualEnd_.Text = DoBalanceTranslation("Virtual end") + ":";
            dataInterstage_.Translate();
        }

        /// <summary>
        /// Returns true if Epics package found
        /// </summary>        
        private bool IsEpicsMode()
        {
            // The Epics check goes through the license in the user configuration. EnterView uses
            // it to decide whether the virtual end is loaded into its control.
            return UserConfiguration.License.IsPackageType(PackageType.Epics);
        }

        /// <summary>
        /// Sets the control for the end time.
        /// </summary>
        private void SetNumEnd()
        {
            // The cycle time is in milliseconds, and multiplying by 0.001 gives seconds; for
            // example, 45500 ms shows as 45.5.
            numEnd_.Value = currentProgram_.CycleTime * 0.001M;
        }

        /// <summary>
        /// Sets the control for the virtual end time.
        /// </summary>
        private void SetNumVirtualEnd()
        {
            // With no program or a negative virtual cycle time, the control shows 0. Otherwise
            // milliseconds are turned into seconds, as in SetNumEnd.
            if (currentProgram_ != null && currentProgram_.VirtualCycleTime >= 0)
            {
                numVirtualEnd_.Value = currentProgram_.VirtualCycleTime * 0.001M;
            }
            else
            {
                numVirtualEnd_.Value = 0.0M;
            }
        }

        /// <summary>
        /// Initializes and formats the data grid.
        /// </summary>
        private void InitializeDataInterstage()
        {
            dataInterstage_.SuspendLayout();

            // A new style object is built on every call, so anything set on the old style must be
            // set again afterwards. EnterView does this for the display options, and
            // FillDataInterstage does it for the program.
            SignalProgramStyle style = new SignalProgramStyle();
            style.Look = this.UserConfiguration.SignalProgramVisualizationMode;
            style.UserConfiguration = this.UserConfiguration;
            style.Configuration = this.Configuration;
            style.SignalControl = this.SignalControl;
            dataInterstage_.Style = style;
            // Initializes the grid with the VariableStateColumns column set. The cell handlers
            // below read the signal group id from column 0 and treat columns from index 3 on as
            // state time columns.
            dataInterstage_.Initialize(this.UserConfiguration, false, SignalProgramColumns.VariableStateColumns);

            // Each stage entry is drawn 120 units high, scaled by the user configuration. The
            // drop-down height is set to the height of one item.
            cmbFromStage_.ItemHeight = UserConfiguration.GetScaledHeight(120f);
            cmbToStage_.ItemHeight = cmbFromStage_.ItemHeight;
            cmbFromStage_.DropDownHeight = cmbFromStage_.ItemHeight;
            cmbToStage_.DropDownHeight = cmbFromStage_.DropDownHeight;

            // Each call adds one subscription per handler. Callers remove the handlers before
            // calling again, as EnterView does, and LeaveView removes them at the end.
            dataInterstage_.SignalProgramHasChanged += new SignalProgramChangeEventHandler(DataInterstage_SignalProgramHasChanged);
            dataInterstage_.ContextMenuExport += DataInterstage_ContextMenuExport;
            dataInterstage_.CellValidating += DataInterstage_CellValidating;
            dataInterstage_.CellValidated += DataInterstage_CellValidated;
            dataInterstage_.FromStageActivationClicked += DataInterstage_FromStageActivationClicked;
            dataInterstage_.ToStageActivationClicked += DataInterstage_ToStageActivationClicked;
            dataInterstage_.SecondHasChanged += DataInterstage_SecondHasChanged;
            dataInterstage_.ResumeLayout();

            // All three controls use the configured fractional digits. The handlers round control
            // values to the same number of digits before converting them to milliseconds.
            numStart_.DecimalPlaces = this.Configuration.GetFractionalDigits();
            numEnd_.DecimalPlaces = this.Configuration.GetFractionalDigits();
            numVirtualEnd_.DecimalPlaces = this.Configuration.GetFractionalDigits();
        }

        /// <summary>
        /// Shows the current second in the status bar.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void DataInterstage_SecondHasChanged(object sender, SecondEventArgs e)
        {
            // A negative second means there is no current position, so the status text is cleared.
            if (e.Second < 0)
            {
                SetInformation(string.Empty);
                return;
            }
            // With two fractional digits the format is "N2", so a rounded time of 12340 ms is
            // shown as "12.34". A null status is shown as empty text.
            string fractionalFormat = "N" + this.Configuration.GetFractionalDigits().ToString();
            string seconds = (Configuration.RoundToFrequency(e.Second) * 0.001).ToString(fractionalFormat);
            string status = e.Status == null ? string.Empty : e.Status;
            SetInformation(string.Format(Translate("Current second: {0} sec. {1}"), seconds, status));
        }

        /// <summary>
        /// Updates the stage programs when the signal programs has changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void DataInterstage_SignalProgramHasChanged(object sender, SignalProgramChangeEventArgs e)
        {
            // Writing back each group's OriginalStates gives the program its pre-edit states again
            // before the command, which receives the edit items, is added.
            foreach (EditItem item in e.EditItems)
            {
                currentProgram_.GetSignalGroupProgram(item.SignalGroupId).SignalStates = item.OriginalStates;
            }
            ICommand command = new ChangeSignalGroupInterstageProgramsCommand(this.SignalControl,
                                                                              currentProgram_.Id,
                                                                              e.EditItems,
                                                                              e.CycleTime);
            CommandProcessor.AddCommand(this, command); // This will change the item, so we use the original value.
            // The end control's colour and tool tip are rechecked against the changed program.
            SetColorNumStartEnd(numEnd_);
            OnItemChanged(new ItemEventArgs(currentProgram_));

            // For each edited group, the grid row whose index travels in e.Tag is rebuilt from the
            // program's states after the command.
            List<int> editedSignalGroupIds = new List<int>();
            foreach (EditItem item in e.EditItems)
            {
                currentProgram_.GetSignalGroupProgram(item.SignalGroupId);
                editedSignalGroupIds.Add(item.SignalGroupId);
                DataRow row = ((DataRowView)dataInterstage_.Rows[(int)e.Tag].DataBoundItem).Row;
                dataInterstage_.UpdateSignalStates(row);
            }

            // The grid's validation result becomes the validity recorded for the whole interstage
            // program.
            SetValidityOfItem(typeof(InterstageProgram), currentProgram_.Id, dataInterstage_.ValidateSignalProgramGrid());
        }

        /// <summary>
        /// Called when the export is calles.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void DataInterstage_ContextMenuExport(object sender, EventArgs e)
        {
            // In fixed pixels-per-second mode, or with a zero cycle time, the configured rate is
            // used; otherwise the configured width is spread over the cycle. For example, a width
            // of 800 and a cycle of 40000 ms give 800 × 1000 / 40000 = 20 pixels per second. The
            // zero test keeps the rate from being computed with a zero divisor.
            float pixelsPerSecond = this.UserConfiguration.ExportRenderMode == RenderMode.FixedPixelPerSecond || currentProgram_.CycleTime == 0
                ? this.UserConfiguration.ExportInterstagePixelPerSeconds
                : (this.UserConfiguration.ExportInterstageWidth * 1000f) / currentProgram_.CycleTime;
            // The exporter gets the owning form, the style returned by GetCopy, the current
            // program, an interstage renderer and the computed rate. Export then runs it.
            SignalGroupBasedSignalProgramExport exporter = new SignalGroupBasedSignalProgramExport(this.FindForm(),
                                                                                                   dataInterstage_.Style.GetCopy(),
                                                                                                   this.UserConfiguration,
                                                                                                   currentProgram_,
                                                                                                   new SignalGroupInterstageProgramRenderer(),
                                                                                                   pixelsPerSecond);
            exporter.Export();
        }

        /// <summary>
        /// Fills the data grid.
        /// </summary>
        private void FillDataInterstage()
        {
            // The program must be on the style before Fill builds the rows from it. The validation
            // result is discarded here; callers that need it call ValidateSignalProgramGrid again.
            dataInterstage_.Style.SignalProgram = currentProgram_;
            dataInterstage_.Fill();
            dataInterstage_.ValidateSignalProgramGrid();
        }

        /// <summary>
        /// Checks if the cell-value if valid.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void DataInterstage_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Cell edits that happen while the view itself fills the grid are not checked.
            if (isInitializing_)
            {
                return;
            }
            // Column 0 holds the signal group id. A row whose group has no interstage program in
            // the current program is left unchecked.
            DataGridViewRow row = dataInterstage_.Rows[e.RowIndex];
            SignalGroupInterstageProgram program = (SignalGroupInterstageProgram)currentProgram_.GetSignalGroupProgram((int)row.Cells[0].Value);
            // Clears any earlier error on the row before the new check.
            row.ErrorText = null;
            if (program == null)
            {
                return;
            }
            // Only state time columns, index 3 and up, are checked. A stored value of -1, null or
            // DBNull means the state has no time in this cell, and the typed text is then not
            // checked.
            if (e.ColumnIndex >= 3)
            {
                object cellValue = row.Cells[e.ColumnIndex].Value;
                if (cellValue == null || cellValue is DBNull || (int)cellValue == -1)
                {
                    return;
                }
                float time;
                // Only whether the typed text parses as a float is checked. Setting e.Cancel keeps
                // the cell in edit until a number is entered, with the error text shown on the
                // row.
                if (!float.TryParse(e.FormattedValue.ToString(), out time))
                {
                    e.Cancel = true;
                    row.ErrorText = Translate("You should enter a valid number.");
                }
            }
        }

        /// <summary>
        /// Checks if the time has changed in the grid.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void DataInterstage_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            // Uses the same guards as CellValidating: nothing happens during initialization or for
            // groups without an interstage program.
            if (isInitializing_)
            {
                return;
            }

            DataGridViewRow row = dataInterstage_.Rows[e.RowIndex];
            SignalGroupInterstageProgram program = (SignalGroupInterstageProgram)currentProgram_.GetSignalGroupProgram((int)row.Cells[0].Value);
            if (program == null)
            {
                return;
            }

            // The group's own signal sequence maps the column's state definition to the display
            // state that is stored in the state list.
            SignalStateSequence sequence = Configuration.GetSignalStateSequence(program.SignalSequence);
            if (e.ColumnIndex >= 3)
            {
                // The cell holds the committed time in milliseconds; -1 means the state does not
                // occur, and nothing is changed then.
                int time = (int)row.Cells[e.ColumnIndex].Value;
                if (time != -1)
                {
                    // Each state column carries its state definition, a display type (begin, end
                    // or other) and Run, the zero-based count of earlier occurrences of that state
                    // to skip.
                    SignalStateColumn column = (SignalStateColumn)dataInterstage_.Columns[e.ColumnIndex];
                    SignalStateDefinition state = column.HeaderValue;
                    SignalState signalState = sequence.GetSignalState(state.Id);

                    if (signalState != null)
                    {
                        // Walks the group's state list to the item the column shows. offset starts
                        // at minus the list's Offset and grows by each passed item's Time, so it
                        // tracks where items begin. stateIndex counts passed items so the same
                        // item can be found in a clone later.
                        SignalStateList signalStates = program.SignalStates;
                        SignalStateList.ListItem currentItem = signalStates.FirstItem;
                        int offset = -signalStates.Offset;
                        int stateIndex = 0;
                        int secondsPerTick = 1000 / this.Configuration.Frequency;

                        switch (column.SignalStateDisplayType)
                        {
                            // Begin column: at the match, offset is the item's begin. A typed time
                            // later than the item's end is taken as one cycle earlier. Example:
                            // with Offset 0, red 10000 then green 20000, green run 0 and 8000
                            // typed, red is passed (offset 10000); green matches, and since 10000
                            // + 20000 >= 8000, 8000 is kept.
                            case SignalStateDisplayTypeFlags.Begin:
                                offset = -signalStates.Offset;
                                // These loops end only on reaching the Run-th matching item, so
                                // they rely on the column's state and run being present in the
                                // list.
                                for (int s = 0; ; )
                                {
                                    if (currentItem.State.State == signalState.Display)
                                    {
                                        if (s == column.Run)
                                        {
                                            if (offset + currentItem.State.Time >= time)
                                            {
                                                break;
                                            }
                                            time -= currentProgram_.CycleTime;
                                            break;
                                        }
                                        else
                                        {
                                            ++s;
                                        }
                                    }
                                    offset += currentItem.State.Time;
                                    currentItem = currentItem.Next;
                                    ++stateIndex;
                                }
                                break;
                            // End column: a time before the matched item's begin is moved one
                            // cycle later. A time still beyond begin plus one cycle is then moved
                            // one cycle earlier.
                            case SignalStateDisplayTypeFlags.End:
                                offset = -signalStates.Offset;
                                for (int s = 0; ; )
                                {
                                    if (currentItem.State.State == signalState.Display)
                                    {
                                        if (s == column.Run)
                                        {
                                            if (time < offset)
                                            {
                                                time += currentProgram_.CycleTime;
                                            }
                                            if (currentProgram_.CycleTime + offset >= time)
                                            {
                                                break;
                                            }
                                            time -= currentProgram_.CycleTime;
                                            break;
                                        }
                                        else
                                        {
                                            ++s;
                                        }
                                    }
                                    offset += currentItem.State.Time;
                                    currentItem = currentItem.Next;
                                    ++stateIndex;
                                }
                                // Moves offset from the item's begin to its end, which is the
                                // value compared with the typed end. For example, green beginning
                                // at 10000 with length 20000 ends at 30000, and typing 33000 gives
                                // a diff of 3000.
                                offset += currentItem.State.Time;
                                break;
                            // Other columns show the item's length: offset becomes that length,
                            // and the item's begin is not tracked.
                            default:
                                for (int s = 0; ; )
                                {
                                    if (currentItem.State.State == signalState.Display)
                                    {
                                        if (s == column.Run)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            ++s;
                                        }
                                    }
                                    currentItem = currentItem.Next;
                                    ++stateIndex;
                                }
                                // For these columns, diff below is the typed length minus the
                                // current length.
                                offset = currentItem.State.Time;
                                break;
                        }

                        // Both times are rounded to the controller frequency before subtracting.
                        // For end columns, diff is the new end minus the old end; for begin
                        // columns the sign is flipped, so in both cases a positive diff means the
                        // state gets longer. In the begin example, 8000 − 10000 = −2000 becomes
                        // 2000.
                        int diff = Configuration.RoundToFrequency(time) - Configuration.RoundToFrequency(offset);

                        if (column.SignalStateDisplayType == SignalStateDisplayTypeFlags.Begin)
                        {
                            diff = -diff;
                        }
                        // An unchanged time leaves the program as it is and skips the row refresh
                        // below.
                        if (diff == 0)
                        {
                            return;
                        }
                        // Changes longer than one cycle are not applied, but the row refresh after
                        // this block still runs.
                        if (Math.Abs(diff) <= currentProgram_.CycleTime)
                        {
                            // Begin columns change the state at its start; all other columns
                            // change it at its end.
                            bool fromStart = (column.SignalStateDisplayType & SignalStateDisplayTypeFlags.Begin) == SignalStateDisplayTypeFlags.Begin;
                            List<EditItem> edit = new List<EditItem>(1);
                            // The length change is made on a clone, and the item index counted
                            // during the walk finds the matching item in it. The original list
                            // stays untouched as the command's before value.
                            SignalStateList changed = (SignalStateList)signalStates.Clone();

                            SignalStateList.ListItem changedListItem = changed.FirstItem;
                            for (; stateIndex > 0; --stateIndex)
                            {
                                changedListItem = changedListItem.Next;
                            }

                            this.SignalControl.GetSignalGroup(program.Id);
                            // diff is passed by reference and may be adjusted by the change. Only
                            // a result that differs from the original list turns into a command.
                            changed.ChangeLengthOfState(ref diff, 1, fromStart, sequence, changedListItem);
                            if (!changed.Equals(signalStates))
                            {
                                EditItem item = new EditItem(program.Id,
                                                             signalStates,
                                                             changed);
                                edit.Add(item);
                                // The command is keyed on program.SignalProgram.Id and receives
                                // the current cycle time.
                                ICommand command = new ChangeSignalGroupInterstageProgramsCommand(this.SignalControl,
                                                                                                  program.SignalProgram.Id,
                                                                                                  edit,
                                                                                                  currentProgram_.CycleTime);
                                CommandProcessor.AddCommand(this, command);
                                SetColorNumStartEnd(numEnd_);
                                OnItemChanged(new ItemEventArgs(currentProgram_));
                            }
                        }

                        Configuration.GetUsedSignalStates(!UserConfiguration.SignalProgramViewFixedTimeReadOnly,
                                                          true,
                                                          !UserConfiguration.DisableSecondGreenTime);
                        // The edited row is rebuilt from the program's states, and the grid is
                        // repainted.
                        DataRow dataRow = ((DataRowView)dataInterstage_.Rows[e.RowIndex].DataBoundItem).Row;
                        dataInterstage_.UpdateSignalStates(dataRow);
                        dataInterstage_.Invalidate();
                    }
                }
            }
            isInitializing_ = false;
            // Revalidates the grid after every validated state cell, even when nothing changed;
            // the result is not stored here.
            dataInterstage_.ValidateSignalProgramGrid();
        }

        /// <summary>
        /// Changes the to stage activation in the interstage programs.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Event data.</param>
        private void DataInterstage_ToStageActivationClicked(object sender, ObjectIndexEventArgs args)
        {
            // A click only has an effect while the program has no to stage (ToStage 0).
            if (isInitializing_ || this.currentProgram_.ToStage != 0)
            {
                return;
            }
            SignalGroup signalGroup = SignalControl.GetSignalGroup(args.Id);
            SignalStateSequence signalStateSequence = Configuration.GetSignalStateSequence(signalGroup.DefaultSignalSequence);
            // Groups whose default sequence lacks a green or a red state cannot be switched and
            // are ignored.
            if (signalStateSequence == null || signalStateSequence.GetGreenState() == null || signalStateSequence.GetRedState() == null)
            {
                return;
            }

            SignalGroupInterstageProgram signalGroupInterstageProgram = (SignalGroupInterstageProgram)this.currentProgram_.GetSignalGroupProgram(args.Id);
            StageActivation currentToActivation, currentFromActivation;

            // A group without its own interstage program is handled only when no from stage is set
            // either. It then starts at Unknown on the to side and On on the from side.
            if (signalGroupInterstageProgram == null)
            {
                if (this.currentProgram_.FromStage != 0)
                {
                    return;
                }
                currentToActivation = StageActivation.Unknown;
                currentFromActivation = GetNextStageActivation(StageActivation.Unknown);
            }
            else
            {
                currentToActivation = signalGroupInterstageProgram.GetToStageActivation(signalStateSequence);
                currentFromActivation = signalGroupInterstageProgram.GetFromStageActivation(signalStateSequence);
            }

            // Activations cycle On → Off → Unknown → On, as defined by GetNextStageActivation.
            StageActivation nextToActivation = GetNextStageActivation(currentToActivation);
            // When the cycle reaches Unknown and a from stage is set, the from activation is taken
            // from that stage and the to activation moves on to On. With a from stage set, the to
            // activation therefore only alternates between On and Off. Without a from stage, both
            // sides become Unknown.
            if (nextToActivation == StageActivation.Unknown)
            {
                if (this.currentProgram_.FromStage != 0)
                {
                    currentFromActivation = this.SignalControl.GetStage(this.currentProgram_.FromStage).GetSignalGroupActivation(args.Id);
                    nextToActivation = GetNextStageActivation(nextToActivation);
                }
                else
                {
                    currentFromActivation = StageActivation.Unknown;
                }
            }
            // The command receives the from activation and the new to activation for the clicked
            // group, args.Id.
            ICommand command = new ChangeStageActivationsInInterstageProgramCommand(this.SignalControl, this.Configuration, this.UserConfiguration, this.currentProgram_.Id, args.Id, currentFromActivation, nextToActivation);
            this.CommandProcessor.AddCommand(this, command);

            // After the command, the table is cleared, begin is reset to 0, end and virtual end
            // are reread from the program, the grid is refilled, and the stage programs using this
            // interstage are checked.
            this.dataInterstage_.Table.Clear();
            numStart_.Value = 0.0M;
            SetNumEnd();
            SetNumVirtualEnd();
            FillDataInterstage();
            CheckStagePrograms();
        }

        /// <summary>
        /// Changes the from stage activation in the interstage programs.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Event data.</param>
        private void DataInterstage_FromStageActivationClicked(object sender, ObjectIndexEventArgs args)
        {
            // Mirrors DataInterstage_ToStageActivationClicked with the sides swapped: it acts only
            // while FromStage is 0, and it needs a green and a red state in the group's sequence.
            if (isInitializing_ || this.currentProgram_.FromStage != 0)
            {
                return;
            }
            SignalGroup signalGroup = SignalControl.GetSignalGroup(args.Id);
            SignalStateSequence signalStateSequence = Configuration.GetSignalStateSequence(signalGroup.DefaultSignalSequence);
            if (signalStateSequence == null || signalStateSequence.GetGreenState() == null || signalStateSequence.GetRedState() == null)
            {
                return;
            }

            SignalGroupInterstageProgram signalGroupInterstageProgram = (SignalGroupInterstageProgram)this.currentProgram_.GetSignalGroupProgram(args.Id);
            StageActivation currentFromActivation, currentToActivation;
            if (signalGroupInterstageProgram == null)
            {
                if (this.currentProgram_.ToStage != 0)
                {
                    return;
                }

                currentFromActivation = StageActivation.Unknown;
                currentToActivation = GetNextStageActivation(StageActivation.Unknown);
            }
            else
            {
                currentFromActivation = signalGroupInterstageProgram.GetFromStageActivation(signalStateSequence);
                currentToActivation = signalGroupInterstageProgram.GetToStageActivation(signalStateSequence);
            }

            StageActivation nextFromActivation = GetNextStageActivation(currentFromActivation);
            // With a to stage set, reaching Unknown takes the to activation from that stage and
            // moves the from activation on to On, so it alternates between On and Off. Without a
            // to stage, both sides become Unknown.
            if (nextFromActivation == StageActivation.Unknown)
            {
                if (this.currentProgram_.ToStage != 0)
                {
                    currentToActivation = this.SignalControl.GetStage(this.currentProgram_.ToStage).GetSignalGroupActivation(args.Id);
                    nextFromActivation = GetNextStageActivation(nextFromActivation);
                }
                else
                {
                    currentToActivation = StageActivation.Unknown;
                }
            }
            ICommand command = new ChangeStageActivationsInInterstageProgramCommand(this.SignalControl, this.Configuration, this.UserConfiguration, this.currentProgram_.Id, args.Id, nextFromActivation, currentToActivation);
            this.CommandProcessor.AddCommand(this, command);

            this.dataInterstage_.Table.Clear();
            numStart_.Value = 0.0M;
            SetNumEnd();
            SetNumVirtualEnd();
            FillDataInterstage();
            CheckStagePrograms();
        }

        /// <summary>
        /// Validates all stage programs that use the interstage program.
        /// </summary>
        private void CheckStagePrograms()
        {
            // Null entries are skipped. Each stage program that uses this interstage is
            // initialized again, and the result of Initialize is recorded as its validity.
            foreach (StageProgram stageProgram in this.SignalControl.StagePrograms())
            {
                if (stageProgram != null && stageProgram.UseInterstage(this.currentProgram_.Id))
                {
                    SetValidityOfItem(typeof(StageProgram), stageProgram.Id, stageProgram.Initialize(this.SignalControl, this.Configuration, this.UserConfiguration));
                }
            }
        }

        /// <summary>
        /// Called when the user wants to circle to the next stage activation.
        /// </summary>
        /// <param name="current">The current activation.</param>
        /// <returns>The new signal activation</returns>
        private StageActivation GetNextStageActivation(StageActivation current)
        {
            // Example: On gives Off, Off gives Unknown, and Unknown or any other value gives On.
            switch (current)
            {
                case StageActivation.On:
                    return StageActivation.Off;
                case StageActivation.Off:
                    return StageActivation.Unknown;
                default:
                    return StageActivation.On;
            }
        }

        /// <summary>
        /// Draws an item of the from stage compo box.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void cmbFromStage_DrawItem(object sender, DrawItemEventArgs e)
        {
            // e.Index is -1 when there is no item to draw; nothing is drawn then, nor while no
            // program is loaded.
            if (currentProgram_ != null && e.Index != -1)
            {
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                // The descriptor item's Id holds the Stage object, which is null for the "unknown"
                // entry.
                Stage stage = ((DescriptorItem<Stage>)this.cmbFromStage_.Items[e.Index]).Id;

                if (stage == null)
                {
                    UnknownStageState unknownStage = new UnknownStageState();
                    unknownStage.DrawState(new GDIGraphics(e.Graphics), e.Bounds, e.BackColor);
                }
                else
                {
                    Color backColor = e.BackColor;
                    // A stage whose activations do not match the program's activations at its
                    // beginning gets a background blended half-way to red. The activations are
                    // computed again for every drawn item.
                    Dictionary<int, StageActivation> stageActivations = currentProgram_.GetStageActivationsAtBegin(this.SignalControl, this.Configuration);
                    if (!stage.CorrespondsTo(stageActivations, true))
                    {
                        backColor = ColorUtils.ToBlendedColor(backColor, System.Drawing.Color.Red, 0.5f);
                    }
                    PaintStage(e.Graphics, stage, e.Bounds, e.ForeColor, backColor);
                }
                // Restores the default smoothing mode on the graphics object after drawing.
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            }
        }

        /// <summary>
        /// Draws an item of the to stage compo box.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void cmbToStage_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (currentProgram_ != null && e.Index != -1)
            {
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                // Reads from cmbFromStage_.Items. Both lists were filled with the same items in
                // the same order in EnterView, so the same index yields the same stage.
                Stage stage = ((DescriptorItem<Stage>)this.cmbFromStage_.Items[e.Index]).Id;

                if (stage == null)
                {
                    UnknownStageState unknownStage = new UnknownStageState();
                    unknownStage.DrawState(new GDIGraphics(e.Graphics), e.Bounds, e.BackColor);
                }
                else
                {
                    Color backColor = e.BackColor;
                    // The stage is compared against the program's activations at its end, and a
                    // mismatch is tinted red in the same way.
                    Dictionary<int, StageActivation> stageActivations = currentProgram_.GetStageActivationsAtEnd(this.SignalControl, this.Configuration);
                    if (!stage.CorrespondsTo(stageActivations, true))
                    {
                        backColor = ColorUtils.ToBlendedColor(backColor, System.Drawing.Color.Red, 0.5f);
                    }
                    PaintStage(e.Graphics, stage, e.Bounds, e.ForeColor, backColor);
                }
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            }
        }

        /// <summary>
        /// Called if the selected from stage has been changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void cmbFromStage_SelectedValueChanged(object sender, EventArgs e)
        {
            if (isInitializing_)
            {
                return;
            }
            // The flag keeps the control and grid refresh below from running the other handlers.
            isInitializing_ = true;
            Stage selected = ((DescriptorItem<Stage>)this.cmbFromStage_.SelectedItem).Id;
            // Picking "unknown" sends a command with from stage 0 and the current to stage; the
            // grid is not refilled in this branch.
            if (selected == null)
            {
                ICommand command = new RecalculateOrChangeStagesInInterstageProgramCommand(SignalControl, Configuration, UserConfiguration, currentProgram_.Id, 0, currentProgram_.ToStage);
                CommandProcessor.AddCommand(this, command); //Will change item
            }
            else if (selected.Id != currentProgram_.FromStage)
            {
                ICommand command = new RecalculateOrChangeStagesInInterstageProgramCommand(SignalControl, Configuration, UserConfiguration, currentProgram_.Id, selected.Id, currentProgram_.ToStage);
                CommandProcessor.AddCommand(this, command); //Will change item
                // Validity comes from the program's own Validate after the command. The stage
                // programs using this interstage are then checked.
                SetValidityOfItem(typeof(InterstageProgram), currentProgram_.Id, currentProgram_.Validate(SignalControl, Configuration, UserConfiguration));
                this.CheckStagePrograms();

                // The grid is cleared and refilled and the time controls are reset from the
                // changed program. Invalidate redraws the list so its red marking follows the new
                // program.
                dataInterstage_.Table.Clear();
                numStart_.Value = 0.0M;
                SetNumEnd();
                SetNumVirtualEnd();
                this.cmbFromStage_.Invalidate();
                FillDataInterstage();
            }
            // Raised in every branch, including when the selection matched the current stage.
            base.OnItemChanged(new ItemEventArgs(currentProgram_));
            isInitializing_ = false;
        }

        /// <summary>
        /// Called if the selected to stage has been changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void cmbToStage_SelectedValueChanged(object sender, EventArgs e)
        {
            if (isInitializing_)
            {
                return;
            }
            // Mirrors cmbFromStage_SelectedValueChanged for the to stage, keeping the current from
            // stage in the command.
            isInitializing_ = true;
            Stage selected = ((DescriptorItem<Stage>)this.cmbToStage_.SelectedItem).Id;
            if (selected == null)
            {
                ICommand command = new RecalculateOrChangeStagesInInterstageProgramCommand(SignalControl, Configuration, UserConfiguration, currentProgram_.Id, currentProgram_.FromStage, 0);
                CommandProcessor.AddCommand(this, command); //Will change item
            }
            else if (selected.Id != currentProgram_.ToStage)
            {
                ICommand command = new RecalculateOrChangeStagesInInterstageProgramCommand(SignalControl, Configuration, UserConfiguration, currentProgram_.Id, currentProgram_.FromStage, selected.Id);
                CommandProcessor.AddCommand(this, command); //Will change item
                SetValidityOfItem(typeof(InterstageProgram), currentProgram_.Id, currentProgram_.Validate(SignalControl, Configuration, UserConfiguration));
                this.CheckStagePrograms();

                dataInterstage_.Table.Clear();
                numStart_.Value = 0.0M;
                SetNumEnd();
                SetNumVirtualEnd();
                this.cmbToStage_.Invalidate();
                FillDataInterstage();
            }
            base.OnItemChanged(new ItemEventArgs(currentProgram_));
            isInitializing_ = false;
        }

        /// <summary>
        /// Draws a stage in the combo boxes for from and to stages.
        /// </summary>
        /// <param name="graphics">The graphic abstraction to draw with.</param>
        /// <param name="stage">The stage to draw.</param>
        /// <param name="bounds">The bounding box for drawing.</param>
        /// <param name="foreColor">The fore color.</param>
        /// <param name="backColor">The back color.</param>
        private void PaintStage(Graphics graphics, Stage stage, Rectangle bounds, Color foreColor, Color backColor)
        {
            // A renderer and a style are made for each drawn item. The signal group id and compact
            // view options are read from the user configuration at draw time.
            StageRenderer renderer = new StageRenderer();
            StageStyle style = new StageStyle(this.SignalControl, this.Configuration);
            style.ShowSignalgroupIds = this.UserConfiguration.StagesShowSignalGroupIds;
            style.UseCompactView = this.UserConfiguration.StagesUseCompactView;
            renderer.Render(new GDIGraphics(graphics), stage, 0, style, foreColor, backColor, foreColor, backColor, this.Font, bounds, true);
        }

        /// <summary>
        /// Calculates the stage activations of signal groups.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void btnRecalculate_ButtonClicked(object sender, EventArgs e)
        {
            if (isInitializing_)
            {
                return;
            }
            isInitializing_ = true;

            // Uses the command variant that takes only the program id, unlike the stage combo
            // handlers, which also pass from and to stage ids.
            ICommand command = new RecalculateOrChangeStagesInInterstageProgramCommand(SignalControl, Configuration, UserConfiguration, currentProgram_.Id);
            CommandProcessor.AddCommand(this, command); //Will change item
            // Follows the same validate, check, clear and refill sequence as a stage change in the
            // combo boxes.
            SetValidityOfItem(typeof(InterstageProgram), currentProgram_.Id, currentProgram_.Validate(SignalControl, Configuration, UserConfiguration));
            this.CheckStagePrograms();
            dataInterstage_.Table.Clear();
            numStart_.Value = 0.0M;
            SetNumEnd();
            SetNumVirtualEnd();
            FillDataInterstage();
            base.OnItemChanged(new ItemEventArgs(currentProgram_));
            isInitializing_ = false;
        }

        /// <summary>
        /// Retrieves the tool tip for the current sender object (numStart_ or numEnd_).
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <returns>The tool tip object for the sender.</returns>
        private ToolTip GetToolTip(object sender)
        {
            // Any sender other than numStart_ gets the end tool tip. This is how each time control
            // is paired with its tool tip in both SetColorNumStartEnd and NumStartEnd_Leave.
            if (sender == numStart_)
            {
                return toolTipStart_;
            }
            return toolTipEnd_;
        }

        /// <summary>
        /// Called if the duration of the interstage program has changed by manipulation the start or end controls.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event data.</param>
        private void NumStartEnd_Leave(object sender, EventArgs e)
        {
            if (isInitializing_)
            {
                return;
            }
            // Seconds are rounded to the configured fractional digits and converted to whole
            // milliseconds; for example, 45.46 with one digit rounds to 45.5 and gives 45500.
            int start = (int)(Math.Round(numStart_.Value, Configuration.GetFractionalDigits()) * 1000);
            int end = (int)(Math.Round(numEnd_.Value, Configuration.GetFractionalDigits()) * 1000);

            // A begin of 0 with an end equal to the current cycle time means no change.
            if (end == currentProgram_.CycleTime && start == 0)
            {
                return;
            }
            ICommand command = new ChangeCycleTimeInInterstageProgramCommand(Configuration,
                                                                             SignalControl,
                                                                             currentProgram_.Id,
                                                                             start,
                                                                             end);
            // When AddCommand returns false, the tool tip text that SetColorNumStartEnd set for
            // this control becomes the message shown to the user.
            if (!CommandProcessor.AddCommand(this, command))
            {
                string message = string.Empty;
                ToolTip toolTip = GetToolTip(sender);

                MessageBox.Show(this,
                                message + toolTip.GetToolTip((Control)sender),
                                Translate(this.UserConfiguration.DisplayName),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
            }
            // Whether or not the command was accepted, begin goes back to 0 and end to the
            // program's cycle time. A refused value is therefore replaced by the current one.
            numStart_.Value = 0.0M;
            SetNumEnd();
            // Rechecks numStart_ after its reset; numEnd_ is rechecked through its own
            // ValueChanged when SetNumEnd changes its value.
            SetColorNumStartEnd(numStart_);

            // The grid layout is updated and the grid refilled from the program with its current
            // cycle time.
            dataInterstage_.UpdateLayout();
            this.FillDataInterstage();

            // Validity comes from the refilled grid, followed by the check of the stage programs
            // that use this interstage.
            SetValidityOfItem(typeof(InterstageProgram), currentProgram_.Id, dataInterstage_.ValidateSignalProgramGrid());
            this.CheckStagePrograms();
            base.OnItemChanged(new ItemEventArgs(currentProgram_));
            dataInterstage_.Invalidate();
        }

        /// <summary>
        /// Called after an update of the value of the duration of the interstage program by manipulation the start or end controls.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event data.</param>
        private void NumStartEnd_ValueChanged(object sender, EventArgs e)
        {
            // Rechecks on each value change, so the colour and tool tip follow the value before
            // the control is left.
            SetColorNumStartEnd((NumericUpDown)sender);
        }

        /// <summary>
        /// Checks if the duration of the interstage program can be set by the start or end value.
        /// </summary>
        /// <param name="num">The edit control.</param>
        private void SetColorNumStartEnd(NumericUpDown num)
        {
            if (isInitializing_)
            {
                return;
            }
            // Uses the same conversion as NumStartEnd_Leave. The duration appears in seconds in
            // the message; for example, begin 0 and end 30.0 give 30000 ms and "30.0" with one
            // digit.
            int start = (int)(Math.Round(numStart_.Value, Configuration.GetFractionalDigits()) * 1000);
            int end = (int)(Math.Round(numEnd_.Value, Configuration.GetFractionalDigits()) * 1000);
            decimal duration = (decimal)(end - start) * 0.001M;
            string fractionalFormat = "N" + Configuration.GetFractionalDigits().ToString();

            // The command is built only to call Check on it. It is not added to the command
            // processor, so nothing in the program changes here.
            ChangeCycleTimeInInterstageProgramCommand command = new ChangeCycleTimeInInterstageProgramCommand(Configuration,
                                                                                                              SignalControl,
                                                                                                              currentProgram_.Id,
                                                                                                              start,
                                                                                                              end);

            ToolTip toolTip = GetToolTip(num);
            // A refused duration gives a red-tinted background and a tool tip naming the program
            // id and the requested duration.
            if (!((ICommand)command).Check(this))
            {
                toolTip.Active = true;
                toolTip.SetToolTip(num, string.Format(Translate("The duration of interstage {0} can not be reduced to {1} sec."), currentProgram_.Id, duration.ToString(fractionalFormat)));
                num.BackColor = ColorUtils.ToBlendedColor(SystemColors.Window, Color.Red, 0.5f);
            }
            else if (num == numEnd_ && !currentProgram_.ValidateEndForEpics(this.SignalControl, this.Configuration, this.UserConfiguration, end))
            {
                // Only numEnd_ gets the Epics end check. An allowed end that fails it is marked
                // with a gold tint and a warning, not with red.
                toolTip.Active = true;
                toolTip.SetToolTip(num, Translator.DoBalanceTranslation("An interstage used by Epics should end with the last switch of a signal group."));
                num.BackColor = ColorUtils.ToBlendedColor(SystemColors.Window, Color.Gold, 0.6f);
            }
            else
            {
                // Passing both checks turns the tool tip off and restores the normal window
                // background.
                toolTip.Active = false;
                toolTip.SetToolTip(num, string.Empty);
                num.BackColor = SystemColors.Window;
            }
        }

        /// <summary>
        /// Called if the duration of the virtual edges has changed by manipulation.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void NumVirtualEnd_Leave(object sender, EventArgs e)
        {
            if (isInitializing_)
            {
                return;
            }
            // Seconds are rounded to the configured digits and converted to milliseconds; for
            // example, 50.0 gives 50000.
            int virtualEnd = (int)(Math.Round(numVirtualEnd_.Value, Configuration.GetFractionalDigits()) * 1000);

            // An unchanged virtual cycle time adds no command.
            if (virtualEnd == currentProgram_.VirtualCycleTime)
            {
                return;
            }
            // Unlike the other handlers, no refill, revalidation or OnItemChanged follows this
            // command.
            ICommand command = new ChangeVirtualCycleTimeInInterstageProgramCommand(currentProgram_,
                                                                                    virtualEnd);
            CommandProcessor.AddCommand(this, command);
        }

        /// <summary>
        /// Called if the name has changed in the text box.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void txtName_Validated(object sender, EventArgs e)
        {
            if (isInitializing_)
            {
                return;
            }
            // An unchanged name adds no command and raises no change event.
            if (txtName_.Text == currentProgram_.Name)
            {
                return;
            }
            // The program id is passed in both id positions, together with the new name from the
            // text box.
            ICommand command = new ChangeInterstageProgramCommand(this.SignalControl,
                                                                  currentProgram_.Id,
                                                                  currentProgram_.Id,
                                                                  txtName_.Text);
            if (!CommandProcessor.AddCommand(this, command))
            {
                // Error -> Restore
                txtName_.Text = currentProgram_.Name;
                return;
            }
            // OnItemChanged follows only an accepted name change.
            base.OnItemChanged(new ItemEventArgs(currentProgram_));
        }
        #region Designer
        /// <summary>
        /// Releases the unmanaged resources used by the EditInterstageView and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container holds the two tool tips, which are disposed with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the components of the control.
        /// </summary>
        #pragma warning disable // Won't be updated any more
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.toolTipStart_ = new System.Windows.Forms.ToolTip(this.components);
            this.toolTipEnd_ = new System.Windows.Forms.ToolTip(this.components);
            this.lblFromStage_ = new System.Windows.Forms.Label();
            this.lblToStage_ = new System.Windows.Forms.Label();
            this.lblStart_ = new System.Windows.Forms.Label();
            this.lblEnd_ = new System.Windows.Forms.Label();
            this.lblVirtualEnd_ = new System.Windows.Forms.Label();
            this.numStart_ = new System.Windows.Forms.NumericUpDown();
            this.numEnd_ = new System.Windows.Forms.NumericUpDown();
            this.numVirtualEnd_ = new System.Windows.Forms.NumericUpDown();
            this.dataInterstage_ = new DRAVOLIA.Vision.Vissig.InterstageProgramDataGridView();
            this.lblName_ = new System.Windows.Forms.Label();
            this.txtName_ = new System.Windows.Forms.TextBox();
            this.cmbFromStage_ = new System.Windows.Forms.ComboBox();
            this.cmbToStage_ = new System.Windows.Forms.ComboBox();
            this.btnRecalculate_ = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numStart_)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEnd_)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numVirtualEnd_)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataInterstage_)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTipStart_
            // 
            this.toolTipStart_.AutoPopDelay = 32000;
            this.toolTipStart_.InitialDelay = 500;
            this.toolTipStart_.ReshowDelay = 100;
            // 
            // toolTipEnd_
            // 
            this.toolTipEnd_.AutoPopDelay = 32000;
            this.toolTipEnd_.InitialDelay = 500;
            this.toolTipEnd_.ReshowDelay = 100;
            // 
            // lblFromStage_
            // 
            this.lblFromStage_.AutoSize = true;
            this.lblFromStage_.Location = new System.Drawing.Point(13, 34);
            this.lblFromStage_.Name = "lblFromStage_";
            this.lblFromStage_.Size = new System.Drawing.Size(69, 15);
            this.lblFromStage_.TabIndex = 2;
            this.lblFromStage_.Text = "From stage:";
            // 
            // lblToStage_
            // 
            this.lblToStage_.AutoSize = true;
            this.lblToStage_.Location = new System.Drawing.Point(10, 204);
            this.lblToStage_.Name = "lblToStage_";
            this.lblToStage_.Size = new System.Drawing.Size(54, 15);
            this.lblToStage_.TabIndex = 3;
            this.lblToStage_.Text = "To stage:";
            // 
            // lblStart_
            // 
            this.lblStart_.AutoSize = true;
            this.lblStart_.Location = new System.Drawing.Point(9, 418);
            this.lblStart_.Name = "lblStart_";
            this.lblStart_.Size = new System.Drawing.Size(40, 15);
            this.lblStart_.TabIndex = 4;
            this.lblStart_.Text = "Begin:";
            this.lblStart_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblEnd_
            // 
            this.lblEnd_.AutoSize = true;
            this.lblEnd_.Location = new System.Drawing.Point(10, 451);
            this.lblEnd_.Name = "lblEnd_";
            this.lblEnd_.Size = new System.Drawing.Size(30, 15);
            this.lblEnd_.TabIndex = 4;
            this.lblEnd_.Text = "End:";
            this.lblEnd_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblVirtualEnd_
            // 
            this.lblVirtualEnd_.AutoSize = true;
            this.lblVirtualEnd_.Location = new System.Drawing.Point(10, 484);
            this.lblVirtualEnd_.Name = "lblVirtualEnd_";
            this.lblVirtualEnd_.Size = new System.Drawing.Size(67, 15);
            this.lblVirtualEnd_.TabIndex = 4;
            this.lblVirtualEnd_.Text = "Virtual end:";
            this.lblVirtualEnd_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numStart_
            // 
            this.numStart_.Location = new System.Drawing.Point(104, 416);
            this.numStart_.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.numStart_.Maximum = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.numStart_.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            -2147483648});
            this.numStart_.Name = "numStart_";
            this.numStart_.Size = new System.Drawing.Size(72, 23);
            this.numStart_.TabIndex = 5;
            this.numStart_.ValueChanged += new System.EventHandler(this.NumStartEnd_ValueChanged);
            this.numStart_.Leave += new System.EventHandler(this.NumStartEnd_Leave);
            // 
            // numEnd_
            // 
            this.numEnd_.Location = new System.Drawing.Point(104, 449);
            this.numEnd_.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.numEnd_.Maximum = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.numEnd_.Name = "numEnd_";
            this.numEnd_.Size = new System.Drawing.Size(72, 23);
            this.numEnd_.TabIndex = 5;
            this.numEnd_.ValueChanged += new System.EventHandler(this.NumStartEnd_ValueChanged);
            this.numEnd_.Leave += new System.EventHandler(this.NumStartEnd_Leave);
            // 
            // numVirtualEnd_
            // 
            this.numVirtualEnd_.Location = new System.Drawing.Point(104, 482);
            this.numVirtualEnd_.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.numVirtualEnd_.Maximum = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.numVirtualEnd_.Name = "numVirtualEnd_";
            this.numVirtualEnd_.Size = new System.Drawing.Size(72, 23);
            this.numVirtualEnd_.TabIndex = 5;
            this.numVirtualEnd_.Leave += new System.EventHandler(this.NumVirtualEnd_Leave);
            // 
            // dataInterstage_
            // 
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.dataInterstage_.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataInterstage_.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataInterstage_.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataInterstage_.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.BottomCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Segoe UI", 9F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataInterstage_.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataInterstage_.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataInterstage_.Location = new System.Drawing.Point(205, 34);
            this.dataInterstage_.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.dataInterstage_.Name = "dataInterstage_";
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.White;
            this.dataInterstage_.RowsDefaultCellStyle = dataGridViewCellStyle3;
            this.dataInterstage_.RowTemplate.Height = 28;
            this.dataInterstage_.SelectionDisabled = false;
            this.dataInterstage_.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataInterstage_.ShowCellToolTips = false;
            this.dataInterstage_.Size = new System.Drawing.Size(650, 540);
            this.dataInterstage_.TabIndex = 6;
            // 
            // lblName_
            // 
            this.lblName_.AutoSize = true;
            this.lblName_.Location = new System.Drawing.Point(10, 8);
            this.lblName_.Name = "lblName_";
            this.lblName_.Size = new System.Drawing.Size(42, 15);
            this.lblName_.TabIndex = 7;
            this.lblName_.Text = "Name:";
            // 
            // txtName_
            // 
            this.txtName_.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName_.Location = new System.Drawing.Point(58, 5);
            this.txtName_.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtName_.Name = "txtName_";
            this.txtName_.Size = new System.Drawing.Size(797, 23);
            this.txtName_.TabIndex = 8;
            this.txtName_.Validated += new System.EventHandler(this.txtName_Validated);
            // 
            // cmbFromStage_
            // 
            this.cmbFromStage_.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbFromStage_.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFromStage_.FormattingEnabled = true;
            this.cmbFromStage_.ItemHeight = 120;
            this.cmbFromStage_.Location = new System.Drawing.Point(13, 53);
            this.cmbFromStage_.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cmbFromStage_.Name = "cmbFromStage_";
            this.cmbFromStage_.Size = new System.Drawing.Size(163, 126);
            this.cmbFromStage_.TabIndex = 9;
            this.cmbFromStage_.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbFromStage_DrawItem);
            this.cmbFromStage_.SelectedValueChanged += new System.EventHandler(this.cmbFromStage_SelectedValueChanged);
            // 
            // cmbToStage_
            // 
            this.cmbToStage_.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbToStage_.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbToStage_.FormattingEnabled = true;
            this.cmbToStage_.ItemHeight = 120;
            this.cmbToStage_.Location = new System.Drawing.Point(13, 225);
            this.cmbToStage_.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cmbToStage_.Name = "cmbToStage_";
            this.cmbToStage_.Size = new System.Drawing.Size(163, 126);
            this.cmbToStage_.TabIndex = 10;
            this.cmbToStage_.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbToStage_DrawItem);
            this.cmbToStage_.SelectedValueChanged += new System.EventHandler(this.cmbToStage_SelectedValueChanged);
            // 
            // btnRecalculate_
            // 
            this.btnRecalculate_.Location = new System.Drawing.Point(10, 377);
            this.btnRecalculate_.Name = "btnRecalculate_";
            this.btnRecalculate_.Size = new System.Drawing.Size(166, 23);
            this.btnRecalculate_.TabIndex = 11;
            this.btnRecalculate_.Text = "Recalculate";
            this.btnRecalculate_.UseVisualStyleBackColor = true;
            this.btnRecalculate_.Click += new System.EventHandler(this.btnRecalculate_ButtonClicked);
            // 
            // EditInterstageView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScroll = true;
            this.Controls.Add(this.btnRecalculate_);
            this.Controls.Add(this.cmbToStage_);
            this.Controls.Add(this.cmbFromStage_);
            this.Controls.Add(this.txtName_);
            this.Controls.Add(this.lblName_);
            this.Controls.Add(this.dataInterstage_);
            this.Controls.Add(this.numStart_);
            this.Controls.Add(this.numEnd_);
            this.Controls.Add(this.numVirtualEnd_);
            this.Controls.Add(this.lblStart_);
            this.Controls.Add(this.lblEnd_);
            this.Controls.Add(this.lblVirtualEnd_);
            this.Controls.Add(this.lblToStage_);
            this.Controls.Add(this.lblFromStage_);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "EditInterstageView";
            this.Size = new System.Drawing.Size(866, 585);
            ((System.ComponentModel.ISupportInitialize)(this.numStart_)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEnd_)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numVirtualEnd_)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataInterstage_)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
#pragma warning restore
        #endregion

        /// <summary>
        /// Tool tips created on the designer container. SetColorNumStartEnd sets their text and
        /// Active state, and NumStartEnd_Leave shows that text when a cycle-time change is refused.
        /// </summary>
        private ToolTip toolTipStart_;
        private ToolTip toolTipEnd_;
        private Label lblFromStage_;
        private Label lblToStage_;
        private Label lblStart_;
        private Label lblEnd_;
        /// <summary>
        /// numStart_ is reset to 0 after every refresh, numEnd_ mirrors the cycle time in seconds,
        /// and numVirtualEnd_ mirrors the virtual cycle time and starts hidden.
        /// </summary>
        private NumericUpDown numStart_;
        private NumericUpDown numEnd_;
        private NumericUpDown numVirtualEnd_;
        /// <summary>
        /// The grid's rows come from FillDataInterstage, and its events drive all per-cell and
        /// activation edits.
        /// </summary>
        private InterstageProgramDataGridView dataInterstage_;
        private Label lblVirtualEnd_;
        private Label lblName_;
        private TextBox txtName_;
        /// <summary>
        /// Both lists hold "unknown" (a null stage) at index 0, followed by SignalControl.Stages in
        /// order, and are drawn by the owner-draw handlers.
        /// </summary>
        private ComboBox cmbFromStage_;
        private ComboBox cmbToStage_;
        private Button btnRecalculate_;
    }
}
