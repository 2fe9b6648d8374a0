namespace DRAVOLIA.Vision.Vissig
{
#region Using directives


#endregion
/// <summary>
/// Command to change an existing @a CallingPointPair.
/// </summary>
internal class ChangeCallingPointPairCommand : ICommand
{
	/// <summary>
	/// The <see cref="SignalControl"/> that contains the @a CallingPointPair.
	/// </summary>
	protected SignalControl signalControl_;
	/// <summary>
	/// The id of the @a CallingPointPair.
	/// </summary>
	protected int id_;
	private string description_;

	private int newId_;
	private string newName_;
	/// <summary>
	/// These lists hold the log points to apply next. After each Do or Undo they hold the ones that
	/// call replaced. The lists passed to the constructor are changed in place.
	/// </summary>
	private System.Collections.Generic.List<BaseObject> newLogInPoints_;
	private System.Collections.Generic.List<BaseObject> newLogOffPoints_;
	private string newNotes_;
	private int newVehicleTimeForcedLogOff_;
	private int newSignalGroupTimeForcedLogOff_;
	
	/// <summary>
	/// Create a new @a ChangeCallingPointPairCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl that contains the @a CallingPointPair.</param>
	/// <param name="id">The old id of the @a CallingPointPair.</param>
	/// <param name="newId">The new id of the @a CallingPointPair.</param>
	/// <param name="newName">The new name of the @a CallingPointPair.</param>
	/// <param name="newLogInPoints">The new calling-point pair log-in points of the @a CallingPointPair given as a list of <see cref="BaseObject"/>.</param>
	/// <param name="newLogOffPoints">The new calling-point pair log-off points of the @a CallingPointPair given as a list of <see cref="BaseObject"/>s.</param>
	/// <param name="newNotes">The new notes of the @a CallingPointPair.</param>
	/// <param name="newVehicleTimeForcedLogOff">The new time-out timer of the @a CallingPointPair.</param>
	/// <param name="newSignalGroupTimeForcedLogOff">The new maximum time to wait for the calling-point pair log-off points of the @a CallingPointPair.</param>
	public ChangeCallingPointPairCommand(SignalControl signalControl, int id, int newId, string newName, System.Collections.Generic.List<BaseObject> newLogInPoints, System.Collections.Generic.List<BaseObject> newLogOffPoints, string newNotes, int newVehicleTimeForcedLogOff, int newSignalGroupTimeForcedLogOff)
	{
		signalControl_ = signalControl;
		id_ = id;
		newId_ = newId;
		newName_ = newName;
		newLogInPoints_ = newLogInPoints;
		newLogOffPoints_ = newLogOffPoints;
		newNotes_ = newNotes;
		newVehicleTimeForcedLogOff_ = newVehicleTimeForcedLogOff;
		newSignalGroupTimeForcedLogOff_ = newSignalGroupTimeForcedLogOff;
		
		// The pair with the old id must exist at construction, because its name is read here.
		Description = string.Format(Translator.DoBalanceTranslation("Change calling-point pair {0}."), signalControl_.GetCallingPointPair(id_).Name);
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
	/// This swaps contents. The pair's collection takes newLogPoints, and newLogPoints receives the
	/// previous entries, so the same call in Undo swaps them back.
	/// </summary>
	private void changeLogPoints(CallingPointPair callingPointPair, System.Collections.Generic.ICollection<BaseObject> logPoints, System.Collections.Generic.List<BaseObject> newLogPoints)
	{
		// The old entries are copied first because logPoints is cleared next. Without the copy
		// they would be lost.
		System.Collections.Generic.List<BaseObject> oldLogPoints = new System.Collections.Generic.List<BaseObject>(logPoints);
		
		logPoints.Clear();
		foreach (BaseObject newLogPoint in newLogPoints)
		{
			logPoints.Add(newLogPoint);
		}
		
		// The caller's list is refilled in place, so it keeps holding the values that undo the
		// next call.
		newLogPoints.Clear();
		foreach (BaseObject oldLogPoint in oldLogPoints)
		{
			newLogPoints.Add(oldLogPoint);
		}
	}
	
	/// <summary>
	/// Both timer values are swapped with the stored ones, so repeating the call restores them.
	/// </summary>
	private void changeTimes(CallingPointPair callingPointPair)
	{
		int temporaryInt = callingPointPair.VehicleTimeForcedLogOff;
		callingPointPair.VehicleTimeForcedLogOff = newVehicleTimeForcedLogOff_;
		newVehicleTimeForcedLogOff_ = temporaryInt;

		temporaryInt = callingPointPair.SignalGroupTimeForcedLogOff;
		callingPointPair.SignalGroupTimeForcedLogOff = newSignalGroupTimeForcedLogOff_;
		newSignalGroupTimeForcedLogOff_ = temporaryInt;		
	}
	
	/// <summary>
	/// Name and notes are swapped in the same way as the times.
	/// </summary>
	private void changeStrings(CallingPointPair callingPointPair)
	{
		string temporaryString = callingPointPair.Name;
		callingPointPair.Name = newName_;
		newName_ = temporaryString;

		temporaryString = callingPointPair.Notes;
		callingPointPair.Notes = newNotes_;
		newNotes_ = temporaryString;
	}

	/// <summary>
	/// Execute this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Do(object sender)
	{		
		CallingPointPair callingPointPair = signalControl_.GetCallingPointPair(id_);

		// The rename happens first, and the other values are swapped on the same instance
		// afterwards.
		if (callingPointPair.Id != newId_)
			signalControl_.RenameCallingPointPair(callingPointPair.Id, newId_);

		changeLogPoints(callingPointPair, callingPointPair.LogInPoints, newLogInPoints_);
		changeLogPoints(callingPointPair, callingPointPair.LogOffPoints, newLogOffPoints_);
			
		changeStrings(callingPointPair);
		
		changeTimes(callingPointPair);
	}
	
	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		// Do has renamed the pair to newId_, so Undo must look it up by that id.
		CallingPointPair callingPointPair = signalControl_.GetCallingPointPair(newId_);

		if (callingPointPair.Id != id_)
			signalControl_.RenameCallingPointPair(callingPointPair.Id, id_);

		changeLogPoints(callingPointPair, callingPointPair.LogInPoints, newLogInPoints_);
		changeLogPoints(callingPointPair, callingPointPair.LogOffPoints, newLogOffPoints_);
						
		changeStrings(callingPointPair);
		
		changeTimes(callingPointPair);
	}
	
	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		// Only positive ids are required. A collision of newId_ with another pair is not checked.
		return (id_ > 0) && (newId_ > 0);
	}
} /* ChangeCallingPointPairCommand */
}
