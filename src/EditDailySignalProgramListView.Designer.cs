namespace DRAVOLIA.Vision.Vissig
{
	partial class EditDailySignalProgramListView
	{
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Komponenten-Designer generierter Code

		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditDailySignalProgramListView));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.txtName_ = new System.Windows.Forms.TextBox();
            this.lblName_ = new System.Windows.Forms.Label();
            this.dataDailySignalProgramListItems_ = new DRAVOLIA.Vision.Vissig.DailySignalProgramDataGridView();
            this.txtNotes_ = new System.Windows.Forms.TextBox();
            this.lblNotes_ = new System.Windows.Forms.Label();
            this.splitContainer_ = new System.Windows.Forms.SplitContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.dataDailySignalProgramListItems_)).BeginInit();
            this.splitContainer_.Panel1.SuspendLayout();
            this.splitContainer_.Panel2.SuspendLayout();
            this.splitContainer_.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtName_
            // 
            this.txtName_.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName_.Location = new System.Drawing.Point(58, 5);
            this.txtName_.Name = "txtName_";
            this.txtName_.Size = new System.Drawing.Size(593, 23);
            this.txtName_.TabIndex = 6;
            this.txtName_.Validated += new System.EventHandler(this.txtName_Validated);
            // 
            // lblName_
            // 
            this.lblName_.AutoSize = true;
            this.lblName_.Location = new System.Drawing.Point(10, 8);
            this.lblName_.Name = "lblName_";
            this.lblName_.Size = new System.Drawing.Size(42, 15);
            this.lblName_.TabIndex = 7;
            this.lblName_.Text = "Name:";
            // 
            // dataDailySignalProgramListItems_
            // 
            this.dataDailySignalProgramListItems_.AllowUserToAddRows = false;
            this.dataDailySignalProgramListItems_.AllowUserToDeleteRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.dataDailySignalProgramListItems_.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataDailySignalProgramListItems_.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataDailySignalProgramListItems_.AutoGenerateColumns = false;
            this.dataDailySignalProgramListItems_.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataDailySignalProgramListItems_.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataDailySignalProgramListItems_.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataDailySignalProgramListItems_.Location = new System.Drawing.Point(13, 0);
            this.dataDailySignalProgramListItems_.MultiSelect = false;
            this.dataDailySignalProgramListItems_.Name = "dataDailySignalProgramListItems_";
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.White;
            this.dataDailySignalProgramListItems_.RowsDefaultCellStyle = dataGridViewCellStyle2;
            this.dataDailySignalProgramListItems_.Size = new System.Drawing.Size(322, 592);
            this.dataDailySignalProgramListItems_.TabIndex = 8;
            // 
            // txtNotes_
            // 
            this.txtNotes_.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtNotes_.Location = new System.Drawing.Point(10, 23);
            this.txtNotes_.Margin = new System.Windows.Forms.Padding(10);
            this.txtNotes_.Multiline = true;
            this.txtNotes_.Name = "txtNotes_";
            this.txtNotes_.Size = new System.Drawing.Size(303, 569);
            this.txtNotes_.TabIndex = 9;
            this.txtNotes_.Validated += new System.EventHandler(this.txtNotes_Validated);
            // 
            // lblNotes_
            // 
            this.lblNotes_.Location = new System.Drawing.Point(10, 0);
            this.lblNotes_.Name = "lblNotes_";
            this.lblNotes_.Size = new System.Drawing.Size(303, 23);
            this.lblNotes_.TabIndex = 10;
            this.lblNotes_.Text = "Notes:";
            // 
            // splitContainer_
            // 
            this.splitContainer_.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer_.Location = new System.Drawing.Point(0, 35);
            this.splitContainer_.Margin = new System.Windows.Forms.Padding(10);
            this.splitContainer_.Name = "splitContainer_";
            // 
            // splitContainer_.Panel1
            // 
            this.splitContainer_.Panel1.Controls.Add(this.dataDailySignalProgramListItems_);
            // 
            // splitContainer_.Panel2
            // 
            this.splitContainer_.Panel2.Controls.Add(this.txtNotes_);
            this.splitContainer_.Panel2.Controls.Add(this.lblNotes_);
            this.splitContainer_.Size = new System.Drawing.Size(661, 602);
            this.splitContainer_.SplitterDistance = 334;
            this.splitContainer_.TabIndex = 11;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblName_);
            this.panel1.Controls.Add(this.txtName_);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(10);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(661, 35);
            this.panel1.TabIndex = 12;
            // 
            // EditDailySignalProgramListView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.Controls.Add(this.splitContainer_);
            this.Controls.Add(this.panel1);
            this.Name = "EditDailySignalProgramListView";
            this.Size = new System.Drawing.Size(661, 637);
            ((System.ComponentModel.ISupportInitialize)(this.dataDailySignalProgramListItems_)).EndInit();
            this.splitContainer_.Panel1.ResumeLayout(false);
            this.splitContainer_.Panel2.ResumeLayout(false);
            this.splitContainer_.Panel2.PerformLayout();
            this.splitContainer_.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

		}

        #endregion

        private System.Windows.Forms.TextBox txtName_;
        private System.Windows.Forms.Label lblName_;
        private DRAVOLIA.Vision.Vissig.DailySignalProgramDataGridView dataDailySignalProgramListItems_;
        private System.Windows.Forms.TextBox txtNotes_;
        private System.Windows.Forms.Label lblNotes_;
        private System.Windows.Forms.SplitContainer splitContainer_;
        private System.Windows.Forms.Panel panel1;
	}
}
