/*
 * Handler signature for events that carry a SignalProgramChangeCancelEventArgs with the sender.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public delegate void SignalProgramChangeCancelEventHandler(object sender, SignalProgramChangeCancelEventArgs e);

}
