using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// A combo-box cell whose column takes its entries from a <see cref="DataTable"/> (DataSource, DisplayMember,
	/// ValueMember): the cell shows the display member of its value and stores the value member of the entry
	/// chosen. (Mono's DataGridViewComboBoxCell neither maps the value to the display member nor back, so a
	/// chosen entry could not be stored.)
	/// </summary>
	public class DataSourceComboBoxCell : DataGridViewComboBoxCell
	{
		/// <summary>
		/// Returns the value member of the entry whose display member is the formatted value.
		/// </summary>
		public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle,
			TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
		{
			DataRow entry = FindEntry(DisplayMember, formattedValue);
			if (entry != null)
			{
				return entry[ValueMember];
			}
			return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
		}

		/// <summary>
		/// Returns the display member of the entry whose value member is the value.
		/// </summary>
		protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
			TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
		{
			DataRow entry = FindEntry(ValueMember, value);
			if (entry != null)
			{
				return Convert.ToString(entry[DisplayMember]);
			}
			return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
		}

		private DataRow FindEntry(string member, object value)
		{
			DataTable entries = DataSource as DataTable;
			if (entries == null || string.IsNullOrEmpty(member) || value == null || !entries.Columns.Contains(member))
			{
				return null;
			}

			foreach (DataRow entry in entries.Rows)
			{
				if (Convert.ToString(entry[member]) == Convert.ToString(value))
				{
					return entry;
				}
			}
			return null;
		}
	}
}
