using System;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Start of the program.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Reads the user configuration and runs the main form. The licence is the stand-in
		/// of stubs/License.cs: it grants no package.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			License license = new License();
			UserConfiguration userConfiguration = new UserConfiguration(license, "Vissig");
			userConfiguration.ReadConfiguration();
			userConfiguration.DisplayName = "Vissig";

			Application.Run(new MainForm(userConfiguration));
		}
	}
}
