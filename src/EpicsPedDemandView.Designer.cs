namespace DRAVOLIA.Vision.Vissig
{
    public partial class EpicsPedDemandView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private EpicsPedestrianDetectorsDataGridView dataPedestrianDetectors_;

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
            this.dataPedestrianDetectors_ = new EpicsPedestrianDetectorsDataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataPedestrianDetectors_)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataPedestrianDetectors_
            // 
            this.dataPedestrianDetectors_.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataPedestrianDetectors_.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataPedestrianDetectors_.Location = new System.Drawing.Point(0, 0);
            this.dataPedestrianDetectors_.Name = "dataPedestrianDetectors_";
            this.dataPedestrianDetectors_.TabIndex = 0;
            this.tableLayoutPanel1.Controls.Add(this.dataPedestrianDetectors_, 0, 0);
            // 
            // numWeight_
            // 
            this.numWeight_.ValueChanged += new System.EventHandler(this.numWeight_Changed);
            // 
            // EpicsITDemandView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "EpicsITDemandView";
            this.Size = new System.Drawing.Size(652, 545);
            ((System.ComponentModel.ISupportInitialize)(this.dataPedestrianDetectors_)).EndInit();
            this.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
        }

        #endregion
    }
}
