using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command to change signal control properties.
    /// </summary>
    public class ChangeSignalControlCommand : ICommand
    {
        #region private stuff

        /// <summary>
        /// After Do these fields hold the values that were replaced, so Do and Undo are the same
        /// swap and can alternate any number of times.
        /// </summary>
        private string name_;
        private SignalControl signalControl_;
        private string description_;
        private string notes_;
        private int defaultIntergreenMatrix_;
        /// <summary>
        /// One action per stage or interstage program, each putting back the intergreen matrix that
        /// program had before the last Do.
        /// </summary>
        private List<Action> restoreIntergreens_ = new List<Action>();

        #endregion private stuff

        #region public interface

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeSignalControlCommand"/> class.
        /// </summary>
        /// <param name="signalControl">the signal control to change.</param>
        /// <param name="name">the signal control's new name.</param>
        /// <param name="defaultIntergreenMatrix">Id of new intergreen matrix to set as default.</param>
        /// <param name="notes">new user notes for the signal control</param>
        public ChangeSignalControlCommand(SignalControl signalControl, string name, int defaultIntergreenMatrix, string notes)
        {
            signalControl_ = signalControl;
            name_ = name;
            notes_ = notes;
            defaultIntergreenMatrix_ = defaultIntergreenMatrix;

            // Built once from the Id, so a later rename does not change the description.
            description_ = String.Format(Translator.Translate("Change properties of signal control {0}."), signalControl_.Id);
        }

        /// <summary>
        /// provide informal description of the command
        /// </summary>
        public string Description { get { return description_; } }

        /// <summary>
        /// perform command
        /// </summary>
        /// <param name="sender">the object issuing the command</param>
        public void Do(object sender)
        {
            // make swap

            string tmp = signalControl_.Name;
            signalControl_.Name = name_;
            name_ = tmp;

            tmp = signalControl_.Notes;
            signalControl_.Notes = notes_;
            notes_ = tmp;

            int tmpInt = signalControl_.DefaultIntergreenMatrix;
            signalControl_.DefaultIntergreenMatrix = defaultIntergreenMatrix_;
            defaultIntergreenMatrix_ = tmpInt;
            // Capture again on every Do, so a redo after an undo stores the current values instead
            // of adding to actions from earlier runs.
            restoreIntergreens_.Clear();
            foreach (BaseSignalProgram signalProgram in signalControl_.SignalPrograms)
            {
                // Only stage programs take the new default matrix; other program kinds keep their
                // own.
                if (signalProgram is StageProgram)
                {
                    // previous is declared inside the loop, so each action keeps its own program
                    // and value.
                    var previous = signalProgram.Intergreens;
                    restoreIntergreens_.Add(() => signalProgram.Intergreens = previous);
                    signalProgram.Intergreens = signalControl_.DefaultIntergreenMatrix;
                }
            }
            foreach (InterstageProgram interstageProgram in signalControl_.InterstagePrograms)
            {
                var previous = interstageProgram.Intergreens;
                restoreIntergreens_.Add(() => interstageProgram.Intergreens = previous);
                interstageProgram.Intergreens = signalControl_.DefaultIntergreenMatrix;
            }
        }

        /// <summary>
        /// undo command
        /// </summary>
        /// <param name="sender">the object issuing the command</param>
        public void Undo(object sender)
        {
            string tmp = signalControl_.Name;
            signalControl_.Name = name_;
            name_ = tmp;

            tmp = signalControl_.Notes;
            signalControl_.Notes = notes_;
            notes_ = tmp;

            int tmpInt = signalControl_.DefaultIntergreenMatrix;
            signalControl_.DefaultIntergreenMatrix = defaultIntergreenMatrix_;
            defaultIntergreenMatrix_ = tmpInt;
            // First reset to the restored default; the restore actions below then put back each
            // program's own earlier matrix, so they must run last.
            foreach (BaseSignalProgram signalProgram in signalControl_.SignalPrograms)
            {
                if (signalProgram is StageProgram)
                {
                    signalProgram.Intergreens = signalControl_.DefaultIntergreenMatrix;
                }
            }
            foreach (InterstageProgram interstageProgram in signalControl_.InterstagePrograms)
            {
                interstageProgram.Intergreens = signalControl_.DefaultIntergreenMatrix;
            }
            foreach (Action restore in restoreIntergreens_)
            {
                restore();
            }
        }

        /// <summary>
        /// check command preconditions
        /// </summary>
        /// <param name="sender">the object issuing the command</param>
        /// <returns><c>false</c> if command can not be performed</returns>
        public bool Check(object sender)
        {
            // There are no preconditions; the command can always be performed.
            return true;
        }

        #endregion public interface
    }
}
