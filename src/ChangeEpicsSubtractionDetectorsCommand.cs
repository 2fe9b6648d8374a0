using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Change the subtraction detectors of an EPICS demand.
	/// Do and Undo swap the stored detector list with the list of the demand.
	/// </summary>
	internal class ChangeEpicsSubtractionDetectorsCommand : ICommand
	{
		private EpicsITDemand epicsDemand_;
		private List<int> detectors_;
		private string description_;

		/// <summary>
		/// Creates the command.
		/// </summary>
		/// <param name="epicsDemand">The demand to change.</param>
		/// <param name="detectors">The ids of the new subtraction detectors.</param>
		public ChangeEpicsSubtractionDetectorsCommand(EpicsITDemand epicsDemand, List<int> detectors)
		{
			epicsDemand_ = epicsDemand;
			detectors_ = new List<int>(detectors);
			description_ = Translator.DoBalanceTranslation("Change subtraction detectors.");
		}

		/// <summary>
		/// Gets the description of this command.
		/// </summary>
		public string Description
		{
			get
			{
				return description_;
			}
		}

		/// <summary>
		/// Executes this command.
		/// </summary>
		/// <param name="sender">The object telling this command to do something.</param>
		public void Do(object sender)
		{
			List<int> temp = new List<int>(epicsDemand_.SubtractionDetectors);
			epicsDemand_.SubtractionDetectors.Clear();
			epicsDemand_.SubtractionDetectors.AddRange(detectors_);
			detectors_ = temp;
		}

		/// <summary>
		/// Undoes this command.
		/// </summary>
		/// <param name="sender">The object telling this command to do something.</param>
		public void Undo(object sender)
		{
			Do(sender);
		}

		/// <summary>
		/// Checks if it is sensible to do this command.
		/// </summary>
		/// <param name="sender">The object asking.</param>
		/// <returns>True if it is sensible to do the command.</returns>
		public bool Check(object sender)
		{
			return true;
		}
	}
}
