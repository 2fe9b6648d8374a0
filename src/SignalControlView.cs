/*
 * Edits a signal control's name, frequency, notes and minimum-duration flag, along with its EPICS
 * time horizon and log level, through a designer-built panel. EnterView copies the model's values
 * into the controls. The event handlers hand user edits to CommandProcessor as commands.
 * TranslateView fills the log-level list with levels in index order, and EnterView selects an
 * entry by index, so it relies on that list already being filled. The EPICS controls are shown
 * only when the license includes the Epics package.
 */
using System;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// View for base information of signal controls.
    /// </summary>
    [RequiredPackage(PackageType.Simple | PackageType.Full | PackageType.Epics)]
    public partial class SignalControlView : CommonView
    {
        public SignalControlView()
        {
            InitializeComponent();
            // Stretches the notes box from its top to the view's bottom edge (562 - 222 = 340 with
            // the designer sizes); its bottom anchor then keeps that gap when the view is resized.
            txtNotes_.Height = this.Height - txtNotes_.Top;
        }

        /// <summary>
        /// Refresh the view and update screen
        /// </summary>
        /// <param name="id">not used</param>
        public override void EnterView(int id)
        {
            txtName_.Text = SignalControl.Name;
            // A model frequency of 0 falls back to the configuration's frequency for display.
            numFrequency_.Value = SignalControl.Frequency != 0 ? SignalControl.Frequency : Configuration.Frequency;
            if (IsEpicsMode())
            {
                try
                {
                    // Stored in milliseconds and shown in seconds, so 100000 appears as 100.
                    // Assigning Value raises ValueChanged, and numTimeHorizon_Changed finds the
                    // same milliseconds and returns without a command.
                    numEpicsTimeHorizon_.Value = ((decimal) SignalControl.EpicsTimeHorizon) * ((decimal) 0.001);
                }
                catch
                {
                    // NumericUpDown.Value throws outside the designer's 1 to 255 range. The model
                    // is then set directly to 100000 ms without a command, and the control shows
                    // 100.
                    SignalControl.EpicsTimeHorizon = 100000; numEpicsTimeHorizon_.Value = ((decimal) SignalControl.EpicsTimeHorizon) * ((decimal) 0.001);
                }
            }
            txtNotes_.Text = SignalControl.Notes;
            lblEpicsTimeHorizon_.Visible = IsEpicsMode();
            numEpicsTimeHorizon_.Visible = IsEpicsMode();
            // The index equals the level because TranslateView adds levels 0 to 4 in order; it is
            // set even outside EPICS mode. The SelectedIndexChanged this raises issues no command,
            // since the chosen Id matches the model's level.
            cmbEpicsLogLevel_.SelectedIndex = SignalControl.EpicsLogLevel;
            lblEpicsLogLevel_.Visible = IsEpicsMode();
            cmbEpicsLogLevel_.Visible = IsEpicsMode();
            panelEpicsLogLevel_.Visible = IsEpicsMode();
            // Setting Checked in code does not raise Click, so this assignment issues no command.
            chkMinDurations_.Checked = SignalControl.InterstagesUsingMinDurations;
        }

        /// <summary>
        /// Refresh the configuration after leaving the view.
        /// </summary>
        /// <param name="saveConfiguration">If true, save configuration to disk</param>
        public override void LeaveView(bool saveConfiguration)
        {
            base.LeaveView(saveConfiguration);
        }

        public override void TranslateView()
        {
            base.TranslateView();

            lblName_.Text = Translate("Name") + ":";
            lblFrequency_.Text = Translate("Controller Frequency") + ":";
            lblEpicsTimeHorizon_.Text = DoBalanceTranslation("EPICS Time Horizon [s]") + ":";
            lblEpicsLogLevel_.Text = DoBalanceTranslation("EPICS Log Level") + ":";
            // Rebuilt from scratch on each translation so the item texts follow the current
            // language; each item's Id is its level number.
            cmbEpicsLogLevel_.Items.Clear();
            cmbEpicsLogLevel_.Items.Add(new DescriptorItem<int>(DoBalanceTranslation("0 - no logs"), 0));
            cmbEpicsLogLevel_.Items.Add(new DescriptorItem<int>(DoBalanceTranslation("1 - main logs (for Web-GUI)"), 1));
            cmbEpicsLogLevel_.Items.Add(new DescriptorItem<int>(DoBalanceTranslation("2 - base-result logs"), 2));
            cmbEpicsLogLevel_.Items.Add(new DescriptorItem<int>(DoBalanceTranslation("3 - extended-result logs"), 3));
            cmbEpicsLogLevel_.Items.Add(new DescriptorItem<int>(DoBalanceTranslation("4 - all logs"), 4));
            lblNotes_.Text = Translate("Notes") + ":";
            toolTip_.SetToolTip(numEpicsTimeHorizon_, DoBalanceTranslation("Time horizon of the EPICS optimization."));
            toolTip_.SetToolTip(cmbEpicsLogLevel_,
                DoBalanceTranslation("Log level when DRAVOLIA Epics is in debug mode\n") +
                DoBalanceTranslation("0 - no logs\n") +
                DoBalanceTranslation("1 - main logs (for Web-GUI) - main log messages and queues for usage in Web-GUI\n") +
                DoBalanceTranslation("2 - base-result logs - supply file, queues and desired actions/stage sequences calculated by DRAVOLIA Epics\n") +
                DoBalanceTranslation("3 - extended-result logs - number of stops and performance indices\n") +
                DoBalanceTranslation("4 - all logs - full debug and runtime information"));
            chkMinDurations_.Text = Translate("Check minimum durations in interstage programs");
        }

        private bool IsEpicsMode()
        {
            // True when the user's license includes the Epics package type; every EPICS visibility
            // switch in EnterView goes through it.
            return this.UserConfiguration.License.IsPackageType(PackageType.Epics);
        }

        /// <summary>
        /// Process a name change
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
	    private void txtName_LostFocus(object sender, EventArgs e)
	    {
            if (txtName_.Text != SignalControl.Name)
    		{
                // The command carries the current intergreen matrix and notes unchanged, so only
                // the name is altered.
                ChangeSignalControlCommand command = new ChangeSignalControlCommand(this.SignalControl, txtName_.Text, this.SignalControl.DefaultIntergreenMatrix, this.SignalControl.Notes);
                this.CommandProcessor.AddCommand(this, command);
            }
            // Raised on every focus loss, whether or not the name changed.
            OnItemChanged(new ItemEventArgs(SignalControl));
		}

        /// <summary>
        /// Process a frequency change
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
	    private void numFrequency_LostFocus(object sender, EventArgs e)
	    {
            int frequency = (int) numFrequency_.Value;
            // Compared with the model's raw value. When the model holds 0 and the field shows the
            // configuration's fallback, leaving the field issues a command even without an edit.
            // Unlike the name and notes handlers, no item-changed notice follows.
            if (frequency != SignalControl.Frequency)
		    {
                ChangeFrequencyOfSignalControlCommand command = new ChangeFrequencyOfSignalControlCommand(this.SignalControl, this.Configuration, frequency);
                this.CommandProcessor.AddCommand(this, command);
            }
		}

        /// <summary>
        /// Process a notes change
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
	    private void txtNotes_LostFocus(object sender, EventArgs e)
	    {
            if (txtNotes_.Text != SignalControl.Notes)
    		{
                // Keeps the current name and matrix so only the notes change.
                ChangeSignalControlCommand command = new ChangeSignalControlCommand(this.SignalControl, SignalControl.Name, this.SignalControl.DefaultIntergreenMatrix, txtNotes_.Text);
                this.CommandProcessor.AddCommand(this, command);
            }
            OnItemChanged(new ItemEventArgs(SignalControl));
		}

        /// <summary>
        /// Process a time horizon change
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
	    private void numTimeHorizon_Changed(object sender, EventArgs e)
	    {
		    // Converts seconds back to milliseconds, so 100 becomes 100000.
		    int timeHorizon = (int) (numEpicsTimeHorizon_.Value * 1000);
            // Runs on every value change, including EnterView's assignment; an unchanged value
            // returns before any command or notification.
            if (timeHorizon == SignalControl.EpicsTimeHorizon)  // the same
                return;
            {
                ChangeEpicsTimeHorizonCommand command = new ChangeEpicsTimeHorizonCommand(this.SignalControl, timeHorizon);
                this.CommandProcessor.AddCommand(this, command);
            }
            OnItemChanged(new ItemEventArgs(SignalControl));
		}

        /// <summary>
        /// Process an epics log level change
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void cmbEpicsLogLevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            DescriptorItem<int> newLevel = (DescriptorItem<int>) cmbEpicsLogLevel_.SelectedItem;
            // Returns without a command when nothing is selected or the chosen level is already on
            // the model.
            if ((newLevel == null) || (newLevel.Id == SignalControl.EpicsLogLevel)) return;
            ChangeEpicsLogLevelCommand command = new ChangeEpicsLogLevelCommand(this.SignalControl, newLevel.Id);
            this.CommandProcessor.AddCommand(this, command);
        }

        /// <summary>
        /// Adjust positioning and size of the drop down combo box for epics log levels
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void cmbEpicsLogLevel_Resize(object sender, EventArgs e)
        {
            // Keeps the flat combo box one pixel inside the panel and makes the panel two pixels
            // larger, so the panel's ActiveBorder colour shows as a 1-pixel frame: 238 x 23 inside
            // 240 x 25.
            cmbEpicsLogLevel_.Location = new System.Drawing.Point(1, 1);
            panelEpicsLogLevel_.Size = new System.Drawing.Size(cmbEpicsLogLevel_.Size.Width + 2, cmbEpicsLogLevel_.Size.Height + 2);
        }

        /// <summary>
        /// Process changing minimum durations
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void chkMinDurations_Click(object sender, EventArgs e)
        {
            // By the time Click is raised the box has already toggled, so Checked holds the new
            // value. A command is issued on every click without comparing against the model.
            bool enabled = chkMinDurations_.Checked;
            ChangeUsingMinDurationsCommand command = new ChangeUsingMinDurationsCommand(this.SignalControl, enabled);
            this.CommandProcessor.AddCommand(this, command);
            OnItemChanged(new ItemEventArgs(SignalControl));
        }
    }
}
