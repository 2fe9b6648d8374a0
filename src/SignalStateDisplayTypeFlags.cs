using System;

namespace DRAVOLIA.Vision.Vissig
{
	[Flags]
	public enum SignalStateDisplayTypeFlags
	{
		Begin = 0x01,
		End = 0x02,
		Length = 0x04,
		Fixed = 0x8,
	}
}
