using System.Collections.Generic;
using System.Data;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Grid of the BALANCE signal-group conditions of a stage program: one row per signal group, the minimum,
    /// original and maximum Green time in seconds, the weight and the notes; columns and all entries can be
    /// reset to their default values.
    /// </summary>
    public class BalanceSignalGroupParametersDataGridView : EpicsBalanceParametersGridView<BalanceSignalGroupParameter>
    {
        /// <summary>
        /// Validates the BALANCE signal-group conditions of the grid and sets the error text of their rows.
        /// </summary>
        /// <returns>True if all conditions are valid.</returns>
        public bool ValidateBalanceSignalGroupParametersGrid()
        {
            bool isValid = true;

            foreach (DataRow dataRow in Data.Rows)
            {
                BalanceSignalGroupParameter balanceSignalGroupParameter = dataRow[0] as BalanceSignalGroupParameter;
                if (balanceSignalGroupParameter == null)
                {
                    continue;
                }

                string errorText;
                List<int> columnIndices;
                if (!balanceSignalGroupParameter.Validate(out errorText, out columnIndices))
                {
                    isValid = false;
                }
                SetRowError(dataRow, errorText, columnIndices);
            }
            ShowRowErrors();

            return isValid;
        }
    }
}
