using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// The style of a stage picture: the signal control whose junction is drawn, the options of the stage
	/// views and the colours of the signal groups by their activation.
	/// </summary>
	internal class StageStyle
	{
		#region Members

		private SignalControl signalControl_;
		private Configuration configuration_;
		private bool showSignalgroupIds_;
		private bool useCompactView_;
		private readonly bool showStageName_ = true;
		private bool allowUnknownStageActivationState_ = true;
		private readonly Color activeSignalGroupColor_ = Color.Green;
		private readonly Color inactiveSignalGroupColor_ = Color.Red;
		private readonly Color neutralSignalGroupColor_ = Color.Gray;
		private readonly Color selectedActiveSignalGroupColor_ = Color.LimeGreen;
		private readonly Color selectedInactiveSignalGroupColor_ = Color.OrangeRed;
		private readonly Color selectedNeutralSignalGroupColor_ = Color.LightSteelBlue;
		private readonly Color pedestrianColor_ = Color.Black;

		#endregion

		#region Construction

		/// <summary>
		/// Creates the default style for the stages of a signal control.
		/// </summary>
		/// <param name="signalControl">The signal control.</param>
		/// <param name="configuration">The configuration (signal state sequences).</param>
		public StageStyle(SignalControl signalControl, Configuration configuration)
		{
			signalControl_ = signalControl;
			configuration_ = configuration;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The signal control whose signal groups and junction are drawn.
		/// </summary>
		public SignalControl SignalControl
		{
			get { return signalControl_; }
		}

		/// <summary>
		/// The configuration (signal state sequences).
		/// </summary>
		public Configuration Configuration
		{
			get { return configuration_; }
		}

		/// <summary>
		/// Whether the ids of the signal groups are written on their arrows.
		/// </summary>
		public bool ShowSignalgroupIds
		{
			get { return showSignalgroupIds_; }
			set { showSignalgroupIds_ = value; }
		}

		/// <summary>
		/// Whether the arrows of a leg are drawn close together (compact view).
		/// </summary>
		public bool UseCompactView
		{
			get { return useCompactView_; }
			set { useCompactView_ = value; }
		}

		/// <summary>
		/// Whether the name of the stage is written in its picture.
		/// </summary>
		public bool ShowStageName
		{
			get { return showStageName_; }
		}

		/// <summary>
		/// Whether a signal group may be of no concern (<see cref="StageActivation.Unknown"/>) in a stage;
		/// if not, a click in the picture only switches between activated and deactivated.
		/// </summary>
		public bool AllowUnknownStageActivationState
		{
			get { return allowUnknownStageActivationState_; }
			set { allowUnknownStageActivationState_ = value; }
		}

		/// <summary>
		/// The colour of an activated signal group.
		/// </summary>
		public Color ActiveSignalGroupColor
		{
			get { return activeSignalGroupColor_; }
		}

		/// <summary>
		/// The colour of a deactivated signal group.
		/// </summary>
		public Color InactiveSignalGroupColor
		{
			get { return inactiveSignalGroupColor_; }
		}

		/// <summary>
		/// The colour of a signal group of no concern in the stage.
		/// </summary>
		public Color NeutralSignalGroupColor
		{
			get { return neutralSignalGroupColor_; }
		}

		/// <summary>
		/// The colour of the activated signal group under the mouse.
		/// </summary>
		public Color SelectedActiveSignalGroupColor
		{
			get { return selectedActiveSignalGroupColor_; }
		}

		/// <summary>
		/// The colour of the deactivated signal group under the mouse.
		/// </summary>
		public Color SelectedInactiveSignalGroupColor
		{
			get { return selectedInactiveSignalGroupColor_; }
		}

		/// <summary>
		/// The colour of the signal group of no concern under the mouse; also the start colour of the
		/// stage name's background.
		/// </summary>
		public Color SelectedNeutralSignalGroupColor
		{
			get { return selectedNeutralSignalGroupColor_; }
		}

		/// <summary>
		/// The colour of the pedestrian crossings.
		/// </summary>
		public Color PedestrianColor
		{
			get { return pedestrianColor_; }
		}

		#endregion
	}
}
