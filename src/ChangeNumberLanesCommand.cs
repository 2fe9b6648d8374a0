namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Change the number of lanes of an individual-traffic demand.
	/// Do and Undo swap the stored value with the value of the demand.
	/// </summary>
	internal class ChangeNumberLanesCommand : ICommand
	{
		private int newNumberLanes_;
		private EpicsITDemand epicsDemand_;
		private string description_;

		/// <summary>
		/// Creates the command.
		/// </summary>
		/// <param name="epicsDemand">The demand to change.</param>
		/// <param name="newNumberLanes">The new number of lanes.</param>
		public ChangeNumberLanesCommand(EpicsITDemand epicsDemand, int newNumberLanes)
		{
			epicsDemand_ = epicsDemand;
			newNumberLanes_ = newNumberLanes;
			description_ = Translator.DoBalanceTranslation("Change number of lanes.");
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
			int temp = epicsDemand_.NumberLanes;
			epicsDemand_.NumberLanes = newNumberLanes_;
			newNumberLanes_ = temp;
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
