using System;

namespace DRAVOLIA.Vision.Vissig
{
#region Using directives


#endregion
/// <summary>
/// Command to remove an existing @a Detector.
/// </summary>
internal class RemoveDetectorCommand : ICommand
{
	private SignalControl signalControl_;
	private int id_;
	private string description_;
	/// <summary>
	/// The detector instance is captured at construction, so Undo re-adds the same object.
	/// </summary>
	private Detector detector_;

	/// <summary>
	/// The first two lists track pairs whose log points held the Detector object. The other four
	/// track EPICS objects that refer to the detector by its int id.
	/// </summary>
	private System.Collections.Generic.List<CallingPointPair> cppsHavingLogInDetector_;
	private System.Collections.Generic.List<CallingPointPair> cppsHavingLogOffDetector_;
	private System.Collections.Generic.List<EpicsITDetectionPoint> detectionPointsHavingCountingDetector_;
	private System.Collections.Generic.List<EpicsITDemand> demandsHavingOccupancyDetector_;
	private System.Collections.Generic.List<EpicsITDemand> demandsHavingSubtractionDetector_;
	private System.Collections.Generic.List<EpicsPedDemand> demandsHavingPedestrianDetector_;

	/// <summary>
	/// Create a new @a RemoveDetectorCommand.
	/// </summary>
	/// <param name="signalControl">The @a SignalControl to remove the @a Detector from.</param>
	/// <param name="id">The id of the @a Detector.</param>
	public RemoveDetectorCommand(SignalControl signalControl, int id)
	{
		signalControl_ = signalControl;
		id_ = id;
		
		detector_ = signalControl_.GetDetector(id_);
		
		// The detector must exist at construction, because its name is read here.
		Description = string.Format(Translator.DoBalanceTranslation("Remove detector {0}."), detector_.Name);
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
	/// Iterate over all signal groups, calling point pairs, epics demands and epics detection points and remove the given detector from all places the detector is used.
	/// </summary>
	public void DoRemoveDetectorFromObjects()
	{
		// All lists are rebuilt on each Do, so a redo reflects the current references.
		cppsHavingLogInDetector_ = new System.Collections.Generic.List<CallingPointPair>();
		cppsHavingLogOffDetector_ = new System.Collections.Generic.List<CallingPointPair>();

		foreach (CallingPointPair callingPointPair in signalControl_.CallingPointPairs)
		{
			detector_.RemoveFromLogPoints(callingPointPair, callingPointPair.LogInPoints, cppsHavingLogInDetector_);
			detector_.RemoveFromLogPoints(callingPointPair, callingPointPair.LogOffPoints, cppsHavingLogOffDetector_);
		}
		
		detectionPointsHavingCountingDetector_ = new System.Collections.Generic.List<EpicsITDetectionPoint>();
		demandsHavingOccupancyDetector_ = new System.Collections.Generic.List<EpicsITDemand>();
		demandsHavingSubtractionDetector_ = new System.Collections.Generic.List<EpicsITDemand>();
		demandsHavingPedestrianDetector_ = new System.Collections.Generic.List<EpicsPedDemand>();
		
		foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
		{
			foreach (EpicsBaseDemand epicsBaseDemand in signalGroup.EpicsDemands)
			{
				if (epicsBaseDemand is EpicsITDemand)
				{
					EpicsITDemand epicsITDemand = ((EpicsITDemand)epicsBaseDemand);
					
					foreach (EpicsITDetectionPoint epicsITDetectionPoint in epicsITDemand.EpicsDetectionPoints)
					{
						// Counting, occupancy, subtraction and pedestrian detectors are kept as
						// ids, so membership is tested with id_ rather than with detector_.
						if (epicsITDetectionPoint.CountingDetectors.Contains(id_))
						{
							detectionPointsHavingCountingDetector_.Add(epicsITDetectionPoint);
							epicsITDetectionPoint.CountingDetectors.Remove(id_);
						}
					}
					
					if (epicsITDemand.OccupancyDetectors.Contains(id_))
					{
						demandsHavingOccupancyDetector_.Add(epicsITDemand);
						epicsITDemand.OccupancyDetectors.Remove(id_);
					}
	
					if (epicsITDemand.SubtractionDetectors.Contains(id_))
					{
						demandsHavingSubtractionDetector_.Add(epicsITDemand);
						epicsITDemand.SubtractionDetectors.Remove(id_);
					}
				}
				
				// This is a separate test, not an else branch. A demand that passes both type
				// checks is handled in both branches.
				if (epicsBaseDemand is EpicsPedDemand)
				{
					EpicsPedDemand epicsPedDemand = ((EpicsPedDemand)epicsBaseDemand);
					
					if (epicsPedDemand.PedestrianDetectors.Contains(id_))
					{
						demandsHavingPedestrianDetector_.Add(epicsPedDemand);
						epicsPedDemand.PedestrianDetectors.Remove(id_);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Iterate over all log-in and log-off points and readd the given detector.
	/// </summary>
	/// <param name="callingPointPair">The <see cref="CallingPointPair"/> to add the detector to.</param>
	/// <param name="logPoints">The <see cref="BaseObject"/> that should include the given detector.</param>
	/// <param name="cppsHavingLogDetector">A <see cref="System.Collections.Generic.List{T}"/> with all <see cref="CallingPointPair"/>'s affected.</param>
	public void UndoRemoveDetectorFromLogPoints(CallingPointPair callingPointPair, System.Collections.Generic.ICollection<BaseObject> logPoints, System.Collections.Generic.List<CallingPointPair> cppsHavingLogDetector)
	{
		detector_.AddToLogPoints(callingPointPair, logPoints, cppsHavingLogDetector);
	}

	/// <summary>
	/// Iterate over all calling point pairs, epics demands and epics detection points and readd the removed detector where it was used.
	/// </summary>
	public void UndoRemoveDetectorFromObjects()
	{
		// The pairs are restored first, and their lists are cleared before the EPICS references
		// are restored.
		foreach (CallingPointPair callingPointPair in signalControl_.CallingPointPairs)
		{
			UndoRemoveDetectorFromLogPoints(callingPointPair, callingPointPair.LogInPoints, cppsHavingLogInDetector_);
			UndoRemoveDetectorFromLogPoints(callingPointPair, callingPointPair.LogOffPoints, cppsHavingLogOffDetector_);
		}
		
		cppsHavingLogInDetector_ = null;
		cppsHavingLogOffDetector_ = null;
		
		foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
		{
			foreach (EpicsBaseDemand epicsBaseDemand in signalGroup.EpicsDemands)
			{
				if (epicsBaseDemand is EpicsITDemand)
				{
					EpicsITDemand epicsITDemand = ((EpicsITDemand)epicsBaseDemand);
					
					foreach (EpicsITDetectionPoint epicsITDetectionPoint in epicsITDemand.EpicsDetectionPoints)
					{
						// Only objects recorded during Do get the id back. Demands and points
						// created since then are skipped.
						if (detectionPointsHavingCountingDetector_.Contains(epicsITDetectionPoint))
						{
							// The id is re-added with Add, so it may not return to its former
							// position if the collection keeps an order.
							epicsITDetectionPoint.CountingDetectors.Add(id_);
						}
					}
					
					if (demandsHavingOccupancyDetector_.Contains(epicsITDemand))
					{
						epicsITDemand.OccupancyDetectors.Add(id_);
					}
	
					if (demandsHavingSubtractionDetector_.Contains(epicsITDemand))
					{
						epicsITDemand.SubtractionDetectors.Add(id_);
					}
				}
				
				if (epicsBaseDemand is EpicsPedDemand)
				{
					EpicsPedDemand epicsPedDemand = ((EpicsPedDemand)epicsBaseDemand);
					
					if (demandsHavingPedestrianDetector_.Contains(epicsPedDemand))
					{
						epicsPedDemand.PedestrianDetectors.Add(id_);
					}
				}
			}
		}
		
		// All records are cleared after use. They are only valid between one Do and the following
		// Undo.
		detectionPointsHavingCountingDetector_ = null;
		demandsHavingOccupancyDetector_ = null;
		demandsHavingSubtractionDetector_ = null;
		demandsHavingPedestrianDetector_ = null;
	}
				
	/// <summary>
	/// Execute this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Do(object sender)
	{
		// Every reference is removed before the detector leaves the signal control. Undo restores
		// them and then re-adds the detector.
		DoRemoveDetectorFromObjects();
		
		signalControl_.RemoveDetector(id_);
	}

	/// <summary>
	/// Undo this command.
	/// </summary>
	/// <param name="sender">The object telling this command to do something.</param>
	public void Undo(object sender)
	{
		UndoRemoveDetectorFromObjects();
		
		signalControl_.AddDetector(detector_);
	}
	
	/// <summary>
	/// Check if it is sensible to do this command.
	/// </summary>
	/// <returns>True if it is sensible to the command.</returns>
	public bool Check(object sender)
	{
		return signalControl_.GetDetector(id_) != null;
	}
} /* RemoveDetectorCommand */
}
