using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	// width- and height-Klassen für alle Panel-Klassen.
	public class LengthItem
	{
		/// <summary>
		/// When true, Length is a DataGridView FillWeight. When false, it is a width or height in
		/// pixels.
		/// </summary>
		private bool isFillWeight_;
		private float  width_;

		public LengthItem(bool isFillWeight, float width)
		{
			isFillWeight_ = isFillWeight;
			width_ = width;
		}

		public float Length
		{
			get { return width_; }
		}

		public bool IsFillWeight
		{
			get { return isFillWeight_; }
		}
	}

	//--------------------------------------------------------
	public class WidthStorage
	{
		/// <summary>
		/// Both maps are created on first set. While either is null, the matching Get returns null.
		/// </summary>
		private Dictionary<string, LengthItem> columns_;
		private Dictionary<int, LengthItem>     rows_;

		public WidthStorage()
        {
        }

		public WidthStorage(Dictionary<string, LengthItem> columns, Dictionary<int, LengthItem> rows)
		{
			columns_ = columns;
			rows_ = rows;
		}

		public LengthItem GetColumnWidth(string name)
		{
			LengthItem width;
			return (columns_ != null && columns_.TryGetValue(name, out width)) ? width : null;
		}

		public void SetColumnWidth(string name, float width, bool isFillWeight)
		{
			if(columns_ == null)
			{
				columns_ = new Dictionary<string, LengthItem>();
			}
			// Remove then Add overwrites an existing entry; Add alone would throw on a duplicate
			// key.
			columns_.Remove(name);
			columns_.Add(name, new LengthItem(isFillWeight, width));
		}

		public LengthItem GetRowHeight(int row)
		{
			LengthItem height;
			return (rows_ != null && rows_.TryGetValue(row, out height)) ? height : null;
		}

		public void SetRowHeight(int row, float height)
		{
			if(rows_ == null)
			{
				rows_ = new Dictionary<int, LengthItem>();
			}
			rows_.Remove(row);
			// Row heights are always stored as pixels, never as fill weights.
			rows_.Add(row, new LengthItem(false, height));
		}

		public System.Collections.Generic.Dictionary<int, LengthItem> RowHeights 
		{
			get{ return rows_; } 
			set{ rows_ = value; }
		}
	}


	//-------------------------------------------------------------------------------------
	// ContextMenuDataGridView
	//-------------------------------------------------------------------------------------
	public class ContextMenuDataGridView : DataGridView
	{
		/// <summary>
		/// Guards OnRowHeightChanged against its own height changes.
		/// </summary>
		private bool isInitializing_ = false;
		/// <summary>
		/// Count of built-in menu items. Set by InitializeCustomContextMenuEntries; it is 0 until
		/// then.
		/// </summary>
		private int firstCustomEntry_;
		/// <summary>
		/// Mouse position in client coordinates when the menu opened. Clicks resolve their row from
		/// here, not from where the item was clicked.
		/// </summary>
		private System.Drawing.Point lastPosition_;
		protected ToolTip toolTip_ = new ToolTip();

		public event MenuItemEventHandler    UserMenuItemOpened;
		
		public ContextMenuDataGridView()
		{
			// Cell tooltips are off; toolTip_ instead shows column header texts. AutoPopDelay is
			// in milliseconds, about 32 seconds.
			ShowCellToolTips = false;
			toolTip_.AutoPopDelay = 32000;
		}



		/// <summary>
		/// Needs ContextMenuStrip set and InitializeCustomContextMenuEntries called after the
		/// built-in items are added. Returns false, adding nothing, if the id is already used.
		/// </summary>
		public bool AddContextMenu(string id, string name, ObjectIndexEventHandler handler, bool onlyForSignalPrograms, bool onlyForInterstages)
		{
			string key = "user" + id;
			if (this.ContextMenuStrip.Items.IndexOfKey(key) != -1)
			{
				return false;
			}
			// The first custom item gets a separator in front of it, so custom items start at
			// firstCustomEntry_ + 1.
			if (firstCustomEntry_ == this.ContextMenuStrip.Items.Count)
			{
				ToolStripItem sep = new ToolStripSeparator();
				this.ContextMenuStrip.Items.Add(sep);
			}

			// The key is "user" + id. ContextMenu_Opened strips those 4 characters to report the
			// id again.
			ToolStripMenuItem item = new ToolStripMenuItem(Translator.Translate(name), null, new EventHandler(this.ContextMenuItem_Clicked), key);
			item.Tag = new MenuItemTagWithInterstageSelection(name, onlyForSignalPrograms, onlyForInterstages, handler);
			this.ContextMenuStrip.Items.Add(item);


			return true;
		}

		// functions for global width-/height-storage
		public void SaveWidths(WidthStorage storage)
		{
			foreach (DataGridViewColumn column in this.Columns)
			{
				// Fill columns save their FillWeight, others their pixel width, and LoadWidths
				// restores them the same way.
				if (column.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill)
				{
					storage.SetColumnWidth(column.Name, column.FillWeight, true);
				}
				else
				{
					storage.SetColumnWidth(column.Name, column.Width, false);
				}
			}

			// Row heights are keyed by row index, so they come back by position, not by row
			// content.
			foreach (DataGridViewRow row in this.Rows)
			{
				storage.SetRowHeight(row.Index, row.Height);
			}
		}

		public void LoadWidths(WidthStorage storage)
		{
			foreach (DataGridViewColumn column in Columns)
			{
				LengthItem width = storage.GetColumnWidth(column.Name);
				if (width != null)
				{
					if (width.IsFillWeight)
					{
						column.FillWeight = width.Length;
					}
					else
					{
						// Stored floats are truncated to whole pixels, so 37.9 becomes 37.
						column.Width = (int)width.Length;
					}
				}
			}

			foreach (DataGridViewRow row in Rows)
			{
				LengthItem rowHeight = storage.GetRowHeight(row.Index);
				if (rowHeight != null)
				{
					row.Height = (int)rowHeight.Length;
				}
			}
		}

		/// <summary>
		/// The separator stays after the last custom item is removed. Since Count then exceeds
		/// firstCustomEntry_, no second separator is added later.
		/// </summary>
		public void RemoveContextMenu(string id)
		{
			string key = "user" + id;
			this.ContextMenuStrip.Items.RemoveByKey(key);
		}

		public int FirstCustomEntry
		{
			get{ return firstCustomEntry_; }
		}

		public virtual void TranslateContextMenu(bool translateCustomMenu)
		{
			int i = 0;

			foreach (ToolStripItem menuItem in this.ContextMenuStrip.Items)
			{
				// Without custom items, only built-in entries and their submenus are translated;
				// the loop stops at the first custom index.
				if (!translateCustomMenu && i >= firstCustomEntry_)
				{
					break;
				}

				// Items without a MenuItemTag keep their current text.
				MenuItemTag tag = menuItem.Tag as MenuItemTag;
				if (tag != null)
				{
					menuItem.Text = Translator.Translate(tag.OrigMenuItemName);
				}
				ToolStripMenuItem ddmenu = (menuItem as ToolStripMenuItem);
				if (ddmenu != null)
				{
					if (ddmenu.HasDropDownItems)
					{
						TranslateContextMenu(ddmenu.DropDownItems);
					}
				}
				i++;
			}
		}

		private void TranslateContextMenu(ToolStripItemCollection menuItems)
		{
			foreach (ToolStripItem menuItem in menuItems)
			{
				MenuItemTag tag = menuItem.Tag as MenuItemTag;
				if (tag != null)
				{
					menuItem.Text = Translator.Translate(tag.OrigMenuItemName);
				}
				ToolStripMenuItem ddmenu = (menuItem as ToolStripMenuItem);
				if (ddmenu != null)
				{
					if (ddmenu.HasDropDownItems)
					{
						TranslateContextMenu(ddmenu.DropDownItems);
					}
				}
			}
		}

		private void ContextMenu_Opened(object sender, System.EventArgs e)
		{
			// Stored before the items are updated, so the later click acts on the row the menu
			// opened over.
			lastPosition_ = PointToClient(System.Windows.Forms.Control.MousePosition);
			DataGridViewRow row = GetRowAtPosition(lastPosition_);

			bool gotRow = row != null;
			// Starts after the separator and so covers only custom items.
			for (int i = firstCustomEntry_ + 1; i < this.ContextMenuStrip.Items.Count; i++)
			{
				ToolStripItem menuItem = this.ContextMenuStrip.Items[i];
				// im InterstageTimePanel wird ein MenuItemTagWithInterstageSelection
				// zurück geliefert: tag == null -> also die dederenzierung mit castmöglichkeit
				MenuItemTag tag = menuItem.Tag as MenuItemTag;
				if (tag != null)
				{
					if (tag.OnlyForSelection)
					{
						menuItem.Enabled = gotRow;
						// Every selection-only item clears the selection and selects just the row
						// under the cursor.
						ClearSelection();
						if (gotRow)
						{
							row.Selected = true;
						}
					}
					else
					{
						menuItem.Enabled = true;
					}
				}

				// Subscribers of UserMenuItemOpened get the default Enabled value and may override
				// it.
				MenuItemEventArgs args = new MenuItemEventArgs(menuItem.Name.Substring(4), menuItem.Enabled);
				this.OnUserMenuItemOpened(args);
                menuItem.Enabled = args.Enabled;
			}
		}

		public DataGridViewRow GetRowAtPosition(System.Drawing.Point pt)
		{
			DataGridView.HitTestInfo hitTest = this.HitTest(pt.X, pt.Y);
			// HitTest gives a negative row index over headers or empty space, and that yields
			// null.
			return  hitTest.RowIndex < 0 ? null : this.Rows[hitTest.RowIndex];
		}
		
		public DataGridViewCell GetCellAtPosition(System.Drawing.Point pt)
		{
			DataGridView.HitTestInfo hitTest = this.HitTest(pt.X, pt.Y);
			return  (hitTest.ColumnIndex < 0 || hitTest.RowIndex < 0) ? null : this.Rows[hitTest.RowIndex].Cells[hitTest.ColumnIndex];
		}	

		protected DataGridViewRow GetRowOfSelectedCell()
		{
			return (SelectedCells == null || SelectedCells.Count == 0) ? null : SelectedCells[0].OwningRow;
		}

		protected void InitializeCustomContextMenuEntries()
		{
			firstCustomEntry_ = this.ContextMenuStrip.Items.Count;
			EventHandler ev = new EventHandler(ContextMenu_Opened);
			// Removing first keeps the handler attached only once if this runs more than once.
			// Delegates for the same method and target compare equal.
			this.ContextMenuStrip.Opened -= ev;
			this.ContextMenuStrip.Opened += ev; 
		}

		private bool CurrentCellValid()
		{
			// sicherstellen, daß gerade keine Zelle editiert wird.
			// der aufrufende EventHandler wäre an ein gerade zu löschendes Objekt gebunden.
			// in der Tabelle wäre noch eine Änderung, die aber zu diesem Zeitpunkt im laufenden
			// Löschvorgang nicht mehr berücksichtigt werden könnte. 
			if (CurrentCell != null && CurrentCell.IsInEditMode)
			{
				try
				{
					// Clearing CurrentCell ends the edit. If that throws, the handler below is not
					// run.
					CurrentCell = null;
				}
				catch (System.InvalidOperationException)
				{
					return false;
				}
			}
			return true;
		}

		protected virtual void InvokeMenuItemTagEventHandler(MenuItemTag menuItemTag, object sender, DataGridViewRow row)
		{
			if (!CurrentCellValid())
			{
				return;
			}
			// The handler gets -1 when the menu was not opened over a row.
			menuItemTag.EventHandler.Invoke(sender, new ObjectIndexEventArgs((row == null) ? -1 : row.Index));
		}

		protected virtual void ContextMenuItem_Clicked(object sender, System.EventArgs e)
		{
			MenuItemTag tag = ((ToolStripItem)sender).Tag as MenuItemTag;
			if( tag != null )
			{
				DataGridViewRow row = GetRowAtPosition(lastPosition_);
				if( tag.EventHandler != null )
				{
					InvokeMenuItemTagEventHandler(tag, sender, row);
				}
			}
		}

		protected void OnUserMenuItemOpened(MenuItemEventArgs e)
		{
			if (UserMenuItemOpened != null)
			{
				UserMenuItemOpened(this, e);
			}
		}

		// process changes in row-sizes
		// All selected rows should use the same height
		protected override void OnRowHeightChanged(DataGridViewRowEventArgs e)
		{
			base.OnRowHeightChanged(e);

			if (isInitializing_)
			{
				return;
			}

			// Setting each selected row's Height raises this method again; the flag stops that
			// from recursing.
			isInitializing_ = true;
			
			int newHeight = e.Row.Height;
			foreach(object d in SelectedRows)
			{
				((DataGridViewRow)d).Height = newHeight;
			}
			
			isInitializing_ = false;
		}

		protected override void OnCellValidated(DataGridViewCellEventArgs e)
		{
			// Must run before base, because base raises CellValidated to the handlers.
			StoreEditedValue(this, e);
			base.OnCellValidated(e);
		}

		/// <summary>
		/// Stores the value being edited in the cell of <paramref name="e"/> before the handlers of CellValidated
		/// read it: Mono raises CellValidated before it stores the edited value (.NET after).
		/// </summary>
		/// <param name="grid">The grid raising CellValidated.</param>
		/// <param name="e">The arguments of CellValidated.</param>
		internal static void StoreEditedValue(DataGridView grid, DataGridViewCellEventArgs e)
		{
			DataGridViewCell cell = grid.CurrentCell;
			// Only the cell still being edited at e's position is written; any other case is left
			// as is.
			if (cell != null && cell.IsInEditMode && cell.RowIndex == e.RowIndex && cell.ColumnIndex == e.ColumnIndex)
			{
				cell.Value = cell.ParseFormattedValue(cell.EditedFormattedValue, cell.InheritedStyle, null, null);
			}
		}

		/// <summary>
		/// Raises CellValidated of an edited cell again once its edit has ended, for a grid whose view fills it anew
		/// when a value changes: Mono raises CellValidated within EndEdit, before it stores the edited value into the
		/// cell at that position, which after the refill may belong to another object.
		/// </summary>
		/// <param name="e">The arguments of CellValidated.</param>
		/// <returns>True if CellValidated is raised later; false if the cell is not being edited.</returns>
		protected bool RaiseCellValidatedAfterEdit(DataGridViewCellEventArgs e)
		{
			DataGridViewCell cell = CurrentCell;
			// BeginInvoke needs a window handle, so without one nothing is posted.
			if (cell == null || !cell.IsInEditMode || cell.RowIndex != e.RowIndex || cell.ColumnIndex != e.ColumnIndex || !IsHandleCreated)
			{
				return false;
			}
			BeginInvoke((MethodInvoker)delegate
			{
				// The refill may have removed rows or columns before the posted call runs. Once
				// the edit has ended, StoreEditedValue writes nothing and handlers read the stored
				// value.
				if (e.RowIndex < Rows.Count && e.ColumnIndex < Columns.Count)
				{
					OnCellValidated(e);
				}
			});
			return true;
		}

		/// <summary>
		/// Removes a row; in a grid bound to a DataTable, the bound data row, as .NET's Rows.Remove does
		/// (Mono's drops only the grid row, and the grid then maps the table's rows to other grid rows).
		/// </summary>
		/// <param name="row">The row to remove.</param>
		protected void RemoveRow(DataGridViewRow row)
		{
			DataRowView bound = row.DataBoundItem as DataRowView;
			if (bound != null)
			{
				bound.Row.Table.Rows.Remove(bound.Row);
			}
			else
			{
				Rows.Remove(row);
			}
		}

		protected override void OnCellMouseEnter(DataGridViewCellEventArgs e)
		{
			base.OnCellMouseEnter(e);

			// Row -1 is the header row, so a column header's ToolTipText is shown while the mouse
			// is over it.
			if (e.RowIndex == -1 && e.ColumnIndex > -1)
			{
				this.toolTip_.SetToolTip(this, this.Columns[e.ColumnIndex].ToolTipText);
			}
		}

		protected override void OnCellMouseLeave(DataGridViewCellEventArgs e)
		{
			base.OnCellMouseLeave(e);
			this.toolTip_.SetToolTip(this, null);
		}
	}
}
