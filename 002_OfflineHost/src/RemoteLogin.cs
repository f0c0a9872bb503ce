/*
 * A modal dialog that asks for a username and password. The caller sets Username and Password
 * before showing it, and on the first activation they fill the text boxes while the labels get
 * translated text. OK copies the boxes back into those fields and closes with DialogResult.OK, and
 * OK is enabled only while the username box is not empty. RemoteLoginResult is a plain holder for
 * a dialog result and the two strings.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace OfflineHost
{
    /// <summary>
    /// Summary description for RemoteLogin.
    /// </summary>
    public class formRemoteLogin : GradientFormEx
    {
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Label labelUsername;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.TextBox textBoxUsername;
        private System.Windows.Forms.TextBox textBoxPassword;
        private BitmapButton buttonHelp;
        private BitmapButton buttonCancel;
        private BitmapButton buttonOK;

        /// <summary>
        /// Activated fires each time the form regains focus, and this flag limits the setup to the
        /// first activation so that later ones do not overwrite what the user typed.
        /// </summary>
        private bool m_AlreadyActivated = false;

        /// <summary>
        /// Username and Password are both input (prefill) and output; only the OK handler writes
        /// them, so after Cancel they still hold the caller's values.
        /// </summary>
        public string Username;
        public string Password;

        public formRemoteLogin()
        {
            InitializeComponent();

            Username = String.Empty;
            Password = String.Empty;
        }

        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelUsername = new System.Windows.Forms.Label();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textBoxUsername = new System.Windows.Forms.TextBox();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.buttonHelp = new OfflineHost.BitmapButton();
            this.buttonCancel = new OfflineHost.BitmapButton();
            this.buttonOK = new OfflineHost.BitmapButton();
            this.SuspendLayout();
            //
            // labelUsername
            //
            this.labelUsername.BackColor = System.Drawing.Color.Transparent;
            this.labelUsername.Location = new System.Drawing.Point(8, 8);
            this.labelUsername.Name = "labelUsername";
            this.labelUsername.TabIndex = 0;
            this.labelUsername.Text = "Username:";
            //
            // labelPassword
            //
            this.labelPassword.BackColor = System.Drawing.Color.Transparent;
            this.labelPassword.Location = new System.Drawing.Point(8, 40);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.TabIndex = 1;
            this.labelPassword.Text = "Password:";
            //
            // textBoxUsername
            //
            this.textBoxUsername.Location = new System.Drawing.Point(120, 8);
            this.textBoxUsername.Name = "textBoxUsername";
            this.textBoxUsername.Size = new System.Drawing.Size(144, 20);
            this.textBoxUsername.TabIndex = 2;
            this.textBoxUsername.Text = "";
            this.textBoxUsername.TextChanged += new System.EventHandler(this.textBoxUsername_TextChanged);
            //
            // textBoxPassword
            //
            this.textBoxPassword.Location = new System.Drawing.Point(120, 40);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new System.Drawing.Size(144, 20);
            this.textBoxPassword.TabIndex = 3;
            this.textBoxPassword.Text = "";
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
            this.buttonHelp.Location = new System.Drawing.Point(184, 72);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.OffsetPressedContent = true;
            this.buttonHelp.Padding = 5;
            this.buttonHelp.Size = new System.Drawing.Size(80, 23);
            this.buttonHelp.StretchImage = false;
            this.buttonHelp.TabIndex = 20;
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
            this.buttonCancel.Location = new System.Drawing.Point(96, 72);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.OffsetPressedContent = true;
            this.buttonCancel.Padding = 5;
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.StretchImage = false;
            this.buttonCancel.TabIndex = 19;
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
            this.buttonOK.Location = new System.Drawing.Point(8, 72);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.OffsetPressedContent = true;
            this.buttonOK.Padding = 5;
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.StretchImage = false;
            this.buttonOK.TabIndex = 18;
            this.buttonOK.Text = "OK";
            this.buttonOK.TextDropShadow = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            //
            // formRemoteLogin
            //
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(274, 101);
            this.Controls.Add(buttonHelp);
            this.Controls.Add(buttonCancel);
            this.Controls.Add(buttonOK);
            this.Controls.Add(textBoxPassword);
            this.Controls.Add(textBoxUsername);
            this.Controls.Add(labelPassword);
            this.Controls.Add(labelUsername);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.GradientStartColor = System.Drawing.Color.LightGray;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "formRemoteLogin";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "RemoteLogin";
            this.Activated += new System.EventHandler(this.RemoteLogin_Activated);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Initializes the RemoteLogin screen.
        /// </summary>
        private void RemoteLogin_Activated(object sender, System.EventArgs e)
        {
            // Ensure that this processing also occurs only once
            if (m_AlreadyActivated)
            {
                return;
            }
            m_AlreadyActivated = true;

            // These controls don't autoresize after being translated
            buttonOK.Text = Helper.GetString(Define.STRINGID_OK);
            buttonCancel.Text = Helper.GetString(Define.STRINGID_CANCEL);
            buttonHelp.Text = Helper.GetString(Define.STRINGID_HELP);

            // Translate screen labels
            labelUsername.Text = Helper.GetString(Define.STRINGID_USERNAME);
            labelPassword.Text = Helper.GetString(Define.STRINGID_PASSWORD);

            // Translate screen
            this.Text = Helper.GetString(Define.STRINGID_REMOTELOGIN);

            // Setting the text fires TextChanged, but not when an empty Username meets an already
            // empty box, so the EnableControls call below is still needed to disable OK in that
            // case.
            textBoxUsername.Text = Username;
            textBoxPassword.Text = Password;

            EnableControls();
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            Username = textBoxUsername.Text;
            Password = textBoxPassword.Text;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // Setting the form's DialogResult closes a modal dialog, which is why no Close call
            // follows here.
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Only the username is required; an empty password still enables OK.
        /// </summary>
        private void EnableControls()
        {
            // Enable OK-Button
            buttonOK.Enabled = (textBoxUsername.Text.Length > 0);
        }

        private void textBoxUsername_TextChanged(object sender, System.EventArgs e)
        {
            EnableControls();
        }

        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            try
            {
                Help.ShowHelp(this, @"Help\Manager\cs\remotelogin.html");  
            }		
            catch
            {
                // Any failure to open the help page shows a translated message instead of an
                // exception.
                MessageBox.Show(this, Helper.GetString(Define.STRINGID_HELPDNE), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation); 	
            }  		
        }
    }

    /// <summary>
    /// Plain data holder with no behaviour; nothing in this file fills it.
    /// </summary>
    public class RemoteLoginResult
    {
        public DialogResult dialogResult;
        public string username;
        public string password;

        public RemoteLoginResult()
        {
        }
    }
}
