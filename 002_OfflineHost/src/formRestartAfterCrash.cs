/*
 * Shows a fixed-size dialog, after a crash, that asks the user to resume or revert a project, and
 * offers a help page. Resume returns DialogResult.OK and Revert returns Cancel. The caller must
 * set ProjectName before the form is first activated, because the localized button texts, title
 * and message are filled in only on that first activation.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace OfflineHost
{
	/// <summary>
	/// Summary description for formRestartAfterCrash.
	/// </summary>
	public class formRestartAfterCrash : GradientFormEx
	{
		private System.Windows.Forms.Label labelMessage;
		private BitmapButton buttonResume;
		private BitmapButton buttonRevert;
		private BitmapButton buttonHelp;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Activated fires every time the form regains focus, so this flag keeps the localized
		/// texts from being rebuilt after the first time.
		/// </summary>
		private bool m_AlreadyActivated = false;
		/// <summary>
		/// Passed as the single format argument to the localized crash message.
		/// </summary>
		public string ProjectName = ""; // used to display informative message

		public formRestartAfterCrash()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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
			this.labelMessage = new System.Windows.Forms.Label();
			this.buttonResume = new BitmapButton();
			this.buttonRevert = new BitmapButton();
			this.buttonHelp = new BitmapButton();
			this.SuspendLayout();
			// 
			// labelMessage
			// 
			this.labelMessage.BackColor = System.Drawing.Color.Transparent;
			this.labelMessage.Location = new System.Drawing.Point(8, 8);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new System.Drawing.Size(400, 88);
			this.labelMessage.TabIndex = 0;
			this.labelMessage.Text = "message";
			// 
			// buttonResume
			// 
			this.buttonResume.BorderColor = System.Drawing.Color.DarkBlue;
			this.buttonResume.FocusRectangleEnabled = true;
			this.buttonResume.Image = null;
			this.buttonResume.ImageBorderColor = System.Drawing.Color.Chocolate;
			this.buttonResume.ImageBorderEnabled = true;
			this.buttonResume.ImageDropShadow = true;
			this.buttonResume.ImageFocused = null;
			this.buttonResume.ImageInactive = null;
			this.buttonResume.ImageMouseOver = null;
			this.buttonResume.ImageNormal = null;
			this.buttonResume.ImagePressed = null;
			this.buttonResume.InnerBorderColor = System.Drawing.Color.LightGray;
			this.buttonResume.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
			this.buttonResume.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
			this.buttonResume.Location = new System.Drawing.Point(48, 104);
			this.buttonResume.Name = "buttonResume";
			this.buttonResume.OffsetPressedContent = true;
			this.buttonResume.Padding = 5;
			this.buttonResume.Size = new System.Drawing.Size(80, 23);
			this.buttonResume.StretchImage = false;
			this.buttonResume.TabIndex = 1;
			this.buttonResume.Text = "Resume";
			this.buttonResume.TextDropShadow = false;
			this.buttonResume.Click += new System.EventHandler(this.buttonResume_Click);
			// 
			// buttonRevert
			// 
			this.buttonRevert.BorderColor = System.Drawing.Color.DarkBlue;
			this.buttonRevert.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonRevert.FocusRectangleEnabled = true;
			this.buttonRevert.Image = null;
			this.buttonRevert.ImageBorderColor = System.Drawing.Color.Chocolate;
			this.buttonRevert.ImageBorderEnabled = true;
			this.buttonRevert.ImageDropShadow = true;
			this.buttonRevert.ImageFocused = null;
			this.buttonRevert.ImageInactive = null;
			this.buttonRevert.ImageMouseOver = null;
			this.buttonRevert.ImageNormal = null;
			this.buttonRevert.ImagePressed = null;
			this.buttonRevert.InnerBorderColor = System.Drawing.Color.LightGray;
			this.buttonRevert.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
			this.buttonRevert.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
			this.buttonRevert.Location = new System.Drawing.Point(168, 104);
			this.buttonRevert.Name = "buttonRevert";
			this.buttonRevert.OffsetPressedContent = true;
			this.buttonRevert.Padding = 5;
			this.buttonRevert.Size = new System.Drawing.Size(80, 23);
			this.buttonRevert.StretchImage = false;
			this.buttonRevert.TabIndex = 2;
			this.buttonRevert.Text = "Revert";
			this.buttonRevert.TextDropShadow = false;
			this.buttonRevert.Click += new System.EventHandler(this.buttonRevert_Click);
			// 
			// buttonHelp
			// 
			this.buttonHelp.BorderColor = System.Drawing.Color.DarkBlue;
			this.buttonHelp.FocusRectangleEnabled = true;
			this.buttonHelp.Image = null;
			this.buttonHelp.ImageBorderColor = System.Drawing.Color.Chocolate;
			this.buttonHelp.ImageBorderEnabled = true;
			this.buttonHelp.ImageDropShadow = true;
			this.buttonHelp.ImageFocused = null;
			this.buttonHelp.ImageInactive = null;
			this.buttonHelp.ImageMouseOver = null;
			this.buttonHelp.ImageNormal = null;
			this.buttonHelp.ImagePressed = null;
			this.buttonHelp.InnerBorderColor = System.Drawing.Color.LightGray;
			this.buttonHelp.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
			this.buttonHelp.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
			this.buttonHelp.Location = new System.Drawing.Point(288, 104);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.OffsetPressedContent = true;
			this.buttonHelp.Padding = 5;
			this.buttonHelp.Size = new System.Drawing.Size(80, 23);
			this.buttonHelp.StretchImage = false;
			this.buttonHelp.TabIndex = 3;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.TextDropShadow = false;
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// formRestartAfterCrash
			// 
			this.AcceptButton = this.buttonResume;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonRevert;
			this.ClientSize = new System.Drawing.Size(416, 133);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonRevert);
			this.Controls.Add(this.buttonResume);
			this.Controls.Add(this.labelMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.GradientStartColor = System.Drawing.Color.LightGray;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "formRestartAfterCrash";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Activated += new System.EventHandler(this.formRestartAfterCrash_Activated);
			this.ResumeLayout(false);

		}
		#endregion

		private void buttonResume_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void buttonRevert_Click(object sender, System.EventArgs e)
		{
			// On a modal dialog, setting DialogResult to anything but None closes the form, so no
			// Close call is needed.
			this.DialogResult = DialogResult.Cancel;
		}

		private void formRestartAfterCrash_Activated(object sender, System.EventArgs e)
		{
			if (m_AlreadyActivated)
				return;
			m_AlreadyActivated = true;

			this.buttonResume.Text = Helper.GetString(Define.STRINGID_RESUME);
			this.buttonRevert.Text = Helper.GetString(Define.STRINGID_REVERT);
			this.buttonHelp.Text = Helper.GetString(Define.STRINGID_HELP);
			this.labelMessage.Text = String.Format(Helper.GetString(Define.STRINGID_RESTARTAFTERCRASHMESSAGE), this.ProjectName);
			this.Text = Helper.GetString(Define.STRINGID_RESTARTAFTERCRASH);
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
				System.Windows.Forms.Help.ShowHelp(this, "Help\\Manager\\cs\\restartaftercrash.html");
			}
			catch
			{
				// Any exception from ShowHelp is caught here and shown as a localized warning
				// instead of being propagated.
				MessageBox.Show(this, Helper.GetString(Define.STRINGID_HELPDNE), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}	
		}
	}
}
