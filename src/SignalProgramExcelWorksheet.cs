/*
 * Writes one signal program sheet. The rows hold a title, name and id, the intergreen matrix row
 * if there is one, and the cycle time, offset and switching time, followed by the program's state
 * table. Like the other program sheets, it builds the table fully before it starts writing the
 * sheet.
 */
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    public class SignalProgramExcelWorksheet : SignalGroupBasedSignalProgramExcelWorksheet
    {
        public SignalProgramExcelWorksheet(string name)
            : base(name)
        {
        }

        public void Create(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration,
            SignalProgram signalProgram)
        {
            int row = 1;

            // Combines four column-group flags: state sequence, fixed states, variable states and
            // second green times.
            SignalProgramDataTable table = new SignalProgramDataTable(
                configuration, userConfiguration,
                SignalProgramColumns.SignalStateSequenceColumn
                | SignalProgramColumns.FixedStateColumns
                | SignalProgramColumns.VariableStateColumns
                | SignalProgramColumns.SecondGreenTimeColumns);
            table.CreateColumns(true);
            table.Fill(signalControl, signalProgram);

            // This sheet removes the column at index 3 after filling, where the stage and
            // interstage sheets remove index 2. The three wide columns are therefore 0 to 2.
            table.Columns.RemoveAt(3);

            CreateWorksheet();

            // Columns 0 to 2 get widths 20, 25 and 25, and every later column gets 15.
            float[] cellWidths = new float[table.Columns.Count];
            cellWidths[0] = 20;
            cellWidths[1] = 25;
            cellWidths[2] = 25;
            for (int i = 3; i < table.Columns.Count; i++)
            {
                cellWidths[i] = 15;
            }
            WriteColumnWidths(cellWidths);

            // Offset 8 with an intergreen matrix and 7 without, because WriteIntergreenMatrix
            // writes its row only when Intergreens is non-zero.
            CellFormatter = new SignalProgramCellFormatter(Workbook, signalProgram.Intergreens != 0 ? 8 : 7, 0);

            WriteSheetDataBegin();

            WriteRowWithTwoColumns(ref row, Translator.Translate("Signal program"), null);
            row++;

            WriteNameAndId(ref row, signalProgram);

            WriteIntergreenMatrix(ref row, signalControl, signalProgram);

            WriteCycleTimeOffsetSwitchPoint(ref row, signalProgram);

            WriteTable(table, ref row);

            WriteSheetDataEnd();

            CloseWorksheet();
        }
    }
}
