using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    [TypeRelatedView(typeof(DailySignalProgramList)), RequiredPackage(PackageType.Full | PackageType.Epics)]
    public partial class EditDailySignalProgramListView : CommonView
    {
        private bool isInitializing_ = false;
        private DailySignalProgramList currentItem_;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditDailySignalProgramListView"/> class.
        /// </summary>
        public EditDailySignalProgramListView()
        {
            InitializeComponent();
            // This stretches the notes box to the bottom of the split container. With the designer
            // sizes the height is 602 - 23 = 579.
            txtNotes_.Height = splitContainer_.Height - txtNotes_.Top;
        }

        /// <summary>
        /// Initializes the view with the specified signal control, configuration and user configuration.
        /// </summary>
        /// <param name="signalControl">The signal control.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="userConfiguration">The user configuration.</param>
        /// <param name="commandProcessor">The command processor.</param>
        public override void Initialize(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, CommandProcessor commandProcessor)
        {
            base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);
            dataDailySignalProgramListItems_.RowHeadersWidth = userConfiguration.GetScaledWidth(41f);     // 32 * 1,28
            dataDailySignalProgramListItems_.ColumnHeadersHeight = userConfiguration.GetScaledHeight(25f); // 20 * 1,25
        }

        /// <summary>
        /// Notifies the view that the control has switched to it.
        /// </summary>
        /// <param name="id">The id of the element to which the control will be switched.</param>
        public override void EnterView(int id)
        {
            base.EnterView(id);
            // The previous flag value is saved and restored instead of cleared, so a call made
            // while already initializing keeps suppressing the Validated handlers.
            bool saveIsInitializing = isInitializing_;
            isInitializing_ = true;
            currentItem_ = this.SignalControl.GetDailySignalProgramList(id);
            if (currentItem_ == null)
            {
                // With no list for this id, the view is disabled and no grid handlers are
                // subscribed.
                this.Enabled = false;
            }
            else
            {
                currentItem_.Validate(SignalControl, Configuration);
                this.Enabled = true;
                // The handlers are added on every entry and removed again in LeaveView. Both must
                // stay paired, or each grid event would add its command more than once.
                InitializeDailySignalProgramListViewDataGrid();
                FillDailySignalProgramListViewDataGrid();
                txtName_.Text = currentItem_.Name;
                txtNotes_.Text = currentItem_.Notes;
            }
            isInitializing_ = saveIsInitializing;
        }

        /// <summary>
        /// Notifies the view that the control will switch to another view and asks if the view can be left.
        ///</summary> 
        /// <param name="saveConfiguration">A value indicating whether the configuration is to be saved after changes made to it.</param>
        public override void LeaveView(bool saveConfiguration)
        {
            base.LeaveView(saveConfiguration);
            bool saveIsInitializing = isInitializing_;
            isInitializing_ = true;

            // Cleared while the flag is set so txtName_Validated does not turn this into a rename
            // command. The notes text is left as it is.
            txtName_.Text = String.Empty;
            isInitializing_ = saveIsInitializing;

            dataDailySignalProgramListItems_.Reset();
            // Removing with a new delegate works because delegates compare equal when they have
            // the same target and method.
            dataDailySignalProgramListItems_.CreatingDailySignalProgramItem -= new CreateDailySignalProgramItemEventHandler(dataDailySignalProgramListItems_CreatingDailySignalProgramItem);
            dataDailySignalProgramListItems_.DailySignalProgramItemRemoved -= new DailySignalProgramItemEventHandler(dataDailySignalProgramListItems_DailySignalProgramItemRemoved);
            dataDailySignalProgramListItems_.DailySignalProgramItemHasChanged -= new DailySignalProgramItemEventHandler(dataDailySignalProgramListItems_DailySignalProgramItemHasChanged);
            dataDailySignalProgramListItems_.ValidatingDailySignalProgramItemTime -= new DailySignalProgramItemTimeValidatingEventHandler(dataDailySignalProgramListItems_DailySignalProgramItemTimevalidating);
        }

        /// <summary>
        /// Get the items which are to be added in the toolbar.
        /// </summary>
        /// <returns>A Collection of toolbar items to be added.</returns>
        public override ICollection<ToolStripItem> GetAdditionalToolbarItems()
        {
            return dataDailySignalProgramListItems_.GetAdditionalToolbarItems();
        }

		/// <summary>
		/// Translates all texts in the view.
		/// </summary>
		public override void TranslateView()
		{
			base.TranslateView();
			lblName_.Text = Translate("Name") + ":";
			lblNotes_.Text = Translate("Notes") + ":";
            dataDailySignalProgramListItems_.Translate();
		}

        /// <summary>
        /// Initializes the Daily signal program list datagrid view.
        /// </summary>
        private void InitializeDailySignalProgramListViewDataGrid()
        {
            dataDailySignalProgramListItems_.CreatingDailySignalProgramItem += new CreateDailySignalProgramItemEventHandler(dataDailySignalProgramListItems_CreatingDailySignalProgramItem);
            dataDailySignalProgramListItems_.DailySignalProgramItemRemoved += new DailySignalProgramItemEventHandler(dataDailySignalProgramListItems_DailySignalProgramItemRemoved);
            dataDailySignalProgramListItems_.DailySignalProgramItemHasChanged += new DailySignalProgramItemEventHandler(dataDailySignalProgramListItems_DailySignalProgramItemHasChanged);
            dataDailySignalProgramListItems_.ValidatingDailySignalProgramItemTime += new DailySignalProgramItemTimeValidatingEventHandler(dataDailySignalProgramListItems_DailySignalProgramItemTimevalidating);
        }

        /// <summary>
        /// Fills the DailySignalProgramListViewDataGrid.
        /// </summary>
        private void FillDailySignalProgramListViewDataGrid()
        {
            dataDailySignalProgramListItems_.SignalPrograms = SignalControl.SignalPrograms;
            foreach (DailySignalProgramListItem item in currentItem_.DailySignalProgramListItems)
            {
                // The column order is item, time, signal program id. The change handler reads the
                // cells by the indices 0, 1 and 2.
                DataRow dataRow = dataDailySignalProgramListItems_.Data.Rows.Add(new object[] { item, item.Time, item.SignalProgramID });
                dataRow.RowError = item.ErrorMessage;
            }
        }

        /// <summary>
        /// Called after the name text box has been validated.
        /// </summary>
        /// <param name="sender">This parameter is not used.</param>
        /// <param name="e">This parameter is not used.</param>
        private void txtName_Validated(object sender, EventArgs e)
        {
            // Validated fires whenever focus leaves the box, so an unchanged text or a
            // programmatic change must not add a command.
            if ((isInitializing_) || (currentItem_ == null) || (txtName_.Text == currentItem_.Name))
            {
                return;
            }
            // Only the name changes; the id and notes are passed with their current values.
            ChangeDailySignalProgramListCommand command = new ChangeDailySignalProgramListCommand(this.SignalControl, currentItem_.Id,
                                                                            currentItem_.Id, txtName_.Text, currentItem_.Notes);
            CommandProcessor.AddCommand(this, command);
            // Only a name change raises ItemChanged; the notes handler does not.
            OnItemChanged(new ItemEventArgs(currentItem_));
        }

        /// <summary>
        /// Called after the notes text box has been validated.
        /// </summary>
        /// <param name="sender">This parameter is not used.</param>
        /// <param name="e">This parameter is not used.</param>
        private void txtNotes_Validated(object sender, EventArgs e)
        {
            if ((isInitializing_) || (currentItem_ == null) || (txtNotes_.Text == currentItem_.Notes))
            {
                return;
            }
            ChangeDailySignalProgramListCommand command = new ChangeDailySignalProgramListCommand(this.SignalControl, currentItem_.Id,
                                                                            currentItem_.Id, currentItem_.Name, txtNotes_.Text);
            CommandProcessor.AddCommand(this, command);
        }

        /// <summary>
        /// Called when a new item is to be created.
        /// </summary>
        /// <param name="sender">This parameter is not used.</param>
        /// <param name="args">The args.</param>
        private void dataDailySignalProgramListItems_CreatingDailySignalProgramItem(object sender, CreateDailySignalProgramItemEventArgs args)
        {
            // A new entry gets the next free time of the list and signal program id 0.
            int newTime = SignalControl.GetDailySignalProgramList(currentItem_.Id).GetNextFreeTime();
            int signalProgramID = 0;
            AddDailySignalProgramListItemCommand command = new AddDailySignalProgramListItemCommand(this.SignalControl, currentItem_.Id, newTime, signalProgramID);
            CommandProcessor.AddCommand(this, command);
            SignalControl.GetDailySignalProgramList(currentItem_.Id);
            // The created item is looked up by the time held on the command.
            args.Object = currentItem_.GetItem(command.Time);
        }

        /// <summary>
        /// An item is to be removed.
        /// </summary>
        /// <param name="sender">This parameter is not used.</param>
        /// <param name="e">The event args</param>
        private void dataDailySignalProgramListItems_DailySignalProgramItemRemoved(object sender, DailySignalProgramItemRowEventArgs e)
        {
            // The entry to remove is identified by its time alone.
            RemoveDailySignalProgramListItemCommand command = new RemoveDailySignalProgramListItemCommand(this.SignalControl, currentItem_.Id, e.Object.Time);
            CommandProcessor.AddCommand(this, command);
        }

        /// <summary>
        /// An item has been changed.
        /// </summary>
        /// <param name="sender">This parameter is not used.</param>
        /// <param name="e"> The event arguments.</param>
        private void dataDailySignalProgramListItems_DailySignalProgramItemHasChanged(object sender, DailySignalProgramItemRowEventArgs e)
        {
            DataGridViewRow currentGridRow = dataDailySignalProgramListItems_.Rows[e.RowIndex];
            // The old time from e.Object identifies the stored item, while the new time and signal
            // program id come from the grid cells, which already hold the edited values.
            int time = (int)currentGridRow.Cells[1].Value;     // e.Object must not be used, not yet changed!
            int signalProgramId = (int)currentGridRow.Cells[2].Value;
            DailySignalProgramListItem newItem = new DailySignalProgramListItem(time, signalProgramId);
            ChangeDailySignalProgramListItemCommand command = new ChangeDailySignalProgramListItemCommand(this.SignalControl, this.currentItem_.Id,
                                          e.Object.Time, newItem);
            CommandProcessor.AddCommand(this, command);
            // Column 0 holds the item object itself. It is replaced by the item now stored under
            // the new time, so later edits and removals on this row use the current time as their
            // key.
            currentGridRow.Cells[0].Value = currentItem_.GetItem(time);
            // The whole list is validated again, because changing one entry can change the error
            // state of the others. Every row error is then refreshed.
            bool itemValidated = currentItem_.Validate(SignalControl, Configuration);
            foreach (DataRow row in dataDailySignalProgramListItems_.Data.Rows)
            {
                DailySignalProgramListItem item = (DailySignalProgramListItem)(row[0]);
                row.RowError = item.ErrorMessage;
            }
            SetValidityOfItem(typeof(DailySignalProgramList), currentItem_.Id, itemValidated);
        }

        /// <summary>
        /// An items time is beeing validated.
        /// </summary>
        /// <param name="sender">This parameter is not used.</param>
        /// <param name="e">The Event Arguments.</param>
        private void dataDailySignalProgramListItems_DailySignalProgramItemTimevalidating(object sender, DailySignalProgramItemTimeValidatingEventArgs e)
        {
            // Rejects a time that is already in the list. Items are found and removed by time, so
            // times must stay unique within one list.
            e.Cancel = currentItem_.ContainsTime(e.Time);
        }
    }
}
