/*
 * Copies a project, system settings, drivers and firmware between this PC and a remote machine
 * over FTP, in the direction chosen by transferData.Put. FTPTransfer runs as one long sequence: a
 * client check before uploads, then connect, then log in, then a fixed chain of steps that each
 * change to a server folder and send or fetch one file. After login, the local loginSuccess flag
 * also serves as a go-ahead flag: every later step runs only while it is true and clears it on
 * failure, so one failed step skips all the steps after it. Uploads announce each file's size, and
 * in most cases its MD5, with SITE XSIZ and XMD5 commands before the data is sent. The method
 * returns true only when the final stage is reached with the flag still set.
 */
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Text;
using System;
using System.Threading;
using System.Management;
using System.Security.Cryptography;
using EnterpriseDT.Net.Ftp;
using Types = OfflineHost.Types;
using Define = OfflineHost.Define;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;

namespace OfflineHost
{
	public partial class formMain : System.Windows.Forms.Form, MsHtmHstInterop.IDocHostUIHandler
	{
		#region FTPTransfer
		/// <summary>
		/// Returns false on any early refusal, on a failed step, or on an exception, which is
		/// logged and not rethrown. It blocks in polling loops and checks InvokeRequired before
		/// closing a project, so it can run off the UI thread.
		/// </summary>
		private bool FTPTransfer(TransferData transferData)
		{
			bool retValue = false;
			// Set by whichever login succeeds and then reused as the go-ahead flag for every later
			// step; once it is false, nothing more is transferred.
			bool loginSuccess = false;
			RemoteMachineInfo remoteMachineInfo;
			string localProjectName;
			string remoteProjectName;
			string remoteProjectNameLRP;
			FTPClient ftpClient;
			string messageBoxText;
			RemoteLoginResult remoteLoginResult;
			long spaceNeeded;
			long spaceRemaining;
			ManagementObject disk;
			string downloadPath;
			RenameOverwriteProjectResult renameOverwriteProjectResult;
			string ftpWorkingPath;
			string ftpWorkingFile;
			FileStream compressedProjectXCEStream;
			MD5 md5;
			string md5Hash;
			string projectName;
			string projectDatabasePath;
			string updateNameSQL;
			StringBuilder errorString;
			string tempPath;
			string compressedProject;
			long kernelLength;
			FileInfo fi;
			byte[] asciiBytes;
			MemoryStream asciiStream;
			MD5 md5ForSQL;
			string md5HashForSQL;
			MD5 md5CEDrivers;
			string md5HashCEDrivers;
			FileStream fileStreamCEDrivers;
			string compressedDriverFile;
			string ftpFilePath;
			string xceFilePath;
			MD5 md5XCE;
			string md5HashXCE;
			FileStream xceStream;
			try
			{
				// The list item's Tag must hold a RemoteMachineInfo; any other type throws here,
				// and the outer catch returns false.
				remoteMachineInfo = (RemoteMachineInfo)transferData.RemoteItem.Tag;
				localProjectName = transferData.LocalProjectName;
				remoteProjectName = transferData.RemoteItem.SubItems[RemoteColumnIndex.PROJECT].Text;
				remoteProjectNameLRP = transferData.RemoteItem.Text;
				// The default local target is <project>.lrp in m_ProjectPath, e.g. remote project
				// Line1 gives m_ProjectPath\Line1.lrp; the duplicate check below may replace this
				// path.
				downloadPath = Path.Combine(m_ProjectPath, remoteProjectName + ".lrp");
				if (!Directory.Exists(m_ProjectPath))
					Directory.CreateDirectory(m_ProjectPath);

				// Only uploads first ask the remote side about other connected clients; downloads
				// go straight to connecting.
				if (transferData.Put == true)
				{
					SetStatusText(string.Format(Helper.GetString(Define.STRINGID_DETERMININGSTATUSOFCLIENTS), remoteProjectNameLRP));
					// Reset to qsUnknown before the request, so the loop below waits for a fresh
					// answer instead of reading the previous transfer's result.
					m_KillOtherClients = Types.QuadState.qsUnknown;
					KillOtherClients(transferData.RemoteItem);
					// Polls every 10 ms with no timeout; the loop ends only when something other
					// than this loop sets m_KillOtherClients to a value other than qsUnknown.
					while (m_KillOtherClients == Types.QuadState.qsUnknown)
						System.Threading.Thread.Sleep(10);
					// qsError shows a warning and stops, with a different message when firmware is
					// part of the transfer; qsFalse stops without a message; any other state lets
					// the upload go on.
					switch (m_KillOtherClients)
					{
						case Types.QuadState.qsError:
							if ((transferData.Items & TransferItems.SYSTEM) != 0)
								MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_MACHINEUPDATEBYOTHERS), remoteProjectNameLRP), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
							else
								MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_MACHINENOTRESPONDING), remoteProjectNameLRP), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
							retValue = false;
							return retValue;
						case Types.QuadState.qsFalse:
							retValue = false;
							return retValue;
						default:
							break;
					}
				}

				SetStatusText(string.Format(Helper.GetString(Define.STRINGID_CONNECTINGTOMACHINE), remoteProjectNameLRP));
				ftpClient = new FTPClient(remoteMachineInfo.ipAddress.ToString(), -1, 120000);
				// Polls every 10 ms until the connection leaves the CONNECTING state; only ERROR
				// is treated as a failure here.
				while (ftpClient.IsConnected() == FTPConnectionState.CONNECTING)
					System.Threading.Thread.Sleep(10);
				if (ftpClient.IsConnected() == FTPConnectionState.ERROR)
				{
					MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_MACHINENOTRESPONDING), remoteProjectNameLRP), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
					retValue = false;
					return retValue;
				}

				IncrementProgressBar();
				// The progress handlers are attached only after a successful connection, so every
				// transfer below reports through them.
				ftpClient.TransferStarted += new EventHandler(ftpClient_TransferStarted);
				ftpClient.TransferComplete += new EventHandler(ftpClient_TransferComplete);
				ftpClient.BytesTransferred += new BytesTransferredHandler(ftpClient_BytesTransferred);

				// login
				SetStatusText(Helper.GetString(Define.STRINGID_LOGIN));
				// Downloads always try the fixed startup-user login first. Uploads use it only
				// when the machine is set to use the remote startup user, and otherwise use the
				// username/password block below instead.
				if ((transferData.Put == false && loginSuccess == false) || (transferData.Put == true && remoteMachineInfo.UseRemoteStartupUser == true))
				{
					try
					{
						ftpClient.Login("$OFFLINE$", "$OFFLINE$");
						loginSuccess = true;
					}
					catch (FTPException ex)
					{
						// For uploads, a failed login is shown to the user. For downloads it is
						// only logged, because the next blocks retry with other credentials. For
						// an upload, loginSuccess stays false, so no later step runs.
						if (transferData.Put == true)
						{
							messageBoxText = "";
							switch (ex.ReplyCode)
							{
								// 332 is the standard FTP reply for a login that needs an account,
								// and 532 for storing files that needs one; both map to
								// startup-user messages.
								case 332:
									messageBoxText = Helper.GetString(Define.STRINGID_REMOTESTARTUPUSERREQUIREDLOGON);
									break;
								case 532:
									messageBoxText = Helper.GetString(Define.STRINGID_REMOTESTARTUPUSERNOEDITPERMISSIONS);
									break;
								default:
									messageBoxText = ex.Message;
									break;
							}
							MessageBoxShow(messageBoxText, "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						}
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to login using runtime startup user");
					}
					catch (System.Exception ex)
					{
						// Unlike an FTP reply error, any other failure ends the transfer at once.
						MessageBoxShow(Helper.GetString(Define.STRINGID_ERRORDURINGPROJECTTRANSFER), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to login using runtime startup user");
						retValue = false;
						return retValue;
					}
				}
				// For downloads this runs only if the startup-user login above failed, since
				// loginSuccess is tested after that block; for uploads it is the only login when
				// the startup user is not used.
				if ((transferData.Put == false && loginSuccess == false) || (transferData.Put == true && remoteMachineInfo.UseRemoteStartupUser == false))
				{
					try
					{
						ftpClient.Login(remoteMachineInfo.RemoteUsername, remoteMachineInfo.RemotePassword);
						loginSuccess = true;
					}
					catch (FTPException ex)
					{
						if (transferData.Put == true)
						{
							messageBoxText = "";
							switch (ex.ReplyCode)
							{
								// 530 is the standard FTP "not logged in" reply, shown here as a
								// wrong user name or password.
								case 530:
									messageBoxText = Helper.GetString(Define.STRINGID_INVALIDUSERNAMEPASSWORD);
									break;
								case 532:
									messageBoxText = Helper.GetString(Define.STRINGID_NOEDITPERMISSIONS);
									break;
								default:
									messageBoxText = ex.Message;
									break;
							}
							MessageBoxShow(messageBoxText, "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						}
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to login using username/password");
					}
					catch (System.Exception ex)
					{
						MessageBoxShow(Helper.GetString(Define.STRINGID_ERRORDURINGPROJECTTRANSFER), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to login using username/password");
						retValue = false;
						return retValue;
					}
				}
				// Last attempt for downloads: the user is asked for credentials, pre-filled with
				// the stored ones. Cancelling leaves loginSuccess false, so every step is skipped
				// and the transfer reports failure.
				if (transferData.Put == false && loginSuccess == false)
				{
					remoteLoginResult = RemoteLoginShow(remoteMachineInfo.RemoteUsername, remoteMachineInfo.RemotePassword);
					try
					{
						if (remoteLoginResult.dialogResult == DialogResult.OK)
						{
							// Accepted credentials are written into the shared RemoteMachineInfo
							// before the login attempt, so they are kept even if that login then
							// fails.
							remoteMachineInfo.RemoteUsername = remoteLoginResult.username;
							remoteMachineInfo.RemotePassword = remoteLoginResult.password;
							ftpClient.Login(remoteMachineInfo.RemoteUsername, remoteMachineInfo.RemotePassword);
							loginSuccess = true;
						}
					}
					catch (FTPException ex)
					{
						messageBoxText = "";
						switch (ex.ReplyCode)
						{
							case 530:
								messageBoxText = Helper.GetString(Define.STRINGID_INVALIDUSERNAMEPASSWORD);
								break;
							case 532:
								messageBoxText = Helper.GetString(Define.STRINGID_NOEDITPERMISSIONS);
								break;
							default:
								messageBoxText = ex.Message;
								break;
						}
						MessageBoxShow(messageBoxText, "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to login using username/password");
					}
					catch (System.Exception ex)
					{
						MessageBoxShow(Helper.GetString(Define.STRINGID_ERRORDURINGPROJECTTRANSFER), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to login using username/password");
						retValue = false;
						return retValue;
					}
				}
				IncrementProgressBar();

				// find project folder
				if ((loginSuccess == true) && (transferData.Items & TransferItems.PROJECT) != 0)
				{
					// Both directions work in the server's Project folder. Changing to the root
					// first makes the relative folder name resolve the same way whichever folder
					// the session was in.
					SetStatusText(Helper.GetString(Define.STRINGID_CHANGEDIRECTORY));
					try
					{
						ftpClient.ChDir("\\");
						ftpClient.ChDir("Project");
					}
					catch (FTPException ex)
					{
						MessageBoxShow(ex.Message, "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to change FTP folder to Project");
						// A folder error does not return here; clearing the flag skips the
						// remaining steps and lets the method reach its normal failure status.
						loginSuccess = false;
					}
					catch (System.Exception ex)
					{
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to change FTP folder to Project");
						loginSuccess = false;
					}
				}

				// find system folder
				if ((loginSuccess == true) && (transferData.Put == false) && (transferData.Items & TransferItems.SYSTEM_SETTINGS) != 0)
				{
					// Only downloads use this step; uploads change to System later, after the
					// firmware steps.
					SetStatusText(Helper.GetString(Define.STRINGID_CHANGEDIRECTORY));
					try
					{
						ftpClient.ChDir("\\");
						ftpClient.ChDir("System");
					}
					catch (FTPException ex)
					{
						MessageBoxShow(ex.Message, "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to change FTP folder to System");
						loginSuccess = false;
					}
					catch (System.Exception ex)
					{
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to change FTP folder to System");
						loginSuccess = false;
					}
				}

				// okay, is the project file too big?
				if ((loginSuccess == true) && (transferData.Put == false) && (transferData.Items & TransferItems.PROJECT) != 0)
				{
					spaceNeeded = 0;
					try
					{
						ftpClient.CurrentFileSize = ftpClient.Size(remoteProjectName + ".lrp");
						// Bytes are turned into KB by integer division, e.g. 5,000,000 bytes gives
						// 4882; a file under 1024 bytes counts as 0.
						spaceNeeded = Convert.ToInt64(ftpClient.CurrentFileSize / 1024);
					}
					catch (FTPException ex)
					{
						MessageBoxShow(ex.Message, "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to get file size");
						// If the size cannot be read, spaceNeeded stays 0, so the check below
						// refuses only when no free space is reported; the cleared flag still
						// skips the transfer.
						loginSuccess = false;
					}
					catch (System.Exception ex)
					{
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to get file size");
						loginSuccess = false;
					}

					spaceRemaining = 0;
					try
					{
						// The WMI key uses the first character of m_ProjectPath as the drive
						// letter, e.g. C:\Projects gives deviceid "C:". FreeSpace is reported in
						// bytes and is divided to KB to match spaceNeeded.
						disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + m_ProjectPath[0] + ":\"");
						disk.Get();
						spaceRemaining = Convert.ToInt64(disk["FreeSpace"]) / 1024;
					}
					catch (System.Exception ex)
					{
						Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to get free disk space");
						spaceRemaining = long.MaxValue;
					}
					// A failed free-space query does not refuse the download; a file as big as
					// the free space or bigger is refused.
					if (spaceNeeded >= spaceRemaining)
					{
						MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_NOTENOUGHLOCALFREESPACE), remoteProjectName), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						retValue = false;
						return retValue;
					}
				}

				// has a project with this name already been downloaded?
				if ((loginSuccess == true) && (transferData.Put == false) && (transferData.Items & TransferItems.PROJECT) != 0)
				{
					// Asks about an existing file at downloadPath: tsFalse and tsError cancel the
					// download, tsTrue switches to the path the user chose, and any other answer
					// keeps the default path.
					renameOverwriteProjectResult = GetProjectAlreadyExists(downloadPath);
					switch (renameOverwriteProjectResult.dialogResult)
					{
						case Types.TriState.tsFalse:
						case Types.TriState.tsError:
							loginSuccess = false;
							break;
						case Types.TriState.tsTrue:
							downloadPath = renameOverwriteProjectResult.projectPath;
							break;
						default:
							break;
					}
				}

				// if the project is already open, close it
				if ((loginSuccess == true) && (transferData.Put == false) && (transferData.Items & TransferItems.PROJECT) != 0 && m_CurrentProject.ProjectOpen == true && m_CurrentProject.Local == true && m_CurrentProject.ProjectName == Path.GetFileNameWithoutExtension(downloadPath))
				{
					// Only an open local project whose name matches the target file is closed.
					// From a worker thread, CloseProject is marshalled to the UI thread with
					// Invoke and its boxed result is converted back to bool; a false result stops
					// the download.
					if (this.InvokeRequired)
						loginSuccess = Convert.ToBoolean(this.Invoke(new CloseProjectCaller(this.CloseProject), new object[] { CloseProjectPrompt.NONE, true, true }));
					else
						loginSuccess = CloseProject(CloseProjectPrompt.NONE, true, true);
				}
				if ((loginSuccess == true) && (transferData.Put == false) && (transferData.Items & TransferItems.SYSTEM_SETTINGS) != 0)
				{
					// Downloading system settings closes any open local project, with the
					// FOR_ACTION prompt rather than NONE; a false result stops the transfer.
					m_DontResetStatusMessage = true;
					if (m_CurrentProject.ProjectOpen == true && m_CurrentProject.Local == true)
					{
						if (this.InvokeRequired)
							loginSuccess = Convert.ToBoolean(this.Invoke(new CloseProjectCaller(this.CloseProject), new object[] { CloseProjectPrompt.FOR_ACTION, true, true }));
						else
							loginSuccess = CloseProject(CloseProjectPrompt.FOR_ACTION, true, true);
					}
				}

				// transfer the project file
				if ((loginSuccess == true) && (transferData.Items & TransferItems.PROJECT) != 0)
				{
					// Downloads are written first into a per-project working folder and copied to
					// downloadPath only after Get returns; for downloads, finally deletes that
					// folder.
					ftpWorkingPath = GetFolderPath(".getworking", remoteProjectName);
					ftpWorkingFile = Path.Combine(ftpWorkingPath, remoteProjectName + ".lrp");
					compressedProjectXCEStream = null;
					m_DontResetStatusMessage = true;
					try
					{
						// Binary mode keeps the .lrp bytes unchanged, and passive mode has the
						// server open the data port; each later transfer sets both again.
						ftpClient.TransferType = FTPTransferType.BINARY;
						ftpClient.ConnectMode = FTPConnectMode.PASV;
						if (transferData.Put == true)
						{
							SetStatusText(string.Format(Helper.GetString(Define.STRINGID_SENDINGPROJECT), localProjectName, remoteProjectNameLRP));
							md5 = MD5.Create();
							compressedProjectXCEStream = File.OpenRead(transferData.CompressedProjectPath);
							// ComputeHash reads the stream to its end. That does no harm, because
							// Put below opens the file by path; the stream stays open until
							// finally closes it.
							md5Hash = EncodeHexString(md5.ComputeHash(compressedProjectXCEStream));
							// The byte length and hex MD5 are sent as SITE XSIZ and XMD5 before
							// the data. Every upload below follows the same pattern, except
							// system.dat, which sends only XSIZ.
							ftpClient.Site("XSIZ " + compressedProjectXCEStream.Length);
							ftpClient.Site("XMD5 " + md5Hash);
							ShowPanelButton(true);
							// The remote file is named after the local project, not the remote
							// one, e.g. local project Mixer is uploaded as Mixer.lrp.
							ftpClient.Put(transferData.CompressedProjectPath, localProjectName + ".lrp");
						}
						else
						{
							SetStatusText(string.Format(Helper.GetString(Define.STRINGID_GETTINGPROJECT), remoteProjectName, remoteProjectNameLRP));
							ShowPanelButton(true);
							ftpClient.Get(ftpWorkingFile, remoteProjectName + ".lrp");
							// Overwrites any existing file at downloadPath.
							File.Copy(ftpWorkingFile, downloadPath, true);

							// fix up project name
							projectName = Path.GetFileNameWithoutExtension(downloadPath);
							try
							{
								// The database in the downloaded package still holds the remote
								// project's name. The package is therefore unpacked, the Project
								// table's Name set to the local file name, and the result repacked
								// over downloadPath.
								tempPath = GetFolderPath(".renameworking", projectName);
								if (ExtractProjectFilesAsync(downloadPath, tempPath) == true)
								{
									projectDatabasePath = Path.Combine(tempPath, Define.PROJECT_FILENAMES[Define.PROJECTDB_NAME_INDEX]);
									// Single quotes are doubled for the SQL literal, e.g. Tank's
									// Line becomes 'Tank''s Line'.
									updateNameSQL = "UPDATE Project SET Name='" + projectName.Replace("'", "''") + "';";
									// The errorString output is not read here; the package is
									// repacked whatever the update reports.
									m_TemplateHMISystemModModule.Call_DAT_ExecuteSQL(projectDatabasePath, updateNameSQL, out errorString);

									compressedProject = CompressProjectFiles(tempPath);
									// Only an existing compressed result replaces the download;
									// otherwise the file copied from the server stays as it is.
									if (File.Exists(compressedProject))
									{
										File.Copy(compressedProject, downloadPath, true);
									}

									if (Directory.Exists(tempPath))
										Directory.Delete(tempPath, true);
								}
							}
							catch (System.Exception ex)
							{
								// A renaming failure only logs a warning; the downloaded file is
								// kept and the transfer can still count as successful.
								Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to set project name");
							}
						}
					}
					catch (FTPException ex)
					{
						MessageBoxShow(ex.Message, "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to transfer project");
						loginSuccess = false;
					}
					catch (System.Exception ex)
					{
						MessageBoxShow(Helper.GetString(Define.STRINGID_ERRORDURINGPROJECTTRANSFER), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to transfer project");
						loginSuccess = false;
					}
					finally
					{
						// The cancel panel button is hidden and the hash stream closed on every
						// path; only downloads have a working folder to remove.
						ShowPanelButton(false);
						if (compressedProjectXCEStream != null)
							compressedProjectXCEStream.Close();
						if (transferData.Put == false && Directory.Exists(ftpWorkingPath))
							Directory.Delete(ftpWorkingPath, true);
					}
				}

				// download system.dat
				if ((loginSuccess == true) && (transferData.Put == false) && (transferData.Items & TransferItems.SYSTEM_SETTINGS) != 0)
				{
					// Reuses the project's working folder for system.dat; the downloaded file then
					// overwrites system.dat next to the application.
					ftpWorkingPath = GetFolderPath(".getworking", remoteProjectName);
					ftpWorkingFile = Path.Combine(ftpWorkingPath, "system.dat");
					m_DontResetStatusMessage = true;
					ftpClient.TransferType = FTPTransferType.BINARY;
					ftpClient.ConnectMode = FTPConnectMode.PASV;
					try
					{
						SetStatusText(string.Format(Helper.GetString(Define.STRINGID_GETTINGPROJECT), "system.dat", remoteProjectNameLRP));
						ShowPanelButton(true);
						ftpClient.Get(ftpWorkingFile, "system.dat");
						File.Copy(ftpWorkingFile, Path.Combine(Application.StartupPath, "system.dat"), true);
						loginSuccess = true;
					}
					catch (FTPException ex)
					{
						MessageBoxShow(ex.Message, "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to transfer system.dat");
						loginSuccess = false;
					}
					catch (System.Exception ex)
					{
						MessageBoxShow(Helper.GetString(Define.STRINGID_ERRORDURINGPROJECTTRANSFER), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to transfer system.dat");
						loginSuccess = false;
					}
					finally
					{
						ShowPanelButton(false);
						if (transferData.Put == false && Directory.Exists(ftpWorkingPath))
							Directory.Delete(ftpWorkingPath, true);
					}
				}

				// find drivers folder
				if ((loginSuccess == true) && (transferData.Put == true) && (transferData.Items & TransferItems.DRIVERS) != 0)
				{
					// Driver packages are only uploaded, into the server's Drivers folder.
					SetStatusText(Helper.GetString(Define.STRINGID_CHANGEDIRECTORY));
					try
					{
						ftpClient.ChDir("\\");
						ftpClient.ChDir("Drivers");
					}
					catch (FTPException ex)
					{
						MessageBoxShow(ex.Message, "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to change FTP folder to Drivers");
						loginSuccess = false;
					}
					catch (System.Exception ex)
					{
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to change FTP folder to Drivers");
						loginSuccess = false;
					}
				}

				// transfer CE drivers
				if ((loginSuccess == true) && (transferData.Put == true) && (transferData.Items & TransferItems.DRIVERS) != 0)
				{
					fileStreamCEDrivers = null;
					compressedDriverFile = "";
					m_DontResetStatusMessage = true;
					try
					{
						// The package is built in the application's COMM Server\CE Drivers folder
						// as Drivers.dpk, and finally deletes it again whether or not the upload
						// succeeds. If CompressDriverFiles returns false, nothing is sent and the
						// flag stays true, so later steps still run.
						compressedDriverFile = Path.Combine(Path.Combine(Application.StartupPath, "COMM Server\\CE Drivers"), "Drivers.dpk");
						if (CompressDriverFiles(compressedDriverFile, transferData.Drivers) == true)
						{
							ftpClient.TransferType = FTPTransferType.BINARY;
							ftpClient.ConnectMode = FTPConnectMode.PASV;

							ShowPanelButton(true);
							// The status text names only the first selected driver, without its
							// extension.
							SetStatusText(string.Format(Helper.GetString(Define.STRINGID_SENDINGDRIVER), Path.GetFileNameWithoutExtension(transferData.Drivers[0].ToString()), remoteProjectNameLRP));
							if (File.Exists(compressedDriverFile))
							{
								if (fileStreamCEDrivers != null)
									fileStreamCEDrivers.Close();
								md5CEDrivers = MD5.Create();
								fileStreamCEDrivers = File.OpenRead(compressedDriverFile);
								md5HashCEDrivers = EncodeHexString(md5CEDrivers.ComputeHash(fileStreamCEDrivers));
								ftpClient.Site("XSIZ " + fileStreamCEDrivers.Length);
								ftpClient.Site("XMD5 " + md5HashCEDrivers);
								// The remote name is the package's file name, Drivers.dpk.
								ftpClient.Put(compressedDriverFile, Path.GetFileName(compressedDriverFile));
							}
						}
					}
					catch (FTPException ex)
					{
						MessageBoxShow(ex.Message, "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to transfer driver");
						loginSuccess = false;
					}
					catch (System.Exception ex)
					{
						MessageBoxShow(Helper.GetString(Define.STRINGID_ERRORDURINGPROJECTTRANSFER), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to transfer driver");
						loginSuccess = false;
					}
					finally
					{
						ShowPanelButton(false);
						if (fileStreamCEDrivers != null)
							fileStreamCEDrivers.Close();
						if (File.Exists(compressedDriverFile))
							File.Delete(compressedDriverFile);
					}
				}

				// find root folder
				if ((loginSuccess == true) && (transferData.Put == true) && (transferData.Items & TransferItems.SYSTEM) != 0)
				{
					SetStatusText(Helper.GetString(Define.STRINGID_CHANGEDIRECTORY));
					try
					{
						// The firmware steps work in the server's Root folder; the SQL script and
						// nk.bin below are both written relative to it.
						ftpClient.ChDir("\\");
						ftpClient.ChDir("Root");
					}
					catch (FTPException ex)
					{
						MessageBoxShow(ex.Message, "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to change FTP folder to Root");
						loginSuccess = false;
					}
					catch (System.Exception ex)
					{
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to change FTP folder to Root");
						loginSuccess = false;
					}
				}

				// okay, is firmware file bigger than available space?
				if ((loginSuccess == true) && (transferData.Put == true) && (transferData.Items & TransferItems.SYSTEM) != 0)
				{
					kernelLength = 0;
					try
					{
						// The size of the firmware already on the remote machine, in KB; the check
						// below counts it as space the new image will reuse.
						kernelLength = Convert.ToInt64(ftpClient.Size("nk.bin") / 1024);
					}
					catch (FTPException ex)
					{
						MessageBoxShow(ex.Message, "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to get file size");
						// If the size cannot be read, kernelLength stays 0 and the flag is
						// cleared, but the space check below still runs and can still return with
						// its own message.
						loginSuccess = false;
					}
					catch (System.Exception ex)
					{
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to get file size");
						loginSuccess = false;
					}

					spaceNeeded = 0;
					// A missing local firmware file makes FileInfo.Length throw; the outer catch
					// then only logs and returns false.
					fi = new System.IO.FileInfo(Path.Combine(DEPLOYABLESYSTEM_DIR, transferData.SystemFileName));
					spaceNeeded = Convert.ToInt64(fi.Length);
					spaceNeeded /= 1024;
					// Refuses when the growth reaches the remote free space, which must therefore
					// be in KB. E.g. new 30720 KB, current 28000 KB and free 2000 KB gives 2720 >=
					// 2000, so the upload is refused.
					if (spaceNeeded - kernelLength >= remoteMachineInfo.FreeDiskSpace)
					{
						MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_NOTENOUGHREMOTEFREESPACE), remoteProjectNameLRP, transferData.SystemFileName), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						retValue = false;
						return retValue;
					}
				}

				// transfer system SQL script
				if ((loginSuccess == true) && (transferData.Put == true) && (transferData.Items & TransferItems.SYSTEM) != 0 && transferData.SQL.Length > 0)
				{
					// An empty SQL string skips this step; the script is sent as ASCII bytes from
					// memory, not from a file.
					asciiBytes = Encoding.ASCII.GetBytes(transferData.SQL);
					asciiStream = new MemoryStream(asciiBytes);
					m_DontResetStatusMessage = true;
					try
					{
						ftpClient.TransferType = FTPTransferType.BINARY;
						ftpClient.ConnectMode = FTPConnectMode.PASV;

						SetStatusText(string.Format(Helper.GetString(Define.STRINGID_SENDINGSYSTEM), transferData.SystemFileName, remoteProjectNameLRP));
						ShowPanelButton(true);
						md5ForSQL = MD5.Create();
						md5HashForSQL = EncodeHexString(md5ForSQL.ComputeHash(asciiStream));
						// XSIZ uses the character count, which equals the byte count for plain
						// ASCII text.
						ftpClient.Site("XSIZ " + transferData.SQL.Length);
						ftpClient.Site("XMD5 " + md5HashForSQL);
						// ComputeHash left the stream at its end; without rewinding, Put would
						// send no bytes.
						asciiStream.Seek(0, SeekOrigin.Begin);
						// Written as System\system.sql relative to Root, before the kernel upload
						// below.
						ftpClient.Put(asciiStream, @"System\system.sql");
					}
					catch (FTPException ex)
					{
						System.Windows.Forms.MessageBox.Show(this, ex.Message, "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to transfer firmware file");
						loginSuccess = false;
					}
					catch (System.Exception ex)
					{
						System.Windows.Forms.MessageBox.Show(this, Helper.GetString(Define.STRINGID_ERRORDURINGPROJECTTRANSFER), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to transfer firmware file");
						loginSuccess = false;
					}
					finally
					{
						ShowPanelButton(false);
						if (asciiStream != null)
							asciiStream.Close();
					}
				}

				// transfer kernel
				if ((loginSuccess == true) && (transferData.Put == true) && (transferData.Items & TransferItems.SYSTEM) != 0)
				{
					xceStream = null;
					m_DontResetStatusMessage = true;
					try
					{
						ftpClient.TransferType = FTPTransferType.BINARY;
						ftpClient.ConnectMode = FTPConnectMode.PASV;

						SetStatusText(string.Format(Helper.GetString(Define.STRINGID_SENDINGSYSTEM), transferData.SystemFileName, remoteProjectNameLRP));
						ShowPanelButton(true);
						md5XCE = MD5.Create();
						xceFilePath = Path.Combine(DEPLOYABLESYSTEM_DIR, transferData.SystemFileName);
						xceStream = File.OpenRead(xceFilePath);
						md5HashXCE = EncodeHexString(md5XCE.ComputeHash(xceStream));
						ftpClient.Site("XSIZ " + xceStream.Length);
						ftpClient.Site("XMD5 " + md5HashXCE);
						// The firmware image is always uploaded as nk.bin, whatever its local file
						// name, replacing the file measured above.
						ftpClient.Put(xceFilePath, "nk.bin");
					}
					catch (FTPException ex)
					{
						MessageBoxShow(ex.Message, "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to transfer firmware file");
						loginSuccess = false;
					}
					catch (System.Exception ex)
					{
						MessageBoxShow(Helper.GetString(Define.STRINGID_ERRORDURINGPROJECTTRANSFER), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to transfer firmware file");
						loginSuccess = false;
					}
					finally
					{
						ShowPanelButton(false);
						if (xceStream != null)
							xceStream.Close();
					}
				}

				// find system folder
				if ((loginSuccess == true) && (transferData.Put == true) && (transferData.Items & TransferItems.SYSTEM_SETTINGS) != 0)
				{
					SetStatusText(Helper.GetString(Define.STRINGID_CHANGEDIRECTORY));
					try
					{
						// Changes from Root to the System folder, so this step has to stay after
						// the firmware steps that rely on Root.
						ftpClient.ChDir("\\");
						ftpClient.ChDir("System");
					}
					catch (FTPException ex)
					{
						MessageBoxShow(ex.Message, "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to change FTP folder to System");
						loginSuccess = false;
					}
					catch (System.Exception ex)
					{
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to change FTP folder to System");
						loginSuccess = false;
					}
				}

				// transfer system file
				if ((loginSuccess == true) && (transferData.Put == true) && (transferData.Items & TransferItems.SYSTEM_SETTINGS) != 0)
				{
					xceStream = null;
					// A fresh .ftpworking folder under TEMPLATE_DIR holds a copy of the
					// application's system.dat; finally removes it again.
					tempPath = Path.Combine(TEMPLATE_DIR, ".ftpworking");
					m_DontResetStatusMessage = true;
					try
					{
						if (Directory.Exists(tempPath) == true)
							Directory.Delete(tempPath, true);
						Directory.CreateDirectory(tempPath);

						ftpClient.TransferType = FTPTransferType.BINARY;
						ftpClient.ConnectMode = FTPConnectMode.PASV;

						SetStatusText(string.Format(Helper.GetString(Define.STRINGID_SENDINGSYSTEM), "system.dat", remoteProjectNameLRP));
						ShowPanelButton(true);
						ftpWorkingFile = Path.Combine(tempPath, "system.dat");
						ftpFilePath = Path.Combine(Application.StartupPath, "system.dat");
						File.Copy(ftpFilePath, ftpWorkingFile, true);
						// The stream is opened only to read the length for XSIZ; no XMD5 is sent
						// for system.dat.
						xceStream = File.OpenRead(ftpWorkingFile);
						ftpClient.Site("XSIZ " + xceStream.Length);
						ftpClient.Put(ftpWorkingFile, "system.dat");
					}
					catch (FTPException ex)
					{
						MessageBoxShow(ex.Message, "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to transfer firmware file");
						loginSuccess = false;
					}
					catch (System.Exception ex)
					{
						MessageBoxShow(Helper.GetString(Define.STRINGID_ERRORDURINGPROJECTTRANSFER), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to transfer firmware file");
						loginSuccess = false;
					}
					finally
					{
						ShowPanelButton(false);
						if (xceStream != null)
							xceStream.Close();
						if (Directory.Exists(tempPath) == true)
							Directory.Delete(tempPath, true);
					}
				}

				// we're done
				m_DontResetStatusMessage = true;
				try
				{
					SetStatusText(Helper.GetString(Define.STRINGID_DISCONNECTING));
					// No QUIT is sent after a firmware upload (bit 256).
					if (loginSuccess == true && (transferData.Items & TransferItems.SYSTEM) == 0)
						ftpClient.Quit();
					// Success refreshes the affected list: the remote machine's project info after
					// an upload, or the local project list with the possibly renamed downloadPath
					// after a download.
					if (loginSuccess == true)
					{
						if (transferData.Put == true)
							GetProjectInfoFromRemote(transferData.RemoteItem);
						else
							AddProjectToLocalList(downloadPath, true, true);
						// retValue becomes true only here, so any earlier failure leaves it false.
						retValue = true;
					}
				}
				catch (FTPException ex)
				{
					// An FTP error while disconnecting or refreshing is logged without a message
					// box, and the transfer counts as failed because retValue is set last.
					Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to transfer");
					loginSuccess = false;
				}
				catch (System.Exception ex)
				{
					MessageBoxShow(Helper.GetString(Define.STRINGID_ERRORDURINGPROJECTTRANSFER), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
					Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to transfer");
					loginSuccess = false;
				}

				if (retValue == true)
					SetStatusText(Helper.GetString(Define.STRINGID_TRANSFERCOMPLETE));
				else
					SetStatusText(Helper.GetString(Define.STRINGID_TRANSFERFAILED));

				m_DontResetStatusMessage = true;
			}
			catch (System.Exception ex)
			{
				// Any unexpected error is only logged at WARNING level, and retValue keeps its
				// current value, normally false.
				Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "FTPTransfer failed");
			}
			return retValue;
		}
		#endregion
    }
}
