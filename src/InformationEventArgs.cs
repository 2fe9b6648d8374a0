using System;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Event data of the information a view passes to the status line of the main form.
	/// </summary>
	public class InformationEventArgs : EventArgs
	{
		private string information_;

		/// <summary>
		/// Creates the event data.
		/// </summary>
		/// <param name="information">The information text; empty to clear it.</param>
		public InformationEventArgs(string information)
		{
			information_ = information;
		}

		/// <summary>
		/// The information text; empty to clear it.
		/// </summary>
		public string Information
		{
			get { return information_; }
		}
	}
}
