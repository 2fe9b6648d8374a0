/*
 * Cell border sides as bit flags; Default equals None, and Bottom | Top = 9.
 */
using System;

namespace DRAVOLIA.Vision.Vissig
{
	[Flags]
	public enum ExcelCellBorders
	{
		None = 0,
		Default = None,
		Bottom = 1,
		Left = 2,
		Right = 4,
		Top = 8,
		Vertical = 16,
		Horizontal = 32
	}
}
