/*
 * Dialog that asks for a new project name. The caller sets ProjectPath before showing it, and on
 * first activation the texts are localized and the box is filled with the current file name. OK
 * validates the name against the project's folder, rewrites ProjectPath to that folder plus the
 * name and ".lrp", and closes with DialogResult.OK, after which the caller reads ProjectPath.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace OfflineHost
{
	public class formRenameProject : GradientFormEx
	{
		/*************************************************************************/
		private BitmapButton buttonHelp;
		private BitmapButton buttonCancel;
		private BitmapButton buttonOK;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TextBox textBoxProjectNameValue;
		private System.Windows.Forms.Label labelProjectNameName;

		/// <summary>
		/// Activated fires each time the form regains focus, so this flag keeps the setup from
		/// running again and overwriting what the user typed.
		/// </summary>
		private bool m_AlreadyActivated;

		public string ProjectPath;

		/*************************************************************************/
		public formRenameProject()
		{
			InitializeComponent();

			this.ProjectPath = string.Empty;
		}

		/*************************************************************************/
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.buttonHelp = new BitmapButton();
			this.buttonCancel = new BitmapButton();
			this.buttonOK = new BitmapButton();
			this.textBoxProjectNameValue = new System.Windows.Forms.TextBox();
			this.labelProjectNameName = new System.Windows.Forms.Label();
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
			this.buttonHelp.Location = new System.Drawing.Point(184, 40);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.OffsetPressedContent = true;
			this.buttonHelp.Padding = 5;
			this.buttonHelp.Size = new System.Drawing.Size(80, 23);
			this.buttonHelp.StretchImage = false;
			this.buttonHelp.TabIndex = 30;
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
			this.buttonCancel.Location = new System.Drawing.Point(96, 40);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.OffsetPressedContent = true;
			this.buttonCancel.Padding = 5;
			this.buttonCancel.Size = new System.Drawing.Size(80, 23);
			this.buttonCancel.StretchImage = false;
			this.buttonCancel.TabIndex = 29;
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
			this.buttonOK.Location = new System.Drawing.Point(8, 40);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.OffsetPressedContent = true;
			this.buttonOK.Padding = 5;
			this.buttonOK.Size = new System.Drawing.Size(80, 23);
			this.buttonOK.StretchImage = false;
			this.buttonOK.TabIndex = 28;
			this.buttonOK.Text = "OK";
			this.buttonOK.TextDropShadow = false;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// textBoxProjectNameValue
			// 
			this.textBoxProjectNameValue.Location = new System.Drawing.Point(128, 8);
			this.textBoxProjectNameValue.Name = "textBoxProjectNameValue";
			this.textBoxProjectNameValue.Size = new System.Drawing.Size(136, 20);
			this.textBoxProjectNameValue.TabIndex = 31;
			this.textBoxProjectNameValue.Text = "";
			// 
			// labelProjectNameName
			// 
			this.labelProjectNameName.BackColor = System.Drawing.Color.Transparent;
			this.labelProjectNameName.Location = new System.Drawing.Point(8, 8);
			this.labelProjectNameName.Name = "labelProjectNameName";
			this.labelProjectNameName.Size = new System.Drawing.Size(112, 23);
			this.labelProjectNameName.TabIndex = 32;
			this.labelProjectNameName.Text = "New Project Name:";
			// 
			// formRenameProject
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(274, 71);
			this.Controls.Add(this.labelProjectNameName);
			this.Controls.Add(this.textBoxProjectNameValue);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.GradientStartColor = System.Drawing.Color.LightGray;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "formRenameProject";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "RenameProject";
			this.Activated += new System.EventHandler(this.formRenameProject_Activated);
			this.ResumeLayout(false);
		}
		#endregion

		/*************************************************************************/
		private void formRenameProject_Activated(object sender, System.EventArgs e)
		{
			if (this.m_AlreadyActivated)
			{
				return;
			}

			this.m_AlreadyActivated = true;

			this.buttonOK.Text = Helper.GetString(Define.STRINGID_OK);
			this.buttonCancel.Text = Helper.GetString(Define.STRINGID_CANCEL);
			this.buttonHelp.Text = Helper.GetString(Define.STRINGID_HELP);
			this.labelProjectNameName.Text = Helper.GetString(Define.STRINGID_NEWPROJECTNAME);
			this.Text = Helper.GetString(Define.STRINGID_RENAMEPROJECT);

			// For ProjectPath "Projects\Line1.lrp" the box shows "Line1".
			this.textBoxProjectNameValue.Text = Path.GetFileNameWithoutExtension(this.ProjectPath);
		}

		/*************************************************************************/
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			string folder = Path.GetDirectoryName(this.ProjectPath);

			if (Helper.ValidateProjectName(this.textBoxProjectNameValue.Text, folder))
			{
				// Typing "Line2" then gives "Projects\Line2.lrp". If validation fails, the dialog
				// stays open and ProjectPath is unchanged.
				this.ProjectPath = Path.Combine(Path.GetDirectoryName(this.ProjectPath), this.textBoxProjectNameValue.Text + ".lrp");
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		/*************************************************************************/
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult on a modal dialog closes it.
			this.DialogResult = DialogResult.Cancel;
		}

		/*************************************************************************/
		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
				Help.ShowHelp(this, "Help\\Manager\\cs\\renameproject.html");
			}
			catch
			{
				// Any exception from showing help is reported with this message instead.
				MessageBox.Show(this, Helper.GetString(Define.STRINGID_HELPDNE), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}
	}
}
