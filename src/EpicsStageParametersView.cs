/*
 * Edits the EPICS settings of one stage program: a grid of per-stage timing and cost values, a
 * grid of interstage activations, and fields for weights, a public-transport red factor and a
 * fixed-time flag. Initialize builds the grid columns and wires events once; EnterView then loads
 * the program for an id into the controls, and LeaveView remembers the selected rows and empties
 * both grids. Each user edit becomes a command passed to CommandProcessor, usually followed by
 * revalidating the grids and raising an item-changed event. All handlers read currentProgram_,
 * which only EnterView assigns.
 */
using System.Collections;
using System.ComponentModel;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;


namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Presents an editor for epics stage parameters.
    /// </summary>
    [TypeRelatedView(typeof(EpicsStageParameter))]
    [RequiredPackage(PackageType.Epics)]
    public class EpicsStageParametersView : CommonView
    {
        /// <summary>
        /// Creates a new instance of EpicsStageParametersView.
        /// </summary>
        public EpicsStageParametersView()
        {
            // Creates every control and wires the numeric and checkbox handlers; it must run
            // before Initialize, which adds columns to the grids created here.
            InitializeComponent();
        }

        /// <summary>
        /// One-time initialization of the user interface element.
        /// </summary>
        /// <param name="signalControl">IView interface to signal control.</param>
        /// <param name="configuration">IView interface to configuration.</param>
        /// <param name="userConfiguration">IView interface for the user configuration.</param>
        /// <param name="commandProcessor">IView interface for the command processor.</param>
        public override void Initialize(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, CommandProcessor commandProcessor)
        {
            base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);

            // Both grids get the same row-header width, scaled from 41 by the user configuration.
            dataEpicsStageParameters_.RowHeadersWidth = userConfiguration.GetScaledWidth(41.0f);
            dataEpicsActiveInterstages_.RowHeadersWidth = userConfiguration.GetScaledWidth(41.0f);
            // The column order built here fixes the cell indexes that the fill methods write and
            // dataEpicsStageParameters_ObjectHasChanged reads back (3 to 11).
            InitializeEpicsStageParametersDataGrid();
            InitializeEpicsActiveInterstagesGrid();

            // The stops weight is hidden, but its ValueChanged handler stays wired and EnterView
            // still loads a value into it.
            lblWeightStops_.Visible = false;
            numWeightStops_.Visible = false;
        }

        /// <summary>
        /// Gets called before the current view is entered,
        /// to fill the user interface with values from the configuration.
        /// </summary>
        /// <param name="id">Program to be edited.</param>
        public override void EnterView(int id)
        {
            base.EnterView(id);

            // Any program can be returned here, but only a StageProgram carries the EPICS values
            // this view edits.
            SignalGroupBasedSignalProgram program = SignalControl.GetSignalProgram(id);

            // For any other program type the whole view is disabled and nothing is loaded, leaving
            // currentProgram_ null.
            if (program is StageProgram)
            {
                currentProgram_ = program as StageProgram;
                
                Enabled = true;
            }
            else
            {
                currentProgram_ = null;
                Enabled = false;
                return;
            }

            // Setting NumericUpDown.Value outside Minimum..Maximum throws
            // ArgumentOutOfRangeException. The catch then writes a value inside the range to the
            // program directly, not through a command. Loading a value also raises ValueChanged,
            // but the handler finds it equal to the stored one and adds no command.
            try
            {
                numWeightBalance_.Value = (decimal)currentProgram_.WeightBalance;
            }
            catch
            {
                currentProgram_.WeightBalance = 0;
                numWeightBalance_.Value = (decimal)currentProgram_.WeightBalance;
            }

            // Same pattern as the balance weight: the range is 0 to 999999999 and 0 is the
            // fallback.
            try
            {
                numWeightStops_.Value = (decimal)currentProgram_.WeightStops;
            }
            catch
            {
                currentProgram_.WeightStops = 0;
                numWeightStops_.Value = (decimal)currentProgram_.WeightStops;
            }

            // This control's Minimum is 1, so a stored factor below 1 (for example 0.5) throws and
            // is replaced by 1.
            try
            {
                numFactorMaxRedPuT_.Value = (decimal)currentProgram_.FactorMaxRedPuT;
            }
            catch
            {
                currentProgram_.FactorMaxRedPuT = 1;
                numFactorMaxRedPuT_.Value = (decimal)currentProgram_.FactorMaxRedPuT;
            }
            // Setting Checked from code does not raise Click, so loading the flag adds no command.
            chkBalanceFixedTimeControl_.Checked = currentProgram_.BalanceFixedTimeControl;

            // Grids are filled after currentProgram_ is set, because both fill methods read it.
            FillEpicsStageParameterDataGrid();
            FillEpicsActiveInterstagesGrid();

            // A value of 0 means no row was remembered, which is the field's initial value. The
            // stored value is an object id from cell 1, not a row index, so the same item is found
            // again even if row order changed.
            if (lastSelectedStageObject_ != 0)
            {
                dataEpicsStageParameters_.SelectRowForObject(lastSelectedStageObject_);
            }

            if (lastSelectedInterstageObject_ != 0)
            {
                dataEpicsActiveInterstages_.SelectRowForObject(lastSelectedInterstageObject_);
            }
        }

        /// <summary>
        /// Gets called when the current view is going to be left,
        /// to store unsaved changes in the user interface to the configuration if desired.
        /// </summary>
        /// <param name="saveConfiguration">True, if changes shall be stored to the configuration.</param>
        public override void LeaveView(bool saveConfiguration)
        {
            base.LeaveView(saveConfiguration);

            // Cell 1 holds the stage or interstage id written by the fill methods. The cast to int
            // assumes that cell holds a boxed int.
            if (dataEpicsStageParameters_.SelectedRows != null && 0 < dataEpicsStageParameters_.SelectedRows.Count)
            {
                lastSelectedStageObject_ = (int)dataEpicsStageParameters_.SelectedRows[0].Cells[1].Value;
            }

            if (dataEpicsActiveInterstages_.SelectedRows != null && 0 < dataEpicsActiveInterstages_.SelectedRows.Count)
            {
                lastSelectedInterstageObject_ = (int)dataEpicsActiveInterstages_.SelectedRows[0].Cells[1].Value;
            }

            // Both grids are emptied on leave; EnterView rebuilds them from the program.
            dataEpicsStageParameters_.BeginUpdate();

            dataEpicsStageParameters_.Data.Clear();

            dataEpicsStageParameters_.EndUpdate();

            dataEpicsActiveInterstages_.BeginUpdate();

            dataEpicsActiveInterstages_.Data.Clear();

            dataEpicsActiveInterstages_.EndUpdate();
        }

        /// <summary>
        /// Makes the translation or makes preparations for translation of the content of the view.
        /// </summary>
        public override void TranslateView()
        {
            base.TranslateView();

            // The colon is appended after translation, so the translation key is the bare label
            // text.
            lblWeightBalance_.Text = DoBalanceTranslation("BALANCE weight") + ":";
            lblWeightStops_.Text = DoBalanceTranslation("Weight number stops") + ":";
            lblFactorMaxRedPuT_.Text = DoBalanceTranslation("Factor Maximum Red PuT") + ":";
            lblStageParameters_.Text = DoBalanceTranslation("Stage parameters") + ":";
            lblActiveInterstages_.Text = DoBalanceTranslation("Active interstages") + ":";
            chkBalanceFixedTimeControl_.Text = DoBalanceTranslation("BALANCE fixed-time control");
            // The tooltip texts are translated as whole multi-line strings, including their line
            // breaks.
            toolTip_.SetToolTip(numWeightBalance_, DoBalanceTranslation("Measure for the influence of BALANCE in the optimization.\n" +
                                                                        "Typical values are 1 (weak influence) to 5.\n" +
                                                                        "Weight 0 means BALANCE is not respected."));
            toolTip_.SetToolTip(numWeightStops_, DoBalanceTranslation("Measure for the influence of the number of stops in the optimization.\n" +
                                                                       "Weight 0 means only the total delay is respected."));
            toolTip_.SetToolTip(numFactorMaxRedPuT_, DoBalanceTranslation("Factor by which the Maximum Red times of the signal groups are prolonged in case of a public-transport demand.\nTypical values are 1 (no prolongation) to 2."));
            toolTip_.SetToolTip(chkBalanceFixedTimeControl_, DoBalanceTranslation("EPICS follows exactly the BALANCE frame signal plan."));

            dataEpicsStageParameters_.Translate();
            dataEpicsActiveInterstages_.Translate();

            // Called after both grids translate themselves, so the stage and interstage header
            // texts set in RenameColumns are applied last.
            RenameColumns();
        }

        /// <summary>
        /// Gets additional ToolStripItems to be displayed in the toolstrip of the view.
        /// </summary>
        /// <returns>List of ToolStrips or null, if no ToolStripItems should be added.</returns>
        public override ICollection<ToolStripItem> GetAdditionalToolbarItems()
        {
            // Returning null tells the host that this view adds no toolbar items.
            return null;
        }

        private void FillEpicsStageParameterDataGrid()
        {
            dataEpicsStageParameters_.BeginUpdate();

            dataEpicsStageParameters_.Data.Clear();

            List<EpicsStageParameter> epicsStageParameters = new List<EpicsStageParameter>(currentProgram_.EpicsStageParameters);
            epicsStageParameters.Sort(delegate(EpicsStageParameter lhs, EpicsStageParameter rhs) { return lhs.Id.CompareTo(rhs.Id); });
            // One row per stage, in the order of SignalControl.Stages, with the parameter looked
            // up by stage id. The row holds the parameter object, id, name, six time values, two
            // costs and notes. Time values are shown divided by 1000 using integer division, so a
            // stored 12500 appears as 12.
            foreach (Stage stage in SignalControl.Stages)
            {
                EpicsStageParameter epicsStageParameter = currentProgram_.GetEpicsStageParameter(stage.Id);
                dataEpicsStageParameters_.Data.Rows.Add(epicsStageParameter,
                                                        stage.Id,
                                                        stage.Name,
                                                        epicsStageParameter.EarliestStart / 1000,
                                                        epicsStageParameter.LatestEnd / 1000,
                                                        epicsStageParameter.MinimumLength / 1000,
                                                        epicsStageParameter.MaximumLength / 1000,
                                                        epicsStageParameter.PreferredStart / 1000,
                                                        epicsStageParameter.PreferredEnd / 1000,
                                                        epicsStageParameter.CostPreferred,
                                                        epicsStageParameter.CostNonPreferred,
                                                        epicsStageParameter.Notes
                    );
            }

            // Validation runs inside the update bracket, after all rows exist.
            dataEpicsStageParameters_.ValidateEpicsStageParametersGrid();

            dataEpicsStageParameters_.EndUpdate();
        }

        private void FillEpicsActiveInterstagesGrid()
        {
            dataEpicsActiveInterstages_.BeginUpdate();

            dataEpicsActiveInterstages_.Data.Clear();

            // One row per interstage program. The activation flag is converted by
            // BoolToStageActivation into the form the activation column displays.
            foreach (InterstageProgram interstageProgram in SignalControl.InterstagePrograms)
            {
                dataEpicsActiveInterstages_.Data.Rows.Add(
                        interstageProgram,
                        interstageProgram.Id,
                        interstageProgram.Name,
                        ObjectsDataGridView<InterstageProgram>.BoolToStageActivation(
                                    currentProgram_.GetInterstageActivation(interstageProgram.Id))
                    );               
            }

            // Interstage validation needs both the program and SignalControl, unlike
            // stage-parameter validation.
            dataEpicsActiveInterstages_.ValidateEpicsActiveInterstagesGrid(currentProgram_, SignalControl);

            dataEpicsActiveInterstages_.EndUpdate();
        }

        private void RenameColumns()
        {
            // it is necessary to rename column headers for names of stages and interstages,
            // because the underlying data access infrastructure will rename the columns
            // after added/removed stage programs or added/removed program assignments.

            // in stage parameters data grid, rename the column Stage Nr./Name
            foreach (DataGridViewColumn dataGridViewColumn in dataEpicsStageParameters_.Columns)
            {
                // Columns are recognised by their Tag, not by index. Untagged columns are skipped,
                // and every tagged column is tested against both "No" and "Name".
                if (dataGridViewColumn.Tag != null)
                {
                    if (dataGridViewColumn.Tag.ToString() == "No")
                    {
                        // Id and name columns are also made read-only, because those values come
                        // from the stage and are not EPICS parameters.
                        dataGridViewColumn.HeaderText = DoBalanceTranslation("Stage Nr.");
                        dataGridViewColumn.ReadOnly = true;
                    }

                    if (dataGridViewColumn.Tag.ToString() == "Name")
                    {
                        dataGridViewColumn.HeaderText = DoBalanceTranslation("Stage Name");
                        dataGridViewColumn.ReadOnly = true;
                    }
                }
            }

            // in active interstages data grid, rename the columns Interstage Nr./Name
            foreach (DataGridViewColumn dataGridViewColumn in dataEpicsActiveInterstages_.Columns)
            {
                if (dataGridViewColumn.Tag != null)
                {
                    if (dataGridViewColumn.Tag.ToString() == "No")
                    {
                        dataGridViewColumn.HeaderText = DoBalanceTranslation("Interstage Nr.");
                        dataGridViewColumn.ReadOnly = true;
                    }

                    if (dataGridViewColumn.Tag.ToString() == "Name")
                    {
                        dataGridViewColumn.HeaderText = DoBalanceTranslation("Interstage Name");
                        dataGridViewColumn.ReadOnly = true;
                    }
                }
            }
        }


        private void InitializeEpicsStageParametersDataGrid()
        {
            dataEpicsStageParameters_.BeginUpdate();

            // Rows mirror the stages, so rows cannot be created, removed or duplicated here.
            dataEpicsStageParameters_.AllowCreatingObjects = false;
            dataEpicsStageParameters_.AllowRemovingObjects = false;
            dataEpicsStageParameters_.AllowDuplicatingObjects = false;
            dataEpicsStageParameters_.AllowEditingObjects = false;

            // The guard keeps the index accesses below safe when the grid has fewer than three
            // columns. The name column gets twice the fill weight of the id column (20 against
            // 10).
            if (2 < dataEpicsStageParameters_.Columns.Count)
            {
                dataEpicsStageParameters_.Columns[1].FillWeight = 10;
                dataEpicsStageParameters_.Columns[2].FillWeight = 20;
            }

            // Earliest Start
            dataEpicsStageParameters_.AddColumn("earliest_start", "Earliest Start", DoBalanceTranslation("Earliest Start"), 10,typeof(Int32), false);
            // Each AddColumn is followed by GetLastColumn, so every tooltip lands on the column
            // just added.
            dataEpicsStageParameters_.GetLastColumn().ToolTipText = DoBalanceTranslation("Earliest possible stage start within the cycle.");

            // Latest End
            dataEpicsStageParameters_.AddColumn("latest_end", "Latest End", DoBalanceTranslation("Latest End"), 10, typeof(Int32), false);
            dataEpicsStageParameters_.GetLastColumn().ToolTipText = DoBalanceTranslation("Latest possible stage end within the cycle.");
            // Minimum Length
            dataEpicsStageParameters_.AddColumn("minimum_length", "Minimum Length", DoBalanceTranslation("Minimum Length"), 10, typeof(Int32), false);
            dataEpicsStageParameters_.GetLastColumn().ToolTipText = DoBalanceTranslation("Minimum stage length.");
            // Maximum Length
            dataEpicsStageParameters_.AddColumn("maximum_length", "Maximum Length", DoBalanceTranslation("Maximum Length"), 10, typeof(Int32), false);
            dataEpicsStageParameters_.GetLastColumn().ToolTipText = DoBalanceTranslation("Maximum stage length.");
            // Preferred Start
            dataEpicsStageParameters_.AddColumn("preferred_start", "Preferred Start", DoBalanceTranslation("Preferred Start"), 10, typeof(Int32), false);
            dataEpicsStageParameters_.GetLastColumn().ToolTipText = DoBalanceTranslation("Preferred stage start within the cycle.\n" +
                                                                                    "Typically derived from the fixed time plan.");
            // Counting back five from the last column finds Earliest Start. After Preferred Start
            // is added, the columns end with Earliest Start, Latest End, Minimum Length, Maximum
            // Length, Preferred Start, so index Count-5 is Earliest Start. Its tooltip is extended
            // to name Preferred Start as its partner.
            dataEpicsStageParameters_.Columns[dataEpicsStageParameters_.Columns.Count - 5].ToolTipText +=
                string.Format(DoBalanceTranslation("\nShifted by Balance together with {0}."), dataEpicsStageParameters_.GetLastColumn().HeaderText);
            // Preferred End
            dataEpicsStageParameters_.AddColumn("preferred_end", "Preferred End", DoBalanceTranslation("Preferred End"), 10, typeof(Int32), false);
            dataEpicsStageParameters_.GetLastColumn().ToolTipText = DoBalanceTranslation("Preferred stage end within the cycle.\n" +
                                                                                    "Typically derived from the fixed time plan.");
            // After Preferred End is added, Count-5 now points at Latest End, which is paired with
            // Preferred End in the same way.
            dataEpicsStageParameters_.Columns[dataEpicsStageParameters_.Columns.Count - 5].ToolTipText +=
                string.Format(DoBalanceTranslation("\nShifted by Balance together with {0}."), dataEpicsStageParameters_.GetLastColumn().HeaderText);
            // Cost/Sec Preferred
            dataEpicsStageParameters_.AddColumn("cost_preferred", "Cost/Sec Preferred", DoBalanceTranslation("Cost/Sec Preferred"), 10, typeof(Int32), false);
            dataEpicsStageParameters_.GetLastColumn().ToolTipText = DoBalanceTranslation("Punishment of every second the stage is kept within the preferred interval.\nUsually value = 0.");
            // Cost/Sec Non-Preferred
            dataEpicsStageParameters_.AddColumn("cost_nonpreferred", "Cost/Sec Non-Preferred", DoBalanceTranslation("Cost/Sec Non-Preferred"), 10, typeof(Int32), false);
            dataEpicsStageParameters_.GetLastColumn().ToolTipText = DoBalanceTranslation("Punishment of every second the stage is kept within the non-preferred interval.\nUsually value > 0.");
            // Notes
            dataEpicsStageParameters_.AddColumn("notes", "Notes", DoBalanceTranslation("Notes"), 20, typeof(string), false);

            // Cell edits reach dataEpicsStageParameters_ObjectHasChanged, and reset requests reach
            // dataEpicsStageParameters_ResetTable.
            dataEpicsStageParameters_.ObjectHasChanged += dataEpicsStageParameters_ObjectHasChanged;

            dataEpicsStageParameters_.ResetTable += dataEpicsStageParameters_ResetTable;

            dataEpicsStageParameters_.EndUpdate();
        }

        private void InitializeEpicsActiveInterstagesGrid()
        {
            dataEpicsActiveInterstages_.BeginUpdate();

            // All context-menu entries are hidden. Each item must be a ToolStripMenuItem, because
            // the foreach cast throws InvalidCastException on any other ToolStripItem.
            foreach (ToolStripMenuItem item in dataEpicsActiveInterstages_.ContextMenuStrip.Items)
            {
                item.Visible = false;
            }

            dataEpicsActiveInterstages_.AddEpicsActivationColumn("active", "Active", DoBalanceTranslation("Active"), 10, false);
            dataEpicsActiveInterstages_.GetLastColumn().ToolTipText = DoBalanceTranslation("Is EPICS allowed to use this interstage in the program?\n" +
                                                                                            "In case all interstages are inactive it is assumed that EPICS is not supposed to run.");

            // Toggling an activation cell raises Data_InterstageActivationHasChanged.
            dataEpicsActiveInterstages_.BoolValueHasChanged += Data_InterstageActivationHasChanged;

            dataEpicsActiveInterstages_.EndUpdate();
        }

        private void SetValidityOfActiveInterstages()
        {
            // Interstage validation runs first and stage-parameter validation second; both results
            // feed one flag.
            bool activeInterstagesValid = dataEpicsActiveInterstages_.ValidateEpicsActiveInterstagesGrid(currentProgram_, SignalControl);
            bool epicsStageParamsValid = dataEpicsStageParameters_.ValidateEpicsStageParametersGrid();

            // The non-short-circuit & combines the two results that were each computed above.
            bool programValid = activeInterstagesValid & epicsStageParamsValid;

            // update the view item's validity
            SetValidityOfItem(typeof(EpicsStageParameter), currentProgram_.Id, programValid);
        }

        private void dataEpicsStageParameters_ObjectHasChanged(object sender, ObjectRowEventArgs<EpicsStageParameter> e)
        {
            // Values are read back in the same cell layout that FillEpicsStageParameterDataGrid
            // writes.
            DataGridViewRow row = dataEpicsStageParameters_.Rows[e.RowIndex];
            EpicsStageParameter epicsStageParameter = e.Object as EpicsStageParameter;

            // Displayed values are scaled back by 1000, so an entry of 12 is compared and stored
            // as 12000. Each cell must hold a boxed int, or the cast throws.
            int earliestStart = (int)row.Cells[3].Value * 1000;
            int latestEnd = (int)row.Cells[4].Value * 1000;
            int minimumLength = (int)row.Cells[5].Value * 1000;
            int maximumLength = (int)row.Cells[6].Value * 1000;
            int preferredStart = (int)row.Cells[7].Value * 1000;
            int preferredEnd = (int)row.Cells[8].Value * 1000;
            int costPreferred = (int)row.Cells[9].Value;
            int costNonPreferred = (int)row.Cells[10].Value;

            // The notes cell must be non-null, since ToString is called on it directly.
            string notes = row.Cells[11].Value.ToString();

            // If every value equals the stored one, the method returns without creating a command
            // and without validating or raising events.
            if (earliestStart == epicsStageParameter.EarliestStart &&
                latestEnd == epicsStageParameter.LatestEnd &&
                minimumLength == epicsStageParameter.MinimumLength &&
                maximumLength == epicsStageParameter.MaximumLength &&
                preferredStart == epicsStageParameter.PreferredStart &&
                preferredEnd == epicsStageParameter.PreferredEnd &&
                costPreferred == epicsStageParameter.CostPreferred &&
                costNonPreferred == epicsStageParameter.CostNonPreferred &&
                notes == epicsStageParameter.Notes)
            {

                return;
            }

            // The command carries all nine values plus the stage id, not only the edited cell.
            ChangeEpicsStageParameterCommand command = new ChangeEpicsStageParameterCommand(
                        SignalControl,
                        currentProgram_,
                        epicsStageParameter.Id,
                        earliestStart,
                        latestEnd,
                        minimumLength,
                        maximumLength,
                        preferredStart,
                        preferredEnd,
                        costPreferred,
                        costNonPreferred,
                        notes);

            // Validation and the change event follow the command, so they see the updated
            // parameter.
            CommandProcessor.AddCommand(this, command);

            dataEpicsStageParameters_.ValidateEpicsStageParametersGrid();

            OnItemChanged(new ItemEventArgs(epicsStageParameter));
        }

        private void Data_InterstageActivationHasChanged(object sender, ObjectRowEventArgs<InterstageProgram> e, int columnIndex)
        {
            // The command receives only the interstage id, not the new cell value.
            ChangeEpicsInterstageActivationCommand command = new ChangeEpicsInterstageActivationCommand(SignalControl, currentProgram_, e.Object.Id);
            CommandProcessor.AddCommand(this, command);

            // Recomputes both grids and marks the view item valid or invalid for this program.
            SetValidityOfActiveInterstages();

            // trigger the change of the stage program to update the validity property 
            // of the non-object views on the stage programs tree
            base.OnItemChanged(new ItemEventArgs(currentProgram_));
            
        }

        private void numWeightBalance_Changed(object sender, EventArgs e)
        {
            // Casting the decimal to int truncates, but the control has no decimal places.
            int weightBalance = (int)numWeightBalance_.Value;

            // This equality check is what stops EnterView's own value loading from adding a
            // command.
            if (weightBalance == currentProgram_.WeightBalance)
                return;

            ChangeWeightBalanceCommand command = new ChangeWeightBalanceCommand(
                        currentProgram_,
                        weightBalance);
            CommandProcessor.AddCommand(this, command);

            // Deactivate / activate active interstages and recalculate validity
            dataEpicsActiveInterstages_.ValidateEpicsActiveInterstagesGrid(currentProgram_, SignalControl);
            dataEpicsStageParameters_.ValidateEpicsStageParametersGrid();

            // Trigger the change of the stage program to update the validity property 
            // of the non-object views on the stage programs tree
            base.OnItemChanged(new ItemEventArgs(currentProgram_));
        }

        private void numWeightStops_Changed(object sender, EventArgs e)
        {
            // Unlike the balance weight, this change triggers no revalidation and no item-changed
            // event.
            int weightStops = (int)numWeightStops_.Value;

            if (weightStops == currentProgram_.WeightStops)
                return;

            ChangeWeightStopsCommand command = new ChangeWeightStopsCommand(
                        currentProgram_,
                        weightStops);
            CommandProcessor.AddCommand(this, command);
        }

        private void numFactorMaxRedPuT_Changed(object sender, EventArgs e)
        {
            // The decimal is converted to double before being compared with the stored factor.
            double factorMaxRedPuT = (double)numFactorMaxRedPuT_.Value;

            // sometimes a rounding error occurs because the textbox's lose focus event is fired addionally to the Change event
            factorMaxRedPuT = Math.Round(factorMaxRedPuT, 1);  
            
            // After rounding to one decimal, an unchanged value such as 1.3 compares equal to the
            // stored 1.3 and adds no command.
            if(factorMaxRedPuT == currentProgram_.FactorMaxRedPuT)
                return;

            ChangeFactorMaxRedPuTCommand command = new ChangeFactorMaxRedPuTCommand(
                        currentProgram_,
                        factorMaxRedPuT);
            CommandProcessor.AddCommand(this, command);
        }

        private void chkBalanceFixedTimeControl_Click(object sender, EventArgs e)
        {
            // The command receives only the program, not the checkbox state, and one is added on
            // every click.
            ChangeBalanceFixedTimeControlCommand command = new ChangeBalanceFixedTimeControlCommand(
                        currentProgram_);
            CommandProcessor.AddCommand(this, command);

            // Deactivate / activate active interstages and recalculate validity
            dataEpicsActiveInterstages_.ValidateEpicsActiveInterstagesGrid(currentProgram_, SignalControl);
            dataEpicsStageParameters_.ValidateEpicsStageParametersGrid();

            // Trigger the change of the stage program to update the validity property 
            // of the non-object views on the stage programs tree
            base.OnItemChanged(new ItemEventArgs(currentProgram_));
        }

        private void dataEpicsStageParameters_ResetTable(object sender, EventArgs e, int columnIndex)
        {
            string columnHeader;
            string message;
            // A negative columnIndex means the whole table is reset. In that case the header
            // passed to the command is an empty string.
            if (columnIndex < 0)
            {
                columnHeader = "";
                message = Translator.DoBalanceTranslation("The EPICS stage parameters are reset to their default values.\n" + "Continue?");
            }
            else
            {
                // For a single column, its translated header text is used both in the prompt and
                // in the command.
                columnHeader = dataEpicsStageParameters_.Columns[columnIndex].HeaderText;
                message = string.Format(Translator.DoBalanceTranslation("The entries of column '{0}' are reset to their default values.\n" + "Continue?"), columnHeader);
            }

            // Any answer other than Yes cancels the reset with no command.
            if (MessageBox.Show(ParentForm, message, Translator.DoBalanceTranslation(UserConfiguration.DisplayName), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                return;

            ResetEpicsStageParametersCommand command = new ResetEpicsStageParametersCommand(SignalControl, currentProgram_, columnIndex, columnHeader);
            CommandProcessor.AddCommand(this, command);

            // The grid is rebuilt from the program, so the reset values become visible at once.
            FillEpicsStageParameterDataGrid();
            // A null item is passed here, unlike the other handlers, which pass the parameter or
            // the program.
            OnItemChanged(new ItemEventArgs(null));
        }

        /// <summary>
        /// Dispose resources used by the view.
        /// </summary>
        /// <param name="disposing">True, if the resources shall be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; the base class handles the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            dataEpicsStageParameters_ = new EpicsStageParametersDataGridView();
            this.chkBalanceFixedTimeControl_ = new System.Windows.Forms.CheckBox();
            this.toolTip_ = new System.Windows.Forms.ToolTip();
            this.numWeightBalance_ = new System.Windows.Forms.NumericUpDown();
            this.lblWeightBalance_ = new System.Windows.Forms.Label();
            this.numWeightStops_ = new System.Windows.Forms.NumericUpDown();
            this.lblWeightStops_ = new System.Windows.Forms.Label();
            this.numFactorMaxRedPuT_ = new System.Windows.Forms.NumericUpDown();
            this.lblFactorMaxRedPuT_ = new System.Windows.Forms.Label();
            this.lblStageParameters_ = new System.Windows.Forms.Label();
            this.lblActiveInterstages_ = new System.Windows.Forms.Label();
            dataEpicsActiveInterstages_ = new EpicsActiveInterstagesGridView();
            this.splitContainer_ = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(dataEpicsActiveInterstages_)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(dataEpicsStageParameters_)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWeightBalance_)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWeightStops_)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFactorMaxRedPuT_)).BeginInit();
            this.splitContainer_.Panel1.SuspendLayout();
            this.splitContainer_.Panel2.SuspendLayout();
            this.splitContainer_.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataEpicsStageParameters_
            // 
            dataEpicsStageParameters_.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            dataEpicsStageParameters_.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataEpicsStageParameters_.Location = new System.Drawing.Point(0, 20);
            dataEpicsStageParameters_.Name = "dataEpicsStageParameters_";
            dataEpicsStageParameters_.Size = new System.Drawing.Size(643, 172);
            dataEpicsStageParameters_.TabIndex = 0;
            // 
            // dataEpicsActiveInterstages_
            // 
            dataEpicsActiveInterstages_.AllowUserToAddRows = false;
            dataEpicsActiveInterstages_.AllowUserToDeleteRows = false;
            dataEpicsActiveInterstages_.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            dataEpicsActiveInterstages_.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataEpicsActiveInterstages_.BackgroundColor = System.Drawing.SystemColors.Control;
            dataEpicsActiveInterstages_.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataEpicsActiveInterstages_.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataEpicsActiveInterstages_.Location = new System.Drawing.Point(0, 20);
            dataEpicsActiveInterstages_.Name = "dataEpicsActiveInterstages_";
            dataEpicsActiveInterstages_.Size = new System.Drawing.Size(400, 320);
            dataEpicsActiveInterstages_.TabIndex = 0;
            // 
            // splitContainer_
            // 
            this.splitContainer_.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer_.Location = new System.Drawing.Point(3, 3);
            this.splitContainer_.Name = "splitContainer_";
            this.splitContainer_.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer_.Size = new System.Drawing.Size(646, 548);
            this.splitContainer_.SplitterDistance = 200;
            this.splitContainer_.TabIndex = 0;
            // 
            // splitContainer_.Panel1
            // 
            this.splitContainer_.Panel1.Controls.Add(dataEpicsStageParameters_);
            this.splitContainer_.Panel1.Controls.Add(this.lblStageParameters_);

            // 
            // splitContainer_.Panel2
            // 
            this.splitContainer_.Panel2.Controls.Add(dataEpicsActiveInterstages_);
            this.splitContainer_.Panel2.Controls.Add(this.numWeightBalance_);
            this.splitContainer_.Panel2.Controls.Add(this.lblWeightBalance_);
            this.splitContainer_.Panel2.Controls.Add(this.numWeightStops_);
            this.splitContainer_.Panel2.Controls.Add(this.lblWeightStops_);
            this.splitContainer_.Panel2.Controls.Add(this.numFactorMaxRedPuT_);
            this.splitContainer_.Panel2.Controls.Add(this.lblFactorMaxRedPuT_);
            this.splitContainer_.Panel2.Controls.Add(this.chkBalanceFixedTimeControl_);
            this.splitContainer_.Panel2.Controls.Add(this.lblActiveInterstages_);
            // 
            // numWeightBalance_
            // 
            this.numWeightBalance_.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numWeightBalance_.Maximum = new decimal(new int[] {
            999999999,
            0,
            0,
            0});
            this.numWeightBalance_.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.numWeightBalance_.Location = new System.Drawing.Point(577, 20);
            this.numWeightBalance_.Name = "numWeightBalance_";
            this.numWeightBalance_.Size = new System.Drawing.Size(66, 20);
            this.numWeightBalance_.TabIndex = 1;
            this.numWeightBalance_.ValueChanged += new System.EventHandler(numWeightBalance_Changed);
            // 
            // lblWeightBalance_
            // 
            this.lblWeightBalance_.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblWeightBalance_.Location = new System.Drawing.Point(430, 20);
            this.lblWeightBalance_.Name = "lblWeightBalance_";
            this.lblWeightBalance_.Size = new System.Drawing.Size(130, 15);
            lblWeightBalance_.AutoSize = true;
            this.lblWeightBalance_.Text = "BALANCE weight:";
            this.lblWeightBalance_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numWeightStops_
            // 
            this.numWeightStops_.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numWeightStops_.Maximum = new decimal(new int[] {
            999999999,
            0,
            0,
            0});
            this.numWeightStops_.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.numWeightStops_.Location = new System.Drawing.Point(577, 110);
            this.numWeightStops_.Name = "numWeightStops_";
            this.numWeightStops_.Size = new System.Drawing.Size(66, 20);
            this.numWeightStops_.TabIndex = 2;
            this.numWeightStops_.ValueChanged += new System.EventHandler(numWeightStops_Changed);
            // 
            // lblWeightStops_
            // 
            this.lblWeightStops_.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblWeightStops_.Location = new System.Drawing.Point(430, 110);
            this.lblWeightStops_.Name = "lblWeightStops_";
            this.lblWeightStops_.Size = new System.Drawing.Size(130, 15);
            lblWeightStops_.AutoSize = true;
            this.lblWeightStops_.Text = "Weight number stops:";
            this.lblWeightStops_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numFactorMaxRedPuT_
            // 
            this.numFactorMaxRedPuT_.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numFactorMaxRedPuT_.DecimalPlaces = 1;
            this.numFactorMaxRedPuT_.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numFactorMaxRedPuT_.Maximum = new decimal(new int[] {
            999999999,
            0,
            0,
            0});
            this.numFactorMaxRedPuT_.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numFactorMaxRedPuT_.Location = new System.Drawing.Point(577, 80);
            this.numFactorMaxRedPuT_.Name = "numFactorMaxRedPuT_";
            this.numFactorMaxRedPuT_.Size = new System.Drawing.Size(66, 20);
            this.numFactorMaxRedPuT_.TabIndex = 3;
            this.numFactorMaxRedPuT_.ValueChanged += new System.EventHandler(numFactorMaxRedPuT_Changed);
            // 
            // lblFactorMaxRedPuT_
            // 
            this.lblFactorMaxRedPuT_.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFactorMaxRedPuT_.Location = new System.Drawing.Point(430, 80);
            this.lblFactorMaxRedPuT_.Name = "lblFactorMaxRedPuT_";
            this.lblFactorMaxRedPuT_.Size = new System.Drawing.Size(130, 15);
            lblFactorMaxRedPuT_.AutoSize = true;
            this.lblFactorMaxRedPuT_.Text = "Factor Maximum Red PuT:";
            this.lblFactorMaxRedPuT_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkBalanceFixedTimeControl_
            // 
            this.chkBalanceFixedTimeControl_.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkBalanceFixedTimeControl_.Location = new System.Drawing.Point(430, 50);
            this.chkBalanceFixedTimeControl_.Name = "chkBalanceFixedTimeControl_";
            this.chkBalanceFixedTimeControl_.Size = new System.Drawing.Size(213, 19);
            this.chkBalanceFixedTimeControl_.TabIndex = 2;
            this.chkBalanceFixedTimeControl_.Text = "BALANCE fixed-time control";
            this.chkBalanceFixedTimeControl_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.chkBalanceFixedTimeControl_.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkBalanceFixedTimeControl_.UseVisualStyleBackColor = true;
            this.chkBalanceFixedTimeControl_.Click += new System.EventHandler(chkBalanceFixedTimeControl_Click);
            // 
            // lblStageParameters_
            // 
            this.lblStageParameters_.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.lblStageParameters_.Location = new System.Drawing.Point(0, 0);
            this.lblStageParameters_.Name = "lblStageParameters_";
            this.lblStageParameters_.Size = new System.Drawing.Size(130, 15);
            lblStageParameters_.AutoSize = true;
            this.lblStageParameters_.Text = "Stage parameters:";
            this.lblStageParameters_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblActiveInterstages_
            // 
            this.lblActiveInterstages_.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.lblActiveInterstages_.Location = new System.Drawing.Point(0, 0);
            this.lblActiveInterstages_.Name = "lblActiveInterstages_";
            this.lblActiveInterstages_.Size = new System.Drawing.Size(130, 15);
            lblActiveInterstages_.AutoSize = true;
            this.lblActiveInterstages_.Text = "Active interstages:";
            this.lblActiveInterstages_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolTip_
            // 
            this.toolTip_.AutoPopDelay = 32000;
            // 
            // EpicsStageParametersView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.splitContainer_);
            this.Name = "EpicsStageParametersView";
            this.Size = new System.Drawing.Size(652, 545);
            ((System.ComponentModel.ISupportInitialize)(dataEpicsActiveInterstages_)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(dataEpicsStageParameters_)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWeightBalance_)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWeightStops_)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFactorMaxRedPuT_)).EndInit();
            this.splitContainer_.Panel1.ResumeLayout(false);
            this.splitContainer_.Panel2.ResumeLayout(false);
            this.splitContainer_.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Id of the stage row selected at the last LeaveView; 0 means none. It is not reset when
        /// EnterView opens a different program.
        /// </summary>
        private int lastSelectedStageObject_;
        /// <summary>
        /// Same as the stage id, but for the interstage grid.
        /// </summary>
        private int lastSelectedInterstageObject_;

        #endregion
        /// <summary>
        /// Null whenever the entered program is not a StageProgram.
        /// </summary>
        private StageProgram currentProgram_;

        #region Designer's fields
        private IContainer components;
        /// <summary>
        /// Row layout: cell 0 is the parameter object, 1 the stage id, 2 the name, 3 to 8 the times
        /// divided by 1000, 9 and 10 the costs, 11 the notes.
        /// </summary>
        private EpicsStageParametersDataGridView dataEpicsStageParameters_;
        /// <summary>
        /// Row layout: cell 0 is the interstage program, 1 its id, 2 its name, 3 the activation
        /// value.
        /// </summary>
        private EpicsActiveInterstagesGridView dataEpicsActiveInterstages_;
        private SplitContainer splitContainer_;
        /// <summary>
        /// Whole numbers from 0 to 999999999.
        /// </summary>
        private NumericUpDown numWeightBalance_;
        private Label lblWeightBalance_;
        private NumericUpDown numWeightStops_;
        private Label lblWeightStops_;
        /// <summary>
        /// Shows one decimal place and has Minimum 1, which is why EnterView falls back to 1.
        /// </summary>
        private NumericUpDown numFactorMaxRedPuT_;
        private Label lblFactorMaxRedPuT_;
        private CheckBox chkBalanceFixedTimeControl_;
        private ToolTip toolTip_;
        private Label lblStageParameters_;
        private Label lblActiveInterstages_;
        #endregion
    }
}
