/*
 * Declares the handler signature for events that carry an information text.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public delegate void InformationEventHandler(object sender, InformationEventArgs e);
}
