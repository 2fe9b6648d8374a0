/*
 * Rendering modes starting at 1, so a zero default matches neither member.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public enum RenderMode
	{
		FixedWidth = 1,
		FixedPixelPerSecond
	}
}
