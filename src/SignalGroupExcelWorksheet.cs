/*
 * Writes the sheet of one signal group: a title, its name and Id, and a two-column table. The
 * table lists the states of the group's default signal sequence with each state's default length.
 * The sequence and each state's display definition are looked up in the configuration.
 */
using System.Data;

namespace DRAVOLIA.Vision.Vissig
{
    public class SignalGroupExcelWorksheet:StandardTableExcelWorkSheet
    {
        public SignalGroupExcelWorksheet(string name)
            : base(name)
        {
        }

        public void Create(SignalGroup signalGroup, Configuration configuration)
        {
            int nextRow = 1;
            CreateWorksheet();
            int nCols = 2;
            float[] colWidths = new float[nCols];
            colWidths[0] = 20;
            colWidths[1] = 25;
            WriteColumnWidths(colWidths);
            CellFormatter = new EpicsCellFormatter(Workbook, 4);
            WriteSheetDataBegin();

            // 1. Header
            WriteRowWithTwoColumns(ref nextRow, Translator.Translate("Signal group"), null);
            nextRow++;

            // 2. Name+Id
            WriteNameAndId(ref nextRow, signalGroup);

            // 3. Define signal state table
            DataTable table = new DataTable();
            table.Columns.Add(new DataColumn(Translator.Translate("Signal state"), typeof(string)));
            table.Columns.Add(new DataColumn(Translator.Translate("Duration"), typeof(string)));

            // Get signal state sequence
            SignalStateSequence signalStateSequence = configuration.GetSignalStateSequence(signalGroup.DefaultSignalSequence);
            foreach (SignalState signalState in signalStateSequence.SignalStates)
            {
                SignalStateDefinition signalStateDefinition = configuration.GetSignalStateDefinition(signalState.Display);
                object[] rowEntries = new object[nCols];
                rowEntries[0] = Translator.Translate(signalStateDefinition.Name);
                // The length is scaled by 0.001, formatted with the workbook number format and
                // followed by the duration kind in brackets. For example, 3000 for a fixed state
                // gives 3 in that format followed by "(duration)". A state without a fixed
                // duration is labelled as minimum duration instead.
                rowEntries[1] = (signalGroup.GetDefaultSignalStateLength(signalState.Display, signalStateSequence) * 0.001).ToString(Workbook.NumberFormat) + " (";
                rowEntries[1] += signalState.IsFixedDuration ? Translator.Translate("duration") : Translator.Translate("minimum duration");
                rowEntries[1] += ")";
                table.Rows.Add(rowEntries);
            }

            WriteTable(table, ref nextRow);

            WriteSheetDataEnd();
            CloseWorksheet();
        }

    }

}
