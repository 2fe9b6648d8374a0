/*
 * Bit flags for signal state display; None is zero, and Begin | End gives 3.
 */
using System;

namespace DRAVOLIA.Vision.Vissig
{
	[Flags]
	public enum SignalStateDisplayTypeFlags
	{
		None = 0x00,
		Begin = 0x01,
		End = 0x02,
		Length = 0x04,
		Fixed = 0x8,
	}
}
