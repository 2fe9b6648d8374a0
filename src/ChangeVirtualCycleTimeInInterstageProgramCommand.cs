namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Command to change the virtual cycle time (the virtual end used by EPICS) of an interstage program.
	/// </summary>
	public class ChangeVirtualCycleTimeInInterstageProgramCommand : ICommand
	{
		private InterstageProgram program_;
		private int virtualCycleTime_;
		private string description_;

		/// <summary>
		/// Creates the command.
		/// </summary>
		/// <param name="program">The interstage program.</param>
		/// <param name="virtualCycleTime">The new virtual cycle time [ms].</param>
		public ChangeVirtualCycleTimeInInterstageProgramCommand(InterstageProgram program, int virtualCycleTime)
		{
			program_ = program;
			virtualCycleTime_ = virtualCycleTime;
			description_ = string.Format(Translator.DoBalanceTranslation("Change virtual end of interstage {0}"), program.Id);
		}

		/// <summary>
		/// Gets the description of the command.
		/// </summary>
		public string Description
		{
			get { return description_; }
		}

		/// <summary>
		/// Sets the new virtual cycle time.
		/// </summary>
		/// <param name="sender">The object telling the command to do something.</param>
		public void Do(object sender)
		{
			Swap();
		}

		/// <summary>
		/// Restores the virtual cycle time.
		/// </summary>
		/// <param name="sender">The object telling the command to do something.</param>
		public void Undo(object sender)
		{
			Swap();
		}

		/// <summary>
		/// Checks that there is a program and the virtual cycle time is not negative.
		/// </summary>
		/// <param name="sender">The object asking.</param>
		/// <returns>True if the command can be done.</returns>
		public bool Check(object sender)
		{
			return program_ != null && virtualCycleTime_ >= 0;
		}

		private void Swap()
		{
			int virtualCycleTime = program_.VirtualCycleTime;
			program_.VirtualCycleTime = virtualCycleTime_;
			virtualCycleTime_ = virtualCycleTime;
		}
	}
}
