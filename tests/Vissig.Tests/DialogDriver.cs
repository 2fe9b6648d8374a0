using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	/// <summary>
	/// Answers the modal dialogs that a menu entry or handler opens while it runs, as a user would (Mono's dialogs):
	/// types <see cref="FileNames"/> into a file dialog or the PUA export dialog and confirms it, and reads and closes
	/// message boxes and finished export run dialogs. Runs on a timer in the dialogs' own message loop.
	/// </summary>
	internal sealed class DialogDriver : IDisposable
	{
		private readonly Form main_;
		private readonly Timer timer_ = new Timer();

		/// <param name="main">The program's main form (left alone).</param>
		/// <param name="fileNames">What to type as file name(s); several as "a" "b".</param>
		public DialogDriver(Form main, string fileNames = null)
		{
			main_ = main;
			FileNames = fileNames;
			// Polls for dialogs every 100 ms.
			timer_.Interval = 100;
			timer_.Tick += Timer_Tick;
			timer_.Start();
		}

		public string FileNames { get; set; }

		/// <summary>The texts of the message boxes shown, in order.</summary>
		public List<string> MessageBoxTexts { get; } = new List<string>();

		/// <summary>The messages of the export run dialogs that stayed open, in order.</summary>
		public List<string> RunDialogMessages { get; } = new List<string>();

		public void Dispose()
		{
			timer_.Stop();
			timer_.Dispose();
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			// The timer is stopped while answering. A click can run a nested message loop, which
			// would otherwise fire this handler again inside itself.
			timer_.Stop();
			// Copied first, because answering closes forms and so changes Application.OpenForms.
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
			{
				if (form != main_ && form.Visible && form.Modal)
				{
					Answer(form);
				}
			}
			timer_.Start();
		}

		private void Answer(Form form)
		{
			if (form is RunExportDlg)
			{
				Button close = form.Controls.OfType<Button>().Single();
				// The dialog is left open until its close button is enabled; then the second
				// column of each row is recorded.
				if (close.Enabled)
				{
					foreach (ListViewItem item in form.Controls.OfType<ListView>().Single().Items)
					{
						RunDialogMessages.Add(item.SubItems[1].Text);
					}
					close.PerformClick();
				}
			}
			else if (form is PUAExportDialog)
			{
				form.Controls["txtFileName_"].Text = FileNames;
				((Button)form.AcceptButton).PerformClick();
			}
			else if (form.GetType().Name == "MessageBoxForm")
			{
				// Mono keeps the message box text in this private field.
				MessageBoxTexts.Add(TestFrame.Field<string>(form, "msgbox_text"));
				form.Close();
			}
			else if (form.GetType().Name == "DialogForm" && StopThumbnails(form))
			{
				// Mono's open/save file dialog: the editable combo box takes the file name(s)
				form.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = FileNames;
				form.Controls.OfType<Button>().Single(b => b.Text == "Open" || b.Text == "Save").PerformClick();
			}
		}

		/// <summary>
		/// Stops the thumbnails Mono's file dialog makes of the images in its folder: closing the dialog while the
		/// thumbnail thread hands one over deadlocks (the thread holds a lock while it waits for the dialog's thread,
		/// which waits for the lock), so the dialog is answered on a later tick, once no thumbnail is under way.
		/// </summary>
		/// <returns>True if the thumbnails were stopped on an earlier tick and none is under way.</returns>
		private static bool StopThumbnails(Form form)
		{
			Control fileView = form.Controls.Cast<Control>().Single(c => c.GetType().Name == "MWFFileView");
			object creator = TestFrame.Field<object>(fileView, "thumbCreator");
			// Without a thumbnail creator there is nothing to wait for.
			if (creator == null)
			{
				return true;
			}
			bool stoppedBefore = TestFrame.Field<bool>(creator, "stopped");
			// Stops the creator and drops its delegate so that no further thumbnail is handed to
			// the dialog.
			creator.GetType().GetField("stopped", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(creator, true);
			creator.GetType().GetField("thumbnailDelegate", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(creator, null);
			object lockObject = TestFrame.Field<object>(creator, "lockobject");
			// The first tick only stops the creator; a later tick answers once the lock is free.
			// TryEnter with the immediate Exit only probes the lock.
			if (!stoppedBefore || !System.Threading.Monitor.TryEnter(lockObject))
			{
				return false;
			}
			System.Threading.Monitor.Exit(lockObject);
			return true;
		}
	}
}
