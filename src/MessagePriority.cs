namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Error is zero and Info is highest, so lower values are more severe.
	/// </summary>
	public enum MessagePriority
	{
		//If the application fails this priority has to be used 
		Error = 0,
		//If it is possible that a unwanted situation happens 
		Warning,
		//If messages has some information for the user 
		Info
	}
}
