using System.Data;
using System.Windows.Forms;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Grid for an interstage program. Double-clicking left or right of the signal-group bar in a
	/// program cell raises the 'from' or 'to' stage activation event for that row.
	/// </summary>
	public class InterstageProgramDataGridView : BaseSignalProgramDataGridView
	{
		public InterstageProgramDataGridView()
		{
			Renderer = new SignalGroupInterstageProgramRenderer();

			InterstageSignalProgramLogic logic = new InterstageSignalProgramLogic();
			logic.SignalProgramHasChanged += new SignalProgramChangeEventHandler(Logic_SignalProgramHasChanged);
			logic.SignalProgramIsChanging += new SignalProgramChangeCancelEventHandler(Logic_SignalProgramIsChanging);
			AddLogic(logic, "Edit signal states");
		}

		/// <summary>Occurs when the 'from' activation button is clicked.
		/// </summary>
		public event ObjectIndexEventHandler FromStageActivationClicked;

		/// <summary>Occurs when the 'to' activation button is clicked.
		/// </summary>
		public event ObjectIndexEventHandler ToStageActivationClicked;

		/// <summary>Handles double-click on a cell to check if the 'from' or 'to' activation button was clicked.
		/// </summary>
		protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
		{
			// Take the pointer position before the base handler runs, in client coordinates to
			// match GetCellDisplayRectangle.
			Point pos = PointToClient(MousePosition);

			base.OnCellDoubleClick(e);

			// Header cells report index -1.
			if (e.RowIndex < 0 || e.ColumnIndex < 0)
				return;

			if (Rows[e.RowIndex].Cells[e.ColumnIndex] is SignalGroupProgramCell)
			{
				DataRow row = ((DataRowView)Rows[e.RowIndex].DataBoundItem).Row;

				SignalGroupInterstageProgramRenderer renderer = new SignalGroupInterstageProgramRenderer();

				Rectangle cellRect = GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
				// Clicks inside the bar fall through without raising either event.
				RectangleF rect = renderer.GetSignalGroupBounds(cellRect);

				if (pos.X < rect.Left)
				{
					// Column 0 of the bound row must hold an int id; the cast throws otherwise.
					OnFromStageActivationClicked(new ObjectIndexEventArgs((int)row[0]));
					return;
				}

				if (rect.Right < pos.X)
				{
					OnToStageActivationClicked(new ObjectIndexEventArgs((int)row[0]));
					return;
				}
			}
		}

		/// <summary>Raises the FromStageActivationClicked event.
		/// </summary>
		protected virtual void OnFromStageActivationClicked(ObjectIndexEventArgs e)
		{
			if (FromStageActivationClicked != null)
				FromStageActivationClicked(this, e);
		}

		/// <summary>Raises the ToStageActivationClicked event.
		/// </summary>
		protected virtual void OnToStageActivationClicked(ObjectIndexEventArgs e)
		{
			if (ToStageActivationClicked != null)
				ToStageActivationClicked(this, e);
		}
	}	// class InterstageProgramDataGridView
}	// namespace DRAVOLIA.Vision.Vissig
