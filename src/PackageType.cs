/*
 * Package flags; Embedded is zero, so it stands for the value with no bits set.
 */
using System;

namespace DRAVOLIA.Vision.Vissig
{
	[Flags]
	public enum PackageType
	{
		Embedded = 0,
		Simple = 1,
		Full = 2,
		Epics = 4,
	}
}
