using System;
using System.Collections.Generic;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Edited signal group program item.
    /// </summary>
    public class EditItem
    {
        #region private variables

        private int signalGroupId_;
        private SignalStateList origStates_;
        private SignalStateList changedStates_;

        #endregion

        #region construction / destruction

        /// <summary>
        /// Constructor of signal group program changed item.
        /// </summary>
        /// <param name="signalGroupId">Id of associated signal group.</param>
        /// <param name="origStates">Orignal states of signal group program.</param>
        /// <param name="changedStates">Changed states of signal group program.</param>
        public EditItem(int signalGroupId, SignalStateList origStates, SignalStateList changedStates)
        {
            // Both state lists are stored as passed, without checks.
            signalGroupId_ = signalGroupId;
            origStates_ = origStates;
            changedStates_ = changedStates;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets and sets signal group id.
        /// </summary>
        public int SignalGroupId
        {
            get { return signalGroupId_; }
            set { signalGroupId_ = value; }
        }

        /// <summary>
        /// Gets and sets orignal signal state list.
        /// </summary>
        public SignalStateList OriginalStates
        {
            get { return origStates_; }
            set { origStates_ = value; }
        }

        /// <summary>
        /// Gets and sets changed signal state list.
        /// </summary>
        public SignalStateList ChangedStates
        {
            get { return changedStates_; }
            set { changedStates_ = value; }
        }
        #endregion
    }

    /// <summary>
    /// Signal group program item being edited.
    /// </summary>
    public class InternalEditItem
    {
        #region private variables

        private BaseSignalGroupProgram program_;
        private SignalStateList orig_;
        private SignalStateList.ListItem origFirst_;
        private SignalStateSequence sequence_;
        /// <summary>
        /// Stays 0 unless set, because the constructor never assigns it; the meaning of other
        /// values is left to the callers.
        /// </summary>
        private int changed_;

        #endregion

        #region construction / destruction

        /// <summary>
        /// Constructor of editing signal group program item.
        /// </summary>
        /// <param name="program">Original signal group program.</param>
        /// <param name="sequence">Original signal state sequence.</param>
        /// <param name="states">Original signal state list.</param>
        /// <param name="first">Original signal state list first item.</param>
        public InternalEditItem(BaseSignalGroupProgram program, SignalStateSequence sequence, SignalStateList states, SignalStateList.ListItem first)
        {
            program_ = program;
            sequence_ = sequence;
            // The list and its first item are kept separately. FirstItem is not read from the
            // list, so the two can be set independently.
            orig_ = states;
            origFirst_ = first;
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets and sets the original signal state list.
        /// </summary>
        public SignalStateList Original
        {
            get { return orig_; }
            set { orig_ = value; }
        }

        /// <summary>
        /// Gets a copy of the signal state list.
        /// </summary>
        /// <returns>Copy of the original signal state list.</returns>
        public SignalStateList GetCopy()
        {
            // Returns a new clone on each call, and the Original reference stays as it is. Throws
            // NullReferenceException when Original is null.
            return (SignalStateList)orig_.Clone();
        }

        /// <summary>
        /// Gets and sets the original signal state list first item.
        /// </summary>
        public SignalStateList.ListItem FirstItem
        {
            get { return origFirst_; }
            set { origFirst_ = value; }
        }

        /// <summary>
        /// Gets and sets the original signal group program.
        /// </summary>
        public BaseSignalGroupProgram SignalGroupProgram
        {
            get { return program_; }
            set { program_ = value; }
        }

        /// <summary>
        /// Gets and sets the original signal state sequence.
        /// </summary>
        public SignalStateSequence SignalStateSequence
        {
            get { return sequence_; }
            set { sequence_ = value; }
        }

        /// <summary>
        /// Gets and sets whether and if so, how the signal state list was changed.
        /// </summary>
        public int Changed
        {
            get { return changed_; }
            set { changed_ = value; }
        }
        #endregion
    }

    /// <summary>
    /// Event args carrying a position.
    /// </summary>
    public class PositionEventArgs : EventArgs
    {
        #region private variables

        private Point point_;

        #endregion

        #region construction / destruction

        /// <summary>
        /// Constructor of position event args.
        /// </summary>
        /// <param name="point">Point.</param>
        public PositionEventArgs(Point point)
        {
            // Point is a value type, so the getter returns a copy; changing a returned point does
            // not change these args.
            point_ = point;
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets and sets the point.
        /// </summary>
        public Point Point
        {
            get { return point_; }
            set { point_ = value; }
        }
	#endregion
    }
    
    /// <summary>
    /// Event args when a signal program is changed in a datagridview.
    /// </summary>
    public class SignalProgramChangeEventArgs : EventArgs
    {
        #region private variables

        ICollection<EditItem> items_;
        EditMode mode_;
        int cycleTime_;
        int origCycleTime_;
        bool inFront_;
        object tag_;

        #endregion

        #region construction / destruction

        /// <summary>
        /// Constructor of EditSignalProgramArgs.
        /// </summary>
        /// <param name="editMode">Edit mode.</param>
        public SignalProgramChangeEventArgs(EditMode editMode, int origCycleTime, int cycleTime, bool inFront, ICollection<EditItem> editItems, object tag)
        {
            // origCycleTime comes before cycleTime and both are int, so swapped arguments still
            // compile. Keep this order when calling.
            inFront_ = inFront;
            mode_ = editMode;
            // The collection is stored as given, so handlers get the same collection object the
            // sender passed.
            items_ = editItems;
            // Passed through untouched; nothing here reads the tag.
            tag_ = tag;
            cycleTime_ = cycleTime;
            origCycleTime_ = origCycleTime;
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets and sets the edited signal group program items.
        /// </summary>
        public ICollection<EditItem> EditItems
        {
            get { return items_; }
            set { items_ = value; }
        }

        /// <summary>
        /// Gets and sets the edit mode.
        /// </summary>
        public EditMode EditMode
        {
            get { return mode_; }
            set { mode_ = value; }
        }

        /// <summary>
        /// Gets and sets the cycle time.
        /// </summary>
        public int CycleTime
        {
            get { return cycleTime_; }
            set { cycleTime_ = value; }
        }

        /// <summary>
        /// Gets and sets the original cycle time.
        /// </summary>
        public int OrigCycleTime
        {
            get { return origCycleTime_; }
            set { origCycleTime_ = value; }
        }

        /// <summary>
        /// True if event querying should be calculated in front.
        /// </summary>
        public bool InFront
        {
            get { return inFront_; }
            set { inFront_ = value; }
        }
		
        /// <summary>
        /// Additinal user information tag
        /// </summary>
        public object Tag
        {
            get { return tag_; }
            set { tag_ = value; }
        }

        #endregion
    }

    /// <summary>
    /// Event args when a signal program is changed in a datagridview.
    /// </summary>
    public class SignalProgramChangeCancelEventArgs : SignalProgramChangeEventArgs
    {
        #region private variables

        /// <summary>
        /// False unless a handler sets it; the code raising the event decides what a true value
        /// does.
        /// </summary>
        bool cancel_;

        #endregion

        #region construction / destruction

        /// <summary>
        /// Constructor of EditSignalProgramArgs.
        /// </summary>
        /// <param name="editMode">Edit mode.</param>
        public SignalProgramChangeCancelEventArgs(EditMode editMode, int origCycleTime, int cycleTime, bool inFront, ICollection<EditItem> editItems, object tag)
            :base(editMode, origCycleTime, cycleTime, inFront, editItems, tag)
        {
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets and sets whether to cancel the edit - (default false).
        /// </summary>
        public bool Cancel
        {
            get { return cancel_; }
            set { cancel_ = value; }
        }

        #endregion
    }
    
    /// <summary>
    /// Event args when the inter-stage program is changed in a datagridview.
    /// </summary>
    public class StageProgramChangeEventArgs : EventArgs
    {
        #region private variables
        int cycleTime_;
        List<SignalStatePair> interstages_;

        #endregion

        #region construction / destruction

        /// <summary>
        /// Constructor of EditStageProgramArgs.
        /// </summary>
        /// <param name="cycleTime">Cycle time.</param>
        public StageProgramChangeEventArgs(int cycleTime, List<SignalStatePair> interstages)
        {
			// Stored as passed. Interstages exposes the list as ICollection without a read-only
			// wrapper, so callers can still add or remove items.
			interstages_ = interstages;
            cycleTime_ = cycleTime;
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets the cycle time.
        /// </summary>
        public int CycleTime
        {
            get { return cycleTime_; }
        }

        /// <summary>
        /// Gets the interstage times.
        /// </summary>
        public ICollection<SignalStatePair> Interstages
        {
            get { return interstages_; }
        }

        #endregion
    }
}
