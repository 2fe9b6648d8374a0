/*
 * An interval given by its begin and length rather than an end point; both can be set and are
 * stored without checks.
 */
namespace DRAVOLIA.Vision.Vissig
{
    public class TimeInterval
    {
        private int begin_;
        private int length_;

        public TimeInterval( int begin, int length )
        {
	        begin_       = begin;
	        length_      = length;
        }

        public int Begin
        {
            get
            {
                return begin_;
            }

            set
            {
                begin_ = value;
            }
        }

        public int Length
        {
            get
            {
                return length_;
            }

            set
            {
                length_ = value;
            }
        }
    }
}
