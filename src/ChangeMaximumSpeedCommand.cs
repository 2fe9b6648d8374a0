/*
 * Applies a new maximum speed to an EpicsDemand as an undoable command, where the same swap serves
 * both directions.
 */
namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Change the maximum speed.
	/// </summary>
	internal class ChangeMaximumSpeedCommand : ICommand
	{
		private int newMaximumSpeed_;
		private EpicsDemand epicsDemand_;
		private string description_;

		public ChangeMaximumSpeedCommand(EpicsDemand epicsDemand, int newMaximumSpeed)
		{
			epicsDemand_ = epicsDemand;
			newMaximumSpeed_ = newMaximumSpeed;
			description_ = Translator.DoBalanceTranslation("Change maximum speed.");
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
			// Example: with speed 50 and held 70, Do sets the speed to 70 and keeps 50 in the
			// field for Undo.
			int temp = epicsDemand_.MaximumSpeed;
			epicsDemand_.MaximumSpeed = newMaximumSpeed_;
			newMaximumSpeed_ = temp;
		}

		public void Undo(object sender)
		{
			Do(sender);
		}

		/// <summary>
		/// Returns true for any sender, so no precondition blocks the change.
		/// </summary>
		public bool Check(object sender)
		{
			return true;
		}
	}
}
