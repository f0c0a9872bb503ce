/*
 * Dialog that collects the target machine, credentials and project parts for sending a project.
 * The caller fills the public fields before showing it. They are copied into the controls on first
 * activation, and on Send the edited values are copied back along with ProjectComponents.
 * RemoteMachineList holds ListViewItems whose Tag is a RemoteMachineInfo, and a combo box index is
 * also an index into that list. Every control change ends in EnableControls, which decides which
 * inputs and the Send button are usable. Choosing a machine first runs SelectedMachineChanged to
 * load that machine's last-used settings.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace OfflineHost
{
	/// <summary>
	/// Project Send Dialog
	/// </summary>
	public class formSendProject : GradientFormEx
	{
		private BitmapButton buttonHelp;
		private BitmapButton buttonCancel;
		private BitmapButton buttonOK;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.TextBox textBoxUsername;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.Label labelUsername;
		private System.Windows.Forms.ComboBox comboBoxRemoteMachineList;
		private System.Windows.Forms.Label labelSendProject;
		private System.Windows.Forms.GroupBox groupBoxOptions;
		private System.Windows.Forms.CheckBox checkBoxCommDrivers;
		private System.Windows.Forms.CheckBox checkBoxUserAdmin;
		private System.Windows.Forms.CheckBox checkBoxApplicationFiles;
		private System.Windows.Forms.CheckBox checkBoxCompleteProject;
		private System.Windows.Forms.CheckBox checkBoxAlarmLog;
		private System.Windows.Forms.Label labelProjectName;
		private System.Windows.Forms.Label labelProjectValue;
		private System.Windows.Forms.CheckBox checkBoxRemoteStartupUser;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Activated fires each time the dialog regains focus; this flag limits the setup in
		/// formSendProject_Activated to the first time, so the combo box is not filled twice and
		/// the user's edits are not overwritten.
		/// </summary>
		private bool m_AlreadyActivated = false;

		public string					Project;
		public string					Username;
		public string					Password;
		public bool						UseRemoteStartupUser;
		public ArrayList				RemoteMachineList;
		/// <summary>
		/// Index into RemoteMachineList and the combo box; -1 means no machine is chosen, which
		/// keeps Send disabled.
		/// </summary>
		public int						SelectedRemoteMachine;
		/// <summary>
		/// One flag per project part, filled by buttonOK_Click; the fixed indexes 0 to 4 used there
		/// and in SelectedMachineChanged need PROJECT_COMPONENT_COUNT to be at least five.
		/// </summary>
		public bool[]					ProjectComponents;

		public formSendProject()
		{
			InitializeComponent();

			Project					= System.String.Empty;
			Username				= System.String.Empty;
			Password				= System.String.Empty;
			RemoteMachineList		= new ArrayList();
			SelectedRemoteMachine	= -1;
			ProjectComponents		= new bool[Define.PROJECT_COMPONENT_COUNT];
		}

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
			this.buttonHelp = new BitmapButton();
			this.buttonCancel = new BitmapButton();
			this.buttonOK = new BitmapButton();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.textBoxUsername = new System.Windows.Forms.TextBox();
			this.labelPassword = new System.Windows.Forms.Label();
			this.labelUsername = new System.Windows.Forms.Label();
			this.comboBoxRemoteMachineList = new System.Windows.Forms.ComboBox();
			this.labelSendProject = new System.Windows.Forms.Label();
			this.groupBoxOptions = new System.Windows.Forms.GroupBox();
			this.checkBoxAlarmLog = new System.Windows.Forms.CheckBox();
			this.checkBoxCommDrivers = new System.Windows.Forms.CheckBox();
			this.checkBoxUserAdmin = new System.Windows.Forms.CheckBox();
			this.checkBoxApplicationFiles = new System.Windows.Forms.CheckBox();
			this.checkBoxCompleteProject = new System.Windows.Forms.CheckBox();
			this.labelProjectName = new System.Windows.Forms.Label();
			this.labelProjectValue = new System.Windows.Forms.Label();
			this.checkBoxRemoteStartupUser = new System.Windows.Forms.CheckBox();
			this.groupBoxOptions.SuspendLayout();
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
			this.buttonHelp.Location = new System.Drawing.Point(241, 344);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.OffsetPressedContent = true;
			this.buttonHelp.Padding = 5;
			this.buttonHelp.Size = new System.Drawing.Size(80, 23);
			this.buttonHelp.StretchImage = false;
			this.buttonHelp.TabIndex = 12;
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
			this.buttonCancel.Location = new System.Drawing.Point(137, 344);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.OffsetPressedContent = true;
			this.buttonCancel.Padding = 5;
			this.buttonCancel.Size = new System.Drawing.Size(80, 23);
			this.buttonCancel.StretchImage = false;
			this.buttonCancel.TabIndex = 11;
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
			this.buttonOK.Location = new System.Drawing.Point(33, 344);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.OffsetPressedContent = true;
			this.buttonOK.Padding = 5;
			this.buttonOK.Size = new System.Drawing.Size(80, 23);
			this.buttonOK.StretchImage = false;
			this.buttonOK.TabIndex = 10;
			this.buttonOK.Text = "Send";
			this.buttonOK.TextDropShadow = false;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Location = new System.Drawing.Point(120, 112);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new System.Drawing.Size(224, 20);
			this.textBoxPassword.TabIndex = 7;
			this.textBoxPassword.Text = "";
			// 
			// textBoxUsername
			// 
			this.textBoxUsername.Location = new System.Drawing.Point(120, 80);
			this.textBoxUsername.Name = "textBoxUsername";
			this.textBoxUsername.Size = new System.Drawing.Size(224, 20);
			this.textBoxUsername.TabIndex = 5;
			this.textBoxUsername.Text = "";
			this.textBoxUsername.TextChanged += new System.EventHandler(this.textBoxUsername_TextChanged);
			// 
			// labelPassword
			// 
			this.labelPassword.BackColor = System.Drawing.Color.Transparent;
			this.labelPassword.Location = new System.Drawing.Point(8, 112);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.TabIndex = 6;
			this.labelPassword.Text = "Password:";
			// 
			// labelUsername
			// 
			this.labelUsername.BackColor = System.Drawing.Color.Transparent;
			this.labelUsername.Location = new System.Drawing.Point(8, 80);
			this.labelUsername.Name = "labelUsername";
			this.labelUsername.TabIndex = 4;
			this.labelUsername.Text = "Username:";
			// 
			// comboBoxRemoteMachineList
			// 
			this.comboBoxRemoteMachineList.Location = new System.Drawing.Point(120, 48);
			this.comboBoxRemoteMachineList.Name = "comboBoxRemoteMachineList";
			this.comboBoxRemoteMachineList.Size = new System.Drawing.Size(224, 21);
			this.comboBoxRemoteMachineList.TabIndex = 3;
			this.comboBoxRemoteMachineList.SelectedIndexChanged += new System.EventHandler(this.comboBoxRemoteMachineList_SelectedIndexChanged);
			// 
			// labelSendProject
			// 
			this.labelSendProject.BackColor = System.Drawing.Color.Transparent;
			this.labelSendProject.Location = new System.Drawing.Point(8, 48);
			this.labelSendProject.Name = "labelSendProject";
			this.labelSendProject.TabIndex = 2;
			this.labelSendProject.Text = "Send Project To:";
			// 
			// groupBoxOptions
			// 
			this.groupBoxOptions.BackColor = System.Drawing.Color.Transparent;
			this.groupBoxOptions.Controls.Add(this.checkBoxAlarmLog);
			this.groupBoxOptions.Controls.Add(this.checkBoxCommDrivers);
			this.groupBoxOptions.Controls.Add(this.checkBoxUserAdmin);
			this.groupBoxOptions.Controls.Add(this.checkBoxApplicationFiles);
			this.groupBoxOptions.Controls.Add(this.checkBoxCompleteProject);
			this.groupBoxOptions.Location = new System.Drawing.Point(8, 184);
			this.groupBoxOptions.Name = "groupBoxOptions";
			this.groupBoxOptions.Size = new System.Drawing.Size(336, 152);
			this.groupBoxOptions.TabIndex = 9;
			this.groupBoxOptions.TabStop = false;
			this.groupBoxOptions.Text = "Options";
			// 
			// checkBoxAlarmLog
			// 
			this.checkBoxAlarmLog.BackColor = System.Drawing.Color.Transparent;
			this.checkBoxAlarmLog.Location = new System.Drawing.Point(40, 120);
			this.checkBoxAlarmLog.Name = "checkBoxAlarmLog";
			this.checkBoxAlarmLog.Size = new System.Drawing.Size(288, 24);
			this.checkBoxAlarmLog.TabIndex = 4;
			this.checkBoxAlarmLog.Text = "Alarm Log";
			// 
			// checkBoxCommDrivers
			// 
			this.checkBoxCommDrivers.BackColor = System.Drawing.Color.Transparent;
			this.checkBoxCommDrivers.Location = new System.Drawing.Point(40, 96);
			this.checkBoxCommDrivers.Name = "checkBoxCommDrivers";
			this.checkBoxCommDrivers.Size = new System.Drawing.Size(288, 24);
			this.checkBoxCommDrivers.TabIndex = 3;
			this.checkBoxCommDrivers.Text = "Communication Driver Configuration";
			// 
			// checkBoxUserAdmin
			// 
			this.checkBoxUserAdmin.BackColor = System.Drawing.Color.Transparent;
			this.checkBoxUserAdmin.Location = new System.Drawing.Point(40, 72);
			this.checkBoxUserAdmin.Name = "checkBoxUserAdmin";
			this.checkBoxUserAdmin.Size = new System.Drawing.Size(288, 24);
			this.checkBoxUserAdmin.TabIndex = 2;
			this.checkBoxUserAdmin.Text = "User Administration Settings";
			// 
			// checkBoxApplicationFiles
			// 
			this.checkBoxApplicationFiles.BackColor = System.Drawing.Color.Transparent;
			this.checkBoxApplicationFiles.Location = new System.Drawing.Point(40, 48);
			this.checkBoxApplicationFiles.Name = "checkBoxApplicationFiles";
			this.checkBoxApplicationFiles.Size = new System.Drawing.Size(288, 24);
			this.checkBoxApplicationFiles.TabIndex = 1;
			this.checkBoxApplicationFiles.Text = "Application Files (Panels, Alarms, Tags, Images, etc)";
			// 
			// checkBoxCompleteProject
			// 
			this.checkBoxCompleteProject.BackColor = System.Drawing.Color.Transparent;
			this.checkBoxCompleteProject.Location = new System.Drawing.Point(16, 24);
			this.checkBoxCompleteProject.Name = "checkBoxCompleteProject";
			this.checkBoxCompleteProject.Size = new System.Drawing.Size(312, 24);
			this.checkBoxCompleteProject.TabIndex = 0;
			this.checkBoxCompleteProject.Text = "Send Complete Project";
			this.checkBoxCompleteProject.CheckedChanged += new System.EventHandler(this.checkBoxCompleteProject_CheckedChanged);
			// 
			// labelProjectName
			// 
			this.labelProjectName.BackColor = System.Drawing.Color.Transparent;
			this.labelProjectName.Location = new System.Drawing.Point(8, 8);
			this.labelProjectName.Name = "labelProjectName";
			this.labelProjectName.TabIndex = 0;
			this.labelProjectName.Text = "Project:";
			// 
			// labelProjectValue
			// 
			this.labelProjectValue.BackColor = System.Drawing.Color.Transparent;
			this.labelProjectValue.Location = new System.Drawing.Point(120, 8);
			this.labelProjectValue.Name = "labelProjectValue";
			this.labelProjectValue.Size = new System.Drawing.Size(224, 32);
			this.labelProjectValue.TabIndex = 1;
			// 
			// checkBoxRemoteStartupUser
			// 
			this.checkBoxRemoteStartupUser.BackColor = System.Drawing.Color.Transparent;
			this.checkBoxRemoteStartupUser.Location = new System.Drawing.Point(8, 144);
			this.checkBoxRemoteStartupUser.Name = "checkBoxRemoteStartupUser";
			this.checkBoxRemoteStartupUser.Size = new System.Drawing.Size(336, 32);
			this.checkBoxRemoteStartupUser.TabIndex = 8;
			this.checkBoxRemoteStartupUser.Text = "Attempt to connect using the Remote Startup User configured on the target workstat" +
				"ion";
			this.checkBoxRemoteStartupUser.CheckedChanged += new System.EventHandler(this.checkBoxRemoteStartupUser_CheckedChanged);
			// 
			// formSendProject
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(354, 376);
			this.Controls.Add(this.checkBoxRemoteStartupUser);
			this.Controls.Add(this.labelProjectValue);
			this.Controls.Add(this.labelProjectName);
			this.Controls.Add(this.groupBoxOptions);
			this.Controls.Add(this.labelSendProject);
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
			this.Name = "formSendProject";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SendProject";
			this.Activated += new System.EventHandler(this.formSendProject_Activated);
			this.groupBoxOptions.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void formSendProject_Activated(object sender, System.EventArgs e)
		{
			// Only run it the first time the window is activated
			if (m_AlreadyActivated)
			{
				return;
			}
       
			m_AlreadyActivated		= true;

			// Retrieve localized strings
			buttonOK.Text			= Helper.GetString(Define.STRINGID_SEND);
			buttonCancel.Text		= Helper.GetString(Define.STRINGID_CANCEL);
			buttonHelp.Text			= Helper.GetString(Define.STRINGID_HELP);
			labelProjectName.Text	= Helper.GetString(Define.STRINGID_PROJECT);
			labelSendProject.Text	= Helper.GetString(Define.STRINGID_SENDPROJECTTO);
			labelUsername.Text		= Helper.GetString(Define.STRINGID_USERNAME);
			labelPassword.Text		= Helper.GetString(Define.STRINGID_PASSWORD);
			checkBoxRemoteStartupUser.Text = Helper.GetString(Define.STRINGID_CONNECTUSINGREMOTESTARTUPUSER);
			groupBoxOptions.Text	= Helper.GetString(Define.STRINGID_OPTIONS);
			checkBoxCompleteProject.Text = Helper.GetString(Define.STRINGID_SENDCOMPLETEPROJECT);
			checkBoxApplicationFiles.Text = Helper.GetString(Define.STRINGID_APPLICATIONFILES);
			checkBoxUserAdmin.Text	= Helper.GetString(Define.STRINGID_USERADMINFILES);
			checkBoxCommDrivers.Text = Helper.GetString(Define.STRINGID_DRIVERFILES);
			checkBoxAlarmLog.Text	= Helper.GetString(Define.STRINGID_ALARMLOG);

			Text					= Helper.GetString(Define.STRINGID_SENDPROJECT);

			labelProjectValue.Text	= Project;
			textBoxUsername.Text	= Username;
			textBoxPassword.Text	= Password;

			checkBoxRemoteStartupUser.Checked = UseRemoteStartupUser;

			// Items are added in list order and the combo box is not sorted, so a combo index
			// matches a RemoteMachineList index.
			foreach (System.Windows.Forms.ListViewItem item in RemoteMachineList)
			{
				comboBoxRemoteMachineList.Items.Add(item.Text);
			}
   
			if (SelectedRemoteMachine != -1)
			{
				// Setting SelectedIndex raises SelectedIndexChanged, which already runs
				// SelectedMachineChanged and EnableControls once.
				comboBoxRemoteMachineList.SelectedIndex = SelectedRemoteMachine;
				textBoxUsername.Focus();
			}

			// Do this so the user doesn't send the project without understanding the fact 
			// that they are going to clear out the old one.
			checkBoxCompleteProject.Checked = true;
			// Rerun after forcing the complete-project default: if this machine last got a project
			// of the same name with only some parts, SelectedMachineChanged clears the box and
			// restores those parts; with another name it keeps the box checked and locked.
			SelectedMachineChanged();

			EnableControls();
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			Username				= textBoxUsername.Text;
			Password				= textBoxPassword.Text;
			UseRemoteStartupUser	= checkBoxRemoteStartupUser.Checked;

			// A complete project sets every flag, whatever the individual boxes show.
			if (checkBoxCompleteProject.Checked)
			{
				for (int i = 0; i < Define.PROJECT_COMPONENT_COUNT; ++i)
				{
					ProjectComponents[i] = true;
				}
			}
			else
			{
				ProjectComponents[0] = checkBoxApplicationFiles.Checked;
				ProjectComponents[1] = checkBoxUserAdmin.Checked;
				// Indexes 2 and 3 both follow the driver checkbox; index 3 has no checkbox of its
				// own.
				ProjectComponents[2] = checkBoxCommDrivers.Checked;
				ProjectComponents[3] = checkBoxCommDrivers.Checked;
				ProjectComponents[4] = checkBoxAlarmLog.Checked;
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// When the form is shown with ShowDialog, setting DialogResult closes it.
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Recomputes enabled state only, without changing any checked or text value, so it can run
		/// after any event. Example: a non-Flash machine with the remote startup user unchecked and
		/// an empty username leaves Send disabled until one character is typed.
		/// </summary>
		private void EnableControls()
		{
			// Enable the credential controls that apply to the selected machine.
			if (SelectedRemoteMachine > -1)
			{
				buttonOK.Enabled = true;

				System.Windows.Forms.ListViewItem	lvi = (System.Windows.Forms.ListViewItem)RemoteMachineList[SelectedRemoteMachine];
				RemoteMachineInfo rmi = (RemoteMachineInfo)lvi.Tag;

				// Flash servers don't have usernames/passwords!
				if (rmi.Flash)
				{
					// Flash machines take no credentials, so all three credential inputs are off
					// and Send stays enabled.
					textBoxUsername.Enabled			= false;
					textBoxPassword.Enabled			= false;
					checkBoxRemoteStartupUser.Enabled = false;
				}
				else
				{
					textBoxUsername.Enabled			= !checkBoxRemoteStartupUser.Checked;
					textBoxPassword.Enabled			= !checkBoxRemoteStartupUser.Checked;

					checkBoxRemoteStartupUser.Enabled	= true;

					// Send needs either a typed username or the remote startup user option; the
					// password may be empty.
					if ((textBoxUsername.Enabled && textBoxUsername.Text.Length > 0) || (checkBoxRemoteStartupUser.Enabled && checkBoxRemoteStartupUser.Checked))
					{
						buttonOK.Enabled				= true;
					}
					else
					{
						buttonOK.Enabled				= false;
					}
				}
			}
			else
			{
				buttonOK.Enabled = false;
			}

			// These run last and override SelectedMachineChanged, which may have enabled them;
			// checkBoxCompleteProject's own Enabled state is left as SelectedMachineChanged set
			// it, so its lock for a different project name stays.
			checkBoxApplicationFiles.Enabled= !checkBoxCompleteProject.Checked;
			checkBoxUserAdmin.Enabled		= !checkBoxCompleteProject.Checked;
			checkBoxCommDrivers.Enabled		= !checkBoxCompleteProject.Checked;
			checkBoxAlarmLog.Enabled		= !checkBoxCompleteProject.Checked;
		}

		/// <summary>
		/// Copies the combo box selection into SelectedRemoteMachine and loads that machine's saved
		/// settings into the controls; with nothing chosen (-1) the controls are left as they are.
		/// </summary>
		private void SelectedMachineChanged()
		{
			SelectedRemoteMachine		= comboBoxRemoteMachineList.SelectedIndex;

			if (SelectedRemoteMachine > -1)
			{
				System.Windows.Forms.ListViewItem lvi = (System.Windows.Forms.ListViewItem)RemoteMachineList[SelectedRemoteMachine];
				RemoteMachineInfo rmi = (RemoteMachineInfo)lvi.Tag;
			
				if (!rmi.Flash)
				{
					// An empty RemoteUsername means nothing is stored for this machine, so the
					// dialog-wide values are shown instead.
					if (rmi.RemoteUsername.Length == 0)
					{
						// Initialize the window to current setting
						textBoxUsername.Text				= Username;
						textBoxPassword.Text				= Password;
						checkBoxRemoteStartupUser.Checked	= UseRemoteStartupUser;
					}
					else
					{
						// Initialize the window to what was sent there last time.
						textBoxUsername.Text				= rmi.RemoteUsername;
						textBoxPassword.Text				= rmi.RemotePassword;
						checkBoxRemoteStartupUser.Checked	= rmi.UseRemoteStartupUser;
					}
				}

				// Is the Project Name the same?
				if (rmi.PreviousProjectName.CompareTo(Project) == 0)
				{
					bool	bAll = true;

					// Loop through options to determine if all project options are checked.
					for (int i = 0; i < Define.PROJECT_COMPONENT_COUNT; ++i)
					{
						if (rmi.ProjectComponents[i] == false)
						{
							bAll = false;
							break;
						}
					}

					checkBoxCompleteProject.Enabled = true;
					checkBoxApplicationFiles.Enabled= true;
					checkBoxUserAdmin.Enabled		= true;
					checkBoxCommDrivers.Enabled		= true;
					checkBoxAlarmLog.Enabled		= true;
            
					if (bAll == true)
					{
						checkBoxCompleteProject.Checked	= true;
					}
					else
					{
						checkBoxCompleteProject.Checked	= false;
						checkBoxApplicationFiles.Checked= rmi.ProjectComponents[0];
						checkBoxUserAdmin.Checked		= rmi.ProjectComponents[1];
						checkBoxCommDrivers.Checked		= rmi.ProjectComponents[2];
						// Index 3 has no checkbox; buttonOK_Click rebuilds it from the driver
						// checkbox.
						checkBoxAlarmLog.Checked		= rmi.ProjectComponents[4];
					}
				}
				else
				{
					checkBoxCompleteProject.Checked		= true;
					checkBoxCompleteProject.Enabled		= false;
					checkBoxApplicationFiles.Enabled	= false;
					checkBoxUserAdmin.Enabled			= false;
					checkBoxCommDrivers.Enabled			= false;
					checkBoxAlarmLog.Enabled			= false;
				}
			}
		}

		private void comboBoxRemoteMachineList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SelectedMachineChanged();

			EnableControls();
		}

		private void checkBoxCompleteProject_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableControls();
		}

		private void checkBoxRemoteStartupUser_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableControls();
		}

		private void textBoxUsername_TextChanged(object sender, System.EventArgs e)
		{
			EnableControls();
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Any exception while opening the help page is caught and replaced by a localized
				// message box.
				Help.ShowHelp(this, "Help\\Manager\\cs\\sendproject.html");
			}
			catch
			{
				MessageBox.Show(this, Helper.GetString(Define.STRINGID_HELPDNE), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}
	}
} // namespace OfflineHost
