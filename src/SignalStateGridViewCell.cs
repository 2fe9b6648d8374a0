/*
 * Numeric grid cell that stores signal times as integers and shows them divided by 1000, rounded
 * by the configuration's frequency and fractional digits. For cyclic programs, formatting and
 * parsing undo each other's shift by the program offset and wrap by the cycle time; length columns
 * and non-cyclic programs use plain values. Both read the style of the owning
 * SignalProgramStyleDataGridView and the display type of the owning SignalStateColumn through
 * casts that fail in any other grid or column. Paint draws the formatted text itself,
 * right-aligned. The NumericUpDown-based class is an editing control that keeps its grid, row and
 * changed flag, and marks the grid's current cell dirty on every value change.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using System.ComponentModel;

namespace DRAVOLIA.Vision.Vissig
{
	public class NumericUpDownDataGridViewEditingControl : NumericUpDown, IDataGridViewEditingControl
	{
		private DataGridView dataGridView_;
		private int rowIndex_;
		private bool valueHasChanged_;

		//Implements the IDataGridViewEditingControl.GetEditingControlFormattedValue
		public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
		{
			return EditingControlFormattedValue;
		}

		//Implements the IDataGridViewEditingControl.ApplyCellStyleToEditingControl
		public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
		{
			// The passed cell style is not applied. The control is made right-aligned and
			// borderless, and as tall as the current cell's display rectangle.
			this.TextAlign = HorizontalAlignment.Right;
			this.BorderStyle = BorderStyle.None;
			Rectangle rect = dataGridView_.GetCellDisplayRectangle(
				dataGridView_.CurrentCell.ColumnIndex,
				dataGridView_.CurrentCell.RowIndex, false);
			this.Height = rect.Height;
		}

		//Implements the IDataGridViewEditingControl.EditingControlDataGridView
		//property.
		public DataGridView EditingControlDataGridView
		{
			get {return dataGridView_;}
			set {dataGridView_ = value;}
		}

		//Implements the IDataGridViewEditingControl.EditingControlFormattedValue
		//property.
		public object EditingControlFormattedValue
		{
			// NumericUpDown holds a decimal while the cell's formatted type is float, so the value
			// is cast on the way out and back in.
			get {return (float)Value;}
			set {Value= (Decimal)value;}
		}

		//Implements the IDataGridViewEditingControl.EditingControlRowIndex
		//property.
		public int EditingControlRowIndex
		{
			get {return rowIndex_;}
			set {rowIndex_ = value;}
		}

		//Implements the IDataGridViewEditingControl.EditingControlValueChanged
		//property.
		public bool EditingControlValueChanged
		{
			get {return valueHasChanged_;}
			set {valueHasChanged_ = value;}
		}

		//Implements the IDataGridViewEditingControl.EditingControlWantsInputKey
		//method.
		public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
		{

			// Masking off the modifier bits means that Shift- or Ctrl-combinations of these
			// navigation keys also stay with the control. Every other key goes to the grid.
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Up:
				case Keys.Down:
				case Keys.Right:
				case Keys.Home:
				case Keys.End:
				case Keys.PageDown:
				case Keys.PageUp:
					return true;
				default:
					return false;
			}
		}

		public Cursor EditingPanelCursor
		{
			get {return base.Cursor;}
		}

		public void PrepareEditingControlForEdit(bool selectAll)
		{
		}

		public bool RepositionEditingControlOnValueChange
		{
			get {return false;}
		}

		protected override void OnValueChanged(EventArgs e)
		{
			base.OnValueChanged(e);

			// Notify the DataGridView that the contents of the cell have changed.
			dataGridView_.NotifyCurrentCellDirty(true);
			valueHasChanged_ = true;
		}
	}

	public class SignalStateGridViewCell : DataGridViewTextBoxCell
	{
		public override Type EditType
		{
			get {return typeof(NumericTextBoxDataGridViewEditingControl);}
		}

		public override Type FormattedValueType
		{
			get {return typeof(float);}
		}

		public override Type ValueType
		{
			get {return typeof(SignalStateItem);}
			set {base.ValueType = value;}
		}

		public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
			SignalProgramStyle style = ((SignalProgramStyleDataGridView) DataGridView).Style;
			// Mono's text box cell puts its own text box in (not EditType): set the text the editing control's Value sets
			object formattedValue = FormattedValue;
			// Going through decimal gives the text the same form that the control's decimal Value
			// produces.
			DataGridView.EditingControl.Text = formattedValue == null ? string.Empty : ((decimal) (float) formattedValue).ToString();
		}

		protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
		{
			// An empty value shows as no formatted value at all.
			if (value == null || value is DBNull)
				return null;

			SignalProgramStyle style = ((SignalProgramStyleDataGridView) DataGridView).Style;
			SignalGroupBasedSignalProgram program = style.SignalProgram as SignalGroupBasedSignalProgram;
			int cycleTime, offset;
			// Without a group-based program the cycle time is 0. That forces the plain branch
			// below, and because cycleTime == 0 is tested before program.IsCycle, the null program
			// is never read.
			if (program == null)
			{
				cycleTime = 0;
				offset = 0;
			}
			else
			{
				cycleTime = program.CycleTime;
				// When the offset is not considered, offset is set to the cycle time, which the
				// modulo below cancels. Adding it is then the same as adding nothing.
				offset = style.ConsiderOffset && program.IsCycle ? program.Offset : cycleTime;
			}
			// Example for a cyclic program with cycleTime 90000 and offset 10000, where rounding
			// leaves 85000 unchanged: (85000 + 90000 + 10000) % 90000 = 5000, shown as 5.
			if (((SignalStateColumn) OwningColumn).SignalStateDisplayType == SignalStateDisplayTypeFlags.Length || cycleTime == 0 || !program.IsCycle)
				return (float) Math.Round(style.Configuration.RoundToFrequency((int) value) * 0.001f, style.Configuration.GetFractionalDigits());
			else
				return (float) Math.Round(((style.Configuration.RoundToFrequency((int) value) + cycleTime + offset) % cycleTime) * 0.001f, style.Configuration.GetFractionalDigits());
		}

		public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
		{
			if (formattedValue == null || formattedValue is DBNull)
				return null;

			float val;
			// Text that does not parse as a float in the current culture yields null instead of a
			// value.
			if (float.TryParse(formattedValue.ToString(), out val) == false)
				return null;

			SignalProgramStyle style = ((SignalProgramStyleDataGridView) DataGridView).Style;
			SignalGroupBasedSignalProgram program = style.SignalProgram as SignalGroupBasedSignalProgram;
			int cycleTime, offset;
			if (program == null)
			{
				cycleTime = 0;
				offset = 0;
			}
			else
			{
				cycleTime = program.CycleTime;
				offset = style.ConsiderOffset && program.IsCycle ? program.Offset : cycleTime;
			}
			// In the plain branch, input is multiplied by 1000, truncated toward zero and rounded.
			// With a program, the result must lie in 0..cycleTime or null is returned. The cyclic
			// branch undoes GetFormattedValue: 5.0 with cycleTime 90000 and offset 10000 gives
			// (5000 + 90000 - 10000) % 90000 = 85000. Since C# % keeps the sign of the dividend, a
			// sum below zero gives a negative result.
			if (((SignalStateColumn) OwningColumn).SignalStateDisplayType == SignalStateDisplayTypeFlags.Length || cycleTime == 0 || (program != null && !program.IsCycle))
			{
				int realVal = style.Configuration.RoundToFrequency((int) (val * 1000.0f));
				if (program == null || (realVal >= 0 && realVal <= cycleTime))
					return realVal;
				return null;
			}
			else 
			{
				// bei Werten > cycleTime wird der Wert erst noch mal modulo-geteilt! Grund ist die Darstellung von Signalzeitplänen als Zyklen.
				return style.Configuration.RoundToFrequency((int) (val * 1000.0f + cycleTime - offset) % cycleTime);
			}
		}

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			// Null, DBNull and negative times paint as an empty cell, with only background and
			// border.
			if (value == null || value is DBNull || (int) value < 0)
			{
				if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
					base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts ^ DataGridViewPaintParts.ContentForeground);
				if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
					PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
				return;
			}

			int val = (int) value;

			Color foreColor;
			if ((cellState & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
				foreColor = cellStyle.SelectionForeColor;
			else
				foreColor = cellStyle.ForeColor;

			// The base class paints the background and selection; the text is drawn below by hand,
			// so base painting is asked not to add its own.
			if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background || (paintParts & DataGridViewPaintParts.SelectionBackground) == DataGridViewPaintParts.SelectionBackground)
				base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts ^ DataGridViewPaintParts.ContentForeground);

			// Without a configuration no text and no border are painted.
			if (((SignalProgramStyleDataGridView) DataGridView).Style.Configuration == null)
				return;

			string strVal = formattedValue.ToString();

			// The measured size places the text flush with the right edge of the cell and centred
			// vertically.
			SizeF size = DataGridViewCell.MeasureTextSize(graphics, strVal, cellStyle.Font, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);

			float top = cellBounds.Top + cellBounds.Height * 0.5f - size.Height * 0.5f;
			float left = cellBounds.Right - size.Width;
			graphics.DrawString(strVal, cellStyle.Font, new SolidBrush(foreColor), new PointF(left, top));

			if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
				PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
		}
	}
}
