/*
 * Keeps a user's preferences for the signal program views: UI language, visualization and render
 * mode, export sizes, display flags per signal state, and a set of boolean view options packed
 * into one flags field. The constructor seeds defaults. ReadConfiguration then overlays whatever
 * usable values it finds in the current-user registry key, with a machine-wide key consulted only
 * for the language, and marks the object as read. WriteConfiguration stores the same settings back
 * into the current-user key. GetLanguage resolves the effective UI language, and the scaling
 * helpers multiply sizes by ScaleFactors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.Win32;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Case sensitive object containing user preferences 
	/// like work mode, language, etc.
	/// </summary>
	public class UserConfiguration
	{
		/// <summary>
		/// Creates a new instance
		/// </summary>
		/// <param name="license">The xml license file</param>
		/// <param name="callingApplication">The application string sent by caller</param>
		public UserConfiguration(License license, string callingApplication)
		{
			callingApplication_ = callingApplication;
			license_ = license;

			// Update some default values
			signalStateDisplayConfigurations_.Add((int)SignalStateType.Green, SignalStateDisplayTypeFlags.End);
			signalStateDisplayConfigurations_.Add((int)SignalStateType.Yellow, SignalStateDisplayTypeFlags.End);
			signalStateDisplayConfigurations_.Add((int)SignalStateType.PedWalk, SignalStateDisplayTypeFlags.Fixed);
			signalStateDisplayConfigurations_.Add((int)SignalStateType.PedInterGreen, SignalStateDisplayTypeFlags.Fixed);

			signalStateDisplayConfigurations_.Add((int)SignalStateType.Red, SignalStateDisplayTypeFlags.None);
			signalStateDisplayConfigurations_.Add((int)SignalStateType.RedYellow, SignalStateDisplayTypeFlags.None);
			signalStateDisplayConfigurations_.Add((int)SignalStateType.PedXYellow, SignalStateDisplayTypeFlags.None);
			signalStateDisplayConfigurations_.Add((int)SignalStateType.PedInterYellow, SignalStateDisplayTypeFlags.None);

			// A factor of 1 in both directions makes GetScaledWidth and GetScaledHeight return
			// just the rounded input until a caller sets other factors.
			ScaleFactors = new SizeF(1, 1);

			// Raises the shared icon width to a floor of 16 each time a configuration is built;
			// larger widths are left unchanged.
			if (EmilIcons.IconWidth<16) EmilIcons.IconWidth=16;
		}

		/// <summary>
		/// Scales the width according to the current ScaleFactors.
		/// </summary>
		/// <param name="width">The arbitrary width.</param>
		/// <returns>The scaled with according to ScalFactors.</returns>
		public int GetScaledWidth(float width)
		{
			// Math.Round here uses banker's rounding, so with a factor of 1.5 a width of 5 gives
			// 7.5 and rounds to 8, while a width of 3 gives 4.5 and rounds to 4.
			return (int) Math.Round(
				(double)(ScaleFactors.Width * width));
		}

		/// <summary>
		/// Scales the height according to the current ScaleFactors.
		/// </summary>
		/// <param name="height">The arbitrary height.</param>
		/// <returns>The scaled height according to ScalFactors.</returns>
		public int GetScaledHeight(float height)
		{
			return (int) Math.Round(
				(double)(ScaleFactors.Height * height));
		}

		/// <summary>
		/// Reads configuration settings from registry.
		/// </summary>
		public void ReadConfiguration()
		{
			// Registry.GetValue returns null when the value is absent, which is the only case that
			// triggers the machine-wide fallback below; a present but unusable user value does
			// not.
			object val1 = Registry.GetValue(COMMONSETTINGS, "Language", null);
			if (val1 != null)
			{
				int lang;
				if (int.TryParse(val1.ToString(), out lang))
				{
					// Numbers that are not defined members of Languages are ignored, so language_
					// keeps its previous value, Default on a fresh object.
					if (Enum.IsDefined(typeof(Languages), lang))
					{
						language_ = (Languages)lang;
					}
				}
			}
			else
			{
				val1 = Registry.GetValue(COMMONSETTINGSNOUSER, "DefaultLanguage", null);
				if (val1 != null)
				{
					int lang;
					if (int.TryParse(val1.ToString(), out lang))
					{
						if (Enum.IsDefined(typeof(Languages), lang))
						{
							language_ = (Languages)lang;
						}
					}
				}
			}

			// Uses the same parse-then-IsDefined guard as the language, so an unknown
			// visualization id leaves the Tube3d default in place.
			object val2 = Registry.GetValue(COMMONSETTINGS, "SignalProgramVisualizationMode", null);
			if (val2 != null)
			{
				int visModeId;
				if (int.TryParse(val2.ToString(), out visModeId))
				{
					if (Enum.IsDefined(typeof(SignalGroupProgramLook), visModeId))
					{
						visualizationMode_ = (SignalGroupProgramLook)visModeId;
					}
				}
			}

			val2 = Registry.GetValue(COMMONSETTINGS, "DefaultSignalStateSequence", null);
			if (val2 != null)
			{
				// If the value is present but not an integer, TryParse leaves 0 in the field and
				// the next line resets it to 1; if the value is absent, the current field value is
				// kept.
				if (!int.TryParse(val2.ToString(), out defaultSignalStateSequence_))
				{
					defaultSignalStateSequence_ = 1;
				}
			}

			val2 = Registry.GetValue(COMMONSETTINGS, "RenderMode", null);
			if (val2 != null)
			{
				int renderMode;
				if (int.TryParse(val2.ToString(), out renderMode))
				{
					// Unlike language and visualization mode there is no IsDefined check, so any
					// integer, including one with no named member, becomes the render mode.
					renderMode_ = (RenderMode)renderMode;
				}
			}

			val2 = Registry.GetValue(COMMONSETTINGS, "ExportSignalGroupHeight", null);
			if (val2 != null)
			{
				// Each export size follows one pattern: absent keeps the current value, and
				// unparseable text resets it to the hard-coded default (25, 10, 500, 4, 1000, 200)
				// even if a different value was set earlier.
				if (!int.TryParse(val2.ToString(), out exportSignalGroupHeight_))
				{
					exportSignalGroupHeight_ = 25;
				}
			}

			val2 = Registry.GetValue(COMMONSETTINGS, "ExportInterstagePixelPerSeconds", null);
			if (val2 != null)
			{
				if (!int.TryParse(val2.ToString(), out exportInterstagePixelPerSeconds_))
				{
					exportInterstagePixelPerSeconds_ = 10;
				}
			}

			val2 = Registry.GetValue(COMMONSETTINGS, "ExportInterstageWidth", null);
			if (val2 != null)
			{
				if (!int.TryParse(val2.ToString(), out exportInterstageWidth_))
				{
					exportInterstageWidth_ = 500;
				}
			}

			val2 = Registry.GetValue(COMMONSETTINGS, "ExportSignalProgramPixelPerSeconds", null);
			if (val2 != null)
			{
				if (!int.TryParse(val2.ToString(), out exportSignalProgramPixelPerSeconds_))
				{
					exportSignalProgramPixelPerSeconds_ = 4;
				}
			}

			val2 = Registry.GetValue(COMMONSETTINGS, "ExportSignalProgramWidth", null);
			if (val2 != null)
			{
				if (!int.TryParse(val2.ToString(), out exportSignalProgramWidth_))
				{
					exportSignalProgramWidth_ = 1000;
				}
			}

			val2 = Registry.GetValue(COMMONSETTINGS, "ExportStageWidth", null);
			if (val2 != null)
			{
				if (!int.TryParse(val2.ToString(), out exportStageWidth_))
				{
					exportStageWidth_ = 200;
				}
			}

			// The setting is expected as a multi-string of alternating key and value texts; a
			// non-string-array value gives null through the as cast and is skipped.
			string[] val3 = Registry.GetValue(COMMONSETTINGS, "SignalStateDisplayConfigurations",
				null) as string[];
			// A list with an odd number of entries is discarded as a whole, so none of its pairs
			// are applied.
			if (val3 != null && val3.Length%2==0)
			{
				for (int i = 0; i < val3.Length; i+=2)
				{
					int key;
					int value;
					// A pair whose key or value does not parse is skipped alone, and the remaining
					// pairs still apply; for example {"0","3","x","1"} applies only key 0 with
					// flags 3.
					if (int.TryParse(val3[i], out key) && int.TryParse(val3[i + 1], out value))
					{
						// Stored pairs replace the constructor defaults for the same state, and
						// new keys such as 0 are added; key 0 acts as the global fallback in
						// GetSignalStateColumnConfiguration.
						if (signalStateDisplayConfigurations_.ContainsKey(key))
						{
							signalStateDisplayConfigurations_[key] = (SignalStateDisplayTypeFlags) value;
						}
						else
						{
							signalStateDisplayConfigurations_.Add(key, (SignalStateDisplayTypeFlags) value);
						}
					}
				}
			}

			val2 = Registry.GetValue(COMMONSETTINGS, "UserProperties", null);
			if (val2 != null)
			{
				try
				{
					// int.Parse throws on non-numeric text, which the catch turns into the default
					// flag set; any integer is accepted as flags without checking which bits are
					// defined.
					int flags = int.Parse(val2.ToString());
					userProperties_ = (UserConfigurationFlags)flags;
				}
				catch
				{
					// Same default as the field initializer: 0x8 | 0x10 | 0x20 | 0x200 = 0x238.
					userProperties_ =
						UserConfigurationFlags.InterstageOptimizationInFront |
						UserConfigurationFlags.InterstageOptimizationInBack |
						UserConfigurationFlags.InterstageIncludeMinVariableTimes |
						UserConfigurationFlags.StageProgramViewShowFullInterstageName;
				}
			}

			// Set only after every step above has run, so an exception from a registry call leaves
			// IsRead false.
			isRead_ = true;
		}

		/// <summary>
		/// Gets value indicating wheter preferences were already read
		/// </summary>
		public bool IsRead
		{
			get { return isRead_; }
		}

		/// <summary>
		/// Writes configuration settings to registry.
		/// </summary>
		public void WriteConfiguration()
		{
			// Registry.SetValue creates the key if needed and stores these ints as DWORD values;
			// the language is written even when it is still Default.
			Registry.SetValue(COMMONSETTINGS, "Language", (int)language_);
			Registry.SetValue(COMMONSETTINGS, "SignalProgramVisualizationMode", (int)visualizationMode_);
			Registry.SetValue(COMMONSETTINGS, "DefaultSignalStateSequence", defaultSignalStateSequence_);
			Registry.SetValue(COMMONSETTINGS, "RenderMode", (int) renderMode_);
			Registry.SetValue(COMMONSETTINGS, "ExportSignalGroupHeight", exportSignalGroupHeight_);
			Registry.SetValue(COMMONSETTINGS, "ExportInterstagePixelPerSeconds", exportInterstagePixelPerSeconds_);
			Registry.SetValue(COMMONSETTINGS, "ExportInterstageWidth", exportInterstageWidth_);
			Registry.SetValue(COMMONSETTINGS, "ExportSignalProgramPixelPerSeconds", exportSignalProgramPixelPerSeconds_);
			Registry.SetValue(COMMONSETTINGS, "ExportSignalProgramWidth", exportSignalProgramWidth_);
			Registry.SetValue(COMMONSETTINGS, "ExportStageWidth", exportStageWidth_);
			Registry.SetValue(COMMONSETTINGS, "DefaultSignalStateSequence", defaultSignalStateSequence_);

			// Flattens the dictionary into alternating key and value strings, the format
			// ReadConfiguration parses back; the pair order follows dictionary enumeration and
			// does not matter when reading.
			string[] keyval = new string[signalStateDisplayConfigurations_.Count*2];
			int j = 0;
			foreach (KeyValuePair<int, SignalStateDisplayTypeFlags> keyValuePair in signalStateDisplayConfigurations_)
			{
				keyval[j++] = keyValuePair.Key.ToString();
				keyval[j++] = ((int)keyValuePair.Value).ToString();
			}
			Registry.SetValue(COMMONSETTINGS, "SignalStateDisplayConfigurations",
				keyval);

			// The mask clears the three lowest bits (0x1, 0x2, 0x4), so the two read-only view
			// options and DisableSecondGreenTime are never persisted; for example flags 0x23C are
			// written as 0x238.
			int flags = (int) (((int) userProperties_) & 0xFFFFFFF8L);
			Registry.SetValue(COMMONSETTINGS, "UserProperties", flags);

		}

		/// <summary>
		/// Holds the UI language of EMIL
		/// </summary>
		public Languages UserLanguage
		{
			get { return language_; }
			set { language_ = value; }
		}

		/// <summary>
		/// User defined row heights.
		/// </summary>
		public Dictionary<int, LengthItem> RowHeights
		{
			get { return rowHeights_; }
			set { rowHeights_ = value; }
		}

		/// <summary>
		/// Gets UI language of EMIL
		/// If language is not set in registry, retrieves the language of the parent application 
		/// by checking its registry entries.
		/// </summary>
		/// <returns></returns>
		public Languages GetLanguage()
		{
			// An explicitly chosen language wins; Default means none was chosen or read from the
			// registry.
			if (language_ != Languages.Default)
			{
				return language_;
			}

			// Exact, case-sensitive comparison against the caller string given to the constructor
			// or set through CallingApplication.
			if (callingApplication_ == "VISSIM")
			{
				// Read before the initialization check below, from the calling application's own
				// settings key, as a binary value.
				byte[] visVal = Registry.GetValue(VISSIMSETTINGS,
					"Properties", null) as byte[];

				// Translator is not initialized in unit test suites
				if (!Translator.IsInitialized)
				{
					// At this point language_ is still Default, so in this branch the method
					// returns Default rather than falling through to English.
					return language_;
				}

				if (visVal != null)
				{
					// Takes three bytes at fixed offsets counted back from the end of the binary
					// value, turns them into characters and lowercases them for comparison with
					// the known language short names.
					string shortname = new string(
						new char[] {(char) visVal[visVal.Length-20],
						           	(char) visVal[visVal.Length-19],
						           	(char) visVal[visVal.Length-18]}).ToLower();
					// The first descriptor whose lowercased short name matches decides the
					// language; with no match the method falls through to English.
					foreach (LanguageDescriptor desc in Translator.Languages)
					{
						if (desc.ShortName.ToLower().Equals(shortname))
						{
							return desc.Language;
						}
					}
				}
			}
			// language_ can only be Default here, because any other value returned at the top, so
			// this line yields English.
			return language_ == Languages.Default ? Languages.English : language_;
		}

		// ===================================
		// private membervariables
		// ===================================
		[Flags]
		private enum UserConfigurationFlags
		{
			/// <summary>
			/// Bit values of the packed boolean options in userProperties_; the three lowest bits
			/// are cleared by WriteConfiguration and so last only for the session.
			/// </summary>
			SignalProgramViewFixedTimeReadOnly = 0x1,
			SignalProgramViewSignalStateSequenceReadOnly = 0x2,
			DisableSecondGreenTime = 0x4,
			InterstageOptimizationInFront = 0x8,
			InterstageOptimizationInBack = 0x10,
			InterstageIncludeMinVariableTimes = 0x20,
			StagesShowSignalGroupIds = 0x40,
			StagesUseCompactView = 0x80,
			SignalProgramViewAutoResize = 0x100,
			StageProgramViewShowFullInterstageName = 0x200,
			SignalProgramViewConsiderOffsetForXAxis = 0x400
		}

		/// <summary>
		/// The current-user key holds every setting read and written here; the machine-wide key is
		/// consulted only for the fallback language, and the third key only by GetLanguage.
		/// </summary>
		private const string COMMONSETTINGS = "HKEY_CURRENT_USER\\Software\\DRAVOLIA AG\\Vision\\EMIL";
		private const string COMMONSETTINGSNOUSER = "HKEY_LOCAL_MACHINE\\Software\\DRAVOLIA AG\\Vision\\EMIL";
		private const string VISSIMSETTINGS = "HKEY_CURRENT_USER\\Software\\DRAVOLIA AG\\Vision\\VISSIM";

		private bool isRead_;
		private License license_;
		private string callingApplication_ = string.Empty;
		private WorkMode workMode_;
		private string displayName_ = string.Empty;
		/// <summary>
		/// Default options as the value 0x238, the same set ReadConfiguration falls back to when
		/// the stored flags do not parse.
		/// </summary>
		private UserConfigurationFlags userProperties_ =
			UserConfigurationFlags.InterstageOptimizationInFront |
			UserConfigurationFlags.InterstageOptimizationInBack |
			UserConfigurationFlags.InterstageIncludeMinVariableTimes |
			UserConfigurationFlags.StageProgramViewShowFullInterstageName;
		private Languages language_ = Languages.Default;
		private int defaultSignalStateSequence_ = 1;
		private SignalGroupProgramLook visualizationMode_ = SignalGroupProgramLook.Tube3d;
		/// <summary>
		/// Keyed by SignalStateType values cast to int; key 0 holds the global configuration used
		/// when a state has no entry of its own.
		/// </summary>
		private Dictionary<int, SignalStateDisplayTypeFlags> signalStateDisplayConfigurations_ =
			new Dictionary<int, SignalStateDisplayTypeFlags>();
		/// <summary>
		/// Row heights stay in memory only; neither ReadConfiguration nor WriteConfiguration
		/// touches them.
		/// </summary>
		private Dictionary<int, LengthItem> rowHeights_ = new Dictionary<int, LengthItem>();
		private RenderMode renderMode_ = RenderMode.FixedPixelPerSecond;
		private int exportSignalGroupHeight_ = 25;
		private int exportInterstagePixelPerSeconds_ = 10;
		private int exportInterstageWidth_ = 500;
		private int exportSignalProgramPixelPerSeconds_ = 4;
		private int exportSignalProgramWidth_ = 1000;
		private int exportStageWidth_ = 200;

		// ===================================
		// public properties
		// ===================================
		/// <summary>
		/// The License of this User.
		/// </summary>
		public License License
		{
			get { return license_; }
			set { license_ = value; }
		}

		/// <summary>
		/// Get/set the calling application
		/// </summary>
		public string CallingApplication
		{
			get { return callingApplication_; }
			set { callingApplication_ = value; }
		}

		/// <summary>
		/// Sets the WindowsUserName for display in MainForm
		/// </summary>
		public string DisplayName
		{
			get { return displayName_; }
			set { displayName_ = value; }
		}

		/// <summary>
		/// The WorkMode of this User.
		/// </summary>
		public WorkMode WorkMode
		{
			get { return workMode_; }
			set { workMode_ = value; }
		}

		public SignalGroupProgramLook SignalProgramVisualizationMode
		{
			get { return visualizationMode_; }
			set { visualizationMode_ = value;  }
		}

		/// <summary>
		/// Sets signal state column configuration flags.
		/// </summary>
		/// <param name="state">The state for this configuration.</param>
		/// <param name="flags">The flags.</param>
		public void SetSignalStateColumnConfiguration(int state, SignalStateDisplayTypeFlags flags)
		{
			// Inserts or overwrites the entry for the state; passing 0 sets the global fallback
			// used for states without their own entry.
			if (signalStateDisplayConfigurations_.ContainsKey(state))
			{
				signalStateDisplayConfigurations_[state] = flags;
			}
			else
			{
				signalStateDisplayConfigurations_.Add(state, flags);
			}
		}

		/// <summary>
		/// Gets signalState column configuration flags.
		/// </summary>
		/// <param name="state">The state..</param>
		/// <returns>The displaying configuration (either state specific or global for the signal group program)</returns>
		public SignalStateDisplayTypeFlags GetSignalStateColumnConfiguration(int state)
		{
			// This method does not care if the signal state column configuration is of type "per state"
			// or whatever - its just to retrieve the current value. 
			return GetSignalStateColumnConfiguration(state, 0);
		}

		/// <summary>
		/// Gets signalState column configuration flags.
		/// </summary>
		/// <param name="state">The state..</param>
		/// <param name="defaultColumns">The default columns if neither state specific nor global column configuration settings exists.</param>
		/// <returns>The displaying configuration (either state specific or global for the signal group program)</returns>
		public SignalStateDisplayTypeFlags GetSignalStateColumnConfiguration(int state, SignalStateDisplayTypeFlags defaultColumns)
		{
			// Lookup order is the state's own entry, then the global entry under key 0, then the
			// caller's default; for example, with only key 0 = X stored, asking for state 5
			// returns X.
			SignalStateDisplayTypeFlags r;
			if (signalStateDisplayConfigurations_.TryGetValue(state, out r))
			{
				return r;
			}
			// When state is itself 0, this repeats the first lookup and changes nothing.
			if (signalStateDisplayConfigurations_.TryGetValue(0,  out r))
			{
				return r;
			}
			return defaultColumns;
		}


		public int DefaultSignalStateSequence
		{
			get { return defaultSignalStateSequence_; }
			set
			{
				defaultSignalStateSequence_ = value;
			}
		}

		public RenderMode ExportRenderMode
		{
			get { return renderMode_; }
			set { renderMode_ = value; }
		}

		public int ExportSignalGroupHeight
		{
			get { return exportSignalGroupHeight_; }
			set { exportSignalGroupHeight_ = value; }
		}

		public int ExportInterstagePixelPerSeconds
		{
			get { return exportInterstagePixelPerSeconds_; }
			set { exportInterstagePixelPerSeconds_ = value; }
		}

		public int ExportInterstageWidth
		{
			get { return exportInterstageWidth_; }
			set { exportInterstageWidth_ = value; }
		}

		public int ExportSignalProgramPixelPerSeconds
		{
			get { return exportSignalProgramPixelPerSeconds_; }
			set { exportSignalProgramPixelPerSeconds_ = value; }
		}

		public int ExportSignalProgramWidth
		{
			get { return exportSignalProgramWidth_; }
			set { exportSignalProgramWidth_ = value; }
		}

		public int ExportStageWidth
		{
			get { return exportStageWidth_; }
			set { exportStageWidth_ = value; }
		}


		public bool SignalProgramViewFixedTimeReadOnly
		{
			// Each boolean option property reads one bit of userProperties_; the setter ORs the
			// bit in, and clears it with XOR only after checking that it is set, so XOR never
			// turns the bit on.
			get { return (userProperties_ & UserConfigurationFlags.SignalProgramViewFixedTimeReadOnly) == UserConfigurationFlags.SignalProgramViewFixedTimeReadOnly; }
			set { 
				if (value) { 
					userProperties_ |= UserConfigurationFlags.SignalProgramViewFixedTimeReadOnly;
				} else if ((userProperties_ & UserConfigurationFlags.SignalProgramViewFixedTimeReadOnly) == UserConfigurationFlags.SignalProgramViewFixedTimeReadOnly)
				{
					userProperties_ ^= UserConfigurationFlags.SignalProgramViewFixedTimeReadOnly;
				}
			}
		}


		/// <summary>
		/// Stored in bit 0x2, which WriteConfiguration masks out, so this option resets to off in
		/// each new session unless the stored value already has the bit set.
		/// </summary>
		public bool SignalProgramViewSignalStateSequenceReadOnly
		{
			get { return (userProperties_ & UserConfigurationFlags.SignalProgramViewSignalStateSequenceReadOnly) == UserConfigurationFlags.SignalProgramViewSignalStateSequenceReadOnly; }
			set
			{
				if (value)
				{
					userProperties_ |= UserConfigurationFlags.SignalProgramViewSignalStateSequenceReadOnly;
				}
				else if ((userProperties_ & UserConfigurationFlags.SignalProgramViewSignalStateSequenceReadOnly) == UserConfigurationFlags.SignalProgramViewSignalStateSequenceReadOnly)
				{
					userProperties_ ^= UserConfigurationFlags.SignalProgramViewSignalStateSequenceReadOnly;
				}
			}
		}


		/// <summary>
		/// Bit 0x400 lies above the write mask, so unlike the two read-only options this one is
		/// persisted.
		/// </summary>
		public bool SignalProgramViewConsiderOffsetForXAxis
		{
			get { return (userProperties_ & UserConfigurationFlags.SignalProgramViewConsiderOffsetForXAxis) == UserConfigurationFlags.SignalProgramViewConsiderOffsetForXAxis; }
			set { if (value) { userProperties_ |= UserConfigurationFlags.SignalProgramViewConsiderOffsetForXAxis; } else { if ((userProperties_ & UserConfigurationFlags.SignalProgramViewConsiderOffsetForXAxis) == UserConfigurationFlags.SignalProgramViewConsiderOffsetForXAxis) { userProperties_ = userProperties_ ^ UserConfigurationFlags.SignalProgramViewConsiderOffsetForXAxis; } } }
		}

		/// <summary>
		/// Bit 0x4 is among the three low bits cleared on write, so this option is not kept in the
		/// registry.
		/// </summary>
		public bool DisableSecondGreenTime
		{
			get { return (userProperties_ & UserConfigurationFlags.DisableSecondGreenTime) == UserConfigurationFlags.DisableSecondGreenTime; }
			set { if (value) { userProperties_ |= UserConfigurationFlags.DisableSecondGreenTime; } else { if ((userProperties_ & UserConfigurationFlags.DisableSecondGreenTime) == UserConfigurationFlags.DisableSecondGreenTime) { userProperties_ = userProperties_ ^ UserConfigurationFlags.DisableSecondGreenTime; } } }
		}

		public bool StageProgramViewShowFullInterstageName
		{
			get { return (userProperties_ & UserConfigurationFlags.StageProgramViewShowFullInterstageName) == UserConfigurationFlags.StageProgramViewShowFullInterstageName; }
			set { if (value) { userProperties_ |= UserConfigurationFlags.StageProgramViewShowFullInterstageName; } else { if ((userProperties_ & UserConfigurationFlags.StageProgramViewShowFullInterstageName) == UserConfigurationFlags.StageProgramViewShowFullInterstageName) { userProperties_ = userProperties_ ^ UserConfigurationFlags.StageProgramViewShowFullInterstageName; } } }
		}


		public bool InterstageOptimizationInBack
		{
			get { return (userProperties_ & UserConfigurationFlags.InterstageOptimizationInBack) == UserConfigurationFlags.InterstageOptimizationInBack; }
			set { if (value) { userProperties_ |= UserConfigurationFlags.InterstageOptimizationInBack; } else { if ((userProperties_ & UserConfigurationFlags.InterstageOptimizationInBack) == UserConfigurationFlags.InterstageOptimizationInBack) { userProperties_ = userProperties_ ^ UserConfigurationFlags.InterstageOptimizationInBack; } } }
		}

		public bool InterstageOptimizationInFront
		{
			get { return (userProperties_ & UserConfigurationFlags.InterstageOptimizationInFront) == UserConfigurationFlags.InterstageOptimizationInFront; }
			set { if (value) { userProperties_ |= UserConfigurationFlags.InterstageOptimizationInFront; } else { if ((userProperties_ & UserConfigurationFlags.InterstageOptimizationInFront) == UserConfigurationFlags.InterstageOptimizationInFront) { userProperties_ = userProperties_ ^ UserConfigurationFlags.InterstageOptimizationInFront; } } }
		}

		public bool InterstageIncludeMinVariableTimes
		{
			get { return (userProperties_ & UserConfigurationFlags.InterstageIncludeMinVariableTimes) == UserConfigurationFlags.InterstageIncludeMinVariableTimes; }
			set { if (value) { userProperties_ |= UserConfigurationFlags.InterstageIncludeMinVariableTimes; } else { if ((userProperties_ & UserConfigurationFlags.InterstageIncludeMinVariableTimes) == UserConfigurationFlags.InterstageIncludeMinVariableTimes) { userProperties_ = userProperties_ ^ UserConfigurationFlags.InterstageIncludeMinVariableTimes; } } }
		}

		public bool StagesShowSignalGroupIds
		{
			get { return (userProperties_ & UserConfigurationFlags.StagesShowSignalGroupIds) == UserConfigurationFlags.StagesShowSignalGroupIds; }
			set { if (value) { userProperties_ |= UserConfigurationFlags.StagesShowSignalGroupIds; } else { if ((userProperties_ & UserConfigurationFlags.StagesShowSignalGroupIds) == UserConfigurationFlags.StagesShowSignalGroupIds) { userProperties_ = userProperties_ ^ UserConfigurationFlags.StagesShowSignalGroupIds; } } }
		}

		public bool StagesUseCompactView
		{
			get { return (userProperties_ & UserConfigurationFlags.StagesUseCompactView) == UserConfigurationFlags.StagesUseCompactView; }
			set { if (value) { userProperties_ |= UserConfigurationFlags.StagesUseCompactView; } else { if ((userProperties_ & UserConfigurationFlags.StagesUseCompactView) == UserConfigurationFlags.StagesUseCompactView) { userProperties_ = userProperties_ ^ UserConfigurationFlags.StagesUseCompactView; } } }
		}

		public bool SignalProgramViewAutoResize
		{
			get { return (userProperties_ & UserConfigurationFlags.SignalProgramViewAutoResize) == UserConfigurationFlags.SignalProgramViewAutoResize; }
			set { if (value) { userProperties_ |= UserConfigurationFlags.SignalProgramViewAutoResize; } else { if ((userProperties_ & UserConfigurationFlags.SignalProgramViewAutoResize) == UserConfigurationFlags.SignalProgramViewAutoResize) { userProperties_ = userProperties_ ^ UserConfigurationFlags.SignalProgramViewAutoResize; } } }
		}

		/// <summary>
		/// Set to (1, 1) by the constructor and not persisted; a zero component makes the matching
		/// GetScaled method return 0 for every input.
		/// </summary>
		public SizeF ScaleFactors { get; set; }
	}
}
