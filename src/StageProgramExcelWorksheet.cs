/*
 * Writes one stage-based signal program sheet. It holds the header rows, then a small table of the
 * program's interstages with their starting times, then the program's state table. The formatter
 * gets two positions, the header offset and a row past the interstage list, because that list sits
 * between the header rows and the state table.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    public class StageProgramExcelWorksheet : SignalGroupBasedSignalProgramExcelWorksheet
    {
        public StageProgramExcelWorksheet(string name)
            : base(name)
        {
        }

        public void Create(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration,
            StageProgram stageProgram)
        {
            int row = 1;

            SignalProgramDataTable table = new SignalProgramDataTable(
                configuration, userConfiguration, SignalProgramColumns.VariableStateColumns);
            table.CreateColumns(true);

            table.Fill(signalControl, stageProgram);

            // Removes the column at index 2 after filling, as the interstage sheet does.
            table.Columns.RemoveAt(2);

            CreateWorksheet();

            // The first column is 20 wide, the second 25, and every later column 15.
            float[] cellWidths = new float[table.Columns.Count];
            cellWidths[0] = 20;
            cellWidths[1] = 25;
            for (int i = 2; i < table.Columns.Count; i++)
            {
                cellWidths[i] = 15;
            }

            // 8 when an intergreen matrix row is written and 7 when it is not, matching
            // WriteIntergreenMatrix.
            int offset = stageProgram.Intergreens != 0 ? 8 : 7;

            WriteColumnWidths(cellWidths);

            // The second position grows with the number of interstages. For example, with an
            // intergreen matrix and three interstages it is 8 + 3 + 2 = 13.
            CellFormatter = new SignalProgramCellFormatter(Workbook, offset,
                offset + stageProgram.Interstages.Count + 2);

            WriteSheetDataBegin();

            WriteRowWithTwoColumns(ref row, Translator.Translate("Stage based signal program"), null);
            row++;

            WriteNameAndId(ref row, stageProgram);

            WriteIntergreenMatrix(ref row, signalControl, stageProgram);

            WriteCycleTimeOffsetSwitchPoint(ref row, stageProgram);

            // Skips one row before the interstage header row.
            row++;

            List<object> interstageHeaderRow = new List<object>();
            interstageHeaderRow.Add(Translator.Translate("No"));
            interstageHeaderRow.Add(Translator.Translate("Interstage"));
            interstageHeaderRow.Add(Translator.Translate("Starting time"));
            WriteRow(ref row, interstageHeaderRow);

            foreach (SignalStatePair interstageInfo in stageProgram.Interstages)
            {
                // One list is reused: it is cleared and refilled for each interstage row.
                interstageHeaderRow.Clear();
                // The entry's State is used as the interstage program id. Id, Name and the entry's
                // Time fill the row, and Time is written as stored, without the 0.001 scaling used
                // for the header times.
                InterstageProgram interstage = signalControl.GetInterstageProgram(interstageInfo.State);
                interstageHeaderRow.Add(interstage.Id);
                interstageHeaderRow.Add(interstage.Name);
                interstageHeaderRow.Add(interstageInfo.Time);
                WriteRow(ref row, interstageHeaderRow);
            }

            // The state table starts right after the last interstage row.
            WriteTable(table, ref row);

            WriteSheetDataEnd();

            CloseWorksheet();
        }
    }
}
