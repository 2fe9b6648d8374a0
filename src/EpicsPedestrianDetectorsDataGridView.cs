using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Grid of the pedestrian detectors (push buttons) of a pedestrian demand.
	/// </summary>
	public class EpicsPedestrianDetectorsDataGridView : EpicsOptionalDetectorsDataGridView
	{
		/// <summary>
		/// Adds the combo-box column of the pedestrian detectors.
		/// </summary>
		/// <param name="detectors">The detectors to choose from.</param>
		public void AddPedestrianDetectorColumn(ICollection<BaseObject> detectors)
		{
			AddDetectorColumn("pedestrianDetector", Translator.DoBalanceTranslation("Pedestrian detector"), detectors);
		}

		/// <summary>
		/// Gets the toolbar items add, duplicate, edit and delete (the fourth); delete removes the detector
		/// of the selected row.
		/// </summary>
		/// <returns>The toolbar items.</returns>
		public ICollection<ToolStripItem> GetPedestrianToolbarItems()
		{
			return GetDetectorToolbarItems();
		}

		/// <summary>
		/// Validates the pedestrian detectors of the grid and sets the error text of their rows: the demand
		/// needs a pedestrian detector, and each must be a detector of the signal control.
		/// </summary>
		/// <param name="epicsPedDemand">The demand holding the pedestrian detectors.</param>
		/// <returns>True if the pedestrian detectors are valid.</returns>
		public bool ValidatePedestrianDetectorsGrid(EpicsPedDemand epicsPedDemand)
		{
			bool isValid = ValidateDetectorRows();

			if (epicsPedDemand.PedestrianDetectors.Count == 0)
			{
				if (Data.Rows.Count > 0)
				{
					Data.Rows[0].RowError = Translator.DoBalanceTranslation("A pedestrian demand needs at least one pedestrian detector.");
					ShowRowErrors();
				}
				isValid = false;
			}

			return isValid;
		}
	}
}
