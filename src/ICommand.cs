namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// ICommand declares an interface for executing an operation.
	/// </summary>
	public interface ICommand
	{
		/// <summary>
		/// Gets a description of the command.
		/// </summary>
		string Description
		{
			// Only a getter is declared, so callers cannot change the description through this
			// interface.
			get;
		}
		/// <summary>
		/// Execute the command. This method must merely perform the command. 
		/// It must not add the command to the undo list.
		/// </summary>
		/// <param name="sender"></param>
		void Do(object sender);
		/// <summary>
		/// Undo the execution of the command.
		/// </summary>
		/// <param name="sender"></param>
		void Undo(object sender);
		/// <summary>
		/// Check if the command is valid in the current context. 
		/// If not the command should not be shown to the user.
		/// </summary>
		/// <param name="sender"></param>
		/// <returns></returns>
		bool Check(object sender);
	}
}
