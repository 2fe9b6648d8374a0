/*
 * Carries a context menu item's id and enabled state to handlers, which may change either before
 * the menu shows.
 */
using System;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	//------------------------------------------------------------------------------------
	// Context Menu Events
	//------------------------------------------------------------------------------------
	public class MenuItemEventArgs:EventArgs
	{
		/// <summary>
		/// When raised by ContextMenuDataGridView, this is the item key without its "user" prefix.
		/// </summary>
		private string id_;
		private bool enabled_;
		public MenuItemEventArgs(string id, bool enabled)
		{
			id_ = id;
			enabled_ = enabled;
		}
		public string Id
		{
			get{ return id_; }
			set{ id_ = value; }
		}
		public bool Enabled
		{
			get{ return enabled_; }
			set{ enabled_ = value; }
		}
	}
}
