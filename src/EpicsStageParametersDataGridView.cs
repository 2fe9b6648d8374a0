using System.Collections.Generic;
using System.Data;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Grid of the EPICS stage parameters of a stage program: one row per stage, the parameters in
    /// seconds (columns 3 to 10) and the notes; columns and all entries can be reset to their default values.
    /// </summary>
    public class EpicsStageParametersDataGridView : EpicsBalanceParametersGridView<EpicsStageParameter>
    {
        /// <summary>
        /// Validates the EPICS stage parameters of the grid and sets the error text of their rows.
        /// The EPICS cycles of the program must have been calculated.
        /// </summary>
        /// <returns>True if all parameters are valid.</returns>
        public bool ValidateEpicsStageParametersGrid()
        {
            bool isValid = true;
            StageProgram validatedProgram = null;

            foreach (DataRow dataRow in Data.Rows)
            {
                EpicsStageParameter epicsStageParameter = dataRow[0] as EpicsStageParameter;
                if (epicsStageParameter == null)
                {
                    continue;
                }

                if (validatedProgram != epicsStageParameter.SignalProgram)
                {
                    // as StageProgram.ValidateEpicsStageParameters does before the parameters of a program are validated
                    validatedProgram = epicsStageParameter.SignalProgram;
                    validatedProgram.BeforeValidatingEpicsStageParameters();
                }

                string errorText;
                List<int> columnIndices;
                if (!epicsStageParameter.Validate(out errorText, out columnIndices))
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
