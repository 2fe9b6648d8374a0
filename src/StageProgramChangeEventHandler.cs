/*
 * Handler signature for events that carry a StageProgramChangeEventArgs with the sender.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public delegate void StageProgramChangeEventHandler(object sender, StageProgramChangeEventArgs e);

}
