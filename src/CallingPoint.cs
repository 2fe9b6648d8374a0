/*
 * Holds calling points and calling-point pairs. Each pair keeps two hash sets, one of log-in
 * points and one of log-off points, plus two forced log-off times, and checks itself against the
 * limits its error messages attribute to EPICS. A pair's Validate searches the owning
 * SignalControl's signal groups for the EPICS pt-demand whose detection points refer to this
 * pair's Id. The rules for the two times then depend on whether that demand is active and whether
 * the match is the demand's first detection point. CallingPoint's RemoveFromLogPoints and
 * AddToLogPoints work as a pair around a change to the point: the first records which pairs held
 * it, and the second puts it back into those same pairs.
 */
using System;

using System.Collections.Generic;
using System.Diagnostics;

namespace DRAVOLIA.Vision.Vissig
{
	[Serializable]
	[DebuggerDisplay("{id_} ({name_})")]
	public class CallingPoint : BaseObject
	{
		/// <summary>
		/// -1 marks a point created as new or by Clone; otherwise this is the id the point was
		/// built with.
		/// </summary>
		private int origId_;

		public CallingPoint(int id)
			: base(id)
		{
		}

		public CallingPoint(int id, bool isNew)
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

		public override object Clone()
		{
			CallingPoint copy = (CallingPoint)base.Clone();
			// A clone counts as new, so its original id is reset to -1 whatever this point's was.
			copy.origId_ = -1;

			return copy;
		}

