namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Change the time requirement [ms] of an EPICS vehicle demand.
	/// Do and Undo swap the stored value with the value of the demand.
	/// </summary>
	internal class ChangeTimeRequirementCommand : ICommand
	{
		private int newTimeRequirement_;
		private EpicsDemand epicsDemand_;
		private string description_;

		/// <summary>
		/// Creates the command.
		/// </summary>
		/// <param name="epicsDemand">The demand to change.</param>
		/// <param name="newTimeRequirement">The new time requirement [ms].</param>
		public ChangeTimeRequirementCommand(EpicsDemand epicsDemand, int newTimeRequirement)
		{
			epicsDemand_ = epicsDemand;
			newTimeRequirement_ = newTimeRequirement;
			description_ = Translator.DoBalanceTranslation("Change time requirement.");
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
			int temp = epicsDemand_.TimeRequirement;
			epicsDemand_.TimeRequirement = newTimeRequirement_;
			newTimeRequirement_ = temp;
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
