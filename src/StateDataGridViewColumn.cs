using System;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// A data grid view column whose cells show one of a set of states as a symbol; a click on a cell
	/// switches it to the following state (see <see cref="StateDataGridViewCell{T}"/>).
	/// </summary>
	internal class StateDataGridViewColumn<T> : DataGridViewColumn
	{
		private States<T> states_;

		/// <summary>
		/// Creates the column with <see cref="StateDataGridViewCell{T}"/> cells.
		/// </summary>
		public StateDataGridViewColumn()
			: base(new StateDataGridViewCell<T>())
		{
			ValueType = typeof(T);
		}

		/// <summary>
		/// The states the cells of the column show, in the order a click runs through them.
		/// </summary>
		public States<T> States
		{
			get { return states_; }
			set { states_ = value; }
		}

		/// <summary>
		/// Creates a copy of the column with the same states.
		/// </summary>
		public override object Clone()
		{
			StateDataGridViewColumn<T> result = (StateDataGridViewColumn<T>)base.Clone();
			result.States = States;
			return result;
		}
	}
}
