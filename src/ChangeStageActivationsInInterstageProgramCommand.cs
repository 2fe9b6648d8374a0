using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Command to set the activation of a signal group at the begin and at the end of an interstage program (for a side
	/// without a stage) and to recalculate the interstage program for the activations: the signal group gets a program,
	/// or loses it if both activations are unknown.
	/// </summary>
	public class ChangeStageActivationsInInterstageProgramCommand : ICommand
	{
		private SignalControl signalControl_;
		private Configuration configuration_;
		private UserConfiguration userConfiguration_;
		private int id_;
		private int signalGroupId_;
		private StageActivation fromActivation_;
		private StageActivation toActivation_;
		private string description_;

		// A copy of the program before the command.
		private InterstageProgram oldProgram_;

		/// <summary>
		/// Creates the command.
		/// </summary>
		/// <param name="signalControl">The signal control holding the interstage program.</param>
		/// <param name="configuration">The configuration.</param>
		/// <param name="userConfiguration">The user configuration (optimization preferences).</param>
		/// <param name="id">The id of the interstage program.</param>
		/// <param name="signalGroupId">The id of the signal group.</param>
		/// <param name="fromActivation">The activation of the signal group at the begin.</param>
		/// <param name="toActivation">The activation of the signal group at the end.</param>
		public ChangeStageActivationsInInterstageProgramCommand(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration,
			int id, int signalGroupId, StageActivation fromActivation, StageActivation toActivation)
		{
			signalControl_ = signalControl;
			configuration_ = configuration;
			userConfiguration_ = userConfiguration;
			id_ = id;
			signalGroupId_ = signalGroupId;
			fromActivation_ = fromActivation;
			toActivation_ = toActivation;
			description_ = string.Format(Translator.Translate("Change activations of signal group {0} in interstage {1}"), signalGroupId, id);
		}

		/// <summary>
		/// Gets the description of the command.
		/// </summary>
		public string Description
		{
			get { return description_; }
		}

		/// <summary>
		/// Sets the activations and recalculates the interstage program.
		/// </summary>
		/// <param name="sender">The object telling the command to do something.</param>
		public void Do(object sender)
		{
			InterstageProgram program = signalControl_.GetInterstageProgram(id_);
			oldProgram_ = (InterstageProgram)program.Clone();

			if (!Change(program))
			{
				InterstageProgramCopies.Restore(program, oldProgram_);
			}
		}

		/// <summary>
		/// Restores the interstage program as it was before.
		/// </summary>
		/// <param name="sender">The object telling the command to do something.</param>
		public void Undo(object sender)
		{
			InterstageProgramCopies.Restore(signalControl_.GetInterstageProgram(id_), oldProgram_);
		}

		/// <summary>
		/// Checks that the interstage program and the signal group exist and the recalculation finds a solution (tried on a copy).
		/// </summary>
		/// <param name="sender">The object asking.</param>
		/// <returns>True if the command can be done.</returns>
		public bool Check(object sender)
		{
			InterstageProgram program = signalControl_.GetInterstageProgram(id_);
			if (program == null || signalControl_.GetSignalGroup(signalGroupId_) == null)
			{
				return false;
			}
			return Change((InterstageProgram)program.Clone());
		}

		private bool Change(InterstageProgram program)
		{
			Dictionary<int, StageActivation> fromActivations = GetActivations(program, signalControl_.GetStage(program.FromStage), true);
			Dictionary<int, StageActivation> toActivations = GetActivations(program, signalControl_.GetStage(program.ToStage), false);
			fromActivations[signalGroupId_] = fromActivation_;
			toActivations[signalGroupId_] = toActivation_;

			if (fromActivation_ == StageActivation.Unknown && toActivation_ == StageActivation.Unknown)
			{
				program.RemoveSignalGroupProgram(signalGroupId_);
			}
			else if (program.GetSignalGroupProgram(signalGroupId_) == null)
			{
				program.AddSignalGroupProgram(signalGroupId_, signalControl_, configuration_);
			}

			return program.InitializeOptimal(signalControl_, configuration_, userConfiguration_, fromActivations, toActivations, 0, null);
		}

		/// <summary>
		/// Gets the activations at one end of the interstage: those of its stage, else those its programs show there.
		/// </summary>
		private Dictionary<int, StageActivation> GetActivations(InterstageProgram program, Stage stage, bool atBegin)
		{
			if (stage != null)
			{
				Dictionary<int, StageActivation> activations = new Dictionary<int, StageActivation>();
				foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
				{
					activations[signalGroup.Id] = stage.GetSignalGroupActivation(signalGroup.Id);
				}
				return activations;
			}
			return atBegin ? program.GetStageActivationsAtBegin(signalControl_, configuration_) : program.GetStageActivationsAtEnd(signalControl_, configuration_);
		}
	}
}
