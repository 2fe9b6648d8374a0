/*
 * Handler signature for events that carry a ViewEventArgs with the sender.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public delegate void ViewEventHandler(object sender, ViewEventArgs e);

}
