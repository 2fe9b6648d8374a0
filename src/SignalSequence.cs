/*
 * A named, ordered list of signal states with lookup by display value.
 */
namespace DRAVOLIA.Vision.Vissig
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;

    [DebuggerDisplay("{id_} ({name_})")]
    public class SignalSequence
    {
        private int id_;
        private string name_;
        /// <summary>
        /// Kept in insertion order; AddSignalState does not reject duplicates or null.
        /// </summary>
        private List<SignalState> states_ = new List<SignalState>();

        public SignalSequence( int id )
        {
	        id_       = id;
        }

        public int Id 
        {
            get { return id_ ; }
            set { id_ = value ; }
        }
        public string Name 
        {
            get { return name_ ; }
            set { name_ = value ; }
        }

        public ReadOnlyCollection<SignalState> States
        {
            get { return states_.AsReadOnly(); }
        }

        public void AddSignalState( SignalState state )
        {
            states_.Add(state);
        }

        public SignalState GetSignalState(int state)
        {
            // A linear search that returns the first state whose Display matches, or null; if two
            // states share a Display, the one added earlier wins.
            foreach (SignalState st in states_)
            {
                if ( st.Display == state )
                {
                    return st;
                }
            }
            return null;
        }
    }
}
