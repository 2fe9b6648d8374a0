/*
 * Handler signature for save events, carrying a SaveEventArgs with the sender.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public delegate void SaveEventHandler(object sender, SaveEventArgs e);

}
