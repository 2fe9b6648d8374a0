using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Grid of the subtraction detectors of an individual-traffic demand.
	/// </summary>
	public class EpicsSubtractionDetectorsDataGridView : EpicsOptionalDetectorsDataGridView
	{
		/// <summary>
		/// Adds the combo-box column of the subtraction detectors.
		/// </summary>
		/// <param name="detectors">The detectors to choose from.</param>
		public void AddSubtractionDetectorColumn(ICollection<BaseObject> detectors)
		{
			AddDetectorColumn("subtractionDetector", Translator.DoBalanceTranslation("Subtraction detector"), detectors);
		}

		/// <summary>
		/// Validates the subtraction detectors of the grid and sets the error text of their rows.
		/// </summary>
		/// <param name="epicsITDemand">The demand holding the subtraction detectors.</param>
		/// <returns>True if all subtraction detectors are detectors of the signal control.</returns>
		public bool ValidateSubtractionDetectorsGrid(EpicsITDemand epicsITDemand)
		{
			return ValidateDetectorRows();
		}
	}
}
