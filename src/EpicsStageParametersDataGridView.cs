using System.Collections.Generic;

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
            StageProgram validatedProgram = null;

            return ValidateParameterRows(delegate(EpicsStageParameter parameter, out string errorText, out List<int> columnIndices)
            {
                if (validatedProgram != parameter.SignalProgram)
                {
                    // as StageProgram.ValidateEpicsStageParameters does before the parameters of a program are validated
                    validatedProgram = parameter.SignalProgram;
                    validatedProgram.BeforeValidatingEpicsStageParameters();
                }

                return parameter.Validate(out errorText, out columnIndices);
            });
        }
    }
}
