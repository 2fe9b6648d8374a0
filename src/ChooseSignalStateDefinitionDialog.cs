using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Dialog choosing the signal state columns of the signal program grids: for each signal state of variable duration the
	/// configuration uses, whether its begin, its end and its duration are shown. OK stores the choice in the user
	/// configuration (<see cref="UserConfiguration.SetSignalStateColumnConfiguration"/>).
	/// </summary>
	public class ChooseSignalStateDefinitionDialog : Form
	{
		private static readonly SignalStateDisplayTypeFlags[] displayTypes_ =
		{
			SignalStateDisplayTypeFlags.Begin, SignalStateDisplayTypeFlags.End, SignalStateDisplayTypeFlags.Length
		};

		private Configuration configuration_;
		private UserConfiguration userConfiguration_;

		private Label lblColumns_;
		private CheckedListBox lstColumns_;
		private Button btnOk_;
		private Button btnCancel_;

		/// <summary>
		/// Creates the dialog with the columns currently shown checked.
		/// </summary>
		/// <param name="configuration">The configuration with the signal state sequences.</param>
		/// <param name="userConfiguration">The user configuration holding the column choice.</param>
		public ChooseSignalStateDefinitionDialog(Configuration configuration, UserConfiguration userConfiguration)
		{
			configuration_ = configuration;
			userConfiguration_ = userConfiguration;
			InitializeComponent();
			FillColumns();
		}

		/// <summary>
		/// Lists begin, end and duration of each signal state of variable duration (run 0).
		/// </summary>
		private void FillColumns()
		{
			lstColumns_.Items.Clear();
			foreach (SignalStateRun run in configuration_.GetUsedSignalStates(false, true, false))
			{
				SignalStateDefinition definition = configuration_.GetSignalStateDefinition(run.State.Display);
				if (definition == null)
				{
					continue;
				}
				SignalStateDisplayTypeFlags flags = userConfiguration_.GetSignalStateColumnConfiguration(run.State.Display);
				foreach (SignalStateDisplayTypeFlags displayType in displayTypes_)
				{
					lstColumns_.Items.Add(new SignalStateDefinitionItem(definition, run, displayType), (flags & displayType) == displayType);
				}
			}
		}

		/// <summary>
		/// Stores the checked columns per signal state.
		/// </summary>
		private void btnOk_Click(object sender, EventArgs e)
		{
			Dictionary<int, SignalStateDisplayTypeFlags> flags = new Dictionary<int, SignalStateDisplayTypeFlags>();
			for (int i = 0; i < lstColumns_.Items.Count; i++)
			{
				SignalStateDefinitionItem item = (SignalStateDefinitionItem)lstColumns_.Items[i];
				int state = item.SignalStateRun.State.Display;
				if (!flags.ContainsKey(state))
				{
					flags.Add(state, SignalStateDisplayTypeFlags.None);
				}
				if (lstColumns_.GetItemChecked(i))
				{
					flags[state] |= item.SignalStateDisplayType;
				}
			}
			foreach (KeyValuePair<int, SignalStateDisplayTypeFlags> pair in flags)
			{
				userConfiguration_.SetSignalStateColumnConfiguration(pair.Key, pair.Value);
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			lblColumns_ = new Label();
			lstColumns_ = new CheckedListBox();
			btnOk_ = new Button();
			btnCancel_ = new Button();
			SuspendLayout();

			lblColumns_.AutoSize = true;
			lblColumns_.Location = new Point(12, 9);
			lblColumns_.Name = "lblColumns_";
			lblColumns_.Text = Translator.Translate("Signal state columns") + ":";

			lstColumns_.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lstColumns_.CheckOnClick = true;
			lstColumns_.IntegralHeight = false;
			lstColumns_.Location = new Point(12, 30);
			lstColumns_.Name = "lstColumns_";
			lstColumns_.Size = new Size(336, 260);
			lstColumns_.TabIndex = 0;

			btnOk_.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnOk_.Location = new Point(192, 302);
			btnOk_.Name = "btnOk_";
			btnOk_.Size = new Size(75, 23);
			btnOk_.TabIndex = 1;
			btnOk_.Text = Translator.Translate("OK");
			btnOk_.Click += new EventHandler(btnOk_Click);

			btnCancel_.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnCancel_.DialogResult = DialogResult.Cancel;
			btnCancel_.Location = new Point(273, 302);
			btnCancel_.Name = "btnCancel_";
			btnCancel_.Size = new Size(75, 23);
			btnCancel_.TabIndex = 2;
			btnCancel_.Text = Translator.Translate("Cancel");

			AcceptButton = btnOk_;
			CancelButton = btnCancel_;
			ClientSize = new Size(360, 337);
			Controls.Add(lblColumns_);
			Controls.Add(lstColumns_);
			Controls.Add(btnOk_);
			Controls.Add(btnCancel_);
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			MinimizeBox = false;
			MaximizeBox = false;
			Name = "ChooseSignalStateDefinitionDialog";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = Translator.Translate("Edit columns");
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
