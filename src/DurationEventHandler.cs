/*
 * Handler signature for events that carry a DurationEventArgs with the sender.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public delegate void DurationEventHandler(object sender, DurationEventArgs e);

}
