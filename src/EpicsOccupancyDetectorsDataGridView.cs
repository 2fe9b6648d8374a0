using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Grid of the occupancy detectors of an individual-traffic demand.
	/// </summary>
	public class EpicsOccupancyDetectorsDataGridView : EpicsOptionalDetectorsDataGridView
	{
		/// <summary>
		/// Adds the combo-box column of the occupancy detectors.
		/// </summary>
		/// <param name="detectors">The detectors to choose from.</param>
		public void AddOccupancyDetectorColumn(ICollection<BaseObject> detectors)
		{
			AddDetectorColumn("occupancyDetector", Translator.DoBalanceTranslation("Occupancy detector"), detectors);
		}

		/// <summary>
		/// Validates the occupancy detectors of the grid and sets the error text of their rows.
		/// </summary>
		/// <param name="epicsITDemand">The demand holding the occupancy detectors.</param>
		/// <returns>True if all occupancy detectors are detectors of the signal control.</returns>
		public bool ValidateOccupancyDetectorsGrid(EpicsITDemand epicsITDemand)
		{
			return ValidateDetectorRows();
		}
	}
}