		/// <summary>
		/// Call before changing this point and call AddToLogPoints after, passing the same list. If
		/// this point is in logPoints it is taken out and the owning pair is noted. Removing first
		/// means the HashSet places the point by its state after the change when it is added back.
		/// </summary>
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
			// Re-adds this point only to pairs noted by RemoveFromLogPoints; a pair that did not
			// hold it is left alone.
			if (cppsHavingLogDetector.Contains(callingPointPair))
			{
				logPoints.Add(this);
			}
		}
	}

	[Serializable]
	[DebuggerDisplay("{id_} ({name_})")]
	public class CallingPointPair : BaseObject
	{
		/// <summary>
		/// Sets rather than lists, so a point appears at most once as log-in and at most once as
		/// log-off; the same point may be in both sets.
		/// </summary>
		private HashSet<BaseObject> logInPoints_ = new HashSet<BaseObject>();
		private HashSet<BaseObject> logOffPoints_ = new HashSet<BaseObject>();
		private int vehicleTimeForcedLogOff_;
		private int signalGroupTimeForcedLogOff_;

		public CallingPointPair(int id)
			: base(id)
		{
		}

		public ICollection<BaseObject> LogInPoints
		{
			get
			{
				return logInPoints_;
			}
		}

		public ICollection<BaseObject> LogOffPoints
		{
			get
			{
				return logOffPoints_;
			}
		}

		public int VehicleTimeForcedLogOff
		{
			get
			{
				return vehicleTimeForcedLogOff_;
			}
			set
			{
				vehicleTimeForcedLogOff_ = value;
			}
		}

		public int SignalGroupTimeForcedLogOff
		{
			get
			{
				return signalGroupTimeForcedLogOff_;
			}
			set
			{
				signalGroupTimeForcedLogOff_ = value;
			}
		}

		/// <summary>
		/// Scans every pt-demand of every signal group for a detection point whose CallingPointPair
		/// equals this Id. A match at index 0 is recorded with includesSignalGroup true and the
		/// scan goes on, so a later index-0 match replaces it. A match at any other index returns
		/// at once with includesSignalGroup false. No match at all returns null and false.
		/// </summary>
		private EpicsPTDemand GetEpicsPTDemand(SignalControl signalControl, out bool includesSignalGroup)
		{
			EpicsPTDemand epicsPTDemand = null;
			includesSignalGroup = false;

			foreach (var signalGroup in signalControl.SignalGroups)
			{
				foreach (var demand in signalGroup.EpicsPTDemands)
				{
					int i = 0;

					foreach (EpicsDetectionPoint epicsDetectionPoint in demand.EpicsDetectionPoints)
					{
						EpicsPTDetectionPoint epicsPTDetWithSG = (EpicsPTDetectionPoint)epicsDetectionPoint;
						if (epicsPTDetWithSG.CallingPointPair == Id)
						{
							epicsPTDemand = demand;

							// Only the first detection point of a demand has a signal group; a match elsewhere ends the search
							includesSignalGroup = (i == 0);
							if (!includesSignalGroup)
							{
								return epicsPTDemand;
							}
						}

						++i;
					}
				}
			}

			return epicsPTDemand;
		}

		/// <summary>
		/// Collects every broken rule into errorText via AddErrorLine and returns false if any rule
		/// failed. In columnIndices it marks column 4 for VehicleTimeForcedLogOff and column 5 for
		/// SignalGroupTimeForcedLogOff. For example, a pair matched at a non-first detection point
		/// of an active demand, with SignalGroupTimeForcedLogOff 3, gets the "must be 0" line and
		/// column 5.
		/// </summary>
		public bool Validate(out string errorText, out List<int> columnIndices, SignalControl signalControl)
		{
			columnIndices = new List<int>();
			errorText = null;
			string errorMessage;
			bool ret = true;
			int numCpps = signalControl.CallingPointPairs.Count;

			// Helper method to see if we are participating in an EpicsPTDemand
			bool epicsPTDemandHasSg;
			EpicsPTDemand epicsPTDemand = GetEpicsPTDemand(signalControl, out epicsPTDemandHasSg);

			// Ids up to 98 pass; 99 fails.
			if (Id > 98)
			{
				AddErrorLine(Translator.DoBalanceTranslation("The calling-point pair id must be <= 98 according to EPICS."), ref errorText);
				ret = false;
			}

			// Counts all pairs of the signal control, not just this one, so every pair reports
			// this error when there are 31 or more.
			if (numCpps > 30)
			{
				AddErrorLine(Translator.DoBalanceTranslation("The number of calling-point pairs must be <= 30 according to EPICS."), ref errorText);
				ret = false;
			}

			// When no demand refers to this pair, or its demand is inactive, both times only need
			// to pass IsNonNegative.
			if (epicsPTDemand != null && epicsPTDemand.IsActive)
			{
				// Calling-point pairs used in an active EPICS pt-demand must have a positive VehicleTimeForcedLogOff
				if (VehicleTimeForcedLogOff <= 0)
				{
					AddErrorLine(Translator.DoBalanceTranslation(" must be > 0 for calling-point pairs used in an active EPICS demand."), ref errorText, ref columnIndices, 4);
					ret = false;
				}

				// No signal group means the match was at a detection point other than the first,
				// so the signal-group time has to be exactly 0.
				if (!epicsPTDemandHasSg)
				{
					if (SignalGroupTimeForcedLogOff != 0)
					{
						AddErrorLine(Translator.DoBalanceTranslation(" must be 0 for calling-point pairs without signal group used in an active EPICS demand."), ref errorText, ref columnIndices, 5);
						ret = false;
					}
				}
				else if (!IsNonNegative(SignalGroupTimeForcedLogOff, out errorMessage))
				{
					// And a non-negative SigGrp when where the epicsPTDetWithSG has a signal group
					AddErrorLine(errorMessage, ref errorText, ref columnIndices, 5);
					ret = false;
				}
			}
			else
			{
				if (!IsNonNegative(VehicleTimeForcedLogOff, out errorMessage))
				{
					AddErrorLine(errorMessage, ref errorText, ref columnIndices, 4);
					ret = false;
				}

				if (!IsNonNegative(SignalGroupTimeForcedLogOff, out errorMessage))
				{
					AddErrorLine(errorMessage, ref errorText, ref columnIndices, 5);
					ret = false;
				}
			}

			// If a log-in or log-off point is missing, the errors collected so far are dropped from the error text
			if (logInPoints_.Count == 0 || logOffPoints_.Count == 0)
			{
				errorText = null;
			}

			if (logInPoints_.Count == 0)
			{
				AddErrorLine(Translator.DoBalanceTranslation("Calling-point pair must have at least one log-in point."), ref errorText);
				ret = false;
			}

			if (logOffPoints_.Count == 0)
			{
				AddErrorLine(Translator.DoBalanceTranslation("Calling-point pair must have at least one log-off point."), ref errorText);
				ret = false;
			}

			// With several log-in points, an error is added once the set is found to hold both a
			// point that is also a log-off point and one that is not. A set whose points are all
			// shared, or none shared, passes.
			if (logInPoints_.Count > 1)
			{
				bool commonInLogInOffPointFound = false;
				bool uncommonInLogInOffPointFound = false;

				foreach (BaseObject logInPoint in logInPoints_)
				{
					if (logOffPoints_.Contains(logInPoint))
					{
						commonInLogInOffPointFound = true;
					}
					else
					{
						uncommonInLogInOffPointFound = true;
					}

					if (commonInLogInOffPointFound && uncommonInLogInOffPointFound)
					{
						AddErrorLine(Translator.DoBalanceTranslation("Calling-point pair has more than one log-in point and at least one common log-in and log-off point."), ref errorText);
						ret = false;
					}
				}
			}

			// The same check made from the log-off side against the log-in set.
			if (logOffPoints_.Count > 1)
			{
				bool commonInLogInOffPointFound = false;
				bool uncommonInLogInOffPointFound = false;

				foreach (BaseObject logInPoint in logOffPoints_)
				{
					if (logInPoints_.Contains(logInPoint))
					{
						commonInLogInOffPointFound = true;
					}
					else
					{
						uncommonInLogInOffPointFound = true;
					}

					if (commonInLogInOffPointFound && uncommonInLogInOffPointFound)
					{
						AddErrorLine(Translator.DoBalanceTranslation("Calling-point pair has more than one log-off point and at least one common log-in and log-off point."), ref errorText);
						ret = false;
					}
				}
			}

			return ret;
		}

		public override object Clone()
		{
			CallingPointPair copy = (CallingPointPair)base.Clone();

			// New sets, so later edits to the copy's log points leave this pair's sets as they
			// are; the points inside are the same objects.
			copy.logInPoints_ = new HashSet<BaseObject>();
			copy.logOffPoints_ = new HashSet<BaseObject>();

			foreach (BaseObject logInPoint in logInPoints_)
			{
				copy.logInPoints_.Add(logInPoint);
			}

			foreach (BaseObject logOffPoint in logOffPoints_)
			{
				copy.logOffPoints_.Add(logOffPoint);
			}

			return copy;
		}
	}
}
