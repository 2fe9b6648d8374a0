/*
 * Lets the user build a stage sequence and turn it into a signal program. The upper, read-only
 * grid lists every stage of the signal control, and the lower grid holds the sequence being built.
 * Selecting cells in the upper grid keeps selectedStages_ in selection order. The context menu, a
 * double-click or a drag-and-drop then copies that selection into the sequence, or creates
 * interstage programs for a chosen pair or for every ordered pair of stages. The two buttons send
 * the sequence, or the bare selection when no sequence exists, together with the cycle time to a
 * SignalProgramCreator. Initialize attaches the shared style, the context menu and the event
 * handlers that EnterView, TranslateView and the handlers later rely on.
 */
namespace DRAVOLIA.Vision.Vissig
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    ///  The view <tt>EditStageSequenceView</tt> is used to edit a stage sequence
    /// </summary>
    [RequiredPackage(PackageType.Full | PackageType.Epics)]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Design choice.")]
    public class EditStageSequenceView : CommonView
    {
        /// <summary>
        /// Set to true while the view sets itself up and then restored to its previous value rather
        /// than reset to false, so that nested setup calls keep the outer state.
        /// </summary>
        private bool isInitializing_;
        private IContainer components;
        private StageSequenceDataGridView dataStages_;
        private EditStageSequenceDataGridView dataSequence_;
        private SplitContainer splitContainer_;
        private StageColumn stageColumn1;
        private Label lblCycleTime_;
        private NumericUpDown numCycleTime_;
        private Button btnCreateSignalProgram_;
        private StageColumn stageColumn2;
        private StageColumn stageColumn3;
        private StageColumn stageColumn4;
        private Button btnCreateStageBasedProgram_;
        private StageColumn stageColumn5;
        private StageColumn stageColumn6;
        /// <summary>
        /// The StageUsage objects behind the currently selected stage cells, in the order they were
        /// selected. Each one carries a 1-based Position equal to its index plus one. The list
        /// itself is the payload of a drag from the stage grid, and it is replaced by the payload
        /// of a drop.
        /// </summary>
        private List<StageUsage> selectedStages_ = new List<StageUsage>();

        /// <summary>
        /// Constructs an edit stage sequence view
        /// </summary>
        public EditStageSequenceView()
        {
            // Builds the designer controls; every other method here assumes they exist.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes the view from the given data
        /// </summary>
        /// <param name="signalControl">A signal control model</param>
        /// <param name="configuration">A configuration</param>
        /// <param name="userConfiguration">A user configuration object</param>
        /// <param name="commandProcessor">A command processor</param>
        public override void Initialize(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, CommandProcessor commandProcessor)
        {
            base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);

            // The previous flag is kept so that a caller that is already initialising is not
            // switched out of that state when this method finishes.
            bool initializing = isInitializing_;
            isInitializing_ = true;
            InitializeDataGrids();
            isInitializing_ = initializing;

            // The default cycle time; CreateSignalPlan multiplies this value by 1000, so 60
            // becomes 60000.
            numCycleTime_.Value = ((decimal)60.0);
            // Only this button is disabled here; UpdateButtons later sets both buttons from the
            // sequence contents.
            btnCreateSignalProgram_.Enabled = false;
        }

        /// <summary>
        /// Called when the view is entered.
        /// </summary>
        /// <param name="id">The view identifier</param>
        public override void EnterView(int id)
        {
            base.EnterView(id);

            bool initializing = isInitializing_;
            isInitializing_ = true;

            // The stage list is reloaded on every entry, so the grid reflects the stages currently
            // held by SignalControl.
            FillDataGrids();
            // Enables the create buttons only if the sequence grid already holds stages.
            UpdateButtons();

            // User display preferences are applied again on each entry so that changes made while
            // the view was hidden take effect.
            dataStages_.Style.ShowSignalgroupIds = UserConfiguration.StagesShowSignalGroupIds;
            dataStages_.Style.UseCompactView = UserConfiguration.StagesUseCompactView;

            isInitializing_ = initializing;
        }

        /// <summary>
        /// Called when the view is left.
        /// </summary>
        /// <param name="saveConfiguration">true if the configuration should be saved</param>
        public override void LeaveView(bool saveConfiguration)
        {
            base.LeaveView(saveConfiguration);

            bool initializing = isInitializing_;
            isInitializing_ = true;

            isInitializing_ = initializing;
        }

        /// <summary>
        /// Translates this view
        /// </summary>
        public override void TranslateView()
        {
            base.TranslateView();

            // Each grid translates its own texts; only the texts owned by this view are set below.
            dataStages_.Translate();
            dataSequence_.Translate();

            btnCreateSignalProgram_.Text = Translate("Create &signal group based signal program");
            btnCreateStageBasedProgram_.Text = Translate("Create stage &based signal program");
            lblCycleTime_.Text = Translate("Cycle time") + ":";

            // Menu items are looked up by the names given to them in InitializeDataGrids. If a
            // name differs, the indexer returns null and setting Text throws, so the two places
            // must stay in step.
            ContextMenuStrip menu = dataStages_.ContextMenuStrip;
            menu.Items["createSequenceMenu"].Text = Translator.Translate("Create sequence");
            menu.Items["addToSequenceMenu"].Text = Translator.Translate("Add to sequence");
            menu.Items["createInterstageMenu"].Text = Translator.Translate("Create an interstage");
            menu.Items["createAllInterstagesMenu"].Text = Translator.Translate("Create all interstages");
        }

        #region Implementation -- data grids
        /// <summary>
        /// Initialize the data gridview.
        /// </summary>
        private void InitializeDataGrids()
        {
            // A single StageStyle instance is given to both grids, so a style setting changed
            // later applies to both.
            StageStyle style = new StageStyle(SignalControl, Configuration);
            // In Simple work mode, stages may not show an unknown activation state.
            if (UserConfiguration.WorkMode == WorkMode.Simple)
            {
                style.AllowUnknownStageActivationState = false;
            }

            dataStages_.Style = style;
            // The stage grid is read-only because it only serves as a source for selections.
            dataStages_.ReadOnly = true;
            // Keeps selectedStages_ and the Position numbers in step with the selected cells.
            dataStages_.SelectionChanged += new EventHandler(DataStages_SelectionChanged);
            dataStages_.UseAdvancedStageInformation = true;

            dataSequence_.Style = style;

            // Each item gets a name, passed as the fourth constructor argument. TranslateView and
            // DataStagesContextMenu_Opened find the items by these names.
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Opened += new EventHandler(DataStagesContextMenu_Opened);
            ToolStripMenuItem createSequenceMenu = new ToolStripMenuItem(Translator.Translate("Create sequence"), null, null, "createSequenceMenu");
            createSequenceMenu.Click += new EventHandler(DataStagesCreateSequence_Click);
            menu.Items.Add(createSequenceMenu);
            ToolStripMenuItem addToSequenceMenu = new ToolStripMenuItem(Translator.Translate("Add to sequence"), null, null, "addToSequenceMenu");
            addToSequenceMenu.Click += new EventHandler(DataStagesAddToSequence_Click);
            menu.Items.Add(addToSequenceMenu);
            ToolStripMenuItem createInterstageMenu = new ToolStripMenuItem(Translator.Translate("Create an interstage"), null, null, "createInterstageMenu");
            createInterstageMenu.Click += new EventHandler(CreateInterstageProgram_Click);
            menu.Items.Add(createInterstageMenu);
            ToolStripMenuItem createAllInterstagesMenu = new ToolStripMenuItem(Translator.Translate("Create all interstages"), null, null, "createAllInterstagesMenu");
            createAllInterstagesMenu.Click += new EventHandler(CreateAllInterstagePrograms_Click);
            menu.Items.Add(createAllInterstagesMenu);
            dataStages_.CellDoubleClick += new DataGridViewCellEventHandler(DataStages_CellDoubleClick);
            dataStages_.ContextMenuStrip = menu;
            // Drag is an event of the stage grid itself; the handler starts a drag-and-drop
            // carrying the current selection.
            dataStages_.Drag += new EventHandler(DataStages_Drag);

            // Without AllowDrop the sequence grid would not receive DragOver or DragDrop.
            dataSequence_.AllowDrop = true;
            dataSequence_.InterstageProgramLook = UserConfiguration.SignalProgramVisualizationMode;
            // The sequence grid raises CreateInterstage to ask this view for a new interstage
            // program. The handler writes the id it obtains back into the event arguments.
            dataSequence_.CreateInterstage += new CreateInterstageEventHandler(DataSequence_CreateInterstage);
            dataSequence_.InterstageClicked += new ObjectIndexEventHandler(DataSequence_InterstageClicked);
            dataSequence_.ExportStageSequence += new EventHandler(DataSequence_ExportStageSequence);
            dataSequence_.StageRemoved += new ObjectIndexEventHandler(DataSequence_StageRemoved);
            dataSequence_.DragOver += new DragEventHandler(DataSequence_DragOver);
            dataSequence_.DragDrop += new DragEventHandler(DataSequence_DragDrop);
        }

        /// <summary>
        /// Fills the data grids with controller information
        /// </summary>
        private void FillDataGrids()
        {
            // A new list is built, so the grid holds its own list rather than the collection owned
            // by SignalControl.
            dataStages_.Stages = new List<Stage>(SignalControl.Stages);
        }

        /// <summary>
        ///  Update the buttons
        /// </summary>
        private void UpdateButtons()
        {
            // A null sequence and an empty one are treated alike: neither program can be created.
            if (dataSequence_.Stages == null || dataSequence_.Stages.Count == 0)
            {
                btnCreateSignalProgram_.Enabled = false;
                btnCreateStageBasedProgram_.Enabled = false;
            }
            else
            {
                btnCreateSignalProgram_.Enabled = true;
                btnCreateStageBasedProgram_.Enabled = true;
            }
        }

        /// <summary>
        /// Called when a stage is removed.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="args">The event arguments.</param>
        private void DataSequence_StageRemoved(object sender, ObjectIndexEventArgs args)
        {
            // Removing a stage may leave the sequence empty, so the button state is recomputed.
            UpdateButtons();
        }

        /// <summary>
        /// Called when something is dragged in the stages data grid.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments.</param>
        private void DataStages_Drag(object sender, EventArgs e)
        {
            // The drag payload is the selectedStages_ list object itself, offered for copying
            // only.
            dataStages_.DoDragDrop(selectedStages_, DragDropEffects.Copy);
        }

        /// <summary>
        /// Called when something is dropped on the data grid.
        /// </summary>
        /// <param name="sender">The sender view</param>
        /// <param name="e">The event arguments</param>
        private void DataSequence_DragDrop(object sender, DragEventArgs e)
        {
            // Data of any other type yields null through the as cast, and such a drop is ignored.
            List<StageUsage> dragged = e.Data.GetData(typeof(List<StageUsage>)) as List<StageUsage>;
            if (dragged == null)
            {
                return;
            }

            // For a drag that started in this view, the payload is the same list that is already
            // stored here.
            selectedStages_ = dragged;
            // DragOver always offers Copy, which is the effect the drag allows, so an accepted
            // drop appends the stages to the existing sequence instead of replacing it.
            if (e.Effect == DragDropEffects.Copy)
            {
                UpdateStageSequenceDataGrid(false);
            }
        }

        /// <summary>
        /// Called when something is dragged on the data grid.
        /// </summary>
        /// <param name="sender">The sender view</param>
        /// <param name="e">The event arguments</param>
        private void DataSequence_DragOver(object sender, DragEventArgs e)
        {
            // Every drag is accepted here; the payload type is checked only when the drop happens.
            e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// Create an interstage given the from and to stage and update the view.
        /// </summary>
        /// <param name="fromStage">The from stage</param>
        /// <param name="toStage">The to stage</param>
        /// <param name="updateView">If true, also update the view</param>
        /// <returns>The new interstage id</returns>
        private int CreateInterstageProgram(Stage fromStage, Stage toStage, bool updateView)
        {
            // The id is taken as an unused number among the existing interstage programs,
            // searching from 1. It is fetched before the prerequisite check.
            int newId = SignalControl.GetUnusedNumber(new List<BaseObject>(SignalControl.InterstagePrograms), 1);
            // The program name joins the two stage texts, so stages shown as A and B give the name
            // A->B.
            string signalProgName = fromStage.ToString() + "->" + toStage.ToString();
            // Returning 0 means that nothing was created; every caller treats 0 that way.
            if (!SignalProgramUtils.CheckPrerequisites(this, this.SignalControl, this.Configuration, UserConfiguration))
            {
                return 0;
            }

            // The interstage is added through the command processor rather than by editing
            // SignalControl directly.
            AddInterstageProgramCommand command = new AddInterstageProgramCommand(SignalControl, this.Configuration, UserConfiguration, newId, signalProgName, fromStage.Id, toStage.Id);
            // If the processor does not accept the command, the method falls through and returns
            // 0.
            if (CommandProcessor.AddCommand(this, command))
            {
                // Bulk creation passes false so that a single ItemAdded notification is raised
                // after the loop instead of one per pair.
                if (updateView)
                {
                    InterstageProgram program = SignalControl.GetInterstageProgram(newId);
                    OnItemAdded(new ItemEventArgs(program));
                }

                return newId;
            }

            return 0;
        }

        /// <summary>
        /// Create all interstages
        /// </summary>
        /// <returns>The first created one</returns>
        private int CreateAllInterstagePrograms()
        {
            int newId = 0;

            // All the interstage commands created below run inside one transaction, which is
            // committed after the loop.
            using (Transaction transaction = new Transaction(CommandProcessor, Translator.Translate("Create all interstages")))
            {
                // Every ordered pair of distinct stages is visited. With three stages A, B and C
                // that makes six calls: A->B, A->C, B->A, B->C, C->A and C->B.
                foreach (Stage fromStage in SignalControl.Stages)
                {
                    foreach (Stage toStage in SignalControl.Stages)
                    {
                        // The casts to object make this a reference comparison, so no overloaded
                        // equality on Stage is used.
                        if ((object)fromStage != (object)toStage)
                        {
                            int createdId = this.CreateInterstageProgram(fromStage, toStage, false);
                            // Keeps the first nonzero id; if earlier pairs returned 0, a later
                            // success still fills it.
                            if (newId == 0)
                            {
                                newId = createdId;
                            }
                        }
                    }
                }

                transaction.Commit();
            }

            // Raised with a null item once after the loop, even when no pair was created.
            OnItemAdded(new ItemEventArgs(null));
            return newId;
        }

        /// <summary>
        /// Called when an interstage is created.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void DataSequence_CreateInterstage(object sender, CreateInterstageEventArgs e)
        {
            // The grid reports stage ids; these are resolved to Stage objects before the program
            // is created.
            Stage fromStage = SignalControl.GetStage(e.FromStageId);
            Stage toStage = SignalControl.GetStage(e.ToStageId);
            // Only an unset id (0) leads to a new program. The resulting id, which is 0 on
            // failure, is written back to the event arguments.
            if (e.Id == 0)
            {
                e.Id = this.CreateInterstageProgram(fromStage, toStage, true);
            }
        }

        /// <summary>
        /// Called when the sequence should be exported.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void DataSequence_ExportStageSequence(object sender, EventArgs e)
        {
            // An empty or missing sequence leaves nothing to export.
            if (dataSequence_.Stages == null || dataSequence_.Stages.Count == 0)
            {
                return;
            }

            // The export draws the sequence with the sequence grid's style, at the stage width
            // taken from the user configuration, and uses the containing form as owner.
            StageExport export = new StageExport(FindForm(), dataSequence_.Style, UserConfiguration, dataSequence_.Stages, new StageRenderer(), UserConfiguration.ExportStageWidth);
            export.Export();
        }

        /// <summary>
        /// Called when an interstage is clicked.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="args">The event arguments</param>
        private void DataSequence_InterstageClicked(object sender, ObjectIndexEventArgs args)
        {
            // Moves the selection to the interstage program with the clicked id.
            SelectItem(typeof(InterstageProgram), args.Id);
        }

        /// <summary>
        /// Called when the context menu is opened for the stages.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void DataStagesContextMenu_Opened(object sender, EventArgs e)
        {
            // When the right-click lands on a cell that is not selected, the selection moves to
            // that cell. Changing the selection raises SelectionChanged, so selectedStages_ is
            // already updated when the enable check below runs.
            Point clientPos = dataStages_.PointToClient(Control.MousePosition);
            DataGridViewCell cell = dataStages_.GetCellAtPosition(clientPos);
            if (cell != null && !dataStages_.SelectedCells.Contains(cell))
            {
                dataStages_.ClearSelection();
                cell.Selected = true;
            }

            // Creating an interstage needs exactly two selected stages;
            // CreateInterstageProgram_Click depends on this when it reads indexes 0 and 1.
            dataStages_.ContextMenuStrip.Items["createInterstageMenu"].Enabled = selectedStages_.Count == 2;
        }

        /// <summary>
        /// Updates the dragged stages.
        /// </summary>
        /// <param name="sender">The caller</param>
        /// <param name="e">The event arguments</param>
        private void DataStages_SelectionChanged(object sender, EventArgs e)
        {
            // With no selection at all, every formerly selected stage loses its position and the
            // list is emptied.
            if (dataStages_.SelectedCells == null || dataStages_.SelectedCells.Count == 0)
            {
                foreach (StageUsage stage in selectedStages_)
                {
                    stage.ResetPosition();
                }

                selectedStages_.Clear();
            }
            else
            {
                // Starts as a copy of the previous selection, and every cell that is still
                // selected is struck from it, so only deselected stages remain. Example: previous
                // [A, B] with cells B and C now selected. C is appended, B is struck, and A is
                // left in removedStages.
                List<StageUsage> removedStages = new List<StageUsage>(selectedStages_);

                foreach (DataGridViewCell cell in dataStages_.SelectedCells)
                {
                    // New stages are appended at the end, so the list keeps the order of
                    // selection.
                    StageUsage stageUsage = cell.Value as StageUsage;
                    if (stageUsage != null && !selectedStages_.Contains(stageUsage))
                    {
                        selectedStages_.Add(stageUsage);
                    }
                    else
                    {
                        removedStages.Remove(stageUsage);
                    }
                }

                // Continuing the example: A is reset and removed, which leaves [B, C].
                foreach (StageUsage stageUsage in removedStages)
                {
                    stageUsage.ResetPosition();
                    selectedStages_.Remove(stageUsage);
                }

                // Renumbers from 1: B gets Position 1 and C gets Position 2.
                int pos = 1;
                foreach (StageUsage stageUsage in selectedStages_)
                {
                    stageUsage.Position = pos;
                    ++pos;
                }

                // Repaints the grid so that it shows the new positions.
                dataStages_.Invalidate();
            }
        }

        /// <summary>
        /// Called when the stages should be added to a new sequence.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void DataStagesCreateSequence_Click(object sender, EventArgs e)
        {
            // Passing true starts a new sequence, which drops the old stages and interstages.
            if (selectedStages_ != null)
            {
                UpdateStageSequenceDataGrid(true);
            }
        }

        /// <summary>
        /// Called when the stages should be added to the existing sequence.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void DataStagesAddToSequence_Click(object sender, EventArgs e)
        {
            // Passing false appends the selection to the current sequence.
            if (selectedStages_ != null)
            {
                UpdateStageSequenceDataGrid(false);
            }
        }

        /// <summary>
        ///  Called when double clicked on a stage.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void DataStages_CellDoubleClick(object sender, EventArgs e)
        {
            // A double-click appends, just like Add to sequence.
            if (selectedStages_ != null)
            {
                UpdateStageSequenceDataGrid(false);
            }
        }

        /// <summary>
        /// Called when the create interstage button is clicked.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void CreateInterstageProgram_Click(object sender, EventArgs e)
        {
            // The interstage runs from the first selected stage to the second, in selection order.
            // The menu item is enabled only when exactly two stages are selected.
            int newId = CreateInterstageProgram(selectedStages_[0].Stage, selectedStages_[1].Stage, true);
            if (newId != 0)
            {
                // The new program is selected only if one was actually created.
                SelectItem(typeof(InterstageProgram), newId);
            }
        }

        /// <summary>
        /// Called when the create all interstages button is clicked.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void CreateAllInterstagePrograms_Click(object sender, EventArgs e)
        {
            // On success, the first interstage program that was created gets selected.
            int newId = CreateAllInterstagePrograms();
            if (newId != 0)
            {
                SelectItem(typeof(InterstageProgram), newId);
            }
        }

        /// <summary>
        /// Updates the stage sequence data grid
        /// </summary>
        /// <param name="clearBefore">If true, also clear the previous contents of the grid</param>
        private void UpdateStageSequenceDataGrid(bool clearBefore)
        {
            List<Stage> stages;
            List<InterstageProgram> interstages;

            // Clearing starts from an empty list with no interstages. Otherwise the existing
            // stages are copied into a new list, so the grid's own list is not changed until the
            // assignment below, and the current interstages are kept.
            if (clearBefore)
            {
                stages = null;
                interstages = null;
            }
            else
            {
                stages = new List<Stage>();
                if (dataSequence_.Stages != null)
                {
                    stages.AddRange(dataSequence_.Stages);
                }

                interstages = dataSequence_.Interstages;
            }

            if (stages == null)
            {
                stages = new List<Stage>();
            }

            // If any selected stage is already present, including one added earlier in this loop,
            // a warning is shown and the method returns without touching the grid. Example:
            // sequence [1, 2] and selection [3, 2]. Stage 3 is added to the local copy, stage 2
            // triggers the warning, and the grid stays [1, 2].
            foreach (StageUsage selected in selectedStages_)
            {
                if (stages.Contains(selected.Stage))
                {
                    string text = string.Format(Translate("Stage {0} is already part of the stage sequence. It is not allowed to add a stage twice to a stage sequence."), selected.Stage.Id);
                    MessageBox.Show(this, text, Translate(this.UserConfiguration.DisplayName), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                stages.Add(selected.Stage);
            }

            // Stages are set before interstages, and the buttons are then updated to match the new
            // contents.
            dataSequence_.Stages = stages;
            dataSequence_.Interstages = interstages;
            UpdateButtons();
        }

        /// <summary>
        /// Called when the create stage plan button is clicked
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void btnCreateStagePlan_Click(object sender, EventArgs e)
        {
            // True produces a stage-based program.
            CreateSignalPlan(true);
        }

        /// <summary>
        /// Called when the create signal plan button is clicked
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void btnCreateSignalPlan_Click(object sender, EventArgs e)
        {
            // False produces a signal-group-based program.
            CreateSignalPlan(false);
        }

        /// <summary>
        /// Creates a stage-based or signal-group-based program from the sequence, or from the
        /// selection when there is no sequence. On success it announces the new program and selects
        /// it.
        /// </summary>
        private void CreateSignalPlan(bool isStageBased)
        {
            // The decimal is scaled by 1000 and truncated to an int; 60 gives 60000.
            int cycleTime = (int)(numCycleTime_.Value * 1000.0m);
            // The id is reserved before the prerequisite check, starting the search from 1.
            int newId = SignalControl.GetUnusedSignalProgramNumber(1);
            SignalProgramCreator spc = new SignalProgramCreator(CommandProcessor, SignalControl, Configuration, UserConfiguration);

            if (!SignalProgramUtils.CheckPrerequisites(this, this.SignalControl, this.Configuration, UserConfiguration))
            {
                return;
            }

            List<Stage> stages;
            List<InterstageProgram> interstages;
            Type resultType;
            SignalGroupBasedSignalProgram newProgram;

            // When the sequence is null, the selected stages are used in selection order, without
            // interstages. An empty but non-null sequence is used as it is.
            if (dataSequence_.Stages == null)
            {
                stages = new List<Stage>();
                interstages = null;
                foreach (StageUsage usage in selectedStages_)
                {
                    stages.Add(usage.Stage);
                }
            }
            else
            {
                stages = dataSequence_.Stages;
                interstages = dataSequence_.Interstages;
            }

            try
            {
                // Stage names are joined with a comma and a space, so names A, B and C give A, B,
                // C. This text is passed to the creator as the program name.
                string stageNames = string.Empty;
                int num = stages.Count;
                int idx = 0;
                foreach (Stage stage in stages)
                {
                    ++idx;
                    stageNames += stage.Name;
                    if (idx < num)
                    {
                        stageNames += ", ";
                    }
                }

                // resultType decides which item type gets selected afterwards; both creator
                // methods return a SignalGroupBasedSignalProgram.
                if (isStageBased)
                {
                    resultType = typeof(StageProgram);
                    newProgram = spc.ComputeStageProgram(this, stages, interstages, newId, stageNames, cycleTime, true);
                }
                else
                {
                    resultType = typeof(SignalProgram);
                    newProgram = spc.ComputeSignalProgram(this, stages, interstages, newId, stageNames, cycleTime, true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Translate(this.UserConfiguration.DisplayName), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // A null result means no program was created, so no notification is raised and nothing
            // is selected.
            if (newProgram != null)
            {
                OnItemAdded(new ItemEventArgs(newProgram));
                SelectItem(resultType, newId);
            }
        }
        #endregion

        /// <summary>
        /// Releases the unmanaged resources used by this view and optionally releases
        /// the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Only on disposing are the designer components disposed; base.Dispose runs in both
            // cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditStageSequenceView));
            this.dataStages_ = new DRAVOLIA.Vision.Vissig.StageSequenceDataGridView();
            this.stageColumn5 = new DRAVOLIA.Vision.Vissig.StageColumn();
            this.stageColumn6 = new DRAVOLIA.Vision.Vissig.StageColumn();
            this.stageColumn4 = new DRAVOLIA.Vision.Vissig.StageColumn();
            this.stageColumn3 = new DRAVOLIA.Vision.Vissig.StageColumn();
            this.stageColumn2 = new DRAVOLIA.Vision.Vissig.StageColumn();
            this.stageColumn1 = new DRAVOLIA.Vision.Vissig.StageColumn();
            this.dataSequence_ = new DRAVOLIA.Vision.Vissig.EditStageSequenceDataGridView();
            this.splitContainer_ = new System.Windows.Forms.SplitContainer();
            this.lblCycleTime_ = new System.Windows.Forms.Label();
            this.numCycleTime_ = new System.Windows.Forms.NumericUpDown();
            this.btnCreateSignalProgram_ = new System.Windows.Forms.Button();
            this.btnCreateStageBasedProgram_ = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataStages_)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSequence_)).BeginInit();
            this.splitContainer_.Panel1.SuspendLayout();
            this.splitContainer_.Panel2.SuspendLayout();
            this.splitContainer_.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numCycleTime_)).BeginInit();
            this.SuspendLayout();
            // 
            // dataStages_
            // 
            this.dataStages_.AllowUserToAddRows = false;
            this.dataStages_.AllowUserToDeleteRows = false;
            this.dataStages_.Anchor = ((System.Windows.Forms.AnchorStyles) (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right))));
            this.dataStages_.AutoGenerateColumns = false;
            this.dataStages_.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataStages_.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataStages_.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataStages_.ColumnHeadersVisible = false;
            this.dataStages_.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.stageColumn6});
            this.dataStages_.Location = new System.Drawing.Point(3, 3);
            this.dataStages_.Name = "dataStages_";
            this.dataStages_.RowHeadersVisible = false;
            this.dataStages_.RowTemplate.Height = 195;
            this.dataStages_.SelectionDisabled = false;
            this.dataStages_.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataStages_.Size = new System.Drawing.Size(623, 198);
            this.dataStages_.Style = null;
            this.dataStages_.TabIndex = 0;
            this.dataStages_.UseAdvancedStageInformation = false;
            // 
            // stageColumn5
            // 
            this.stageColumn5.DataPropertyName = "stage0";
            this.stageColumn5.HeaderText = "";
            this.stageColumn5.Name = "stageColumn5";
            this.stageColumn5.Style = null;
            this.stageColumn5.Width = 195;
            // 
            // stageColumn6
            // 
            this.stageColumn6.DataPropertyName = "stage0";
            this.stageColumn6.Name = "stageColumn6";
            this.stageColumn6.Style = null;
            this.stageColumn6.Width = 195;
            // 
            // stageColumn4
            // 
            this.stageColumn4.DataPropertyName = "stage0";
            this.stageColumn4.Name = "stageColumn4";
            this.stageColumn4.Style = null;
            this.stageColumn4.Width = 209;
            // 
            // stageColumn3
            // 
            this.stageColumn3.DataPropertyName = "stage0";
            this.stageColumn3.HeaderText = "";
            this.stageColumn3.Name = "stageColumn3";
            this.stageColumn3.Style = null;
            this.stageColumn3.Width = 209;
            // 
            // stageColumn2
            // 
            this.stageColumn2.DataPropertyName = "stage0";
            this.stageColumn2.Name = "stageColumn2";
            this.stageColumn2.Style = null;
            this.stageColumn2.Width = 223;
            // 
            // stageColumn1
            // 
            this.stageColumn1.DataPropertyName = "stage0";
            this.stageColumn1.Name = "stageColumn1";
            this.stageColumn1.Style = null;
            this.stageColumn1.Width = 223;
            // 
            // dataSequence_
            // 
            this.dataSequence_.Anchor = ((System.Windows.Forms.AnchorStyles) (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right))));
            this.dataSequence_.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataSequence_.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataSequence_.Location = new System.Drawing.Point(3, 3);
            this.dataSequence_.Name = "dataSequence_";
            this.dataSequence_.Size = new System.Drawing.Size(623, 137);
            this.dataSequence_.Stages = null;
            this.dataSequence_.Style = null;
            this.dataSequence_.TabIndex = 1;
            // 
            // splitContainer_
            // 
            this.splitContainer_.Anchor = ((System.Windows.Forms.AnchorStyles) (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right))));
            this.splitContainer_.Location = new System.Drawing.Point(3, 3);
            this.splitContainer_.Name = "splitContainer_";
            this.splitContainer_.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer_.Panel1
            // 
            this.splitContainer_.Panel1.Controls.Add(this.dataStages_);
            // 
            // splitContainer_.Panel2
            // 
            this.splitContainer_.Panel2.Controls.Add(this.dataSequence_);
            this.splitContainer_.Size = new System.Drawing.Size(629, 351);
            this.splitContainer_.SplitterDistance = 204;
            this.splitContainer_.TabIndex = 2;
            // 
            // lblCycleTime_
            // 
            this.lblCycleTime_.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblCycleTime_.AutoSize = true;
            this.lblCycleTime_.Location = new System.Drawing.Point(11, 360);
            this.lblCycleTime_.Name = "lblCycleTime_";
            this.lblCycleTime_.Size = new System.Drawing.Size(58, 13);
            this.lblCycleTime_.TabIndex = 4;
            this.lblCycleTime_.Text = "Cycle time:";
            // 
            // numCycleTime_
            // 
            this.numCycleTime_.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.numCycleTime_.Location = new System.Drawing.Point(75, 360);
            this.numCycleTime_.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.numCycleTime_.Name = "numCycleTime_";
            this.numCycleTime_.Size = new System.Drawing.Size(75, 20);
            this.numCycleTime_.TabIndex = 2;
            // 
            // btnCreateSignalProgram_
            // 
            this.btnCreateSignalProgram_.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCreateSignalProgram_.Location = new System.Drawing.Point(304, 383);
            this.btnCreateSignalProgram_.Name = "btnCreateSignalProgram_";
            this.btnCreateSignalProgram_.Size = new System.Drawing.Size(325, 23);
            this.btnCreateSignalProgram_.TabIndex = 3;
            this.btnCreateSignalProgram_.Text = "Create &signal group based signal program";
            this.btnCreateSignalProgram_.UseVisualStyleBackColor = true;
            this.btnCreateSignalProgram_.Click += new EventHandler(this.btnCreateSignalPlan_Click);
            // 
            // btnCreateStageBasedProgram_
            // 
            this.btnCreateStageBasedProgram_.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCreateStageBasedProgram_.Location = new System.Drawing.Point(304, 357);
            this.btnCreateStageBasedProgram_.Name = "btnCreateStageBasedProgram_";
            this.btnCreateStageBasedProgram_.Size = new System.Drawing.Size(325, 23);
            this.btnCreateStageBasedProgram_.TabIndex = 5;
            this.btnCreateStageBasedProgram_.Text = "Create stage &based signal program";
            this.btnCreateStageBasedProgram_.UseVisualStyleBackColor = true;
            this.btnCreateStageBasedProgram_.Click += new EventHandler(this.btnCreateStagePlan_Click);
            // 
            // EditStageSequenceView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.btnCreateStageBasedProgram_);
            this.Controls.Add(this.btnCreateSignalProgram_);
            this.Controls.Add(this.splitContainer_);
            this.Controls.Add(this.numCycleTime_);
            this.Controls.Add(this.lblCycleTime_);
            this.Name = "EditStageSequenceView";
            this.Size = new System.Drawing.Size(635, 412);
            ((System.ComponentModel.ISupportInitialize)(this.dataStages_)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSequence_)).EndInit();
            this.splitContainer_.Panel1.ResumeLayout(false);
            this.splitContainer_.Panel2.ResumeLayout(false);
            this.splitContainer_.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numCycleTime_)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
