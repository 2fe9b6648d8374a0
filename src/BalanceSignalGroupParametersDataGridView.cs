using System.Collections.Generic;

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
            return ValidateParameterRows(delegate(BalanceSignalGroupParameter parameter, out string errorText, out List<int> columnIndices)
            {
                return parameter.Validate(out errorText, out columnIndices);
            });
        }
    }
}
