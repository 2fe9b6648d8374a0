using System;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Data of a request to create the interstage between two neighbouring stages of a stage sequence;
	/// the handler that creates it sets <see cref="Id"/> to the new interstage program's id.
	/// </summary>
	internal class CreateInterstageEventArgs : EventArgs
	{
		#region Members

		private int fromStageId_;
		private int toStageId_;
		private int id_;

		#endregion

		#region Construction

		/// <summary>
		/// Creates the data of a request.
		/// </summary>
		/// <param name="fromStageId">The id of the stage the interstage starts from.</param>
		/// <param name="toStageId">The id of the stage the interstage leads to.</param>
		public CreateInterstageEventArgs(int fromStageId, int toStageId)
		{
			fromStageId_ = fromStageId;
			toStageId_ = toStageId;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The id of the stage the interstage starts from.
		/// </summary>
		public int FromStageId
		{
			get { return fromStageId_; }
		}

		/// <summary>
		/// The id of the stage the interstage leads to.
		/// </summary>
		public int ToStageId
		{
			get { return toStageId_; }
		}

		/// <summary>
		/// The id of the created interstage program; 0 while none has been created.
		/// </summary>
		public int Id
		{
			get { return id_; }
			set { id_ = value; }
		}

		#endregion
	}
}
