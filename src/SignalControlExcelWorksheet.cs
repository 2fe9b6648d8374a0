/*
 * Writes the summary sheet of a signal control. It starts with a title and the control's name,
 * notes and frequency, plus its time horizon and log level in EPICS mode. A blank row follows,
 * then a sequence of named object lists written by WriteList. Each block advances the shared
 * nextRow counter, so the order of calls here is the order on the sheet. The detector,
 * calling-point and calling-point-pair lists appear only in EPICS mode. The nested formatter gives
 * every cell of the first column the row-header format.
 */
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    public class SignalControlExcelWorksheet : DataTableExcelWorkSheet
    {
        public SignalControlExcelWorksheet(string name)
            : base(name)
        {
        }

        public void Create(SignalControl signalControl, bool isEpicsMode)
        {
            int nextRow = 1;
            CreateWorksheet();
            float[] colWidths = { 20, 100 };
            WriteColumnWidths(colWidths);
            CellFormatter = new SignalControlCellFormatter(Workbook);
            WriteSheetDataBegin();
            // 1. General data
            WriteRowWithTwoColumns(ref nextRow, Translator.Translate("Signal control"), null);

            // Name, notes and frequency go in the second column with the first left empty, so the
            // title stands alone in the first column.
            WriteRowWithTwoColumns(ref nextRow, null, signalControl.Name);
            WriteRowWithTwoColumns(ref nextRow, null, signalControl.Notes);
            WriteRowWithTwoColumns(ref nextRow, null, Translator.Translate("Controller Frequency") + ": " + signalControl.Frequency.ToString());
            if (isEpicsMode)
            {
                // The stored horizon is divided by 1000 for this label, which is given in seconds.
                WriteRowWithTwoColumns(ref nextRow, null, Translator.DoBalanceTranslation("EPICS Time Horizon [s]") + ": " + (signalControl.EpicsTimeHorizon / 1000).ToString());
                WriteRowWithTwoColumns(ref nextRow, null, Translator.DoBalanceTranslation("EPICS Log Level") + ": " + signalControl.EpicsLogLevel.ToString());
            }

            nextRow++;
            // 2. Signal groups
            List<BaseObject> signalGroups = new List<BaseObject>(signalControl.SignalGroups);
            WriteList(signalGroups, Translator.Translate("Signal groups"), ref nextRow);

            // 3. (Detectors), Calling points and calling-point pairs
            if (isEpicsMode)
            {
                List<BaseObject> detectors = new List<BaseObject>(signalControl.Detectors);
                WriteList(detectors, Translator.DoBalanceTranslation("Detectors"), ref nextRow);
                List<BaseObject> callingPoints = new List<BaseObject>(signalControl.CallingPoints);
                WriteList(callingPoints, Translator.DoBalanceTranslation("PT calling points"), ref nextRow);
                List<BaseObject> callingPointPairs = new List<BaseObject>(signalControl.CallingPointPairs);
                WriteList(callingPointPairs, Translator.DoBalanceTranslation("Calling-point pairs"), ref nextRow);
            }

            // 4. Intergreen matrices
            List<BaseObject> intergreens = new List<BaseObject>(signalControl.Intergreens);
            WriteList(intergreens, Translator.Translate("Intergreen matrices"), ref nextRow);

            // 5. Stages
            List<BaseObject> stages = new List<BaseObject>(signalControl.Stages);
            WriteList(stages, Translator.Translate("Stages"), ref nextRow);

            // 6. Interstages
            List<BaseObject> interstages = new List<BaseObject>(signalControl.InterstagePrograms);
            WriteList(interstages, Translator.Translate("Interstages"), ref nextRow);

            // 7. Signal programs
            List<BaseObject> signalPrograms = new List<BaseObject>(signalControl.SignalPrograms);
            WriteList(signalPrograms, Translator.Translate("Signal programs"), ref nextRow);

            // 8. Daily signal program lists
            List<BaseObject> dailySignalProgramLists = new List<BaseObject>(signalControl.DailySignalProgramLists);
            WriteList(dailySignalProgramLists, Translator.Translate("Daily signal program lists"), ref nextRow);

            WriteSheetDataEnd();
            CloseWorksheet();
        }

        private class SignalControlCellFormatter : TableCellFormatter
        {
            public SignalControlCellFormatter(ExcelWorkbook workbook)
                : base(workbook)
            {
            }

            /// <summary>
            /// Keeps the base format and value for every cell and only swaps the format of column
            /// 1, on any row, to the row-header format.
            /// </summary>
            public override bool FormatCell(ExcelWorkbook workbook, int row, int column, object unformattedValue, out int cellFormat, out string formattedValue)
            {
                bool bFormattedValue = base.FormatCell(workbook, row, column, unformattedValue, out cellFormat, out formattedValue);

                if (column == 1)
                {
                    cellFormat = RowHeaderCellFormatId;
                }

                return bFormattedValue;
            }
        }
    }
}
