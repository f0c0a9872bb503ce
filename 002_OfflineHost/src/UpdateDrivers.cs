/*
 * Lists the DLLs in a folder under the application's startup path, showing each one's product name
 * and file version read from its version resource. It lets the user pick a target machine, enter
 * credentials or choose the remote startup user, and select drivers. Before showing the dialog,
 * the caller fills RemoteMachineList with ListViewItems whose Tag is a RemoteMachineInfo, and may
 * set SelectedRemoteMachine and default credentials. Picking a machine loads its stored
 * credentials or falls back to those defaults, and every input change reruns EnableControls to
 * decide which fields and the Send button are enabled. Send writes the credentials and checkbox
 * state back to the public fields, while the chosen drivers stay as the selection in the public
 * driversListView.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace OfflineHost
{
    /// <summary>
    /// Summary description for UpdateDrivers.
    /// </summary>
    public class UpdateDrivers : GradientFormEx
    {
        //Interface Elements
        public System.Windows.Forms.ListView driversListView;
        private System.Windows.Forms.ColumnHeader driverHeader;
        private System.Windows.Forms.ColumnHeader fileHeader;

        private System.Windows.Forms.CheckBox checkBoxRemoteStartupUser;
        private System.Windows.Forms.Label labelSendDrivers;
        private System.Windows.Forms.ComboBox comboBoxRemoteMachineList;
        private BitmapButton buttonHelp;
        private BitmapButton buttonCancel;
        private BitmapButton buttonOK;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.TextBox textBoxUsername;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.Label labelUsername;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Limits the one-time setup in the Activated handler to the first activation, so regaining
        /// focus does not reset the user's input.
        /// </summary>
        private bool m_AlreadyActivated = false;

        public string SystemName;
        public string Username;
        public string Password;
        public bool UseRemoteStartupUser;
        /// <summary>
        /// Holds ListViewItems whose Text is shown in the combo box and whose Tag must be a
        /// RemoteMachineInfo. Indexes match combo positions because the combo is filled in list
        /// order.
        /// </summary>
        public ArrayList RemoteMachineList;
        private System.Windows.Forms.ColumnHeader versionHeader;
        /// <summary>
        /// -1 means no machine. A caller value preselects a machine, and SelectedMachineChanged
        /// overwrites it with each pick, so after Send it holds the chosen index.
        /// </summary>
        public int SelectedRemoteMachine;

        public UpdateDrivers()
        {
            InitializeComponent();

            SystemName = String.Empty;
            Username = String.Empty;
            Password = String.Empty;

            RemoteMachineList = new ArrayList();
            SelectedRemoteMachine = -1;

            //Grab the CE driver file information.
            try 
            {
                // If this folder does not exist, Directory.GetFiles throws and the catch below
                // logs a warning, leaving the list empty.
                string driverDirectory = Path.Combine(Application.StartupPath, @"COMM Server\CE Drivers"); 

                //Grab the version info.
                IntPtr zero = new System.IntPtr(0);

                int dwVerInfoSize;
                int dwVerHnd = 0;
                IntPtr szAppName = new System.IntPtr(0);
                IntPtr szVersion = new System.IntPtr(0);
                string[] files =  Directory.GetFiles(driverDirectory, @"*.dll");
                
                // One process heap handle serves every file; each file gets its own buffer, which
                // is freed before the next file is read.
                IntPtr pHeap = new IntPtr(UnManaged.GetProcessHeap());
                
                foreach (string file in files)
                {
                    dwVerInfoSize = UnManaged.GetFileVersionInfoSize(file, zero);
                    IntPtr versionInfo = new IntPtr(UnManaged.HeapAlloc(pHeap, 0x00000040, dwVerInfoSize));

                        // A file whose version data cannot be read is left out of the list.
                        if (UnManaged.GetFileVersionInfo(file, 0, dwVerInfoSize, versionInfo))
                        { 
                                
                            // Both queries use the US English, Unicode code page block only; a
                            // file without that block shows empty values.
                            szAppName = IntPtr.Zero;
                            szVersion = IntPtr.Zero;
                            // VerQueryValue sets these pointers into the versionInfo buffer, so
                            // the strings are copied out with PtrToStringAnsi before HeapFree. The
                            // reset above keeps a failed query from reusing the previous file's
                            // pointer.
                            UnManaged.VerQueryValue(versionInfo, "\\StringFileInfo\\040904B0\\ProductName", ref szAppName, ref dwVerHnd);
                            UnManaged.VerQueryValue(versionInfo, "\\StringFileInfo\\040904B0\\FileVersion", ref szVersion, ref dwVerHnd);
                                
                            // The first three strings fill the Driver, Version and Filename
                            // columns; the full path becomes a fourth sub-item with no column of
                            // its own.
                            string[] fileInfo = new string[4]{Marshal.PtrToStringAnsi(szAppName), Marshal.PtrToStringAnsi(szVersion), Path.GetFileName(file), file};
                            driversListView.Items.Add(new ListViewItem(fileInfo));                                
                        }                        
                        UnManaged.HeapFree(pHeap, 0, versionInfo);
                        
                }
            
            }
            catch(Exception ex)
            {

                // A failure stops the scan, and any rows added before it stay in the list.
                Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to read CE Driver version information: " + ex.Message);
            }
            

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            ResourceManager resources = new ResourceManager(typeof(UpdateDrivers));
            this.driversListView = new System.Windows.Forms.ListView();
            this.driverHeader = new System.Windows.Forms.ColumnHeader();
            this.versionHeader = new System.Windows.Forms.ColumnHeader();
            this.fileHeader = new System.Windows.Forms.ColumnHeader();
            this.checkBoxRemoteStartupUser = new System.Windows.Forms.CheckBox();
            this.labelSendDrivers = new System.Windows.Forms.Label();
            this.comboBoxRemoteMachineList = new System.Windows.Forms.ComboBox();
            this.buttonHelp = new OfflineHost.BitmapButton();
            this.buttonCancel = new OfflineHost.BitmapButton();
            this.buttonOK = new OfflineHost.BitmapButton();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.textBoxUsername = new System.Windows.Forms.TextBox();
            this.labelPassword = new System.Windows.Forms.Label();
            this.labelUsername = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // driversListView
            // 
            this.driversListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.driversListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                              this.driverHeader,
                                                                                              this.versionHeader,
                                                                                              this.fileHeader});
            this.driversListView.FullRowSelect = true;
            this.driversListView.HideSelection = false;
            this.driversListView.Location = new System.Drawing.Point(8, 144);
            this.driversListView.Name = "driversListView";
            this.driversListView.Size = new System.Drawing.Size(448, 176);
            this.driversListView.TabIndex = 4;
            this.driversListView.View = System.Windows.Forms.View.Details;
            this.driversListView.SelectedIndexChanged += new System.EventHandler(this.driversListView_SelectedIndexChanged);
            // 
            // driverHeader
            // 
            this.driverHeader.Text = "Driver";
            this.driverHeader.Width = 204;
            //
            // versionHeader
            //
            this.versionHeader.Text = "Version";
            this.versionHeader.Width = 80;
            //
            // fileHeader
            //
            this.fileHeader.Text = "Filename";
            this.fileHeader.Width = 142;
            // 
            // checkBoxRemoteStartupUser
            // 
            this.checkBoxRemoteStartupUser.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxRemoteStartupUser.Location = new System.Drawing.Point(8, 104);
            this.checkBoxRemoteStartupUser.Name = "checkBoxRemoteStartupUser";
            this.checkBoxRemoteStartupUser.Size = new System.Drawing.Size(432, 32);
            this.checkBoxRemoteStartupUser.TabIndex = 3;
            this.checkBoxRemoteStartupUser.Text = "Attempt to connect using the default Remote Startup User configured on the target" +
                " workstation";
            this.checkBoxRemoteStartupUser.CheckedChanged += new System.EventHandler(this.checkBoxRemoteStartupUser_CheckedChanged);
            // 
            // labelSendDrivers
            // 
            this.labelSendDrivers.BackColor = System.Drawing.Color.Transparent;
            this.labelSendDrivers.Location = new System.Drawing.Point(8, 8);
            this.labelSendDrivers.Name = "labelSendDrivers";
            this.labelSendDrivers.Size = new System.Drawing.Size(104, 23);
            this.labelSendDrivers.TabIndex = 25;
            this.labelSendDrivers.Text = "Send Drivers To:";
            this.labelSendDrivers.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxRemoteMachineList
            // 
            this.comboBoxRemoteMachineList.Location = new System.Drawing.Point(120, 8);
            this.comboBoxRemoteMachineList.Name = "comboBoxRemoteMachineList";
            this.comboBoxRemoteMachineList.Size = new System.Drawing.Size(232, 21);
            this.comboBoxRemoteMachineList.TabIndex = 0;
            this.comboBoxRemoteMachineList.SelectedIndexChanged += new System.EventHandler(this.comboBoxRemoteMachineList_SelectedIndexChanged);
            // 
            // buttonHelp
            // 
            this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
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
            this.buttonHelp.Location = new System.Drawing.Point(288, 328);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.OffsetPressedContent = true;
            this.buttonHelp.Padding = 5;
            this.buttonHelp.Size = new System.Drawing.Size(80, 23);
            this.buttonHelp.StretchImage = false;
            this.buttonHelp.TabIndex = 7;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.TextDropShadow = false;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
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
            this.buttonCancel.Location = new System.Drawing.Point(192, 328);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.OffsetPressedContent = true;
            this.buttonCancel.Padding = 5;
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.StretchImage = false;
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.TextDropShadow = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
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
            this.buttonOK.Location = new System.Drawing.Point(96, 328);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.OffsetPressedContent = true;
            this.buttonOK.Padding = 5;
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.StretchImage = false;
            this.buttonOK.TabIndex = 5;
            this.buttonOK.Text = "Send";
            this.buttonOK.TextDropShadow = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new System.Drawing.Point(120, 72);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new System.Drawing.Size(232, 20);
            this.textBoxPassword.TabIndex = 2;
            this.textBoxPassword.Text = "";
            // 
            // textBoxUsername
            // 
            this.textBoxUsername.Location = new System.Drawing.Point(120, 40);
            this.textBoxUsername.Name = "textBoxUsername";
            this.textBoxUsername.Size = new System.Drawing.Size(232, 20);
            this.textBoxUsername.TabIndex = 1;
            this.textBoxUsername.Text = "";
            this.textBoxUsername.TextChanged += new System.EventHandler(this.textBoxUsername_TextChanged);
            // 
            // labelPassword
            // 
            this.labelPassword.BackColor = System.Drawing.Color.Transparent;
            this.labelPassword.Location = new System.Drawing.Point(8, 72);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.TabIndex = 29;
            this.labelPassword.Text = "Password:";
            this.labelPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelUsername
            // 
            this.labelUsername.BackColor = System.Drawing.Color.Transparent;
            this.labelUsername.Location = new System.Drawing.Point(8, 40);
            this.labelUsername.Name = "labelUsername";
            this.labelUsername.TabIndex = 27;
            this.labelUsername.Text = "Username:";
            this.labelUsername.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // UpdateDrivers
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(464, 358);
            this.Controls.Add(this.checkBoxRemoteStartupUser);
            this.Controls.Add(this.labelSendDrivers);
            this.Controls.Add(this.comboBoxRemoteMachineList);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.textBoxUsername);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.labelUsername);
            this.Controls.Add(this.driversListView);
            this.GradientStartColor = System.Drawing.Color.LightGray;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "UpdateDrivers";
            this.Text = "Update Drivers";
            this.Activated += new System.EventHandler(this.SendUpdateDrivers_Activated);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Setting SelectedIndex fires SelectedIndexChanged, which already runs
        /// SelectedMachineChanged and EnableControls. The calls at the end cover the case with no
        /// preselection, where Send ends up disabled.
        /// </summary>
        private void SendUpdateDrivers_Activated(object sender, System.EventArgs e)
        {
            // Ensure that this processing also occurs only once
            if (m_AlreadyActivated)
            {
                return;
            }
            m_AlreadyActivated = true;

            // These controls don't autoresize after being translated
            buttonOK.Text = Helper.GetString(Define.STRINGID_SEND);
            buttonCancel.Text = Helper.GetString(Define.STRINGID_CANCEL);
            buttonHelp.Text = Helper.GetString(Define.STRINGID_HELP);

            // Translate screen labels
            labelSendDrivers.Text = Helper.GetString(Define.STRINGID_SENDDRIVERSTO);
            labelUsername.Text = Helper.GetString(Define.STRINGID_USERNAME);
            labelPassword.Text = Helper.GetString(Define.STRINGID_PASSWORD);
            checkBoxRemoteStartupUser.Text = Helper.GetString(Define.STRINGID_CONNECTUSINGREMOTESTARTUPUSER);
            // Translate screen
            this.Text = Helper.GetString(Define.STRINGID_UPDATEDRIVERS);

            textBoxUsername.Text = Username;
            textBoxPassword.Text = Password;
            checkBoxRemoteStartupUser.Checked = UseRemoteStartupUser;

            // The combo must be filled before SelectedIndex is set and in list order, so that
            // combo positions index RemoteMachineList.
            foreach(ListViewItem remoteMachine in RemoteMachineList)
            {
                comboBoxRemoteMachineList.Items.Add(remoteMachine.Text);
            }

            // SelectedRemoteMachine must be below the combo's item count, or the SelectedIndex
            // setter throws.
            if (SelectedRemoteMachine != -1)
            {
                comboBoxRemoteMachineList.SelectedIndex = SelectedRemoteMachine;
                textBoxUsername.Focus();
            }

            SelectedMachineChanged();
            EnableControls();
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            Username = textBoxUsername.Text;
            Password = textBoxPassword.Text;
            UseRemoteStartupUser = checkBoxRemoteStartupUser.Checked;

            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Send needs a selected machine. For a non-Flash machine it also needs at least one
        /// selected driver and either a non-empty username with the checkbox clear or the checkbox
        /// checked. For example, with the checkbox clear, username "a" and no driver rows selected,
        /// Send is disabled; selecting one row enables it.
        /// </summary>
        private void EnableControls()
        {
            if (SelectedRemoteMachine > -1)
            {
                // Enabled first so that the Flash early return below leaves Send enabled whatever
                // the driver selection.
                buttonOK.Enabled = true;

                ListViewItem remoteMachine = (ListViewItem)RemoteMachineList[SelectedRemoteMachine];                
                RemoteMachineInfo rmi = (RemoteMachineInfo)remoteMachine.Tag;

                //Flash machines can have the drives downloaded remotely
                //However, selective downloads will require an ftp interface.
                if (rmi.Flash)
                {
                    textBoxUsername.Enabled = false;
                    textBoxPassword.Enabled = false;
                    checkBoxRemoteStartupUser.Enabled = false;
                    return;
                }     

                // A checked startup-user box replaces typed credentials, so both boxes are
                // disabled while it is checked.
                textBoxUsername.Enabled = !checkBoxRemoteStartupUser.Checked;
                textBoxPassword.Enabled = !checkBoxRemoteStartupUser.Checked;
                checkBoxRemoteStartupUser.Enabled = true;

                // && binds tighter than ||. The checkbox is always enabled at this point, so the
                // second part reduces to "checked", and a checked box disables the username box,
                // making the first part false.
                if (textBoxUsername.Enabled && textBoxUsername.Text.Length > 0 ||
                    checkBoxRemoteStartupUser.Enabled && checkBoxRemoteStartupUser.Checked)
                    {
                if (driversListView.SelectedItems.Count > 0)
                    buttonOK.Enabled = true;
                else
                    buttonOK.Enabled = false;
                    }
                else
                    buttonOK.Enabled = false;

            }
            else          
            {
                buttonOK.Enabled = false;
            }

        }

        /// <summary>
        /// Loads the picked machine's stored credentials, or the caller's defaults when it has
        /// none. Because the defaults change only on Send, switching machines discards what was
        /// typed. An index of -1 leaves everything unchanged.
        /// </summary>
        private void SelectedMachineChanged()
        {
            if (comboBoxRemoteMachineList.SelectedIndex <= -1)
                return;

            ListViewItem remoteMachine = (ListViewItem)RemoteMachineList[comboBoxRemoteMachineList.SelectedIndex];
            RemoteMachineInfo rmi = (RemoteMachineInfo)remoteMachine.Tag;

            // Updated before the text boxes change, so the EnableControls calls fired by their
            // change events already see the new machine.
            SelectedRemoteMachine = comboBoxRemoteMachineList.SelectedIndex;

            // An empty RemoteUsername means the machine has no stored credentials, and its stored
            // password and checkbox value are ignored too.
            if (rmi.RemoteUsername.Length == 0)
            {
                textBoxUsername.Text = Username;
                textBoxPassword.Text = Password;
                checkBoxRemoteStartupUser.Checked = UseRemoteStartupUser;
            }
            else
            {
                textBoxUsername.Text = rmi.RemoteUsername;
                textBoxPassword.Text = rmi.RemotePassword;
                checkBoxRemoteStartupUser.Checked = rmi.UseRemoteStartupUser;
            }

        }

        private void comboBoxRemoteMachineList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Values are loaded before the enable rules are applied, since those rules read the
            // text boxes and checkbox.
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

        private void driversListView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            EnableControls();
        }

        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            try
            {
                Help.ShowHelp(this, @"Help\Manager\cs\updatedrivers.html");  
            }
            catch
            {
                // Any failure to open the help page shows a translated message instead of an
                // exception.
                MessageBox.Show(this, Helper.GetString(Define.STRINGID_HELPDNE), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation); 
            }  
        }
    }
}
