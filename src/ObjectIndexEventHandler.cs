namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Represents the method that will handle an eventargs that has a Col DataGridViewCell property.
	/// </summary>
	public delegate void ObjectIndexEventHandler(object sender, ObjectIndexEventArgs args);

}
