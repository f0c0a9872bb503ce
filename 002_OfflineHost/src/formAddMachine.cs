/*
 * Collects one target machine, as either an IP address or a machine name, plus a port between 1024
 * and 9999, and hands them back through the public Machine and CorePort fields. The caller should
 * read those fields only after the dialog returns OK. On its first activation the form loads its
 * localized captions, selects IP mode and enables only the matching input. Each radio change
 * re-runs EnableControls. The Find button fills the name box from a computer browser, and Help
 * opens a local HTML page.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using vbAccelerator.Components.Shell;

namespace OfflineHost
{
	/// <summary>
	/// Summary description for formAddMachine.
	/// </summary>
	public class formAddMachine : OfflineHost.GradientFormEx
	{
		private System.Windows.Forms.RadioButton radioButtonMachineName;
		private System.Windows.Forms.TextBox textBoxMachineName;
		private System.Windows.Forms.RadioButton radioButtonIPAddress;
		private BitmapButton buttonOK;
		private BitmapButton buttonCancel;
		private System.Windows.Forms.NumericUpDown numericUpDownCorePort;
		private BitmapButton buttonFind;
		private System.Windows.Forms.Label labelCorePort;
		private BitmapButton buttonHelp;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Activated fires each time the form regains focus, including after the Find browser
		/// closes, so this flag keeps the first-time setup from running again and resetting the
		/// user's mode choice.
		/// </summary>
		private bool m_AlreadyActivated;
		public string Machine = string.Empty;
		private IPAddressControlLib.IPAddressControl ipAddressControl;
		private System.Windows.Forms.Label labelMachine;
		public int CorePort = 1235;

		public formAddMachine()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// A cancelled dialog leaves these defaults, an empty Machine and port 1235, which
			// matches the spin box's designer value.
			Machine = string.Empty;
			CorePort = 1235;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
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
		private void InitializeComponent() {
			this.radioButtonMachineName = new System.Windows.Forms.RadioButton();
			this.textBoxMachineName = new System.Windows.Forms.TextBox();
			this.radioButtonIPAddress = new System.Windows.Forms.RadioButton();
			this.buttonOK = new OfflineHost.BitmapButton();
			this.buttonCancel = new OfflineHost.BitmapButton();
			this.buttonFind = new OfflineHost.BitmapButton();
			this.labelCorePort = new System.Windows.Forms.Label();
			this.numericUpDownCorePort = new System.Windows.Forms.NumericUpDown();
			this.buttonHelp = new OfflineHost.BitmapButton();
			this.ipAddressControl = new IPAddressControlLib.IPAddressControl();
			this.labelMachine = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownCorePort)).BeginInit();
			this.SuspendLayout();
			// 
			// radioButtonMachineName
			// 
			this.radioButtonMachineName.BackColor = System.Drawing.Color.Transparent;
			this.radioButtonMachineName.Location = new System.Drawing.Point(24, 88);
			this.radioButtonMachineName.Name = "radioButtonMachineName";
			this.radioButtonMachineName.Size = new System.Drawing.Size(256, 24);
			this.radioButtonMachineName.TabIndex = 1;
			this.radioButtonMachineName.Text = "Machine Name";
			this.radioButtonMachineName.CheckedChanged += new System.EventHandler(this.radioButtonMachineName_CheckedChanged);
			// 
			// textBoxMachineName
			// 
			this.textBoxMachineName.Location = new System.Drawing.Point(40, 112);
			this.textBoxMachineName.MaxLength = 64;
			this.textBoxMachineName.Name = "textBoxMachineName";
			this.textBoxMachineName.Size = new System.Drawing.Size(112, 20);
			this.textBoxMachineName.TabIndex = 3;
			this.textBoxMachineName.Text = "";
			// 
			// radioButtonIPAddress
			// 
			this.radioButtonIPAddress.BackColor = System.Drawing.Color.Transparent;
			this.radioButtonIPAddress.Location = new System.Drawing.Point(24, 32);
			this.radioButtonIPAddress.Name = "radioButtonIPAddress";
			this.radioButtonIPAddress.Size = new System.Drawing.Size(256, 24);
			this.radioButtonIPAddress.TabIndex = 0;
			this.radioButtonIPAddress.TabStop = true;
			this.radioButtonIPAddress.Text = "IP Address";
			this.radioButtonIPAddress.CheckedChanged += new System.EventHandler(this.radioButtonIPAddress_CheckedChanged);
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
			this.buttonOK.Location = new System.Drawing.Point(8, 200);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.OffsetPressedContent = true;
			this.buttonOK.Padding = 5;
			this.buttonOK.Size = new System.Drawing.Size(80, 23);
			this.buttonOK.StretchImage = false;
			this.buttonOK.TabIndex = 6;
			this.buttonOK.Text = "OK";
			this.buttonOK.TextDropShadow = false;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.BackColor = System.Drawing.SystemColors.Control;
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
			this.buttonCancel.Location = new System.Drawing.Point(104, 200);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.OffsetPressedContent = true;
			this.buttonCancel.Padding = 5;
			this.buttonCancel.Size = new System.Drawing.Size(80, 23);
			this.buttonCancel.StretchImage = false;
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.TextDropShadow = false;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonFind
			// 
			this.buttonFind.BorderColor = System.Drawing.Color.DarkBlue;
			this.buttonFind.FocusRectangleEnabled = true;
			this.buttonFind.Image = null;
			this.buttonFind.ImageBorderColor = System.Drawing.Color.Chocolate;
			this.buttonFind.ImageBorderEnabled = true;
			this.buttonFind.ImageDropShadow = true;
			this.buttonFind.ImageFocused = null;
			this.buttonFind.ImageInactive = null;
			this.buttonFind.ImageMouseOver = null;
			this.buttonFind.ImageNormal = null;
			this.buttonFind.ImagePressed = null;
			this.buttonFind.InnerBorderColor = System.Drawing.Color.LightGray;
			this.buttonFind.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
			this.buttonFind.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
			this.buttonFind.Location = new System.Drawing.Point(160, 112);
			this.buttonFind.Name = "buttonFind";
			this.buttonFind.OffsetPressedContent = true;
			this.buttonFind.Padding = 5;
			this.buttonFind.Size = new System.Drawing.Size(24, 23);
			this.buttonFind.StretchImage = false;
			this.buttonFind.TabIndex = 4;
			this.buttonFind.Text = "...";
			this.buttonFind.TextDropShadow = true;
			this.buttonFind.Click += new System.EventHandler(this.buttonFind_Click);
			// 
			// labelCorePort
			// 
			this.labelCorePort.BackColor = System.Drawing.Color.Transparent;
			this.labelCorePort.Location = new System.Drawing.Point(24, 144);
			this.labelCorePort.Name = "labelCorePort";
			this.labelCorePort.Size = new System.Drawing.Size(256, 24);
			this.labelCorePort.TabIndex = 13;
			this.labelCorePort.Text = "Interact Xpress Port:";
			this.labelCorePort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numericUpDownCorePort
			// 
			this.numericUpDownCorePort.Location = new System.Drawing.Point(40, 168);
			this.numericUpDownCorePort.Maximum = new System.Decimal(new int[] {
																				   9999,
																				   0,
																				   0,
																				   0});
			this.numericUpDownCorePort.Minimum = new System.Decimal(new int[] {
																				  1024,
																				  0,
																				  0,
																				  0});
			this.numericUpDownCorePort.Name = "numericUpDownCorePort";
			this.numericUpDownCorePort.Size = new System.Drawing.Size(72, 20);
			this.numericUpDownCorePort.TabIndex = 5;
			this.numericUpDownCorePort.Value = new System.Decimal(new int[] {
																				1235,
																				0,
																				0,
																				0});
			this.numericUpDownCorePort.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownCorePort_Validating);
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
			this.buttonHelp.Location = new System.Drawing.Point(200, 200);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.OffsetPressedContent = true;
			this.buttonHelp.Padding = 5;
			this.buttonHelp.Size = new System.Drawing.Size(80, 23);
			this.buttonHelp.StretchImage = false;
			this.buttonHelp.TabIndex = 8;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.TextDropShadow = false;
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// ipAddressControl
			// 
			this.ipAddressControl.AutoSize = false;
			this.ipAddressControl.BackColor = System.Drawing.SystemColors.Window;
			this.ipAddressControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.ipAddressControl.Location = new System.Drawing.Point(40, 56);
			this.ipAddressControl.Name = "ipAddressControl";
			this.ipAddressControl.ReadOnly = false;
			this.ipAddressControl.Size = new System.Drawing.Size(108, 20);
			this.ipAddressControl.TabIndex = 2;
			// 
			// labelMachine
			// 
			this.labelMachine.BackColor = System.Drawing.Color.Transparent;
			this.labelMachine.Location = new System.Drawing.Point(16, 16);
			this.labelMachine.Name = "labelMachine";
			this.labelMachine.Size = new System.Drawing.Size(264, 16);
			this.labelMachine.TabIndex = 19;
			this.labelMachine.Text = "Interact Xpress Machine";
			// 
			// formAddMachine
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(290, 232);
			this.Controls.Add(this.labelMachine);
			this.Controls.Add(this.ipAddressControl);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.radioButtonIPAddress);
			this.Controls.Add(this.radioButtonMachineName);
			this.Controls.Add(this.buttonFind);
			this.Controls.Add(this.textBoxMachineName);
			this.Controls.Add(this.numericUpDownCorePort);
			this.Controls.Add(this.labelCorePort);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.GradientStartColor = System.Drawing.Color.LightGray;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "formAddMachine";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "AddMachine";
			this.Activated += new System.EventHandler(this.AddMachine_Activated);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownCorePort)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// If neither radio is checked, Machine keeps its earlier value.
			if(radioButtonIPAddress.Checked) {
				Machine = ipAddressControl.Text;
			} else if(radioButtonMachineName.Checked) {
				Machine = textBoxMachineName.Text;
			}
			CorePort = System.Convert.ToInt32(numericUpDownCorePort.Value);
			DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// The form is not closed here, because setting DialogResult on a modal form already
			// ends the dialog.
			DialogResult = DialogResult.Cancel;
		}

		private void AddMachine_Activated(object sender, System.EventArgs e) {
			if(m_AlreadyActivated) {
				return;
			}
			m_AlreadyActivated = true;
			buttonOK.Text = Helper.GetString(Define.STRINGID_OK);
			buttonCancel.Text = Helper.GetString(Define.STRINGID_CANCEL);
			buttonHelp.Text = Helper.GetString(Define.STRINGID_HELP);
			buttonFind.Text = Helper.GetString(Define.STRINGID_FIND);
			labelMachine.Text = string.Format(Helper.GetString(Define.STRINGID_LITTLEROCKMACHINE), "Interact Xpress");
			labelCorePort.Text = string.Format(Helper.GetString(Define.STRINGID_LITTLEROCKPORT), "Interact Xpress");
			radioButtonIPAddress.Text = Helper.GetString(Define.STRINGID_IPADDRESS);
			radioButtonMachineName.Text = Helper.GetString(Define.STRINGID_MACHINENAME);
			this.Text = Helper.GetString(Define.STRINGID_ADDMACHINE);
			// Setting Checked raises CheckedChanged when the value changes, but EnableControls is
			// still called below, so the inputs are correct even when no change occurs.
			radioButtonIPAddress.Checked = true;
			radioButtonMachineName.Checked = false;
			EnableControls();
		}

		private void buttonFind_Click(object sender, System.EventArgs e)
		{
			vbAccelerator.Components.Shell.FolderBrowser m_Browser = new vbAccelerator.Components.Shell.FolderBrowser();
			m_Browser.BrowseForComputer = true;
			m_Browser.NoNewFolderButton = true;
			m_Browser.Title = "Interact Xpress Manager";
			if(m_Browser.ShowDialog() == DialogResult.OK) {
				textBoxMachineName.Text = m_Browser.DisplayName;
			}
		}

		private void numericUpDownCorePort_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Clamps the typed value to 1024..9999. For example, 80 becomes 1024 and 12000 becomes
			// 9999.
			numericUpDownCorePort.Value = Math.Max(1024, numericUpDownCorePort.Value);
			numericUpDownCorePort.Value = Math.Min(9999, numericUpDownCorePort.Value);
		}

		/// <summary>
		/// Any state other than IP mode, including neither radio being checked, enables the name
		/// box and Find.
		/// </summary>
		private void EnableControls() {
			if(radioButtonIPAddress.Checked) {
				ipAddressControl.Enabled = true;
				textBoxMachineName.Enabled = false;
				buttonFind.Enabled = false;
			} else {
				ipAddressControl.Enabled = false;
				textBoxMachineName.Enabled = true;
				buttonFind.Enabled = true;
			}
		}

		private void radioButtonIPAddress_CheckedChanged(object sender, System.EventArgs e) {
			EnableControls();
		}

		private void radioButtonMachineName_CheckedChanged(object sender, System.EventArgs e) {
			EnableControls();
		}

		private void buttonHelp_Click(object sender, System.EventArgs e) {
			try {
				System.Windows.Forms.Help.ShowHelp(this, @"Help\Manager\cs\addmachine.html");
			} catch {
				// If the help page cannot be shown, a localized notice is displayed instead of an
				// exception.
				MessageBox.Show(this, Helper.GetString(Define.STRINGID_HELPDNE), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}
	}
}
