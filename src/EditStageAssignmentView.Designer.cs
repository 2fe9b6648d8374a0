namespace DRAVOLIA.Vision.Vissig
{
	partial class EditStageAssignmentView
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditStageAssignmentView));
			this.splitStageAssignment_ = new System.Windows.Forms.SplitContainer();
			this.dataAssignments_ = new StageActivationDataGridView();
			this.dataStages_ = new StageSequenceDataGridView();
			this.stageColumn6 = new StageColumn();
			this.stageColumn7 = new StageColumn();
			this.stageColumn5 = new StageColumn();
			this.stageColumn4 = new StageColumn();
			this.stageColumn3 = new StageColumn();
			this.stageColumn2 = new StageColumn();
			this.stageColumn1 = new StageColumn();
			this.cmbIntergreenMatrices_ = new System.Windows.Forms.ComboBox();
			this.lblIntergreens_ = new System.Windows.Forms.Label();
			this.splitStageAssignment_.Panel1.SuspendLayout();
			this.splitStageAssignment_.Panel2.SuspendLayout();
			this.splitStageAssignment_.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataAssignments_)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataStages_)).BeginInit();
			this.SuspendLayout();
			// 
			// splitStageAssignment_
			// 
			this.splitStageAssignment_.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.splitStageAssignment_.Location = new System.Drawing.Point(0, 33);
			this.splitStageAssignment_.Name = "splitStageAssignment_";
			// 
			// splitStageAssignment_.Panel1
			// 
			this.splitStageAssignment_.Panel1.Controls.Add(this.dataAssignments_);
			// 
			// splitStageAssignment_.Panel2
			// 
			this.splitStageAssignment_.Panel2.Controls.Add(this.dataStages_);
			this.splitStageAssignment_.Size = new System.Drawing.Size(759, 475);
			this.splitStageAssignment_.SplitterDistance = 420;
			this.splitStageAssignment_.SplitterWidth = 5;
			this.splitStageAssignment_.TabIndex = 2;
			// 
			// dataAssignments_
			// 
			this.dataAssignments_.AllowUserToAddRows = false;
			this.dataAssignments_.AllowUserToDeleteRows = false;
			this.dataAssignments_.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.dataAssignments_.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.dataAssignments_.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dataAssignments_.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataAssignments_.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataAssignments_.Location = new System.Drawing.Point(3, 3);
			this.dataAssignments_.Name = "dataAssignments_";
			this.dataAssignments_.Size = new System.Drawing.Size(413, 468);
			this.dataAssignments_.TabIndex = 0;
			// 
			// dataStages_
			// 
			this.dataStages_.AllowUserToAddRows = false;
			this.dataStages_.AllowUserToDeleteRows = false;
			this.dataStages_.AllowUserToResizeColumns = false;
			this.dataStages_.AllowUserToResizeRows = false;
			this.dataStages_.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.dataStages_.AutoGenerateColumns = false;
			this.dataStages_.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dataStages_.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataStages_.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataStages_.ColumnHeadersVisible = false;
			this.dataStages_.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.stageColumn7});
			this.dataStages_.Location = new System.Drawing.Point(3, 3);
			this.dataStages_.Name = "dataStages_";
			this.dataStages_.RowHeadersVisible = false;
			this.dataStages_.RowTemplate.Height = 324;
			this.dataStages_.SelectionDisabled = false;
			this.dataStages_.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dataStages_.Size = new System.Drawing.Size(327, 468);
			this.dataStages_.Style = null;
			this.dataStages_.TabIndex = 0;
			this.dataStages_.UseAdvancedStageInformation = false;
			// 
			// stageColumn6
			// 
			this.stageColumn6.DataPropertyName = "stage0";
			this.stageColumn6.HeaderText = "";
			this.stageColumn6.Name = "stageColumn6";
			this.stageColumn6.Style = null;
			this.stageColumn6.Width = 324;
			// 
			// stageColumn7
			// 
			this.stageColumn7.DataPropertyName = "stage0";
			this.stageColumn7.Name = "stageColumn7";
			this.stageColumn7.Style = null;
			this.stageColumn7.Width = 324;
			// 
			// stageColumn5
			// 
			this.stageColumn5.DataPropertyName = "stage0";
			this.stageColumn5.HeaderText = "";
			this.stageColumn5.Name = "stageColumn5";
			this.stageColumn5.Style = null;
			this.stageColumn5.Width = 277;
			// 
			// stageColumn4
			// 
			this.stageColumn4.DataPropertyName = "stage0";
			this.stageColumn4.Name = "stageColumn4";
			this.stageColumn4.Style = null;
			this.stageColumn4.Width = 277;
			// 
			// stageColumn3
			// 
			this.stageColumn3.DataPropertyName = "stage0";
			this.stageColumn3.Name = "stageColumn3";
			this.stageColumn3.Style = null;
			this.stageColumn3.Width = 277;
			// 
			// stageColumn2
			// 
			this.stageColumn2.DataPropertyName = "stage0";
			this.stageColumn2.HeaderText = "";
			this.stageColumn2.Name = "stageColumn2";
			this.stageColumn2.Style = null;
			this.stageColumn2.Width = 277;
			// 
			// stageColumn1
			// 
			this.stageColumn1.DataPropertyName = "stage0";
			this.stageColumn1.Name = "stageColumn1";
			this.stageColumn1.Style = null;
			this.stageColumn1.Width = 277;
			// 
			// cmbIntergreenMatrices_
			// 
			this.cmbIntergreenMatrices_.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbIntergreenMatrices_.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbIntergreenMatrices_.FormattingEnabled = true;
			this.cmbIntergreenMatrices_.Location = new System.Drawing.Point(234, 6);
			this.cmbIntergreenMatrices_.Name = "cmbIntergreenMatrices_";
			this.cmbIntergreenMatrices_.Size = new System.Drawing.Size(513, 23);
			this.cmbIntergreenMatrices_.TabIndex = 11;
			this.cmbIntergreenMatrices_.SelectedIndexChanged += new System.EventHandler(this.cmbIntergreenMatrices_SelectedIndexChanged);
			// 
			// lblIntergreens_
			// 
			this.lblIntergreens_.AutoSize = true;
			this.lblIntergreens_.Location = new System.Drawing.Point(1, 9);
			this.lblIntergreens_.Name = "lblIntergreens_";
			this.lblIntergreens_.Size = new System.Drawing.Size(227, 15);
			this.lblIntergreens_.TabIndex = 12;
			this.lblIntergreens_.Text = "Default Intergreen matrix:";
			this.lblIntergreens_.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// EditStageAssignmentView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.Controls.Add(this.cmbIntergreenMatrices_);
			this.Controls.Add(this.lblIntergreens_);
			this.Controls.Add(this.splitStageAssignment_);
			this.Name = "EditStageAssignmentView";
			this.Size = new System.Drawing.Size(759, 512);
			this.splitStageAssignment_.Panel1.ResumeLayout(false);
			this.splitStageAssignment_.Panel2.ResumeLayout(false);
			this.splitStageAssignment_.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataAssignments_)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataStages_)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.SplitContainer splitStageAssignment_;
		private StageActivationDataGridView dataAssignments_;
		private StageSequenceDataGridView dataStages_;
		private StageColumn stageColumn2;
		private StageColumn stageColumn1;
		private System.Windows.Forms.ComboBox cmbIntergreenMatrices_;
		private System.Windows.Forms.Label lblIntergreens_;
		private StageColumn stageColumn3;
		private StageColumn stageColumn4;
		private StageColumn stageColumn5;
		private StageColumn stageColumn6;
		private StageColumn stageColumn7;
	}
}
