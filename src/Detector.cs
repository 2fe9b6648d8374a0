/*
 * Represents a detector and tracks the id it was loaded with, so new and cloned detectors, whose
 * original id is -1, can be told apart from existing ones. ChangeName renames it while keeping its
 * place in every calling-point pair's log-in and log-off sets. Validate checks the id limit.
 */
using System;

using System.Collections.Generic;
using System.Diagnostics;

namespace DRAVOLIA.Vision.Vissig
{
	[Serializable]
	[DebuggerDisplay("{id_} ({name_})")]
	public class Detector : BaseObject
	{
		private int origId_;

		public Detector(int id)
			: base(id)
		{
			// used when building from XML
			origId_ = id;
		}

		public Detector(int id, bool isNew)
			: base(id)
		{
			origId_ = isNew == true ? -1 : id;
		}

		public int OriginalId
		{
			get
			{
				return origId_;
			}
		}

		/// <summary>
		/// Makes OriginalId equal the current Id, so a new or cloned detector no longer reads as
		/// -1.
		/// </summary>
		public void ChangeToExisting()
		{
			origId_ = Id;
		}

		public override object Clone()
		{
			Detector copy = (Detector)base.Clone();
			copy.origId_ = -1;

			return copy;
		}

		public void RemoveFromLogPoints(CallingPointPair callingPointPair, ICollection<BaseObject> logPoints, List<CallingPointPair> cppsHavingLogDetector)
		{
			if (logPoints.Contains(this))
			{
				cppsHavingLogDetector.Add(callingPointPair);
				logPoints.Remove(this);
			}
		}

		public void AddToLogPoints(CallingPointPair callingPointPair, ICollection<BaseObject> logPoints, List<CallingPointPair> cppsHavingLogDetector)
		{
			if (cppsHavingLogDetector.Contains(callingPointPair))
			{
				logPoints.Add(this);
			}
		}

		/// <summary>
		/// Takes the detector out of every pair's sets before assigning Name, then puts it back
		/// afterwards into exactly the sets it was in, so each HashSet places it by its state after
		/// the rename. Separate lists for log-in and log-off keep a detector that was only a log-in
		/// point from being added as a log-off point.
		/// </summary>
		public void ChangeName(string newName, SignalControl signalControl)
		{
			List<CallingPointPair> cppsHavingLogInDetector = new List<CallingPointPair>();
			List<CallingPointPair> cppsHavingLogOffDetector = new List<CallingPointPair>();

			foreach (CallingPointPair callingPointPair in signalControl.CallingPointPairs)
			{
				RemoveFromLogPoints(callingPointPair, callingPointPair.LogInPoints, cppsHavingLogInDetector);
				RemoveFromLogPoints(callingPointPair, callingPointPair.LogOffPoints, cppsHavingLogOffDetector);
			}

			Name = newName;

			foreach (CallingPointPair callingPointPair in signalControl.CallingPointPairs)
			{
				AddToLogPoints(callingPointPair, callingPointPair.LogInPoints, cppsHavingLogInDetector);
				AddToLogPoints(callingPointPair, callingPointPair.LogOffPoints, cppsHavingLogOffDetector);
			}
		}

		public bool Validate(out string errorText, ICollection<Detector> detectors)
		{
			// Ids up to 255 pass; 256 sets the error text and returns false.
			if (Id > 255)
			{
				errorText = Translator.DoBalanceTranslation("The id must be <= 255 according to EPICS.");
				return false;
			}

			errorText = null;
			return true;
		}
	}
}
