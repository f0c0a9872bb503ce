/*
 * Shows a modal dialog that asks whether to upgrade a project to a newer version and lets the user
 * pick the target version. The caller fills ProjectName, Version and m_UpgradeProjectType before
 * showing it. On first activation the form localizes its texts, reads a per-user prompt flag and
 * the installed versions from the registry, then lays itself out to fit the message. Upgrade and
 * Do Not Upgrade write back Upgrade and Version, store the prompt choice and close with OK, while
 * Cancel closes with Cancel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;

namespace OfflineHost
{
	public class formUpgradeProject : GradientFormEx
	{
        #region Members
		
        /// <summary>
        /// Picks the message text and layout; only UPT_ONLOAD shows the Do Not Upgrade button and
        /// the do-not-prompt check box.
        /// </summary>
        public enum UpgradeProjectType { UPT_ONLOAD, UPT_MANUALLY, UPT_FORCED };

        public string ProjectName;
        /// <summary>
        /// Holds the project's current version on entry, used as the lower bound for offered
        /// versions, and the chosen version after an upgrade is confirmed.
        /// </summary>
        public string Version;
        /// <summary>
        /// Result read by the caller after OK: true for Upgrade, false for Do Not Upgrade.
        /// </summary>
        public bool Upgrade = true;
        public UpgradeProjectType m_UpgradeProjectType;

        /// <summary>
        /// Vertical gap in pixels between stacked controls during the layout in the Activated
        /// handler.
        /// </summary>
        private const int TEXT_SPACING = 8;

		private System.Windows.Forms.Label labelMessage;
        private System.Windows.Forms.ComboBox comboBoxVersion;
        private BitmapButton buttonUpgrade;
        private BitmapButton buttonDoNotUpgrade;
        private BitmapButton buttonCancel;
		private System.ComponentModel.Container components = null;
        private BitmapButton buttonHelp;
        private System.Windows.Forms.CheckBox checkBoxPrompt;
        private bool m_AlreadyActivated = false;
        private System.Windows.Forms.Label labelAvailableVersions;
        #endregion

		#region Constructors/Destructors
		/// <summary>
		/// Construct new instance of the formUpgradeProject class.
		/// </summary>
		public formUpgradeProject()
		{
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
		#endregion

		#region InitializeComponent
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.labelMessage = new System.Windows.Forms.Label();
            this.comboBoxVersion = new System.Windows.Forms.ComboBox();
            this.checkBoxPrompt = new System.Windows.Forms.CheckBox();
            this.buttonUpgrade = new OfflineHost.BitmapButton();
            this.buttonDoNotUpgrade = new OfflineHost.BitmapButton();
            this.buttonCancel = new OfflineHost.BitmapButton();
            this.buttonHelp = new OfflineHost.BitmapButton();
            this.labelAvailableVersions = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            this.labelMessage.BackColor = System.Drawing.Color.Transparent;
            this.labelMessage.Location = new System.Drawing.Point(16, 8);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(392, 80);
            this.labelMessage.TabIndex = 0;
            this.labelMessage.Text = "message";
            // 
            // comboBoxVersion
            // 
            this.comboBoxVersion.Location = new System.Drawing.Point(238, 112);
            this.comboBoxVersion.Name = "comboBoxVersion";
            this.comboBoxVersion.Size = new System.Drawing.Size(60, 21);
            this.comboBoxVersion.TabIndex = 1;
            // 
            // checkBoxPrompt
            // 
            this.checkBoxPrompt.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxPrompt.Location = new System.Drawing.Point(8, 184);
            this.checkBoxPrompt.Name = "checkBoxPrompt";
            this.checkBoxPrompt.Size = new System.Drawing.Size(400, 24);
            this.checkBoxPrompt.TabIndex = 2;
            this.checkBoxPrompt.Text = "checkBoxPrmpt";
            // 
            // buttonUpgrade
            // 
            this.buttonUpgrade.BorderColor = System.Drawing.Color.DarkBlue;
            this.buttonUpgrade.FocusRectangleEnabled = true;
            this.buttonUpgrade.Image = null;
            this.buttonUpgrade.ImageBorderColor = System.Drawing.Color.Chocolate;
            this.buttonUpgrade.ImageBorderEnabled = true;
            this.buttonUpgrade.ImageDropShadow = true;
            this.buttonUpgrade.ImageFocused = null;
            this.buttonUpgrade.ImageInactive = null;
            this.buttonUpgrade.ImageMouseOver = null;
            this.buttonUpgrade.ImageNormal = null;
            this.buttonUpgrade.ImagePressed = null;
            this.buttonUpgrade.InnerBorderColor = System.Drawing.Color.LightGray;
            this.buttonUpgrade.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
            this.buttonUpgrade.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
            this.buttonUpgrade.Location = new System.Drawing.Point(8, 152);
            this.buttonUpgrade.Name = "buttonUpgrade";
            this.buttonUpgrade.OffsetPressedContent = true;
            this.buttonUpgrade.Padding = 5;
            this.buttonUpgrade.Size = new System.Drawing.Size(96, 23);
            this.buttonUpgrade.StretchImage = false;
            this.buttonUpgrade.TabIndex = 3;
            this.buttonUpgrade.Text = "Upgrade";
            this.buttonUpgrade.TextDropShadow = false;
            this.buttonUpgrade.Click += new System.EventHandler(this.buttonUpgrade_Click);
            // 
            // buttonDoNotUpgrade
            // 
            this.buttonDoNotUpgrade.BorderColor = System.Drawing.Color.DarkBlue;
            this.buttonDoNotUpgrade.FocusRectangleEnabled = true;
            this.buttonDoNotUpgrade.Image = null;
            this.buttonDoNotUpgrade.ImageBorderColor = System.Drawing.Color.Chocolate;
            this.buttonDoNotUpgrade.ImageBorderEnabled = true;
            this.buttonDoNotUpgrade.ImageDropShadow = true;
            this.buttonDoNotUpgrade.ImageFocused = null;
            this.buttonDoNotUpgrade.ImageInactive = null;
            this.buttonDoNotUpgrade.ImageMouseOver = null;
            this.buttonDoNotUpgrade.ImageNormal = null;
            this.buttonDoNotUpgrade.ImagePressed = null;
            this.buttonDoNotUpgrade.InnerBorderColor = System.Drawing.Color.LightGray;
            this.buttonDoNotUpgrade.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
            this.buttonDoNotUpgrade.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
            this.buttonDoNotUpgrade.Location = new System.Drawing.Point(112, 152);
            this.buttonDoNotUpgrade.Name = "buttonDoNotUpgrade";
            this.buttonDoNotUpgrade.OffsetPressedContent = true;
            this.buttonDoNotUpgrade.Padding = 5;
            this.buttonDoNotUpgrade.Size = new System.Drawing.Size(96, 23);
            this.buttonDoNotUpgrade.StretchImage = false;
            this.buttonDoNotUpgrade.TabIndex = 4;
            this.buttonDoNotUpgrade.Text = "Do Not Upgrade";
            this.buttonDoNotUpgrade.TextDropShadow = false;
            this.buttonDoNotUpgrade.Click += new System.EventHandler(this.buttonDoNotUpgrade_Click);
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
            this.buttonCancel.Location = new System.Drawing.Point(216, 152);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.OffsetPressedContent = true;
            this.buttonCancel.Padding = 5;
            this.buttonCancel.Size = new System.Drawing.Size(96, 23);
            this.buttonCancel.StretchImage = false;
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.TextDropShadow = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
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
            this.buttonHelp.Location = new System.Drawing.Point(320, 152);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.OffsetPressedContent = true;
            this.buttonHelp.Padding = 5;
            this.buttonHelp.Size = new System.Drawing.Size(96, 23);
            this.buttonHelp.StretchImage = false;
            this.buttonHelp.TabIndex = 6;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.TextDropShadow = false;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // labelAvailableVersions
            // 
            this.labelAvailableVersions.BackColor = System.Drawing.Color.Transparent;
            this.labelAvailableVersions.Location = new System.Drawing.Point(126, 112);
            this.labelAvailableVersions.Name = "labelAvailableVersions";
            this.labelAvailableVersions.Size = new System.Drawing.Size(106, 21);
            this.labelAvailableVersions.TabIndex = 7;
            this.labelAvailableVersions.Text = "Available Versions:";
            this.labelAvailableVersions.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // formUpgradeProject
            // 
            this.AcceptButton = this.buttonUpgrade;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(424, 216);
            this.Controls.Add(this.labelAvailableVersions);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonDoNotUpgrade);
            this.Controls.Add(this.buttonUpgrade);
            this.Controls.Add(this.checkBoxPrompt);
            this.Controls.Add(this.comboBoxVersion);
            this.Controls.Add(this.labelMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.GradientStartColor = System.Drawing.Color.LightGray;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "formUpgradeProject";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "UpgradeProject";
            this.Activated += new System.EventHandler(this.formUpgradeProject_Activated);
            this.ResumeLayout(false);

        }
		#endregion
		
        #region Event Handlers

        /// <summary>
        /// Activated fires every time the form regains focus, so the setup is guarded to run once;
        /// running it again would re-add versions to the combo box and shift the buttons further.
        /// </summary>
        private void formUpgradeProject_Activated(object sender, System.EventArgs e)
        {
            // Make sure this only gets executed onces.
            if (m_AlreadyActivated)
                return;
            m_AlreadyActivated = true;

            buttonUpgrade.Text = Helper.GetString(Define.STRINGID_UPGRADENOW);
            buttonDoNotUpgrade.Text = Helper.GetString(Define.STRINGID_DONOTUPGRADE);
            buttonCancel.Text = Helper.GetString(Define.STRINGID_CANCEL);
            buttonHelp.Text = Helper.GetString(Define.STRINGID_HELP);
            labelAvailableVersions.Text = Helper.GetString(Define.STRINGID_AVAILABLEVERSIONS);

            this.Text = Helper.GetString(Define.STRINGID_UPGRADEPROJECT);

            bool PromptFwUpgrade = true;
            
            // A missing key or value both leave the prompt flag at true; the check box shows the
            // inverse, so checked means do not prompt.
            RegistryKey rk = Registry.CurrentUser.OpenSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager", false);
            if (rk != null)
            {
                PromptFwUpgrade = Convert.ToBoolean(rk.GetValue("PromptForUpgrade", true));
                rk.Close();
            }

            if(m_UpgradeProjectType == UpgradeProjectType.UPT_ONLOAD)
            {
                labelMessage.Text = String.Format(Helper.GetString(Define.STRINGID_UPGRADEPROJECTONLOAD), ProjectName);
                checkBoxPrompt.Text = Helper.GetString(Define.STRINGID_DONOTPROMPTFORUPGRADE);
                checkBoxPrompt.Checked = !PromptFwUpgrade;

            }
            else if (m_UpgradeProjectType == UpgradeProjectType.UPT_MANUALLY)
            {
                labelMessage.Text = String.Format(Helper.GetString(Define.STRINGID_UPGRADEPROJECTMANUALLY), ProjectName);
                checkBoxPrompt.Visible = false;
            }
            else if (m_UpgradeProjectType == UpgradeProjectType.UPT_FORCED)
            {
                labelMessage.Text = String.Format(Helper.GetString(Define.STRINGID_UPGRADEPROJECTFORCED), ProjectName, ProjectName);
                checkBoxPrompt.Visible = false;
            }
            
            try
            {  
                // Each subkey name under this machine-wide key is treated as an installed version;
                // only names Helper.CompareVersions ranks above Version are listed, and the
                // highest becomes the default selection.
                rk = Registry.LocalMachine.OpenSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager\\System", false);
                if (rk != null)
                {
                    string newestVersion = "";
                    foreach (string str in rk.GetSubKeyNames())
                    {
                        if (Helper.CompareVersions(str, Version) > 0)
                        {
                            comboBoxVersion.Items.Add(str);
                            if (Helper.CompareVersions(str, newestVersion) > 0)
                                newestVersion = str;
                        }
                    }
                    comboBoxVersion.SelectedIndex = comboBoxVersion.Items.IndexOf(newestVersion);
                    // With no newer versions the list is empty, IndexOf returns -1, and setting
                    // index 0 throws, which the catch below logs, leaving nothing selected;
                    // buttonUpgrade_Click returns early in that case.
                    if (comboBoxVersion.SelectedIndex < 0) comboBoxVersion.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Helper.LogException(ex, TraceLevel.Error, "Unable to obtain firmware files");
            }

            if (m_UpgradeProjectType != UpgradeProjectType.UPT_ONLOAD)
            {
                // Without Do Not Upgrade, the three remaining buttons each shift right by half a
                // button width to spread over the gap. With width 96, Upgrade moves from 8 to 56,
                // Cancel takes 112+48=160 and Help takes 216+48=264. Help is moved before Cancel
                // because it reads Cancel's old position.
                buttonHelp.Left = buttonCancel.Width / 2 + buttonCancel.Left;
                buttonCancel.Left = buttonDoNotUpgrade.Width / 2 + buttonDoNotUpgrade.Left;
                buttonUpgrade.Left = buttonUpgrade.Width / 2 + buttonUpgrade.Left;
                buttonDoNotUpgrade.Visible = false;
            }

            try
            {
                using (Graphics g = labelMessage.CreateGraphics())
                {
                    // Sets the label to the height of its text wrapped at the label's width, so
                    // the rows below start right under the message.
                    labelMessage.Height = g.MeasureString(labelMessage.Text, labelMessage.Font, labelMessage.Width).ToSize().Height;
                }
            }
            catch (Exception ex)
            {
                Helper.LogException(ex, TraceLevel.Error, "Unable to resize message");
            }

            labelAvailableVersions.Top = labelMessage.Bottom + TEXT_SPACING;
            comboBoxVersion.Top = labelMessage.Bottom + TEXT_SPACING;

            if (m_UpgradeProjectType == UpgradeProjectType.UPT_ONLOAD)
            {
                buttonUpgrade.Top = labelAvailableVersions.Bottom + TEXT_SPACING;
                buttonDoNotUpgrade.Top = labelAvailableVersions.Bottom + TEXT_SPACING;
                buttonCancel.Top = labelAvailableVersions.Bottom + TEXT_SPACING;
                buttonHelp.Top = labelAvailableVersions.Bottom + TEXT_SPACING; ;

                checkBoxPrompt.Top = buttonUpgrade.Bottom + TEXT_SPACING;
                // The dialog height ends 5 pixels below the check box; the other types end
                // TEXT_SPACING below the buttons.
                ClientSize = new Size(Width, checkBoxPrompt.Bottom + 5);
            }
            else
            {
                buttonUpgrade.Top = labelAvailableVersions.Bottom + TEXT_SPACING;
                buttonCancel.Top = labelAvailableVersions.Bottom + TEXT_SPACING;
                buttonHelp.Top = labelAvailableVersions.Bottom + TEXT_SPACING; ;
                ClientSize = new Size(Width, buttonUpgrade.Bottom + TEXT_SPACING);
            }
        }

		private void buttonUpgrade_Click(object sender, System.EventArgs e)
        {
            // Nothing to upgrade to when no newer version was found.
            if (comboBoxVersion.SelectedItem == null)
                return;
            Version = comboBoxVersion.SelectedItem.ToString();
            Upgrade = true;
            OkClose();
        }

		private void buttonDoNotUpgrade_Click(object sender, System.EventArgs e)
		{
			Upgrade = false;
            OkClose();
		}

        private void OkClose()
        {
            // The key is opened writable and created if absent. The prompt flag is stored only for
            // UPT_ONLOAD, where the check box is visible, as the inverse of its state so that it
            // reads back checked next time.
            RegistryKey rk = Registry.CurrentUser.OpenSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager", true);
            if (rk == null) rk = Registry.CurrentUser.CreateSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager");
            if(m_UpgradeProjectType == UpgradeProjectType.UPT_ONLOAD)
                rk.SetValue("PromptForUpgrade", !checkBoxPrompt.Checked);
            rk.Close();

            DialogResult = DialogResult.OK;
            Close();
        }

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
            // On a modal dialog, setting DialogResult closes it; Upgrade and Version are left
            // unchanged, so only an OK result carries a choice.
            DialogResult = DialogResult.Cancel;
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
            try
            {
                // Any exception while opening the help file is replaced by a localized notice.
                System.Windows.Forms.Help.ShowHelp(this, "Help\\Manager\\cs\\upgradeproject.html");
            }
            catch
            {
                MessageBox.Show(this, Helper.GetString(Define.STRINGID_HELPDNE), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
		}
        #endregion
    }
}
