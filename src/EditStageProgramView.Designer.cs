namespace DRAVOLIA.Vision.Vissig
{
  partial class EditStageProgramView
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
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
      this.txtName_ = new System.Windows.Forms.TextBox();
      this.lblName_ = new System.Windows.Forms.Label();
      this.dataStageProgram_ = new StageProgramDataGridView();
      this.lblIntergreens_ = new System.Windows.Forms.Label();
      this.cmbIntergreenMatrices_ = new System.Windows.Forms.ComboBox();
      this.lblCycleTime_ = new System.Windows.Forms.Label();
      this.numCycleTime_ = new System.Windows.Forms.NumericUpDown();
      this.lblOffset_ = new System.Windows.Forms.Label();
      this.numOffset_ = new System.Windows.Forms.NumericUpDown();
      this.lblSwitchPoint_ = new System.Windows.Forms.Label();
      this.numSwitchPoint_ = new System.Windows.Forms.NumericUpDown();
      this.tblMainLayout = new System.Windows.Forms.TableLayoutPanel();
      this.tblNameRow = new System.Windows.Forms.TableLayoutPanel();
      this.tblSettingsRow = new System.Windows.Forms.TableLayoutPanel();
      ((System.ComponentModel.ISupportInitialize)(this.dataStageProgram_)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numCycleTime_)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numOffset_)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numSwitchPoint_)).BeginInit();
      this.tblMainLayout.SuspendLayout();
      this.tblNameRow.SuspendLayout();
      this.tblSettingsRow.SuspendLayout();
      this.SuspendLayout();
            // 
            // txtName_
            // 
            this.txtName_.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName_.Location = new System.Drawing.Point(51, 3);
            this.txtName_.Name = "txtName_";
            this.txtName_.Size = new System.Drawing.Size(705, 23);
            this.txtName_.TabIndex = 11;
            this.txtName_.Validated += new System.EventHandler(this.txtName_Validated);
      // 
      // lblName_
      // 
      this.lblName_.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.lblName_.AutoSize = true;
      this.lblName_.Location = new System.Drawing.Point(3, 7);
      this.lblName_.Name = "lblName_";
      this.lblName_.Size = new System.Drawing.Size(42, 15);
      this.lblName_.TabIndex = 16;
      this.lblName_.Text = "Name:";
      this.lblName_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // dataStageProgram_
      // 
      dataGridViewCellStyle1.BackColor = System.Drawing.Color.WhiteSmoke;
      this.dataStageProgram_.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
      this.dataStageProgram_.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.dataStageProgram_.BackgroundColor = System.Drawing.SystemColors.Control;
      this.dataStageProgram_.BorderStyle = System.Windows.Forms.BorderStyle.None;
      dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.BottomCenter;
      dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
      dataGridViewCellStyle2.Font = new System.Drawing.Font("Segoe UI", 9F);
      dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
      dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
      this.dataStageProgram_.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
      this.dataStageProgram_.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataStageProgram_.Location = new System.Drawing.Point(3, 102);
      this.dataStageProgram_.Name = "dataStageProgram_";
      dataGridViewCellStyle3.BackColor = System.Drawing.Color.White;
      this.dataStageProgram_.RowsDefaultCellStyle = dataGridViewCellStyle3;
      this.dataStageProgram_.SelectionDisabled = false;
      this.dataStageProgram_.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.dataStageProgram_.ShowCellToolTips = false;
      this.dataStageProgram_.Size = new System.Drawing.Size(753, 560);
      this.dataStageProgram_.TabIndex = 15;
      // 
      // lblIntergreens_
      // 
      this.lblIntergreens_.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.lblIntergreens_.AutoSize = true;
      this.lblIntergreens_.Location = new System.Drawing.Point(3, 7);
      this.lblIntergreens_.Name = "lblIntergreens_";
      this.lblIntergreens_.Size = new System.Drawing.Size(69, 15);
      this.lblIntergreens_.TabIndex = 10;
      this.lblIntergreens_.Text = "Intergreens:";
      this.lblIntergreens_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // cmbIntergreenMatrices_
      // 
      this.cmbIntergreenMatrices_.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.cmbIntergreenMatrices_.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbIntergreenMatrices_.FormattingEnabled = true;
      this.cmbIntergreenMatrices_.Location = new System.Drawing.Point(3, 32);
      this.cmbIntergreenMatrices_.Name = "cmbIntergreenMatrices_";
      this.cmbIntergreenMatrices_.Size = new System.Drawing.Size(441, 23);
      this.cmbIntergreenMatrices_.TabIndex = 9;
      this.cmbIntergreenMatrices_.SelectedIndexChanged += new System.EventHandler(this.cmbIntergreenMatrices_SelectedIndexChanged);
      // 
      // lblCycleTime_
      // 
      this.lblCycleTime_.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.lblCycleTime_.AutoSize = true;
      this.lblCycleTime_.Location = new System.Drawing.Point(490, 7);
      this.lblCycleTime_.Name = "lblCycleTime_";
      this.lblCycleTime_.Size = new System.Drawing.Size(66, 15);
      this.lblCycleTime_.TabIndex = 6;
      this.lblCycleTime_.Text = "Cycle time:";
      this.lblCycleTime_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // numCycleTime_
      // 
      this.numCycleTime_.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.numCycleTime_.DecimalPlaces = 3;
      this.numCycleTime_.Location = new System.Drawing.Point(490, 32);
      this.numCycleTime_.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
      this.numCycleTime_.Name = "numCycleTime_";
      this.numCycleTime_.Size = new System.Drawing.Size(59, 23);
      this.numCycleTime_.TabIndex = 1;
      this.numCycleTime_.ValueChanged += new System.EventHandler(this.numCycleTime_LostFocus);
      // 
      // lblOffset_
      // 
      this.lblOffset_.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.lblOffset_.AutoSize = true;
      this.lblOffset_.Location = new System.Drawing.Point(582, 7);
      this.lblOffset_.Name = "lblOffset_";
      this.lblOffset_.Size = new System.Drawing.Size(42, 15);
      this.lblOffset_.TabIndex = 7;
      this.lblOffset_.Text = "Offset:";
      this.lblOffset_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // numOffset_
      // 
      this.numOffset_.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.numOffset_.DecimalPlaces = 3;
      this.numOffset_.Location = new System.Drawing.Point(582, 32);
      this.numOffset_.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
      this.numOffset_.Name = "numOffset_";
      this.numOffset_.Size = new System.Drawing.Size(59, 23);
      this.numOffset_.TabIndex = 2;
      this.numOffset_.ValueChanged += new System.EventHandler(this.numOffset_LostFocus);
      // 
      // lblSwitchPoint_
      // 
      this.lblSwitchPoint_.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.lblSwitchPoint_.AutoSize = true;
      this.lblSwitchPoint_.Location = new System.Drawing.Point(667, 7);
      this.lblSwitchPoint_.Name = "lblSwitchPoint_";
      this.lblSwitchPoint_.Size = new System.Drawing.Size(89, 15);
      this.lblSwitchPoint_.TabIndex = 8;
      this.lblSwitchPoint_.Text = "Switching time:";
      this.lblSwitchPoint_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // numSwitchPoint_
      // 
      this.numSwitchPoint_.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.numSwitchPoint_.DecimalPlaces = 3;
      this.numSwitchPoint_.Location = new System.Drawing.Point(667, 32);
      this.numSwitchPoint_.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
      this.numSwitchPoint_.Name = "numSwitchPoint_";
      this.numSwitchPoint_.Size = new System.Drawing.Size(59, 23);
      this.numSwitchPoint_.TabIndex = 3;
      this.numSwitchPoint_.ValueChanged += new System.EventHandler(this.numSwitchPoint_LostFocus);
      // 
      // tblMainLayout
      // 
      this.tblMainLayout.ColumnCount = 1;
      this.tblMainLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tblMainLayout.Controls.Add(this.tblNameRow, 0, 0);
      this.tblMainLayout.Controls.Add(this.tblSettingsRow, 0, 1);
      this.tblMainLayout.Controls.Add(this.dataStageProgram_, 0, 2);
      this.tblMainLayout.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tblMainLayout.Location = new System.Drawing.Point(0, 0);
      this.tblMainLayout.Name = "tblMainLayout";
      this.tblMainLayout.RowCount = 3;
      this.tblMainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tblMainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tblMainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tblMainLayout.Size = new System.Drawing.Size(759, 665);
      this.tblMainLayout.TabIndex = 17;
      // 
      // tblNameRow
      // 
      this.tblNameRow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tblNameRow.AutoSize = true;
      this.tblNameRow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tblNameRow.ColumnCount = 2;
      this.tblNameRow.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tblNameRow.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tblNameRow.Controls.Add(this.txtName_, 1, 0);
      this.tblNameRow.Controls.Add(this.lblName_, 0, 0);
      this.tblNameRow.Location = new System.Drawing.Point(0, 3);
      this.tblNameRow.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
      this.tblNameRow.Name = "tblNameRow";
      this.tblNameRow.RowCount = 1;
      this.tblNameRow.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tblNameRow.Size = new System.Drawing.Size(759, 29);
      this.tblNameRow.TabIndex = 0;
      // 
      // tblSettingsRow
      // 
      this.tblSettingsRow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tblSettingsRow.AutoSize = true;
      this.tblSettingsRow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tblSettingsRow.ColumnCount = 7;
      this.tblSettingsRow.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tblSettingsRow.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
      this.tblSettingsRow.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tblSettingsRow.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.tblSettingsRow.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tblSettingsRow.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.tblSettingsRow.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tblSettingsRow.Controls.Add(this.numSwitchPoint_, 6, 1);
      this.tblSettingsRow.Controls.Add(this.lblIntergreens_, 0, 0);
      this.tblSettingsRow.Controls.Add(this.cmbIntergreenMatrices_, 0, 1);
      this.tblSettingsRow.Controls.Add(this.lblCycleTime_, 2, 0);
      this.tblSettingsRow.Controls.Add(this.numCycleTime_, 2, 1);
      this.tblSettingsRow.Controls.Add(this.lblOffset_, 4, 0);
      this.tblSettingsRow.Controls.Add(this.numOffset_, 4, 1);
      this.tblSettingsRow.Controls.Add(this.lblSwitchPoint_, 6, 0);
      this.tblSettingsRow.Location = new System.Drawing.Point(0, 38);
      this.tblSettingsRow.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
      this.tblSettingsRow.Name = "tblSettingsRow";
      this.tblSettingsRow.RowCount = 2;
      this.tblSettingsRow.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tblSettingsRow.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tblSettingsRow.Size = new System.Drawing.Size(759, 58);
      this.tblSettingsRow.TabIndex = 0;
      // 
      // EditStageProgramView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
      this.Controls.Add(this.tblMainLayout);
      this.Name = "EditStageProgramView";
      this.Size = new System.Drawing.Size(759, 665);
      ((System.ComponentModel.ISupportInitialize)(this.dataStageProgram_)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numCycleTime_)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numOffset_)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numSwitchPoint_)).EndInit();
      this.tblMainLayout.ResumeLayout(false);
      this.tblMainLayout.PerformLayout();
      this.tblNameRow.ResumeLayout(false);
      this.tblNameRow.PerformLayout();
      this.tblSettingsRow.ResumeLayout(false);
      this.tblSettingsRow.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion

    private System.Windows.Forms.TextBox txtName_;
    private System.Windows.Forms.Label lblName_;
    private StageProgramDataGridView dataStageProgram_;
    private System.Windows.Forms.Label lblIntergreens_;
    private System.Windows.Forms.ComboBox cmbIntergreenMatrices_;
    private System.Windows.Forms.Label lblCycleTime_;
    private System.Windows.Forms.NumericUpDown numCycleTime_;
    private System.Windows.Forms.Label lblOffset_;
    private System.Windows.Forms.NumericUpDown numOffset_;
    private System.Windows.Forms.Label lblSwitchPoint_;
    private System.Windows.Forms.NumericUpDown numSwitchPoint_;
    private System.Windows.Forms.TableLayoutPanel tblMainLayout;
    private System.Windows.Forms.TableLayoutPanel tblNameRow;
    private System.Windows.Forms.TableLayoutPanel tblSettingsRow;
  }
}
