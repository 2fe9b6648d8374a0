/*
 * Pairs a signal state definition with a signal state run and display-type flags, exposing the
 * definition and flags read-only while letting callers replace the run. ToString builds a
 * translated label from the definition name, a red or green marker taken from whether the run's
 * state is closed, and an optional suffix chosen from the flags.
 */
namespace DRAVOLIA.Vision.Vissig
{
    internal class SignalStateDefinitionItem
    {
        #region private stuff

        private SignalStateRun signalStateRun_;
        private SignalStateDefinition definition_;
        private SignalStateDisplayTypeFlags flags_;

        #endregion private stuff

        #region public interface

        public SignalStateDefinitionItem(SignalStateDefinition definition, SignalStateRun signalStateRun, SignalStateDisplayTypeFlags flags)
        {
            signalStateRun_ = signalStateRun;
            definition_ = definition;
            flags_ = flags;
        }

        /// <summary>
        /// Only a flag value of zero counts as fixed here, although ToString labels both zero and
        /// the Fixed flag as fixed duration.
        /// </summary>
        public bool IsFixed
        {
            get
            {
                return flags_ == 0;
            }
        }

        public SignalStateDefinition SignalStateDefinition
        {
            get
            {
                return definition_;
            }
        }

        public SignalStateDisplayTypeFlags SignalStateDisplayType
        {
            get
            {
                return flags_;
            }
        }

        public SignalStateRun SignalStateRun
        {
            get
            {
                return signalStateRun_;
            }
            set
            {
                signalStateRun_ = value;
            }
        }

        public override string ToString()
        {
            string what;

            // The switch matches the whole flags value, so any value matching none of the listed
            // cases falls to default and the label gets no parenthesised suffix.
            switch (flags_)
            {
                case SignalStateDisplayTypeFlags.Begin: what = Translator.Translate("begin"); break;
                case SignalStateDisplayTypeFlags.End: what = Translator.Translate("end"); break;
                case SignalStateDisplayTypeFlags.Length: what = Translator.Translate("variable duration"); break;
                case 0:
                case SignalStateDisplayTypeFlags.Fixed: what = Translator.Translate("fixed duration"); break;
                default: what = null; break;
            }

            // The run and its state are read without a null check, so a null run set through the
            // property makes this line throw.
            string opened_closed = signalStateRun_.State.IsClosed ? Translator.Translate("(red)") : Translator.Translate("(green)");

            if (what == null)
            {
                return Translator.Translate(definition_.Name) + " " + opened_closed;
            }
            else
            {
                return Translator.Translate(definition_.Name) + " " + opened_closed + " (" + what + ")";
            }
        }

        #endregion public interface
    }
}
