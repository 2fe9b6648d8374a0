using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Command to change the signal states of signal group programs of an interstage program (and its duration).
	/// </summary>
	public class ChangeSignalGroupInterstageProgramsCommand : ICommand
	{
		private SignalControl signalControl_;
		private int id_;
		private List<EditItem> items_;
		private int cycleTime_;
		private string description_;

		/// <summary>
		/// Creates the command.
		/// </summary>
		/// <param name="signalControl">The signal control holding the interstage program.</param>
		/// <param name="id">The id of the interstage program.</param>
		/// <param name="items">The changed signal group programs: their original and their changed signal states.</param>
		/// <param name="cycleTime">The duration of the interstage program after the change [ms].</param>
		public ChangeSignalGroupInterstageProgramsCommand(SignalControl signalControl, int id, ICollection<EditItem> items, int cycleTime)
		{
			signalControl_ = signalControl;
			id_ = id;
			items_ = new List<EditItem>(items);
			cycleTime_ = cycleTime;
			description_ = string.Format(Translator.Translate("Change signal group programs of interstage {0}"), id);
		}

		/// <summary>
		/// Gets the description of the command.
		/// </summary>
		public string Description
		{
			get { return description_; }
		}

		/// <summary>
		/// Sets the changed signal states and the new duration.
		/// </summary>
		/// <param name="sender">The object telling the command to do something.</param>
		public void Do(object sender)
		{
			InterstageProgram program = signalControl_.GetInterstageProgram(id_);
			SwapCycleTime(program);
			foreach (EditItem item in items_)
			{
				program.GetSignalGroupProgram(item.SignalGroupId).SignalStates = item.ChangedStates;
			}
		}

		/// <summary>
		/// Restores the original signal states and the duration.
		/// </summary>
		/// <param name="sender">The object telling the command to do something.</param>
		public void Undo(object sender)
		{
			InterstageProgram program = signalControl_.GetInterstageProgram(id_);
			SwapCycleTime(program);
			foreach (EditItem item in items_)
			{
				program.GetSignalGroupProgram(item.SignalGroupId).SignalStates = item.OriginalStates;
			}
		}

		/// <summary>
		/// Checks that the interstage program and each changed signal group program exist and the changed states span the duration.
		/// </summary>
		/// <param name="sender">The object asking.</param>
		/// <returns>True if the command can be done.</returns>
		public bool Check(object sender)
		{
			InterstageProgram program = signalControl_.GetInterstageProgram(id_);
			if (program == null || cycleTime_ < 0)
			{
				return false;
			}
			foreach (EditItem item in items_)
			{
				if (program.GetSignalGroupProgram(item.SignalGroupId) == null || item.ChangedStates == null || item.ChangedStates.Count == 0
					|| item.ChangedStates.GetCycleTime() != cycleTime_)
				{
					return false;
				}
			}
			return true;
		}

		private void SwapCycleTime(InterstageProgram program)
		{
			int cycleTime = program.CycleTime;
			program.CycleTime = cycleTime_;
			cycleTime_ = cycleTime;
		}
	}
}
