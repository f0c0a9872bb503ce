/*
 * Lets the user choose a remote machine, a firmware file for it and the credentials to connect
 * with, then returns them through public fields. The caller fills RemoteMachineList with
 * ListViewItems whose Tag is a RemoteMachineInfo, and may preset SelectedRemoteMachine and the
 * credentials. Choosing a machine runs SelectedMachineChanged, which lists that machine's firmware
 * files and loads its stored credentials. Every input change runs EnableControls to decide whether
 * Send is allowed. Send copies the credentials back, while the machine index, file name and
 * version fields are updated as the selections change.
 */
namespace OfflineHost
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.IO;

	public class formSendFirmware : GradientFormEx
	{
		private System.Windows.Forms.CheckBox checkBoxRemoteStartupUser;
		private System.Windows.Forms.ComboBox comboBoxRemoteMachineList;
		private BitmapButton buttonHelp;
		private BitmapButton buttonCancel;
		private BitmapButton buttonOK;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.TextBox textBoxUsername;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.Label labelUsername;
		private System.Windows.Forms.Label labelSystemName;
		private System.Windows.Forms.Label labelSendSystem;
		private System.Windows.Forms.ComboBox comboBoxSystemFileList;
		private System.ComponentModel.Container components = null;
		private bool	m_AlreadyActivated = false;

		public string		SystemName;
		public string		Username;
		public string		Password;
		public bool			UseRemoteStartupUser;
		/// <summary>
		/// Items are added to the machine combo box in this same order, so a combo index is also an
		/// index into this list.
		/// </summary>
		public ArrayList	RemoteMachineList;
		/// <summary>
		/// -1 means no machine is chosen; otherwise it holds the last selection that had firmware
		/// files available.
		/// </summary>
		public int			SelectedRemoteMachine;
		public string		SystemFilePath;
		public string		SelectedSystemFileName;
		public string		SelectedSystemVersion;

		public formSendFirmware() : base()
		{
			InitializeComponent();

			SystemName					= string.Empty;
			Username					= string.Empty;
			Password					= string.Empty;
			RemoteMachineList			= new ArrayList();
			SelectedRemoteMachine		= -1;
			SelectedSystemFileName		= string.Empty;
			SelectedSystemVersion		= string.Empty;
			SystemFilePath				= Path.Combine( Application.StartupPath, 
															Path.Combine( "System Files", "Bin" ) );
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
			this.checkBoxRemoteStartupUser = new System.Windows.Forms.CheckBox();
			this.labelSystemName = new System.Windows.Forms.Label();
			this.labelSendSystem = new System.Windows.Forms.Label();
			this.comboBoxRemoteMachineList = new System.Windows.Forms.ComboBox();
			this.buttonHelp = new BitmapButton();
			this.buttonCancel = new BitmapButton();
			this.buttonOK = new BitmapButton();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.textBoxUsername = new System.Windows.Forms.TextBox();
			this.labelPassword = new System.Windows.Forms.Label();
			this.labelUsername = new System.Windows.Forms.Label();
			this.comboBoxSystemFileList = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// checkBoxRemoteStartupUser
			// 
			this.checkBoxRemoteStartupUser.BackColor = System.Drawing.Color.Transparent;
			this.checkBoxRemoteStartupUser.Location = new System.Drawing.Point(8, 136);
			this.checkBoxRemoteStartupUser.Name = "checkBoxRemoteStartupUser";
			this.checkBoxRemoteStartupUser.Size = new System.Drawing.Size(336, 32);
			this.checkBoxRemoteStartupUser.TabIndex = 21;
			this.checkBoxRemoteStartupUser.Text = "Attempt to connect using the Remote Startup User configured on the target workstat" +
				"ion";
			this.checkBoxRemoteStartupUser.CheckedChanged += new System.EventHandler(this.checkBoxRemoteStartupUser_CheckedChanged);
			// 
			// labelSystemName
			// 
			this.labelSystemName.BackColor = System.Drawing.Color.Transparent;
			this.labelSystemName.Location = new System.Drawing.Point(8, 8);
			this.labelSystemName.Name = "labelSystemName";
			this.labelSystemName.TabIndex = 13;
			this.labelSystemName.Text = "System:";
			// 
			// labelSendSystem
			// 
			this.labelSendSystem.BackColor = System.Drawing.Color.Transparent;
			this.labelSendSystem.Location = new System.Drawing.Point(8, 40);
			this.labelSendSystem.Name = "labelSendSystem";
			this.labelSendSystem.TabIndex = 15;
			this.labelSendSystem.Text = "Send System To:";
			// 
			// comboBoxRemoteMachineList
			// 
			this.comboBoxRemoteMachineList.Location = new System.Drawing.Point(120, 40);
			this.comboBoxRemoteMachineList.Name = "comboBoxRemoteMachineList";
			this.comboBoxRemoteMachineList.Size = new System.Drawing.Size(224, 21);
			this.comboBoxRemoteMachineList.TabIndex = 16;
			this.comboBoxRemoteMachineList.SelectedIndexChanged += new System.EventHandler(this.comboBoxRemoteMachineList_SelectedIndexChanged);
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
			this.buttonHelp.Location = new System.Drawing.Point(233, 176);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.OffsetPressedContent = true;
			this.buttonHelp.Padding = 5;
			this.buttonHelp.Size = new System.Drawing.Size(80, 23);
			this.buttonHelp.StretchImage = false;
			this.buttonHelp.TabIndex = 24;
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
			this.buttonCancel.Location = new System.Drawing.Point(137, 176);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.OffsetPressedContent = true;
			this.buttonCancel.Padding = 5;
			this.buttonCancel.Size = new System.Drawing.Size(80, 23);
			this.buttonCancel.StretchImage = false;
			this.buttonCancel.TabIndex = 23;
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
			this.buttonOK.Location = new System.Drawing.Point(41, 176);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.OffsetPressedContent = true;
			this.buttonOK.Padding = 5;
			this.buttonOK.Size = new System.Drawing.Size(80, 23);
			this.buttonOK.StretchImage = false;
			this.buttonOK.TabIndex = 22;
			this.buttonOK.Text = "Send";
			this.buttonOK.TextDropShadow = false;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Location = new System.Drawing.Point(120, 104);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new System.Drawing.Size(224, 20);
			this.textBoxPassword.TabIndex = 20;
			this.textBoxPassword.Text = "";
			// 
			// textBoxUsername
			// 
			this.textBoxUsername.Location = new System.Drawing.Point(120, 72);
			this.textBoxUsername.Name = "textBoxUsername";
			this.textBoxUsername.Size = new System.Drawing.Size(224, 20);
			this.textBoxUsername.TabIndex = 18;
			this.textBoxUsername.Text = "";
			this.textBoxUsername.TextChanged += new System.EventHandler(this.textBoxUsername_TextChanged);
			// 
			// labelPassword
			// 
			this.labelPassword.BackColor = System.Drawing.Color.Transparent;
			this.labelPassword.Location = new System.Drawing.Point(8, 104);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.TabIndex = 19;
			this.labelPassword.Text = "Password:";
			// 
			// labelUsername
			// 
			this.labelUsername.BackColor = System.Drawing.Color.Transparent;
			this.labelUsername.Location = new System.Drawing.Point(8, 72);
			this.labelUsername.Name = "labelUsername";
			this.labelUsername.TabIndex = 17;
			this.labelUsername.Text = "Username:";
			// 
			// comboBoxSystemFileList
			// 
			this.comboBoxSystemFileList.Location = new System.Drawing.Point(120, 8);
			this.comboBoxSystemFileList.Name = "comboBoxSystemFileList";
			this.comboBoxSystemFileList.Size = new System.Drawing.Size(224, 21);
			this.comboBoxSystemFileList.TabIndex = 25;
			this.comboBoxSystemFileList.SelectedIndexChanged += new System.EventHandler(this.comboBoxSystemFileList_SelectedIndexChanged);
			// 
			// formSendFirmware
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(354, 207);
			this.Controls.Add(this.comboBoxSystemFileList);
			this.Controls.Add(this.checkBoxRemoteStartupUser);
			this.Controls.Add(this.labelSystemName);
			this.Controls.Add(this.labelSendSystem);
			this.Controls.Add(this.comboBoxRemoteMachineList);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.textBoxPassword);
			this.Controls.Add(this.textBoxUsername);
			this.Controls.Add(this.labelPassword);
			this.Controls.Add(this.labelUsername);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.GradientStartColor = System.Drawing.Color.LightGray;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "formSendFirmware";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SendFirmware";
			this.Activated += new System.EventHandler(this.formSendFirmware_Activated);
			this.ResumeLayout(false);

		}
		#endregion

		private void formSendFirmware_Activated(object sender, System.EventArgs e)
		{
			if( m_AlreadyActivated )
				return;

			m_AlreadyActivated = true;

			buttonOK.Text			= Helper.GetString(Define.STRINGID_SEND);
			buttonCancel.Text		= Helper.GetString(Define.STRINGID_CANCEL);
			buttonHelp.Text			= Helper.GetString(Define.STRINGID_HELP);

			labelSystemName.Text		= Helper.GetString(Define.STRINGID_SYSTEM);
			labelSendSystem.Text		= Helper.GetString(Define.STRINGID_SENDSYSTEMTO);
			labelUsername.Text			= Helper.GetString(Define.STRINGID_USERNAME);
			labelPassword.Text			= Helper.GetString(Define.STRINGID_PASSWORD);
			checkBoxRemoteStartupUser.Text	= Helper.GetString(Define.STRINGID_CONNECTUSINGREMOTESTARTUPUSER);

			this.Text				= Helper.GetString(Define.STRINGID_UPDATEFIRMWARE);

			textBoxUsername.Text		= Username;
			textBoxPassword.Text		= Password;
			checkBoxRemoteStartupUser.Checked = UseRemoteStartupUser;

			foreach( ListViewItem item in RemoteMachineList )
			{
				comboBoxRemoteMachineList.Items.Add( item.Text );
			}

			// Setting SelectedIndex raises SelectedIndexChanged, which runs SelectedMachineChanged
			// and EnableControls for the preset machine.
			if( SelectedRemoteMachine != -1 )
			{
				comboBoxRemoteMachineList.SelectedIndex = SelectedRemoteMachine;
				textBoxUsername.Focus();
			}
			else
				SelectedMachineChanged();
			EnableControls();
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Only the credentials are read back here; the selection fields were already updated
			// by the change handlers.
			Username = textBoxUsername.Text;
			Password = textBoxPassword.Text;
			UseRemoteStartupUser = checkBoxRemoteStartupUser.Checked;
			DialogResult = DialogResult.OK;
			this.Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void EnableControls()
		{
			// Send needs a machine and a chosen firmware file.
			if( SelectedRemoteMachine > -1 && comboBoxSystemFileList.SelectedIndex > -1 )
			{
				buttonOK.Enabled = true;

				ListViewItem selectedMachine = (ListViewItem)RemoteMachineList[SelectedRemoteMachine];
				RemoteMachineInfo machineInfo = (RemoteMachineInfo)selectedMachine.Tag;
				
				// Flash machines need no login, so the credential controls are disabled and Send
				// stays enabled as set above.
				if( machineInfo.Flash )
				{
					textBoxUsername.Enabled = false;
					textBoxPassword.Enabled = false;
					checkBoxRemoteStartupUser.Enabled = false;
				}
				else
				{
					textBoxUsername.Enabled = !checkBoxRemoteStartupUser.Checked;
					textBoxPassword.Enabled = !checkBoxRemoteStartupUser.Checked;
					checkBoxRemoteStartupUser.Enabled = true;

					// Otherwise Send needs either a typed username or the remote startup user
					// option; an empty password is accepted.
					if( (textBoxUsername.Enabled && textBoxUsername.Text.Length > 0) || 
						(checkBoxRemoteStartupUser.Enabled && checkBoxRemoteStartupUser.Checked) )
						buttonOK.Enabled = true;
					else
						buttonOK.Enabled = false;
				}
			}
			else
				buttonOK.Enabled = false;
		}

		private void SelectedMachineChanged()
		{
			// There is nothing to load while no machine is selected, as when the dialog opens
			// without a preset machine.
			if( comboBoxRemoteMachineList.SelectedIndex <= -1 )
				return;

			ListViewItem item = (ListViewItem)RemoteMachineList[comboBoxRemoteMachineList.SelectedIndex];
			RemoteMachineInfo info = (RemoteMachineInfo)item.Tag;

			string filepath;
			string filename;
			ArrayList fileNames;
			
			Helper.GetFirmwareFilenames( info, out fileNames, out filepath, out filename );
			if( fileNames.Count == 0 )
			{
				MessageBox.Show(
					string.Format( Helper.GetString(Define.STRINGID_MACHINEFULLYUPGRADED), info.MachineName ),
					"Interact Xpress Manager", 
					MessageBoxButtons.OK, 
					MessageBoxIcon.Exclamation );

				// Reverts the combo box to the previous good machine. This raises
				// SelectedIndexChanged again, which reloads that machine, or returns early when
				// the previous value is -1.
				comboBoxRemoteMachineList.SelectedIndex = SelectedRemoteMachine;
				return;
			}
			else
			{
				SelectedRemoteMachine = comboBoxRemoteMachineList.SelectedIndex;

				comboBoxSystemFileList.Items.Clear();
				foreach( string file in fileNames )
				{
					int index = comboBoxSystemFileList.Items.Add( file );

					// Entries are expected as a name followed by a version in parentheses.
					// Splitting "fw.bin (2.1)" on space and '(' yields "fw.bin", "" and "2.1)", so
					// index 0 is the name and index 2, with the ')' trimmed, is the version "2.1".
					string[] splitStrings = file.Split( " (".ToCharArray() );
					// The entry matching the machine's current firmware file is preselected. If
					// none matches, nothing is selected and Send waits for the user's choice.
					if( splitStrings[0] == filename )
					{
						comboBoxSystemFileList.SelectedIndex = index;
						SelectedSystemFileName = filename;
						SelectedSystemVersion = splitStrings[2].TrimEnd( ")".ToCharArray() );
					}
				}
			}

			// A machine without a stored username falls back to the dialog-wide credentials the
			// caller supplied.
			if( info.RemoteUsername.Length == 0 )
			{
				textBoxUsername.Text = Username;
				textBoxPassword.Text = Password;
				checkBoxRemoteStartupUser.Checked = UseRemoteStartupUser;
			}
			else
			{
				textBoxUsername.Text = info.RemoteUsername;
				textBoxPassword.Text = info.RemotePassword;
				checkBoxRemoteStartupUser.Checked = info.UseRemoteStartupUser;
			}
		}

		private void comboBoxRemoteMachineList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SelectedMachineChanged();
			EnableControls();
		}

		private void textBoxUsername_TextChanged(object sender, System.EventArgs e)
		{
			EnableControls();
		}

		private void checkBoxRemoteStartupUser_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableControls();
		}

		private void comboBoxSystemFileList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Uses the same name and version split as SelectedMachineChanged.
			string[] splitStrings = comboBoxSystemFileList.Items[ comboBoxSystemFileList.SelectedIndex ].ToString().Split( " (".ToCharArray() );
			SelectedSystemFileName = splitStrings[0];
			SelectedSystemVersion = splitStrings[2].TrimEnd( ")".ToCharArray() );
			EnableControls();
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			try
			{
				Help.ShowHelp(this, @"Help\Manager\cs\sendfirmware.html" );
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
}
