/*
 * Visual styles for signal group programs; Classic is zero, the default.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public enum SignalGroupProgramLook
	{
		Classic = 0,
		Tube3d = 1,
		Box3d = 2
	}
}
