using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Grid of a detector list of an EPICS demand: one row per detector, chosen in the combo-box column
	/// after the (hidden) object, id and name columns. Adding a row raises <see cref="ObjectsDataGridView{T}.CreatingObject"/>
	/// (the view adds an empty row); deleting a row raises <see cref="DetectorRemoved"/> with the detector of the row.
	/// </summary>
	public class EpicsOptionalDetectorsDataGridView : ObjectsDataGridView<BaseObject>
	{
		/// <summary>
		/// The index of the detector column.
		/// </summary>
		protected const int detectorColumn = 3;

		private MenuItemTag deleteDetectorTag_;

		/// <summary>
		/// The user deletes the row of a detector (Id: the detector of the row, 0 if the row has none).
		/// </summary>
		public event ObjectIndexEventHandler DetectorRemoved;

		/// <summary>
		/// Creates the grid; its delete entry removes the detector of the row.
		/// </summary>
		public EpicsOptionalDetectorsDataGridView()
		{
			deleteDetectorTag_ = new MenuItemTag("Delete", true, ContextMenuDeleteDetector_Click);
			ContextMenuStrip.Items["ctxMenuDelete"].Tag = deleteDetectorTag_;
		}

		/// <summary>
		/// Adds the entries to add and delete a detector of this grid to the drop-downs of the add and the delete
		/// split buttons of the toolbar items of an <see cref="EpicsITDetectionPointsDataGridView"/>.
		/// </summary>
		/// <param name="items">The toolbar items (first: add split button, fourth: delete split button).</param>
		/// <param name="name">The name of the detectors of this grid (e.g. "occupancy detector").</param>
		public void AddOptionalDetectorItems(List<ToolStripItem> items, string name)
		{
			ToolStripSplitButton addButton = (ToolStripSplitButton)items[0];
			ToolStripMenuItem addItem = new ToolStripMenuItem(string.Format(Translator.DoBalanceTranslation("Add {0}"), name), addButton.Image);
			MenuItemTag addTag = (MenuItemTag)ContextMenuStrip.Items["ctxMenuAdd"].Tag;
			addItem.Click += delegate { InvokeMenuItemEventHandler(addTag, addItem); };
			addButton.DropDownItems.Add(addItem);

			ToolStripSplitButton deleteButton = (ToolStripSplitButton)items[3];
			ToolStripMenuItem deleteItem = new ToolStripMenuItem(string.Format(Translator.DoBalanceTranslation("Delete {0}"), name), deleteButton.Image);
			deleteItem.Click += delegate { InvokeMenuItemEventHandler(deleteDetectorTag_, deleteItem); };
			deleteButton.DropDownItems.Add(deleteItem);
		}

		/// <summary>
		/// Gets the toolbar items add, duplicate, edit and delete; delete removes the detector of the selected row.
		/// </summary>
		/// <returns>The toolbar items.</returns>
		protected List<ToolStripItem> GetDetectorToolbarItems()
		{
			List<ToolStripItem> items = new List<ToolStripItem>(GetAdditionalToolbarItems());
			items[3].Tag = deleteDetectorTag_;
			return items;
		}

		/// <summary>
		/// Adds the combo-box column of the detectors.
		/// </summary>
		/// <param name="id">The id of the column.</param>
		/// <param name="headerText">The header text.</param>
		/// <param name="detectors">The detectors to choose from.</param>
		protected void AddDetectorColumn(string id, string headerText, ICollection<BaseObject> detectors)
		{
			DataGridViewComboBoxColumn column = new DataGridViewComboBoxColumn();
			column.CellTemplate = new DataSourceComboBoxCell();
			AddComboBoxColumn(id, null, headerText, 100, column, detectors, typeof(int));
		}

		/// <summary>
		/// Sets the error text of the rows whose detector is none of the detectors the grid offers.
		/// </summary>
		/// <returns>True if all detectors of the rows are offered.</returns>
		protected bool ValidateDetectorRows()
		{
			DataTable offered = ((DataGridViewComboBoxColumn)Columns[detectorColumn]).DataSource as DataTable;
			bool isValid = true;

			foreach (DataRow dataRow in Data.Rows)
			{
				string errorText = null;
				int detector = (dataRow[detectorColumn] is int) ? (int)dataRow[detectorColumn] : 0;
				if ((detector > 0) && (offered != null) && (offered.Select("colId = " + detector).Length == 0))
				{
					errorText = string.Format(Translator.DoBalanceTranslation("Detector {0} does not exist."), detector);
					isValid = false;
				}
				dataRow.RowError = errorText;
			}
			ShowRowErrors();

			return isValid;
		}

		/// <summary>
		/// The Delete key removes the detector of the selected row, as the delete entry does.
		/// </summary>
		/// <param name="e">The key data.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.Delete) && AllowRemovingObjects && !IsInitializing && !IsCurrentCellInEditMode)
			{
				DataGridViewRow row = GetRowOfSelectedCell();
				if (row != null)
				{
					ContextMenuDeleteDetector_Click(this, new ObjectIndexEventArgs(row.Index));
				}
				e.Handled = true;
				return;
			}
			base.OnKeyDown(e);
		}

		/// <summary>
		/// Raises <see cref="DetectorRemoved"/>.
		/// </summary>
		/// <param name="e">The detector removed.</param>
		protected virtual void OnDetectorRemoved(ObjectIndexEventArgs e)
		{
			if (DetectorRemoved != null)
			{
				DetectorRemoved(this, e);
			}
		}

		private void ContextMenuDeleteDetector_Click(object sender, ObjectIndexEventArgs e)
		{
			object detector = Rows[e.Id].Cells[detectorColumn].Value;
			OnDetectorRemoved(new ObjectIndexEventArgs((detector is int) ? (int)detector : 0));
		}
	}
}
