/*
 * A modal dialog with four answer buttons that records the choice in a public Result field. The
 * static DoYesNoAllForm shows it, reads Result after ShowDialog returns, then disposes the form.
 * Each button handler sets Result and closes the form. Escape sets Cancel, which is also the value
 * left when no choice is made.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace CustomControls
{
	public class hkYesNoAllForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button yesButton;
		private System.Windows.Forms.Button yesToAllButton;
		private System.Windows.Forms.Button noButton;
		private System.Windows.Forms.Button noToAllButton;
		private System.Windows.Forms.Label label1;

		/// <summary>
		/// Returns Result rather than ShowDialog's return value; the form is disposed only after
		/// Result has been read.
		/// </summary>
		public static YesNoAllDialogResult DoYesNoAllForm(string title, string text)
		{
			hkYesNoAllForm form = new hkYesNoAllForm(title,text);
			form.ShowDialog();
			YesNoAllDialogResult res = form.Result;
			form.Dispose();
			return res;
		}

		/// <summary>
		/// Cancel is the starting value, so a dialog closed without a button press reports Cancel.
		/// </summary>
		public YesNoAllDialogResult Result = YesNoAllDialogResult.Cancel;

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			if (e.KeyCode == Keys.Escape)
			{
				Result = YesNoAllDialogResult.Cancel;
				Close();
			}
		}
 
		/// <summary>
		/// The title becomes the window caption and the text fills the label, which is anchored on
		/// all four sides so it grows with the form.
		/// </summary>
		public hkYesNoAllForm(string title, string text)
		{
			InitializeComponent();
			// The form sees keys before its buttons, so Escape reaches OnKeyDown.
			KeyPreview = true;

			Text = title;
			label1.Text = text;
		}

		/// <summary>
		/// Also reached by pressing Enter, since the form's AcceptButton is this button.
		/// </summary>
		private void yesButton_Click(object sender, System.EventArgs e)
		{
			Result = YesNoAllDialogResult.Yes;
			Close();
		}

		private void yesToAllButton_Click(object sender, System.EventArgs e)
		{
			Result = YesNoAllDialogResult.YesToAll;
			Close();
		}

		/// <summary>
		/// The No button also carries DialogResult.Cancel, but callers read Result, which this
		/// handler sets to No.
		/// </summary>
		private void noButton_Click(object sender, System.EventArgs e)
		{
			Result = YesNoAllDialogResult.No;
			Close();
		}

		private void noToAllButton_Click(object sender, System.EventArgs e)
		{
			Result = YesNoAllDialogResult.NoToAll;
			Close();
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.yesButton = new System.Windows.Forms.Button();
			this.yesToAllButton = new System.Windows.Forms.Button();
			this.noButton = new System.Windows.Forms.Button();
			this.noToAllButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// yesButton
			// 
			this.yesButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			this.yesButton.Location = new System.Drawing.Point(28, 185);
			this.yesButton.Name = "yesButton";
			this.yesButton.Size = new System.Drawing.Size(92, 25);
			this.yesButton.TabIndex = 0;
			this.yesButton.Text = "Yes";
			this.yesButton.UseVisualStyleBackColor = true;
			this.yesButton.Click += new System.EventHandler(this.yesButton_Click);
			// 
			// yesToAllButton
			// 
			this.yesToAllButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			this.yesToAllButton.Location = new System.Drawing.Point(126, 185);
			this.yesToAllButton.Name = "yesToAllButton";
			this.yesToAllButton.Size = new System.Drawing.Size(92, 25);
			this.yesToAllButton.TabIndex = 1;
			this.yesToAllButton.Text = "Yes to All";
			this.yesToAllButton.UseVisualStyleBackColor = true;
			this.yesToAllButton.Click += new System.EventHandler(this.yesToAllButton_Click);
			// 
			// noButton
			// 
			this.noButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.noButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.noButton.Location = new System.Drawing.Point(272, 185);
			this.noButton.Name = "noButton";
			this.noButton.Size = new System.Drawing.Size(92, 25);
			this.noButton.TabIndex = 2;
			this.noButton.Text = "No";
			this.noButton.UseVisualStyleBackColor = true;
			this.noButton.Click += new System.EventHandler(this.noButton_Click);
			// 
			// noToAllButton
			// 
			this.noToAllButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.noToAllButton.Location = new System.Drawing.Point(370, 185);
			this.noToAllButton.Name = "noToAllButton";
			this.noToAllButton.Size = new System.Drawing.Size(92, 25);
			this.noToAllButton.TabIndex = 3;
			this.noToAllButton.Text = "No to All";
			this.noToAllButton.UseVisualStyleBackColor = true;
			this.noToAllButton.Click += new System.EventHandler(this.noToAllButton_Click);
			// 
			// label1
			// 
			this.label1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
                        | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(468, 169);
			this.label1.TabIndex = 4;
			this.label1.Text = "text goes here...";
			// 
			// hkYesNoAllForm
			// 
			this.AcceptButton = this.yesButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(492, 216);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.noToAllButton);
			this.Controls.Add(this.noButton);
			this.Controls.Add(this.yesToAllButton);
			this.Controls.Add(this.yesButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(500, 250);
			this.Name = "hkYesNoAllForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Yes/No/All";
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
