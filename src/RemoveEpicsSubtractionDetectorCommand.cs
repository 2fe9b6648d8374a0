namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Remove a subtraction detector from an EPICS demand.
	/// </summary>
	internal class RemoveEpicsSubtractionDetectorCommand : ICommand
	{
		private EpicsITDemand epicsDemand_;
		private int detector_;
		private int index_;
		private string description_;

		/// <summary>
		/// Creates the command.
		/// </summary>
		/// <param name="epicsDemand">The demand to remove the detector from.</param>
		/// <param name="detector">The id of the subtraction detector.</param>
		public RemoveEpicsSubtractionDetectorCommand(EpicsITDemand epicsDemand, int detector)
		{
			epicsDemand_ = epicsDemand;
			detector_ = detector;
			description_ = string.Format(Translator.DoBalanceTranslation("Remove subtraction detector {0}."), detector_);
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
			index_ = epicsDemand_.SubtractionDetectors.IndexOf(detector_);
			epicsDemand_.SubtractionDetectors.RemoveAt(index_);
		}

		/// <summary>
		/// Undoes this command: the detector gets its former place back.
		/// </summary>
		/// <param name="sender">The object telling this command to do something.</param>
		public void Undo(object sender)
		{
			epicsDemand_.SubtractionDetectors.Insert(index_, detector_);
		}

		/// <summary>
		/// Checks if it is sensible to do this command.
		/// </summary>
		/// <param name="sender">The object asking.</param>
		/// <returns>True if the demand has the detector.</returns>
		public bool Check(object sender)
		{
			return epicsDemand_.SubtractionDetectors.Contains(detector_);
		}
	}
}
