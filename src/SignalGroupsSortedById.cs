using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Compares (and therefore sorts) signalhead groups by their ids.
    /// </summary>
    internal class SignalGroupsSortedById : IComparer<SignalGroup>
    {
        /// <summary>
        /// Compares two signal groups and therefore sorts them by their ids.
        /// </summary>
        /// <param name="x">First signal group.</param>
        /// <param name="y">Second signal group.</param>
        /// <returns>How the two signal groups are sorted.</returns>
        public int Compare(SignalGroup x, SignalGroup y)
        {
            // Sorts in ascending order of Id. Both groups must be non-null, and groups with equal
            // ids compare as 0.
            return x.Id.CompareTo(y.Id);
        }
    }
}
