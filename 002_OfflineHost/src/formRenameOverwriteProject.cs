/*
 * Asks the user what to do when ProjectPath already exists, offering overwrite, rename or cancel.
 * The caller sets ProjectPath before showing the dialog, and the first Activated event fills in
 * the localized texts and a message built from that path. Overwrite closes with OK and leaves the
 * path unchanged. Rename opens formRenameProject seeded with an automatic name and, only if that
 * dialog returns OK, closes with OK and puts the new path in ProjectPath.
 */
namespace OfflineHost
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using ICSharpCode.SharpZipLib.Zip;

	public class formRenameOverwriteProject : GradientFormEx
	{
		private BitmapButton buttonHelp;
		private BitmapButton buttonCancel;
		private BitmapButton buttonOverwrite;
		private BitmapButton buttonRename;
		private System.Windows.Forms.Label labelMessage;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Makes the Activated handler run its setup only once, because Activated fires each time
		/// the dialog regains focus, such as after the rename dialog closes.
		/// </summary>
		private bool	m_AlreadyActivated = false;

		// Public
		public string ProjectPath;

		public formRenameOverwriteProject() : base()
		{
			InitializeComponent();

			ProjectPath = string.Empty;
		}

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
		private void InitializeComponent()
		{
			this.buttonHelp = new BitmapButton();
			this.buttonCancel = new BitmapButton();
			this.buttonOverwrite = new BitmapButton();
			this.buttonRename = new BitmapButton();
			this.labelMessage = new System.Windows.Forms.Label();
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
			this.buttonHelp.Location = new System.Drawing.Point(272, 72);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.OffsetPressedContent = true;
			this.buttonHelp.Padding = 5;
			this.buttonHelp.Size = new System.Drawing.Size(80, 23);
			this.buttonHelp.StretchImage = false;
			this.buttonHelp.TabIndex = 33;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.TextDropShadow = false;
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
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
			this.buttonCancel.Location = new System.Drawing.Point(184, 72);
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
			// buttonOverwrite
			// 
			this.buttonOverwrite.BorderColor = System.Drawing.Color.DarkBlue;
			this.buttonOverwrite.FocusRectangleEnabled = true;
			this.buttonOverwrite.Image = null;
			this.buttonOverwrite.ImageBorderColor = System.Drawing.Color.Chocolate;
			this.buttonOverwrite.ImageBorderEnabled = true;
			this.buttonOverwrite.ImageDropShadow = true;
			this.buttonOverwrite.ImageFocused = null;
			this.buttonOverwrite.ImageInactive = null;
			this.buttonOverwrite.ImageMouseOver = null;
			this.buttonOverwrite.ImageNormal = null;
			this.buttonOverwrite.ImagePressed = null;
			this.buttonOverwrite.InnerBorderColor = System.Drawing.Color.LightGray;
			this.buttonOverwrite.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
			this.buttonOverwrite.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
			this.buttonOverwrite.Location = new System.Drawing.Point(8, 72);
			this.buttonOverwrite.Name = "buttonOverwrite";
			this.buttonOverwrite.OffsetPressedContent = true;
			this.buttonOverwrite.Padding = 5;
			this.buttonOverwrite.Size = new System.Drawing.Size(80, 23);
			this.buttonOverwrite.StretchImage = false;
			this.buttonOverwrite.TabIndex = 31;
			this.buttonOverwrite.Text = "Overwrite";
			this.buttonOverwrite.TextDropShadow = false;
			this.buttonOverwrite.Click += new System.EventHandler(this.buttonOverwrite_Click);
			// 
			// buttonRename
			// 
			this.buttonRename.BorderColor = System.Drawing.Color.DarkBlue;
			this.buttonRename.FocusRectangleEnabled = true;
			this.buttonRename.Image = null;
			this.buttonRename.ImageBorderColor = System.Drawing.Color.Chocolate;
			this.buttonRename.ImageBorderEnabled = true;
			this.buttonRename.ImageDropShadow = true;
			this.buttonRename.ImageFocused = null;
			this.buttonRename.ImageInactive = null;
			this.buttonRename.ImageMouseOver = null;
			this.buttonRename.ImageNormal = null;
			this.buttonRename.ImagePressed = null;
			this.buttonRename.InnerBorderColor = System.Drawing.Color.LightGray;
			this.buttonRename.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
			this.buttonRename.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
			this.buttonRename.Location = new System.Drawing.Point(96, 72);
			this.buttonRename.Name = "buttonRename";
			this.buttonRename.OffsetPressedContent = true;
			this.buttonRename.Padding = 5;
			this.buttonRename.Size = new System.Drawing.Size(80, 23);
			this.buttonRename.StretchImage = false;
			this.buttonRename.TabIndex = 34;
			this.buttonRename.Text = "Rename";
			this.buttonRename.TextDropShadow = false;
			this.buttonRename.Click += new System.EventHandler(this.buttonRename_Click);
			// 
			// labelMessage
			// 
			this.labelMessage.BackColor = System.Drawing.Color.Transparent;
			this.labelMessage.Location = new System.Drawing.Point(8, 8);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new System.Drawing.Size(344, 56);
			this.labelMessage.TabIndex = 35;
			this.labelMessage.Text = "message";
			// 
			// formRenameOverwriteProject
			// 
			this.AcceptButton = this.buttonOverwrite;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(362, 103);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.buttonRename);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOverwrite);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.GradientStartColor = System.Drawing.Color.LightGray;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "formRenameOverwriteProject";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "RenameOverwriteProject";
			this.Activated += new System.EventHandler(this.formRenameOverwriteProject_Activated);
			this.ResumeLayout(false);

		}
		#endregion

		private void formRenameOverwriteProject_Activated(object sender, System.EventArgs e)
		{
			if( m_AlreadyActivated )
				return;

			m_AlreadyActivated = true;

			buttonOverwrite.Text	= Helper.GetString(Define.STRINGID_OVERWRITE);
			buttonRename.Text		= Helper.GetString(Define.STRINGID_RENAME);
			buttonCancel.Text		= Helper.GetString(Define.STRINGID_CANCEL);
			buttonHelp.Text			= Helper.GetString(Define.STRINGID_HELP);

			// The localized message is a format string filled with ProjectPath, so ProjectPath
			// must be set before the dialog is first activated.
			labelMessage.Text		= string.Format( Helper.GetString(Define.STRINGID_ALREADYEXISTSMESSAGE), ProjectPath );

			this.Text				= Helper.GetString(Define.STRINGID_ALREADYEXISTS);
		}

		private void buttonOverwrite_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			this.Close();
		}

		private void buttonRename_Click(object sender, System.EventArgs e)
		{
			formRenameProject frm = new formRenameProject();
			frm.ProjectPath = Helper.GetProjectAutoname( this.ProjectPath );
			// If the rename dialog is cancelled, this dialog stays open with ProjectPath
			// untouched, so the user can still overwrite or cancel.
			if( frm.ShowDialog() == DialogResult.OK )
			{
				// Return the information to the caller
				DialogResult = DialogResult.OK;
				ProjectPath = frm.ProjectPath;

				// And we're done
				this.Close();
			}
			frm.Dispose();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			try
			{
				Help.ShowHelp(this, @"Help\Manager\cs\projectalreadyexists.html" );
			}
			catch
			{
				MessageBox.Show( this, 
								Helper.GetString(Define.STRINGID_HELPDNE), 
								"Interact Xpress Manager", 
								MessageBoxButtons.OK, 
								MessageBoxIcon.Warning );
			}
		}
	}

	public class RenameOverwriteProjectResult
	{
		public Types.TriState	dialogResult;
		public string			projectPath;
	}
}
