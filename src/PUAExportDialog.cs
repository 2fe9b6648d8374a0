/*
 * Lets the user pick a PUA file name and one start stage per stage program of a signal control.
 * Setting SignalControl rebuilds the rows: one label and drop-down per stage program, preselected
 * with the stage running at second 0, or a single row for the whole control when it has no stage
 * program. GetStartStages reads the chosen stages in row order, and UpdateButtons enables OK only
 * when a name is given and every row has a choice.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Dialog of the PUA export: chooses the name of the PUA file and the start stage
    /// of each stage program of the signal control (if the signal control has no stage
    /// program, one start stage for the signal control).
    /// </summary>
    public class PUAExportDialog : Form
    {
        private SignalControl signalControl_;
        /// <summary>
        /// One drop-down per row, in the same order as the stage programs, so the ids from
        /// GetStartStages line up with the programs.
        /// </summary>
        private List<ComboBox> startStageBoxes_ = new List<ComboBox>();

        private Label lblFileName_;
        private TextBox txtFileName_;
        private Button btnBrowse_;
        private Label lblStartStages_;
        private Panel pnlStartStages_;
        private Button btnOk_;
        private Button btnCancel_;

        /// <summary>
        /// Initializes a new instance of the <see cref="PUAExportDialog"/> class.
        /// </summary>
        public PUAExportDialog()
        {
            InitializeComponent();
            // No signal control is set yet, so there are no rows and OK starts disabled.
            UpdateButtons();
        }

        #region Public members

        /// <summary>
        /// Gets or sets the signal control to export; setting it lists its stage programs
        /// with a choice of the start stage each.
        /// </summary>
        public SignalControl SignalControl
        {
            get
            {
                return signalControl_;
            }
            set
            {
                signalControl_ = value;
                FillStartStages();
                UpdateButtons();
            }
        }

        /// <summary>
        /// Gets the name of the PUA file.
        /// </summary>
        public string FileName
        {
            get
            {
                return txtFileName_.Text;
            }
        }

        /// <summary>
        /// Gets the ids of the chosen start stages, one per stage program
        /// (or one for the signal control if it has no stage program).
        /// </summary>
        /// <returns>The ids of the start stages.</returns>
        public List<int> GetStartStages()
        {
            List<int> result = new List<int>();
            foreach (ComboBox box in startStageBoxes_)
            {
                // A box with no selection, as when the signal control has no stages, is skipped,
                // so the list can be shorter than the number of rows.
                Stage stage = box.SelectedItem as Stage;
                if (stage != null)
                {
                    result.Add(stage.Id);
                }
            }
            return result;
        }

        #endregion

        #region Private methods

        private void FillStartStages()
        {
            pnlStartStages_.Controls.Clear();
            startStageBoxes_.Clear();
            if (signalControl_ == null)
            {
                return;
            }

            List<StageProgram> stagePrograms = new List<StageProgram>();
            foreach (SignalGroupBasedSignalProgram program in signalControl_.SignalPrograms)
            {
                if (program is StageProgram)
                {
                    stagePrograms.Add((StageProgram)program);
                }
            }

            // Rows are stacked 30 pixels apart from 3: the second row's box sits at 33 and its
            // label at 36.
            int top = 3;
            if (stagePrograms.Count == 0)
            {
                // Id 0 is only a preselection hint; if no stage has id 0, AddStartStageRow falls
                // back to the first stage.
                AddStartStageRow(Translator.Translate("Signal control") + ":", 0, ref top);
            }
            foreach (StageProgram stageProgram in stagePrograms)
            {
                AddStartStageRow(stageProgram.ToString() + ":", GetStageAtStart(stageProgram), ref top);
            }
        }

        /// <summary>
        /// Gets the stage running at second 0 of the stage program: the from-stage of its
        /// first interstage (0 if the program has no interstage).
        /// </summary>
        private int GetStageAtStart(StageProgram stageProgram)
        {
            SignalStatePair first = null;
            // Finds the interstage with the smallest Time; with times 40, 5 and 5 the first of the
            // two 5s is kept, since a tie does not replace it.
            foreach (SignalStatePair interstage in stageProgram.Interstages)
            {
                if (first == null || interstage.Time < first.Time)
                {
                    first = interstage;
                }
            }
            if (first == null)
            {
                return 0;
            }
            // The interstage's State picks the interstage program; when none is found, 0 is
            // returned and the row falls back to its first stage.
            InterstageProgram interstageProgram = signalControl_.GetInterstageProgram(first.State);
            return interstageProgram == null ? 0 : interstageProgram.FromStage;
        }

        private void AddStartStageRow(string text, int selectedStageId, ref int top)
        {
            Label label = new Label();
            label.AutoEllipsis = true;
            label.Location = new Point(3, top + 3);
            label.Size = new Size(200, 20);
            label.Text = text;
            label.TextAlign = ContentAlignment.MiddleLeft;

            ComboBox box = new ComboBox();
            box.DropDownStyle = ComboBoxStyle.DropDownList;
            box.Location = new Point(210, top);
            box.Size = new Size(220, 24);
            box.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            foreach (Stage stage in signalControl_.Stages)
            {
                // If several stages share the wanted id, the last one added stays selected.
                int index = box.Items.Add(stage);
                if (stage.Id == selectedStageId)
                {
                    box.SelectedIndex = index;
                }
            }
            // Ensures every row has a choice whenever the signal control has any stages.
            if (box.SelectedIndex < 0 && box.Items.Count > 0)
            {
                box.SelectedIndex = 0;
            }

            pnlStartStages_.Controls.Add(label);
            pnlStartStages_.Controls.Add(box);
            startStageBoxes_.Add(box);
            top += 30;
        }

        private void UpdateButtons()
        {
            // For example, with three rows where one box is empty, GetStartStages returns two ids,
            // so OK stays disabled even with a file name.
            btnOk_.Enabled = txtFileName_.Text.Trim().Length > 0 && startStageBoxes_.Count > 0
                && GetStartStages().Count == startStageBoxes_.Count;
        }

        private void btnBrowse__Click(object sender, EventArgs e)
        {
            SaveFileDialog fileDlg = new SaveFileDialog();
            fileDlg.Filter = Translator.Translate("PUA file|*.pua");
            fileDlg.DefaultExt = ".pua";
            fileDlg.FileName = txtFileName_.Text;
            // Setting the text raises TextChanged and so refreshes the OK button; cancelling
            // leaves the name unchanged.
            if (fileDlg.ShowDialog(this) == DialogResult.OK)
            {
                txtFileName_.Text = fileDlg.FileName;
            }
        }

        private void txtFileName__TextChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void InitializeComponent()
        {
            this.lblFileName_ = new Label();
            this.txtFileName_ = new TextBox();
            this.btnBrowse_ = new Button();
            this.lblStartStages_ = new Label();
            this.pnlStartStages_ = new Panel();
            this.btnOk_ = new Button();
            this.btnCancel_ = new Button();
            this.SuspendLayout();
            // 
            // lblFileName_
            // 
            this.lblFileName_.AutoSize = true;
            this.lblFileName_.Location = new Point(12, 12);
            this.lblFileName_.Name = "lblFileName_";
            this.lblFileName_.TabIndex = 0;
            this.lblFileName_.Text = Translator.Translate("File name:");
            // 
            // txtFileName_
            // 
            this.txtFileName_.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.txtFileName_.Location = new Point(12, 32);
            this.txtFileName_.Name = "txtFileName_";
            this.txtFileName_.Size = new Size(390, 23);
            this.txtFileName_.TabIndex = 1;
            this.txtFileName_.TextChanged += new EventHandler(this.txtFileName__TextChanged);
            // 
            // btnBrowse_
            // 
            this.btnBrowse_.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.btnBrowse_.Location = new Point(408, 31);
            this.btnBrowse_.Name = "btnBrowse_";
            this.btnBrowse_.Size = new Size(40, 25);
            this.btnBrowse_.TabIndex = 2;
            this.btnBrowse_.Text = "...";
            this.btnBrowse_.UseVisualStyleBackColor = true;
            this.btnBrowse_.Click += new EventHandler(this.btnBrowse__Click);
            // 
            // lblStartStages_
            // 
            this.lblStartStages_.AutoSize = true;
            this.lblStartStages_.Location = new Point(12, 68);
            this.lblStartStages_.Name = "lblStartStages_";
            this.lblStartStages_.TabIndex = 3;
            this.lblStartStages_.Text = Translator.Translate("Start stages:");
            // 
            // pnlStartStages_
            // 
            this.pnlStartStages_.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.pnlStartStages_.AutoScroll = true;
            this.pnlStartStages_.BorderStyle = BorderStyle.FixedSingle;
            this.pnlStartStages_.Location = new Point(12, 88);
            this.pnlStartStages_.Name = "pnlStartStages_";
            this.pnlStartStages_.Size = new Size(436, 160);
            this.pnlStartStages_.TabIndex = 4;
            // 
            // btnOk_
            // 
            this.btnOk_.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnOk_.DialogResult = DialogResult.OK;
            this.btnOk_.Location = new Point(272, 258);
            this.btnOk_.Name = "btnOk_";
            this.btnOk_.Size = new Size(85, 27);
            this.btnOk_.TabIndex = 5;
            this.btnOk_.Text = Translator.Translate("OK");
            this.btnOk_.UseVisualStyleBackColor = true;
            // 
            // btnCancel_
            // 
            this.btnCancel_.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnCancel_.DialogResult = DialogResult.Cancel;
            this.btnCancel_.Location = new Point(363, 258);
            this.btnCancel_.Name = "btnCancel_";
            this.btnCancel_.Size = new Size(85, 27);
            this.btnCancel_.TabIndex = 6;
            this.btnCancel_.Text = Translator.Translate("Cancel");
            this.btnCancel_.UseVisualStyleBackColor = true;
            // 
            // PUAExportDialog
            // 
            this.AcceptButton = this.btnOk_;
            this.CancelButton = this.btnCancel_;
            this.ClientSize = new Size(460, 297);
            this.Controls.Add(this.lblFileName_);
            this.Controls.Add(this.txtFileName_);
            this.Controls.Add(this.btnBrowse_);
            this.Controls.Add(this.lblStartStages_);
            this.Controls.Add(this.pnlStartStages_);
            this.Controls.Add(this.btnOk_);
            this.Controls.Add(this.btnCancel_);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(400, 250);
            this.Name = "PUAExportDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Translator.Translate("PUA export");
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
