namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Command to change the duration of an interstage program by moving its begin (start, relative to the
	/// current begin) and its end: the signal states running on from the 'from' stage and into the 'to' stage
	/// take up the difference, the switches inside keep their times relative to each other.
	/// </summary>
	public class ChangeCycleTimeInInterstageProgramCommand : ChangeCycleTimeInBaseSignalProgramCommand
	{
		/// <summary>
		/// Creates the command.
		/// </summary>
		/// <param name="configuration">The configuration.</param>
		/// <param name="signalControl">The signal control holding the interstage program.</param>
		/// <param name="id">The id of the interstage program.</param>
		/// <param name="start">The new begin relative to the current one [ms] (negative: earlier).</param>
		/// <param name="end">The new end relative to the current begin [ms].</param>
		public ChangeCycleTimeInInterstageProgramCommand(Configuration configuration, SignalControl signalControl, int id, int start, int end)
			: base(configuration, signalControl, id, start, end, false, true)
		{
			string format = "N" + configuration.GetFractionalDigits().ToString();
			Description = string.Format(Translator.Translate("Change duration of interstage {0} to {1} sec."), id,
				((end - start) * 0.001).ToString(format));
		}

		/// <summary>
		/// Checks that the new begin is not after the first switch and the new end not before the last switch of any signal group.
		/// </summary>
		/// <param name="sender">The object asking.</param>
		/// <returns>True if the command can be done.</returns>
		public override bool Check(object sender)
		{
			InterstageProgram program = SignalControl.GetInterstageProgram(Id);
			if (program == null || EndTime < StartTime)
			{
				return false;
			}

			foreach (BaseSignalGroupProgram signalGroupProgram in program.SignalGroupPrograms)
			{
				SignalStateSequence sequence = Configuration.GetSignalStateSequence(signalGroupProgram.SignalSequence);
				if (sequence == null || signalGroupProgram.ComputeStatesFromCommands(sequence) == null)
				{
					return false;
				}

				int minimalEnd;
				int maximalStart;
				((SignalGroupInterstageProgram)signalGroupProgram).GetMinimalEndAndMaximalStart(out minimalEnd, out maximalStart, SignalControl, Configuration);
				if (StartTime > maximalStart || EndTime < minimalEnd)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Gets the interstage program.
		/// </summary>
		protected override SignalGroupBasedSignalProgram GetSignalProgram(int id)
		{
			return SignalControl.GetInterstageProgram(id);
		}
	}
}
