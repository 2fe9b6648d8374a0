namespace DRAVOLIA.Vision.Vissig
{
    public partial class SignalControlView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.txtName_ = new System.Windows.Forms.TextBox();
            this.lblName_ = new System.Windows.Forms.Label();
            this.lblFrequency_ = new System.Windows.Forms.Label();
            this.numFrequency_ = new System.Windows.Forms.NumericUpDown();
            this.lblEpicsTimeHorizon_ = new System.Windows.Forms.Label();
            this.numEpicsTimeHorizon_ = new System.Windows.Forms.NumericUpDown();
            this.lblEpicsLogLevel_ = new System.Windows.Forms.Label();
            this.cmbEpicsLogLevel_ = new System.Windows.Forms.ComboBox();
            this.panelEpicsLogLevel_ = new System.Windows.Forms.Panel();
            this.lblNotes_ = new System.Windows.Forms.Label();
            this.txtNotes_ = new System.Windows.Forms.TextBox();
            this.toolTip_ = new System.Windows.Forms.ToolTip(this.components);
            this.chkMinDurations_ = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numFrequency_)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEpicsTimeHorizon_)).BeginInit();
            this.panelEpicsLogLevel_.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtName_
            // 
            this.txtName_.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.txtName_.Location = new System.Drawing.Point(10, 40);
            this.txtName_.Name = "txtName_";
            this.txtName_.Size = new System.Drawing.Size(639, 23);
            this.txtName_.TabIndex = 0;
            this.txtName_.Leave += new System.EventHandler(this.txtName_LostFocus);
            // 
            // lblName_
            // 
            this.lblName_.AutoSize = true;
            this.lblName_.Location = new System.Drawing.Point(10, 14);
            this.lblName_.Name = "lblName_";
            this.lblName_.Size = new System.Drawing.Size(42, 15);
            this.lblName_.TabIndex = 10;
            this.lblName_.Text = "Name:";
            this.lblName_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblFrequency_
            // 
            this.lblFrequency_.AutoSize = true;
            this.lblFrequency_.Location = new System.Drawing.Point(10, 71);
            this.lblFrequency_.Name = "lblFrequency_";
            this.lblFrequency_.Size = new System.Drawing.Size(65, 15);
            this.lblFrequency_.TabIndex = 7;
            this.lblFrequency_.Text = "Frequency:";
            this.lblFrequency_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numFrequency_
            // 
            this.numFrequency_.Location = new System.Drawing.Point(10, 99);
            this.numFrequency_.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numFrequency_.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numFrequency_.Name = "numFrequency_";
            this.numFrequency_.Size = new System.Drawing.Size(140, 23);
            this.numFrequency_.TabIndex = 1;
            this.numFrequency_.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numFrequency_.Leave += new System.EventHandler(this.numFrequency_LostFocus);
            // 
            // lblEpicsTimeHorizon_
            // 
            this.lblEpicsTimeHorizon_.AutoSize = true;
            this.lblEpicsTimeHorizon_.Location = new System.Drawing.Point(190, 71);
            this.lblEpicsTimeHorizon_.Name = "lblEpicsTimeHorizon_";
            this.lblEpicsTimeHorizon_.Size = new System.Drawing.Size(131, 15);
            this.lblEpicsTimeHorizon_.TabIndex = 8;
            this.lblEpicsTimeHorizon_.Text = "EPICS Time Horizon [s]:";
            this.lblEpicsTimeHorizon_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numEpicsTimeHorizon_
            // 
            this.numEpicsTimeHorizon_.Location = new System.Drawing.Point(190, 99);
            this.numEpicsTimeHorizon_.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numEpicsTimeHorizon_.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numEpicsTimeHorizon_.Name = "numEpicsTimeHorizon_";
            this.numEpicsTimeHorizon_.Size = new System.Drawing.Size(140, 23);
            this.numEpicsTimeHorizon_.TabIndex = 2;
            this.numEpicsTimeHorizon_.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numEpicsTimeHorizon_.ValueChanged += new System.EventHandler(this.numTimeHorizon_Changed);
            // 
            // lblEpicsLogLevel_
            // 
            this.lblEpicsLogLevel_.AutoSize = true;
            this.lblEpicsLogLevel_.Location = new System.Drawing.Point(370, 71);
            this.lblEpicsLogLevel_.Name = "lblEpicsLogLevel_";
            this.lblEpicsLogLevel_.Size = new System.Drawing.Size(93, 15);
            this.lblEpicsLogLevel_.TabIndex = 9;
            this.lblEpicsLogLevel_.Text = "EPICS Log Level:";
            this.lblEpicsLogLevel_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbEpicsLogLevel_
            // 
            this.cmbEpicsLogLevel_.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbEpicsLogLevel_.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmbEpicsLogLevel_.Location = new System.Drawing.Point(1, 1);
            this.cmbEpicsLogLevel_.Name = "cmbEpicsLogLevel_";
            this.cmbEpicsLogLevel_.Size = new System.Drawing.Size(238, 23);
            this.cmbEpicsLogLevel_.TabIndex = 3;
            this.cmbEpicsLogLevel_.SelectedIndexChanged += new System.EventHandler(this.cmbEpicsLogLevel_SelectedIndexChanged);
            this.cmbEpicsLogLevel_.Resize += new System.EventHandler(this.cmbEpicsLogLevel_Resize);
            // 
            // panelEpicsLogLevel_
            // 
            this.panelEpicsLogLevel_.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.panelEpicsLogLevel_.Controls.Add(this.cmbEpicsLogLevel_);
            this.panelEpicsLogLevel_.Location = new System.Drawing.Point(370, 97);
            this.panelEpicsLogLevel_.Name = "panelEpicsLogLevel_";
            this.panelEpicsLogLevel_.Size = new System.Drawing.Size(240, 25);
            this.panelEpicsLogLevel_.TabIndex = 3;
            // 
            // lblNotes_
            // 
            this.lblNotes_.AutoSize = true;
            this.lblNotes_.Location = new System.Drawing.Point(10, 189);
            this.lblNotes_.Name = "lblNotes_";
            this.lblNotes_.Size = new System.Drawing.Size(41, 15);
            this.lblNotes_.TabIndex = 6;
            this.lblNotes_.Text = "Notes:";
            this.lblNotes_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblNotes_.Leave += new System.EventHandler(this.txtNotes_LostFocus);
            // 
            // txtNotes_
            // 
            this.txtNotes_.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtNotes_.Location = new System.Drawing.Point(10, 222);
            this.txtNotes_.Multiline = true;
            this.txtNotes_.Name = "txtNotes_";
            this.txtNotes_.Size = new System.Drawing.Size(639, 322);
            this.txtNotes_.TabIndex = 5;
            this.txtNotes_.Leave += new System.EventHandler(this.txtNotes_LostFocus);
            // 
            // toolTip_
            // 
            this.toolTip_.AutoPopDelay = 32000;
            this.toolTip_.InitialDelay = 500;
            this.toolTip_.ReshowDelay = 100;
            // 
            // chkMinDurations_
            // 
            this.chkMinDurations_.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chkMinDurations_.Location = new System.Drawing.Point(10, 142);
            this.chkMinDurations_.Name = "chkMinDurations_";
            this.chkMinDurations_.Size = new System.Drawing.Size(639, 35);
            this.chkMinDurations_.TabIndex = 4;
            this.chkMinDurations_.Text = "Check minimum durations in interstage programs";
            this.chkMinDurations_.UseVisualStyleBackColor = true;
            this.chkMinDurations_.Click += new System.EventHandler(this.chkMinDurations_Click);
            // 
            // SignalControlView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkMinDurations_);
            this.Controls.Add(this.txtNotes_);
            this.Controls.Add(this.lblNotes_);
            this.Controls.Add(this.numFrequency_);
            this.Controls.Add(this.lblFrequency_);
            this.Controls.Add(this.numEpicsTimeHorizon_);
            this.Controls.Add(this.lblEpicsTimeHorizon_);
            this.Controls.Add(this.lblEpicsLogLevel_);
            this.Controls.Add(this.panelEpicsLogLevel_);
            this.Controls.Add(this.txtName_);
            this.Controls.Add(this.lblName_);
            this.Name = "SignalControlView";
            this.Size = new System.Drawing.Size(665, 562);
            ((System.ComponentModel.ISupportInitialize)(this.numFrequency_)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEpicsTimeHorizon_)).EndInit();
            this.panelEpicsLogLevel_.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.TextBox txtName_;
        private System.Windows.Forms.Label lblName_;
        private System.Windows.Forms.Label lblFrequency_;
        private System.Windows.Forms.NumericUpDown numFrequency_;
        private System.Windows.Forms.Label lblEpicsTimeHorizon_;
        private System.Windows.Forms.NumericUpDown numEpicsTimeHorizon_;
        private System.Windows.Forms.Label lblEpicsLogLevel_;
        private System.Windows.Forms.ComboBox cmbEpicsLogLevel_;
        private System.Windows.Forms.Panel panelEpicsLogLevel_;
        private System.Windows.Forms.Label lblNotes_;
        private System.Windows.Forms.TextBox txtNotes_;
        private System.Windows.Forms.ToolTip toolTip_;
        private System.Windows.Forms.CheckBox chkMinDurations_;
    }
}
