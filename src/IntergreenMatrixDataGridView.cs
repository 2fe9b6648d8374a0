using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Data grid of an intergreen matrix: one row per clearing and one column per entering signal group
    /// (in the order of <see cref="SignalGroups"/>). A cell holds the intergreen time in milliseconds as int,
    /// -1 if there is none; it shows the time in seconds at the resolution of the <see cref="Configuration"/>
    /// and an empty cell for none.
    /// </summary>
    public class IntergreenMatrixDataGridView : DataGridView
    {
        #region Fields

        private List<SignalGroup> signalGroups_ = new List<SignalGroup>();
        private Configuration configuration_;
        private bool isProcessingKeyUp_;

        #endregion

        #region Construction

        /// <summary>
        /// Creates an empty intergreen matrix grid.
        /// </summary>
        public IntergreenMatrixDataGridView()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToOrderColumns = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The signal groups of the rows (clearing) and columns (entering), in the order shown.
        /// </summary>
        public List<SignalGroup> SignalGroups
        {
            get { return signalGroups_; }
            set { signalGroups_ = value ?? new List<SignalGroup>(); }
        }

        /// <summary>
        /// The configuration whose frequency gives the resolution of the times shown and entered.
        /// </summary>
        public Configuration Configuration
        {
            get { return configuration_; }
            set { configuration_ = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the rows and columns for the <see cref="SignalGroups"/>; every cell without an intergreen time (-1).
        /// </summary>
        public void Initialize()
        {
            Reset();
            foreach (SignalGroup signalGroup in signalGroups_)
            {
                DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
                column.CellTemplate = new IntergreenCell();
                column.HeaderText = signalGroup.Id.ToString();
                column.ToolTipText = signalGroup.ToString();
                column.ValueType = typeof(int);
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
                column.Width = 60;
                Columns.Add(column);
            }
            if (signalGroups_.Count > 0)
            {
                RowCount = signalGroups_.Count;
            }
            for (int i = 0; i < RowCount; i++)
            {
                DataGridViewRow row = Rows[i];
                row.HeaderCell.Value = signalGroups_[i].ToString();
                foreach (DataGridViewCell cell in row.Cells)
                {
                    cell.Value = -1;
                }
                row.Cells[i].Style.BackColor = SystemColors.Control;
            }
        }

        /// <summary>
        /// Removes all rows and columns; a pending edit (e.g. a refused value) is discarded.
        /// </summary>
        public void Reset()
        {
            CancelEdit();
            Rows.Clear();
            Columns.Clear();
        }

        #endregion

        #region Cell validation

        /// <summary>
        /// An empty cell (no intergreen time) is valid; any other input is validated by the handlers
        /// of <see cref="DataGridView.CellValidating"/>.
        /// </summary>
        protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e)
        {
            if (e.FormattedValue == null || e.FormattedValue.ToString().Trim().Length == 0)
            {
                return;
            }
            base.OnCellValidating(e);
        }

        /// <summary>
        /// Commits a valid edited value before the handlers of <see cref="DataGridView.CellValidated"/> read it
        /// (under Mono the value is committed only after CellValidated).
        /// </summary>
        protected override void OnCellValidated(DataGridViewCellEventArgs e)
        {
            ContextMenuDataGridView.StoreEditedValue(this, e);
            base.OnCellValidated(e);
        }

        #endregion

        #region Keys

        /// <summary>
        /// Notes while a released key is processed: it starts no editing (Mono lets it, e.g. the V of Ctrl+V
        /// released after Ctrl).
        /// </summary>
        protected override bool ProcessKeyEventArgs(ref Message m)
        {
            const int WM_KEYUP = 0x0101;
            const int WM_SYSKEYUP = 0x0105;
            isProcessingKeyUp_ = m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYUP;
            try
            {
                return base.ProcessKeyEventArgs(ref m);
            }
            finally
            {
                isProcessingKeyUp_ = false;
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Formats an intergreen time (milliseconds) in seconds; no intergreen time (negative) as empty text.
        /// </summary>
        private string FormatTime(int time)
        {
            if (time < 0)
            {
                return string.Empty;
            }
            string format = configuration_ == null ? "0.###" : configuration_.GetTimeFormat();
            return ((double)time / Configuration.MillisecondsPerSecond).ToString(format);
        }

        /// <summary>
        /// Reads an intergreen time given in seconds into milliseconds, rounded to the frequency; empty text
        /// and -1 give -1 (no intergreen time).
        /// </summary>
        /// <returns>False if the text is no number.</returns>
        private bool TryParseTime(string text, out int time)
        {
            time = -1;
            double seconds;
            text = text == null ? string.Empty : text.Trim();
            if (text.Length == 0)
            {
                return true;
            }
            if (!double.TryParse(text, out seconds))
            {
                return false;
            }
            if (seconds != -1)
            {
                time = (int)Math.Round(seconds * Configuration.MillisecondsPerSecond);
                if (time > 0 && configuration_ != null)
                {
                    time = configuration_.RoundToFrequency(time);
                }
            }
            return true;
        }

        /// <summary>
        /// A cell of the matrix: shows the time in seconds and reads the seconds typed into milliseconds.
        /// </summary>
        private class IntergreenCell : DataGridViewTextBoxCell
        {
            /// <summary>
            /// Neither a key with Ctrl or Alt (e.g. Ctrl+V: paste into the matrix) nor a released key starts editing
            /// (as under .NET; Mono lets them).
            /// </summary>
            public override bool KeyEntersEditMode(KeyEventArgs e)
            {
                IntergreenMatrixDataGridView grid = DataGridView as IntergreenMatrixDataGridView;
                return !e.Control && !e.Alt && (grid == null || !grid.isProcessingKeyUp_) && base.KeyEntersEditMode(e);
            }

            protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
                TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
            {
                IntergreenMatrixDataGridView grid = DataGridView as IntergreenMatrixDataGridView;
                if (grid != null && value is int)
                {
                    return grid.FormatTime((int)value);
                }
                return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
            }

            public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle,
                TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
            {
                IntergreenMatrixDataGridView grid = DataGridView as IntergreenMatrixDataGridView;
                int time;
                if (grid != null && formattedValue is string)
                {
                    // text that is no number stays text: the validation refuses it
                    return grid.TryParseTime((string)formattedValue, out time) ? (object)time : formattedValue;
                }
                return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
            }
        }

        #endregion
    }
}
