/*
 * Contract for interactive editing of a signal group program at a millisecond position under a
 * SignalProgramStyle. GetEditMode and IsEditModeAllowed let a caller choose a mode. BeginEdit
 * returns an EditMode, which DoEditing, CommitEditing and CancelEditing take back.
 * GetStatusMessage gives text for a mode at a position.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public interface SignalProgramLogic
	{
		EditMode BeginEdit(int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style);
		bool DoEditing(EditMode editMode, int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style);
		bool CommitEditing(EditMode editMode, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style, object tag);
		void CancelEditing(EditMode editMode, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style);
		EditMode GetEditMode(int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style);
		bool IsEditModeAllowed(EditMode mode, BaseSignalGroupProgram signalGroupProgram, int msecs, bool inFront, SignalProgramStyle style);
		string GetStatusMessage(EditMode mode, BaseSignalGroupProgram signalGroupProgram, int msecs, SignalProgramStyle style);
	}
}
