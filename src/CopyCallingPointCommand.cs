namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to create a copy of an existing @a CallingPoint.
/// </summary>
internal class CopyCallingPointCommand : ICommand
{
	private SignalControl signalControl_;
	private int id_;
	private int origId_;

	private string description_;
	
	/// <summary>
	/// Create a new @a CopyCallingPointCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl to copy the @a CallingPoint from.</param>
	/// <param name="id">The id of the new copy of the @a CallingPoint.</param>
	/// <param name="origId">The id of the original @a CallingPoint to copy.</param>
	public CopyCallingPointCommand(SignalControl signalControl, int id, int origId)
	{
		signalControl_ = signalControl;

		id_ = id;
		origId_ = origId;

		// The original must exist at construction, because its name is read for the text.
		description_ = string.Format(Translator.DoBalanceTranslation("Copy calling point {0} ({1}) to the new calling point {2}."), signalControl_.GetCallingPoint(origId_).Name, origId_, id_);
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
	}
	
	/// <summary>
	/// Execute this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Do(object sender)
	{
		// The clone takes a new id before it is added. Without that it would carry the original's
		// id into AddCallingPoint.
		CallingPoint copy = (CallingPoint)signalControl_.GetCallingPoint(origId_).Clone();
		copy.Id = id_;
		signalControl_.AddCallingPoint(copy);
	}

	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		// Only the copy is removed by its new id. The original is never touched.
		signalControl_.RemoveCallingPoint(id_);
	}
	
	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		// The new id must be free. The original's presence is assumed, not checked.
		return signalControl_.GetCallingPoint(id_) == null;
	}
} /* CopyCallingPointCommand */
}
