namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Change the weight of an individual-traffic demand.
	/// Do and Undo swap the stored value with the value of the demand.
	/// </summary>
	internal class ChangeITWeightCommand : ICommand
	{
		private int newWeight_;
		private EpicsITDemand epicsDemand_;
		private string description_;

		/// <summary>
		/// Creates the command.
		/// </summary>
		/// <param name="epicsDemand">The demand to change.</param>
		/// <param name="newWeight">The new weight.</param>
		public ChangeITWeightCommand(EpicsITDemand epicsDemand, int newWeight)
		{
			epicsDemand_ = epicsDemand;
			newWeight_ = newWeight;
			description_ = Translator.DoBalanceTranslation("Change weight of individual traffic demand.");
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
			int temp = epicsDemand_.Weight;
			epicsDemand_.Weight = newWeight_;
			newWeight_ = temp;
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
