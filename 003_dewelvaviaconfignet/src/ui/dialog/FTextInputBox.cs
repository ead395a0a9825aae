/*
 * Shows a modal dialog that asks for one line of text. Init sets the title, prompt and optional
 * default, and OK is enabled only while the box is non-empty, so an accepted dialog yields
 * non-empty text through GetText. Cancel, via its button or the form's CancelButton, closes with
 * DialogResult.Cancel.
 */
using System;
using de.welvavia.config_net.ui.grid;
using VisualHint.SmartPropertyGrid;
using de.welvavia.config_net.data;
using de.welvavia.config_lib;
using System.Windows.Forms;

namespace de.welvavia.config_net.ui.dialog
{
	public class FTextInputBox : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label lblMsg;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		private void InitializeComponent()
		{
			this.lblMsg = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblMsg
			// 
			this.lblMsg.Location = new System.Drawing.Point(8, 8);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new System.Drawing.Size(488, 56);
			this.lblMsg.TabIndex = 0;
			this.lblMsg.Text = "lblMsg";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(8, 72);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(488, 20);
			this.textBox1.TabIndex = 1;
			this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(328, 112);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(80, 23);
			this.btnOk.TabIndex = 3;
			this.btnOk.Text = "btnOk";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(416, 112);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// FDuplicateRoom
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(506, 145);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.lblMsg);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FDuplicateRoom";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "FDuplicateRoom";
			this.ResumeLayout(false);
			this.PerformLayout();


		}


		public FTextInputBox()
		{
			InitializeComponent();
			btnOk.Text = CTranslate.Lng.Translate("#msg.btn.ok");
			btnCancel.Text = CTranslate.Lng.Translate("#msg.btn.cancel");
		}

		/// <summary>
		/// With a null default the box text is left as is, and OK starts disabled until the text
		/// changes.
		/// </summary>
		public void Init(string _Title, string _Caption, string _Default)
		{
			this.Text = _Title;
			lblMsg.Text = _Caption;
			if (_Default != null)
			{
				textBox1.Text = _Default;
			}
			btnOk.Enabled = (_Default != null && _Default.Length > 0);
		}

		public string GetText()
		{
			return (textBox1.Text);
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			// Empty text is ignored here as well, so OK can never close the dialog with an empty
			// result.
			if (textBox1.Text.Length > 0)
			{
				DialogResult = System.Windows.Forms.DialogResult.OK;
				this.Close();
			}
		}

		private void textBox1_TextChanged(object sender, EventArgs e)
		{
			// Re-evaluated on every edit, keeping OK in step with whether the box has text.
			btnOk.Enabled = textBox1.Text.Length > 0;
		}
	}
}
