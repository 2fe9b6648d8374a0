/*
 * Writes one interstage program sheet. The rows hold a title, name and id, the from and to stages,
 * the intergreen matrix row if there is one, and the duration, followed by a table of signal
 * states built by SignalProgramDataTable. The formatter offset is 8 when the intergreen row is
 * written and 7 when it is not, which follows the one extra header row.
 */
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    public class InterstageProgramExcelWorksheet : SignalGroupBasedSignalProgramExcelWorksheet
    {
        public InterstageProgramExcelWorksheet(string name)
            : base(name)
        {
        }

        public void Create(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration,
            InterstageProgram interstageProgram)
        {
            int row = 1;

            // Only the variable-state columns are requested, and the table is fully built before
            // any sheet output starts.
            SignalProgramDataTable table = new SignalProgramDataTable(
                configuration, userConfiguration, SignalProgramColumns.VariableStateColumns);
            table.CreateColumns(true);
            table.Fill(signalControl, interstageProgram);

            // Removes the column at index 2 after filling; widths and formats below are based on
            // the reduced column count.
            table.Columns.RemoveAt(2);

            CreateWorksheet();

            // The first column is 20 wide, the second 25, and all the others 15.
            float[] cellWidths = new float[table.Columns.Count];
            cellWidths[0] = 20;
            cellWidths[1] = 25;
            for (int i = 2; i < table.Columns.Count; i++)
            {
                cellWidths[i] = 15;
            }
            WriteColumnWidths(cellWidths);

            CellFormatter = new SignalProgramCellFormatter(Workbook, interstageProgram.Intergreens != 0 ? 8 : 7, 0);

            WriteSheetDataBegin();

            WriteRowWithTwoColumns(ref row, Translator.Translate("Interstage"), null);
            row++;

            WriteNameAndId(ref row, interstageProgram);

            // A stage id of 0 is shown as the translated "unknown" and is not looked up.
            WriteRowWithTwoColumns(
                ref row,
                Translator.Translate("From stage") + ":",
                interstageProgram.FromStage == 0 ? Translator.Translate("unknown") : signalControl.GetStage(interstageProgram.FromStage).ToString());
            WriteRowWithTwoColumns(
                ref row,
                Translator.Translate("To stage") + ":",
                interstageProgram.ToStage == 0 ? Translator.Translate("unknown") : signalControl.GetStage(interstageProgram.ToStage).ToString());

            WriteIntergreenMatrix(ref row, signalControl, interstageProgram);

            // The interstage's CycleTime is shown as its duration, multiplied by 0.001; for
            // example, 5000 becomes 5 in the workbook's number format.
            WriteRowWithTwoColumns(
                ref row,
                Translator.Translate("Duration") + ":",
                (interstageProgram.CycleTime * 0.001).ToString(Workbook.NumberFormat));

            WriteTable(table, ref row);

            WriteSheetDataEnd();

            CloseWorksheet();
        }
    }
}
