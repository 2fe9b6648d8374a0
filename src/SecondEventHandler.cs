/*
 * Handler signature for events that carry a SecondEventArgs with the sender.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public delegate void SecondEventHandler(object sender, SecondEventArgs e);

}
