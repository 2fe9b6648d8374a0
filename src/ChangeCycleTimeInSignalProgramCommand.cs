/*
 * Changes the cycle time of a signal program selected by id, using the base window 0 to the new
 * cycle, so Do shifts no states. Check tests the cycle against each signal group's minimal times
 * and may switch the command to ignore them.
 */
namespace DRAVOLIA.Vision.Vissig
{
    public class ChangeCycleTimeInSignalProgramCommand : ChangeCycleTimeInBaseSignalProgramCommand
    {
        #region Constructors

        public ChangeCycleTimeInSignalProgramCommand(Configuration configuration, SignalControl signalControl, int id, int cycleTime)
            : base(configuration, signalControl, id, 0, cycleTime, false, false)
        {
        }

        #endregion

        public override bool Check(object sender)
        {
            SignalGroupBasedSignalProgram sgp = SignalControl.GetSignalProgram(Id);
            if (sgp == null || CycleTime <= 0)
            {
                return false;
            }
            foreach (BaseSignalGroupProgram sggp in sgp.SignalGroupPrograms)
            {
                SignalStateSequence stsq = Configuration.GetSignalStateSequence(sggp.SignalSequence);
                SignalStateList stl = sggp.ComputeStatesFromCommands(stsq);

                // A group whose states cannot be computed fails, as does a cycle below the list's
                // minimal cycle time, and either rejects the command.
                int mct = stl != null ? stl.GetMinimalCycleTime(stsq) : 0;
                if (stl == null || CycleTime < mct)
                {
                    IgnoreMinTimes = true;
                    return false;
                }
            }
            foreach (BaseSignalGroupProgram sggp in sgp.SignalGroupPrograms)
            {
                SignalStateSequence ssq = Configuration.GetSignalStateSequence(sggp.SignalSequence);
                int msqt = ssq.GetMinimalTimeForSignalStateSequence(SignalControl.GetSignalGroup(sggp.Id));
                if (sggp.HasSecondGreenTime(ssq))
                {
                    // With a second green time the sequence minimum counts twice, e.g. 20 becomes
                    // 40.
                    msqt *= 2;
                }
                // A cycle too short for a sequence still passes, but with minimal times ignored.
                if (CycleTime < msqt)
                {
                    IgnoreMinTimes = true;
                    return true;
                }
            }
            return true;
        }

        override protected SignalGroupBasedSignalProgram GetSignalProgram(int id)
        {
            SignalControl.GetSignalProgram(id);
            return SignalControl.GetSignalProgram(id);
        }
    }
}
