using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// The cell of a <see cref="StateDataGridViewColumn{T}"/>: it draws the definition of its state and, when
	/// clicked and not read-only, takes the following state of the column's states and tells the grid
	/// (<see cref="IStateDefinitionDataGrid{T}.OnStateChanged"/>); a grid refusing the change gets the old state back.
	/// </summary>
	internal class StateDataGridViewCell<T> : DataGridViewCell
	{
		/// <summary>
		/// The type of the cell's value: the state.
		/// </summary>
		public override Type ValueType
		{
			get { return typeof(T); }
			set { base.ValueType = value; }
		}

		/// <summary>
		/// The type of the formatted value: the state's name.
		/// </summary>
		public override Type FormattedValueType
		{
			get { return typeof(string); }
		}

		/// <summary>
		/// The cell is not edited by an editing control.
		/// </summary>
		public override Type EditType
		{
			get { return null; }
		}

		/// <summary>
		/// The name of the state.
		/// </summary>
		protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
			TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
		{
			return (value == null || value is DBNull) ? string.Empty : value.ToString();
		}

		/// <summary>
		/// Switches the cell to the following state.
		/// </summary>
		protected override void OnClick(DataGridViewCellEventArgs e)
		{
			base.OnClick(e);

			StateDataGridViewColumn<T> column = OwningColumn as StateDataGridViewColumn<T>;
			T oldState;
			if (ReadOnly || column == null || column.States == null || !TryGetState(Value, out oldState))
			{
				return;
			}

			T newState = column.States.GetFollowingState(oldState);
			Value = newState;

			IStateDefinitionDataGrid<T> grid = DataGridView as IStateDefinitionDataGrid<T>;
			if (grid != null && !grid.OnStateChanged(e.RowIndex, e.ColumnIndex, newState))
			{
				Value = oldState;
			}
		}

		/// <summary>
		/// Gets the state a value stands for: a data table keeps an enumeration state as its number.
		/// </summary>
		private static bool TryGetState(object value, out T state)
		{
			if (value is T)
			{
				state = (T)value;
				return true;
			}
			if (typeof(T).IsEnum && value != null && !(value is DBNull))
			{
				state = (T)Enum.ToObject(typeof(T), value);
				return true;
			}
			state = default(T);
			return false;
		}

		/// <summary>
		/// Paints the background, the symbol of the state and the border.
		/// </summary>
		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
			DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
			DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			bool isSelected = (cellState & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
			Color backColor = isSelected ? cellStyle.SelectionBackColor : cellStyle.BackColor;
			if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
			{
				using (SolidBrush brush = new SolidBrush(backColor))
				{
					graphics.FillRectangle(brush, cellBounds);
				}
			}

			StateDataGridViewColumn<T> column = OwningColumn as StateDataGridViewColumn<T>;
			T state;
			if ((paintParts & DataGridViewPaintParts.ContentForeground) == DataGridViewPaintParts.ContentForeground
				&& column != null && column.States != null && TryGetState(value, out state))
			{
				StateDefinition<T> definition = column.States.GetStateDefinition(state);
				if (definition != null)
				{
					definition.DrawState(new GDIGraphics(graphics), cellBounds, backColor);
				}
			}

			if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
			{
				PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
			}
		}
	}
}
