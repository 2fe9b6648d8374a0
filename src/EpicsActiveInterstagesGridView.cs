using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Grid of the interstages of the signal control with the column telling whether EPICS may activate each
    /// in a stage program; a click on an activation cell switches it (<see cref="ObjectsDataGridView{T}.BoolValueHasChanged"/>).
    /// Interstages are neither added nor removed here.
    /// </summary>
    public class EpicsActiveInterstagesGridView : ObjectsDataGridView<InterstageProgram>, IStateDefinitionDataGrid<StageActivation>
    {
        /// <summary>
        /// Creates the grid.
        /// </summary>
        public EpicsActiveInterstagesGridView()
        {
            // The rows mirror the interstages of the control, so only the activation cells are
            // editable.
            AllowCreatingObjects = false;
            AllowDuplicatingObjects = false;
            AllowEditingObjects = false;
            AllowRemovingObjects = false;
        }

        /// <summary>
        /// Validates the interstage activations of a stage program and sets the error text of the rows: an active
        /// interstage must lead to a stage EPICS can leave; while BALANCE is respected a BALANCE interstage must be
        /// active; the errors of the program as a whole stand on the first row.
        /// </summary>
        /// <param name="program">The stage program.</param>
        /// <param name="signalControl">The signal control.</param>
        /// <returns>True if the activations are valid.</returns>
        public bool ValidateEpicsActiveInterstagesGrid(StageProgram program, SignalControl signalControl)
        {
            string programErrorText;
            // The program-wide result comes first and the row checks can only lower it. Every row
            // still gets its error text after an earlier failure.
            bool isValid = program.ValidateEpicsActiveInterstages(signalControl, out programErrorText);

            foreach (DataRow dataRow in Data.Rows)
            {
                // Rows whose first cell holds no InterstageProgram are skipped and keep any error
                // text they already had.
                InterstageProgram interstageProgram = dataRow[0] as InterstageProgram;
                if (interstageProgram == null)
                {
                    continue;
                }

                // Reset for each row, so a row that is now valid gets a null RowError and loses an
                // old message.
                string errorText = null;
                if (program.GetInterstageActivation(interstageProgram.Id))
                {
                    if (!program.ValidateActiveInterstage(interstageProgram.Id, signalControl, out errorText))
                    {
                        isValid = false;
                    }
                }
                else if (program.BalanceToBeRespected && program.GetBalanceInterstageParameter(interstageProgram.Id) != null)
                {
                    // Only inactive interstages reach this check. An active BALANCE interstage is
                    // judged by ValidateActiveInterstage above.
                    interstageProgram.AddErrorLine(Translator.DoBalanceTranslation("A BALANCE interstage must be active while BALANCE is respected."), ref errorText);
                    isValid = false;
                }
                dataRow.RowError = errorText;
            }

            if (programErrorText != null && Data.Rows.Count > 0)
            {
                // Program errors are put before the first row's own text. With no rows they are
                // not shown, although isValid still reflects them.
                Data.Rows[0].RowError = programErrorText + Data.Rows[0].RowError;
            }
            ShowRowErrors();

            return isValid;
        }

        /// <summary>
        /// An activation cell has been switched: tells the view (<see cref="ObjectsDataGridView{T}.BoolValueHasChanged"/>).
        /// </summary>
        public bool OnStateChanged(int row, int column, StageActivation newState)
        {
            // Cell 0 holds the interstage object. The row index travels with it so the handler can
            // find the row. The method always returns true.
            ObjectRowEventArgs<InterstageProgram> args = new ObjectRowEventArgs<InterstageProgram>(Rows[row].Cells[0].Value as InterstageProgram, row);
            if (BoolValueHasChanged != null)
            {
                BoolValueHasChanged(this, args, column);
            }
            return true;
        }
    }
}
