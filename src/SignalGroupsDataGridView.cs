/*
 * Validates the SignalGroup objects of a grid in two ways. A cell edit in an int column is
 * rejected unless its text parses as an integer. A whole-grid check runs each group's own
 * validation, puts column header names into its message, and stores the message as the row error.
 * State changes are forwarded to BoolValueHasChanged listeners.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

namespace DRAVOLIA.Vision.Vissig
{
    internal class SignalGroupsDataGridView : ObjectsDataGridView<SignalGroup>, IStateDefinitionDataGrid<StageActivation>
    {
        protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e)
        {
            base.OnCellValidating(e);

            // No need to validate if client cancelled.
            if (e.Cancel) return;

            // Check value type validation.
            DataGridViewColumn column = Columns[e.ColumnIndex];
            DataGridViewRow row = Rows[e.RowIndex];
            // Only int-typed columns are parsed here; other columns keep whatever the base
            // validation decided.
            if (column.ValueType == typeof(int))
            {
                int result;
                string header = column.HeaderText;
                if (!Int32.TryParse(e.FormattedValue.ToString(), out result))
                {
                    e.Cancel = true;
                    row.ErrorText = string.Format(Translator.Translate("{0} must be an integer."), header);
                    return;
                }
            }
        }

        public bool ValidateSignalGroupsGrid(SignalControl signalControl, bool isEpicsMode)
        {
            string errorMessage;
            List<int> errorColumnInfo;

            bool isValid = true;
            foreach (DataRow dataRow in Data.Rows)
            {
                SignalGroup signalGroup = (SignalGroup)dataRow[0];
                if (signalGroup != null)
                {
                    if (!signalGroup.Validate(out errorMessage, out errorColumnInfo, signalControl, isEpicsMode))
                    {
                        isValid = false;
                        // Validate reports the failing columns by index, and their header texts
                        // become the format arguments. For indices [2, 5], {0} becomes the header
                        // of Columns[2] and {1} the header of Columns[5].
                        string[] errorColumnNames = new string[errorColumnInfo.Count];
                        for (int i = 0; i < errorColumnInfo.Count; i ++ )
                        {
                            errorColumnNames[i] = Columns[errorColumnInfo[i]].HeaderText;
                        }

                        errorMessage = string.Format(errorMessage, errorColumnNames);
                    }

                    // This is set for every non-null group, so a row that passes gets whatever
                    // message Validate returned.
                    dataRow.RowError = errorMessage;
                }
            }
            ShowRowErrors(); // Mono shows no DataRow.RowError by itself

            return isValid;
        }

        public bool OnStateChanged(int row, int column, StageActivation newState)
        {
            // Column 0 holds the SignalGroup; any other value there is passed on as null. The
            // method returns true in every case.
            ObjectRowEventArgs<SignalGroup> args = new ObjectRowEventArgs<SignalGroup>(Rows[row].Cells[0].Value as SignalGroup, row);

            //Notify we have changed cell content
            if (BoolValueHasChanged != null)
            {
                BoolValueHasChanged(this, args, column);
            }

            return true;
        }
    }
}
