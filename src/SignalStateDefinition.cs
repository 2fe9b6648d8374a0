using System;
using System.Diagnostics;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Defines a displayed signal state (red, green, amber, ...): its id (a SignalStateType value,
	/// stored as SignalState.Display and SignalStatePair.State), its name and how it looks.
	/// </summary>
	[Serializable]
	[DebuggerDisplay("{id_} ({name_})")]
	public class SignalStateDefinition
	{
		#region Construction

		/// <summary>
		/// Creates a signal state definition.
		/// </summary>
		/// <param name="id">The id (display) of the state.</param>
		/// <param name="name">The (untranslated) name of the state.</param>
		/// <param name="color">The color the state shows.</param>
		/// <param name="secondColor">The second color the state shows at the same time (e.g. the amber of red/amber), or Color.Empty.</param>
		/// <param name="isFlashing">True if the state flashes.</param>
		public SignalStateDefinition(int id, string name, Color color, Color secondColor, bool isFlashing)
		{
			id_ = id;
			name_ = name;
			color_ = color;
			secondColor_ = secondColor;
			isFlashing_ = isFlashing;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The id of the state: the value of SignalState.Display and SignalStatePair.State.
		/// </summary>
		public int Id
		{
			get
			{
				return id_;
			}
		}

		/// <summary>
		/// The (untranslated) name of the state.
		/// </summary>
		public string Name
		{
			get
			{
				return name_;
			}
		}

		/// <summary>
		/// The color the state shows.
		/// </summary>
		public Color Color
		{
			get
			{
				return color_;
			}
		}

		/// <summary>
		/// The second color the state shows at the same time (e.g. the amber of red/amber);
		/// Color.Empty if the state shows one color only.
		/// </summary>
		public Color SecondColor
		{
			get
			{
				return secondColor_;
			}
		}

		/// <summary>
		/// True if the state flashes.
		/// </summary>
		public bool IsFlashing
		{
			get
			{
				return isFlashing_;
			}
		}

		#endregion

		#region Members

		private int id_;
		private string name_;
		private Color color_;
		private Color secondColor_;
		private bool isFlashing_;

		#endregion
	}
}
