/*
 * Checks, before a signal program is built, that the default intergreen matrix resolves and that
 * every signal group has a default signal state sequence. It stops at the first failure, shows a
 * message box over view and returns false; true means both checks passed.
 */
using System;
using DRAVOLIA.Vision.Vissig.Utils;

namespace DRAVOLIA.Vision.Vissig
{
    public class SignalProgramUtils
    {
        public static bool CheckPrerequisites(CommonView view, SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration)
        {

            // A missing matrix is reported as an error and a missing sequence only as a warning,
            // but both return false.
            if (signalControl.GetIntergreenMatrix(signalControl.DefaultIntergreenMatrix) == null)
            {
                System.Windows.Forms.MessageBox.Show(view, Translator.Translate("You should create a default intergreen matrix, before you can create a signal program."), Translator.Translate(userConfiguration.DisplayName),
                                                             System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }

            // An empty group list passes this loop.
            foreach (SignalGroup signalGroup in signalControl.SignalGroups)
            {
                if (configuration.GetSignalStateSequence(signalGroup.DefaultSignalSequence) == null)
                {
                    System.Windows.Forms.MessageBox.Show(view, String.Format(Translator.Translate("You have to set a default sequence for signal group {0} before you can create an interstage."), signalGroup.Id), Translator.Translate(userConfiguration.DisplayName),
                                                              System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
            }
            return true;
        }
    }
}
