/*
 * Extends EpicsDetectionPoint with a calling-point pair number, an own-lane flag and three
 * travel-time bounds in milliseconds that form a trapeze around the base TravelTime.
 * SetDefaultTrapeze derives those bounds from TravelTime, using offsets in whole seconds chosen by
 * band and lane flag. Validate runs the base checks, then the pair-number check, then pair
 * uniqueness across other active demands of every signal group and inside the own demand, and
 * finally the trapeze ordering rules.
 */
using DRAVOLIA.Vision.Vissig;

namespace DRAVOLIA.Vision.Vissig
{
	public class EpicsPTDetectionPoint : EpicsDetectionPoint
	{
		public EpicsPTDetectionPoint(int id)
			: base(id)
		{
		}

		#region Properties

		/// <summary>
		/// Must be positive to pass validation, and unique both within the owning demand and among
		/// the other active demands.
		/// </summary>
		public int CallingPointPair
		{
			get
			{
				return callingPointPair_;
			}
			set
			{
				callingPointPair_ = value;
			}
		}

		/// <summary>
		/// Selects which band table SetDefaultTrapeze uses; the field starts as true.
		/// </summary>
		public bool HasOwnLane
		{
			get
			{
				return hasOwnLane_;
			}
			set
			{
				hasOwnLane_ = value;
			}
		}

		/// <summary>
		/// In milliseconds; the trapeze only validates with 0 &lt;= fastest &lt;= TravelTime &lt;=
		/// slow &lt;= slowest.
		/// </summary>
		public int FastestTravelTime
		{
			get
			{
				return fastestTravelTime_;
			}
			set
			{
				fastestTravelTime_ = value;
			}
		}

		public int SlowTravelTime
		{
			get
			{
				return slowTravelTime_;
			}
			set
			{
				slowTravelTime_ = value;
			}
		}

		public int SlowestTravelTime
		{
			get
			{
				return slowestTravelTime_;
			}
			set
			{
				slowestTravelTime_ = value;
			}
		}

		#endregion

		/// <summary>
		/// Converts whole seconds to milliseconds, so 43 becomes 43000.
		/// </summary>
		private void SetDefaultTrapeze(int fastestTTinSeconds, int slowTTinSeconds, int slowestTTinSeconds)
		{
			fastestTravelTime_ = fastestTTinSeconds * 1000;
			slowTravelTime_ = slowTTinSeconds * 1000;
			slowestTravelTime_ = slowestTTinSeconds * 1000;
		}

		// this function will set travel times for DPs
		// based on Travel Times in the DPs DB
		public void SetDefaultTrapeze()
		{
			// Integer division truncates to whole seconds, so 45999 ms gives 45. With own lane, tt
			// 45 falls in the 30 to 60 band and gives 43, 50 and 52 seconds; without own lane the
			// same tt gives 40, 55 and 60.
			int tt = TravelTime / 1000;

			if (hasOwnLane_)
			{
				if (tt > 60)
				{
					SetDefaultTrapeze(tt - 4, tt + 8, tt + 12);
				}
				else if (tt <= 60 && tt > 30)
				{
					SetDefaultTrapeze(tt - 2, tt + 5, tt + 7);
				}
				else if (tt <= 30 && tt > 5)
				{
					SetDefaultTrapeze(tt - 1, tt + 4, tt + 5);
				}
				else if (tt <= 5)
				{
					// For tt 0 this yields a fastest time of -1000 ms, which ValidateTrapeze
					// rejects; negative travel times also land in this band.
					SetDefaultTrapeze(tt - 1, tt + 1, tt + 2);
				}
			}
			else // doesnt have its own Lane
			{
				if (tt > 60)
				{
					SetDefaultTrapeze(tt - 7, tt + 12, tt + 20);
				}
				else if (tt <= 60 && tt > 40)
				{
					SetDefaultTrapeze(tt - 5, tt + 10, tt + 15);
				}
				else if (tt <= 40 && tt > 20)
				{
					SetDefaultTrapeze(tt - 4, tt + 8, tt + 12);
				}
				else if (tt <= 20 && tt > 10)
				{
					SetDefaultTrapeze(tt - 3, tt + 6, tt + 10);
				}
				else if (tt <= 10 && tt > 6)
				{
					SetDefaultTrapeze(tt - 2, tt + 5, tt + 7);
				}
				else if (tt <= 6 && tt > 2)
				{
					SetDefaultTrapeze(tt - 1, tt + 4, tt + 5);
				}
				else if (tt <= 2)
				{
					SetDefaultTrapeze(tt - 1, tt + 1, tt + 2);
				}
			}
		}

