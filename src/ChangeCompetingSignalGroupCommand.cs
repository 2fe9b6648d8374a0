/*
 * Wraps one change to an EpicsDemand's competing signal group as an undoable command with a
 * translated description. Do and Undo share a single swap, so they must alternate.
 */
namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Change the competing signal group.
	/// </summary>
	internal class ChangeCompetingSignalGroupCommand : ICommand
	{
		private int newCompetingSignalGroup_;
		private EpicsDemand epicsDemand_;
		private string description_;

		public ChangeCompetingSignalGroupCommand(EpicsDemand epicsDemand, int newCompetingSignalGroup)
		{
			epicsDemand_ = epicsDemand;
			newCompetingSignalGroup_ = newCompetingSignalGroup;
			description_ = Translator.DoBalanceTranslation("Change competing signal group.");
		}

		public string Description
		{
			get
			{
				return description_;
			}
		}
		
		public void Do(object sender)
		{
			int temp = epicsDemand_.CompetingSignalGroup;
			epicsDemand_.CompetingSignalGroup = newCompetingSignalGroup_;
			// The field now keeps the replaced value, so the next call puts it back.
			newCompetingSignalGroup_ = temp;
		}

		public void Undo(object sender)
		{
			Do(sender);
		}

		public bool Check(object sender)
		{
			return true;
		}
	}
}
