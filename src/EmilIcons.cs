/*
 * Looks up toolbar images and mouse cursors by enum value. GetIcon builds a resource name from a
 * per-icon prefix and the shared static IconWidth, then loads that bitmap from the assembly
 * holding Properties.Resources. EmilCursors maps cursor types to standard WinForms cursors.
 */
using System.Collections.Generic;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	//------------------------------------------------------------------------------
	// EmilIcons
	// Helper class for accessing a set of standard EMIL icons
	//------------------------------------------------------------------------------
	public class EmilIcons
	{
		/// <summary>
		/// Shared by all callers; a value below 16 is raised to 16 on the next GetIcon call.
		/// </summary>
		public static int IconWidth { get; set; }

		public static Image GetIcon(EmilIconType iconType)
		{
			// The clamp writes back to the static property, so after one call with IconWidth 8
			// every later reader sees 16.
			if (IconWidth < 16)
			{
				IconWidth = 16;
			}

			string name;

			switch (iconType)
			{
				case EmilIconType.Quit:
					// With IconWidth 24 the name is "IconQuit_24"; a width with no matching
					// resource makes GetObject return null, and so GetIcon returns null.
					name = "IconQuit_" + IconWidth.ToString();
					break;
				case EmilIconType.Save:
					name = "IconSave_" + IconWidth.ToString();
					break;
				case EmilIconType.Undo:
					name = "IconUndo_" + IconWidth.ToString();
					break;
				case EmilIconType.Redo:
					name = "IconRedo_" + IconWidth.ToString();
					break;
				case EmilIconType.PreviousView:
					name = "IconViewBack_" + IconWidth.ToString();
					break;
				case EmilIconType.NextView:
					name = "IconViewForward_" + IconWidth.ToString();
					break;
				case EmilIconType.Add:
					name = "IconAdd_g_" + IconWidth.ToString();
					break;
				case EmilIconType.Edit:
					name = "IconEdit_" + IconWidth.ToString();
					break;
				case EmilIconType.Duplicate:
					name = "IconDuplicate_" + IconWidth.ToString();
					break;
				case EmilIconType.Remove:
					name = "IconRemove_" + IconWidth.ToString();
					break;
				case EmilIconType.AddDemandIT:
					name = "IconEP_Anforderung_IV_" + IconWidth.ToString();
					break;
				case EmilIconType.AddDemandPT:
					name = "IconEP_Anforderung_OeV_" + IconWidth.ToString();
					break;
				case EmilIconType.AddDemandPed:
					name = "IconEP_Anforderung_Ped_" + IconWidth.ToString();
					break;
				case EmilIconType.EditMode1:
					name = "IconBearb_Modus01_" + IconWidth.ToString();
					break;
				case EmilIconType.EditMode2:
					name = "IconBearb_Modus02_" + IconWidth.ToString();
					break;
				case EmilIconType.EditMode3:
					name = "IconBearb_Modus03_" + IconWidth.ToString();
					break;
				// Enum values without a case return null instead of throwing.
				default:
					return null;
			}
			// A new ResourceManager is created on each call and looks up the name among the
			// resources of the assembly holding Properties.Resources.
			ResourceManager rm = new ResourceManager("DRAVOLIA.Vision.Vissig.Properties.Resources", typeof(Properties.Resources).Assembly);
			return (System.Drawing.Bitmap)rm.GetObject(name);
		}
	}



	//------------------------------------------------------
	public class EmilCursors
	{
		private static Dictionary<EmilCursorType, Cursor> cursors_ = new Dictionary<EmilCursorType, Cursor>();

		public static Cursor GetCursor(EmilCursorType cursorType)
		{
			switch (cursorType)
			{
				case EmilCursorType.Cut:
					return System.Windows.Forms.Cursors.Cross;

				case EmilCursorType.Move:
					return System.Windows.Forms.Cursors.VSplit;

				case EmilCursorType.MoveState:
					return System.Windows.Forms.Cursors.Hand;

				// ChangeSize shares the VSplit cursor with Move.
				case EmilCursorType.ChangeSize:
					return System.Windows.Forms.Cursors.VSplit;
				// Unlisted types give null.
				default:
					return null;
			}
		}
	}
}
