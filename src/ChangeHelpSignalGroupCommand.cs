/*
 * Records a change to an EpicsDemand's help signal group as a command whose Do and Undo both
 * exchange the held value with the current one.
 */
namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Change the help signal group.
	/// </summary>
	internal class ChangeHelpSignalGroupCommand : ICommand
	{
		private int newHelpSignalGroup_;
		private EpicsDemand epicsDemand_;
		private string description_;

		public ChangeHelpSignalGroupCommand(EpicsDemand epicsDemand, int newHelpSignalGroup)
		{
			epicsDemand_ = epicsDemand;
			newHelpSignalGroup_ = newHelpSignalGroup;
			description_ = Translator.DoBalanceTranslation("Change help signal group.");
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
			int temp = epicsDemand_.HelpSignalGroup;
			epicsDemand_.HelpSignalGroup = newHelpSignalGroup_;
			newHelpSignalGroup_ = temp;
		}

		/// <summary>
		/// Undo repeats the swap. For example, with group 3 and held 5, Do sets 5 and holds 3, then
		/// Undo sets 3 again.
		/// </summary>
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
