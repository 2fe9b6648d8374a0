using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// The parts of one signal group in the programs of a signal control, each with the program holding it:
    /// its signal group programs and, in the stage programs, its EPICS and BALANCE parameters. A command that
    /// adds or removes a signal group keeps them here to take them out of their programs and put them back.
    /// </summary>
    internal class SignalGroupProgramParts
    {
        private List<KeyValuePair<SignalGroupBasedSignalProgram, BaseSignalGroupProgram>> signalGroupPrograms_ = new List<KeyValuePair<SignalGroupBasedSignalProgram, BaseSignalGroupProgram>>();
        private List<KeyValuePair<StageProgram, EpicsSignalGroupParameter>> epicsParameters_ = new List<KeyValuePair<StageProgram, EpicsSignalGroupParameter>>();
        private List<KeyValuePair<StageProgram, BalanceSignalGroupParameter>> balanceParameters_ = new List<KeyValuePair<StageProgram, BalanceSignalGroupParameter>>();

        /// <summary>
        /// Keeps a signal group program with the program holding it.
        /// </summary>
        /// <param name="program">The program.</param>
        /// <param name="signalGroupProgram">The signal group program.</param>
        public void Add(SignalGroupBasedSignalProgram program, BaseSignalGroupProgram signalGroupProgram)
        {
            signalGroupPrograms_.Add(new KeyValuePair<SignalGroupBasedSignalProgram, BaseSignalGroupProgram>(program, signalGroupProgram));
        }

        /// <summary>
        /// Keeps an EPICS parameter with the stage program holding it.
        /// </summary>
        /// <param name="stageProgram">The stage program.</param>
        /// <param name="parameter">The EPICS parameter.</param>
        public void Add(StageProgram stageProgram, EpicsSignalGroupParameter parameter)
        {
            epicsParameters_.Add(new KeyValuePair<StageProgram, EpicsSignalGroupParameter>(stageProgram, parameter));
        }

        /// <summary>
        /// Keeps a BALANCE parameter with the stage program holding it.
        /// </summary>
        /// <param name="stageProgram">The stage program.</param>
        /// <param name="parameter">The BALANCE parameter.</param>
        public void Add(StageProgram stageProgram, BalanceSignalGroupParameter parameter)
        {
            balanceParameters_.Add(new KeyValuePair<StageProgram, BalanceSignalGroupParameter>(stageProgram, parameter));
        }

        /// <summary>
        /// Forgets all parts.
        /// </summary>
        public void Clear()
        {
            signalGroupPrograms_.Clear();
            epicsParameters_.Clear();
            balanceParameters_.Clear();
        }

        /// <summary>
        /// Puts every part into its program.
        /// </summary>
        public void AddToPrograms()
        {
            foreach (KeyValuePair<SignalGroupBasedSignalProgram, BaseSignalGroupProgram> pair in signalGroupPrograms_)
            {
                pair.Key.AddSignalGroupProgram(pair.Value);
            }
            foreach (KeyValuePair<StageProgram, EpicsSignalGroupParameter> pair in epicsParameters_)
            {
                pair.Key.AddEpicsSignalGroupParameter(pair.Value);
            }
            foreach (KeyValuePair<StageProgram, BalanceSignalGroupParameter> pair in balanceParameters_)
            {
                pair.Key.AddBalanceSignalGroupParameter(pair.Value);
            }
        }

        /// <summary>
        /// Takes every part out of its program.
        /// </summary>
        /// <param name="id">The id of the signal group.</param>
        public void RemoveFromPrograms(int id)
        {
            foreach (KeyValuePair<SignalGroupBasedSignalProgram, BaseSignalGroupProgram> pair in signalGroupPrograms_)
            {
                pair.Key.RemoveSignalGroupProgram(id);
            }
            foreach (KeyValuePair<StageProgram, EpicsSignalGroupParameter> pair in epicsParameters_)
            {
                pair.Key.RemoveEpicsSignalGroupParameter(id);
            }
            foreach (KeyValuePair<StageProgram, BalanceSignalGroupParameter> pair in balanceParameters_)
            {
                pair.Key.RemoveBalanceSignalGroupParameter(id);
            }
        }
    }
}
