/*
 * Maps a signal group's approach orientation to its targets: car target orientations as flags,
 * pedestrian crosswalk types as flags, or both. The two single-target constructors reject a zero
 * target with an ArgumentException; the three-argument one accepts any values.
 */
using System;


namespace DRAVOLIA.Vision.Vissig
{
	[Serializable]
	public class SignalGroupMapping : ICloneable
	{
		/// <summary>
		/// Read-only after construction; SignalGroup keys its mappings by this value.
		/// </summary>
		private Orientation orientation_;
		private Orientation targetsCar_;
		private CrosswalkType targetsPedestrian_;

		public SignalGroupMapping(Orientation orientation, Orientation target)
		{
			if (target == 0)
			{
				throw new ArgumentException(Translator.Translate("There is no target specified for the mapping"));
			}

			orientation_ = orientation;
			targetsCar_ = target;
			targetsPedestrian_ = (CrosswalkType)0;
		}

		public SignalGroupMapping(Orientation orientation, CrosswalkType target)
		{
			if (target == 0)
			{
				throw new ArgumentException(Translator.Translate("There is no target specified for the mapping"));
			}

			orientation_ = orientation;
			targetsPedestrian_ = target;
			targetsCar_ = (Orientation)0;
		}

		public SignalGroupMapping(Orientation orientation, Orientation targetsCar, CrosswalkType targetsPedestrian)
		{
			orientation_ = orientation;
			targetsCar_ = targetsCar;
			targetsPedestrian_ = targetsPedestrian;
		}

		/// <summary>
		/// A mapping built with the three-argument constructor or changed through the setters can
		/// be for cars and for pedestrians at once, or for neither.
		/// </summary>
		public bool IsForCars
		{
			get
			{
				return targetsCar_ != 0;
			}
		}

		public bool IsForPedestrians
		{
			get
			{
				return targetsPedestrian_ != 0;
			}
		}

		public Orientation Orientation
		{
			get
			{
				return orientation_;
			}
		}

		public Orientation TargetsCar
		{
			get
			{
				return targetsCar_;
			}
			set
			{
				targetsCar_ = value;
			}
		}

		public CrosswalkType TargetsPedestrian
		{
			get
			{
				return targetsPedestrian_;
			}
			set
			{
				targetsPedestrian_ = value;
			}
		}

		public object Clone()
		{
			// MemberwiseClone copies the three fields into a new mapping, so changing targets on
			// the copy leaves this one unchanged.
			return this.MemberwiseClone();
		}
	}
}
