namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Represents the method that will handle an eventargs that has a typed Row property.
	/// </summary>
	public delegate void ObjectIdValidatingEventHandler<T>(object sender, ObjectIdValidatingEventArgs<T> args);

}
