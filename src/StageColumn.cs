using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// A column of a stage grid (<see cref="StageSequenceDataGridView"/>): its cells draw the stage they hold
	/// as the picture of the junction with the signal groups' activations. The cells are read-only: they are
	/// never edited as text (a click on a signal group asks the grid to change its activation).
	/// </summary>
	internal class StageColumn : DataGridViewColumn
	{
		#region Members

		private StageStyle style_;

		#endregion

		#region Construction

		/// <summary>
		/// Creates a stage column.
		/// </summary>
		public StageColumn()
			: base(new StageCell())
		{
			SortMode = DataGridViewColumnSortMode.NotSortable;
			ReadOnly = true;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The style with which the cells draw their stages.
		/// </summary>
		public StageStyle Style
		{
			get { return style_; }
			set { style_ = value; }
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Copies the column with its style.
		/// </summary>
		/// <returns>The copy.</returns>
		public override object Clone()
		{
			StageColumn clone = (StageColumn) base.Clone();
			clone.Style = style_;
			return clone;
		}

		#endregion
	}
}
