/*
 * A TextBox that edits numeric cells in a DataGridView, filtering keys and pasted text so the text
 * parses as a float in the current culture. The grid must set EditingControlDataGridView before
 * use; style application, text changes and the fallback formatted value all read that grid and its
 * current cell. Each text change marks the cell dirty, and validation is cancelled while the text
 * is not a number, so focus cannot leave a cell holding, say, "1.2.3" where '.' is the separator.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	//########################################################################
	//########################################################################
	//## NumericTextBoxDataGridViewEditingControl
	//########################################################################
	//########################################################################
	//
	// This is a substitute for a connected control to a DataGridView.
	// Only digits, a single decimal separator, backspace and (if allowed)
	// blanks are accepted as input.

	public class NumericTextBoxDataGridViewEditingControl : System.Windows.Forms.TextBox, System.Windows.Forms.IDataGridViewEditingControl
	{
		private System.Windows.Forms.DataGridView dataGridView_;
		private int rowIndex_;
		private bool valueHasChanged_;
		private bool allowSpace = false;	// is 'blank' a valid input character?

		public void ApplyCellStyleToEditingControl(System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle)
		{
			BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.ForeColor = dataGridViewCellStyle.ForeColor;
			this.BackColor = dataGridViewCellStyle.BackColor;
			this.Font = dataGridViewCellStyle.Font;

			// Needs a grid with a current cell; only height and left come from the cell's display
			// rectangle, and the width is left as is.
			Rectangle rect = dataGridView_.GetCellDisplayRectangle(dataGridView_.CurrentCell.ColumnIndex, dataGridView_.CurrentCell.RowIndex, false);
			Height = rect.Height;
			Left = rect.Left;
		}

		#region IDataGridViewEditingControl Member

		public Cursor EditingPanelCursor
		{
			get { return this.Cursor; }
		}

		public DataGridView EditingControlDataGridView
		{
			get	{ return dataGridView_;	}
			set	{ dataGridView_ = value; }
		}

		public object EditingControlFormattedValue
		{
			get
			{
				float v;
				if (IsNumber(Text))
				{
					v = float.Parse(Text);
				}
				else if(Text == "")
				{
					// Empty text yields -1.
					v = -1; 
				}
				else 
				{ 
					// Otherwise falls back to the stored cell value scaled by 0.001: a stored 1500
					// gives 1.5. This unboxing needs the value to be a boxed int.
					v = (int)dataGridView_.CurrentCell.Value * 0.001F; 
				}
				return v;
			}
			set
			{
				// Shows the value through its own ToString.
				Text = value.ToString();
			}
		}

		public int EditingControlRowIndex
		{
			get	{ return rowIndex_;	}
			set	{ rowIndex_ = value;   }
		}

		public bool EditingControlValueChanged
		{
			get	{ return valueHasChanged_; }
			set	{ valueHasChanged_ = value; }
		}

		public bool EditingControlWantsInputKey(System.Windows.Forms.Keys keyData, bool dataGridViewWantsInputKey)
		{
			// Masks off modifiers, so Shift+Left counts as Left.
			Keys k = keyData & Keys.KeyCode;

			switch ( k )
			{
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.End:
				case Keys.Home:
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:
					// The text box keeps these navigation keys for caret movement; the grid gets
					// every other key, Tab and Enter included.
					return true;

				default: 
					return false;

			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Abfrage für Umschalt+Einfg bzw. Strg+V
			if (keyData == (Keys.LButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Shift) ||
				keyData == (Keys.V | Keys.Control))
			{ 
				// Swallows the paste by returning true when the clipboard text is not a number;
				// numeric text or no text falls through to the normal paste.
				IDataObject clipboardContent = Clipboard.GetDataObject();
				if (clipboardContent != null)
				{
					string inhalt = (string)clipboardContent.GetData(DataFormats.StringFormat, true);
					if(inhalt != null && !IsNumber(inhalt))
					 return true;
				}
			}
            
			return base.ProcessCmdKey (ref msg, keyData);
		}
		#endregion

		#region KeyPress

		protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
		{
			base.OnKeyPress (e);
			System.Globalization.NumberFormatInfo n = System.Windows.Forms.Application.CurrentCulture.NumberFormat;
			string s = n.NumberDecimalSeparator;
			string t = n.NumberGroupSeparator;
			string u = n.NegativeSign;

			string key = e.KeyChar.ToString();
			// A non-digit key is swallowed unless it is the decimal separator while none is
			// present yet, backspace (char 8), or a blank with AllowSpace on. With ',' as
			// separator, typing "," into "12" passes, a second "," is dropped, and "-" always is.
			if (!Char.IsDigit(e.KeyChar))
			{
				// subsitute unvalid special characters
				if (!(key.Equals(s)) || (Text.Contains(s)))
				{
					if (e.KeyChar != 8)// backspace
					{
						if (!(allowSpace && e.KeyChar == ' '))// insert a blank
						{
							e.Handled = true;
						}
					}
				}
			}	
		}
		#endregion

		#region Privates

		public Decimal Value
		{
			// Decimal.Parse throws on text that is not a decimal, empty text included.
			get {return Decimal.Parse(Text);}
			set	{Text = value.ToString();}
		}

		public bool AllowSpace
		{
			get{ return allowSpace; }
			set	{ allowSpace = value; }
		}

		private bool IsNumber(string value)
		{
			string s = System.Windows.Forms.Application.CurrentCulture.NumberFormat.NumberDecimalSeparator;
			// Splits on the first character of the separator: "1.2.3" gives three parts and fails,
			// while "12." drops its empty tail and is parsed as "12".
			string[] tmp = value.Split(new Char[]{s[0]});
			if( tmp.Length > 2 ) 
			{ 
				return false;
			}
			if (tmp.Length == 2 && tmp[1] == String.Empty)
			{
				value = tmp[0];
			}

			float i;
			// Accepts what float.TryParse accepts, such as a leading sign or an exponent, which
			// typing cannot enter but pasted text can.
			return float.TryParse(value, out i);
		}

		#endregion

		#region IDataGridViewEditingControl Member

		public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
		{
			// The context is ignored.
			return EditingControlFormattedValue;
		}

		/// <summary>
		/// selectAll is ignored, and the text is left as it is.
		/// </summary>
		public void PrepareEditingControlForEdit(bool selectAll)
		{
		}

		public bool RepositionEditingControlOnValueChange
		{
			get { return false; }
		}

		#endregion

		#region Overrides

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged (e);

			// Any text change, including one made by setting EditingControlFormattedValue, marks
			// the cell dirty.
			dataGridView_.NotifyCurrentCellDirty(true);
			valueHasChanged_ = true;
		}

		protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling keeps focus in the control until the text parses; empty text also fails.
			e.Cancel = !IsNumber(Text);
			base.OnValidating(e);
		}

		#endregion
	}
}
