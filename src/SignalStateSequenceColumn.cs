/*
 * Combo box column for signal state sequences. Each new cell is a SignalStateSequenceCell, with
 * content aligned middle-left.
 */
using System;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	public class SignalStateSequenceColumn : DataGridViewComboBoxColumn
	{
		public SignalStateSequenceColumn()
		{
			CellTemplate = new SignalStateSequenceCell();
			ValueType = typeof(SignalStateSequence);
			DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
		}

		public override object Clone()
		{
			return base.Clone();
		}
	}
}
