/*
 * Handler signature for events that carry an ImportEventArgs with the sender.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public delegate void ImportEventHandler(object sender, ImportEventArgs e);

}
