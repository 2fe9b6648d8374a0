/*
 * Handler signature for events that carry a PositionEventArgs with the sender.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public delegate void PositionEventHandler(object sender, PositionEventArgs e);

}
