namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Represents the method that will handle an event argument that has a Col property.
	/// </summary>
	public delegate void ObjectColEventHandler<T>(object sender, ObjectRowEventArgs<T> args, int ColIndex);
}
