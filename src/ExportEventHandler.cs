/*
 * Export handler signature; it takes SaveEventArgs, the same type SaveEventHandler takes.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public delegate void ExportEventHandler(object sender, SaveEventArgs e);

}
