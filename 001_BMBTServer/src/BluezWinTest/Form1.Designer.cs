namespace BluezWinTest
{
    partial class Form1
    {
        private System.Windows.Forms.ListBox listBox1;

        private void InitializeComponent()
        {
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox1.Name = "listBox1";
            this.ClientSize = new System.Drawing.Size(640, 360);
            this.Controls.Add(this.listBox1);
            this.Name = "Form1";
            this.Text = "BMBT Server";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
        }
    }
}
