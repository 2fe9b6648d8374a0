using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// The style of a signal program display: the objects the display refers to, the options of the
	/// views and the colours and patterns with which signal group programs are painted.
	/// </summary>
	public class SignalProgramStyle
	{
		#region private variables

		private SignalControl signalControl_;
		private Configuration configuration_;
		private UserConfiguration userConfiguration_;
		private BaseSignalProgram signalProgram_;
		private SignalGroupProgramLook look_ = SignalGroupProgramLook.Classic;
		private ISecondDistribution secondDistribution_;
		private bool considerOffset_;
		private bool autoResize_;
		private bool showFullInterstageName_;
		private Color inactiveBackColor_ = Color.White;
		private Color scaleColor_ = Color.Silver;
		private Color reserveColor_ = Color.FromArgb(160, Color.LimeGreen);
		private Color interstageColor_ = Color.Gray;
		private Color conflictColor_ = Color.Magenta;
		private Color minTimeViolationColor_ = Color.Blue;

		#endregion

		#region properties

		/// <summary>
		/// Gets or sets the signal control the displayed program belongs to.
		/// </summary>
		public SignalControl SignalControl
		{
			get { return signalControl_; }
			set { signalControl_ = value; }
		}

		/// <summary>
		/// Gets or sets the configuration (signal state definitions and sequences).
		/// </summary>
		public Configuration Configuration
		{
			get { return configuration_; }
			set { configuration_ = value; }
		}

		/// <summary>
		/// Gets or sets the user configuration.
		/// </summary>
		public UserConfiguration UserConfiguration
		{
			get { return userConfiguration_; }
			set { userConfiguration_ = value; }
		}

		/// <summary>
		/// Gets or sets the displayed signal program.
		/// </summary>
		public BaseSignalProgram SignalProgram
		{
			get { return signalProgram_; }
			set { signalProgram_ = value; }
		}

		/// <summary>
		/// Gets or sets the look of the signal group program bars.
		/// </summary>
		public SignalGroupProgramLook Look
		{
			get { return look_; }
			set { look_ = value; }
		}

		/// <summary>
		/// Gets or sets the distribution of the seconds on the time axis (milliseconds to x positions).
		/// </summary>
		public ISecondDistribution SecondDistribution
		{
			get { return secondDistribution_; }
			set { secondDistribution_ = value; }
		}

		/// <summary>
		/// Gets or sets whether the time axis is global, i.e. its labels include the offset of the program.
		/// </summary>
		public bool ConsiderOffset
		{
			get { return considerOffset_; }
			set { considerOffset_ = value; }
		}

		/// <summary>
		/// Gets or sets whether the display resizes automatically.
		/// </summary>
		public bool AutoResize
		{
			get { return autoResize_; }
			set { autoResize_ = value; }
		}

		/// <summary>
		/// Gets or sets whether interstages are labelled with their full name instead of their number.
		/// </summary>
		public bool ShowFullInterstageName
		{
			get { return showFullInterstageName_; }
			set { showFullInterstageName_ = value; }
		}

		/// <summary>
		/// Gets whether second green times may be edited (not disabled in the user configuration).
		/// </summary>
		public bool SecondGreenTimeEnabled
		{
			get { return userConfiguration_ != null && !userConfiguration_.DisableSecondGreenTime; }
		}

		/// <summary>
		/// Gets or sets the back color behind signal state patterns.
		/// </summary>
		public Color InactiveBackColor
		{
			get { return inactiveBackColor_; }
			set { inactiveBackColor_ = value; }
		}

		/// <summary>
		/// Gets or sets the color of the scale lines.
		/// </summary>
		public Color ScaleColor
		{
			get { return scaleColor_; }
			set { scaleColor_ = value; }
		}

		/// <summary>
		/// Gets or sets the color of the reserves (times a signal group could additionally be green).
		/// </summary>
		public Color ReserveColor
		{
			get { return reserveColor_; }
			set { reserveColor_ = value; }
		}

		/// <summary>
		/// Gets or sets the color of the interstages.
		/// </summary>
		public Color InterstageColor
		{
			get { return interstageColor_; }
			set { interstageColor_ = value; }
		}

		/// <summary>
		/// Gets or sets the color of intergreen conflicts.
		/// </summary>
		public Color ConflictColor
		{
			get { return conflictColor_; }
			set { conflictColor_ = value; }
		}

		/// <summary>
		/// Gets or sets the color of minimum green or red time violations.
		/// </summary>
		public Color MinTimeViolationColor
		{
			get { return minTimeViolationColor_; }
			set { minTimeViolationColor_ = value; }
		}

		#endregion

		#region methods

		/// <summary>
		/// Gets a copy of the style (e.g. to be adjusted for an export without changing the view).
		/// </summary>
		/// <returns>The copy.</returns>
		public SignalProgramStyle GetCopy()
		{
			return (SignalProgramStyle) MemberwiseClone();
		}

		/// <summary>
		/// Draws the pattern of a signal state into a rectangle: the state's colour, striped for
		/// flashing states (the gaps show what is behind), shaded as the look says.
		/// </summary>
		/// <param name="graphics">The graphics to draw to.</param>
		/// <param name="left">Left of the rectangle.</param>
		/// <param name="top">Top of the rectangle.</param>
		/// <param name="width">Width of the rectangle.</param>
		/// <param name="height">Height of the rectangle.</param>
		/// <param name="patternWidth">Width of a stripe of flashing states.</param>
		/// <param name="definition">The signal state definition.</param>
		/// <param name="patternOffset">Distance of the rectangle from the start of the stripes (to continue the stripes of a neighbouring rectangle).</param>
		public void DrawPattern(IGraphics graphics, float left, float top, float width, float height, float patternWidth, SignalStateDefinition definition, float patternOffset)
		{
			if (width <= 0 || height <= 0)
			{
				return;
			}

			// An unknown state is light gray.
			Color color = (definition != null) ? definition.Color : Color.LightGray;
			Color secondColor = (definition != null) ? definition.SecondColor : Color.Empty;
			bool flashing = definition != null && definition.IsFlashing;
			bool twoColored = !secondColor.IsEmpty;

			RectangleF bounds = new RectangleF(left, top, width, height);
			if (twoColored)
			{
				// Upper half the color, lower half the second color (e.g. red/amber).
				RectangleF upper = new RectangleF(left, top, width, height * 0.5f);
				RectangleF lower = new RectangleF(left, upper.Bottom, width, bounds.Bottom - upper.Bottom);
				graphics.DrawRectangle(upper, null, CreateBrush(upper, color));
				graphics.DrawRectangle(lower, null, CreateBrush(lower, secondColor));
			}
			else if (!flashing || patternWidth <= 0)
			{
				graphics.DrawRectangle(bounds, null, CreateBrush(bounds, color));
			}
			else
			{
				Brush brush = CreateBrush(bounds, color);
				float shift = patternOffset % (2 * patternWidth);
				float stripe = left - ((shift < 0) ? shift + 2 * patternWidth : shift);
				for (; stripe < bounds.Right; stripe += 2 * patternWidth)
				{
					float stripeLeft = Math.Max(stripe, left);
					float stripeRight = Math.Min(stripe + patternWidth, bounds.Right);
					if (stripeRight > stripeLeft)
					{
						graphics.DrawRectangle(new RectangleF(stripeLeft, top, stripeRight - stripeLeft, height), null, brush);
					}
				}
			}

			graphics.DrawRectangle(bounds, new Pen(ColorUtils.Darker(color, 80)), null);
		}

		/// <summary>
		/// Creates the brush for a signal state colour in a rectangle as the look says.
		/// </summary>
		private Brush CreateBrush(RectangleF bounds, Color color)
		{
			if (look_ == SignalGroupProgramLook.Classic || bounds.Width <= 0 || bounds.Height <= 0)
			{
				return new SolidBrush(color);
			}

			LinearGradientBrush brush;
			Blend blend = new Blend(4);
			if (look_ == SignalGroupProgramLook.Tube3d)
			{
				// Dark at the edges, highlight above the middle.
				brush = new LinearGradientBrush(bounds, ColorUtils.Darker(color, 60), ColorUtils.Lighter(color, 140), LinearGradientMode.Vertical);
				blend.Factors = new float[] { 0.0f, 1.0f, 0.4f, 0.0f };
				blend.Positions = new float[] { 0.0f, 0.3f, 0.7f, 1.0f };
			}
			else
			{
				// Box: light upper edge, plain face, dark lower edge.
				brush = new LinearGradientBrush(bounds, ColorUtils.Lighter(color, 100), ColorUtils.Darker(color, 80), LinearGradientMode.Vertical);
				blend.Factors = new float[] { 0.0f, 0.5f, 0.5f, 1.0f };
				blend.Positions = new float[] { 0.0f, 0.15f, 0.85f, 1.0f };
			}
			brush.Blend = blend;
			return brush;
		}

		#endregion
	}
}
