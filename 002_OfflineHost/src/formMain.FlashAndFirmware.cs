/*
 * Moves projects, drivers, firmware images and system.dat between this PC and a machine's flash
 * path, and drives the firmware-update and restart actions from the remote machine list. A caller
 * fills a TransferData, and FlashTransfer runs its steps in a fixed order, each guarded by one
 * continue flag so the first failure skips the rest. UpdateSystem builds such a TransferData after
 * its dialogs and version checks and hands it to Transfer. The FTP client events feed the shared
 * progress bar and honour the CancelTransfer flag. Restarts go out through Resolve, and
 * RestartMachineHandler answers device error replies by asking for credentials and sending the
 * request again.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Text;
using System.Windows.Forms;
using EnterpriseDT.Net.Ftp;

namespace OfflineHost
{
	/// <summary>
	/// Summary description for formMain.
	/// </summary>
	public partial class formMain : System.Windows.Forms.Form, MsHtmHstInterop.IDocHostUIHandler
	{
		/// <summary>
		/// Runs one transfer in the direction given by Put: Put copies to the machine's flash path,
		/// otherwise from it. Items is a bit set: 1 is the project, 16 the drivers, 256 the
		/// firmware and 4096 system.dat. Each step runs only while oContinue is still true, so the
		/// first failure skips every later step. Returns true only when all requested steps ran and
		/// the list refresh did not throw.
		/// </summary>
		private bool FlashTransfer(TransferData transferData)
		{
			// Set true only at the very end, after the list refresh, so any exception or early
			// return leaves the result false.
			bool oSucceeded = false;
			// A single gate for every later step: once any check or copy sets it false, no further
			// step runs.
			bool oContinue = true;

			try {
				RemoteMachineInfo machineInfo;
			
				string localProjectName;
				string remoteProjectName;
				string remotePath;
				
				string compressedProjectPath;
				string remoteProjectPath;
				
				// The remote list item carries its machine info in Tag, its flash root in Text and
				// the project name in the PROJECT column.
				machineInfo = (RemoteMachineInfo)transferData.RemoteItem.Tag;
				localProjectName = transferData.LocalProjectName;
				remoteProjectName = transferData.RemoteItem.SubItems[RemoteColumnIndex.PROJECT].Text;
				remotePath = transferData.RemoteItem.Text;

				// When fetching, the local project file is named after the remote project with the
				// .lrp extension. GetProjectAlreadyExists may replace this name.
				compressedProjectPath = Path.Combine(m_ProjectPath, remoteProjectName + ".lrp");
				// Project files live in a "Project" folder under the flash root, used as the
				// source on a fetch and as the target on a send.
				remoteProjectPath = Path.Combine(transferData.RemoteItem.Text, "Project");

				if (oContinue)
				{
					// An unreachable flash root stops the whole transfer before any dialog or file
					// work.
					if (!Directory.Exists(remotePath))
					{
						MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_DRIVENOTRESPONDING), remotePath), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						oContinue = false;
					}
				}

				// check if project with same name exists
				if (oContinue && !transferData.Put && (transferData.Items & TransferItems.PROJECT) != 0)
				{
					// tsFalse and tsError stop the transfer and tsTrue swaps in the path the user
					// chose. Any other result keeps the default name built from the remote
					// project.
					RenameOverwriteProjectResult result = GetProjectAlreadyExists(compressedProjectPath);
					switch (result.dialogResult)
					{
						case Types.TriState.tsFalse:
						case Types.TriState.tsError:
							oContinue = false;
							break;
						case Types.TriState.tsTrue:
							compressedProjectPath = result.projectPath;
							break;
					}
				}

				// if project is open close it
				if (oContinue && !transferData.Put && (transferData.Items & TransferItems.PROJECT) != 0 &&
					m_CurrentProject.ProjectOpen && m_CurrentProject.Local &&
					m_CurrentProject.ProjectName == Path.GetFileNameWithoutExtension(compressedProjectPath))
				{
					// CloseProject must run on the UI thread, so a worker thread marshals it
					// through Invoke and converts the boxed result to bool. If the close is
					// refused, the fetch stops rather than overwrite an open project. This runs
					// only when the open local project has the same name as the target file.
					if (this.InvokeRequired)
						oContinue = Convert.ToBoolean(this.Invoke(new CloseProjectCaller(CloseProject), 
							    new object[3] {CloseProjectPrompt.NONE, true, true}));
					else
						oContinue = CloseProject(CloseProjectPrompt.NONE, true, true);
				}

				// if system.dat is open close it 
				if (oContinue && !transferData.Put && (transferData.Items & TransferItems.SYSTEM_SETTINGS) != 0 && 
					m_CurrentProject.ProjectOpen && m_CurrentProject.Local)
					{
						// Both the marshalled and the direct call pass CloseProjectPrompt.FOR_ACTION.
						if (this.InvokeRequired)
							oContinue = Convert.ToBoolean(this.Invoke(new CloseProjectCaller(CloseProject), 
								new object[3] { CloseProjectPrompt.FOR_ACTION, true, true }));
						else					
							oContinue = CloseProject(CloseProjectPrompt.FOR_ACTION, true, true);	
				}

				// check if enough disk space
				if (oContinue && !transferData.Put)
				{
					// Sums the size of each project file on flash. This runs for every fetch,
					// including one without the project bit. A missing file makes FileInfo.Length
					// throw, which ends the transfer through the outer catch with only a log
					// entry.
					long projectTotalSize = 0;
					foreach (string fileName in Define.PROJECT_FILENAMES)
					{
						FileInfo fi = new FileInfo(Path.Combine(remoteProjectPath, fileName));
						projectTotalSize += Convert.ToInt64(fi.Length);
					}
					// Integer division drops the remainder: for example 1,500,000 bytes becomes
					// 1464 KB.
					projectTotalSize /= 1024; // kb

					// get free disk space on local machine
					long storageFreeSpace = 0; // kb
					try
					{
						// WMI is queried for the drive letter of m_ProjectPath, for example "C:".
						// Without a local drive letter the query fails and the space is not checked.
						ManagementObject item = new ManagementObject(string.Format("win32_logicaldisk.deviceid=\"{0}:\"", m_ProjectPath[0]));
						item.Get();
						storageFreeSpace = Convert.ToInt64(item["FreeSpace"])/1024;
					}
					catch (Exception e)
					{
						Helper.LogException(e, Define.LOG_LEVEL.WARNING, "Unable to get free disk space");
						// Treating free space as unlimited means the size check below can never
						// refuse when WMI fails.
						storageFreeSpace = long.MaxValue;
					}
					// Equal sizes are also refused. The early return skips the transfer-failed
					// status text.
					if (projectTotalSize >= storageFreeSpace)
					{
						MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_NOTENOUGHLOCALFREESPACE), remoteProjectName), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						return false;
					}
				}

				// check if enough disk space to send system
				if (oContinue && transferData.Put && (transferData.Items & TransferItems.SYSTEM) != 0)
				{
					// The nk.bin already on flash will be overwritten, so its size is credited
					// back. For example, an old 20,000 KB image and a new 24,000 KB file need
					// 4,000 KB, and the send is refused when machineInfo.FreeDiskSpace is 4,000 or
					// less.
					long freeSpace = 0;
					long sysSize = 0; // kb
					if (File.Exists(Path.Combine(remotePath, "nk.bin")))
					{
						FileInfo fi = new FileInfo(Path.Combine(remotePath, "nk.bin"));
						freeSpace = Convert.ToInt64(fi.Length);
						freeSpace /= 1024;
					}
					sysSize = 0;
					// The chosen file is read from DEPLOYABLESYSTEM_DIR. If it is missing, Length
					// throws and the outer catch ends the transfer.
					FileInfo sysFileInfo = new FileInfo(Path.Combine(DEPLOYABLESYSTEM_DIR, transferData.SystemFileName));
					// get system file size
					sysSize = Convert.ToInt64(sysFileInfo.Length);
					sysSize /= 1024;
					if ((sysSize - freeSpace) >= machineInfo.FreeDiskSpace)
					{
						MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_NOTENOUGHREMOTEFREESPACE), remotePath, transferData.SystemFileName), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						return false;
					}
				}

				// copy project
				if (oContinue && (transferData.Items & TransferItems.PROJECT) != 0)
				{
					// A scratch folder for unpacked or gathered project files. The finally block
					// below removes it whether the step succeeds or fails.
					string tempFolder = Path.Combine(FLASHWORKING_DIR, ".ftpworking");
					try 
					{
						if (transferData.Put)
						{
							// A project is sent only to flash that already holds an nk.bin image.
							// Otherwise the user is warned and later steps are skipped.
							if (File.Exists(Path.Combine(remotePath, "nk.bin")))
							{
								SetStatusText(string.Format(Helper.GetString(Define.STRINGID_SENDINGPROJECT), localProjectName, remotePath));

								// The compressed project is unpacked into the scratch folder, and
								// its contents are then copied over the flash Project folder.
								ExtractProjectFilesAsync(transferData.CompressedProjectPath, tempFolder);
								// copy files to project directory
								CopyProjectFiles(tempFolder, remoteProjectPath, true);
							}
							else
							{
								// firmware not exists
								MessageBoxShow(Helper.GetString(Define.STRINGID_NOVALIDFIRMWAREFILE), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
								oContinue = false;
							}
						}
						else
						{
							SetStatusText(string.Format(Helper.GetString(Define.STRINGID_GETTINGPROJECT), remoteProjectName, remotePath));
							// copy project from flash to temp folder
							CopyProjectFiles(remoteProjectPath, tempFolder, true);
							try
							{
								string projectName;

								projectName = Path.GetFileNameWithoutExtension(compressedProjectPath);
								// The project database is the file at PROJECTDB_NAME_INDEX in the
								// project file list. Its Name is updated before the files are
								// compressed again.
								string projectFileName = Path.Combine(tempFolder, Define.PROJECT_FILENAMES[Define.PROJECTDB_NAME_INDEX]); // project name sb in first file
								StringBuilder msg;
								// set project name to filename
								string sql = string.Format("UPDATE Project SET Name='{0}';", projectName.Replace("'", "''"));
								m_TemplateHMISystemModModule.Call_DAT_ExecuteSQL(projectFileName, sql, out msg);
							}
							catch (Exception e)
							{
								// Failing to rename only logs a warning. The fetch goes on with
								// the database name unchanged.
								Helper.LogException(e, Define.LOG_LEVEL.WARNING, "Unable to set project name");								
							}
							// The gathered files are compressed again and copied over
							// compressedProjectPath, replacing any file already there.
							string compressedProj = CompressProjectFiles(tempFolder);
							File.Copy(compressedProj, compressedProjectPath, true);
						}
					}
					catch (Exception e)
					{
						// Any project step error shows one generic message, logs at critical level
						// and stops the later steps. The scratch folder is still removed in
						// finally.
						MessageBoxShow(Helper.GetString(Define.STRINGID_ERRORDURINGPROJECTTRANSFER), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(e, Define.LOG_LEVEL.CRITICAL, "Unable to transfer project");
						oContinue = false;
					}
					finally
					{
						if (Directory.Exists(tempFolder))
							Directory.Delete(tempFolder, true);
					}
				}

				// copy drivers
				if (oContinue && transferData.Put && (transferData.Items & TransferItems.DRIVERS) != 0)
				{
					try
					{
						// Drivers are sent one by one into a Drivers folder on flash, which is
						// created when first needed. Local driver files that no longer exist are
						// skipped without a message.
						foreach (string driverFile in transferData.Drivers)
						{
							SetStatusText(string.Format(Helper.GetString(Define.STRINGID_SENDINGDRIVER), Path.GetFileNameWithoutExtension(driverFile), remotePath));
							if (File.Exists(driverFile))
							{								
								string remoteDriverDir = Path.Combine(remotePath, "Drivers");
								string remoteDriverFile = Path.Combine(remoteDriverDir, Path.GetFileName(driverFile));
								if (!Directory.Exists(remoteDriverDir))
									Directory.CreateDirectory(remoteDriverDir);
								FileCopyWithProgress(driverFile, remoteDriverFile);
							}
						}
					}
					catch (Exception e)
					{
						MessageBoxShow(Helper.GetString(Define.STRINGID_ERRORDURINGPROJECTTRANSFER), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(e, Define.LOG_LEVEL.CRITICAL, "Unable to transfer driver");
						oContinue = false;
					}
				}

				// copy firmware
				if (oContinue && transferData.Put && (transferData.Items & TransferItems.SYSTEM) != 0)
				{
					// Whatever the chosen file is called, it is written to flash as nk.bin, the
					// same name the project send and the space check look for.
					string localSys = Path.Combine(DEPLOYABLESYSTEM_DIR, transferData.SystemFileName);
					string remoteSys = Path.Combine(remotePath, "nk.bin");
					try 
					{
						SetStatusText(string.Format(Helper.GetString(Define.STRINGID_SENDINGSYSTEM), transferData.SystemFileName, remotePath));

						FileCopyWithProgress(localSys, remoteSys);
					}
					catch (Exception e)
					{
						MessageBoxShow(Helper.GetString(Define.STRINGID_ERRORDURINGPROJECTTRANSFER), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(e, Define.LOG_LEVEL.CRITICAL, "Unable to transfer firmware file");
						oContinue = false;
					}
				}

				if (oContinue && (transferData.Items & TransferItems.SYSTEM_SETTINGS) != 0)
				{
					m_DontResetStatusMessage = true;

					try 
					{
						SetStatusText(string.Format(Helper.GetString(Define.STRINGID_SENDINGSYSTEM), "system.dat", remotePath));

						string sourceSysDat;
						string destSysDat;
						// On a send the application folder's system.dat is copied to flash; on a
						// fetch the file on flash is copied into the application folder.
						if (transferData.Put)
						{
							sourceSysDat = Path.Combine(Application.StartupPath, "system.dat");
							destSysDat = Path.Combine(Path.Combine(remotePath, "System"), "system.dat");
						}
						else
						{
							destSysDat = Path.Combine(Application.StartupPath, "system.dat");
							sourceSysDat = Path.Combine(Path.Combine(remotePath, "System"), "system.dat");
						}
						// A fetch overwrites the application folder's own system.dat with the
						// machine's copy.
						FileCopyWithProgress(sourceSysDat, destSysDat);
					}
					catch (Exception e)
					{
						MessageBoxShow(Helper.GetString(Define.STRINGID_ERRORDURINGPROJECTTRANSFER), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(e, Define.LOG_LEVEL.CRITICAL, "Unable to transfer firmware file");
						oContinue = false;
					}
				}

				m_DontResetStatusMessage = true;
				try 
				{
					// once completed, add project to listview and GetProjectInfo
					if (oContinue)
					{
						// After a send, the remote item's info is read again from flash. After a
						// fetch, the new project file is added to the local list. If this throws,
						// the result stays false and the status shows the transfer failed.
						if (transferData.Put)
						{
							GetProjectInfoFromFlash(transferData.RemoteItem);
						}
						else
						{
							AddProjectToLocalList(compressedProjectPath, true, true);
						}
						oSucceeded = true;
					}
				}
				catch (Exception e)
				{
					Helper.LogException(e, Define.LOG_LEVEL.CRITICAL, "Unable to transfer");
					oContinue = false;
				}
				
				if (oSucceeded)
					SetStatusText(Helper.GetString(Define.STRINGID_TRANSFERCOMPLETE));
				else
					SetStatusText(Helper.GetString(Define.STRINGID_TRANSFERFAILED));
				
				m_DontResetStatusMessage = true;
			} 
			catch (Exception e)
			{
				// Exceptions not caught by a step, such as those from the size checks, are only
				// logged here, and false is returned.
				Helper.LogException(e, Define.LOG_LEVEL.WARNING, "FlashTransfer failed");
			}
			return oSucceeded;
		}
		
		#region ftpClient events
		private void ftpClient_TransferStarted(object sender, EventArgs e)
		{			
			EnterpriseDT.Net.Ftp.FTPClient f = (EnterpriseDT.Net.Ftp.FTPClient)sender;					
			ReinitProgressBar();
			// The progress range is one step per buffer plus one. For example, 100,000 bytes with
			// a 4,096-byte buffer gives 100000/4096 = 24, plus 1 = 25 steps.
			IncreaseProgressCount(Convert.ToInt32(f.CurrentFileSize / f.TransferBufferSize) + 1);
		}

		private void ftpClient_TransferComplete(object sender, EventArgs e)
		{			
			ReinitProgressBar();
		}

		private void ftpClient_BytesTransferred(object sender, BytesTransferredEventArgs bytesTransferred) 
		{
			// Each BytesTransferred event advances the bar by one step, matching the per-buffer
			// count set when the transfer started.
			IncrementProgressBar();

			// Cancel the transfer if the user has clicked the Cancel button
			if (CancelTransfer)
			{
				EnterpriseDT.Net.Ftp.FTPClient f = (EnterpriseDT.Net.Ftp.FTPClient)sender;
				// The flag is checked on every block, so a cancel takes effect at the next block
				// boundary.
				f.CancelTransfer();
			}
		}
		#endregion ftpClient events

		#region Send Firmware Events
		/// <summary>
		/// Checks the selection and the available .bin files, refreshes the selected machine's
		/// versions, shows the send-firmware dialog, runs version checks that may ask the user or
		/// read settings from the device, and then starts a system transfer.
		/// </summary>
		private void UpdateSystem()
		{
			// Collects the network and time/date settings read from the device before an upgrade.
			// It stays empty unless that branch runs, and is passed on as TransferData.SQL.
			string sql = "";
			// validate system selection
			if (listViewRemoteProjectList.SelectedItems.Count == 0)
			{
				MessageBoxShow(Helper.GetString(Define.STRINGID_SELECTPROJECT), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				return;
			}
			// Firmware images are looked for under the application's "System Files\Bin" folder.
			// The folder must exist and hold at least one .bin file.
			string systemFileFolder = Path.Combine(Application.StartupPath, Path.Combine("System Files", "Bin"));
			if (!Directory.Exists(systemFileFolder))
			{
				MessageBoxShow(Helper.GetString(Define.STRINGID_NOAVAILABLEFIRMWAREFILES), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				return;
			}
			string[] files = Directory.GetFiles(systemFileFolder, "*.bin");
			if (files.Length == 0)
			{
				MessageBoxShow(Helper.GetString(Define.STRINGID_NOAVAILABLEFIRMWAREFILES), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				return;
			}
			RemoteMachineInfo machineInfo = (RemoteMachineInfo)listViewRemoteProjectList.SelectedItems[0].Tag;

			if (machineInfo.Flash)
			{
				// The path is built by string concatenation, so the machine's flash root in Text
				// must already end with a separator for this to name its nk.bin.
				FirmwareBinVer.Form1.VersionInfo info = Helper.GetBinFileVersionB(listViewRemoteProjectList.SelectedItems[0].Text + "nk.bin");
				if (info.formatType != FirmwareBinVer.Form1.FormatType.NotFound && info.formatType != FirmwareBinVer.Form1.FormatType.UnKnown && info.platformVersion != null && info.firmwareVersion != null)
				{
					string[] platformVersions = info.platformVersion.Split(new char[] { '.' });
					string[] firmwareVersions = info.firmwareVersion.Split(new char[] { '.' });

					if (firmwareVersions.Length >= 4 && platformVersions.Length >= 4)
					{
						machineInfo.PlatformVersion1 = Convert.ToInt32(platformVersions[0]);
						machineInfo.PlatformVersion2 = Convert.ToInt32(platformVersions[1]);
						machineInfo.PlatformVersion3 = Convert.ToInt32(platformVersions[2]);
						machineInfo.PlatformVersion4 = Convert.ToInt32(platformVersions[3]);

						machineInfo.FirmwareVersion1 = Convert.ToInt32(firmwareVersions[0]);
						machineInfo.FirmwareVersion2 = Convert.ToInt32(firmwareVersions[1]);
						machineInfo.FirmwareVersion3 = Convert.ToInt32(firmwareVersions[2]);
						machineInfo.FirmwareVersion4 = Convert.ToInt32(firmwareVersions[3]);
					}
				}
			}

			ArrayList availSystFiles; 
			string currentPlatformVersion; 
			string currentFirmwareVersion; 
			// Builds the list of firmware files the machine can take from its version info. An
			// empty list means there is nothing newer to offer.
			Helper.GetFirmwareFilenames(machineInfo, out availSystFiles, out currentPlatformVersion, out currentFirmwareVersion);

			if (availSystFiles.Count == 0)
			{
				MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_MACHINEFULLYUPGRADED), machineInfo.MachineName), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				return;
			}

			this.SetStatusText(Helper.GetString(Define.STRINGID_INITIATINGUPDATESYSTEM));

			formSendFirmware newFrmSendFirmware = new formSendFirmware();
			// -1 means no machine is preselected. Machines shown as disconnected are left out, and
			// the dialog index of the selected item is recorded.
			newFrmSendFirmware.SelectedRemoteMachine = -1;
			// The dialog is prefilled with the credentials used the previous time.
			newFrmSendFirmware.UseRemoteStartupUser = m_LastUseRemoteStartupUser;
			newFrmSendFirmware.Username = m_LastRemoteUsername;
			newFrmSendFirmware.Password = m_LastRemotePassword;
			newFrmSendFirmware.SystemFilePath = DEPLOYABLESYSTEM_DIR;

			for (int i = 0; i < listViewRemoteProjectList.Items.Count; i++)
			{
				if (listViewRemoteProjectList.Items[i].ImageIndex != ProjectStatusImageIndex.DISCONNECTED) 
				{
					int addedIndex = newFrmSendFirmware.RemoteMachineList.Add(listViewRemoteProjectList.Items[i]);
					if (listViewRemoteProjectList.Items[i].Selected)
						newFrmSendFirmware.SelectedRemoteMachine = addedIndex;
				}
			}

			if (newFrmSendFirmware.RemoteMachineList.Count == 0)
			{
				MessageBoxShow(Helper.GetString(Define.STRINGID_NOAVAILABLEMACHINES), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				return;
			}

			if (newFrmSendFirmware.ShowDialog(this) == DialogResult.OK &&
				newFrmSendFirmware.SelectedSystemFileName.Length > 0)
			{
				// The machine picked in the dialog, which may differ from the one selected in the
				// list, is used from here on.
				ListViewItem item = (ListViewItem)newFrmSendFirmware.RemoteMachineList[newFrmSendFirmware.SelectedRemoteMachine];
				
				machineInfo = (RemoteMachineInfo)item.Tag;

				// The entered credentials are kept on the form for the next dialog and stored on
				// the machine info for this transfer.
				m_LastUseRemoteStartupUser = newFrmSendFirmware.UseRemoteStartupUser;
				m_LastRemoteUsername = newFrmSendFirmware.Username;
				m_LastRemotePassword = newFrmSendFirmware.Password;

				machineInfo.UseRemoteStartupUser = newFrmSendFirmware.UseRemoteStartupUser;
				machineInfo.RemoteUsername = newFrmSendFirmware.Username;
				machineInfo.RemotePassword = newFrmSendFirmware.Password;

				// Determine if there probably is a platform version mismatch.
				// This is used for 1.5.0 to 1.6.0+ upgrades.  If the version can't be figured out then let the OS do the version mismatch checking.
				// If it's a .bin file, then we can't really tell what the platform version was exactly, so let the OS do the version mismatch checking.
				if (machineInfo.Flash)
				{
					// This reads nk.bin of the machine picked in the dialog.
					FirmwareBinVer.Form1.VersionInfo selMachFileVersionInfo = Helper.GetBinFileVersionB(item.Text + "nk.bin");
					// The chosen local file's version is compared with the machine's nk.bin. Only
					// the first three platform parts count, so 1.5.0.x against 1.6.0.y prompts,
					// and the prompt defaults to No.
					FirmwareBinVer.Form1.VersionInfo locFileVersionInfo = Helper.GetBinFileVersionB(Path.Combine(systemFileFolder, newFrmSendFirmware.SelectedSystemFileName));
					if (selMachFileVersionInfo.IsValid && locFileVersionInfo.IsValid)
					{
						string[] selMachPlatformVersions = selMachFileVersionInfo.platformVersion.Split(new char[] { '.' });
						string[] locFilePlatformVersions = locFileVersionInfo.platformVersion.Split(new char[] { '.' });
						// 1st 3 values are what count.  Desc values are any build specifics that don't cause upgrade downtime.
						if ((selMachPlatformVersions.Length >= 3 && locFilePlatformVersions.Length >= 3) &&
							(Convert.ToInt32(selMachPlatformVersions[0]) != Convert.ToInt32(locFilePlatformVersions[0]) ||		// major version
							 Convert.ToInt32(selMachPlatformVersions[1]) != Convert.ToInt32(locFilePlatformVersions[1]) ||		// minor version
							 Convert.ToInt32(selMachPlatformVersions[2]) != Convert.ToInt32(locFilePlatformVersions[2])))		// build version
						{
							if (MessageBox.Show(
								string.Format(Helper.GetString(Define.STRINGID_PLATFORMCONFLICT), 
											  newFrmSendFirmware.SelectedSystemFileName,
											  locFileVersionInfo.platformVersion,
											  selMachFileVersionInfo.platformVersion),
								"Interact Xpress Manager", 
								MessageBoxButtons.YesNo, 
								MessageBoxIcon.Question, 
								MessageBoxDefaultButton.Button2
							   ) == DialogResult.No)
							{
								this.SetStatusText(Helper.GetString(Define.STRINGID_READY));
								return;
							}
						}
					
						// If we are upgrading from 1.5.0, show the following message.
						if (Helper.CompareVersions(selMachFileVersionInfo.firmwareVersion, "1.6.0") <= 0 &&
							MessageBox.Show(
								Helper.GetString(Define.STRINGID_FIRMWARE_NET_WARNING), 
								"Interact Xpress Manager", 
								MessageBoxButtons.YesNo, 
								MessageBoxIcon.Question, 
								MessageBoxDefaultButton.Button2
							   ) == DialogResult.No)
						{
							this.SetStatusText(Helper.GetString(Define.STRINGID_READY));
							return;
						}
					}
				}
				else
				{
					// XpressWebGetNetworkSettings and XpressWebGetTimeDateSettings are only supported on firmware versions 1.6.0 or higher.
					if (Helper.CompareVersions(machineInfo.FirmwareVersion1, machineInfo.FirmwareVersion2, machineInfo.FirmwareVersion3, 1, 6, 0) <= 0)
					{
						// Machines that report firmware 1.6.0 or lower are handled here, with the
						// chosen file's own version read from its .bin. When that file is newer
						// than 1.6.0, the device's network and time/date settings are fetched
						// first. Any failure shows a message, resets the status to Ready and
						// aborts.
						FirmwareBinVer.Form1.VersionInfo sentFileVersionInfo = Helper.GetBinFileVersionB(Path.Combine(systemFileFolder, newFrmSendFirmware.SelectedSystemFileName));
						if (sentFileVersionInfo.IsValid && Helper.CompareVersions(sentFileVersionInfo.firmwareVersion, "1.6.0") > 0)
						{
							string sess_Id = "";
							// A session id is needed for every later web call. Unless the startup
							// user is used, the session must also log in with the stored
							// credentials.
							if (Helper.XpressWebGetSessionID(machineInfo.ipAddress.ToString(), ref sess_Id) == Helper.XpressWebStatus.Succeeded)
							{
								if (!machineInfo.UseRemoteStartupUser)
								{
									if (Helper.XpressWebLogin(machineInfo.ipAddress.ToString(), ref sess_Id, machineInfo.RemoteUsername, machineInfo.RemotePassword) != Helper.XpressWebStatus.Succeeded)
									{
										MessageBox.Show(Helper.GetString(Define.STRINGID_INVALIDUSERNAMEPASSWORD));
										this.SetStatusText(Helper.GetString(Define.STRINGID_READY));
										return;
									}
								}
								// An empty session id after the steps above is treated as a failed
								// update.
								if (sess_Id.Length > 0)
								{
									Helper.XpressWebStatus retcode = Helper.XpressWebGetNetworkSettings(machineInfo.ipAddress.ToString(), ref sess_Id, ref sql);
									if (retcode == Helper.XpressWebStatus.AccessDenied)
									{
										MessageBox.Show(Helper.GetString(Define.STRINGID_INVALIDUSERNAMEPASSWORD));
										this.SetStatusText(Helper.GetString(Define.STRINGID_READY));
										return;
									}
									else if (retcode != Helper.XpressWebStatus.Succeeded)
									{
										MessageBox.Show(Helper.GetString(Define.STRINGID_FIRMWARE_UPDATE_FAILED));
										this.SetStatusText(Helper.GetString(Define.STRINGID_READY));
										return;
									}

									string chk_sql = "";
									retcode = Helper.XpressWebGetTimeDateSettings(machineInfo.ipAddress.ToString(), ref sess_Id, ref chk_sql);
									if (retcode == Helper.XpressWebStatus.AccessDenied)
									{
										MessageBox.Show(Helper.GetString(Define.STRINGID_INVALIDUSERNAMEPASSWORD));
										this.SetStatusText(Helper.GetString(Define.STRINGID_READY));
										return;
									}
									else if (retcode != Helper.XpressWebStatus.Succeeded)
									{
										MessageBox.Show(Helper.GetString(Define.STRINGID_FIRMWARE_UPDATE_FAILED));
										this.SetStatusText(Helper.GetString(Define.STRINGID_READY));
										return;
									}
									// The saved settings are joined as network settings followed
									// by time/date settings.
									sql += chk_sql;
								}
								else
								{
									MessageBox.Show(Helper.GetString(Define.STRINGID_FIRMWARE_UPDATE_FAILED));
									this.SetStatusText(Helper.GetString(Define.STRINGID_READY));
									return;
								}
							}
							else
							{
								MessageBox.Show(Helper.GetString(Define.STRINGID_FIRMWARE_UPDATE_FAILED));
								this.SetStatusText(Helper.GetString(Define.STRINGID_READY));
								return;
							}
						}
						// display msg to confirm they want to upgrade since the taregt machine (must be 1.5.0) will fail without the net settings applied prior.
						// Get the network configuration data and the time date configuration data from the target machine is what we do normally for 1.6.0 and above. It doesn't appear to 
						//   be supported for 1.5.0.  So currently we require the users to preserve those settings manually.
						else if (Helper.CompareVersions(machineInfo.FirmwareVersion1, machineInfo.FirmwareVersion2, 0, 1, 5, 0) == 0 && sentFileVersionInfo.IsValid && Helper.CompareVersions(sentFileVersionInfo.firmwareVersion, "1.6.0") == 0)
						{
							// Reached when the machine's first two parts are 1.5, with the third
							// treated as 0, and the chosen file is exactly 1.6.0. For example, a
							// 1.5.2 machine with a 1.6.0 file gets this warning, which defaults to
							// No.
							if (MessageBox.Show(
								Helper.GetString(Define.STRINGID_FIRMWARE_NET_WARNING),
								"Interact Xpress Manager", 
								MessageBoxButtons.YesNo, 
								MessageBoxIcon.Question, 
								MessageBoxDefaultButton.Button2
							   ) == DialogResult.No)
							{
								this.SetStatusText(Helper.GetString(Define.STRINGID_READY));
								return;
							}
						}
					}
				}
				
				// A send with the SYSTEM bit added carries the file name and any saved settings
				// SQL into Transfer.
				TransferData newTransferData = new TransferData();
				newTransferData.Put = true;
				newTransferData.Items |= TransferItems.SYSTEM;
				newTransferData.RemoteItem = item;
				newTransferData.SystemFileName = newFrmSendFirmware.SelectedSystemFileName;
				newTransferData.SQL = sql;
				
				Transfer(newTransferData, ProgressSteps.SEND_SYSTEM);
			}
		}
		#endregion Send Firmware Events

		#region Restart Events
		/// <summary>
		/// Restarts the first selected machine after an OK/Cancel confirmation that defaults to
		/// Cancel.
		/// </summary>
		private void RestartMachine()
		{
			// validate system selection
			if (listViewRemoteProjectList.SelectedItems.Count == 0)
			{
				MessageBoxShow(Helper.GetString(Define.STRINGID_SELECTPROJECT), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				return;
			}

			ListViewItem item = listViewRemoteProjectList.SelectedItems[0];
			RemoteMachineInfo machineInfo = (RemoteMachineInfo)item.Tag;

			if (MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_CONFIRMRESTART), machineInfo.MachineName), "Interact Xpress Manager", 
				MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.OK)
			{
				RestartMachineRequest(item);
			}
		}

		/// <summary>
		/// Sends the restart request for the item through Resolve. Exceptions are only logged under
		/// the machine's name.
		/// </summary>
		private void RestartMachineRequest(ListViewItem item)
		{
			RemoteMachineInfo machineInfo = (RemoteMachineInfo)item.Tag;

			try
			{
				Resolve(NetworkDataType.RESTART, item);
			}
			catch (Exception e)
			{
				Helper.LogException(e, Define.LOG_LEVEL.CRITICAL, "Unable to restart " + machineInfo.MachineName);
			}
		}

		/// <summary>
		/// Compares the device reply by exact string. Two replies turn off the startup user, three
		/// of them show a warning, and each of the five known error replies opens the login dialog.
		/// Any other reply leaves this handler with nothing to do.
		/// </summary>
		private void RestartMachineHandler(ListViewItem item, string ResponseString)
		{			
			bool mustGetLogin = false;
			RemoteMachineInfo machineInfo = (RemoteMachineInfo)item.Tag;
			if (ResponseString == "<error text=\"login required\" />")
			{
				machineInfo.UseRemoteStartupUser = false;
				mustGetLogin = true;
			}
			else if (ResponseString == "<error text=\"startup no edit\" />")
			{
				machineInfo.UseRemoteStartupUser = false;
				mustGetLogin = true;
				MessageBoxShow(Helper.GetString(Define.STRINGID_REMOTESTARTUPUSERNOEDITPERMISSIONS), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
			else if (ResponseString == "<error text=\"invalid login\" />") 
			{
				mustGetLogin = true;
				MessageBoxShow(Helper.GetString(Define.STRINGID_INVALIDUSERNAMEPASSWORD), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
			else if (ResponseString == "<error text=\"no edit\" />") 
			{
				mustGetLogin = true;
				MessageBoxShow(Helper.GetString(Define.STRINGID_NOEDITPERMISSIONS), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
			else if (ResponseString == "<error text=\"no remote\" />") 
			{
				mustGetLogin = true;
				MessageBoxShow(Helper.GetString(Define.STRINGID_NOREMOTEPERMISSIONS), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}

			if (mustGetLogin)
			{
				formRemoteLogin frmLogin = new formRemoteLogin();
				frmLogin.Username = machineInfo.RemoteUsername;
				frmLogin.Password = machineInfo.RemotePassword;

				// After OK, the new credentials are stored and the request is sent again, so
				// repeated login errors keep asking until the user cancels.
				if (frmLogin.ShowDialog(this) == DialogResult.OK)
				{
					machineInfo.RemoteUsername = frmLogin.Username;
					machineInfo.RemotePassword = frmLogin.Password;
					RestartMachineRequest(item);
				}
			}
		}
		#endregion Restart Events
	}
}