		private bool ValidateNumberCallingPointPairs(ref string errorText)
		{
			bool valid = true;

			// Zero or negative counts as no pair assigned.
			if (callingPointPair_ <= 0)
			{
				AddErrorLine(Translator.DoBalanceTranslation("Detection point must have a calling-point pair."), ref errorText);
				valid = false;
			}

			return valid;
		}

		private bool ValidateTrapeze(ref string errorText)
		{
			// Every check runs and appends its own message, so one call can report several
			// problems.
			bool valid = true;

			// it it is fixed point or (fastest, slow, and slowest totally ignored)
			if (TravelTime == fastestTravelTime_ && TravelTime == slowTravelTime_ && TravelTime == slowestTravelTime_)
			{
				AddErrorLine(Translator.DoBalanceTranslation("Trapeze does not have an area."), ref errorText);
				valid = false;
			}

			if (fastestTravelTime_ < 0)
			{
				AddErrorLine(Translator.DoBalanceTranslation("Fastest travel time must be >= 0."), ref errorText);
				valid = false;
			}

			if (fastestTravelTime_ > TravelTime)
			{
				AddErrorLine(Translator.DoBalanceTranslation("Fastest travel time must be <= the travel time."), ref errorText);
				valid = false;
			}

			if (slowTravelTime_ < TravelTime)
			{
				AddErrorLine(Translator.DoBalanceTranslation("Slow travel time must be >= the travel time."), ref errorText);
				valid = false;
			}

			if (slowestTravelTime_ < slowTravelTime_)
			{
				AddErrorLine(Translator.DoBalanceTranslation("Slowest travel time must be >= the slow travel time."), ref errorText);
				valid = false;
			}

			return valid;
		}

		public override bool Validate(SignalControl signalControl, EpicsDemand epicsDemand, out string errorText)
		{
			// base.Validate initializes errorText through its out parameter, and the later checks
			// append to it by ref.
			bool valid = true; // only if EpicsDetectionPoint::Validate has no problems

			// base validation
			if (!base.Validate(signalControl, epicsDemand, out errorText))
			{
				valid = false;
			}

			if (!ValidateNumberCallingPointPairs(ref errorText))
			{
				valid = false;
			}

			// The cross-demand check runs only when the demand being validated is active, and it
			// only compares against other active demands.
			if (epicsDemand.IsActive)
			{
				foreach (SignalGroup sg in signalControl.SignalGroups)
				{
					foreach (EpicsPTDemand ptd in sg.EpicsPTDemands)
					{
						// Casting to object forces a reference comparison, so the own demand is
						// skipped even if an equality operator is overloaded.
						if ((object)epicsDemand != (object)ptd && ptd.IsActive)
						{
							foreach (EpicsPTDetectionPoint ptdp in ptd.EpicsDetectionPoints)
							{
								// Any matching pair number in another active demand marks the
								// point invalid, but the loops keep running.
								if (callingPointPair_ == ptdp.callingPointPair_)
								{
									errorText = Translator.DoBalanceTranslation("Each calling-point pair may be used in only one active demand.");
									valid = false;
								}
							}
						}
					}
				}
			}

			// checks if the callingPointPair is unique inside the same demand
			foreach (EpicsPTDetectionPoint ptpd in epicsDemand.EpicsDetectionPoints)
			{
				// this != ptpd skips the point itself; a duplicate here ends validation at once
				// with false, before the trapeze checks.
				if (this != ptpd && callingPointPair_ == ptpd.callingPointPair_)
				{
					errorText = Translator.DoBalanceTranslation("Calling-point pairs must be unique.");
					return false;
				}
			}

			if (!ValidateTrapeze(ref errorText))
			{
				valid = false;
			}

			return valid;
		}

		#region Members

		private int callingPointPair_;
		private int fastestTravelTime_;
		private int slowTravelTime_;
		private int slowestTravelTime_;
		private bool hasOwnLane_ = true;

		#endregion
	}
}
