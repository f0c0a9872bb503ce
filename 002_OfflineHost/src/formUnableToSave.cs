/*
 * A dialog shown when a project cannot be saved, offering to write a backup, retry, cancel or open
 * help. The caller sets ProjectPath and BackupPath first. On first activation the dialog fills its
 * button texts and message from localized strings, with both paths inserted. The user's choice is
 * returned through DialogResult: OK for the backup, Retry, or Cancel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace OfflineHost
{
	/// <summary>
	/// Summary description for formUnableToSave.
	/// </summary>
	public class formUnableToSave : OfflineHost.GradientFormEx
	{
		private OfflineHost.BitmapButton buttonWriteBackup;
		private OfflineHost.BitmapButton buttonRetry;
		private OfflineHost.BitmapButton buttonCancel;
		private OfflineHost.BitmapButton buttonHelp;
		private System.Windows.Forms.Label labelMessage;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set on first activation so the localized text is built only once, even though Activated
		/// fires each time the dialog regains focus.
		/// </summary>
		private bool m_AlreadyActivated;
		/// <summary>
		/// Must be set before the dialog is first activated; later changes are not shown because
		/// the message is built only once.
		/// </summary>
		public string ProjectPath;
		public string BackupPath;

		public formUnableToSave()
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
				if( components != null )
					components.Dispose();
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
			this.buttonWriteBackup = new OfflineHost.BitmapButton();
			this.buttonRetry = new OfflineHost.BitmapButton();
			this.buttonCancel = new OfflineHost.BitmapButton();
			this.buttonHelp = new OfflineHost.BitmapButton();
			this.labelMessage = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonWriteBackup
			// 
			this.buttonWriteBackup.BorderColor = System.Drawing.Color.DarkBlue;
			this.buttonWriteBackup.FocusRectangleEnabled = true;
			this.buttonWriteBackup.Image = null;
			this.buttonWriteBackup.ImageBorderColor = System.Drawing.Color.Chocolate;
			this.buttonWriteBackup.ImageBorderEnabled = true;
			this.buttonWriteBackup.ImageDropShadow = true;
			this.buttonWriteBackup.ImageFocused = null;
			this.buttonWriteBackup.ImageInactive = null;
			this.buttonWriteBackup.ImageMouseOver = null;
			this.buttonWriteBackup.ImageNormal = null;
			this.buttonWriteBackup.ImagePressed = null;
			this.buttonWriteBackup.InnerBorderColor = System.Drawing.Color.LightGray;
			this.buttonWriteBackup.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
			this.buttonWriteBackup.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
			this.buttonWriteBackup.Location = new System.Drawing.Point(8, 216);
			this.buttonWriteBackup.Name = "buttonWriteBackup";
			this.buttonWriteBackup.OffsetPressedContent = true;
			this.buttonWriteBackup.Padding = 5;
			this.buttonWriteBackup.Size = new System.Drawing.Size(80, 23);
			this.buttonWriteBackup.StretchImage = false;
			this.buttonWriteBackup.TabIndex = 0;
			this.buttonWriteBackup.Text = "Write Backup";
			this.buttonWriteBackup.TextDropShadow = false;
			this.buttonWriteBackup.Click += new System.EventHandler(this.buttonWriteBackup_Click);
			// 
			// buttonRetry
			// 
			this.buttonRetry.BorderColor = System.Drawing.Color.DarkBlue;
			this.buttonRetry.FocusRectangleEnabled = true;
			this.buttonRetry.Image = null;
			this.buttonRetry.ImageBorderColor = System.Drawing.Color.Chocolate;
			this.buttonRetry.ImageBorderEnabled = true;
			this.buttonRetry.ImageDropShadow = true;
			this.buttonRetry.ImageFocused = null;
			this.buttonRetry.ImageInactive = null;
			this.buttonRetry.ImageMouseOver = null;
			this.buttonRetry.ImageNormal = null;
			this.buttonRetry.ImagePressed = null;
			this.buttonRetry.InnerBorderColor = System.Drawing.Color.LightGray;
			this.buttonRetry.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
			this.buttonRetry.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
			this.buttonRetry.Location = new System.Drawing.Point(98, 216);
			this.buttonRetry.Name = "buttonRetry";
			this.buttonRetry.OffsetPressedContent = true;
			this.buttonRetry.Padding = 5;
			this.buttonRetry.Size = new System.Drawing.Size(80, 23);
			this.buttonRetry.StretchImage = false;
			this.buttonRetry.TabIndex = 1;
			this.buttonRetry.Text = "Retry";
			this.buttonRetry.TextDropShadow = false;
			this.buttonRetry.Click += new System.EventHandler(this.buttonRetry_Click);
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
			this.buttonCancel.Location = new System.Drawing.Point(188, 216);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.OffsetPressedContent = true;
			this.buttonCancel.Padding = 5;
			this.buttonCancel.Size = new System.Drawing.Size(80, 23);
			this.buttonCancel.StretchImage = false;
			this.buttonCancel.TabIndex = 2;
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
			this.buttonHelp.Location = new System.Drawing.Point(278, 216);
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
			// labelMessage
			// 
			this.labelMessage.BackColor = System.Drawing.Color.Transparent;
			this.labelMessage.Location = new System.Drawing.Point(8, 8);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new System.Drawing.Size(352, 200);
			this.labelMessage.TabIndex = 4;
			this.labelMessage.Text = "message";
			// 
			// formUnableToSave
			// 
			this.AcceptButton = this.buttonWriteBackup;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(370, 245);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonRetry);
			this.Controls.Add(this.buttonWriteBackup);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.GradientStartColor = System.Drawing.Color.LightGray;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "formUnableToSave";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "UnableToSave";
			this.Activated += new System.EventHandler(this.formUnableToSave_Activated);
			this.ResumeLayout(false);

		}
		#endregion

		private void formUnableToSave_Activated(object sender, System.EventArgs e)
		{
			if (m_AlreadyActivated) 
				return;
			m_AlreadyActivated = true;

			this.buttonWriteBackup.Text = Helper.GetString(Define.STRINGID_WRITEBACKUP);
			this.buttonRetry.Text = Helper.GetString(Define.STRINGID_RETRY);
			this.buttonCancel.Text = Helper.GetString(Define.STRINGID_CANCEL);
			this.buttonHelp.Text = Helper.GetString(Define.STRINGID_HELP);

			string Format = Helper.GetString(Define.STRINGID_UNABLETOSAVEMESSAGE1);
			Format += "\n";
			Format += Helper.GetString(Define.STRINGID_UNABLETOSAVEMESSAGE2);
			// {0} and {1} are filled in by String.Format below, so String.Format also treats any
			// brace inside the localized strings as a format item.
			Format += "\n\n\t{0}\n\n";
			Format += Helper.GetString(Define.STRINGID_UNABLETOSAVEMESSAGE3);
			Format += "\n";
			Format += Helper.GetString(Define.STRINGID_UNABLETOSAVEMESSAGE4);
			Format += "\n";
			Format += Helper.GetString(Define.STRINGID_UNABLETOSAVEMESSAGE5);
			Format += "\n\n\t{1}\n\n";
			Format += Helper.GetString(Define.STRINGID_UNABLETOSAVEMESSAGE6);
			
			this.labelMessage.Text = String.Format(Format, ProjectPath, BackupPath);
			this.Text = Helper.GetString(Define.STRINGID_UNABLETOSAVE);
			}

		private void buttonWriteBackup_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonRetry_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Retry;
			Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// There is no Close call here; when the form is shown with ShowDialog, setting
			// DialogResult ends the dialog.
			this.DialogResult = DialogResult.Cancel;
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Any exception from opening the help file is caught and reported to the user as a
				// localized warning instead.
				Help.ShowHelp(this, @"Help\Manager\cs\unabletosave.html");
			}
			catch
			{
				MessageBox.Show(this,Helper.GetString(Define.STRINGID_HELPDNE),"Interact Xpress Manager",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
		}
	}
}
