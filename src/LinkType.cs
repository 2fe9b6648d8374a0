/*
 * Link kinds by part count, one to three, numbered zero to two.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public enum LinkType
	{
		OnePart = 0,
		TwoPart,
		ThreePart
	}
}
