/*
 * Runs an export task on a background worker once the dialog is shown and lists the messages the
 * task logs. OnShown subscribes to the task's log event and starts the worker, and Worker_DoWork
 * calls the task on a pool thread. Each log message is passed back to the UI thread before
 * AddMessage counts and lists it. When the worker completes, the dialog closes itself with OK if
 * nothing was listed; otherwise it enables Close and shows a status that depends on the error
 * count. While the task runs, closing is refused.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Dialog that runs an <see cref="AsyncTask"/> (an export or its check) in the background and shows
    /// the log messages the task writes. When the task ends without any message the dialog closes by
    /// itself; otherwise it stays open with the messages (errors, warnings, infos) until the user closes it.
    /// </summary>
    public class RunExportDlg : Form
    {
        private AsyncTask task_;
        private BackgroundWorker worker_;
        /// <summary>
        /// True from OnShown until the worker completes; OnFormClosing cancels every close attempt
        /// while it is set.
        /// </summary>
        private bool running_;
        private int errorCount_;
        private int messageCount_;

        private Label lblStatus_;
        private ListView lstMessages_;
        private ColumnHeader colPriority_;
        private ColumnHeader colMessage_;
        private Button btnClose_;

        /// <summary>
        /// Initializes a new instance of the <see cref="RunExportDlg"/> class.
        /// </summary>
        /// <param name="task">The task to run when the dialog is shown.</param>
        public RunExportDlg(AsyncTask task)
        {
            task_ = task;
            InitializeComponent();

            worker_ = new BackgroundWorker();
            worker_.DoWork += new DoWorkEventHandler(Worker_DoWork);
            worker_.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
        }

        #region Event handlers

        /// <summary>
        /// Starts the task when the dialog is shown.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            running_ = true;
            btnClose_.Enabled = false;
            lblStatus_.Text = Translator.Translate("Running...");
            // Subscribed before the worker starts so that no message logged at the very start is
            // lost.
            task_.LogMessageReceived += new LogMessageHandler(Task_LogMessageReceived);
            worker_.RunWorkerAsync();
        }

        /// <summary>
        /// Keeps the dialog open while the task runs.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (running_)
            {
                e.Cancel = true;
                return;
            }
            base.OnFormClosing(e);
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread; an exception thrown here is not raised but handed to the
            // completion handler as e.Error.
            task_.Do();
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cleared first, because OnFormClosing would otherwise cancel the Close call below.
            running_ = false;
            task_.LogMessageReceived -= new LogMessageHandler(Task_LogMessageReceived);

            if (e.Error != null)
            {
                // A failure counts as an error message, so the dialog then stays open instead of
                // closing by itself.
                AddMessage(MessagePriority.Error, e.Error.Message);
            }

            // Example: a task that logged nothing and did not throw leaves messageCount_ at 0, so
            // the dialog closes at once with OK.
            if (messageCount_ == 0)
            {
                DialogResult = DialogResult.OK;
                Close();
                return;
            }

            if (errorCount_ > 0)
            {
                lblStatus_.Text = Translator.Translate("Finished with errors.");
            }
            else
            {
                lblStatus_.Text = Translator.Translate("Finished.");
            }
            btnClose_.Enabled = true;
            btnClose_.Focus();
        }

        private void Task_LogMessageReceived(AsyncTask caller, MessagePriority priority, string message)
        {
            if (InvokeRequired)
            {
                // The event comes from the worker thread; Invoke re-enters this handler on the UI
                // thread and blocks the worker until the item is added.
                Invoke(new LogMessageHandler(Task_LogMessageReceived), caller, priority, message);
                return;
            }
            AddMessage(priority, message);
        }

        private void btnClose__Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion

        #region Private methods

        private void AddMessage(MessagePriority priority, string message)
        {
            string priorityText;
            Color color;
            switch (priority)
            {
                case MessagePriority.Error:
                    priorityText = Translator.Translate("Error");
                    color = Color.DarkRed;
                    // Only errors raise errorCount_. With, say, two warnings and no error, the
                    // status reads Finished, yet the dialog stays open because messageCount_ is 2.
                    errorCount_++;
                    break;
                case MessagePriority.Warning:
                    priorityText = Translator.Translate("Warning");
                    color = Color.DarkOrange;
                    break;
                default:
                    priorityText = Translator.Translate("Information");
                    color = SystemColors.WindowText;
                    break;
            }
            messageCount_++;

            ListViewItem item = new ListViewItem(new string[] { priorityText, message });
            item.ForeColor = color;
            item.ToolTipText = message;
            lstMessages_.Items.Add(item);
            item.EnsureVisible();
        }

        private void InitializeComponent()
        {
            this.lblStatus_ = new Label();
            this.lstMessages_ = new ListView();
            this.colPriority_ = new ColumnHeader();
            this.colMessage_ = new ColumnHeader();
            this.btnClose_ = new Button();
            this.SuspendLayout();
            // 
            // lblStatus_
            // 
            this.lblStatus_.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.lblStatus_.Location = new Point(12, 9);
            this.lblStatus_.Name = "lblStatus_";
            this.lblStatus_.Size = new Size(536, 20);
            this.lblStatus_.TabIndex = 0;
            this.lblStatus_.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // colPriority_
            // 
            this.colPriority_.Text = Translator.Translate("Type");
            this.colPriority_.Width = 90;
            // 
            // colMessage_
            // 
            this.colMessage_.Text = Translator.Translate("Message");
            this.colMessage_.Width = 440;
            // 
            // lstMessages_
            // 
            this.lstMessages_.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.lstMessages_.Columns.AddRange(new ColumnHeader[] { this.colPriority_, this.colMessage_ });
            this.lstMessages_.FullRowSelect = true;
            this.lstMessages_.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.lstMessages_.Location = new Point(12, 35);
            this.lstMessages_.MultiSelect = false;
            this.lstMessages_.Name = "lstMessages_";
            this.lstMessages_.ShowItemToolTips = true;
            this.lstMessages_.Size = new Size(536, 190);
            this.lstMessages_.TabIndex = 1;
            this.lstMessages_.UseCompatibleStateImageBehavior = false;
            this.lstMessages_.View = View.Details;
            // 
            // btnClose_
            // 
            this.btnClose_.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnClose_.Location = new Point(453, 235);
            this.btnClose_.Name = "btnClose_";
            this.btnClose_.Size = new Size(95, 27);
            this.btnClose_.TabIndex = 2;
            this.btnClose_.Text = Translator.Translate("Close");
            this.btnClose_.UseVisualStyleBackColor = true;
            this.btnClose_.Click += new EventHandler(this.btnClose__Click);
            // 
            // RunExportDlg
            // 
            this.AcceptButton = this.btnClose_;
            this.ClientSize = new Size(560, 274);
            this.Controls.Add(this.lblStatus_);
            this.Controls.Add(this.lstMessages_);
            this.Controls.Add(this.btnClose_);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(400, 200);
            this.Name = "RunExportDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Translator.Translate("Export");
            this.ResumeLayout(false);
        }

        #endregion
    }
}
