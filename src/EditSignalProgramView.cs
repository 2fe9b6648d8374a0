/*
 * Edits one signal program, chosen by id in EnterView: its name, intergreen matrix, cycle time,
 * offset and switching time in the header controls, and its signal states in a
 * SignalProgramDataGridView whose editing logic is chosen by three toolbar buttons. Each edit
 * becomes a command on the CommandProcessor; afterwards the controls are refreshed from the
 * program and the grid is validated, with the result recorded through SetValidityOfItem.
 * isInitializing_ is set while the view writes its own controls, so the ValueChanged,
 * SelectedIndexChanged and Validated handlers ignore those writes. InitializeDataSignalProgram,
 * called from EnterView, subscribes the grid's events and LeaveView unsubscribes them and clears
 * everything, so the two calls must stay paired.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
  /// <summary>
  /// Edits a signal group based signal program: its name, intergreen matrix, cycle time, offset and switching time, and
  /// in a <see cref="SignalProgramDataGridView"/> the signal states of its signal groups (edit signal states,
  /// stretch/compress, extract an interstage).
  /// </summary>
  [TypeRelatedView(typeof(SignalProgram)), RequiredPackage(PackageType.Simple | PackageType.Full | PackageType.Epics)]
  public class EditSignalProgramView : CommonView
  {
    #region / * * INSTANCE DATA * /

    /// <summary>
    /// True while the view itself sets control values; the change handlers return at once while it
    /// is set, so no command is issued for a value the program already has.
    /// </summary>
    private bool isInitializing_;
    /// <summary>
    /// The program shown, or null while the view is left or when the id in EnterView did not name a
    /// SignalProgram; every handler checks it before use.
    /// </summary>
    private SignalProgram currentProgram_;
    /// <summary>
    /// The three logic buttons are created in GetAdditionalToolbarItems and stay null until then;
    /// UpdateLogicButtons skips null buttons.
    /// </summary>
    private ToolStripButton buttonEditStates_;
    private ToolStripButton buttonStretchCompress_;
    private ToolStripButton buttonExtractInterstage_;
    /// <summary>
    /// Keeps the grid's column widths and the row heights from the user configuration; widths are
    /// loaded in EnterView and saved in LeaveView.
    /// </summary>
    private WidthStorage storage_;

    #endregion

    /// <summary>
    /// Creates the view.
    /// </summary>
    public EditSignalProgramView()
    {
      InitializeComponent();
    }

    #region / * * PUBLIC METHODS * /

    /// <summary>
    /// Initializes the view once.
    /// </summary>
    public override void Initialize(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, CommandProcessor commandProcessor)
    {
      base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);
      dataSignalProgram_.RowHeadersWidth = userConfiguration.GetScaledWidth(41);
      dataSignalProgram_.ColumnHeadersHeight = userConfiguration.GetScaledHeight(57);
      storage_ = new WidthStorage((Dictionary<string, LengthItem>)null, userConfiguration.RowHeights);

      // These maxima replace the designer's value of 500.
      numCycleTime_.Maximum = SignalControl.MAX_CYCLE_TIME;
      numOffset_.Maximum = SignalControl.MAX_CYCLE_TIME;
      numSwitchPoint_.Maximum = SignalControl.MAX_CYCLE_TIME;

      // Subscribed once here, not in EnterView, because its handler itself calls LeaveView and
      // EnterView and must stay attached across that.
      dataSignalProgram_.ContextMenuEditColumns += DataSignalProgram_ContextMenuEditColumns;
    }

    /// <summary>
    /// Shows the signal program with the given id.
    /// </summary>
    public override void EnterView(int id)
    {
      base.EnterView(id);
      // The as-cast gives null for an id that does not name a SignalProgram; the view then stays
      // disabled with an empty grid.
      currentProgram_ = SignalControl.GetSignalProgram(id) as SignalProgram;
      if (currentProgram_ == null)
      {
        return;
      }
      Enabled = true;
      currentProgram_.Initialize(SignalControl, Configuration, UserConfiguration);

      // Set before the grid and the controls are filled, so that setting Text, Value and
      // SelectedIndex below does not trigger commands.
      isInitializing_ = true;
      InitializeDataSignalProgram();
      FillDataSignalProgram();

      txtName_.Text = currentProgram_.Name;
      numCycleTime_.DecimalPlaces = Configuration.GetFractionalDigits();
      numOffset_.DecimalPlaces = Configuration.GetFractionalDigits();
      numSwitchPoint_.DecimalPlaces = Configuration.GetFractionalDigits();
      SetTimes();

      // "None" with id 0 is added first and selected; a matrix whose id equals the program's
      // Intergreens then moves the selection to itself. If the program's Intergreens is the second
      // matrix listed, the index becomes 2; if no matrix matches, "None" stays selected.
      cmbIntergreenMatrices_.Items.Add(new DescriptorItem<int>(Translate("None"), 0));
      cmbIntergreenMatrices_.SelectedIndex = 0;
      foreach (IntergreenMatrix intergreen in SignalControl.Intergreens)
      {
        cmbIntergreenMatrices_.Items.Add(new DescriptorItem<int>(intergreen.ToString(), intergreen.Id));
        if (intergreen.Id == currentProgram_.Intergreens)
        {
          cmbIntergreenMatrices_.SelectedIndex = cmbIntergreenMatrices_.Items.Count - 1;
        }
      }

      dataSignalProgram_.Style.AutoResize = UserConfiguration.SignalProgramViewAutoResize;
      dataSignalProgram_.Style.ConsiderOffset = UserConfiguration.SignalProgramViewConsiderOffsetForXAxis;
      dataSignalProgram_.ShowAllRows();
      // storage_ is null only when Initialize has not run.
      if (storage_ != null)
      {
        dataSignalProgram_.LoadWidths(storage_);
      }
      isInitializing_ = false;
    }

    /// <summary>
    /// Leaves the view.
    /// </summary>
    public override void LeaveView(bool saveConfiguration)
    {
      base.LeaveView(saveConfiguration);

      // Set before the controls are cleared, because zeroing numCycleTime_ would otherwise reach
      // numCycleTime_ValueChanged while currentProgram_ is still set and try to change the cycle
      // time to 0.
      isInitializing_ = true;
      if (saveConfiguration && currentProgram_ != null)
      {
        // The look, auto-resize and offset settings are stored only when asked to and a program
        // was shown.
        UserConfiguration.SignalProgramVisualizationMode = dataSignalProgram_.Style.Look;
        UserConfiguration.SignalProgramViewAutoResize = dataSignalProgram_.Style.AutoResize;
        UserConfiguration.SignalProgramViewConsiderOffsetForXAxis = dataSignalProgram_.Style.ConsiderOffset;
      }
      if (currentProgram_ != null)
      {
        // Widths are saved before the table is cleared, while the columns still exist.
        dataSignalProgram_.SaveWidths(storage_);
        dataSignalProgram_.Table.Clear();
      }
      cmbIntergreenMatrices_.Items.Clear();
      txtName_.Text = string.Empty;
      numCycleTime_.Value = 0;
      numOffset_.Value = 0;
      numSwitchPoint_.Value = 0;
      dataSignalProgram_.DataSource = null;
      // Clearing the columns lets the next InitializeDataSignalProgram build them again, possibly
      // with other signal state definitions.
      dataSignalProgram_.Columns.Clear();

      // These removals mirror the subscriptions in InitializeDataSignalProgram; without them each
      // EnterView would add another handler and every grid change would issue its command several
      // times.
      dataSignalProgram_.SignalProgramHasChanged -= DataSignalProgram_SignalProgramHasChanged;
      dataSignalProgram_.InterstageExtracted -= DataSignalProgram_InterstageExtracted;
      dataSignalProgram_.ContextMenuExport -= DataSignalProgram_ContextMenuExport;
      dataSignalProgram_.LogicHasChanged -= DataSignalProgram_LogicHasChanged;
      dataSignalProgram_.SecondHasChanged -= DataSignalProgram_SecondHasChanged;
      dataSignalProgram_.ScaleChanged -= DataSignalProgram_ScaleChanged;
      dataSignalProgram_.AddSecondGreenTime -= DataSignalProgram_AddSecondGreenTime;
      dataSignalProgram_.RemoveSecondGreenTime -= DataSignalProgram_RemoveSecondGreenTime;
      currentProgram_ = null;
      Enabled = false;
      isInitializing_ = false;
    }

    /// <summary>
    /// Translates the labels and the grid.
    /// </summary>
    public override void TranslateView()
    {
      base.TranslateView();
      dataSignalProgram_.Translate();
      lblCycleTime_.Text = Translate("Cycle time") + ":";
      lblIntergreens_.Text = Translate("Intergreens") + ":";
      lblName_.Text = Translate("Name") + ":";
      lblOffset_.Text = Translate("Offset") + ":";
      lblSwitchPoint_.Text = Translate("Switching time") + ":";
    }

    /// <summary>
    /// Gets the buttons choosing the logic of the grid.
    /// </summary>
    public override ICollection<ToolStripItem> GetAdditionalToolbarItems()
    {
      // Each call creates new buttons and replaces the fields; each button's Tag holds the logic
      // it selects.
      List<ToolStripItem> items = new List<ToolStripItem>();
      buttonEditStates_ = CreateLogicButton(Translate("Edit signal states"), EmilIconType.EditMode1, dataSignalProgram_.SignalGroupSignalProgramLogic);
      items.Add(buttonEditStates_);
      buttonStretchCompress_ = CreateLogicButton(Translate("Stretch/Compress"), EmilIconType.EditMode2, dataSignalProgram_.SignalGroupStretchCompressSignalProgramLogic);
      items.Add(buttonStretchCompress_);
      buttonExtractInterstage_ = CreateLogicButton(Translate("Extract interstage"), EmilIconType.EditMode3, dataSignalProgram_.SignalGroupExtractInterstageSignalProgramLogic);
      items.Add(buttonExtractInterstage_);
      return items;
    }

    #endregion

    #region / * * EVENT HANDLERS * /

    private ToolStripButton CreateLogicButton(string text, EmilIconType icon, SignalProgramLogic logic)
    {
      ToolStripButton button = new ToolStripButton(text, EmilIcons.GetIcon(icon), ButtonLogic_Click);
      button.DisplayStyle = ToolStripItemDisplayStyle.Image;
      button.Tag = logic;
      // Only the button whose logic is the grid's current logic starts checked.
      button.Checked = (logic == dataSignalProgram_.SelectedLogic);
      return button;
    }

    private void ButtonLogic_Click(object sender, EventArgs e)
    {
      // Sets the grid's logic from the clicked button's Tag and rechecks all buttons, so exactly
      // the clicked one shows as checked.
      dataSignalProgram_.SelectedLogic = (SignalProgramLogic)((ToolStripButton)sender).Tag;
      UpdateLogicButtons();
    }

    private void DataSignalProgram_LogicHasChanged(object sender, EventArgs e)
    {
      UpdateLogicButtons();
    }

    private void UpdateLogicButtons()
    {
      foreach (ToolStripButton button in new ToolStripButton[] { buttonEditStates_, buttonStretchCompress_, buttonExtractInterstage_ })
      {
        if (button != null)
        {
          // Tag is typed object, so == compares references: a button is checked only when its Tag
          // is the very logic instance the grid has selected.
          button.Checked = button.Tag == dataSignalProgram_.SelectedLogic;
        }
      }
    }

    /// <summary>
    /// Shows cycle time, offset and switching time of the program.
    /// </summary>
    private void SetTimes()
    {
      // The program keeps times in milliseconds; they are rounded to the frequency and divided by
      // 1000 to be shown in seconds, so 90000 ms shows as 90.000 with three decimal places.
      // Callers set isInitializing_ around this call.
      numCycleTime_.Value = (decimal)Configuration.RoundToFrequency(currentProgram_.CycleTime) / 1000.0m;
      numOffset_.Value = (decimal)Configuration.RoundToFrequency(currentProgram_.Offset) / 1000.0m;
      numSwitchPoint_.Value = (decimal)Configuration.RoundToFrequency(currentProgram_.SwitchPoint) / 1000.0m;
    }

    private void InitializeDataSignalProgram()
    {
      SignalProgramStyle style = new SignalProgramStyle();
      style.SignalProgram = currentProgram_;
      style.Look = UserConfiguration.SignalProgramVisualizationMode;
      style.UserConfiguration = UserConfiguration;
      style.Configuration = Configuration;
      style.SignalControl = SignalControl;

      dataSignalProgram_.Style = style;
      // Must run after Style is assigned; the flags choose the sequence, variable state and second
      // green time columns.
      dataSignalProgram_.Initialize(UserConfiguration, true, SignalProgramColumns.SignalStateSequenceColumn | SignalProgramColumns.VariableStateColumns | SignalProgramColumns.SecondGreenTimeColumns);

      dataSignalProgram_.SignalProgramHasChanged += DataSignalProgram_SignalProgramHasChanged;
      dataSignalProgram_.InterstageExtracted += DataSignalProgram_InterstageExtracted;
      dataSignalProgram_.ContextMenuExport += DataSignalProgram_ContextMenuExport;
      dataSignalProgram_.LogicHasChanged += DataSignalProgram_LogicHasChanged;
      dataSignalProgram_.SecondHasChanged += DataSignalProgram_SecondHasChanged;
      dataSignalProgram_.ScaleChanged += DataSignalProgram_ScaleChanged;
      dataSignalProgram_.AddSecondGreenTime += DataSignalProgram_AddSecondGreenTime;
      dataSignalProgram_.RemoveSecondGreenTime += DataSignalProgram_RemoveSecondGreenTime;

      // Columns from index 4 onward are made read-only; the first four keep the read-only state
      // the grid gave them.
      foreach (DataGridViewColumn column in dataSignalProgram_.Columns)
      {
        if (column.Index >= 4)
        {
          column.ReadOnly = true;
        }
      }
    }

    private void FillDataSignalProgram()
    {
      dataSignalProgram_.Style.SignalProgram = currentProgram_;
      dataSignalProgram_.Fill();
      // The grid is validated right after filling, so the item's validity matches the program just
      // shown.
      SetValidityOfItem(typeof(SignalProgram), currentProgram_.Id, dataSignalProgram_.ValidateSignalProgramGrid());
    }

    private void DataSignalProgram_ScaleChanged(object sender, EventArgs e)
    {
      dataSignalProgram_.Invalidate();
    }

    private void DataSignalProgram_ContextMenuEditColumns(object sender, EventArgs e)
    {
      // After OK the grid is rebuilt by leaving and entering the view; the id is kept first
      // because LeaveView sets currentProgram_ to null.
      ChooseSignalStateDefinitionDialog dialog = new ChooseSignalStateDefinitionDialog(Configuration, UserConfiguration);
      if (dialog.ShowDialog(this) == DialogResult.OK && currentProgram_ != null)
      {
        int id = currentProgram_.Id;
        LeaveView(true);
        EnterView(id);
      }
    }

    private void DataSignalProgram_SecondHasChanged(object sender, SecondEventArgs e)
    {
      // A negative second clears the status text, e.g. when the pointer is off the program.
      if (e.Second < 0)
      {
        SetInformation(string.Empty);
        return;
      }

      string fractionalFormatString = Configuration.GetTimeFormat();
      // The second in milliseconds is rounded to the frequency and scaled to seconds, so 12500 ms,
      // if already on the frequency, is shown as 12.5 in the configured time format.
      string second = (Configuration.RoundToFrequency(e.Second) * 0.001).ToString(fractionalFormatString);
      string status = e.Status == null ? string.Empty : e.Status;
      SetInformation(string.Format(Translate("Current second: {0} sec. {1}"), second, status));
    }

    /// <summary>
    /// Applies the signal states edited in the grid.
    /// </summary>
    private void DataSignalProgram_SignalProgramHasChanged(object sender, SignalProgramChangeEventArgs e)
    {
      // The command gets the cycle time and the edited items of the event; OnItemChanged is raised
      // only if the command processor accepts it.
      ICommand command = new ChangeSignalGroupProgramsCommand(Configuration, SignalControl, currentProgram_.Id, e.CycleTime, e.EditItems);
      if (CommandProcessor.AddCommand(this, command))
      {
        OnItemChanged(new ItemEventArgs(currentProgram_));
      }

      // The refresh runs whether the command was accepted or not, so the grid and the controls go
      // back to what the program holds; the cycle time in the event may have changed it.
      isInitializing_ = true;
      SetTimes();
      isInitializing_ = false;
      dataSignalProgram_.UpdateLayout();
      // Each row's signal states are redrawn from the program after the layout update.
      foreach (DataRow row in dataSignalProgram_.Table.Rows)
      {
        dataSignalProgram_.UpdateSignalStates(row);
      }
      SetValidityOfItem(typeof(SignalProgram), currentProgram_.Id, dataSignalProgram_.ValidateSignalProgramGrid());
    }

    private void DataSignalProgram_AddSecondGreenTime(object sender, PositionEventArgs e)
    {
      ChangeSecondGreenTime(e.Point, true);
    }

    private void DataSignalProgram_RemoveSecondGreenTime(object sender, PositionEventArgs e)
    {
      ChangeSecondGreenTime(e.Point, false);
    }

    /// <summary>
    /// Adds a second green time to the signal group at a position of the grid, at that time of its red, or removes the
    /// green time there (or nearest to it), and applies it as the signal states edited in the grid.
    /// </summary>
    private void ChangeSecondGreenTime(Point position, bool add)
    {
      // Returns without change unless the position is on a program cell of a signal group whose
      // signal state sequence exists and allows a second green time.
      SignalGroupProgramCell cell = dataSignalProgram_.GetCellAtPosition(position) as SignalGroupProgramCell;
      SignalGroupSignalProgram program = (cell == null) ? null : cell.Value as SignalGroupSignalProgram;
      SignalStateSequence sequence = (program == null) ? null : Configuration.GetSignalStateSequence(program.SignalSequence);
      if (sequence == null || !sequence.SecondGreenTimeAllowed())
      {
        return;
      }

      int left = dataSignalProgram_.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, false).Left;
      // The x position is made relative to the cell's left edge before it is turned into
      // milliseconds within the cycle.
      int time = cell.PositionToMilliSecond(position.X - left, currentProgram_.CycleTime, true);
      // A clone is changed so the program stays untouched until the command runs; the edit item
      // carries the states computed from the original's commands as before and the clone's states
      // as after.
      SignalGroupSignalProgram changed = (SignalGroupSignalProgram)program.Clone();
      if (add ? changed.AddSecondGreenTime(SignalControl, sequence, time) : changed.RemoveSecondGreenTime(sequence, time))
      {
        List<EditItem> items = new List<EditItem>();
        items.Add(new EditItem(program.Id, program.ComputeStatesFromCommands(sequence), changed.SignalStates));
        // The change is handed to the grid-change handler with the same old and new cycle time, so
        // it goes through the same command, refresh and validation as an edit in the grid.
        DataSignalProgram_SignalProgramHasChanged(this, new SignalProgramChangeEventArgs(EditMode.Undefined, currentProgram_.CycleTime, currentProgram_.CycleTime, false, items, null));
      }
    }

    /// <summary>
    /// Extracts an interstage from the chosen time range and shows it.
    /// </summary>
    private void DataSignalProgram_InterstageExtracted(object sender, DurationEventArgs e)
    {
      // The interstage gets a number not used by any interstage program, searched from 1; when the
      // extractor returns null, nothing is added or selected.
      int id = SignalControl.GetUnusedNumber(new List<BaseObject>(SignalControl.InterstagePrograms), 1);
      InterstageExtractor extractor = new InterstageExtractor(CommandProcessor, SignalControl, Configuration, UserConfiguration);
      InterstageProgram interstage = extractor.ExtractInterstageProgram(this, currentProgram_, id, e.Begin, e.End);
      if (interstage != null)
      {
        OnItemAdded(new ItemEventArgs(interstage));
        SelectItem(typeof(InterstageProgram), id);
      }
    }

    private void DataSignalProgram_ContextMenuExport(object sender, EventArgs e)
    {
      // In fixed mode the stored pixels per second are used; otherwise the export width is spread
      // over the cycle, so 900 pixels for a 90000 ms cycle give 900 * 1000 / 90000 = 10 pixels per
      // second.
      float pixelPerSecond = UserConfiguration.ExportRenderMode == RenderMode.FixedPixelPerSecond
                               ? UserConfiguration.ExportSignalProgramPixelPerSeconds
                               : UserConfiguration.ExportSignalProgramWidth * 1000f / currentProgram_.CycleTime;
      SignalGroupBasedSignalProgramExport exporter = new SignalGroupBasedSignalProgramExport(FindForm(), dataSignalProgram_.Style.GetCopy(), UserConfiguration,
                                                                                             currentProgram_, new SignalGroupSignalProgramRenderer(), pixelPerSecond);
      exporter.Export();
    }

    private void cmbIntergreenMatrices_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (isInitializing_ || currentProgram_ == null)
      {
        return;
      }

      DescriptorItem<int> item = (DescriptorItem<int>)cmbIntergreenMatrices_.SelectedItem;
      // Nothing is done when no entry is selected or the entry is the matrix the program already
      // uses.
      if (item == null || item.Id == currentProgram_.Intergreens)
      {
        return;
      }

      ChangeIntergreenMatrixInSignalProgramCommand command = new ChangeIntergreenMatrixInSignalProgramCommand(SignalControl, currentProgram_.Id, item.Id);
      if (CommandProcessor.AddCommand(this, command))
      {
        OnItemChanged(new ItemEventArgs(currentProgram_));
      }
      // The grid is repainted and validated even when the command is refused.
      dataSignalProgram_.Invalidate();
      SetValidityOfItem(typeof(SignalProgram), currentProgram_.Id, dataSignalProgram_.ValidateSignalProgramGrid());
    }

    private void txtName_Validated(object sender, EventArgs e)
    {
      // Runs on Validated, that is after focus leaves the text box, and only when the name
      // differs; the command keeps the id and changes only the name.
      if (isInitializing_ || currentProgram_ == null || txtName_.Text == currentProgram_.Name)
      {
        return;
      }

      ChangeSignalProgramCommand command = new ChangeSignalProgramCommand(SignalControl, currentProgram_.Id, currentProgram_.Id, txtName_.Text);
      CommandProcessor.AddCommand(this, command);
      OnItemChanged(new ItemEventArgs(currentProgram_));
    }

    /// <summary>
    /// Changes the cycle time: the signal states are lengthened or shortened at the end of the cycle; a cycle time the
    /// program can not be shortened to is refused.
    /// </summary>
    private void numCycleTime_ValueChanged(object sender, EventArgs e)
    {
      if (isInitializing_ || currentProgram_ == null)
      {
        return;
      }
      // The control shows seconds; the value is turned into milliseconds (truncated to int) and
      // rounded to the frequency, so 75.5 becomes 75500 before rounding.
      int cycleTime = Configuration.RoundToFrequency((int)(((double)numCycleTime_.Value) * 1000));
      if (cycleTime == currentProgram_.CycleTime)
      {
        return;
      }

      // The cycle time change and any offset or switching time correction are added inside one
      // transaction and committed together; the early return below leaves the block without
      // Commit.
      using (Transaction transaction = new Transaction(CommandProcessor, Translator.Translate("Change cycle time")))
      {
        ChangeCycleTimeInSignalProgramCommand command = new ChangeCycleTimeInSignalProgramCommand(Configuration, SignalControl, currentProgram_.Id, cycleTime);
        if (!CommandProcessor.AddCommand(this, command))
        {
          // A refused cycle time is reported, and the controls are set back to the program's
          // current times.
          MessageBox.Show(ParentForm, Translator.Translate("The cycle time should be at least the minimal possible cycle time."), Translator.Translate(UserConfiguration.DisplayName), MessageBoxButtons.OK, MessageBoxIcon.Error);
          isInitializing_ = true;
          SetTimes();
          isInitializing_ = false;
          return;
        }

        // Offset and switching time must stay below the cycle time: shortening the cycle to 60000
        // ms with an offset of 70000 ms sets the offset to 59999 ms.
        if (currentProgram_.CycleTime <= currentProgram_.Offset)
        {
          CommandProcessor.AddCommand(this, new ChangeOffsetInSignalProgramCommand(Configuration, SignalControl, currentProgram_.Id, currentProgram_.CycleTime - 1));
        }
        if (currentProgram_.CycleTime <= currentProgram_.SwitchPoint)
        {
          CommandProcessor.AddCommand(this, new ChangeSwitchPointInSignalProgramCommand(Configuration, SignalControl, currentProgram_.Id, currentProgram_.CycleTime - 1));
        }
        transaction.Commit();
      }

      // The times are shown again and the grid refilled, because the signal states now cover a
      // cycle of another length.
      isInitializing_ = true;
      SetTimes();
      isInitializing_ = false;
      FillDataSignalProgram();
      OnItemChanged(new ItemEventArgs(currentProgram_));
    }

    private void numOffset_ValueChanged(object sender, EventArgs e)
    {
      if (isInitializing_ || currentProgram_ == null)
      {
        return;
      }
      // The offset is wrapped into the cycle: with a cycle of 90000 ms, an entry of 95.000 gives
      // 95000 % 90000 = 5000 ms.
      int offset = Configuration.RoundToFrequency((int)(((double)numOffset_.Value) * 1000)) % currentProgram_.CycleTime;
      if (offset != currentProgram_.Offset)
      {
        CommandProcessor.AddCommand(this, new ChangeOffsetInSignalProgramCommand(Configuration, SignalControl, currentProgram_.Id, offset));
        dataSignalProgram_.Invalidate();
        OnItemChanged(new ItemEventArgs(currentProgram_));
      }
      // SetTimes runs even when nothing changed, so the control shows the rounded and wrapped
      // value that the program holds.
      isInitializing_ = true;
      SetTimes();
      isInitializing_ = false;
    }

    private void numSwitchPoint_ValueChanged(object sender, EventArgs e)
    {
      if (isInitializing_ || currentProgram_ == null)
      {
        return;
      }
      // The switching time is wrapped into the cycle with the same modulo as the offset.
      int switchPoint = Configuration.RoundToFrequency((int)(((double)numSwitchPoint_.Value) * 1000)) % currentProgram_.CycleTime;
      if (switchPoint != currentProgram_.SwitchPoint)
      {
        CommandProcessor.AddCommand(this, new ChangeSwitchPointInSignalProgramCommand(Configuration, SignalControl, currentProgram_.Id, switchPoint));
        OnItemChanged(new ItemEventArgs(currentProgram_));
      }
      isInitializing_ = true;
      SetTimes();
      isInitializing_ = false;
    }

    #endregion

    #region Windows Form Designer generated code

    /// <summary>
    /// Designer layout; the numeric maxima of 500 set here are replaced in Initialize, and the
    /// decimal places in EnterView.
    /// </summary>
    private void InitializeComponent()
    {
      DataGridViewCellStyle alternatingRowsStyle = new DataGridViewCellStyle();
      DataGridViewCellStyle columnHeadersStyle = new DataGridViewCellStyle();
      DataGridViewCellStyle rowsStyle = new DataGridViewCellStyle();
      this.txtName_ = new TextBox();
      this.lblName_ = new Label();
      this.dataSignalProgram_ = new SignalProgramDataGridView();
      this.lblIntergreens_ = new Label();
      this.cmbIntergreenMatrices_ = new ComboBox();
      this.lblCycleTime_ = new Label();
      this.numCycleTime_ = new NumericUpDown();
      this.lblOffset_ = new Label();
      this.numOffset_ = new NumericUpDown();
      this.lblSwitchPoint_ = new Label();
      this.numSwitchPoint_ = new NumericUpDown();
      ((System.ComponentModel.ISupportInitialize)(this.dataSignalProgram_)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numCycleTime_)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numOffset_)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numSwitchPoint_)).BeginInit();
      this.SuspendLayout();
      // 
      // lblName_
      // 
      this.lblName_.AutoSize = true;
      this.lblName_.Location = new Point(3, 7);
      this.lblName_.Name = "lblName_";
      this.lblName_.Text = "Name:";
      // 
      // txtName_
      // 
      this.txtName_.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.txtName_.Location = new Point(100, 3);
      this.txtName_.Name = "txtName_";
      this.txtName_.Size = new Size(656, 23);
      this.txtName_.TabIndex = 0;
      this.txtName_.Validated += new EventHandler(this.txtName_Validated);
      // 
      // lblIntergreens_
      // 
      this.lblIntergreens_.AutoSize = true;
      this.lblIntergreens_.Location = new Point(3, 37);
      this.lblIntergreens_.Name = "lblIntergreens_";
      this.lblIntergreens_.Text = "Intergreens:";
      // 
      // cmbIntergreenMatrices_
      // 
      this.cmbIntergreenMatrices_.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.cmbIntergreenMatrices_.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cmbIntergreenMatrices_.Location = new Point(3, 58);
      this.cmbIntergreenMatrices_.Name = "cmbIntergreenMatrices_";
      this.cmbIntergreenMatrices_.Size = new Size(441, 23);
      this.cmbIntergreenMatrices_.TabIndex = 1;
      this.cmbIntergreenMatrices_.SelectedIndexChanged += new EventHandler(this.cmbIntergreenMatrices_SelectedIndexChanged);
      // 
      // lblCycleTime_, numCycleTime_
      // 
      this.lblCycleTime_.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.lblCycleTime_.AutoSize = true;
      this.lblCycleTime_.Location = new Point(490, 37);
      this.lblCycleTime_.Name = "lblCycleTime_";
      this.lblCycleTime_.Text = "Cycle time:";
      this.numCycleTime_.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.numCycleTime_.DecimalPlaces = 3;
      this.numCycleTime_.Location = new Point(490, 58);
      this.numCycleTime_.Maximum = new decimal(500);
      this.numCycleTime_.Name = "numCycleTime_";
      this.numCycleTime_.Size = new Size(70, 23);
      this.numCycleTime_.TabIndex = 2;
      this.numCycleTime_.ValueChanged += new EventHandler(this.numCycleTime_ValueChanged);
      // 
      // lblOffset_, numOffset_
      // 
      this.lblOffset_.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.lblOffset_.AutoSize = true;
      this.lblOffset_.Location = new Point(582, 37);
      this.lblOffset_.Name = "lblOffset_";
      this.lblOffset_.Text = "Offset:";
      this.numOffset_.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.numOffset_.DecimalPlaces = 3;
      this.numOffset_.Location = new Point(582, 58);
      this.numOffset_.Maximum = new decimal(500);
      this.numOffset_.Name = "numOffset_";
      this.numOffset_.Size = new Size(70, 23);
      this.numOffset_.TabIndex = 3;
      this.numOffset_.ValueChanged += new EventHandler(this.numOffset_ValueChanged);
      // 
      // lblSwitchPoint_, numSwitchPoint_
      // 
      this.lblSwitchPoint_.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.lblSwitchPoint_.AutoSize = true;
      this.lblSwitchPoint_.Location = new Point(667, 37);
      this.lblSwitchPoint_.Name = "lblSwitchPoint_";
      this.lblSwitchPoint_.Text = "Switching time:";
      this.numSwitchPoint_.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.numSwitchPoint_.DecimalPlaces = 3;
      this.numSwitchPoint_.Location = new Point(667, 58);
      this.numSwitchPoint_.Maximum = new decimal(500);
      this.numSwitchPoint_.Name = "numSwitchPoint_";
      this.numSwitchPoint_.Size = new Size(70, 23);
      this.numSwitchPoint_.TabIndex = 4;
      this.numSwitchPoint_.ValueChanged += new EventHandler(this.numSwitchPoint_ValueChanged);
      // 
      // dataSignalProgram_
      // 
      alternatingRowsStyle.BackColor = Color.WhiteSmoke;
      this.dataSignalProgram_.AlternatingRowsDefaultCellStyle = alternatingRowsStyle;
      this.dataSignalProgram_.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.dataSignalProgram_.BackgroundColor = SystemColors.Control;
      this.dataSignalProgram_.BorderStyle = BorderStyle.None;
      columnHeadersStyle.Alignment = DataGridViewContentAlignment.BottomCenter;
      columnHeadersStyle.BackColor = SystemColors.Control;
      columnHeadersStyle.Font = new Font("Segoe UI", 9F);
      columnHeadersStyle.ForeColor = SystemColors.WindowText;
      columnHeadersStyle.SelectionBackColor = SystemColors.Highlight;
      columnHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
      columnHeadersStyle.WrapMode = DataGridViewTriState.True;
      this.dataSignalProgram_.ColumnHeadersDefaultCellStyle = columnHeadersStyle;
      this.dataSignalProgram_.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataSignalProgram_.Location = new Point(3, 90);
      this.dataSignalProgram_.Name = "dataSignalProgram_";
      rowsStyle.BackColor = Color.White;
      this.dataSignalProgram_.RowsDefaultCellStyle = rowsStyle;
      this.dataSignalProgram_.SelectionDisabled = false;
      this.dataSignalProgram_.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      this.dataSignalProgram_.ShowCellToolTips = false;
      this.dataSignalProgram_.Size = new Size(753, 572);
      this.dataSignalProgram_.TabIndex = 5;
      // 
      // EditSignalProgramView
      // 
      this.AutoScaleDimensions = new SizeF(7F, 15F);
      this.Controls.Add(this.lblName_);
      this.Controls.Add(this.txtName_);
      this.Controls.Add(this.lblIntergreens_);
      this.Controls.Add(this.cmbIntergreenMatrices_);
      this.Controls.Add(this.lblCycleTime_);
      this.Controls.Add(this.numCycleTime_);
      this.Controls.Add(this.lblOffset_);
      this.Controls.Add(this.numOffset_);
      this.Controls.Add(this.lblSwitchPoint_);
      this.Controls.Add(this.numSwitchPoint_);
      this.Controls.Add(this.dataSignalProgram_);
      this.Name = "EditSignalProgramView";
      this.Size = new Size(759, 665);
      ((System.ComponentModel.ISupportInitialize)(this.dataSignalProgram_)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numCycleTime_)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numOffset_)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numSwitchPoint_)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    #region Fields

    private TextBox txtName_;
    private Label lblName_;
    private SignalProgramDataGridView dataSignalProgram_;
    private Label lblIntergreens_;
    private ComboBox cmbIntergreenMatrices_;
    private Label lblCycleTime_;
    private NumericUpDown numCycleTime_;
    private Label lblOffset_;
    private NumericUpDown numOffset_;
    private Label lblSwitchPoint_;
    private NumericUpDown numSwitchPoint_;

    #endregion
  }
}
