/*
 * Handler signature for events that carry a TranslationEventArgs with the sender.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public delegate void TranslationEventHandler(object sender, TranslationEventArgs e);

}
