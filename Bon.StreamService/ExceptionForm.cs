/*
 * Fills the dialog from one exception: its type name as the title, its message in the label and
 * its full text in a read-only box.
 */
using System;
using System.Windows.Forms;

namespace Bon
{
	/// <summary>
	/// Error dialog that shows an exception: its message, and its type, stack trace and inner
	/// exceptions as text.
	/// </summary>
	internal class ExceptionForm : Form
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.messageLabel = new System.Windows.Forms.Label();
			this.detailTextBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// messageLabel
			// 
			this.messageLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.messageLabel.Name = "messageLabel";
			this.messageLabel.Padding = new System.Windows.Forms.Padding(8);
			this.messageLabel.Size = new System.Drawing.Size(484, 48);
			this.messageLabel.TabIndex = 0;
			// 
			// detailTextBox
			// 
			this.detailTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.detailTextBox.Multiline = true;
			this.detailTextBox.Name = "detailTextBox";
			this.detailTextBox.ReadOnly = true;
			this.detailTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.detailTextBox.TabIndex = 1;
			this.detailTextBox.WordWrap = false;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(484, 28);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			// 
			// ExceptionForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(484, 301);
			this.Controls.Add(this.detailTextBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.messageLabel);
			this.Icon = System.Drawing.SystemIcons.Error;
			this.MinimizeBox = false;
			this.Name = "ExceptionForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private Label messageLabel;
		private TextBox detailTextBox;
		private Button okButton;

		public ExceptionForm(Exception exception)
		{
			this.InitializeComponent();
			this.Text = exception.GetType().FullName;
			this.messageLabel.Text = exception.Message;
			// Collapsing "\r\n" to "\n" first, then expanding, turns mixed endings into "\r\n"
			// without doubling the "\r".
			this.detailTextBox.Text = exception.ToString().Replace("\r\n", "\n").Replace("\n", "\r\n");
		}
	}
}
