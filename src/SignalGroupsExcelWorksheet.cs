/*
 * Writes one row per signal group with the standard columns. In EPICS mode it adds an "Under EPICS
 * control" flag plus three columns per stage program: cyclical flag, minimum red and maximum red.
 * Column widths, column headers and row values are each built by iterating
 * signalControl.StagePrograms(). These loops must see the same programs in the same order, or
 * values will not sit under the right headers.
 */
using System.Collections.Generic;
using System.Data;

namespace DRAVOLIA.Vision.Vissig
{
    public class SignalGroupsExcelWorksheet : StandardTableExcelWorkSheet
    {
        public SignalGroupsExcelWorksheet(string name)
            : base(name)
        {
        }

        public void Create(ICollection<SignalGroup> signalGroups, SignalControl signalControl, bool isEpicsMode)
        {
            CreateWorksheet();
            int nrOfColumns = 3;
            if (isEpicsMode)
            {
                nrOfColumns++;
                // For example, two stage programs give 3 + 1 + 2 × 3 = 10 columns.
                nrOfColumns += signalControl.StagePrograms().Count * 3;
            }
            float[] colWidths = new float[nrOfColumns];
            FillStandardColumnWidths(colWidths);
            if (isEpicsMode)
            {
                colWidths[2] = 50;      // Enlarge for colors
                int currentIndex = 3;
                colWidths[currentIndex++] = 20; // "Under EPICS control"
                foreach (StageProgram stageProgram in signalControl.StagePrograms())
                {
                    for (int i= 0; i < 3; i++)
                    {
                        colWidths[currentIndex++] = 20;
                    }
                }
            }
            WriteColumnWidths(colWidths);
            CellFormatter = new EpicsCellFormatter(Workbook, 1);
            WriteSheetDataBegin();
            DataTable table = GetStandardTable(Name);
            if (isEpicsMode)
            {
                table.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Under EPICS control"), typeof(string)));
                foreach (StageProgram stageProgram in signalControl.StagePrograms())
                {
                    table.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Cyclical in P") + stageProgram.Id.ToString(), typeof(string)));
                    table.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Minimum Red in P") + stageProgram.Id.ToString(), typeof(decimal)));
                    table.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Maximum Red in P") + stageProgram.Id.ToString(), typeof(decimal)));
                }
            }

            // Rows follow the order of the signalGroups argument, not the order within the signal
            // control.
            foreach (SignalGroup signalGroup in signalGroups)
            {
                object[] rowEntries = new object[nrOfColumns];
                FillStandardRowEntries(rowEntries, signalGroup);
                if (isEpicsMode)
                {
                    // Index 3 is the first column after the three standard ones, matching the
                    // width and header order above.
                    int currentIndex = 3;
                    rowEntries[currentIndex++] = GetEpicsBoolString(signalGroup.UnderEpicsControl);
                    foreach (StageProgram stageProgram in signalControl.StagePrograms())
                    {
                        // Each stage program supplies its own parameters for the group, and both
                        // red times are scaled by 0.001.
                        EpicsSignalGroupParameter parameter = stageProgram.GetEpicsSignalGroupParameter(signalGroup.Id);
                        rowEntries[currentIndex++] = GetEpicsBoolString(parameter.Cyclical);
                        rowEntries[currentIndex++] = parameter.EpicsMinRed * (decimal)0.001;
                        rowEntries[currentIndex++] = parameter.EpicsMaxRed * (decimal)0.001;
                    }
                }
                table.Rows.Add(rowEntries);
            }

            WriteStandardTable(table);
            WriteSheetDataEnd();
            CloseWorksheet();
        }
    }
}
