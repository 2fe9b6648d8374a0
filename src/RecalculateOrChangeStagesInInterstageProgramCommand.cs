namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Command to recalculate an interstage program from the activations of its stages and the intergreens
	/// (<see cref="InterstageProgram.InitializeOptimal(SignalControl, Configuration, UserConfiguration)"/>), after
	/// giving it other stages to lead from and to if asked: the signal groups with a known activation in a stage get a
	/// signal group program, those unknown in both stages lose theirs.
	/// </summary>
	public class RecalculateOrChangeStagesInInterstageProgramCommand : ICommand
	{
		private SignalControl signalControl_;
		private Configuration configuration_;
		private UserConfiguration userConfiguration_;
		private int id_;
		private bool changeStages_;
		private int fromStage_;
		private int toStage_;
		private string description_;

		// A copy of the program before the command.
		private InterstageProgram oldProgram_;

		/// <summary>
		/// Creates the command to recalculate the interstage program.
		/// </summary>
		/// <param name="signalControl">The signal control holding the interstage program.</param>
		/// <param name="configuration">The configuration.</param>
		/// <param name="userConfiguration">The user configuration (optimization preferences).</param>
		/// <param name="id">The id of the interstage program.</param>
		public RecalculateOrChangeStagesInInterstageProgramCommand(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, int id)
		{
			signalControl_ = signalControl;
			configuration_ = configuration;
			userConfiguration_ = userConfiguration;
			id_ = id;
			description_ = string.Format(Translator.Translate("Recalculate interstage {0}"), id);
		}

		/// <summary>
		/// Creates the command to give the interstage program other stages and recalculate it.
		/// </summary>
		/// <param name="signalControl">The signal control holding the interstage program.</param>
		/// <param name="configuration">The configuration.</param>
		/// <param name="userConfiguration">The user configuration (optimization preferences).</param>
		/// <param name="id">The id of the interstage program.</param>
		/// <param name="fromStage">The id of the stage to lead from (0: unknown).</param>
		/// <param name="toStage">The id of the stage to lead to (0: unknown).</param>
		public RecalculateOrChangeStagesInInterstageProgramCommand(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, int id, int fromStage, int toStage)
			: this(signalControl, configuration, userConfiguration, id)
		{
			changeStages_ = true;
			fromStage_ = fromStage;
			toStage_ = toStage;
			description_ = string.Format(Translator.Translate("Change stages of interstage {0}"), id);
		}

		/// <summary>
		/// Gets the description of the command.
		/// </summary>
		public string Description
		{
			get { return description_; }
		}

		/// <summary>
		/// Changes the stages (if asked) and recalculates the interstage program.
		/// </summary>
		/// <param name="sender">The object telling the command to do something.</param>
		public void Do(object sender)
		{
			InterstageProgram program = signalControl_.GetInterstageProgram(id_);
			oldProgram_ = (InterstageProgram)program.Clone();

			if (!Recalculate(program))
			{
				Restore(program);
			}
		}

		/// <summary>
		/// Restores the interstage program as it was before.
		/// </summary>
		/// <param name="sender">The object telling the command to do something.</param>
		public void Undo(object sender)
		{
			Restore(signalControl_.GetInterstageProgram(id_));
		}

		/// <summary>
		/// Checks that the interstage program and the stages exist and the recalculation finds a solution (tried on a copy).
		/// </summary>
		/// <param name="sender">The object asking.</param>
		/// <returns>True if the command can be done.</returns>
		public bool Check(object sender)
		{
			InterstageProgram program = signalControl_.GetInterstageProgram(id_);
			if (program == null)
			{
				return false;
			}
			if (changeStages_ && ((fromStage_ != 0 && signalControl_.GetStage(fromStage_) == null) || (toStage_ != 0 && signalControl_.GetStage(toStage_) == null)))
			{
				return false;
			}
			return Recalculate((InterstageProgram)program.Clone());
		}

		private bool Recalculate(InterstageProgram program)
		{
			if (changeStages_)
			{
				program.FromStage = fromStage_;
				program.ToStage = toStage_;
			}

			Stage fromStage = signalControl_.GetStage(program.FromStage);
			Stage toStage = signalControl_.GetStage(program.ToStage);
			foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
			{
				StageActivation fromActivation = (fromStage == null) ? StageActivation.Unknown : fromStage.GetSignalGroupActivation(signalGroup.Id);
				StageActivation toActivation = (toStage == null) ? StageActivation.Unknown : toStage.GetSignalGroupActivation(signalGroup.Id);
				if (fromActivation != StageActivation.Unknown || toActivation != StageActivation.Unknown)
				{
					if (program.GetSignalGroupProgram(signalGroup.Id) == null)
					{
						program.AddSignalGroupProgram(signalGroup.Id, signalControl_, configuration_);
					}
				}
				else if (fromStage != null && toStage != null)
				{
					program.RemoveSignalGroupProgram(signalGroup.Id);
				}
			}

			return program.InitializeOptimal(signalControl_, configuration_, userConfiguration_);
		}

		private void Restore(InterstageProgram program)
		{
			program.FromStage = oldProgram_.FromStage;
			program.ToStage = oldProgram_.ToStage;
			InterstageProgramCopies.Restore(program, oldProgram_);
		}
	}
}
