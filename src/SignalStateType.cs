/*
 * Signal state kinds; Yellow and RedYellow alias Amber and RedAmber.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public enum SignalStateType
	{
		Unknown = 0,
		Red,
		Green,
		Amber,
		RedAmber,
		FlashingGreen,
		FlashingRed,
		FlashingAmber,
		Off,
		AllRed,
		Yellow = Amber,
		RedYellow = RedAmber,
		/// <summary>
		/// Explicit value, since after RedYellow it would otherwise be 5 and clash with
		/// FlashingGreen.
		/// </summary>
		PedWalk = 10,
		PedInterGreen,
		PedXYellow,
		PedInterYellow
	}
}
