/*
 * Writes the BALANCE parameter sheet of one stage program as two stacked tables. The first holds
 * interstage parameters in six columns and the second holds signal group parameters in seven. Both
 * start from GetStandardTable: their first two columns are renamed, FillStandardRowEntries fills
 * the first three entries of each row, and the added values start at index 3. The formatter gets
 * the positions of both tables so it can style their header rows.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    public class StageProgramBalanceExcelWorksheet : StandardTableExcelWorkSheet
    {
        public StageProgramBalanceExcelWorksheet(string name)
            : base(name)
        {
        }
        
        public void Create(StageProgram stageProgram)
        {
            int row = 1;

            CreateWorksheet();

            int interstageCols = 6;
            int signalGroupCols = 7;
            // The width array must cover the wider table, so Max(6, 7) gives seven columns.
            int totalCols = Math.Max(interstageCols, signalGroupCols);
            float[] cellWidths = new float[totalCols];
            FillStandardColumnWidths(cellWidths);
            // Column 2 is overridden to 50 after the standard widths, and columns 3 onward get 20.
            cellWidths[2] = 50;
            for (int i = 3; i < totalCols; i++)
            {
                cellWidths[i] = 20;
            }
            WriteColumnWidths(cellWidths);
            
            int offset = 1;
            // The second argument grows with the first table's length. For example, with 4
            // interstage parameters it is 1 + 2 + 4 = 7.
            CellFormatter = new SignalProgramCellFormatter(Workbook, offset,
                offset + 2 + stageProgram.BalanceInterstageParameters.Count);

            WriteSheetDataBegin();

            // The first table takes the sheet's Name as its table name, and the second table gets
            // an empty one.
            DataTable interstageParameters = GetStandardTable(Name);
            interstageParameters.Columns[0].ColumnName = Translator.DoBalanceTranslation("Interstage nr");
            interstageParameters.Columns[1].ColumnName = Translator.DoBalanceTranslation("Interstage name");
            interstageParameters.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Earliest start"), typeof(int)));
            interstageParameters.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Original start"), typeof(int)));
            interstageParameters.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Latest start"), typeof(int)));

            foreach (BalanceInterstageParameter parameter in stageProgram.BalanceInterstageParameters)
            {
                // Each row array is sized to its table's column count; entries 0 to 2 come from
                // FillStandardRowEntries and the parameter values follow from index 3.
                object[] rowData = new object[interstageCols];
                FillStandardRowEntries(rowData, parameter);
                int col = 3;
                rowData[col++] = parameter.EarliestInterstageStart;
                rowData[col++] = parameter.OriginalInterstageStart;
                rowData[col++] = parameter.LatestInterstageStart;
                interstageParameters.Rows.Add(rowData);
            }

            // WriteTable moves row past the first table, so the second table is written directly
            // below it.
            WriteTable(interstageParameters, ref row);

            DataTable signalGroupParameters = GetStandardTable(string.Empty);
            signalGroupParameters.Columns[0].ColumnName = Translator.DoBalanceTranslation("Signal group nr");
            signalGroupParameters.Columns[1].ColumnName = Translator.DoBalanceTranslation("Signal group name");
            signalGroupParameters.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Minimum green"), typeof(int)));
            signalGroupParameters.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Original green"), typeof(int)));
            signalGroupParameters.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Maximum green"), typeof(int)));
            signalGroupParameters.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Weight"), typeof(int)));

            foreach (BalanceSignalGroupParameter parameter in stageProgram.BalanceSignalGroupParameters)
            {
                object[] rowData = new object[signalGroupCols];
                FillStandardRowEntries(rowData, parameter);
                int col = 3;
                rowData[col++] = parameter.BalMinGreen;
                rowData[col++] = parameter.BalOrigGreen;
                rowData[col++] = parameter.BalMaxGreen;
                // The weight is BalWeightDelay multiplied by 1000; for example, 0.25 becomes 250.
                rowData[col++] = parameter.BalWeightDelay * 1000.0;
                signalGroupParameters.Rows.Add(rowData);
            }

            WriteTable(signalGroupParameters, ref row);

            WriteSheetDataEnd();

            CloseWorksheet();
        }
    }
}
