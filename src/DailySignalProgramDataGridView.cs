using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Data grid of the items of a daily signal program list: which signal program runs from which time of day.
    /// The <see cref="Data"/> table holds per row the item, its start time (milliseconds after midnight, shown
    /// as hh:mm:ss) and the id of its signal program (chosen from <see cref="SignalPrograms"/>, 0: none).
    /// Adding, removing and changing an item is left to the handlers of the grid's events.
    /// </summary>
    public class DailySignalProgramDataGridView : ContextMenuDataGridView
    {
        #region Constants

        /// <summary>
        /// Milliseconds of a day: a start time lies in [0, MillisecondsPerDay).
        /// </summary>
        private const int MillisecondsPerDay = 24 * 3600 * Configuration.MillisecondsPerSecond;

        private const int TimeColumn = 1;
        private const int SignalProgramColumn = 2;

        #endregion

        #region Fields

        private DataTable table_ = new DataTable();
        private DataTable signalProgramsTable_ = new DataTable();
        private DataGridViewComboBoxColumn signalProgramGridColumn_;

        private ToolStripButton addElement_;
        private ToolStripButton removeElement_;

        #endregion

        #region Events

        /// <summary>
        /// A new item is to be created: the handler creates it and sets it in the event arguments.
        /// </summary>
        public event CreateDailySignalProgramItemEventHandler CreatingDailySignalProgramItem;

        /// <summary>
        /// The row of an item has been removed: the handler removes the item.
        /// </summary>
        public event DailySignalProgramItemEventHandler DailySignalProgramItemRemoved;

        /// <summary>
        /// The time or the signal program in the row of an item has been changed; the event arguments hold the
        /// item as it was, the row the new values.
        /// </summary>
        public event DailySignalProgramItemEventHandler DailySignalProgramItemHasChanged;

        /// <summary>
        /// A new start time of an item is being validated: the handler cancels if the time may not be used.
        /// </summary>
        public event DailySignalProgramItemTimeValidatingEventHandler ValidatingDailySignalProgramItemTime;

        #endregion

        #region Construction

        /// <summary>
        /// Creates the grid with its columns and its context menu.
        /// </summary>
        public DailySignalProgramDataGridView()
        {
            AutoGenerateColumns = false;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
            MultiSelect = false;

            table_.Columns.Add(new DataColumn("object", typeof(DailySignalProgramListItem)));
            table_.Columns.Add(new DataColumn("time", typeof(Int32)));
            table_.Columns.Add(new DataColumn("signalProgram", typeof(Int32)));

            signalProgramsTable_.Columns.Add(new DataColumn("colId", typeof(Int32)));
            signalProgramsTable_.Columns.Add(new DataColumn("colName", typeof(String)));
            signalProgramsTable_.Rows.Add(new object[] { 0, " - " });

            DataGridViewTextBoxColumn objectGridColumn = new DataGridViewTextBoxColumn();
            objectGridColumn.Name = "object_";
            objectGridColumn.DataPropertyName = "object";
            objectGridColumn.Visible = false;

            DataGridViewTextBoxColumn timeGridColumn = new DataGridViewTextBoxColumn();
            timeGridColumn.CellTemplate = new TimeCell();
            timeGridColumn.Name = "colTime_";
            timeGridColumn.HeaderText = Translator.Translate("Time");
            timeGridColumn.Tag = "Time";
            timeGridColumn.DataPropertyName = "time";
            timeGridColumn.FillWeight = 30;

            signalProgramGridColumn_ = new DataGridViewComboBoxColumn();
            signalProgramGridColumn_.CellTemplate = new SignalProgramCell();
            signalProgramGridColumn_.Name = "colSignalProgram_";
            signalProgramGridColumn_.HeaderText = Translator.Translate("Signal program");
            signalProgramGridColumn_.Tag = "Signal program";
            signalProgramGridColumn_.DataPropertyName = "signalProgram";
            signalProgramGridColumn_.FillWeight = 70;
            signalProgramGridColumn_.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
            signalProgramGridColumn_.FlatStyle = FlatStyle.Flat;
            signalProgramGridColumn_.DataSource = signalProgramsTable_;
            signalProgramGridColumn_.ValueMember = "colId";
            signalProgramGridColumn_.DisplayMember = "colName";

            Columns.AddRange(new DataGridViewColumn[] { objectGridColumn, timeGridColumn, signalProgramGridColumn_ });

            DataSource = table_;

            ContextMenuStrip contextMenu = new ContextMenuStrip();
            ContextMenuStrip = contextMenu;
            InitializeCustomContextMenuEntries();

            ToolStripMenuItem itemAdd = new ToolStripMenuItem(Translator.Translate("Add"), EmilIcons.GetIcon(EmilIconType.Add),
                ContextMenuItem_Clicked, "ctxMenuAdd");
            itemAdd.Tag = new MenuItemTag("Add", false, ContextMenuAdd_Click);
            contextMenu.Items.Add(itemAdd);

            ToolStripMenuItem itemRemove = new ToolStripMenuItem(Translator.Translate("Delete"), EmilIcons.GetIcon(EmilIconType.Remove),
                ContextMenuItem_Clicked, "ctxMenuDelete");
            itemRemove.Tag = new MenuItemTag("Delete", true, ContextMenuDelete_Click);
            contextMenu.Items.Add(itemRemove);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The data shown: per row the item, its start time in milliseconds and the id of its signal program.
        /// </summary>
        public DataTable Data
        {
            get { return table_; }
        }

        /// <summary>
        /// The signal programs to choose from (besides none).
        /// </summary>
        public ICollection<SignalGroupBasedSignalProgram> SignalPrograms
        {
            set
            {
                signalProgramsTable_.Rows.Clear();
                signalProgramsTable_.Rows.Add(new object[] { 0, " - " });
                if (value != null)
                {
                    foreach (SignalGroupBasedSignalProgram signalProgram in value)
                    {
                        signalProgramsTable_.Rows.Add(new object[] { signalProgram.Id, signalProgram.ToString() });
                    }
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the toolbar items of the grid: add and delete an item.
        /// </summary>
        /// <returns>The toolbar items.</returns>
        public ICollection<ToolStripItem> GetAdditionalToolbarItems()
        {
            List<ToolStripItem> items = new List<ToolStripItem>();

            addElement_ = new ToolStripButton(Translator.Translate("Add"), EmilIcons.GetIcon(EmilIconType.Add), ToolBarButton_Clicked);
            addElement_.DisplayStyle = ToolStripItemDisplayStyle.Image;
            addElement_.Tag = new MenuItemTag("Add", false, ContextMenuAdd_Click);
            items.Add(addElement_);

            removeElement_ = new ToolStripButton(Translator.Translate("Delete"), EmilIcons.GetIcon(EmilIconType.Remove), ToolBarButton_Clicked);
            removeElement_.DisplayStyle = ToolStripItemDisplayStyle.Image;
            removeElement_.Tag = new MenuItemTag("Delete", true, ContextMenuDelete_Click);
            items.Add(removeElement_);

            return items;
        }

        /// <summary>
        /// Translates the column headers, the context menu and the toolbar items.
        /// </summary>
        public void Translate()
        {
            TranslateContextMenu(true);
            if (addElement_ != null)
            {
                addElement_.Text = Translator.Translate(((MenuItemTag)addElement_.Tag).OrigMenuItemName);
            }
            if (removeElement_ != null)
            {
                removeElement_.Text = Translator.Translate(((MenuItemTag)removeElement_.Tag).OrigMenuItemName);
            }
            foreach (DataGridViewColumn column in Columns)
            {
                if (column.Tag != null)
                {
                    column.HeaderText = Translator.Translate(column.Tag.ToString());
                }
            }
        }

        /// <summary>
        /// Removes all rows; a pending edit (e.g. a refused time) is discarded.
        /// </summary>
        public void Reset()
        {
            CancelEdit();
            table_.Clear();
        }

        #endregion

        #region Adding and removing items

        private void ToolBarButton_Clicked(object sender, EventArgs e)
        {
            MenuItemTag menuItemTag = ((ToolStripItem)sender).Tag as MenuItemTag;
            DataGridViewRow selectedRow = GetRowOfSelectedCell();
            if (menuItemTag != null && (!menuItemTag.OnlyForSelection || selectedRow != null))
            {
                InvokeMenuItemTagEventHandler(menuItemTag, sender, selectedRow);
            }
        }

        private void ContextMenuAdd_Click(object sender, ObjectIndexEventArgs e)
        {
            CreateDailySignalProgramItemEventArgs args = new CreateDailySignalProgramItemEventArgs();
            OnCreatingDailySignalProgramItem(args);
            DailySignalProgramListItem item = args.Object;
            if (item == null)
            {
                return;
            }

            table_.Rows.Add(new object[] { item, item.Time, item.SignalProgramID });
            foreach (DataGridViewRow row in Rows)
            {
                if (row.Cells[0].Value == item)
                {
                    try
                    {
                        CurrentCell = row.Cells[TimeColumn];
                        row.Selected = true;
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    break;
                }
            }
        }

        private void ContextMenuDelete_Click(object sender, ObjectIndexEventArgs e)
        {
            if (e.Id < 0)
            {
                return;
            }
            DataGridViewRow row = Rows[e.Id];
            DailySignalProgramListItem item = row.Cells[0].Value as DailySignalProgramListItem;
            RemoveRow(row);
            if (item != null)
            {
                OnDailySignalProgramItemRemoved(new DailySignalProgramItemRowEventArgs(item, -1));
            }
        }

        #endregion

        #region Cell validation

        /// <summary>
        /// Refuses a malformed start time, one outside the day and one the handlers of
        /// <see cref="ValidatingDailySignalProgramItemTime"/> refuse (e.g. the time of another item).
        /// </summary>
        protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e)
        {
            if (e.ColumnIndex == TimeColumn && e.RowIndex >= 0)
            {
                DataGridViewRow row = Rows[e.RowIndex];
                row.ErrorText = null;
                int time;
                if (e.FormattedValue is int)
                {
                    // under Mono the edited value is parsed before it is validated
                    time = (int)e.FormattedValue;
                }
                else if (!TryParseTime(Convert.ToString(e.FormattedValue), out time))
                {
                    time = -1;
                }
                if (!IsTimeOfDay(time))
                {
                    e.Cancel = true;
                    row.ErrorText = Translator.Translate("The time should be a time of day (hh:mm:ss) from 00:00:00 to 23:59:59.");
                    return;
                }
                DailySignalProgramListItem item = row.Cells[0].Value as DailySignalProgramListItem;
                if (item == null || item.Time != time)
                {
                    DailySignalProgramItemTimeValidatingEventArgs args = new DailySignalProgramItemTimeValidatingEventArgs(time);
                    OnValidatingDailySignalProgramItemTime(args);
                    if (args.Cancel)
                    {
                        e.Cancel = true;
                        row.ErrorText = Translator.Translate("The time should be unique in the daily signal program list.");
                        return;
                    }
                }
            }
            base.OnCellValidating(e);
        }

        /// <summary>
        /// Raises <see cref="DailySignalProgramItemHasChanged"/> if the time or the signal program in the row
        /// differs from the item.
        /// </summary>
        protected override void OnCellValidated(DataGridViewCellEventArgs e)
        {
            // the base stores the edited value first (Mono stores it only after CellValidated)
            base.OnCellValidated(e);
            if (e.RowIndex < 0 || e.RowIndex >= Rows.Count)
            {
                return;
            }

            DataGridViewRow row = Rows[e.RowIndex];
            DailySignalProgramListItem item = row.Cells[0].Value as DailySignalProgramListItem;
            if (item == null || !(row.Cells[TimeColumn].Value is int) || !(row.Cells[SignalProgramColumn].Value is int))
            {
                return;
            }
            if ((int)row.Cells[TimeColumn].Value != item.Time || (int)row.Cells[SignalProgramColumn].Value != item.SignalProgramID)
            {
                OnDailySignalProgramItemHasChanged(new DailySignalProgramItemRowEventArgs(item, e.RowIndex));
            }
        }

        #endregion

        #region Event raising

        /// <summary>
        /// Raises <see cref="CreatingDailySignalProgramItem"/>.
        /// </summary>
        protected virtual void OnCreatingDailySignalProgramItem(CreateDailySignalProgramItemEventArgs args)
        {
            if (CreatingDailySignalProgramItem != null)
            {
                CreatingDailySignalProgramItem(this, args);
            }
        }

        /// <summary>
        /// Raises <see cref="DailySignalProgramItemRemoved"/>.
        /// </summary>
        protected virtual void OnDailySignalProgramItemRemoved(DailySignalProgramItemRowEventArgs args)
        {
            if (DailySignalProgramItemRemoved != null)
            {
                DailySignalProgramItemRemoved(this, args);
            }
        }

        /// <summary>
        /// Raises <see cref="DailySignalProgramItemHasChanged"/>.
        /// </summary>
        protected virtual void OnDailySignalProgramItemHasChanged(DailySignalProgramItemRowEventArgs args)
        {
            if (DailySignalProgramItemHasChanged != null)
            {
                DailySignalProgramItemHasChanged(this, args);
            }
        }

        /// <summary>
        /// Raises <see cref="ValidatingDailySignalProgramItemTime"/>.
        /// </summary>
        protected virtual void OnValidatingDailySignalProgramItemTime(DailySignalProgramItemTimeValidatingEventArgs args)
        {
            if (ValidatingDailySignalProgramItemTime != null)
            {
                ValidatingDailySignalProgramItemTime(this, args);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Reads a time of day given as hh:mm[:ss] into milliseconds after midnight.
        /// </summary>
        /// <returns>False if the text is no time of day.</returns>
        private static bool TryParseTime(string text, out int time)
        {
            time = 0;
            TimeSpan timeSpan;
            if (text == null || !TimeSpan.TryParse(text.Trim(), out timeSpan) ||
                timeSpan < TimeSpan.Zero || MillisecondsPerDay <= timeSpan.TotalMilliseconds)
            {
                return false;
            }
            time = (int)timeSpan.TotalMilliseconds;
            return true;
        }

        /// <summary>
        /// Whether a time in milliseconds lies within a day.
        /// </summary>
        private static bool IsTimeOfDay(int time)
        {
            return 0 <= time && time < MillisecondsPerDay;
        }

        /// <summary>
        /// A cell of the signal program column: shows the signal program of the id and reads the signal program
        /// chosen (its text) into its id (under Mono the combo box cell maps neither).
        /// </summary>
        private class SignalProgramCell : DataGridViewComboBoxCell
        {
            protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
                TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
            {
                DailySignalProgramDataGridView grid = DataGridView as DailySignalProgramDataGridView;
                if (grid != null && value is int)
                {
                    foreach (DataRow row in grid.signalProgramsTable_.Rows)
                    {
                        if ((int)row["colId"] == (int)value)
                        {
                            return row["colName"];
                        }
                    }
                }
                return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
            }

            public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle,
                TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
            {
                DailySignalProgramDataGridView grid = DataGridView as DailySignalProgramDataGridView;
                if (grid != null && formattedValue is string)
                {
                    foreach (DataRow row in grid.signalProgramsTable_.Rows)
                    {
                        if ((string)row["colName"] == (string)formattedValue)
                        {
                            return row["colId"];
                        }
                    }
                }
                return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
            }
        }

        /// <summary>
        /// A cell of the time column: shows the start time as hh:mm:ss and reads hh:mm[:ss] into milliseconds.
        /// </summary>
        private class TimeCell : DataGridViewTextBoxCell
        {
            protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
                TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
            {
                if (value is int)
                {
                    return new DailySignalProgramListItem((int)value, 0).TimeString;
                }
                return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
            }

            public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle,
                TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
            {
                int time;
                if (formattedValue is string)
                {
                    // text that is no time of day stays text: the validation refuses it
                    return TryParseTime((string)formattedValue, out time) ? (object)time : formattedValue;
                }
                return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
            }
        }

        #endregion
    }
}
