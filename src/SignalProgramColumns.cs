/*
 * Column groups as bit flags, which combine; for example, 1 | 4 = 5 selects two groups.
 */
using System;

namespace DRAVOLIA.Vision.Vissig
{
	[Flags]
	public enum SignalProgramColumns
	{
		SignalStateSequenceColumn = 1,
		FixedStateColumns = 2,
		VariableStateColumns = 4,
		SecondGreenTimeColumns = 8
	}
}
