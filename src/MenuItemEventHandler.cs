using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Represents the method that will handle an event argument that has a MenuItem property.
	/// </summary>
	public delegate void MenuItemEventHandler(object sender, MenuItemEventArgs e);
}
