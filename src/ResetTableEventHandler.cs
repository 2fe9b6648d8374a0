using System;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Represents the method that handles the request to reset the entries of a grid to their default values.
	/// </summary>
	/// <param name="sender">The grid.</param>
	/// <param name="e">Event data.</param>
	/// <param name="columnIndex">The index of the column to reset; negative for all entries.</param>
	public delegate void ResetTableEventHandler(object sender, EventArgs e, int columnIndex);
}
