/*
 * Combo box grid cell whose value is a SignalStateSequence object, shown as state squares with a
 * translated name. The formatted value is the object itself, and parsing takes the editor's
 * selected item, so no text conversion happens either way. While the cell is edited, the combo box
 * editor is switched to owner drawing, and its draw and measure events are routed to this cell.
 * The cell paints each list entry with the same renderer it uses for itself, and the handlers are
 * removed again when the editor detaches.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Drawing2D;

namespace DRAVOLIA.Vision.Vissig
{
	public class SignalStateSequenceCell : DataGridViewComboBoxCell
	{
		public override Type FormattedValueType
		{
			get {return typeof(SignalStateSequence);}
		}

		public override Type ValueType
		{
			get {return typeof(SignalStateSequence);}
			set {base.ValueType = value;}
		}

		protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
		{
			return value;
		}

		public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
		{
			// The formatted value passed in is ignored; the editor's current selection becomes the
			// new value, cast straight to SignalStateSequence.
			return (SignalStateSequence) ((ComboBox) DataGridView.EditingControl).SelectedItem;
		}

		private void cmbSignalSequence_DrawItem(object sender, DrawItemEventArgs e)              
 		{
			// Index -1 means there is no item to draw, and without a grid there is no style to
			// draw with.
			if (e.Index != -1 && DataGridView != null)
			{
				e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

				SignalStateSequence sequence = (SignalStateSequence) ((ComboBox) sender).Items[e.Index];
				SignalProgramStyle style = ((SignalProgramStyleDataGridView) DataGridView).Style;
				string name = Translator.Translate(sequence.Name);

				new SignalSequenceRenderer().Paint(e.Graphics, e.Bounds, e.Font, e.BackColor, e.ForeColor, sequence, name, style);
				e.Graphics.SmoothingMode = SmoothingMode.None;
			}
		}              
		
		private void cmbSignalSequence_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			if (e.Index != -1 && DataGridView != null)
			{
				SignalProgramStyle style = ((SignalProgramStyleDataGridView) DataGridView).Style;
				// List entries get 21 scaled units of height, 6 more than the 15-unit squares
				// drawn in them.
				e.ItemHeight = style.UserConfiguration.GetScaledHeight(21);
			}
		}

		public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

			ComboBox editor = (ComboBox) DataGridView.EditingControl;
			// OwnerDrawVariable is what makes the combo box raise MeasureItem for each item, so
			// entries can get the height set below.
			editor.DrawMode = DrawMode.OwnerDrawVariable;
			editor.DrawItem += new DrawItemEventHandler(cmbSignalSequence_DrawItem);
			editor.MeasureItem += new MeasureItemEventHandler(cmbSignalSequence_MeasureItem);
			editor.ItemHeight = GetSize(rowIndex).Height;
			editor.SelectedItem = initialFormattedValue;
		}

		public override void DetachEditingControl()
		{
			ComboBox editor = (ComboBox) DataGridView.EditingControl;
			// The grid reuses one editing control across cells, so the handlers must come off here
			// or they pile up and earlier cells keep drawing every item. Removing with new
			// delegates works because delegates to the same method on the same object compare
			// equal.
			editor.DrawItem -= new DrawItemEventHandler(cmbSignalSequence_DrawItem);
			editor.MeasureItem -= new MeasureItemEventHandler(cmbSignalSequence_MeasureItem);

			base.DetachEditingControl();
		}

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			SignalStateSequence sequence = (SignalStateSequence) value;
			string name = Translator.Translate(sequence.Name);

			Color backColor, foreColor;
			// A selected cell paints with the selection colours and any other cell with the normal
			// ones; the same pair is used for the squares, the label and the focus frame.
			if (Selected)
			{
				backColor = cellStyle.SelectionBackColor;
				foreColor = cellStyle.SelectionForeColor;
			}
			else
			{
				backColor = cellStyle.BackColor;
				foreColor = cellStyle.ForeColor;
			}

			graphics.SmoothingMode = SmoothingMode.HighQuality;
			
			SignalProgramStyle style = ((SignalProgramStyleDataGridView) DataGridView).Style;

			new SignalSequenceRenderer().Paint(graphics, cellBounds, cellStyle.Font, backColor, foreColor, sequence, name, style);
			graphics.SmoothingMode = SmoothingMode.None;

			// A dotted frame 1 px inside the bounds marks the grid's current cell, but only when
			// selection background is part of this paint.
			if ((paintParts & DataGridViewPaintParts.SelectionBackground) == DataGridViewPaintParts.SelectionBackground && this == DataGridView.CurrentCell)
			{
				Pen p = new Pen(foreColor, 1);
				p.DashStyle = DashStyle.Dot;
				graphics.DrawRectangle(p, cellBounds.Left + 1, cellBounds.Top + 1, cellBounds.Width - 3, cellBounds.Height - 3);
			}

			// The border is painted every time, whatever paint parts were asked for.
			PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
		}
	}
}
