using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Base of the grids of the EPICS and BALANCE parameters of a stage program: an objects grid whose
    /// entries the user may reset to their default values.
    /// </summary>
    public class EpicsBalanceParametersGridView<T> : ObjectsDataGridView<T>
        where T : BaseObject
    {
        private const string resetColumnMenuId = "ResetColumn";
        private const string resetTableMenuId = "ResetTable";

        // the column of the last right click, on which the context menu opens; -1: none
        private int menuColumnIndex_ = -1;

        /// <summary>
        /// Creates the grid with the context menu entries that reset a column or all entries.
        /// </summary>
        public EpicsBalanceParametersGridView()
        {
            AddContextMenu(resetColumnMenuId, "Reset column to default values", ContextMenuResetColumn_Click, false, false);
            AddContextMenu(resetTableMenuId, "Reset all to default values", ContextMenuResetTable_Click, false, false);
            ContextMenuStrip.Opened += ContextMenuStrip_Opened;
        }

        /// <summary>
        /// The user asks to reset the entries of one column (its index) or all entries (a negative index)
        /// to their default values.
        /// </summary>
        public event ResetTableEventHandler ResetTable;

        /// <summary>
        /// Raises <see cref="ResetTable"/>.
        /// </summary>
        /// <param name="columnIndex">The index of the column to reset; negative for all entries.</param>
        protected virtual void OnResetTable(int columnIndex)
        {
            if (ResetTable != null)
            {
                ResetTable(this, EventArgs.Empty, columnIndex);
            }
        }

        /// <summary>
        /// Tells whether the entries of a column can be reset to their default values: an editable parameter
        /// column (not the id, the name or the notes).
        /// </summary>
        /// <param name="columnIndex">The index of the column.</param>
        /// <returns>True if the column can be reset.</returns>
        protected virtual bool IsResettableColumn(int columnIndex)
        {
            if (columnIndex < 3 || columnIndex >= Columns.Count)
            {
                return false;
            }
            DataGridViewColumn column = Columns[columnIndex];
            return column.Visible && !column.ReadOnly && column.DataPropertyName != "notes";
        }

        /// <summary>
        /// Validates the parameter of a row (the Validate method of the parameter classes).
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="errorText">The error lines; each line starts with a placeholder for its column.</param>
        /// <param name="columnIndices">The column of each error line.</param>
        /// <returns>True, if the parameter is valid.</returns>
        protected delegate bool ParameterValidation(T parameter, out string errorText, out List<int> columnIndices);

        /// <summary>
        /// Validates the parameters of the grid and sets the error text of their rows.
        /// </summary>
        /// <param name="validate">Validates the parameter of a row.</param>
        /// <returns>True if all parameters are valid.</returns>
        protected bool ValidateParameterRows(ParameterValidation validate)
        {
            bool isValid = true;

            foreach (DataRow dataRow in Data.Rows)
            {
                T parameter = dataRow[0] as T;
                if (parameter == null)
                {
                    continue;
                }

                string errorText;
                List<int> columnIndices;
                if (!validate(parameter, out errorText, out columnIndices))
                {
                    isValid = false;
                }
                SetRowError(dataRow, errorText, columnIndices);
            }
            ShowRowErrors();

            return isValid;
        }

        /// <summary>
        /// Sets the error text of a data row from the result of a parameter's validation: each error line
        /// starts with a placeholder for its column, which is replaced by the column's header text.
        /// </summary>
        /// <param name="dataRow">The data row of the parameter.</param>
        /// <param name="errorText">The error lines, or null.</param>
        /// <param name="columnIndices">The column of each placeholder.</param>
        private void SetRowError(DataRow dataRow, string errorText, List<int> columnIndices)
        {
            if (errorText != null && columnIndices != null && columnIndices.Count > 0)
            {
                string[] columnNames = new string[columnIndices.Count];
                for (int i = 0; i < columnIndices.Count; i++)
                {
                    columnNames[i] = columnIndices[i] < Columns.Count ? Columns[columnIndices[i]].HeaderText : string.Empty;
                }
                errorText = string.Format(errorText, columnNames);
            }
            dataRow.RowError = errorText;
        }

        /// <summary>
        /// Refuses a text that is no number in a column of integers or numbers.
        /// </summary>
        protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e)
        {
            base.OnCellValidating(e);
            if (e.Cancel || !Rows[e.RowIndex].Cells[e.ColumnIndex].IsInEditMode)
            {
                return;
            }

            string errorText = GetNotANumberErrorText(e.ColumnIndex, e.FormattedValue);
            if (errorText != null)
            {
                e.Cancel = true;
                Rows[e.RowIndex].ErrorText = errorText;
            }
        }

        // Mono parses an edited value before CellValidating and reports a text that is no number as a data error: give the validation's message
        protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
        {
            if (e.RowIndex >= 0 && (e.Context & DataGridViewDataErrorContexts.Commit) != 0)
            {
                string errorText = GetNotANumberErrorText(e.ColumnIndex, null);
                if (errorText != null)
                {
                    Rows[e.RowIndex].ErrorText = errorText;
                }
            }
            base.OnDataError(displayErrorDialogIfNoHandler, e);
        }

        /// <summary>
        /// Gets the error text for a value that is no number in a text column of integers or numbers.
        /// </summary>
        /// <param name="columnIndex">The index of the column.</param>
        /// <param name="value">The value entered; null: known to be no number.</param>
        /// <returns>The error text; null if the column takes the value.</returns>
        private string GetNotANumberErrorText(int columnIndex, object value)
        {
            DataGridViewColumn column = Columns[columnIndex];
            if (!(column is DataGridViewTextBoxColumn) || !Data.Columns.Contains(column.DataPropertyName))
            {
                return null;
            }

            Type type = Data.Columns[column.DataPropertyName].DataType;
            string text = Convert.ToString(value);
            int intValue;
            double doubleValue;
            if (type == typeof(int) && (value == null || !Int32.TryParse(text, out intValue)))
            {
                return string.Format(Translator.Translate("{0} must be an integer."), column.HeaderText);
            }
            if (type == typeof(double) && (value == null || !Double.TryParse(text, out doubleValue)))
            {
                return string.Format(Translator.Translate("{0} must be a number."), column.HeaderText);
            }
            return null;
        }

        /// <summary>
        /// Keeps the column a right click opens the context menu on.
        /// </summary>
        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                menuColumnIndex_ = e.ColumnIndex;
            }
            base.OnCellMouseDown(e);
        }

        private void ContextMenuStrip_Opened(object sender, EventArgs e)
        {
            ContextMenuStrip.Items["user" + resetColumnMenuId].Enabled = IsResettableColumn(menuColumnIndex_);
        }

        private void ContextMenuResetColumn_Click(object sender, ObjectIndexEventArgs e)
        {
            if (IsResettableColumn(menuColumnIndex_))
            {
                OnResetTable(menuColumnIndex_);
            }
        }

        private void ContextMenuResetTable_Click(object sender, ObjectIndexEventArgs e)
        {
            OnResetTable(-1);
        }
    }
}
