/*
 * Builds the worksheet of calling-point pairs: the standard columns, then two forced log-off
 * times, then one column per log-in point and one per log-off point. Before writing anything,
 * Create finds the largest log-in and log-off lists over all pairs, so every row has the same
 * width. FillLogRowEntries then writes each pair's points into its own block of that row. The
 * calls follow the base class sequence: create the sheet, write column widths, set the cell
 * formatter, begin sheet data, write the table, end data, close.
 */
using System.Collections.Generic;
using System.Data;

namespace DRAVOLIA.Vision.Vissig
{
    public class CallingPointPairsExcelWorksheet : StandardTableExcelWorkSheet
    {
        public CallingPointPairsExcelWorksheet(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Writes one cell per detector or calling point, starting at index and moving right; each
        /// cell holds a translated prefix and the object's Id. Objects of any other type take no
        /// cell, so the cells after them shift left and the end of the block stays empty.
        /// </summary>
        private void FillLogRowEntries(object[] rowEntries, ICollection<BaseObject> objects, int index)
        {
            foreach (BaseObject baseObject in objects)
            {
                if (baseObject is Detector)
                {
                    rowEntries[index++] = Translator.DoBalanceTranslation("Det") + " " + baseObject.Id.ToString();
                }
                if (baseObject is CallingPoint)
                {
                    rowEntries[index++] = Translator.DoBalanceTranslation("CPt") + " " + baseObject.Id.ToString();
                }
            }
        }

        public void Create(ICollection<CallingPointPair> callingPointPairs)
        {
            CreateWorksheet();
            int nrOfColumns = 5;
            int maxNrOfLog = 0;
            int maxNrOfLogOn = 0;
            foreach (CallingPointPair callingPointPair in callingPointPairs)
            {
                if (callingPointPair.LogInPoints.Count > maxNrOfLog)
                {
                    maxNrOfLog = callingPointPair.LogInPoints.Count;
                }
                if (callingPointPair.LogOffPoints.Count > maxNrOfLogOn)
                {
                    maxNrOfLogOn = callingPointPair.LogOffPoints.Count;
                }
            }

            // Five fixed columns plus the two maxima. For example, at most 2 log-in and 3 log-off
            // points give 10 columns, with log-ins at indexes 5 and 6 and log-offs at 7 to 9.
            nrOfColumns += (maxNrOfLog + maxNrOfLogOn);
            float[] colWidths = new float[nrOfColumns];
            FillStandardColumnWidths(colWidths);
            colWidths[2] = 50;
            colWidths[3] = 30;
            colWidths[4] = 30;
            for (int i = 5; i < nrOfColumns; i++)
            {
                colWidths[i] = 20;
            }
            WriteColumnWidths(colWidths);
            CellFormatter = new EpicsCellFormatter(Workbook, 1);
            WriteSheetDataBegin();
            DataTable table = GetStandardTable(Name);
            table.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Vehicle time forced log-off"), typeof(string)));
            table.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Signal-group time forced log-off"), typeof(string)));
            for (int i = 1; i <= maxNrOfLog; i++)
            {
                table.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Log-in ") + i.ToString(), typeof(string)));
            }
            for (int i = 1; i <= maxNrOfLogOn; i++)
            {
                table.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Log-off ") + i.ToString(), typeof(string)));
            }
            foreach (CallingPointPair callingPointPair in callingPointPairs)
            {
                object[] rowEntries = new object[nrOfColumns];
                FillStandardRowEntries(rowEntries, callingPointPair);
                // Both times are written after the standard entries and scaled by 0.001, so 2500
                // becomes 2.5.
                rowEntries[3] = callingPointPair.VehicleTimeForcedLogOff * (decimal)0.001;
                rowEntries[4] = callingPointPair.SignalGroupTimeForcedLogOff * (decimal)0.001;
                FillLogRowEntries(rowEntries, callingPointPair.LogInPoints, 5);
                // Log-off points start right after the widest log-in block, so a pair with fewer
                // log-ins leaves empty cells rather than shifting its log-offs left.
                FillLogRowEntries(rowEntries, callingPointPair.LogOffPoints, 5 + maxNrOfLog);
                table.Rows.Add(rowEntries);
            }

            WriteStandardTable(table);
            WriteSheetDataEnd();
            CloseWorksheet();
        }
    }
}
