/*
 * Holds an integer id, a name and notes for objects that derive from it. Equality and hashing go
 * by id and name together, so two objects with the same id but different names are unequal. Clone
 * copies all fields shallowly. The error helpers append lines to a text the caller passes by ref.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	//------------------------------------------------------------------
	// BaseObject
	//------------------------------------------------------------------
	[System.Diagnostics.DebuggerDisplay("{id_} ({name_})")]
	public class BaseObject: ICloneable
	{
		private int id_;
		private string name_;
		private string notes_;

		public BaseObject(int id)
		{
			id_	= id;
			name_ = String.Empty;
			notes_ = String.Empty;
		}

		public string Name		{ get{ return name_; } set{ name_ = value; } }
		public int     Id		{ get{ return id_;   } set{ id_   = value; } }
		public string Notes		{ get{ return notes_; } set{ notes_ = value; } }

		public override string ToString()
		{
			return id_.ToString() + ": " + name_; 
		}

		public virtual object Clone()
		{
			return this.MemberwiseClone();
		}

		public override bool Equals(object obj)
		{
			BaseObject b = obj as BaseObject;
			// Notes are not compared, and a derived instance equals a base instance when id and
			// name match.
			return (b != null && b.Id == this.Id && b.Name == this.Name);
		}

		public override int GetHashCode()
		{
			// Built from the same id and name as Equals, so equal objects hash alike; id 3 with
			// name "A" hashes the string "BaseObject(3|A)".
			return ("BaseObject(" + this.Id.ToString() + "|" + this.Name + ")").GetHashCode();
		}

		public bool IsNonNegative(double aFloatValue, out string errorText)
		{
			if (aFloatValue < 0)
			{
				errorText = Translator.DoBalanceTranslation(" must be >= 0.");
				return false;
			}
			errorText =null;
			return true;
		}
		public void AddErrorLine(string errorLine, ref string errorText)
		{
			// A null errorText works here, since string concatenation treats null as empty.
			errorText += errorLine + "\n";
		}
		public void AddErrorLine(string errorLine, ref string errorText, ref List<int> columnIndices, int columnIndex)
		{
			// The placeholder takes the count before the column index is added, so "{n}" matches
			// columnIndices[n]; with two indices stored, the line gets "{2}" and columnIndex lands
			// at position 2.
			AddErrorLine("{" + columnIndices.Count.ToString() + "}" + errorLine, ref errorText);
			columnIndices.Add(columnIndex);
		}
	}
}
