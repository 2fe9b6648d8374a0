using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Modal dialog that runs an <see cref="AsyncTask"/> in the background while it asks the user to wait.
    /// It closes with <see cref="DialogResult.OK"/> when the task has run, with <see cref="DialogResult.Cancel"/>
    /// when the user cancels it (the task is marked <see cref="AsyncTask.Canceled"/>) and with
    /// <see cref="DialogResult.Abort"/> when the task has failed.
    /// </summary>
    public class WaitDialog : Form
    {
        private AsyncTask task_;
        private BackgroundWorker worker_;
        private Label lblWait_;
        private Button btnCancel_;

        /// <summary>
        /// Initializes a new instance of the <see cref="WaitDialog"/> class.
        /// </summary>
        /// <param name="task">The task to run.</param>
        public WaitDialog(AsyncTask task)
        {
            task_ = task;
            InitializeComponent();
        }

        /// <summary>
        /// Starts the task when the dialog is shown.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            worker_.RunWorkerAsync();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            task_.Do();
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!Visible)
            {
                // cancelled before
                return;
            }
            if (e.Error != null)
            {
                DialogResult = DialogResult.Abort;
            }
            else
            {
                DialogResult = task_.Canceled ? DialogResult.Cancel : DialogResult.OK;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            task_.Canceled = true;
            DialogResult = DialogResult.Cancel;
        }

        private void InitializeComponent()
        {
            worker_ = new BackgroundWorker();
            lblWait_ = new Label();
            btnCancel_ = new Button();
            SuspendLayout();

            worker_.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker_.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            lblWait_.Location = new Point(12, 15);
            lblWait_.Size = new Size(276, 40);
            lblWait_.Text = Translator.Translate("Please wait...");
            lblWait_.TextAlign = ContentAlignment.MiddleCenter;

            btnCancel_.Location = new Point(112, 65);
            btnCancel_.Size = new Size(75, 25);
            btnCancel_.Text = Translator.Translate("Cancel");
            btnCancel_.Click += new EventHandler(btnCancel_Click);

            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel_;
            ClientSize = new Size(300, 100);
            ControlBox = false;
            Controls.Add(lblWait_);
            Controls.Add(btnCancel_);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Translator.Translate("Vissig");
            ResumeLayout(false);
        }
    }
}
