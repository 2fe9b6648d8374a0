/*
 * Writes a worksheet with one row per object in the given collection. It uses only the three
 * standard columns, whose widths and row entries come from the base class helpers. It follows the
 * same sequence as the other table sheets: create, widths, formatter, begin, table, end, close.
 */
using System.Collections.Generic;
using System.Data;

namespace DRAVOLIA.Vision.Vissig
{
    public class DetectorsExcelWorksheet : StandardTableExcelWorkSheet
    {
        public DetectorsExcelWorksheet(string name)
            : base(name)
        {
        }

        public void Create(ICollection<BaseObject> detectors)
        {
            CreateWorksheet();
            int nrOfColumns = 3;
            float[] colWidths = new float[nrOfColumns];
            FillStandardColumnWidths(colWidths);
            WriteColumnWidths(colWidths);
            CellFormatter = new EpicsCellFormatter(Workbook, 1);
            WriteSheetDataBegin();
            DataTable table = GetStandardTable(Name);
            foreach (BaseObject detector in detectors)
            {
                object[] rowEntries = new object[nrOfColumns];
                FillStandardRowEntries(rowEntries, detector);
                table.Rows.Add(rowEntries);
            }

            WriteStandardTable(table);
            WriteSheetDataEnd();
            CloseWorksheet();
        }
    }
}
