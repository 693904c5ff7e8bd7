namespace RalteVik
{
    partial class ExportProgress
    {
        private System.Windows.Forms.DataGridView dgvStatus;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Label lblDemo;
        private System.Windows.Forms.Button btnPauseResume;
        private System.Windows.Forms.Button btnCancel;

        private void InitializeComponent()
        {
            this.dgvStatus = new System.Windows.Forms.DataGridView();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblDemo = new System.Windows.Forms.Label();
            this.btnPauseResume = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // dgvStatus
            this.dgvStatus.AllowUserToAddRows = false;
            this.dgvStatus.ReadOnly = true;
            this.dgvStatus.RowHeadersVisible = false;
            this.dgvStatus.Location = new System.Drawing.Point(12, 12);
            this.dgvStatus.Size = new System.Drawing.Size(600, 120);
            // progressBar
            this.progressBar.Location = new System.Drawing.Point(12, 145);
            this.progressBar.Size = new System.Drawing.Size(600, 23);
            // lblStatus
            this.lblStatus.Location = new System.Drawing.Point(12, 178);
            this.lblStatus.Size = new System.Drawing.Size(600, 20);
            this.lblStatus.Text = "Exporting...";
            // lblDemo
            this.lblDemo.Location = new System.Drawing.Point(12, 200);
            this.lblDemo.Size = new System.Drawing.Size(600, 20);
            // btnPauseResume
            this.btnPauseResume.Location = new System.Drawing.Point(430, 228);
            this.btnPauseResume.Size = new System.Drawing.Size(85, 27);
            this.btnPauseResume.Text = "Pause";
            this.btnPauseResume.Click += new System.EventHandler(this.btnPauseResume_Click);
            // btnCancel
            this.btnCancel.Location = new System.Drawing.Point(527, 228);
            this.btnCancel.Size = new System.Drawing.Size(85, 27);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // ExportProgress
            this.ClientSize = new System.Drawing.Size(624, 267);
            this.Controls.Add(this.dgvStatus);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblDemo);
            this.Controls.Add(this.btnPauseResume);
            this.Controls.Add(this.btnCancel);
            this.Text = "Export";
            this.Load += new System.EventHandler(this.ExportProgress_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ExportProgress_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
