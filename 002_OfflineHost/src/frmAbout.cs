/*
 * Shows an about box with the product version and a Flash player version supplied by the caller.
 * The constructor keeps "Not Found" when the caller passes "0". On load, the version starts as the
 * executing assembly's file version. If the machine-wide registry key holds all four version
 * parts, those values replace it; otherwise the file version is written there. Only major.minor is
 * displayed, with the third part appended when it is nonzero.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace OfflineHost {
	/// <summary>
	/// Summary description for frmAbout.
	/// </summary>
	public class frmAbout : OfflineHost.GradientFormEx {
		private System.Windows.Forms.Label lblProductVersion;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Label ProductVersionTXT;
		private System.Windows.Forms.Label FlashPlayerVersionTXT;
		private System.Windows.Forms.Label lblFlashPlayerVersion;
		public System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pictureBox3;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private string m_FlashPlayerVersion = "Not Found";

		public frmAbout(string flashPlayerVersion) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// "0" marks an absent player, and any other string, even an empty one, is shown as
			// given.
			if(flashPlayerVersion != "0") {
				m_FlashPlayerVersion = flashPlayerVersion;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing) {
				if(components != null) {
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAbout));
			this.lblProductVersion = new System.Windows.Forms.Label();
			this.lblInfo = new System.Windows.Forms.Label();
			this.ProductVersionTXT = new System.Windows.Forms.Label();
			this.FlashPlayerVersionTXT = new System.Windows.Forms.Label();
			this.lblFlashPlayerVersion = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// lblProductVersion
			// 
			this.lblProductVersion.BackColor = System.Drawing.Color.White;
			this.lblProductVersion.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblProductVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblProductVersion.Location = new System.Drawing.Point(367, 28);
			this.lblProductVersion.Name = "lblProductVersion";
			this.lblProductVersion.Size = new System.Drawing.Size(89, 19);
			this.lblProductVersion.TabIndex = 1;
			this.lblProductVersion.Text = "lblProductVersion";
			// 
			// lblInfo
			// 
			this.lblInfo.BackColor = System.Drawing.Color.Transparent;
			this.lblInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblInfo.Location = new System.Drawing.Point(295, 96);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(112, 16);
			this.lblInfo.TabIndex = 4;
			this.lblInfo.Text = " Copyright (c) 2007";
			// 
			// ProductVersionTXT
			// 
			this.ProductVersionTXT.AutoSize = true;
			this.ProductVersionTXT.BackColor = System.Drawing.Color.Transparent;
			this.ProductVersionTXT.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ProductVersionTXT.Location = new System.Drawing.Point(251, 28);
			this.ProductVersionTXT.Name = "ProductVersionTXT";
			this.ProductVersionTXT.Size = new System.Drawing.Size(126, 16);
			this.ProductVersionTXT.TabIndex = 7;
			this.ProductVersionTXT.Text = "Product Version :";
			// 
			// FlashPlayerVersionTXT
			// 
			this.FlashPlayerVersionTXT.AutoSize = true;
			this.FlashPlayerVersionTXT.BackColor = System.Drawing.Color.Transparent;
			this.FlashPlayerVersionTXT.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FlashPlayerVersionTXT.Location = new System.Drawing.Point(222, 51);
			this.FlashPlayerVersionTXT.Name = "FlashPlayerVersionTXT";
			this.FlashPlayerVersionTXT.Size = new System.Drawing.Size(160, 16);
			this.FlashPlayerVersionTXT.TabIndex = 8;
			this.FlashPlayerVersionTXT.Text = "Flash Player Version :";
			// 
			// lblFlashPlayerVersion
			// 
			this.lblFlashPlayerVersion.BackColor = System.Drawing.Color.White;
			this.lblFlashPlayerVersion.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblFlashPlayerVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblFlashPlayerVersion.Location = new System.Drawing.Point(367, 51);
			this.lblFlashPlayerVersion.Name = "lblFlashPlayerVersion";
			this.lblFlashPlayerVersion.Size = new System.Drawing.Size(89, 19);
			this.lblFlashPlayerVersion.TabIndex = 9;
			this.lblFlashPlayerVersion.Text = "lblFlashPlayerVersion";
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(295, 108);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(166, 16);
			this.label1.TabIndex = 14;
			this.label1.Text = " Seldelio Fennotor Corporation";
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(298, 120);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(228, 16);
			this.label2.TabIndex = 15;
			this.label2.Text = "Electromechanical Automaion Division";
			// 
			// pictureBox3
			// 
			this.pictureBox3.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox3.Image = ((System.Drawing.Image)(OfflineHost.Properties.Resources.RGBgoldblk_tagline));
			this.pictureBox3.Location = new System.Drawing.Point(30, 116);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(196, 10);
			this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox3.TabIndex = 16;
			this.pictureBox3.TabStop = false;
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox2.Image = ((System.Drawing.Image)(OfflineHost.Properties.Resources.SeldelioGoldBar));
			this.pictureBox2.Location = new System.Drawing.Point(0, 138);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(491, 20);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox2.TabIndex = 11;
			this.pictureBox2.TabStop = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox1.Image = ((System.Drawing.Image)(OfflineHost.Properties.Resources.SmallSeldelioLogo));
			this.pictureBox1.ImageLocation = "";
			this.pictureBox1.Location = new System.Drawing.Point(30, 28);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(160, 60);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 10;
			this.pictureBox1.TabStop = false;
			// 
			// frmAbout
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.Gainsboro;
			this.ClientSize = new System.Drawing.Size(491, 159);
			this.Controls.Add(this.pictureBox3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.lblFlashPlayerVersion);
			this.Controls.Add(this.FlashPlayerVersionTXT);
			this.Controls.Add(this.ProductVersionTXT);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.lblProductVersion);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.GradientStartColor = System.Drawing.Color.LightGray;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAbout";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About Interact Xpress Manager";
			this.Load += new System.EventHandler(this.frmAbout_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void frmAbout_Load(object sender, System.EventArgs e) {
			object val_Major;
			object val_Minor;
			object val_SubMinor;
			object val_Build;
			int major = 1;
			int minor = 6;
			int subminor = 0;
			int build = 1100;
			
			lblFlashPlayerVersion.Text = m_FlashPlayerVersion;
			//
			// Version
			//
			string myLastPath;
			System.Reflection.Assembly asyMyAss = 
				System.Reflection.Assembly.GetExecutingAssembly();
			myLastPath = asyMyAss.Location;
			System.Diagnostics.FileVersionInfo myFileVersion = 
				System.Diagnostics.FileVersionInfo.GetVersionInfo(myLastPath);
			// The file version parts replace the literal defaults above before anything reads
			// them.
			major = myFileVersion.FileMajorPart;
			minor = myFileVersion.FileMinorPart;
			subminor = myFileVersion.FileBuildPart;
			build = myFileVersion.FilePrivatePart;
			// A user without rights to the machine-wide key is shown the file version.
			try {
				// CreateSubKey opens the key with write access, creating it if it is missing,
				// which is why an access exception can arise here.
				Microsoft.Win32.RegistryKey regKeyAppRoot = 
					Microsoft.Win32.Registry.LocalMachine.CreateSubKey
						(@"Software\TELBEZO Seldelio Automation\Interact Xpress Manager");
				if(regKeyAppRoot != null) {
					val_Major = regKeyAppRoot.GetValue("Major");
					val_Minor = regKeyAppRoot.GetValue("Minor");
					val_SubMinor = regKeyAppRoot.GetValue("SubMinor");
					val_Build = regKeyAppRoot.GetValue("Build");
					// All four values must be present, or none of them are used.
					if((val_Major != null) && (val_Minor != null) && 
						(val_SubMinor != null) & (val_Build != null)) {
						major = System.Convert.ToInt32(val_Major);
						minor = System.Convert.ToInt32(val_Minor);
						subminor = System.Convert.ToInt32(val_SubMinor);
						build = System.Convert.ToInt32(val_Build);
					} else {
						// Seeds the key with the file version so later loads read these same
						// values back.
						regKeyAppRoot.SetValue("Major", major);
						regKeyAppRoot.SetValue("Minor", minor);
						regKeyAppRoot.SetValue("SubMinor", subminor);
						regKeyAppRoot.SetValue("Build", build);
					}
					regKeyAppRoot.Close();
				}
			} catch(System.UnauthorizedAccessException) {
			}
			lblProductVersion.Text = major.ToString() + "." + minor.ToString();
			if(subminor != 0) {
				lblProductVersion.Text += "." + subminor.ToString();
			}
		}
	}
}
