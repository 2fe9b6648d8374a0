using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Copies of interstage programs that a command takes before it recalculates them, to give the programs
    /// their cycle times and signal group programs back on undo (or the recalculated ones on redo).
    /// </summary>
    internal static class InterstageProgramCopies
    {
        /// <summary>
        /// Copies the interstage programs with the given ids (those that exist).
        /// </summary>
        /// <param name="signalControl">The signal control holding the interstage programs.</param>
        /// <param name="ids">The ids of the interstage programs; null for none.</param>
        /// <returns>The copies.</returns>
        public static List<InterstageProgram> Copy(SignalControl signalControl, ICollection<int> ids)
        {
            List<InterstageProgram> copies = new List<InterstageProgram>();
            if (ids != null)
            {
                foreach (int id in ids)
                {
                    InterstageProgram program = signalControl.GetInterstageProgram(id);
                    if (program != null)
                    {
                        copies.Add((InterstageProgram)program.Clone());
                    }
                }
            }
            return copies;
        }

        /// <summary>
        /// Gives each copied interstage program of the signal control the cycle times and signal group programs of its copy.
        /// </summary>
        /// <param name="signalControl">The signal control holding the interstage programs.</param>
        /// <param name="copies">The copies.</param>
        public static void Restore(SignalControl signalControl, List<InterstageProgram> copies)
        {
            foreach (InterstageProgram copy in copies)
            {
                Restore(signalControl.GetInterstageProgram(copy.Id), copy);
            }
        }

        /// <summary>
        /// Gives an interstage program the cycle time, the virtual cycle time and (copies of) the signal group programs of a copy.
        /// </summary>
        /// <param name="program">The interstage program.</param>
        /// <param name="copy">The copy.</param>
        public static void Restore(InterstageProgram program, InterstageProgram copy)
        {
            program.CycleTime = copy.CycleTime;
            program.VirtualCycleTime = copy.VirtualCycleTime;
            program.ClearSignalGroupPrograms();
            foreach (BaseSignalGroupProgram signalGroupProgram in copy.SignalGroupPrograms)
            {
                BaseSignalGroupProgram restored = (BaseSignalGroupProgram)signalGroupProgram.Clone();
                restored.SignalProgram = program;
                program.AddSignalGroupProgram(restored);
            }
        }
    }
}
