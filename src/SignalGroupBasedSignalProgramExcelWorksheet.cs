/*
 * Shared header-row writers for the program sheets that derive from this class. Each method writes
 * label/value rows through WriteRowWithTwoColumns and moves the caller's row on.
 */
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    public class SignalGroupBasedSignalProgramExcelWorksheet : DataTableExcelWorkSheet
    {
        public SignalGroupBasedSignalProgramExcelWorksheet(string name)
            : base(name)
        {
        }

        public void WriteIntergreenMatrix(ref int row, SignalControl signalControl, SignalGroupBasedSignalProgram program)
        {
            // Writes nothing when Intergreens is 0, so subclasses that size formatter offsets
            // count one row fewer in that case. If the id does not resolve, the label is written
            // with a null value.
            if (program.Intergreens != 0)
            {
                IntergreenMatrix intergreenMatrix = signalControl.GetIntergreenMatrix(program.Intergreens);

                WriteRowWithTwoColumns(
                    ref row,
                    Translator.Translate("Intergreen matrix") + ":",
                    intergreenMatrix == null ? null : intergreenMatrix.Name);
            }
        }

        public void WriteCycleTimeOffsetSwitchPoint(ref int row, SignalGroupBasedSignalProgram program)
        {
            // All three times are multiplied by 0.001 before formatting; for example, a cycle time
            // of 90000 is shown as 90 in the workbook's number format.
            WriteRowWithTwoColumns(
                ref row,
                Translator.Translate("Cycle time") + ":",
                (program.CycleTime * 0.001).ToString(Workbook.NumberFormat));

            WriteRowWithTwoColumns(
                ref row,
                Translator.Translate("Offset") + ":",
                (program.Offset * 0.001).ToString(Workbook.NumberFormat));

            WriteRowWithTwoColumns(
                ref row,
                Translator.Translate("Switching time") + ":",
                (program.SwitchPoint * 0.001).ToString(Workbook.NumberFormat));
        }
    }
}
