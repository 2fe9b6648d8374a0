/*
 * Maps between seconds or milliseconds and positions, after Layout has set seconds, offset, width
 * and focus.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public interface ISecondDistribution
	{
		bool Layout(int seconds, float offset, float width, int focus);

		int GetSecond(float position, bool useOnlyDisplayRectangle);
		float GetPosition(int msec);
		float GetAverageDistanceOfSeconds();

		TimeInterval GetZoomedRegion();

	}
}
