namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// A stage as it is offered for a stage sequence, with the position it has among the selected stages.
	/// </summary>
	public class StageUsage
	{
		#region Members

		private Stage stage_;
		private int position_ = -1;

		#endregion

		#region Construction

		/// <summary>
		/// Creates a usage of a stage that has no position yet.
		/// </summary>
		/// <param name="stage">The stage.</param>
		public StageUsage(Stage stage)
		{
			stage_ = stage;
		}

		#endregion

		#region Public functions

		/// <summary>
		/// Takes the position away (the stage is no longer selected).
		/// </summary>
		public void ResetPosition()
		{
			position_ = -1;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The stage.
		/// </summary>
		public Stage Stage
		{
			get { return stage_; }
		}

		/// <summary>
		/// The position (1, 2, ...) of the stage in the sequence being built, or -1 if it has none.
		/// </summary>
		public int Position
		{
			get { return position_; }
			set { position_ = value; }
		}

		#endregion
	}
}
