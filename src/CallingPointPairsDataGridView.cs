using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Grid of the calling-point pairs: the id, name, notes and forced log-off times (columns 0 to 5), then one
    /// combo-box column per log-in point and one per log-off point; a log point is a detector or a calling
    /// point (the object itself is the cell's value, DBNull for none).
    /// </summary>
    public class CallingPointPairsDataGridView : ObjectsDataGridView<CallingPointPair>
    {
        private const int numberFixColumns = 6;
        private const string addLogInColumnMenuId = "AddLogInColumn";
        private const string addLogOffColumnMenuId = "AddLogOffColumn";
        private const string deleteLogInColumnMenuId = "DeleteLogInColumn";
        private const string deleteLogOffColumnMenuId = "DeleteLogOffColumn";

        /// <summary>
        /// The user asks for one more log-in point column.
        /// </summary>
        public event EventHandler AddLogInColumn;

        /// <summary>
        /// The user asks for one more log-off point column.
        /// </summary>
        public event EventHandler AddLogOffColumn;

        /// <summary>
        /// The user asks to delete the last log-in point column.
        /// </summary>
        public event EventHandler DeleteLogInColumn;

        /// <summary>
        /// The user asks to delete the last log-off point column.
        /// </summary>
        public event EventHandler DeleteLogOffColumn;

        /// <summary>
        /// Creates the grid with the context menu entries for the log-in and log-off point columns.
        /// </summary>
        public CallingPointPairsDataGridView()
        {
            AddContextMenu(addLogInColumnMenuId, "Add log-in point column", ContextMenuAddLogInColumn_Click, false, false);
            AddContextMenu(addLogOffColumnMenuId, "Add log-off point column", ContextMenuAddLogOffColumn_Click, false, false);
            AddContextMenu(deleteLogInColumnMenuId, "Delete log-in point column", ContextMenuDeleteLogInColumn_Click, false, false);
            AddContextMenu(deleteLogOffColumnMenuId, "Delete log-off point column", ContextMenuDeleteLogOffColumn_Click, false, false);
            ContextMenuStrip.Opened += ContextMenuStrip_Opened;
            // the log point columns are removed from the table when the view redraws the grid
            RemoveGridColumnsWithDataColumns(numberFixColumns);
            // a forced log-off time that is no integer is refused
            RefuseNonIntegers();
        }

        /// <summary>
        /// Adds a combo-box column for a log-in point.
        /// </summary>
        /// <param name="number">The number of the log-in point column (from 1 on).</param>
        /// <param name="logPoints">The detectors and calling points to choose from.</param>
        public void AddLogInPointColumn(int number, ICollection<BaseObject> logPoints)
        {
            DataGridViewLogInColumn column = new DataGridViewLogInColumn();
            column.CellTemplate = new DataSourceComboBoxCell();
            AddComboBoxColumn("logInPoint" + number, null, Translator.DoBalanceTranslation("Log-in point") + " " + number, 20,
                column, logPoints, typeof(BaseObject));
        }

        /// <summary>
        /// Adds a combo-box column for a log-off point.
        /// </summary>
        /// <param name="number">The number of the log-off point column (from 1 on).</param>
        /// <param name="logPoints">The detectors and calling points to choose from.</param>
        public void AddLogOffPointColumn(int number, ICollection<BaseObject> logPoints)
        {
            DataGridViewLogOffColumn column = new DataGridViewLogOffColumn();
            column.CellTemplate = new DataSourceComboBoxCell();
            AddComboBoxColumn("logOffPoint" + number, null, Translator.DoBalanceTranslation("Log-off point") + " " + number, 20,
                column, logPoints, typeof(BaseObject));
        }

        /// <summary>
        /// Sets the entries of a log point column: " - " (none) and the detectors and calling points, each
        /// standing for itself.
        /// </summary>
        /// <param name="column">The log point column.</param>
        /// <param name="objects">The detectors and calling points.</param>
        public override void AddComboBoxColumnDataSource(DataGridViewComboBoxColumn column, ICollection<BaseObject> objects)
        {
            DataTable entries = new DataTable();
            entries.Columns.Add(new DataColumn("colId", typeof(BaseObject)));
            entries.Columns.Add(new DataColumn("colName", typeof(String)));
            entries.Rows.Add(new object[] { DBNull.Value, " - " });
            foreach (BaseObject logPoint in objects)
            {
                entries.Rows.Add(new object[] { logPoint, logPoint.ToString() });
            }

            column.DataSource = entries;
            column.ValueMember = "colId";
            column.DisplayMember = "colName";
        }

        /// <summary>
        /// Gets the toolbar items add, duplicate and delete of calling-point pairs.
        /// </summary>
        /// <returns>The toolbar items.</returns>
        public ICollection<ToolStripItem> GetCallingPointPairToolbarItems()
        {
            return GetAdditionalToolbarItems();
        }

        /// <summary>
        /// Validates the calling-point pairs of the grid and sets the error text of their rows.
        /// </summary>
        /// <param name="signalControl">The signal control holding the pairs and the EPICS demands using them.</param>
        /// <returns>True if all calling-point pairs are valid.</returns>
        public bool ValidateCallingPointPairsGrid(SignalControl signalControl)
        {
            bool isValid = true;

            foreach (DataRow dataRow in Data.Rows)
            {
                CallingPointPair callingPointPair = dataRow[0] as CallingPointPair;
                if (callingPointPair == null)
                {
                    continue;
                }

                string errorText;
                List<int> columnIndices;
                if (!callingPointPair.Validate(out errorText, out columnIndices, signalControl))
                {
                    isValid = false;
                }
                if (errorText != null && columnIndices.Count > 0)
                {
                    string[] columnNames = new string[columnIndices.Count];
                    for (int i = 0; i < columnIndices.Count; i++)
                    {
                        columnNames[i] = Columns[columnIndices[i]].HeaderText;
                    }
                    errorText = string.Format(errorText, columnNames);
                }
                dataRow.RowError = errorText;
            }
            ShowRowErrors();

            return isValid;
        }

        /// <summary>
        /// Raises CellValidated for a log point cell once its edit has ended: the view fills the grid anew when the
        /// log points change, which would take the cell out of the grid while it is still being edited (Mono raises
        /// CellValidated within EndEdit, before the combo box is detached from the cell).
        /// </summary>
        protected override void OnCellValidated(DataGridViewCellEventArgs e)
        {
            if (!(CurrentCell is DataGridViewComboBoxCell) || !RaiseCellValidatedAfterEdit(e))
            {
                base.OnCellValidated(e);
            }
        }

        /// <summary>
        /// Tells whether the last column of a kind may be deleted: one column of each kind stays, and a column
        /// holding a log point stays.
        /// </summary>
        private bool CanDeleteLastColumn<TColumn>() where TColumn : DataGridViewColumn
        {
            int count = 0;
            int lastIndex = -1;
            foreach (DataGridViewColumn column in Columns)
            {
                if (column is TColumn)
                {
                    count++;
                    lastIndex = Math.Max(lastIndex, column.Index);
                }
            }
            if (count <= 1)
            {
                return false;
            }

            foreach (DataGridViewRow row in Rows)
            {
                if (row.Cells[lastIndex].Value is BaseObject)
                {
                    return false;
                }
            }
            return true;
        }

        private void ContextMenuStrip_Opened(object sender, EventArgs e)
        {
            ContextMenuStrip.Items["user" + deleteLogInColumnMenuId].Enabled = CanDeleteLastColumn<DataGridViewLogInColumn>();
            ContextMenuStrip.Items["user" + deleteLogOffColumnMenuId].Enabled = CanDeleteLastColumn<DataGridViewLogOffColumn>();
        }

        private void ContextMenuAddLogInColumn_Click(object sender, ObjectIndexEventArgs e)
        {
            if (AddLogInColumn != null)
            {
                AddLogInColumn(this, EventArgs.Empty);
            }
        }

        private void ContextMenuAddLogOffColumn_Click(object sender, ObjectIndexEventArgs e)
        {
            if (AddLogOffColumn != null)
            {
                AddLogOffColumn(this, EventArgs.Empty);
            }
        }

        private void ContextMenuDeleteLogInColumn_Click(object sender, ObjectIndexEventArgs e)
        {
            if (DeleteLogInColumn != null && CanDeleteLastColumn<DataGridViewLogInColumn>())
            {
                DeleteLogInColumn(this, EventArgs.Empty);
            }
        }

        private void ContextMenuDeleteLogOffColumn_Click(object sender, ObjectIndexEventArgs e)
        {
            if (DeleteLogOffColumn != null && CanDeleteLastColumn<DataGridViewLogOffColumn>())
            {
                DeleteLogOffColumn(this, EventArgs.Empty);
            }
        }
    }
}
