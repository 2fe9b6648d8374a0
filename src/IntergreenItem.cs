/*
 * Holds one intergreen requirement, a time tied to a clearing and an entering signal group id,
 * with value equality over all three fields and a field-by-field clone.
 */
namespace DRAVOLIA.Vision.Vissig
{
    using System;

    [Serializable]
    public class IntergreenItem : ICloneable
    {
        private int enteringSg_;
        private int clearingSg_;
        private int time_;

        /// <summary>
        /// The parameter order is clearing first, then entering, which matches the (clearingSg,
        /// enteringSg) order that IntergreenMatrix.GetItem uses for lookups.
        /// </summary>
        public IntergreenItem( int clearingSg, int enteringSg, int time )
        {
            enteringSg_  = enteringSg;
            clearingSg_  = clearingSg;
            time_        = time;
        }

        public override bool Equals(object obj)
	    {
            IntergreenItem tmp = (IntergreenItem) obj;
		    return tmp.EnteringSg == EnteringSg && tmp.ClearingSg == ClearingSg && tmp.Time == Time;
	    }

	    public override int GetHashCode()
	    {
		    // The hash is built from the same three fields that Equals compares, so equal items
		    // hash alike.
		    return ("IntergreenItem(" + EnteringSg.ToString() + "|" + ClearingSg.ToString() + "|" + Time.ToString() + ")").GetHashCode();
        }

        public int EnteringSg
        {
            get { return enteringSg_; }
            set { enteringSg_ = value; }
        }
        
        public int ClearingSg
        {
            get { return clearingSg_; }
            set { clearingSg_ = value; }
        }

        public int Time
        {
            get { return time_; }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
