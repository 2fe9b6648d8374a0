namespace DRAVOLIA.Vision.Vissig
{
/// <summary>
/// Command to remove an existing @a CallingPointPair.
/// </summary>
internal class RemoveCallingPointPairCommand : ICommand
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
	private CallingPointPair callingPointPair_;
	
	/// <summary>
	/// This maps a demand id to a map from detection point id to calling-point pair id. It covers
	/// every public-transport detection point, not only those that referred to id_.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, int>> callingPointPairs_;

	/// <summary>
	/// Create a new <see cref="RemoveCallingPointPairCommand"/>.
	/// </summary>
	/// <param name="signalControl">The <see cref="SignalControl"/> to remove the @a CallingPointPair from.</param>
	/// <param name="id">The id of the @a CallingPointPair.</param>
	public RemoveCallingPointPairCommand(SignalControl signalControl, int id)
	{
		signalControl_ = signalControl;
		id_ = id;
		
		// The pair is captured here, so Undo re-adds the same instance.
		callingPointPair_ = signalControl_.GetCallingPointPair(id_);
		
		Description = string.Format(Translator.DoBalanceTranslation("Remove calling-point pair {0}."), callingPointPair_.Name);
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
	/// Iterate over all epics pt-demands and remove all detection-point-calling-point-pair connections affected.
	/// </summary>
	public void DoRemoveCallingPointPairFromObjects()
	{
		callingPointPairs_ = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, int>>();
				
		foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
		{
			foreach (EpicsPTDemand epicsPTDemand in signalGroup.EpicsPTDemands)
			{
				// Dictionary.Add throws on a duplicate key. Detection point ids must be unique
				// within a demand, and demand ids unique across all signal groups.
				System.Collections.Generic.Dictionary<int, int> callingPointPairs = new System.Collections.Generic.Dictionary<int, int>();
				
				foreach (EpicsPTDetectionPoint epicsPTDetectionPoint in epicsPTDemand.EpicsDetectionPoints)
				{
					// Every point's current value is saved before any change, so Undo can write
					// all values back unchanged.
					callingPointPairs.Add(epicsPTDetectionPoint.Id, epicsPTDetectionPoint.CallingPointPair);
					if (epicsPTDetectionPoint.CallingPointPair == id_)
					{
						// Points that referred to the removed pair get 0 in its place.
						epicsPTDetectionPoint.CallingPointPair = 0;
					}
				}
				
				callingPointPairs_.Add(epicsPTDemand.Id, callingPointPairs);
			}
		}
	}

	/// <summary>
	/// Iterate over all epics pt-demands and restore all detection-point-calling-point-pair connections affected.
	/// </summary>
	public void UndoRemoveCallingPointPairFromObjects()
	{
		foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
		{
			foreach (EpicsPTDemand epicsPTDemand in signalGroup.EpicsPTDemands)
			{
				foreach (EpicsPTDetectionPoint epicsPTDetectionPoint in epicsPTDemand.EpicsDetectionPoints)
				{
					// The indexer throws KeyNotFoundException if a demand or detection point was
					// added after Do, because the snapshot has no entry for it.
					epicsPTDetectionPoint.CallingPointPair = callingPointPairs_[epicsPTDemand.Id][epicsPTDetectionPoint.Id];
				}
			}
		}
		
		callingPointPairs_ = null;
	}
				
	/// <summary>
	/// Execute this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Do(object sender)
	{
		// The links are cleared and saved before the pair is removed. Undo restores them and then
		// re-adds the pair.
		DoRemoveCallingPointPairFromObjects();
		
		signalControl_.RemoveCallingPointPair(id_);
	}

	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		UndoRemoveCallingPointPairFromObjects();
		
		signalControl_.AddCallingPointPair(callingPointPair_);
	}
	
	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		return signalControl_.GetCallingPointPair(id_) != null;
	}
} /* RemoveCallingPointPairCommand */
}
