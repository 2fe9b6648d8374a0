/*
 * Handler signature for events that carry a SignalProgramChangeEventArgs with the sender.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public delegate void SignalProgramChangeEventHandler(object sender, SignalProgramChangeEventArgs e);

}
