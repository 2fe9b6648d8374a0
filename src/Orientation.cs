/*
 * Eight compass directions as distinct bits that combine, for example North | East = 5.
 */
using System;

namespace DRAVOLIA.Vision.Vissig
{
	[Flags]
	public enum Orientation
	{
		North = 1,
		NorthEast = 2,
		East = 4,
		SouthEast = 8,
		South = 16,
		SouthWest = 32,
		West = 64,
		NorthWest = 128,
	}
}
