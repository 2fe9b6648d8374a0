/*
 * Pairs a group signal program with one entry of a signal state list so both travel together. Both
 * references are stored as given, and either can be replaced later through its property.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Windows.Forms.VisualStyles;
using System.Xml.Serialization;
using DRAVOLIA.Vision.Vissig;

namespace DRAVOLIA.Vision.Vissig
{
	public class SignalStateItem
	{
		private SignalGroupSignalProgram program_;
		private SignalStateList.ListItem item_;

		public SignalStateItem(SignalGroupSignalProgram program, SignalStateList.ListItem item)
		{
			program_ = program;
			item_ = item;
		}

		public SignalGroupSignalProgram SignalStateProgram
		{
			get {return program_;}
			set {program_ = value;}
		}

		public SignalStateList.ListItem Item
		{
			get {return item_;}
			set {item_ = value;}
		}
	}
}
