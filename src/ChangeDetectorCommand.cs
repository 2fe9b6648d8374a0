namespace DRAVOLIA.Vision.Vissig
{
#region Using directives


#endregion
/// <summary>
/// Command to change an existing @a Detector.
/// </summary>
internal class ChangeDetectorCommand : ICommand
{
	private SignalControl signalControl_;
	private int id_;
	private string description_;

	private int newId_;
	private string newName_;
	private string newNotes_;

	/// <summary>
	/// These lists record the pairs that held the detector as a log-in or log-off point. They are
	/// filled in Remove and set to null in Add, so they exist only within one Do or Undo.
	/// </summary>
	private System.Collections.Generic.List<CallingPointPair> cppsHavingLogInDetector_;
	private System.Collections.Generic.List<CallingPointPair> cppsHavingLogOffDetector_;
	
	/// <summary>
	/// Create a new @a ChangeDetectorCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl that contains the @a Detector.</param>
	/// <param name="id">The old id of the @a Detector.</param>
	/// <param name="newId">The new id of the @a Detector.</param>
	/// <param name="newName">The new name of the @a Detector.</param>
	/// <param name="newNotes">The new notes of the @a Detector.</param>
	public ChangeDetectorCommand(SignalControl signalControl, int id, int newId, string newName, string newNotes)
	{
		signalControl_ = signalControl;
		id_ = id;
		newId_ = newId;
		newName_ = newName;
		newNotes_ = newNotes;
		
		// The detector with the old id must exist at construction, because its name is read here.
		Description = string.Format(Translator.DoBalanceTranslation("Change detector {0}."), signalControl_.GetDetector(id).Name);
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
	/// This swaps name and notes with the stored values, so calling it a second time in Undo
	/// restores the originals.
	/// </summary>
	private void changeStrings(Detector detector)
	{
		string temporary = detector.Name;
		detector.Name = newName_;
		newName_ = temporary;

		temporary = detector.Notes;
		detector.Notes = newNotes_;
		newNotes_ = temporary;
	}
	
	/// <summary>
	/// Iterate over all calling-point pairs and remove the given detector from all log-in and log-off points.
	/// </summary>
	/// <param name="detector">The to be removed detector.</param>
	public void RemoveDetectorFromCallingPointPairs(Detector detector)
	{
		// New lists are made on every call, so they reflect the pairs as they are now, not as they
		// were at an earlier Do.
		cppsHavingLogInDetector_ = new System.Collections.Generic.List<CallingPointPair>();
		cppsHavingLogOffDetector_ = new System.Collections.Generic.List<CallingPointPair>();
		
		foreach (CallingPointPair callingPointPair in signalControl_.CallingPointPairs)
		{
			detector.RemoveFromLogPoints(callingPointPair, callingPointPair.LogInPoints, cppsHavingLogInDetector_);
			detector.RemoveFromLogPoints(callingPointPair, callingPointPair.LogOffPoints, cppsHavingLogOffDetector_);
		}	
	}
	
	/// <summary>
	/// Iterate over all calling-point pairs and add the given detector to all affected log-in and log-off points.
	/// </summary>
	/// <param name="detector">The to be added detector.</param>
	public void AddDetectorToCallingPointPairs(Detector detector)
	{
		foreach (CallingPointPair callingPointPair in signalControl_.CallingPointPairs)
		{
			detector.AddToLogPoints(callingPointPair, callingPointPair.LogInPoints, cppsHavingLogInDetector_);
			detector.AddToLogPoints(callingPointPair, callingPointPair.LogOffPoints, cppsHavingLogOffDetector_);
		}	
		
		cppsHavingLogInDetector_ = null;
		cppsHavingLogOffDetector_ = null;
	}	

	/// <summary>
	/// Execute this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Do(object sender)
	{		
		Detector detector = signalControl_.GetDetector(id_);

		// The detector leaves every pair before its id or strings change and rejoins afterwards.
		// The Add step needs the lists this step fills.
		RemoveDetectorFromCallingPointPairs(detector);
		
		if (detector.Id != newId_)
			signalControl_.RenameDetector(detector.Id, newId_);
			
		changeStrings(detector);	

		AddDetectorToCallingPointPairs(detector);		
	}
	
	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		// After Do the detector carries newId_, so Undo looks it up by that id.
		Detector detector = signalControl_.GetDetector(newId_);
		
		RemoveDetectorFromCallingPointPairs(detector);

		if (detector.Id != id_)
			signalControl_.RenameDetector(detector.Id, id_);
			
		changeStrings(detector);
		
		AddDetectorToCallingPointPairs(detector);		
	}
	
	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		// This checks only that both ids are positive, not that newId_ is unused.
		return (id_ > 0) && (newId_ > 0);
	}
} /* ChangeDetectorCommand */
}
