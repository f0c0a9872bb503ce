/*
 * Shows a small modal dialog with one check box for a per-user "prompt for upgrade" setting kept
 * in the registry. On first activation it loads localized captions and reads the flag from a key
 * under HKEY_CURRENT_USER. The box is checked when the key or value is missing. OK writes the
 * check box state back, creating the key if needed, and closes with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace OfflineHost
{
	public class formSettings : GradientFormEx
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private BitmapButton buttonHelp;
		private BitmapButton buttonCancel;
		private BitmapButton buttonOK;
		private System.Windows.Forms.CheckBox checkBoxPrompt;

		public formSettings()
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
				if (components != null) 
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
			this.buttonHelp = new BitmapButton();
			this.buttonCancel = new BitmapButton();
			this.buttonOK = new BitmapButton();
			this.checkBoxPrompt = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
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
			this.buttonHelp.Location = new System.Drawing.Point(244, 40);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.OffsetPressedContent = true;
			this.buttonHelp.Padding = 5;
			this.buttonHelp.Size = new System.Drawing.Size(80, 23);
			this.buttonHelp.StretchImage = false;
			this.buttonHelp.TabIndex = 33;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.TextDropShadow = false;
			// 
			// buttonCancel
			// 
			this.buttonCancel.BorderColor = System.Drawing.Color.DarkBlue;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FocusRectangleEnabled = true;
			this.buttonCancel.Image = null;
			this.buttonCancel.ImageBorderColor = System.Drawing.Color.Chocolate;
			this.buttonCancel.ImageBorderEnabled = true;
			this.buttonCancel.ImageDropShadow = true;
			this.buttonCancel.ImageFocused = null;
			this.buttonCancel.ImageInactive = null;
			this.buttonCancel.ImageMouseOver = null;
			this.buttonCancel.ImageNormal = null;
			this.buttonCancel.ImagePressed = null;
			this.buttonCancel.InnerBorderColor = System.Drawing.Color.LightGray;
			this.buttonCancel.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
			this.buttonCancel.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
			this.buttonCancel.Location = new System.Drawing.Point(148, 40);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.OffsetPressedContent = true;
			this.buttonCancel.Padding = 5;
			this.buttonCancel.Size = new System.Drawing.Size(80, 23);
			this.buttonCancel.StretchImage = false;
			this.buttonCancel.TabIndex = 32;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.TextDropShadow = false;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.BorderColor = System.Drawing.Color.DarkBlue;
			this.buttonOK.FocusRectangleEnabled = true;
			this.buttonOK.Image = null;
			this.buttonOK.ImageBorderColor = System.Drawing.Color.Chocolate;
			this.buttonOK.ImageBorderEnabled = true;
			this.buttonOK.ImageDropShadow = true;
			this.buttonOK.ImageFocused = null;
			this.buttonOK.ImageInactive = null;
			this.buttonOK.ImageMouseOver = null;
			this.buttonOK.ImageNormal = null;
			this.buttonOK.ImagePressed = null;
			this.buttonOK.InnerBorderColor = System.Drawing.Color.LightGray;
			this.buttonOK.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
			this.buttonOK.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
			this.buttonOK.Location = new System.Drawing.Point(52, 40);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.OffsetPressedContent = true;
			this.buttonOK.Padding = 5;
			this.buttonOK.Size = new System.Drawing.Size(80, 23);
			this.buttonOK.StretchImage = false;
			this.buttonOK.TabIndex = 31;
			this.buttonOK.Text = "OK";
			this.buttonOK.TextDropShadow = false;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// checkBoxPrompt
			// 
			this.checkBoxPrompt.BackColor = System.Drawing.Color.Transparent;
			this.checkBoxPrompt.Location = new System.Drawing.Point(8, 8);
			this.checkBoxPrompt.Name = "checkBoxPrompt";
			this.checkBoxPrompt.Size = new System.Drawing.Size(360, 24);
			this.checkBoxPrompt.TabIndex = 34;
			this.checkBoxPrompt.Text = "checkBoxPrmpt";
			// 
			// formSettings
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(376, 71);
			this.Controls.Add(this.checkBoxPrompt);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.GradientStartColor = System.Drawing.Color.LightGray;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "formSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Settings";
			this.Activated += new System.EventHandler(this.formSettings_Activated);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Activated fires each time the form regains focus, so this flag limits setup to the first
		/// time and keeps unsaved check box changes from being reset.
		/// </summary>
		private bool m_AlreadyActivated = false;

		private void formSettings_Activated(object sender, EventArgs e)
		{
			if(m_AlreadyActivated)
				return;
			this.m_AlreadyActivated = true;

			this.buttonOK.Text = Helper.GetString(Define.STRINGID_OK);
			this.buttonCancel.Text = Helper.GetString(Define.STRINGID_CANCEL);
			this.buttonHelp.Text = Helper.GetString(Define.STRINGID_HELP);

			this.Text = Helper.GetString(Define.STRINGID_SETTINGS);

			bool promptForUpgrade = true;
			RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\TELBEZO Seldelio Automation\Interact Xpress Manager");
			if(rk != null)
			{
				// A bool passed to SetValue is stored as the string "True" or "False", which
				// Convert.ToBoolean parses back.
				promptForUpgrade = Convert.ToBoolean(rk.GetValue("PromptForUpgrade", true));
				rk.Close();
			}
			this.checkBoxPrompt.Text = Helper.GetString(Define.STRINGID_PROMPTFORUPGRADE);
			this.checkBoxPrompt.Checked = promptForUpgrade;
		}


		private void buttonOK_Click(object sender, EventArgs e)
		{
			RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\TELBEZO Seldelio Automation\Interact Xpress Manager", true);
			// The key is opened writable, or created when it is absent so the first save still
			// succeeds.
			if(rk == null)
				rk = Registry.CurrentUser.CreateSubKey(@"Software\TELBEZO Seldelio Automation\Interact Xpress Manager");
			rk.SetValue("PromptForUpgrade", this.checkBoxPrompt.Checked);
			rk.Close();

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Nothing is written, so the stored flag keeps its previous value.
		/// </summary>
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

	}
}
