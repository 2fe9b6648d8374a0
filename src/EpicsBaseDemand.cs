using System;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Base of all EPICS traffic demands a <see cref="SignalGroup"/> holds
	/// (individual traffic, public transport, pedestrians).
	/// </summary>
	[Serializable]
	public abstract class EpicsBaseDemand : BaseObject
	{
		/// <summary>
		/// Creates a new, active EPICS demand.
		/// </summary>
		/// <param name="id">The id of the demand (unique within the signal control).</param>
		protected EpicsBaseDemand(int id)
			: base(id)
		{
		}

		#region Properties

		/// <summary>
		/// Gets or sets whether EPICS respects this demand.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return isActive_;
			}
			set
			{
				isActive_ = value;
			}
		}

		#endregion

		#region Members

		private bool isActive_ = true;

		#endregion
	}
}
