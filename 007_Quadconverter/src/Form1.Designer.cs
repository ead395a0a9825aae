namespace Quadconverter
{
    partial class Form1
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.myLog = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // myLog
            // 
            this.myLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myLog.Location = new System.Drawing.Point(0, 0);
            this.myLog.Name = "myLog";
            this.myLog.ReadOnly = true;
            this.myLog.Size = new System.Drawing.Size(624, 441);
            this.myLog.TabIndex = 0;
            this.myLog.Text = "";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 441);
            this.Controls.Add(this.myLog);
            this.Name = "Form1";
            this.Text = "Quadconverter";
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.RichTextBox myLog;
    }
}
