namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Marks the BALANCE parameters of a stage based signal program (its <see cref="BalanceInterstageParameter"/>s
	/// and <see cref="BalanceSignalGroupParameter"/>s) as one item: the type the BALANCE parameters view is related to
	/// and under which the validity of a program's BALANCE parameters is kept.
	/// </summary>
	public class EpicsBalanceParameter
	{
	}
}
