/*
 * Kinds of display element, numbered from zero with Frame as the default.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public enum DisplayElementType
	{
		Frame = 0,
		Solid,
		Minus,
		Slash,
		Backslash,
		Seconds,
		Flashing
	}
}
