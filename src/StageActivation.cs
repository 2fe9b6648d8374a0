/*
 * Stage activation values; On is zero, so an unset value reads as On.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public enum StageActivation
	{
		On = 0,
		Off,
		Unknown
	}
}
