namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// The BALANCE conditions of a signal group that can be reset to their default value one by one
	/// (<see cref="BalanceSignalGroupParameter.SetDefaultParameters"/>); the values are the columns of the
	/// BALANCE signal-group table.
	/// </summary>
	public enum BalanceParameterType
	{
		/// <summary>
		/// The original Green time (the Green of the regular fixed-time program).
		/// </summary>
		RegularGreen = 4,

		/// <summary>
		/// The maximum Green time (how far the regular Green may be extended).
		/// </summary>
		RegularExtended = 5
	}
}
