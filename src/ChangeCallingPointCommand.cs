namespace DRAVOLIA.Vision.Vissig
{
#region Using directives


#endregion
/// <summary>
/// Command to change an existing @a CallingPoint.
/// </summary>
internal class ChangeCallingPointCommand : ICommand
{
	private SignalControl signalControl_;
	private int id_;
	private string description_;

	private int newId_;
	private string newName_;
	private string newNotes_;

	/// <summary>
	/// These lists record which pairs held the point as a log-in or log-off point. Remove fills
	/// them, and Add consumes them and then sets them to null, so they only live within one Do or
	/// Undo.
	/// </summary>
	private System.Collections.Generic.List<CallingPointPair> cppsHavingLogInCallingPoint_;
	private System.Collections.Generic.List<CallingPointPair> cppsHavingLogOffCallingPoint_;
	
	/// <summary>
	/// Create a new @a ChangeCallingPointCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl that contains the @a CallingPoint.</param>
	/// <param name="id">The old id of the @a CallingPoint.</param>
	/// <param name="newId">The new id of the @a CallingPoint.</param>
	/// <param name="newName">The new name of the @a CallingPoint.</param>
	/// <param name="newNotes">The new notes of the @a CallingPoint.</param>
	public ChangeCallingPointCommand(SignalControl signalControl, int id, int newId, string newName, string newNotes)
	{
		signalControl_ = signalControl;
		id_ = id;
		newId_ = newId;
		newName_ = newName;
		newNotes_ = newNotes;
		
		// The point with the old id must exist at construction, because its name is read here.
		Description = string.Format(Translator.DoBalanceTranslation("Change calling point {0}."), signalControl_.GetCallingPoint(id).Name);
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
	/// This swaps rather than assigns. The old name and notes end up in the new fields, so calling
	/// it again in Undo restores them.
	/// </summary>
	private void changeStrings(CallingPoint callingPoint)
	{
		string temporaryString = callingPoint.Name;
		callingPoint.Name = newName_;
		newName_ = temporaryString;

		temporaryString = callingPoint.Notes;
		callingPoint.Notes = newNotes_;
		newNotes_ = temporaryString;
	}

	/// <summary>
	/// Iterate over all calling-point pairs and remove the given calling-point from all log-in, log-off points.
	/// </summary>
	/// <param name="callingPoint">The to be removed calling-point.</param>
	public void RemoveCallingPointFromCallingPointPairs(CallingPoint callingPoint)
	{
		cppsHavingLogInCallingPoint_ = new System.Collections.Generic.List<CallingPointPair>();
		cppsHavingLogOffCallingPoint_ = new System.Collections.Generic.List<CallingPointPair>();
		
		foreach (CallingPointPair callingPointPair in signalControl_.CallingPointPairs)
		{
			callingPoint.RemoveFromLogPoints(callingPointPair, callingPointPair.LogInPoints, cppsHavingLogInCallingPoint_);
			callingPoint.RemoveFromLogPoints(callingPointPair, callingPointPair.LogOffPoints, cppsHavingLogOffCallingPoint_);
		}	
	}
	
	/// <summary>
	/// Iterate over all calling-point pairs and add the given calling-point to all affected log-in, log-off points.
	/// </summary>
	/// <param name="callingPoint">The to be added calling-point.</param>
	public void AddCallingPointToCallingPointPairs(CallingPoint callingPoint)
	{
		foreach (CallingPointPair callingPointPair in signalControl_.CallingPointPairs)
		{
			callingPoint.AddToLogPoints(callingPointPair, callingPointPair.LogInPoints, cppsHavingLogInCallingPoint_);
			callingPoint.AddToLogPoints(callingPointPair, callingPointPair.LogOffPoints, cppsHavingLogOffCallingPoint_);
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
		CallingPoint callingPoint = signalControl_.GetCallingPoint(id_);

		// The point is taken out of every pair before its id or strings change and is put back
		// afterwards. Add must follow Remove, because it reads the lists Remove filled.
		RemoveCallingPointFromCallingPointPairs(callingPoint);
		
		// When the id stays the same, the rename is skipped.
		if (callingPoint.Id != newId_)
			signalControl_.RenameCallingPoint(callingPoint.Id, newId_);
			
		changeStrings(callingPoint);
		
		AddCallingPointToCallingPointPairs(callingPoint);
	}
	
	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		// Do has renamed the point to newId_, so Undo must look it up by that id.
		CallingPoint callingPoint = signalControl_.GetCallingPoint(newId_);
		
		RemoveCallingPointFromCallingPointPairs(callingPoint);

		if (callingPoint.Id != id_)
			signalControl_.RenameCallingPoint(callingPoint.Id, id_);
			
		changeStrings(callingPoint);
		
		AddCallingPointToCallingPointPairs(callingPoint);
	}
	
	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		// This only tests that both ids are positive. It does not test whether newId_ is free.
		return (id_ > 0) && (newId_ > 0);
	}
} /* ChangeCallingPointCommand */
}
