using System.ComponentModel;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Data of a request to change the activation of a signal group in a stage; a handler that does not
	/// carry the change out sets <see cref="CancelEventArgs.Cancel"/>.
	/// </summary>
	internal class StageActivationChangedEventArgs : CancelEventArgs
	{
		#region Members

		private Stage stage_;
		private int id_;
		private StageActivation activation_;

		#endregion

		#region Construction

		/// <summary>
		/// Creates the data of a request.
		/// </summary>
		/// <param name="stage">The stage.</param>
		/// <param name="id">The id of the signal group.</param>
		/// <param name="activation">The requested activation.</param>
		public StageActivationChangedEventArgs(Stage stage, int id, StageActivation activation)
		{
			stage_ = stage;
			id_ = id;
			activation_ = activation;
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
		/// The id of the signal group.
		/// </summary>
		public int Id
		{
			get { return id_; }
		}

		/// <summary>
		/// The requested activation.
		/// </summary>
		public StageActivation Activation
		{
			get { return activation_; }
		}

		#endregion
	}
}
