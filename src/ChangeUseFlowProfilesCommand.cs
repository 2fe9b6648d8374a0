namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Toggle whether EPICS uses cyclical flow profiles for an individual-traffic demand.
	/// Do and Undo have the same call for getting the new state.
	/// </summary>
	internal class ChangeUseFlowProfilesCommand : ICommand
	{
		private EpicsITDemand epicsITDemand_;
		private string description_;

		/// <summary>
		/// Creates the command.
		/// </summary>
		/// <param name="epicsITDemand">The demand to change.</param>
		public ChangeUseFlowProfilesCommand(EpicsITDemand epicsITDemand)
		{
			epicsITDemand_ = epicsITDemand;
			description_ = Translator.DoBalanceTranslation("Change use of cyclical flow profiles.");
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
			epicsITDemand_.UseFlowProfiles = !epicsITDemand_.UseFlowProfiles;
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
