/*
 * Pairs a signal program id with a From value; plain data with no logic or checks.
 */
namespace DRAVOLIA.Vision.Vissig
{
    public class SignalProgramItem
    {
        private int from_;
	    private int signalProgramId_;

        public int From
        {
            get
            {
                return from_;
            }

            set
            {
                from_ = value;
            }
        }

        public int SignalProgramId
        {
            get
            {
                return signalProgramId_;
            }

            set
            {
                signalProgramId_ = value;
            }
        }
    }
}
