using System;

namespace DRAVOLIA.Vision.Vissig
{
#region Using directives


#endregion
/// <summary>
/// Command to remove an existing @a CallingPoint.
/// </summary>
internal class RemoveCallingPointCommand : ICommand
{
	private SignalControl signalControl_;
	private int id_;
	private string description_;
	/// <summary>
	/// The instance is captured at construction, so Undo re-adds the same object with its name,
	/// notes and id.
	/// </summary>
	private CallingPoint callingPoint_;
	
	/// <summary>
	/// These lists record which pairs had the point as a log-in or log-off point. Do fills them,
	/// and Undo restores from them and then sets them to null.
	/// </summary>
	private System.Collections.Generic.List<CallingPointPair> cppsHavingLogInCallingPoint_;
	private System.Collections.Generic.List<CallingPointPair> cppsHavingLogOffCallingPoint_;

	/// <summary>
	/// Create a new @a RemoveCallingPointCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl to remove the @a CallingPoint from.</param>
	/// <param name="id">The id of the @a CallingPoint.</param>
	public RemoveCallingPointCommand(SignalControl signalControl, int id)
	{
		signalControl_ = signalControl;
		id_ = id;
		
		callingPoint_ = signalControl_.GetCallingPoint(id_);
		
		// The point must exist at construction, because its name is read here.
		Description = string.Format(Translator.DoBalanceTranslation("Remove calling point {0}."), callingPoint_.Name);
	}

	/// <summary>
	/// Get the description of this command.
	/// </summary>
	/// <returns>The description.</returns>
	public string Description
	{
		get
		{
			return description_;
		}
		protected set
		{
			description_ = value;
		}
	}
	
	/// <summary>
	/// Iterate over all log-in and log-off points and remove a given calling point.
	/// </summary>
	/// <param name="callingPointPair">The <see cref="CallingPointPair"/> to remove the calling point from.</param>
	/// <param name="logPoints">The <see cref="BaseObject"/> to remove the calling point from.</param>
	/// <param name="cppsHavingLogCallingPoint">A <see cref="System.Collections.Generic.List{T}"/> with all <see cref="CallingPointPair"/>'s affected.</param>
	public void DoRemoveCallingPointFromLogPoints(CallingPointPair callingPointPair, System.Collections.Generic.ICollection<BaseObject> logPoints, System.Collections.Generic.List<CallingPointPair> cppsHavingLogCallingPoint)
	{
		// Only pairs that really held the point are recorded, so Undo re-links exactly those.
		if (logPoints.Contains(callingPoint_))
		{
			cppsHavingLogCallingPoint.Add(callingPointPair);
			logPoints.Remove(callingPoint_);
		}
	}

	/// <summary>
	/// Iterate over all log-in and log-off points and remove the given calling-point.
	/// </summary>
	public void DoRemoveCallingPointFromObjects()
	{
		// The lists are rebuilt on each Do, so a redo records the state at that moment.
		cppsHavingLogInCallingPoint_ = new System.Collections.Generic.List<CallingPointPair>();
		cppsHavingLogOffCallingPoint_ = new System.Collections.Generic.List<CallingPointPair>();

		foreach (CallingPointPair callingPointPair in signalControl_.CallingPointPairs)
		{
			DoRemoveCallingPointFromLogPoints(callingPointPair, callingPointPair.LogInPoints, cppsHavingLogInCallingPoint_);
			DoRemoveCallingPointFromLogPoints(callingPointPair, callingPointPair.LogOffPoints, cppsHavingLogOffCallingPoint_);
		}
	}
	
	/// <summary>
	/// Iterate over all log-in and log-off points and readd the given calling-point.
	/// </summary>
	/// <param name="callingPointPair">The <see cref="CallingPointPair"/> to add the calling-point to.</param>
	/// <param name="logPoints">The <see cref="BaseObject"/> that should include the given calling-point.</param>
	/// <param name="cppsHavingLogCallingPoint">A <see cref="System.Collections.Generic.List{T}"/> with all <see cref="CallingPointPair"/>'s affected.</param>
	public void UndoRemoveCallingPointFromLogPoints(CallingPointPair callingPointPair, System.Collections.Generic.ICollection<BaseObject> logPoints, System.Collections.Generic.List<CallingPointPair> cppsHavingLogCallingPoint)
	{
		// This passes on the list filled during Do for this log-in or log-off side.
		callingPoint_.AddToLogPoints(callingPointPair, logPoints, cppsHavingLogCallingPoint);
	}

	/// <summary>
	/// Iterate over all log-in and log-off points and readd the removed calling-point.
	/// </summary>
	public void UndoRemoveCallingPointFromObjects()
	{
		foreach (CallingPointPair callingPointPair in signalControl_.CallingPointPairs)
		{
			UndoRemoveCallingPointFromLogPoints(callingPointPair, callingPointPair.LogInPoints, cppsHavingLogInCallingPoint_);
			UndoRemoveCallingPointFromLogPoints(callingPointPair, callingPointPair.LogOffPoints, cppsHavingLogOffCallingPoint_);
		}
		
		cppsHavingLogInCallingPoint_ = null;
		cppsHavingLogOffCallingPoint_ = null;
	}
				
	/// <summary>
	/// Execute this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Do(object sender)
	{
		// References in the pairs are cleared before the point itself leaves the signal control.
		// Undo reverses both steps.
		DoRemoveCallingPointFromObjects();
		
		signalControl_.RemoveCallingPoint(id_);
	}

	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		// The pairs are re-linked first, and then the same instance is added back under its id.
		UndoRemoveCallingPointFromObjects();
		
		signalControl_.AddCallingPoint(callingPoint_);
	}
	
	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		// Removal is sensible only while a point with this id exists.
		return signalControl_.GetCallingPoint(id_) != null;
	}
} /* RemoveCallingPointCommand */
}
