namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Change the weight of a priority of a public-transport demand.
	/// Do and Undo swap the stored value with the value of the demand.
	/// </summary>
	internal class ChangePTWeightCommand : ICommand
	{
		private int priority_;
		private int newWeight_;
		private EpicsPTDemand epicsDemand_;
		private string description_;

		/// <summary>
		/// Creates the command.
		/// </summary>
		/// <param name="epicsDemand">The demand to change.</param>
		/// <param name="priority">The priority (the index in <see cref="EpicsPTDemand.Weights"/>).</param>
		/// <param name="newWeight">The new weight.</param>
		public ChangePTWeightCommand(EpicsPTDemand epicsDemand, int priority, int newWeight)
		{
			epicsDemand_ = epicsDemand;
			priority_ = priority;
			newWeight_ = newWeight;
			description_ = Translator.DoBalanceTranslation("Change weight of public transport demand.");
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
			int temp = epicsDemand_.Weights[priority_];
			epicsDemand_.Weights[priority_] = newWeight_;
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
