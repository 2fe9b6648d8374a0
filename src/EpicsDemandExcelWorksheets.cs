/*
 * Renders EPICS demand settings as worksheets for three demand kinds: individual traffic, public
 * transport and pedestrians. The shared base class adds two helpers that write label/value rows
 * through WriteRowWithTwoColumns and advance a row counter passed by reference. Each Create
 * therefore threads one nextRow value through every block, and the blocks stack in call order.
 * Each Create sets column widths and a cell formatter before WriteSheetDataBegin. It then writes a
 * title, a spacer row, the demand's own fields, the shared demand fields, and finally a
 * detection-point table or detector lists. Time values are written scaled by 0.001.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace DRAVOLIA.Vision.Vissig
{
    public class EpicsDemandExcelWorksheet : DataTableExcelWorkSheet
    {
        public EpicsDemandExcelWorksheet(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Writes four label/value rows shared by all demand kinds. A signal group number of zero
        /// or less is written as -1: HelpSignalGroup 0 gives -1, while 7 gives 7. The time
        /// requirement is scaled by 0.001.
        /// </summary>
        protected void WriteDemandData(ref int row, EpicsDemand epicsDemand)
        {
            WriteRowWithTwoColumns(ref row, Translator.DoBalanceTranslation("Help signal group") + ":", epicsDemand.HelpSignalGroup > 0 ? epicsDemand.HelpSignalGroup : -1);
            WriteRowWithTwoColumns(ref row, Translator.DoBalanceTranslation("Competing signal group") + ":", epicsDemand.CompetingSignalGroup > 0 ? epicsDemand.CompetingSignalGroup : -1);
            WriteRowWithTwoColumns(ref row, Translator.DoBalanceTranslation("Maximum speed") + ":", epicsDemand.MaximumSpeed);
            WriteRowWithTwoColumns(ref row, Translator.DoBalanceTranslation("Time requirement") + ":", epicsDemand.TimeRequirement * +(decimal)0.001);

        }
        /// <summary>
        /// Writes the list name in the first column, then one row per detector number in the second
        /// column, then leaves one blank row. An empty list writes nothing and leaves row
        /// unchanged, so no blank gap appears for it.
        /// </summary>
        protected void WriteDetectorList(ICollection<Int32> detectors, string name, ref int row)
        {
            if (detectors.Count > 0)
            {
                WriteRowWithTwoColumns(ref row, name, null);
                foreach (int detector in detectors)
                {
                    WriteRowWithTwoColumns(ref row, null, detector);
                }
                row++;
            }
        }

    }


    public class EpicsITDemandExcelWorksheet : EpicsDemandExcelWorksheet
    {
        public EpicsITDemandExcelWorksheet(string name)
            : base(name)
        {
        }

        public void Create(EpicsITDemand epicsITDemand)
        {
            int nextRow = 1;

            CreateWorksheet();
            // The table needs as many counting-detector columns as the detection point with the
            // most counting detectors. If no point has any, only the travel-time column remains.
            int nrOfCountingDetectors = 0;
            foreach (EpicsITDetectionPoint epicsDetectionPoint in epicsITDemand.EpicsDetectionPoints)
            {
                if (epicsDetectionPoint.CountingDetectors.Count > nrOfCountingDetectors)
                {
                    nrOfCountingDetectors = epicsDetectionPoint.CountingDetectors.Count;
                }
            }
            // For example, points with 2 and 4 counting detectors give 5 columns: travel time plus
            // four detector columns.
            int nrOfColumns = nrOfCountingDetectors + 1;
            float[] colWidths = new float[nrOfColumns];
            colWidths[0] = 30;
            for (int i = 1; i < nrOfColumns; i++)
            {
                colWidths[i] = 20;
            }
            WriteColumnWidths(colWidths);
            CellFormatter = new EpicsCellFormatter(Workbook, 9);
            WriteSheetDataBegin();

            // The table is filled before the header rows are written. WriteTable outputs it only
            // after them, at whatever row nextRow has reached by then.
            DataTable table = new DataTable();
            table.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Travel time"), typeof(decimal)));
            for (int i = 1; i <= nrOfCountingDetectors; i++)
            {
                table.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Counting detector") + " " + i.ToString(), typeof(Int32)));
            }
            foreach (EpicsITDetectionPoint epicsDetectionPoint in epicsITDemand.EpicsDetectionPoints)
            {
                object[] rowEntries = new object[nrOfColumns];
                int index = 0;
                rowEntries[index++] = epicsDetectionPoint.TravelTime * (decimal)0.001;
                foreach (int detector in epicsDetectionPoint.CountingDetectors)
                {
                    rowEntries[index++] = detector;
                }
                // Pads a point with fewer detectors up to the widest point. In the example above,
                // the row for the point with 2 detectors becomes travel time, two detectors, null,
                // null.
                for (int i = epicsDetectionPoint.CountingDetectors.Count + 1; i <= nrOfCountingDetectors; i++)
                {
                    rowEntries[index++] = null;
                }
                table.Rows.Add(rowEntries);
            }

            // A title row followed by one empty spacer row.
            WriteRowWithTwoColumns(ref nextRow, Translator.DoBalanceTranslation("Individual traffic demand"), null);
            nextRow++;
            WriteRowWithTwoColumns(ref nextRow, Translator.DoBalanceTranslation("Weight") + ":", epicsITDemand.Weight);
            WriteRowWithTwoColumns(ref nextRow, Translator.DoBalanceTranslation("Number of lanes") + ":", epicsITDemand.NumberLanes);
            WriteRowWithTwoColumns(ref nextRow, Translator.DoBalanceTranslation("Use cyclical flow profiles") + ":", GetEpicsBoolString(epicsITDemand.UseFlowProfiles));
            WriteRowWithTwoColumns(ref nextRow, Translator.DoBalanceTranslation("Adapt time requirement") + ":", GetEpicsBoolString(epicsITDemand.AdaptTimeRequirement));

            WriteDemandData(ref nextRow, epicsITDemand);
            // The detector lists go below the table, separated from it by one empty row.
            WriteTable(table, ref nextRow);
            nextRow++;
            WriteDetectorList(epicsITDemand.OccupancyDetectors, Translator.DoBalanceTranslation("Occupancy detectors"), ref nextRow);
            WriteDetectorList(epicsITDemand.SubtractionDetectors, Translator.DoBalanceTranslation("Subtraction detectors"), ref nextRow);

            WriteSheetDataEnd();
            CloseWorksheet();
        }
    }

    public class EpicsPTDemandExcelWorksheet : EpicsDemandExcelWorksheet
    {
        public EpicsPTDemandExcelWorksheet(string name)
            : base(name)
        {
        }

        public void Create(EpicsPTDemand epicsPTDemand)
        {
            int nextRow = 1;

            CreateWorksheet();
            // Six fixed columns: travel time, calling-point pair, three travel-time bounds and the
            // own-lane flag.
            int nrOfColumns = 6;
            float[] colWidths = new float[nrOfColumns];
            colWidths[0] = 30;
            for (int i = 1; i < nrOfColumns; i++)
            {
                colWidths[i] = 20;
            }
            WriteColumnWidths(colWidths);
            CellFormatter = new EpicsCellFormatter(Workbook, 10);
            WriteSheetDataBegin();

            DataTable table = new DataTable();
            table.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Travel time"), typeof(decimal)));
            table.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Calling-point pair"), typeof(Int32)));
            table.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Fastest travel time"), typeof(decimal)));
            table.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Slow travel time"), typeof(decimal)));
            table.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Slowest travel time"), typeof(decimal)));
            table.Columns.Add(new DataColumn(Translator.DoBalanceTranslation("Has own lane"), typeof(string)));
            foreach (EpicsPTDetectionPoint epicsDetectionPoint in epicsPTDemand.EpicsDetectionPoints)
            {
                object[] rowEntries = new object[nrOfColumns];
                int index = 0;
                rowEntries[index++] = epicsDetectionPoint.TravelTime * (decimal)0.001;
                // The calling-point pair is written as stored, without the 0.001 scaling applied
                // to the four times around it.
                rowEntries[index++] = epicsDetectionPoint.CallingPointPair;
                rowEntries[index++] = epicsDetectionPoint.FastestTravelTime * (decimal)0.001;
                rowEntries[index++] = epicsDetectionPoint.SlowTravelTime * (decimal)0.001;
                rowEntries[index++] = epicsDetectionPoint.SlowestTravelTime * (decimal)0.001;
                rowEntries[index++] = GetEpicsBoolString(epicsDetectionPoint.HasOwnLane);
                table.Rows.Add(rowEntries);
            }

            WriteRowWithTwoColumns(ref nextRow, Translator.DoBalanceTranslation("Public transport demand"), null);
            nextRow++;

            // One weight row per entry of Weights, labelled by its zero-based index.
            for (int i = 0; i < epicsPTDemand.Weights.Length; i++)
            {
                WriteRowWithTwoColumns(ref nextRow, Translator.DoBalanceTranslation("Weight (priority ") + " " + i.ToString() + "):", epicsPTDemand.Weights[i]);
            }
            WriteDemandData(ref nextRow, epicsPTDemand);
            WriteTable(table, ref nextRow);

            WriteSheetDataEnd();
            CloseWorksheet();
        }
    }

    public class EpicsPedDemandExcelWorksheet : EpicsDemandExcelWorksheet
    {
        public EpicsPedDemandExcelWorksheet(string name)
            : base(name)
        {
        }

        public void Create(EpicsPedDemand epicsPedDemand)
        {
            int nextRow = 1;

            CreateWorksheet();
            // Only the label column gets a width, since the pedestrian sheet has no table.
            float[] colWidths = new float[1] { 30 };
            WriteColumnWidths(colWidths);
            CellFormatter = new EpicsCellFormatter(Workbook, 2);
            WriteSheetDataBegin();

            WriteRowWithTwoColumns(ref nextRow, Translator.DoBalanceTranslation("Pedestrian demand"), null);
            nextRow++;
            WriteRowWithTwoColumns(ref nextRow, Translator.DoBalanceTranslation("Weight") + ":", epicsPedDemand.Weight);

            // A spacer row between the weight and the detector list. WriteDetectorList adds
            // nothing when there are no pedestrian detectors.
            nextRow++;
            WriteDetectorList(epicsPedDemand.PedestrianDetectors, Translator.DoBalanceTranslation("Pedestrian detectors"), ref nextRow);

            WriteSheetDataEnd();
            CloseWorksheet();
        }
    }
}
