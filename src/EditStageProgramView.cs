/*
 * Edits one stage-based signal program. Times are held in milliseconds and shown in seconds.
 * Initialize must run first: it builds the width storage and wires two grid events. EnterView then
 * loads the program by id, builds the grid style, fills the grid and writes name, cycle time,
 * offset and switch point into the controls. Each control handler turns user edits into commands
 * on the CommandProcessor and raises change events. LeaveView stores style preferences and widths,
 * may offer EPICS/BALANCE resets, clears the controls and unwires the grid events that EnterView
 * added. The isInitializing_ flag is shared by all handlers and stops writes made by the view
 * itself from being taken as user edits.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
  [TypeRelatedView(typeof(StageProgram)), RequiredPackage(PackageType.Full | PackageType.Epics)]
  public partial class EditStageProgramView : CommonView
  {
    #region / * * INSTANCE DATA * /

    /// <summary>
    /// Set while the view writes control values itself, so that ValueChanged, SelectedIndexChanged
    /// and Validated handlers return early instead of issuing commands; every place that sets it
    /// clears it again in the same method.
    /// </summary>
    private bool isInitializing_;
    /// <summary>
    /// Program being edited, set by EnterView; stays null when the id does not resolve to a
    /// StageProgram.
    /// </summary>
    private StageProgram currentProgram_;
    /// <summary>
    /// Both toolbar buttons are created in GetAdditionalToolbarItems; each Tag holds the grid logic
    /// object that the button selects.
    /// </summary>
    private ToolStripButton buttonEditStates_;
    private ToolStripButton buttonStretchCompress_;
    /// <summary>
    /// Holds column widths and row heights; built in Initialize with no stored widths and the
    /// user's row heights, loaded into the grid in EnterView and saved from it in LeaveView.
    /// </summary>
    private WidthStorage storage_;
    /// <summary>
    /// Reset on every EnterView; set to true only when the user accepts the EPICS interval reset in
    /// AdoptIntervals.
    /// </summary>
    public bool intervalsAdopted = false;
    /// <summary>
    /// Cycle time in milliseconds captured at EnterView; AdoptIntervals compares it with the
    /// current value to detect a length change, then moves it forward.
    /// </summary>
    int originalCycleTime_;

    #endregion

    /// <summary>
    /// Only builds the designer controls; the view holds no data until Initialize and EnterView
    /// run.
    /// </summary>
    public EditStageProgramView()
    {
      InitializeComponent();
    }

    #region / * * PUBLIC METHODS * /

    /// <summary>
    /// Scales the grid header sizes to the user's display settings and replaces the designer
    /// maximum of 500 on all three numeric boxes.
    /// </summary>
    public override void Initialize(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, CommandProcessor commandProcessor)
    {
      base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);
      dataStageProgram_.RowHeadersWidth = userConfiguration.GetScaledWidth(41);
      dataStageProgram_.ColumnHeadersHeight = userConfiguration.GetScaledHeight(57);
      storage_ = new WidthStorage((Dictionary<string, LengthItem>)null, userConfiguration.RowHeights);

      // Offset and switch point share the cycle-time limit because both are positions inside one
      // cycle.
      numCycleTime_.Maximum = SignalControl.MAX_CYCLE_TIME;
      numOffset_.Maximum = SignalControl.MAX_CYCLE_TIME;
      numSwitchPoint_.Maximum = SignalControl.MAX_CYCLE_TIME;

      // These two grid subscriptions are made once here, unlike the six made on each EnterView, so
      // they are never removed by LeaveView.
      dataStageProgram_.ContextMenuEditColumns += DataStageProgram_ContextMenuEditColumns;
      dataStageProgram_.SelectionChanged += DataGridSignalProgram_SelectionChanged;
    }

    /// <summary>
    /// Order matters: the style must exist (InitializeDataStageProgram) before SetSwitchPoint reads
    /// it, and the flag must be set before any control value is written.
    /// </summary>
    public override void EnterView(int id)
    {
      base.EnterView(id);
      intervalsAdopted = false;
      // The cast yields null for programs that are not stage based; the method then returns
      // without enabling the view.
      currentProgram_ = SignalControl.GetSignalProgram(id) as StageProgram;
      if (currentProgram_ == null)
      {
        return;
      }
      Enabled = true;
      // The program is initialized and validated against the current signal control before the
      // grid reads it.
      currentProgram_.Initialize(SignalControl, Configuration, UserConfiguration);
      currentProgram_.Validate(SignalControl, Configuration, UserConfiguration);

      isInitializing_ = true;
      // Subscribes six grid events; LeaveView removes them, so EnterView and LeaveView must
      // alternate or each handler would run more than once per event.
      InitializeDataStageProgram();
      FillDataStage();

      txtName_.Text = currentProgram_.Name;
      // EPICS licences show whole seconds, matching the handlers that truncate EPICS input to
      // integer seconds.
      if (UserConfiguration.License.IsPackageType(PackageType.Epics))
      {
        numCycleTime_.DecimalPlaces = 0;
        numOffset_.DecimalPlaces = 0;
        numSwitchPoint_.DecimalPlaces = 0;
      }
      else
      {
        numCycleTime_.DecimalPlaces = Configuration.GetFractionalDigits();
        numOffset_.DecimalPlaces = Configuration.GetFractionalDigits();
        numSwitchPoint_.DecimalPlaces = Configuration.GetFractionalDigits();
      }
      originalCycleTime_ = currentProgram_.CycleTime;
      // Milliseconds to seconds, e.g. a cycle time of 90000 shows as 90.000.
      numCycleTime_.Value = (decimal)Configuration.RoundToFrequency(currentProgram_.CycleTime) / 1000.0m;
      numOffset_.Value = (decimal)Configuration.RoundToFrequency(currentProgram_.Offset) / 1000.0m;
      SetSwitchPoint(currentProgram_.SwitchPoint);

      cmbIntergreenMatrices_.SuspendLayout();
      // The first entry, id 0, stands for no intergreen matrix and matches Intergreens == 0 below.
      cmbIntergreenMatrices_.Items.Add(new DescriptorItem<int>(Translate("None"), 0));

      foreach (IntergreenMatrix intergreen in SignalControl.Intergreens)
      {
        cmbIntergreenMatrices_.Items.Add(new DescriptorItem<int>(intergreen.ToString(), intergreen.Id));
      }

      if (currentProgram_.Intergreens == 0)
      {
        cmbIntergreenMatrices_.SelectedIndex = 0;
      }
      else
      {
        cmbIntergreenMatrices_.SelectedItem = currentProgram_.Intergreens;
      }
      cmbIntergreenMatrices_.ResumeLayout();
      // The list is filled for display only; being disabled, it cannot be changed in this view.
      cmbIntergreenMatrices_.Enabled = false;

      // Restores the user's grid preferences into the fresh style built by
      // InitializeDataStageProgram.
      dataStageProgram_.Style.AutoResize = UserConfiguration.SignalProgramViewAutoResize;
      dataStageProgram_.Style.ShowFullInterstageName = UserConfiguration.StageProgramViewShowFullInterstageName;
      dataStageProgram_.Style.ConsiderOffset = UserConfiguration.SignalProgramViewConsiderOffsetForXAxis;
      dataStageProgram_.ShowAllRows();

      // Storage is null only when Initialize has not run.
      if (storage_ != null)
      {
        dataStageProgram_.LoadWidths(storage_);
      }
      isInitializing_ = false;
    }

    /// <summary>
    /// The flag stays set throughout, so resetting the numeric boxes to 0 and clearing the lists do
    /// not issue commands.
    /// </summary>
    public override void LeaveView(bool saveConfiguration)
    {
      base.LeaveView(saveConfiguration);

      isInitializing_ = true;
      // Style preferences are written back only when requested and a program was loaded.
      if (saveConfiguration && currentProgram_ != null)
      {
        UserConfiguration.SignalProgramVisualizationMode = dataStageProgram_.Style.Look;
        UserConfiguration.SignalProgramViewAutoResize = dataStageProgram_.Style.AutoResize;
        UserConfiguration.StageProgramViewShowFullInterstageName = dataStageProgram_.Style.ShowFullInterstageName;
        UserConfiguration.SignalProgramViewConsiderOffsetForXAxis = dataStageProgram_.Style.ConsiderOffset;
      }

      dataStageProgram_.SaveWidths(storage_);
      // May show up to two yes/no dialogs before the controls are cleared.
      AdoptIntervals();
      dataStageProgram_.Table.Clear();
      cmbIntergreenMatrices_.Items.Clear();
      txtName_.Text = string.Empty;
      numCycleTime_.Value = 0;
      numOffset_.Value = 0;
      numSwitchPoint_.Value = 0;
      dataStageProgram_.DataSource = null;
      dataStageProgram_.Columns.Clear();

      // Mirrors the six subscriptions made in InitializeDataStageProgram.
      dataStageProgram_.StageProgramHasChanged -= DataStageProgram_StageProgramHasChanged;
      dataStageProgram_.CreateSignalProgram -= DataStageProgram_CreateSignalProgram;
      dataStageProgram_.ContextMenuExport -= DataStageProgram_ContextMenuExport;
      dataStageProgram_.LogicHasChanged -= DataStageProgam_LogicHasChanged;
      dataStageProgram_.SecondHasChanged -= DataStageProgram_SecondHasChanged;
      dataStageProgram_.ScaleChanged -= DataStageProgram_ScaleChanged;
      Enabled = false;
      isInitializing_ = false;
    }

    /// <summary>
    /// Label texts are rebuilt from translations, each followed by a colon.
    /// </summary>
    public override void TranslateView()
    {
      base.TranslateView();
      dataStageProgram_.Translate();
      lblCycleTime_.Text = Translate("Cycle time") + ":";
      lblIntergreens_.Text = Translate("Intergreens") + ":";
      lblName_.Text = Translate("Name") + ":";
      lblOffset_.Text = Translate("Offset") + ":";
      lblSwitchPoint_.Text = Translate("Switching time") + ":";
    }

    /// <summary>
    /// Creates new buttons on every call and replaces the fields; each button's checked state
    /// reflects the grid's current logic object.
    /// </summary>
    public override ICollection<ToolStripItem> GetAdditionalToolbarItems()
    {
      List<ToolStripItem> items = new List<ToolStripItem>();
      Image image = EmilIcons.GetIcon(EmilIconType.EditMode1);
      buttonEditStates_ = new ToolStripButton(Translate("Edit stage areas"), image, ButtonEditStates_Click);
      buttonEditStates_.DisplayStyle = ToolStripItemDisplayStyle.Image;
      buttonEditStates_.Tag = dataStageProgram_.SignalGroupSignalProgramLogic;
      items.Add(buttonEditStates_);
      buttonEditStates_.Checked = (dataStageProgram_.SignalGroupSignalProgramLogic == dataStageProgram_.SelectedLogic);

      image = EmilIcons.GetIcon(EmilIconType.EditMode2);
      buttonStretchCompress_ = new ToolStripButton(Translate("Stretch/Compress"), image, ButtonStretchCompress_Click);
      buttonStretchCompress_.DisplayStyle = ToolStripItemDisplayStyle.Image;
      buttonStretchCompress_.Tag = dataStageProgram_.SignalGroupStretchCompressSignalProgramLogic;
      items.Add(buttonStretchCompress_);
      buttonStretchCompress_.Checked = (dataStageProgram_.SignalGroupStretchCompressSignalProgramLogic == dataStageProgram_.SelectedLogic);

      return items;
    }

    private bool IsEpicsMode()
    {
      return UserConfiguration.License.IsPackageType(PackageType.Epics);
    }

    /// <summary>
    /// Acts only for EPICS licences and a program marked Changed. It first asks to reset preferred
    /// stage intervals when any EPICS stage's preferred start or end differs from its fixed
    /// interval, then asks to reset maximum Red times when the cycle time differs from the snapshot
    /// taken at EnterView. Each accepted reset runs its commands inside one transaction. Changed is
    /// cleared for any loaded program, whatever the licence.
    /// </summary>
    public void AdoptIntervals()
    {
      if (currentProgram_ != null)
      {
        if (IsEpicsMode() && currentProgram_.Changed)
        {
          bool adopt = false;

          foreach (EpicsStageParameter parameter in currentProgram_.EpicsStageParameters)
          {
            int fixedStart, fixedEnd;
            parameter.GetFixedTimeInterval(out fixedStart, out fixedEnd);
            // Negative bounds count as 0, e.g. a fixed interval of (-1, 30000) becomes (0, 30000)
            // and matches a preferred interval of (0, 30000).
            fixedStart = Math.Max(fixedStart, 0);
            fixedEnd = Math.Max(fixedEnd, 0);

            if (parameter.PreferredStart != fixedStart || parameter.PreferredEnd != fixedEnd)
            {
              adopt = true;
            }
          }

          // A single question covers all differing stages, however many there are.
          if (adopt)
          {
            string question = string.Format(Translator.DoBalanceTranslation("The stage based signal program {0} has been updated.\nDo you want to reset the preferred EPICS stage intervals\nand the original BALANCE interstage starts and Green times to their default values?"), currentProgram_.Id);

            if (MessageBox.Show(ParentForm, question, Translate(UserConfiguration.DisplayName), MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
              // All three reset commands are grouped in one transaction and applied together on
              // Commit.
              using (Transaction transaction = new Transaction(CommandProcessor, string.Format(DoBalanceTranslation("Reset preferred EPICS stage intervals and original BALANCE interstage starts of signal program {0}."), currentProgram_.Id)))
              {
                ResetEpicsStageParametersCommand command = new ResetEpicsStageParametersCommand(SignalControl, currentProgram_, 15, "");
                CommandProcessor.AddCommand(this, command);
                ResetBalanceInterstageParametersCommand balanceCommand = new ResetBalanceInterstageParametersCommand(SignalControl, Configuration, currentProgram_, 5, DoBalanceTranslation("Original Start"));
                CommandProcessor.AddCommand(this, balanceCommand);
                ResetBalanceSignalGroupParametersCommand balanceSignalGroupCommand = new ResetBalanceSignalGroupParametersCommand(SignalControl, currentProgram_, 4, DoBalanceTranslation("Original Green Time"));
                CommandProcessor.AddCommand(this, balanceSignalGroupCommand);
                transaction.Commit();
              }
              intervalsAdopted = true;
            }
          }

          if (originalCycleTime_ != currentProgram_.CycleTime)
          {
            string question = string.Format(Translator.DoBalanceTranslation("The length of the stage based signal program {0} has been changed.\nDo you want to reset the maximum Red times of Epics and the original BALANCE Green times to their default values?"), currentProgram_.Id);

            if (MessageBox.Show(ParentForm, question, Translate(UserConfiguration.DisplayName), MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
              using (Transaction transaction = new Transaction(CommandProcessor, string.Format(DoBalanceTranslation("Reset EPICS maximum Red times of signal program {0}."), currentProgram_.Id)))
              {
                ResetEpicsSignalGroupParametersCommand command = new ResetEpicsSignalGroupParametersCommand(currentProgram_);
                CommandProcessor.AddCommand(this, command);
                ResetBalanceSignalGroupParametersCommand balanceSignalGroupCommand = new ResetBalanceSignalGroupParametersCommand(SignalControl, currentProgram_, 4, DoBalanceTranslation("Original Green Time"));
                CommandProcessor.AddCommand(this, balanceSignalGroupCommand);
                transaction.Commit();
              }
              OnItemChanged(new ItemEventArgs(currentProgram_));
            }
            // The snapshot moves on whether the user answers yes or no, so the same change is not
            // asked about twice.
            originalCycleTime_ = currentProgram_.CycleTime;
          }
        }
        currentProgram_.Changed = false;
      }

    }

    #endregion

    #region / * * EVENT HANDLERS * /

    /// <summary>
    /// Turns a stored switch point in milliseconds into displayed seconds, shifted by the offset
    /// when the style considers it and wrapped into one cycle. Example: value 80000, cycle 90000,
    /// offset 20000 gives (80000 + 90000 + 20000) % 90000 = 10000, shown as 10.000.
    /// </summary>
    private void SetSwitchPoint(int value)
    {
      SignalProgramStyle style = dataStageProgram_.Style;
      int offset = style.ConsiderOffset ? currentProgram_.Offset : 0;
      int cycleTime = currentProgram_.CycleTime;
      numSwitchPoint_.Value = (decimal)Math.Round(((style.Configuration.RoundToFrequency(value) + cycleTime + offset) % cycleTime) * 0.001, style.Configuration.GetFractionalDigits());
    }

    /// <summary>
    /// Inverse of SetSwitchPoint: reads seconds from the box and removes the offset. Example:
    /// 10.000 shown, cycle 90000, offset 20000 gives (10000 + 90000 - 20000) % 90000 = 80000.
    /// Adding the cycle time before subtracting keeps the sum positive while the offset is below
    /// the cycle time.
    /// </summary>
    private int GetSwitchPoint()
    {
      SignalProgramStyle style = dataStageProgram_.Style;
      int offset = style.ConsiderOffset ? currentProgram_.Offset : 0;
      int cycleTime = currentProgram_.CycleTime;
      // EPICS truncates to whole seconds before scaling; the modulo maps an input equal to the
      // cycle time to 0.
      int turnToRed = (UserConfiguration.License.IsPackageType(PackageType.Epics) ? ((int)numSwitchPoint_.Value) * 1000 : (int)(((double)numSwitchPoint_.Value) * 1000)) % cycleTime;
      return style.Configuration.RoundToFrequency((turnToRed + cycleTime - offset) % cycleTime);
    }

    /// <summary>
    /// Builds a new style for the current program on every entry and initializes the grid with
    /// variable state and second Green time columns.
    /// </summary>
    private void InitializeDataStageProgram()
    {
      SignalProgramStyle style = new SignalProgramStyle();
      style.SignalProgram = currentProgram_;
      style.Look = UserConfiguration.SignalProgramVisualizationMode;
      style.UserConfiguration = UserConfiguration;
      style.Configuration = Configuration;
      style.SignalControl = SignalControl;

      dataStageProgram_.Style = style;
      dataStageProgram_.Initialize(UserConfiguration, true, SignalProgramColumns.VariableStateColumns | SignalProgramColumns.SecondGreenTimeColumns);

      dataStageProgram_.StageProgramHasChanged += DataStageProgram_StageProgramHasChanged;
      dataStageProgram_.CreateSignalProgram += DataStageProgram_CreateSignalProgram;
      dataStageProgram_.ContextMenuExport += DataStageProgram_ContextMenuExport;
      dataStageProgram_.LogicHasChanged += DataStageProgam_LogicHasChanged;
      dataStageProgram_.SecondHasChanged += DataStageProgram_SecondHasChanged;
      dataStageProgram_.ScaleChanged += DataStageProgram_ScaleChanged;

      // Columns from index 3 onward become read-only; the first three keep their editability.
      foreach (DataGridViewColumn column in dataStageProgram_.Columns)
      {
        if (column.Index >= 3)
        {
          column.ReadOnly = true;
        }
      }
    }

    /// <summary>
    /// The displayed switch point depends on the style, so it is recomputed; the flag keeps the
    /// resulting ValueChanged from issuing a command.
    /// </summary>
    private void DataStageProgram_ScaleChanged(object sender, EventArgs e)
    {
      isInitializing_ = true;
      SetSwitchPoint(currentProgram_.SwitchPoint);
      isInitializing_ = false;
    }

    /// <summary>
    /// After the column dialog is confirmed, leaving and re-entering the view rebuilds the grid
    /// columns for the same program, saving style preferences first.
    /// </summary>
    private void DataStageProgram_ContextMenuEditColumns(object sender, EventArgs e)
    {
      ChooseSignalStateDefinitionDialog dialog = new ChooseSignalStateDefinitionDialog(Configuration, UserConfiguration);
      if (dialog.ShowDialog(this) == DialogResult.OK)
      {
        LeaveView(true);
        EnterView(currentProgram_ == null ? 0 : currentProgram_.Id);
      }
    }

    /// <summary>
    /// A negative second clears the status text. Otherwise the milliseconds are shown in seconds
    /// with the configured number of fractional digits, e.g. 12345 with three digits formats as
    /// "12.345" under format "N3".
    /// </summary>
    private void DataStageProgram_SecondHasChanged(object sender, SecondEventArgs e)
    {
      if (e.Second < 0)
      {
        SetInformation(string.Empty);
        return;
      }

      string fractionalFormatString = "N" + Configuration.GetFractionalDigits().ToString();
      string second = (Configuration.RoundToFrequency(e.Second) * 0.001).ToString(fractionalFormatString);
      string status = e.Status == null ? string.Empty : e.Status;
      SetInformation(string.Format(Translate("Current second: {0} sec. {1}"), second, status));
    }

    /// <summary>
    /// Converts the stage program into a new signal program under an unused number; a null result
    /// means nothing was created, otherwise the new program is announced and selected.
    /// </summary>
    private void DataStageProgram_CreateSignalProgram(object sender, EventArgs e)
    {
      int id = SignalControl.GetUnusedSignalProgramNumber(1);
      SignalProgramCreator converter = new SignalProgramCreator(CommandProcessor, SignalControl, Configuration, UserConfiguration);
      SignalProgram program = converter.ConvertToSignalProgram(this, currentProgram_, id);
      if (program != null)
      {
        OnItemAdded(new ItemEventArgs(program));
        SelectItem(typeof(SignalProgram), id);
      }
    }

    /// <summary>
    /// Applies edited interstages and cycle time as one command. Only when the command is accepted
    /// are the cycle-time box and the validity flags of the stage program, EPICS stage and BALANCE
    /// interstage items refreshed. The rows are recomputed and the grid refilled either way, so a
    /// rejected edit is replaced by the program's current data.
    /// </summary>
    private void DataStageProgram_StageProgramHasChanged(object sender, StageProgramChangeEventArgs e)
    {
      isInitializing_ = true;
      ICommand command = new UpdateStageProgramCommand(SignalControl, Configuration, UserConfiguration, currentProgram_.Id, e.Interstages, e.CycleTime);
      if (CommandProcessor.AddCommand(this, command))
      {
        dataStageProgram_.Invalidate();
        numCycleTime_.Value = (decimal)currentProgram_.CycleTime / 1000.0m;
        SetValidityOfItem(typeof(StageProgram), currentProgram_.Id, dataStageProgram_.ValidateSignalProgramGrid());
        SetValidityOfItem(typeof(EpicsStageParameter), currentProgram_.Id, currentProgram_.ValidateEpicsStageParameters());
        SetValidityOfItem(typeof(EpicsBalanceParameter), currentProgram_.Id, currentProgram_.ValidateBalanceInterstageParameters());
        OnItemChanged(new ItemEventArgs(currentProgram_));
      }

      foreach (DataRow row in dataStageProgram_.Table.Rows)
      {
        dataStageProgram_.UpdateSignalStates(row);
      }
      FillDataStage();

      List<int> ids = new List<int>();
      ids.Add(currentProgram_.Id);
      OnStageProgramsHaveChanged(new ObjectIndexListEventArgs(ids));
      isInitializing_ = false;
    }

    private void DataStageProgram_ContextMenuExport(object sender, EventArgs e)
    {
      // Pixels per second come from the settings or from the export width spread over the cycle,
      // e.g. 1200 px over 90000 ms gives 1200 * 1000 / 90000 ≈ 13.3.
      float pixelPerSecond = UserConfiguration.ExportRenderMode == RenderMode.FixedPixelPerSecond
                               ? UserConfiguration.ExportSignalProgramPixelPerSeconds
                               : UserConfiguration.ExportSignalProgramWidth * 1000f / currentProgram_.CycleTime;
      // A copy of the style is handed to the exporter, keeping its settings apart from the
      // on-screen grid.
      SignalGroupBasedSignalProgramExport exporter = new SignalGroupBasedSignalProgramExport(FindForm(), dataStageProgram_.Style.GetCopy(), UserConfiguration,
                                                                                             currentProgram_, new SignalGroupStageProgramRenderer(), pixelPerSecond);
      exporter.Export();
    }

    private void FillDataStage()
    {
      // The program is reassigned before Fill so the grid reads the current object.
      dataStageProgram_.Style.SignalProgram = currentProgram_;
      dataStageProgram_.Fill();
      dataStageProgram_.ValidateSignalProgramGrid();
    }

    /// <summary>
    /// The two tool buttons act as a pair: checking one unchecks the other, and its Tag becomes the
    /// grid's logic.
    /// </summary>
    private void ButtonEditStates_Click(object sender, EventArgs e)
    {
      buttonEditStates_.Checked = true;
      buttonStretchCompress_.Checked = false;
      dataStageProgram_.SelectedLogic = (SignalProgramLogic)buttonEditStates_.Tag;
    }

    private void ButtonStretchCompress_Click(object sender, EventArgs e)
    {
      buttonEditStates_.Checked = false;
      buttonStretchCompress_.Checked = true;
      dataStageProgram_.SelectedLogic = (SignalProgramLogic)buttonStretchCompress_.Tag;
    }

    /// <summary>
    /// Syncs the buttons when the grid switches logic on its own; the Tag is compared by reference
    /// with the selected logic object.
    /// </summary>
    private void DataStageProgam_LogicHasChanged(object sender, EventArgs e)
    {
      if (isInitializing_)
      {
        return;
      }

      isInitializing_ = true;
      SignalProgramLogic logic = dataStageProgram_.SelectedLogic;
      buttonEditStates_.Checked = buttonEditStates_.Tag == logic;
      buttonStretchCompress_.Checked = buttonStretchCompress_.Tag == logic;
      isInitializing_ = false;
    }

    private void cmbIntergreenMatrices_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (isInitializing_)
      {
        return;
      }

      DescriptorItem<int> item = (DescriptorItem<int>)cmbIntergreenMatrices_.SelectedItem;
      // No command is issued when nothing is selected or the matrix id is unchanged.
      if (item == null || item.Id == currentProgram_.Intergreens)
      {
        return;
      }

      ChangeIntergreenMatrixInSignalProgramCommand command = new ChangeIntergreenMatrixInSignalProgramCommand(SignalControl, currentProgram_.Id, item.Id);
      CommandProcessor.AddCommand(this, command);

      dataStageProgram_.Invalidate();
      OnSignalProgramHasChanged(new ObjectIndexEventArgs(currentProgram_.Id));
    }

    /// <summary>
    /// Runs after the text box has been validated; an unchanged name issues no command. The program
    /// id is passed as both id arguments, so only the name is changed.
    /// </summary>
    private void txtName_Validated(object sender, EventArgs e)
    {
      if (isInitializing_ || txtName_.Text == currentProgram_.Name)
      {
        return;
      }

      ChangeSignalProgramCommand command = new ChangeSignalProgramCommand(SignalControl, currentProgram_.Id, currentProgram_.Id, txtName_.Text);
      CommandProcessor.AddCommand(this, command);
      OnItemChanged(new ItemEventArgs(currentProgram_));
      OnSignalProgramHasChanged(new ObjectIndexEventArgs(currentProgram_.Id));
    }

    /// <summary>
    /// Wired to ValueChanged. Converts seconds to milliseconds: 90.5 becomes 90500 normally, while
    /// EPICS truncates it to 90000. The rounded value is written back without the flag, so if
    /// rounding alters the value, the handler runs again with it.
    /// </summary>
    private void numCycleTime_LostFocus(object sender, EventArgs e)
    {
      if (isInitializing_)
      {
        return;
      }
      int cycleTime;
      if (!UserConfiguration.License.IsPackageType(PackageType.Epics))
      {
        cycleTime = (int)(((double)numCycleTime_.Value) * 1000);
      }
      else
      {
        cycleTime = ((int)numCycleTime_.Value) * 1000;
      }
      numCycleTime_.Value = (decimal)Configuration.RoundToFrequency(cycleTime) / 1000.0m;

      if (cycleTime == currentProgram_.CycleTime)
      {
        return;
      }

      using (Transaction transaction = new Transaction(CommandProcessor, Translator.Translate("Change cycle time")))
      {
        ChangeNumCycleTimeInStageProgramCommand command = new ChangeNumCycleTimeInStageProgramCommand(Configuration, SignalControl, currentProgram_.Id, cycleTime);
        // When the command's check fails, an error is shown and the box is reset to the stored
        // cycle time under the flag.
        if (!command.Check(this))
        {
          MessageBox.Show(ParentForm, Translator.Translate("The cycle time should be at least the minimal possible cycle time."), Translator.Translate(UserConfiguration.DisplayName), MessageBoxButtons.OK, MessageBoxIcon.Error);
          isInitializing_ = true;
          numCycleTime_.Value = (decimal)Configuration.RoundToFrequency(currentProgram_.CycleTime) / 1000.0m;
          isInitializing_ = false;
          return;
        }

        // Grid rows are cleared before the change and rebuilt by FillDataStage after the
        // transaction.
        dataStageProgram_.Table.Clear();
        CommandProcessor.AddCommand(this, command);

        // The offset must stay below the new cycle time, e.g. shrinking the cycle to 60000 with an
        // offset of 70000 sets the offset to 59999.
        if (currentProgram_.CycleTime <= currentProgram_.Offset)
        {
          ChangeOffsetInSignalProgramCommand offsetCommand = new ChangeOffsetInSignalProgramCommand(Configuration, SignalControl, currentProgram_.Id, currentProgram_.CycleTime - 1);
          CommandProcessor.AddCommand(this, offsetCommand);
          isInitializing_ = true;
          numOffset_.Value = (decimal)Configuration.RoundToFrequency(currentProgram_.Offset) / 1000.0m;
          isInitializing_ = false;
        }

        // The same limit is applied to the switch point, inside the same transaction.
        if (currentProgram_.CycleTime <= currentProgram_.SwitchPoint)
        {
          ChangeSwitchPointInSignalProgramCommand turnToRedCommand = new ChangeSwitchPointInSignalProgramCommand(Configuration, SignalControl, currentProgram_.Id, currentProgram_.CycleTime - 1);
          CommandProcessor.AddCommand(this, turnToRedCommand);
          isInitializing_ = true;
          SetSwitchPoint(currentProgram_.SwitchPoint);
          isInitializing_ = false;
        }
        transaction.Commit();
      }
      dataStageProgram_.UpdateLayout();
      Configuration.GetUsedSignalStates(!UserConfiguration.SignalProgramViewFixedTimeReadOnly, true, !UserConfiguration.DisableSecondGreenTime);
      FillDataStage();
      OnItemChanged(new ItemEventArgs(currentProgram_));
      OnSignalProgramHasChanged(new ObjectIndexEventArgs(currentProgram_.Id));
    }

    /// <summary>
    /// The offset is computed in milliseconds and wrapped into one cycle before the flag is
    /// checked, e.g. 95 s with a 90000 cycle becomes 5000, shown as 5.000. Only the grid is
    /// redrawn; it is not refilled.
    /// </summary>
    private void numOffset_LostFocus(object sender, EventArgs e)
    {
      int offsetTime = UserConfiguration.License.IsPackageType(PackageType.Epics) ? ((int)numOffset_.Value) * 1000 % currentProgram_.CycleTime : (int)(((double)numOffset_.Value) * 1000) % currentProgram_.CycleTime;
      if (isInitializing_)
      {
        return;
      }

      isInitializing_ = true;
      numOffset_.Value = (decimal)Configuration.RoundToFrequency(offsetTime) / 1000.0m;
      isInitializing_ = false;

      if (offsetTime == currentProgram_.Offset)
      {
        return;
      }
      ChangeOffsetInSignalProgramCommand command = new ChangeOffsetInSignalProgramCommand(Configuration, SignalControl, currentProgram_.Id, offsetTime);
      CommandProcessor.AddCommand(this, command);

      dataStageProgram_.Invalidate();
      OnSignalProgramHasChanged(new ObjectIndexEventArgs(currentProgram_.Id));
    }

    /// <summary>
    /// The switch point is read before the flag check, then written back in normalized form under
    /// the flag, so an entry past the cycle end shows its wrapped value.
    /// </summary>
    private void numSwitchPoint_LostFocus(object sender, EventArgs e)
    {
      int turnToRed = GetSwitchPoint();
      if (isInitializing_)
      {
        return;
      }

      isInitializing_ = true;
      SetSwitchPoint(turnToRed);
      isInitializing_ = false;

      if (turnToRed == currentProgram_.SwitchPoint)
      {
        return;
      }
      ChangeSwitchPointInSignalProgramCommand command = new ChangeSwitchPointInSignalProgramCommand(Configuration, SignalControl, currentProgram_.Id, turnToRed);
      CommandProcessor.AddCommand(this, command);

      dataStageProgram_.Invalidate();
      OnItemChanged(new ItemEventArgs(currentProgram_));
      OnSignalProgramHasChanged(new ObjectIndexEventArgs(currentProgram_.Id));
    }


    #endregion

    #region / * * IStageProgramView INTERFACE * /

    public event MenuItemEventHandler UserMenuItemOpened;

    public void ShowAllRows()
    {
      dataStageProgram_.ShowAllRows();
    }

    /// <summary>
    /// The getter truncates the decimal maximum; the setter applies the same limit to all three
    /// boxes.
    /// </summary>
    public int MaximumCycleTime
    {
      get
      {
        return (int)numCycleTime_.Maximum;
      }
      set
      {
        numCycleTime_.Maximum = value;
        numOffset_.Maximum = value;
        numSwitchPoint_.Maximum = value;
      }
    }

    /// <summary>
    /// Returns whatever the grid reports for adding the entry.
    /// </summary>
    public bool AddContextMenuEntry(string id, string name, ObjectIndexEventHandler handler, bool onlyForSignalPrograms, bool onlyForInterstages)
    {
      return dataStageProgram_.AddContextMenu(id, name, handler, onlyForSignalPrograms, onlyForInterstages);
    }

    public void RemoveContextMenuEntry(string id)
    {
      dataStageProgram_.RemoveContextMenu(id);
    }

    /// <summary>
    /// Re-raises a grid menu event with the view as sender, provided anyone has subscribed.
    /// </summary>
    protected void dataGridSignalProgram_UserMenuItemOpened(object sender, MenuItemEventArgs e)
    {
      if (UserMenuItemOpened != null)
      {
        UserMenuItemOpened(this, e);
      }
    }

    public void SelectSignalGroups(ICollection<SignalGroup> signalGroups)
    {
      dataStageProgram_.SelectSignalGroups(signalGroups, true);
    }

    public ICollection<SignalGroup> GetSelectedSignalGroups()
    {
      return dataStageProgram_.GetSelectedSignalGroups();
    }

    public bool SelectionDisabled
    {
      get { return dataStageProgram_.SelectionDisabled; }
      set { dataStageProgram_.SelectionDisabled = value; }
    }

    /// <summary>
    /// Returns -1 when the grid is not sorted.
    /// </summary>
    public int CurrentSortColumnIndex
    {
      get
      {
        if (dataStageProgram_.SortedColumn != null)
        {
          return dataStageProgram_.SortedColumn.Index;
        }
        else
        {
          return -1;
        }
      }
    }

    /// <summary>
    /// True also when there is no sort order at all.
    /// </summary>
    public bool IsAscendingSortDirection
    {
      get { return dataStageProgram_.SortOrder != SortOrder.Descending; }
    }

    /// <summary>
    /// Indices at or beyond the column count are ignored and leave the sort unchanged.
    /// </summary>
    public void SortSignalProgram(int columnIndex, bool ascendingSortOrder)
    {
      if (columnIndex < dataStageProgram_.Columns.Count)
      {
        dataStageProgram_.Sort(dataStageProgram_.Columns[columnIndex], ascendingSortOrder ? ListSortDirection.Ascending : ListSortDirection.Descending);
      }
    }

    public event ObjectIndexListEventHandler SelectedStageProgramsChanged;

    protected virtual void OnSelectedStageProgramsChanged(ObjectIndexListEventArgs e)
    {
      if (SelectedStageProgramsChanged != null)
      {
        SelectedStageProgramsChanged(this, e);
      }
    }

    /// <summary>
    /// Collects the first cell of each selected row as an id; an empty selection raises the event
    /// with an empty list.
    /// </summary>
    private void DataGridSignalProgram_SelectionChanged(object sender, EventArgs e)
    {
      List<int> ids = new List<int>();
      foreach (DataGridViewRow row in dataStageProgram_.SelectedRows)
      {
        ids.Add((int)row.Cells[0].Value);
      }
      OnSelectedStageProgramsChanged(new ObjectIndexListEventArgs(ids));
    }

    /// <summary>
    /// Raised after grid edits with a list holding only the current program's id.
    /// </summary>
    public event ObjectIndexListEventHandler StageProgramsHaveChanged;

    /// <summary>
    /// Raised after name, cycle time, offset, switch point or intergreen changes.
    /// </summary>
    public event ObjectIndexEventHandler SignalProgramHasChanged;

    protected void OnStageProgramsHaveChanged(ObjectIndexListEventArgs e)
    {
      if (StageProgramsHaveChanged != null)
      {
        StageProgramsHaveChanged(this, e);
      }
    }

    protected void OnSignalProgramHasChanged(ObjectIndexEventArgs e)
    {
      if (SignalProgramHasChanged != null)
      {
        SignalProgramHasChanged(this, e);
      }
    }

    #endregion
  }
}
