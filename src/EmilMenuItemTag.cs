/*
 * Holds data kept in a context menu item's Tag: the untranslated item name, whether the item needs
 * a row under the mouse, and the handler to call with a row index. ContextMenuDataGridView
 * retranslates item text from the stored name and enables items from the selection flag.
 * Subclasses add an interstage flag or an arbitrary extra object.
 */
using System;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	//------------------------------------------------------------------------------------
	// MenuItemTag
	// A helper class to store data for DataGridViews
	//------------------------------------------------------------------------------------
	public class MenuItemTag
	{
		private string origMenuItemName_;
		private bool onlyForSelection_;
		private ObjectIndexEventHandler eventHandler_;

		public MenuItemTag(string origName, bool onlyForSelection, ObjectIndexEventHandler eventHandler)
		{
			// Keeps the untranslated name so the item text can be translated again later from it.
			origMenuItemName_ = origName;
			onlyForSelection_ = onlyForSelection;
			eventHandler_ = eventHandler;
		}
		public ObjectIndexEventHandler EventHandler 
		{
			get{ return eventHandler_; }
		}
		public bool OnlyForSelection
		{
			get{ return onlyForSelection_; }
		}
		public string OrigMenuItemName
		{
			get{ return origMenuItemName_; }
		}
	}


	public class MenuItemTagWithInterstageSelection : MenuItemTag
	{
		private bool onlyForInterstageSelection_;

		/// <summary>
		/// onlyForSignalgroupSelection becomes the base OnlyForSelection flag.
		/// </summary>
		public MenuItemTagWithInterstageSelection(string origName, bool onlyForSignalgroupSelection, bool onlyForInterstageSelection, ObjectIndexEventHandler eventHandler) :
			base(origName, onlyForSignalgroupSelection, eventHandler)
		{
			onlyForInterstageSelection_ = onlyForInterstageSelection;
		}

		public bool OnlyForInterstageSelection
		{
			get { return onlyForInterstageSelection_; }
			// Unlike the base flags, this one can change after construction.
			set { onlyForInterstageSelection_ = value; }
		}
	}


	public class ExtendedMenuItemTag : MenuItemTag
	{
		private object tag_;

		public ExtendedMenuItemTag(string origName, bool onlyForSelection, ObjectIndexEventHandler eventHandler, object tag) :
			base(origName, onlyForSelection, eventHandler)
		{
			tag_ = tag;
		}

		public object Tag
		{
			get { return tag_; }
			set { tag_ = value; }
		}
	}
}
