namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Represents the method that will handle an event argument that has a typed Row property.
	/// </summary>
	public delegate void ObjectEventHandler<T>(object sender, ObjectRowEventArgs<T> args);

}
