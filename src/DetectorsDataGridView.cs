/*
 * Validates the Detector objects held in a grid's data rows against the signal control's detector
 * list and writes each result into that row's error text. It also declares two empty combo box
 * column subclasses.
 */
using System.Windows.Forms;
using System.Data;

namespace DRAVOLIA.Vision.Vissig
{
    internal class DetectorsDataGridView : ObjectsDataGridView<Detector>
    {
        public bool ValidateDetectorsGrid(SignalControl signalControl)
        {
            string errorMessage = null;

            bool isValid = true;
            // Every row is checked without stopping at the first failure, so each row with a
            // Detector in column 0 gets its RowError replaced. Rows without a Detector keep their
            // old error.
            foreach (DataRow dataRow in Data.Rows)
            {
                Detector detector = (Detector)dataRow[0];
                if (detector != null)
                {
                    if (!(detector.Validate(out errorMessage, signalControl.Detectors)))
                    {
                        isValid = false;
                    }

                    dataRow.RowError = errorMessage;
                }
            }
            ShowRowErrors(); // Mono shows no DataRow.RowError by itself

            return isValid;
        }
    }
    
    
    internal class DataGridViewLogInColumn : DataGridViewComboBoxColumn
    {
    }
    internal class DataGridViewLogOffColumn : DataGridViewComboBoxColumn
    {
    }
}
