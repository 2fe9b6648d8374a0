/*
 * Handler signature for events that carry an ItemEventArgs with the sender.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public delegate void ItemEventHandler(object sender, ItemEventArgs args);
}
