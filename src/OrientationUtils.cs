using System;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Helpers for the eight orientations of a junction's legs (<see cref="Orientation"/> flags),
	/// numbered clockwise from North (0) to NorthWest (7) in steps of 45 degrees.
	/// </summary>
	internal static class OrientationUtils
	{
		#region Public functions

		/// <summary>
		/// Returns the number of an orientation: North 0, NorthEast 1, ..., NorthWest 7.
		/// </summary>
		/// <param name="orientation">A single orientation (one flag).</param>
		/// <returns>The number of the orientation.</returns>
		public static int OrientationToNumber(Orientation orientation)
		{
			int number = 0;
			int bit = (int) orientation;
			while (bit > 1)
			{
				bit >>= 1;
				++number;
			}
			return number;
		}

		/// <summary>
		/// Turns an orientation as if the junction were turned so that the given leg lies North:
		/// the result lies to North as the orientation lies to the leg.
		/// </summary>
		/// <param name="leg">The orientation of the leg that is to lie North.</param>
		/// <param name="orientation">The orientation to turn (a single flag).</param>
		/// <returns>The turned orientation.</returns>
		public static Orientation NormalizeToNorth(Orientation leg, Orientation orientation)
		{
			return NumberToOrientation(OrientationToNumber(orientation) - OrientationToNumber(leg));
		}

		#endregion

		#region Private functions

		/// <summary>
		/// Returns the orientation of a number: 0 North, 1 NorthEast, ..., 7 NorthWest (taken modulo 8).
		/// </summary>
		/// <param name="number">The number of the orientation.</param>
		/// <returns>The orientation.</returns>
		private static Orientation NumberToOrientation(int number)
		{
			number %= 8;
			if (number < 0)
			{
				number += 8;
			}
			return (Orientation) (1 << number);
		}

		#endregion
	}
}
