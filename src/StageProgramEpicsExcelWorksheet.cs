/*
 * Writes the Epics parameter sheet of one stage program. It holds a title, four program-level
 * label/value rows, a table of per-stage parameters, and a list of the ids of interstages active
 * in the program. An EpicsCellFormatter with offset 5 styles both the block above the table and
 * the table from its header row on.
 */
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    public class StageProgramEpicsExcelWorksheet : StandardTableExcelWorkSheet
    {
        public StageProgramEpicsExcelWorksheet(string name)
            : base(name)
        {
        }

        public void Create(SignalControl signalControl, StageProgram stageProgram)
        {
            int row = 1;

            CreateWorksheet();

            // Eleven columns: the standard leading ones plus eight parameter columns.
            int totalCols = 11;
            float[] cellWidths = new float[totalCols];
            FillStandardColumnWidths(cellWidths);
            // Overrides the standard widths for columns 0 and 2, and columns 3 onward get 20.
            cellWidths[0] = 30;
            cellWidths[2] = 50;
            for (int i = 3; i < totalCols; i++)
            {
                cellWidths[i] = 20;
            }
            WriteColumnWidths(cellWidths);

            // The formatter takes row 5 + 2 = 7 as the table's header row. If each two-column
            // write uses one row, that is the row after the title, the skipped row and the four
            // parameter rows at 3 to 6.
            CellFormatter = new EpicsCellFormatter(Workbook, 5);

            WriteSheetDataBegin();

            // The sheet's own Name is used as its title row.
            base.WriteRowWithTwoColumns(ref row, Name, null);
            row++;

            base.WriteRowWithTwoColumns(ref row,
                Translator.DoBalanceTranslation("BALANCE weight") + ":", stageProgram.WeightBalance);
            
	        base.WriteRowWithTwoColumns(ref row,
                Translator.DoBalanceTranslation("Weight number stops") + ":", stageProgram.WeightStops);
            
	        base.WriteRowWithTwoColumns(ref row,
                Translator.DoBalanceTranslation("Factor Maximum Red PuT") + ":", stageProgram.FactorMaxRedPuT);
            
            // The flag is written as the string from GetEpicsBoolString, not as a raw bool.
            base.WriteRowWithTwoColumns(ref row,
                Translator.DoBalanceTranslation("BALANCE fixed time") + ":",
		        GetEpicsBoolString(stageProgram.BalanceFixedTimeControl));
		
		DataTable stageParameters = GetStandardTable(string.Empty);
            stageParameters.Columns[0].ColumnName = Translator.DoBalanceTranslation("Stage nr");
            stageParameters.Columns[1].ColumnName = Translator.DoBalanceTranslation("Stage name");
            stageParameters.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Earliest start"), typeof(decimal)));
            stageParameters.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Latest end"), typeof(decimal)));
            stageParameters.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Minimum length"), typeof(decimal)));
            stageParameters.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Maximum length"), typeof(decimal)));
            stageParameters.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Preferred start"), typeof(decimal)));
            stageParameters.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Preferred end"), typeof(decimal)));
            stageParameters.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Cost/sec preferred"), typeof(int)));
            stageParameters.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Cost/sec non-preferred"), typeof(int)));

            foreach (EpicsStageParameter parameter in stageProgram.EpicsStageParameters)
            {
                object[] rowData = new object[totalCols];
                FillStandardRowEntries(rowData, parameter);
                int col = 3;
                // Times are converted to decimal and multiplied by 0.001m, so 12500 becomes
                // exactly 12.500 with no binary rounding. The two cost columns are written
                // unscaled.
                rowData[col++] = (decimal)parameter.EarliestStart * 0.001m;
                rowData[col++] = (decimal)parameter.LatestEnd * 0.001m;
                rowData[col++] = (decimal)parameter.MinimumLength * 0.001m;
                rowData[col++] = (decimal)parameter.MaximumLength * 0.001m;
                rowData[col++] = (decimal)parameter.PreferredStart * 0.001m;
                rowData[col++] = (decimal)parameter.PreferredEnd * 0.001m;
                rowData[col++] = parameter.CostPreferred;
                rowData[col++] = parameter.CostNonPreferred;
                stageParameters.Rows.Add(rowData);
            }

            WriteTable(stageParameters, ref row);
            // Skips one row between the table and the active-interstage list.
            row++;

            base.WriteRowWithTwoColumns(ref row,
                Translator.DoBalanceTranslation("Active interstages"), null);

            // Checks every interstage program of the signal control, in collection order. Only
            // those the stage program reports as active get a row, with the id in the second
            // column and no label.
            foreach (InterstageProgram p in signalControl.InterstagePrograms)
            {
                if (stageProgram.GetInterstageActivation(p.Id))
                {
                    base.WriteRowWithTwoColumns(ref row, null, p.Id);
                }
            }

            WriteSheetDataEnd();
            CloseWorksheet();
        }
    }
}
