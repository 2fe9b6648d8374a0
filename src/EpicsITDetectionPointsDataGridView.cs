using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Grid of the detection points of an individual-traffic demand: one row per detection point (its id is
	/// the travel time, shown in [s]) and one combo-box column per counting detector.
	/// </summary>
	public class EpicsITDetectionPointsDataGridView : ObjectsDataGridView<EpicsDetectionPoint>
	{
		private const int numberFixColumns = 3;
		private const string addCountingColumnMenuId = "AddCountingColumn";
		private const string deleteCountingColumnMenuId = "DeleteCountingColumn";

		/// <summary>
		/// The user asks for one more counting detector column.
		/// </summary>
		public event EventHandler AddCountingColumn;

		/// <summary>
		/// The user asks to delete the last counting detector column.
		/// </summary>
		public event EventHandler DeleteCountingColumn;

		/// <summary>
		/// Creates the grid with the context menu entries for the counting detector columns.
		/// </summary>
		public EpicsITDetectionPointsDataGridView()
		{
			AddContextMenu(addCountingColumnMenuId, "Add counting detector column", ContextMenuAddCountingColumn_Click, false, false);
			AddContextMenu(deleteCountingColumnMenuId, "Delete counting detector column", ContextMenuDeleteCountingColumn_Click, false, false);
			ContextMenuStrip.Opened += ContextMenuStrip_Opened;
			// the counting detector columns are removed from the table when the view redraws the grid
			RemoveGridColumnsWithDataColumns(numberFixColumns);
		}

		/// <summary>
		/// Adds a combo-box column for a counting detector.
		/// </summary>
		/// <param name="number">The number of the counting detector column (from 1 on).</param>
		/// <param name="detectors">The detectors to choose from.</param>
		public void AddCountingDetectorColumn(int number, ICollection<BaseObject> detectors)
		{
			DataGridViewComboBoxColumn column = new DataGridViewComboBoxColumn();
			column.CellTemplate = new DataSourceComboBoxCell();
			AddComboBoxColumn("countingDetector" + number, null, Translator.DoBalanceTranslation("Counting detector") + " " + number, 20,
				column, detectors, typeof(int));
		}

		/// <summary>
		/// Gets the toolbar items: add (split button: detection point), duplicate, edit and delete
		/// (split button: detection point). The optional detector grids add their entries to the split buttons.
		/// </summary>
		/// <returns>The toolbar items; the delete split button is the fourth.</returns>
		public List<ToolStripItem> GetITDemandToolbarItems()
		{
			List<ToolStripItem> items = new List<ToolStripItem>(GetAdditionalToolbarItems());
			string detectionPoint = Translator.DoBalanceTranslation("detection point");

			ToolStripSplitButton addButton = CreateSplitButton((ToolStripButton)items[0],
				string.Format(Translator.DoBalanceTranslation("Add {0}"), detectionPoint));
			addButton.ButtonClick += delegate { addButton.DropDownItems[0].PerformClick(); };
			items[0] = addButton;

			ToolStripSplitButton deleteButton = CreateSplitButton((ToolStripButton)items[3],
				string.Format(Translator.DoBalanceTranslation("Delete {0}"), detectionPoint));
			deleteButton.ButtonClick += delegate { deleteButton.ShowDropDown(); };
			items[3] = deleteButton;

			return items;
		}

		/// <summary>
		/// Validates the detection points of the grid and sets the error text of their rows.
		/// </summary>
		/// <param name="signalControl">The signal control holding the detectors.</param>
		/// <param name="epicsDemand">The demand holding the detection points.</param>
		/// <returns>True if all detection points are valid.</returns>
		public bool ValidateDetectionPointsGrid(SignalControl signalControl, EpicsDemand epicsDemand)
		{
			bool isValid = true;

			foreach (DataRow dataRow in Data.Rows)
			{
				EpicsDetectionPoint epicsDetectionPoint = dataRow[0] as EpicsDetectionPoint;
				if (epicsDetectionPoint == null)
				{
					continue;
				}

				string errorText;
				if (!epicsDetectionPoint.Validate(signalControl, epicsDemand, out errorText))
				{
					isValid = false;
				}

				EpicsITDetectionPoint epicsITDetectionPoint = epicsDetectionPoint as EpicsITDetectionPoint;
				if (epicsITDetectionPoint != null)
				{
					foreach (int detector in epicsITDetectionPoint.CountingDetectors)
					{
						if (signalControl.GetDetector(detector) == null)
						{
							epicsDetectionPoint.AddErrorLine(string.Format(Translator.DoBalanceTranslation("Detector {0} does not exist."), detector), ref errorText);
							isValid = false;
						}
					}
				}

				dataRow.RowError = errorText;
			}
			ShowRowErrors();

			return isValid;
		}

		/// <summary>
		/// Raises CellValidated for an edited cell (travel time, counting detector) once its edit has ended: the view fills
		/// the rows anew in travel-time order, and Mono would then store the edited value in the cell of another detection point.
		/// </summary>
		protected override void OnCellValidated(DataGridViewCellEventArgs e)
		{
			if (!RaiseCellValidatedAfterEdit(e))
			{
				base.OnCellValidated(e);
			}
		}

		private ToolStripSplitButton CreateSplitButton(ToolStripButton button, string detectionPointText)
		{
			MenuItemTag tag = (MenuItemTag)button.Tag;

			ToolStripSplitButton splitButton = new ToolStripSplitButton(button.Text, button.Image);
			splitButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			splitButton.Tag = tag;
			splitButton.Available = button.Available;

			ToolStripMenuItem item = new ToolStripMenuItem(detectionPointText, button.Image);
			item.Click += delegate { InvokeMenuItemEventHandler(tag, item); };
			splitButton.DropDownItems.Add(item);

			return splitButton;
		}

		private void ContextMenuAddCountingColumn_Click(object sender, ObjectIndexEventArgs e)
		{
			if (AddCountingColumn != null)
			{
				AddCountingColumn(this, EventArgs.Empty);
			}
		}

		private void ContextMenuDeleteCountingColumn_Click(object sender, ObjectIndexEventArgs e)
		{
			if (DeleteCountingColumn != null)
			{
				DeleteCountingColumn(this, EventArgs.Empty);
			}
		}

		private void ContextMenuStrip_Opened(object sender, EventArgs e)
		{
			// only an empty last counting detector column may be deleted, and one column stays
			bool lastColumnEmpty = Columns.Count > numberFixColumns + 1;
			foreach (DataGridViewRow row in Rows)
			{
				object detector = row.Cells[Columns.Count - 1].Value;
				if ((detector is int) && ((int)detector > 0))
				{
					lastColumnEmpty = false;
				}
			}
			ContextMenuStrip.Items["user" + deleteCountingColumnMenuId].Enabled = lastColumnEmpty;
		}
	}
}
