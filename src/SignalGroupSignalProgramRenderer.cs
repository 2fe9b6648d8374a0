namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Computes and paints the signal group programs of a signal program: a cycle of signal states shown over the whole rectangle.
	/// </summary>
	public class SignalGroupSignalProgramRenderer : SignalGroupProgramRenderer
	{
	}
}
