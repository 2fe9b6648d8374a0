/*
 * Grid column whose cells hold integer signal times. It carries the state definition drawn in its
 * header and the display type that decides how its cells format times.
 */
using System;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	public class SignalStateColumn : DataGridViewColumn
	{
		private SignalStateDefinition definition_;
		private SignalStateDisplayTypeFlags displayType_;
		private int run_;

		public SignalStateColumn()
		{
			// Programmatic sort mode keeps header clicks from sorting rows; any sorting has to be
			// done by code.
			SortMode = DataGridViewColumnSortMode.Programmatic;
			CellTemplate = new SignalStateGridViewCell();
			ValueType = typeof(int);
		}

		public int Run
		{
			get {return run_;}
			set {run_ = value;}
		}
		
		public SignalStateDefinition HeaderValue
		{
			get {return definition_;}
			set {definition_ = value;}
		}

		public SignalStateDisplayTypeFlags SignalStateDisplayType
		{
			get {return displayType_;}
			set {displayType_ = value;}
		}

		public override object Clone()
		{
			// The base clone does not know these fields, so they are copied by hand.
			SignalStateColumn result = (SignalStateColumn) base.Clone();
			result.SignalStateDisplayType = SignalStateDisplayType;
			result.HeaderValue = HeaderValue;
			result.SignalStateDisplayType = SignalStateDisplayType;
			result.Run = Run;
			return result;
		}
	}
}
