namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to create a copy of an existing @a Detector.
/// </summary>
internal class CopyDetectorCommand : ICommand
{
	private SignalControl signalControl_;
	private int id_;
	private int origId_;

	private string description_;
	
	/// <summary>
	/// Create a new @a CopyDetectorCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl to copy the @a Detector from.</param>
	/// <param name="id">The id of the new copy of the @a Detector.</param>
	/// <param name="origId">The id of the original @a Detector to copy.</param>
	public CopyDetectorCommand(SignalControl signalControl, int id, int origId)
	{
		signalControl_ = signalControl;

		id_ = id;
		origId_ = origId;

		// The original detector must exist at construction, because its name goes into the text.
		description_ = string.Format(Translator.DoBalanceTranslation("Copy detector {0} ({1}) to the new detector {2}."), signalControl_.GetDetector(origId_).Name, origId_, id_);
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
		// The clone is given id_ before AddDetector, so the copy does not arrive under the
		// original's id.
		Detector copy = (Detector)signalControl_.GetDetector(origId_).Clone();
		copy.Id = id_;
		signalControl_.AddDetector(copy);
	}

	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		// Undo removes the copy by its new id and leaves the original in place.
		signalControl_.RemoveDetector(id_);
	}
	
	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		// The target id must be free for Do to be sensible.
		return signalControl_.GetDetector(id_) == null;
	}
} /* CopyDetectorCommand */
}
