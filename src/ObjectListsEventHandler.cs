using System;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Represents the method that will handle a event argument that has an Index property and a column index property.
	/// </summary>
	public delegate void ObjectIndexListEventHandler(object sender, ObjectIndexListEventArgs args);

}
