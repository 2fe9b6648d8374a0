using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Grid of the BALANCE interstages of a stage program: one row per BALANCE interstage, the interstage
    /// (column 3), its earliest, original and latest start in seconds and the notes. BALANCE interstages are
    /// added and removed; columns and all entries can be reset to their default values, and all entries
    /// with the interstages taken from the fixed-time program.
    /// </summary>
    public class BalanceInterstageParametersDataGridView : EpicsBalanceParametersGridView<BalanceInterstageParameter>
    {
        private const int interstageColumn = 3;
        private const int originalStartColumn = 5;
        private const string resetFromFixedTimeMenuId = "ResetTableFromFixedTime";

        /// <summary>
        /// Creates the grid with the context menu entry that resets all entries and takes the interstages
        /// from the fixed-time program.
        /// </summary>
        public BalanceInterstageParametersDataGridView()
        {
            AddContextMenu(resetFromFixedTimeMenuId, "Reset all to default values, interstages from the fixed-time program",
                ContextMenuResetFromFixedTime_Click, false, false);
        }

        /// <summary>
        /// Adds the combo-box column of the interstage of a BALANCE interstage (the interstage's id).
        /// </summary>
        /// <param name="interstages">The interstages to choose from.</param>
        public void AddInterstageColumn(ICollection<BaseObject> interstages)
        {
            DataGridViewComboBoxColumn column = new DataGridViewComboBoxColumn();
            column.CellTemplate = new DataSourceComboBoxCell();
            AddComboBoxColumn("interstage", "Interstage", Translator.DoBalanceTranslation("Interstage"), 20, column, interstages, typeof(int));
        }

        /// <summary>
        /// Validates the BALANCE interstages of the grid and sets the error text of their rows.
        /// </summary>
        /// <returns>True if all BALANCE interstages are valid.</returns>
        public bool ValidateBalanceInterstageParametersGrid()
        {
            return ValidateParameterRows(delegate(BalanceInterstageParameter parameter, out string errorText, out List<int> columnIndices)
            {
                return parameter.Validate(out errorText, out columnIndices);
            });
        }

        /// <summary>
        /// The interstage column is no parameter with a default value.
        /// </summary>
        protected override bool IsResettableColumn(int columnIndex)
        {
            return columnIndex != interstageColumn && base.IsResettableColumn(columnIndex);
        }

        /// <summary>
        /// Refuses an interstage that is a BALANCE interstage of another row, and an original start another
        /// BALANCE interstage has (the program keeps its BALANCE interstages by original start).
        /// </summary>
        protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e)
        {
            base.OnCellValidating(e);

            DataGridViewRow row = Rows[e.RowIndex];
            DataGridViewCell cell = row.Cells[e.ColumnIndex];
            if (e.Cancel || !cell.IsInEditMode)
            {
                return;
            }

            if (e.ColumnIndex == interstageColumn)
            {
                // Mono passes the parsed value (the interstage's id), .NET the text shown
                object value = (e.FormattedValue is int) ? e.FormattedValue : cell.ParseFormattedValue(e.FormattedValue, cell.InheritedStyle, null, null);
                if (value is int && IsUsedByOtherRow(row, delegate(BalanceInterstageParameter other) { return other.Id == (int)value; }))
                {
                    e.Cancel = true;
                    row.ErrorText = Translator.DoBalanceTranslation("The interstage is a BALANCE interstage already.");
                }
            }
            else if (e.ColumnIndex == originalStartColumn)
            {
                int originalStart = Int32.Parse(Convert.ToString(e.FormattedValue)) * Configuration.MillisecondsPerSecond;
                if (IsUsedByOtherRow(row, delegate(BalanceInterstageParameter other) { return other.OriginalInterstageStart == originalStart; }))
                {
                    e.Cancel = true;
                    row.ErrorText = Translator.DoBalanceTranslation("Another BALANCE interstage starts at this original start.");
                }
            }
        }

        private bool IsUsedByOtherRow(DataGridViewRow row, Predicate<BalanceInterstageParameter> match)
        {
            BalanceInterstageParameter parameter = row.Cells[0].Value as BalanceInterstageParameter;
            foreach (DataGridViewRow otherRow in Rows)
            {
                BalanceInterstageParameter other = otherRow.Cells[0].Value as BalanceInterstageParameter;
                if (otherRow != row && other != null && other != parameter && match(other))
                {
                    return true;
                }
            }
            return false;
        }

        private void ContextMenuResetFromFixedTime_Click(object sender, ObjectIndexEventArgs e)
        {
            OnResetTable(-2);
        }
    }
}
