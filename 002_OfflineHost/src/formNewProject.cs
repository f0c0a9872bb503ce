/*
 * Modal dialog that asks for a new project name, checks it and returns it through public fields.
 * The caller sets ProjectName as the starting text and ProjectPath as the folder to check for
 * clashes before showing the form. The first activation loads localized texts and fills the text
 * box. OK validates the name and, on success, stores it and closes with DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace OfflineHost
{
	public class formNewProject : GradientFormEx
	{
		private System.Windows.Forms.Label labelMessage;
		private System.Windows.Forms.TextBox textBoxProjectName;
		private OfflineHost.BitmapButton buttonOK;
		private OfflineHost.BitmapButton buttonCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Activated fires each time the form regains focus, so this flag makes the setup run only
		/// once and keeps it from overwriting what the user typed.
		/// </summary>
		bool m_AlreadyActivated = false;

		public string ProjectName;
		/// <summary>
		/// If this is empty, Path.Combine returns just the file name, so the existence check uses
		/// the current directory.
		/// </summary>
		public string ProjectPath;

		public formNewProject()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ProjectName = String.Empty;
			ProjectPath = String.Empty;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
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
			this.labelMessage = new System.Windows.Forms.Label();
			this.textBoxProjectName = new System.Windows.Forms.TextBox();
			this.buttonOK = new OfflineHost.BitmapButton();
			this.buttonCancel = new OfflineHost.BitmapButton();
			this.SuspendLayout();
			// 
			// labelMessage
			// 
			this.labelMessage.BackColor = System.Drawing.Color.Transparent;
			this.labelMessage.Location = new System.Drawing.Point(8, 8);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new System.Drawing.Size(352, 16);
			this.labelMessage.TabIndex = 0;
			this.labelMessage.Text = "message";
			// 
			// textBoxProjectName
			// 
			this.textBoxProjectName.Location = new System.Drawing.Point(8, 32);
			this.textBoxProjectName.Name = "textBoxProjectName";
			this.textBoxProjectName.Size = new System.Drawing.Size(352, 20);
			this.textBoxProjectName.TabIndex = 1;
			this.textBoxProjectName.Text = "project name";
			this.textBoxProjectName.TextChanged += new System.EventHandler(this.textBoxProjectName_TextChanged);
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
			this.buttonOK.Location = new System.Drawing.Point(96, 64);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.OffsetPressedContent = true;
			this.buttonOK.Padding = 5;
			this.buttonOK.Size = new System.Drawing.Size(80, 23);
			this.buttonOK.StretchImage = false;
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.TextDropShadow = false;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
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
			this.buttonCancel.Location = new System.Drawing.Point(192, 64);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.OffsetPressedContent = true;
			this.buttonCancel.Padding = 5;
			this.buttonCancel.Size = new System.Drawing.Size(80, 23);
			this.buttonCancel.StretchImage = false;
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.TextDropShadow = false;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// formNewProject
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(368, 93);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.textBoxProjectName);
			this.Controls.Add(this.labelMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.GradientStartColor = System.Drawing.Color.LightGray;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "formNewProject";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "title";
			this.Activated += new System.EventHandler(this.formNewProject_Activated);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Runs the checks in order and stops at the first failure, showing a message and returning
		/// false. For example, "a:b" passes the length check but fails the character check.
		/// </summary>
		private bool ValidateProjectName(string ProjectName)
		{
			if(ProjectName.Length <= 0)
			{
				MessageBox.Show(Helper.GetString(Define.STRINGID_PROJECTNAMEEMPTY), "Interact Xpress Manager" , MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			if(ProjectName.Length > Define.PROJECT_MAX_LENGTH)
			{
				MessageBox.Show(string.Format(Helper.GetString(Define.STRINGID_PROJECTNAMETOOLONG), Define.PROJECT_MAX_LENGTH), "Interact Xpress Manager" , MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			
			if(ProjectName.IndexOfAny(new char[] {'/', '\\', ':', '*', '?', '<', '>', '|', '"'}) >= 0)
			{
				MessageBox.Show(string.Format(Helper.GetString(Define.STRINGID_PROJECTNAMEINVALIDCHAR), "/\\:*?<>|\""), "Interact Xpress Manager" , MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			// Here ProjectName is the parameter, which shadows the field, while ProjectPath is the
			// field.
			if(File.Exists(Path.Combine(ProjectPath, ProjectName + ".lrp"))) 
			{
				MessageBox.Show(Helper.GetString(Define.STRINGID_PROJECTNAMEEXISTS), "Interact Xpress Manager" , MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			return true;
		}

		private void formNewProject_Activated(object sender, System.EventArgs e)
		{
			if(m_AlreadyActivated)
				return;

			m_AlreadyActivated = true;

			buttonOK.Text = Helper.GetString(Define.STRINGID_OK);
			buttonCancel.Text = Helper.GetString(Define.STRINGID_CANCEL);

			labelMessage.Text = Helper.GetString(Define.STRINGID_NEWPROJECTMESSAGE);
			this.Text = Helper.GetString(Define.STRINGID_NEWPROJECT);
			textBoxProjectName.Text = ProjectName;
		}
		
		private void textBoxProjectName_TextChanged(object sender, System.EventArgs e)
		{
			// Keeps OK disabled while the box is empty.
			buttonOK.Enabled = (textBoxProjectName.Text.Length > 0);
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			if(ValidateProjectName(textBoxProjectName.Text))
			{
				// The field is overwritten only after the name passes validation, so after Cancel
				// it keeps the caller's value.
				ProjectName = textBoxProjectName.Text;
				this.DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}
	}
}
