namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Command to change the id and the name of an interstage program.
	/// </summary>
	public class ChangeInterstageProgramCommand : ICommand
	{
		private SignalControl signalControl_;
		private int id_;
		private int newId_;
		private string newName_;
		private string description_;

		/// <summary>
		/// Creates the command.
		/// </summary>
		/// <param name="signalControl">The signal control holding the interstage program.</param>
		/// <param name="id">The current id of the interstage program.</param>
		/// <param name="newId">The new id.</param>
		/// <param name="newName">The new name.</param>
		public ChangeInterstageProgramCommand(SignalControl signalControl, int id, int newId, string newName)
		{
			signalControl_ = signalControl;
			id_ = id;
			newId_ = newId;
			newName_ = newName;
			description_ = string.Format(Translator.Translate("Change interstage {0}."), id);
		}

		/// <summary>
		/// Gets the description of the command.
		/// </summary>
		public string Description
		{
			get { return description_; }
		}

		/// <summary>
		/// Gives the interstage program the new id and name.
		/// </summary>
		/// <param name="sender">The object telling the command to do something.</param>
		public void Do(object sender)
		{
			Change(id_, newId_);
		}

		/// <summary>
		/// Restores the id and the name.
		/// </summary>
		/// <param name="sender">The object telling the command to do something.</param>
		public void Undo(object sender)
		{
			Change(newId_, id_);
		}

		/// <summary>
		/// Checks that the interstage program exists and the new id is positive and free.
		/// </summary>
		/// <param name="sender">The object asking.</param>
		/// <returns>True if the command can be done.</returns>
		public bool Check(object sender)
		{
			if (signalControl_.GetInterstageProgram(id_) == null || newId_ <= 0)
			{
				return false;
			}
			return newId_ == id_ || signalControl_.GetInterstageProgram(newId_) == null;
		}

		private void Change(int fromId, int toId)
		{
			InterstageProgram program = signalControl_.GetInterstageProgram(fromId);
			if (fromId != toId)
			{
				signalControl_.RenameInterstageProgram(fromId, toId);
			}
			string name = program.Name;
			program.Name = newName_;
			newName_ = name;
		}
	}
}
