using System;
using System.Drawing;
using System.Xml;
using System.Collections;
using System.Text;
using System.Data;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Threading;
using System.Management;
using MsHtmHstInterop;
using NetFwTypeLib;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;

namespace OfflineHost
{
	/////////////////////////////////////////////////////////////////////////////
	// formMain class
	/////////////////////////////////////////////////////////////////////////////

	public partial class formMain : System.Windows.Forms.Form, MsHtmHstInterop.IDocHostUIHandler
	{
		//=======================
		// list view events
		//=======================
		private void listViewLocalProjectList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// allow button if atleast one item selected
			this.UpdateSendEnabled(true);
			this.UpdateLocalToolbarEnabled(true);
			this.UpdateAllowRenameOfLocalProject();
		}

		private void listViewRemoteProjectList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// allow button if atleast one item selected
			this.UpdateGetEnabled(true);
			this.UpdateRemoteToolbarEnabled(true);

			// update status message
			string statusMesg = Helper.GetString(Define.STRINGID_READY);
			// Status text from the remote's Connected state applies to panels only; flash cards
			// keep the default message 5230.
			if (listViewRemoteProjectList.SelectedIndices.Count > 0)
			{
				RemoteMachineInfo remoteInfo;
				remoteInfo = (RemoteMachineInfo)listViewRemoteProjectList.SelectedItems[0].Tag;
				if (!remoteInfo.Flash)
				{
					switch (remoteInfo.Connected)
					{
						case Types.TriState.tsTrue:
							statusMesg = Helper.GetString(Define.STRINGID_CONNECTED);			
							break;
						case Types.TriState.tsFalse:
							statusMesg = Helper.GetString(Define.STRINGID_DISCONNECTED);			
							break;
						case Types.TriState.tsError:
							statusMesg = Helper.GetString(Define.STRINGID_DUPLICATEMACHINE);			
							break;
					}
				}
			}
			SetStatusText(statusMesg);
		}
		
		
		private void listViewLocalProjectList_DoubleClick(object sender, System.EventArgs e)
		{
			this.EditLocalProject();
		}

		private void listViewRemoteProjectList_DoubleClick(object sender, System.EventArgs e)
		{
			this.EditRemoteProject();
		}

		private void listViewLocalProjectList_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// The comparer takes the sort direction by reference, so each click on a column can
			// flip and store the direction for the next click.
			listViewLocalProjectList.ListViewItemSorter = new ListViewItemComparer(e.Column,
				ref m_LocalSortDirection, true, Helper.GetString(Define.STRINGID_UNAVAILABLE));
		}

		private void listViewRemoteProjectList_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			listViewRemoteProjectList.ListViewItemSorter = new ListViewItemComparer(e.Column,
				ref m_RemoteSortDirection, false, Helper.GetString(Define.STRINGID_UNAVAILABLE));
		}

		private void listViewLocalProjectList_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// the Rename tool bar button means the list view item is always selected and that the F2 key can only be triggered from the toolbar
			if (e.KeyCode == Keys.F2)
				this.StartRenameProject();
		}

		/// <summary>
		/// Rename cannot start while another edit is pending; CanProceedForAction gets a chance to
		/// end or save that edit first.
		/// </summary>
		private void listViewLocalProjectList_BeforeLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			if (!this.CanProceedForAction())
				e.CancelEdit = true;
		}

		private void listViewLocalProjectList_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			this.EndRenameProject(e);
		}

		#region Context Menu
		private void contextMenuLocal_Popup(object sender, System.EventArgs e)
		{
			this.contextMenuLocal.MenuItems[ContextMenuLocalIndex.OPEN].Enabled = (this.listViewLocalProjectList.SelectedIndices.Count > 0);
			this.contextMenuLocal.MenuItems[ContextMenuLocalIndex.COPY].Enabled = (this.listViewLocalProjectList.SelectedIndices.Count > 0);
			// Paste is enabled only after a copy has recorded a file name.
			this.contextMenuLocal.MenuItems[ContextMenuLocalIndex.PASTE].Enabled = (m_CopyFilename.Length != 0);
			this.contextMenuLocal.MenuItems[ContextMenuLocalIndex.RENAME].Enabled = (this.listViewLocalProjectList.SelectedIndices.Count > 0);

			// The project currently open in the editor must not be deleted, renamed or have its
			// version modified, and Upgrade Project is always disabled for it.
			if (m_CurrentProject.ProjectOpen && m_CurrentProject.Local)
			{
				bool enable = (this.listViewLocalProjectList.SelectedIndices.Count > 0 && (this.listViewLocalProjectList.SelectedItems[0].Text != m_CurrentProject.ProjectName));
				this.contextMenuLocal.MenuItems[ContextMenuLocalIndex.DELETE].Enabled = enable;
				this.contextMenuLocal.MenuItems[ContextMenuLocalIndex.RENAME].Enabled = enable;
				this.contextMenuLocal.MenuItems[ContextMenuLocalIndex.MODIFYVERSION].Enabled = enable;
				this.contextMenuLocal.MenuItems[ContextMenuLocalIndex.UPGRADEPROJECT].Enabled = false;
			}
			else
			{
				this.contextMenuLocal.MenuItems[ContextMenuLocalIndex.DELETE].Enabled = (this.listViewLocalProjectList.SelectedIndices.Count > 0);
				this.contextMenuLocal.MenuItems[ContextMenuLocalIndex.MODIFYVERSION].Enabled = (this.listViewLocalProjectList.SelectedIndices.Count > 0);
				this.contextMenuLocal.MenuItems[ContextMenuLocalIndex.UPGRADEPROJECT].Enabled = (this.listViewLocalProjectList.SelectedIndices.Count > 0);
			}
		}

		private void contextMenuRemote_Popup(object sender, System.EventArgs e)
		{
			bool get = false, updateFirmware = false, removeMachine = false, restartMachine = false;

			if (listViewRemoteProjectList.SelectedIndices.Count > 0)
			{
				ListViewItem item = listViewRemoteProjectList.SelectedItems[0];
				RemoteMachineInfo remoteInfo = (RemoteMachineInfo)item.Tag;
				if (!remoteInfo.Flash)
				{
					// Open (get) and restart are allowed for a panel only when
					// Connected is tsTrue or tsError, as on the toolbar.
					get = (remoteInfo.Connected == Types.TriState.tsTrue || remoteInfo.Connected == Types.TriState.tsError);
					restartMachine = (remoteInfo.Connected == Types.TriState.tsTrue || remoteInfo.Connected == Types.TriState.tsError);
				}
				else
				{
					// A flash card can be read only if it has a Project folder holding the runtime
					// database file.
					string projectFolder = System.IO.Path.Combine(item.Text, "Project");
					if (System.IO.Directory.Exists(projectFolder))
					{
						get = (System.IO.File.Exists(System.IO.Path.Combine(projectFolder,
							Define.PROJECT_FILENAMES[Define.PROJECTDB_NAME_INDEX])));
					}
				}
				updateFirmware = (remoteInfo.Connected == Types.TriState.tsTrue || remoteInfo.Connected == Types.TriState.tsError || remoteInfo.Flash);
				removeMachine = !remoteInfo.Flash;
			}

			contextMenuRemote.MenuItems[ContextMenuRemoteIndex.OPEN].Enabled = get;
			contextMenuRemote.MenuItems[ContextMenuRemoteIndex.REMOVEMACHINE].Enabled = removeMachine;
			contextMenuRemote.MenuItems[ContextMenuRemoteIndex.UPDATEFIRMWAREFILE].Enabled = updateFirmware;
			contextMenuRemote.MenuItems[ContextMenuRemoteIndex.RESTARTMACHINE].Enabled = restartMachine;
		}
		#endregion
		//=======================
		// misc events
		//=======================

		private void buttonSize57_Click(object sender, System.EventArgs e)
		{
			SetBrowserDimensions((int)EnumBrowserSize.S57);
		}

		private void buttonSize8_Click(object sender, System.EventArgs e)
		{
			SetBrowserDimensions((int)EnumBrowserSize.S8);		
		}

		private void buttonSize104_Click(object sender, System.EventArgs e)
		{
			SetBrowserDimensions((int)EnumBrowserSize.S104);		
		}

		//=======================
		// help 
		//=======================

		private void OnHelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			// When a mouse button is held, the control under the pointer is looked up but no help
			// is shown. Either way the event is marked handled, so it does not bubble further.
			if (MouseButtons != MouseButtons.None)
			{
				Point pt = PointToClient(hlpevent.MousePos);
			    this.GetChildAtPoint(pt);
			}
			else
			{
				// Use the active dialog if this form is not the active form
				Form xmDialog = (Form)sender;
				if (xmDialog.OwnedForms.Length > 0)
				{
					try
					{
						// The help page name is the owned dialog's caption with spaces removed. A
						// missing page or viewer failure shows message 5457 instead of throwing.
						string filename = xmDialog.OwnedForms[0].Text.Replace(" ", "");
						Help.ShowHelp(this, @"Help\Manager\cs\" + filename + ".html");
					}
					catch
					{
						MessageBoxShow(Helper.GetString(Define.STRINGID_HELPDNE), "Interact Xpress Manager", 
							MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
					}
				}
				else
				{
					// Otherwise show the home page of the help
					try
					{
						Help.ShowHelp(this, @"Help\Manager\XMHome.html");
					}
					catch
					{
						MessageBoxShow(Helper.GetString(Define.STRINGID_HELPDNE), "Interact Xpress Manager", 
							MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
					}
				}
			}

			hlpevent.Handled = true;
		}
		
		//=======================
		// toolbar events
		//=======================
		#region Get/Send Project
		private void buttonSend_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (!this.CanProceedForAction()) // if anything is being edited, end it (or get prompted to save changes)
					return;
				// While this block runs, the AtomicAction holds the busy state with the
				// enable-controls and progress-bar delegates it is given. Every early return
				// disposes it.
				using (AtomicAction action = new AtomicAction())
				{
					TransferringProject = true;
					action.EnableAllControls = enableAllControlsDelegate;
					action.ReinitProgressBar = reinitProgressBarDelegate;
					action.Start();

					IncreaseProgressCount(ProgressSteps.SEND_PROJECT);

					// get path of project that is being sent
					ListViewItem localItem = this.listViewLocalProjectList.SelectedItems[0];
					string project = localItem.Text;
					string workFolder = GetFolderPath(".ftpworking", project);

					// create dialog to prompt for ftp username and password
					formSendProject dlg = new formSendProject();
					dlg.SelectedRemoteMachine = -1;
					dlg.UseRemoteStartupUser = m_LastUseRemoteStartupUser;
					dlg.Username = m_LastRemoteUsername;
					dlg.Password = m_LastRemotePassword;
					dlg.Project = project;

					// initialize dialog with remote machine names (no flash cards please)
					for (int i = 0; i < listViewRemoteProjectList.Items.Count; i++)
					{
						// A panel that is not connected is not offered.
						if (listViewRemoteProjectList.Items[i].ImageIndex != ProjectStatusImageIndex.DISCONNECTED)
						{
							int index = dlg.RemoteMachineList.Add(listViewRemoteProjectList.Items[i]);
							if (listViewRemoteProjectList.Items[i].Selected)
								dlg.SelectedRemoteMachine = index;
						}
					}
					// With no panels in the list, the dialog would have nothing to select.
					if (dlg.RemoteMachineList.Count == 0) // no NS7s, so return
					{
						this.MessageBoxShow(Helper.GetString(Define.STRINGID_NOAVAILABLEMACHINES), "Interact Xpress Manager", 
							MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
						TransferringProject = false;
						return;
					}

					// get username and password
					if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
					{
						// get remote info associated with selected remote machine
						ListViewItem remoteItem = (ListViewItem)dlg.RemoteMachineList[dlg.SelectedRemoteMachine];
						RemoteMachineInfo remoteInfo = (RemoteMachineInfo)remoteItem.Tag;

						// move project into the work folder
						string projectPath = localItem.Tag.ToString();
						string projectFileName = System.IO.Path.GetFileName(projectPath);
						string compressedProject = System.IO.Path.Combine(workFolder, projectFileName);
						m_LastUseRemoteStartupUser = dlg.UseRemoteStartupUser;
						m_LastRemoteUsername = dlg.Username;
						m_LastRemotePassword = dlg.Password;
						remoteInfo.UseRemoteStartupUser = dlg.UseRemoteStartupUser;
						remoteInfo.RemoteUsername = dlg.Username;
						remoteInfo.RemotePassword = dlg.Password;
						remoteInfo.ProjectComponents = dlg.ProjectComponents;

						if (!System.IO.Directory.Exists(workFolder))
							System.IO.Directory.CreateDirectory(workFolder);
						SetStatusText(Helper.GetString(Define.STRINGID_INITIATINGSENDPROJECT));
						// update all projects in work folder before compressing
						bool allFilesBeingTransferred = true;
						// Only the first five component flags are the project files; any later
						// ones are not part of a complete project. If all five are selected, the
						// original project file is copied as is instead of re-zipping a subset.
						for (int i = 0; i < Define.PROJECT_COMPONENT_COUNT; i++) // we only test the first 5 to make sure we have a complete project 
						{
							if (!remoteInfo.ProjectComponents[i])
							{
								allFilesBeingTransferred = false;
								break;
							}
						}
						if (!this.ExtractProjectFilesAsync(projectPath, workFolder))
						{
							this.MessageBoxShow(Helper.GetString(Define.STRINGID_UNABLETODECOMPRESSPROJECT), "Interact Xpress Manager", 
								MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
							TransferringProject = false;
							return;
						}

						ArrayList specialDriverPaths = new ArrayList();
						// Drivers are looked up only when the configuration database is part of
						// the send, since that database holds the Channel table naming each
						// driver. Each distinct driverName maps to "<name>.dpk" under the
						// application's COMM Server\CE Drivers folder.
						if (allFilesBeingTransferred || remoteInfo.ProjectComponents[Define.DEVICECONFIGDB_NAME_INDEX])
						{
							// find all drivers used by the project
							string projectDatabasePath = System.IO.Path.Combine(workFolder, Define.PROJECT_FILENAMES[Define.DEVICECONFIGDB_NAME_INDEX]);
							if (System.IO.File.Exists(projectDatabasePath))
							{
								// find out what drivers are being used
								try
								{
									string sql = "SELECT DISTINCT driverName FROM Channel;";
									StringBuilder xml;
									m_TemplateHMISystemModModule.Call_DAT_ExecuteSQL(projectDatabasePath, sql, out xml);
									XmlDocument driversXml = new XmlDocument();
									driversXml.LoadXml(xml.ToString());
									foreach (XmlNode node in driversXml.DocumentElement.ChildNodes)
									{
										XmlAttributeCollection attrs = node.Attributes;
										XmlAttribute attr = (XmlAttribute)attrs.GetNamedItem("driverName");
										string fname = attr.Value + ".dpk";
										String path = System.IO.Path.Combine(Application.StartupPath, System.IO.Path.Combine("COMM Server\\CE Drivers", fname));
										specialDriverPaths.Add(path);
									}
								}
								catch (Exception ex)
								{
									Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to obtain driver info");
								}
							}
						}
						// The first missing driver package asks the user once. OK sends the
						// project without the missing ones, and Cancel aborts the whole send.
						foreach (string path in specialDriverPaths)
						{
							if (!System.IO.File.Exists(path))
							{
								DialogResult dlgResult = this.MessageBoxShow(Helper.GetString(Define.STRINGID_DRIVERFILESDONOTEXIST),
									"Interact Xpress Manager", 
									MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
								if (dlgResult == DialogResult.OK)
								{
									// the missing packages are left out, the others are sent
									specialDriverPaths = new ArrayList(Array.FindAll((string[])specialDriverPaths.ToArray(typeof(string)), System.IO.File.Exists));
									break;
								}
								TransferringProject = false;
								return;
							}
						}

						// now compress all project files into zip
						if (allFilesBeingTransferred)
							System.IO.File.Copy(projectPath, compressedProject, true);
						else // if only part of a project is being transferred, then zip all files together to send
							compressedProject = CompressProjectFiles(workFolder, dlg.ProjectComponents);

						IncrementProgressBar();

						if (!remoteInfo.Flash)
						{
							// display an error if the project's version is greater than the remote firmware
							string remoteFirmwareVersion = remoteInfo.FirmwareVersion1 + "." + remoteInfo.FirmwareVersion2 + "." +
								remoteInfo.FirmwareVersion3 + "." + remoteInfo.FirmwareVersion4;
							if (Helper.CompareVersions(localItem.SubItems[LocalColumnIndex.FIRMWARE_VERSION].Text, remoteFirmwareVersion) > 0)
							{
								this.MessageBoxShow(
									String.Format(Helper.GetString(Define.STRINGID_LATESTSYSTEMREQUIRED),
									project, remoteItem.Text, remoteItem.Text),
									"Interact Xpress Manager", 
									MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
								TransferringProject = false;
								return;
							}
							// display an error message if there is not enough memory for transfer
						}
						// Despite the name, this first adds up bytes and divides by 1024
						// afterwards, so the result is rounded down to whole KB. For example, 3000
						// + 2000 bytes gives 5000 / 1024 = 4 KB. A size equal to the free space is
						// also refused.
						long totalKB = 0;
						for (int i = 0; i < Define.PROJECT_COMPONENT_COUNT; i++) // just the 5 project files
						{
							if (remoteInfo.ProjectComponents[i] && System.IO.File.Exists(System.IO.Path.Combine(workFolder, Define.PROJECT_FILENAMES[i])))
							{
								System.IO.FileInfo fi = new System.IO.FileInfo(System.IO.Path.Combine(workFolder, Define.PROJECT_FILENAMES[i]));
								totalKB += Convert.ToInt64(fi.Length);
							}
						}
						foreach (String path in specialDriverPaths)
						{
							System.IO.FileInfo fi = new System.IO.FileInfo(path);
							totalKB += Convert.ToInt64(fi.Length);
						}
						totalKB /= 1024;
						if (totalKB >= remoteInfo.FreeDiskSpace)
						{
							this.MessageBoxShow(String.Format(Helper.GetString(Define.STRINGID_NOTENOUGHREMOTEFREESPACE),
								remoteItem.Text, project),
								"Interact Xpress Manager", 
								MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
							TransferringProject = false;
							return;
						}

						// send compressed project file to FTP server, send special drivers if they are needed, then decompress project file 
						// (disabling of the controls are handled here because of dialog being displayed after send is complete prompting to overwrite remote project)
						{
							TransferData transData = new TransferData();
							transData.Put = true;
							transData.CompressedProjectPath = compressedProject;
							transData.RemoteItem = remoteItem;
							transData.LocalProjectName = project;
							// Bit 1 means project files are sent and bit 16 means driver packages
							// are sent. Component index 3 alone does not set the project bit.
							if (allFilesBeingTransferred || (remoteInfo.ProjectComponents[0] || remoteInfo.ProjectComponents[1] || remoteInfo.ProjectComponents[2] || remoteInfo.ProjectComponents[4]))
								transData.Items |= TransferItems.PROJECT; // project
							if (specialDriverPaths.Count > 0)
							{
								transData.Items |= TransferItems.DRIVERS; // special driver
								transData.Drivers = specialDriverPaths;
							}
							// Transfer returns only after the background transfer has finished, so
							// the work folder can be deleted right after it.
							Transfer(transData, ProgressSteps.SEND_PROJECT);
							// remove the work folder 
							if (System.IO.Directory.Exists(workFolder))
								System.IO.Directory.Delete(workFolder, true);
						}
					}
					TransferringProject = false;
				}
			}
			catch (Exception ex)
			{
				Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unabled to send project");
			}
		}
		#endregion
		#region Store Drivers
		private void KillOtherClients(ListViewItem item)
		{
			try
			{
				this.Resolve(NetworkDataType.CORESTATUS, item);
			}
			catch (System.Exception e)
			{
				this.HandleError(NetworkDataType.CORESTATUS);
				Helper.LogException(e, Define.LOG_LEVEL.CRITICAL, "Unable to Resolve for KillOtherClients");
			}
		}
		#endregion
		#region Misc
		private RenameOverwriteProjectResult GetProjectAlreadyExists(string localProjectPath)
		{
			// Can be reached from the background transfer thread, so the call is marshalled onto
			// the UI thread before the dialog is shown; the dialog needs the UI thread as its
			// owner.
			if (this.InvokeRequired)
				return (RenameOverwriteProjectResult)this.Invoke(this.getProjectAlreadyExistsDelegate, new object[] { localProjectPath });

			// projectPath starts as the requested path and is replaced only if the user picks a
			// new name in the rename/overwrite dialog. dialogResult is tsTrue when the path is
			// free or the user confirmed, and tsFalse when the user cancelled.
			RenameOverwriteProjectResult result = new RenameOverwriteProjectResult();
			result.projectPath = localProjectPath;
			if (System.IO.File.Exists(localProjectPath))
			{
				formRenameOverwriteProject dlg = new formRenameOverwriteProject();
				dlg.ProjectPath = localProjectPath;
				DialogResult dlgResult = dlg.ShowDialog(this);
				if (dlgResult == DialogResult.OK)
					result.projectPath = dlg.ProjectPath;
				else
				{
					result.dialogResult = Types.TriState.tsFalse;
					return result; // short-circuit so the other flags don't get set in the result
				}
			}
			result.dialogResult = Types.TriState.tsTrue;
			return result;
		}
		#endregion
		#region Update Drivers
		private void UpdateDrivers()
		{
			UpdateDrivers dlg = new UpdateDrivers();
			dlg.SelectedRemoteMachine = -1;
			dlg.UseRemoteStartupUser = m_LastUseRemoteStartupUser;
			dlg.Username = m_LastRemoteUsername;
			dlg.Password = m_LastRemotePassword;

			// initialize dialog with remote machine names (no flash cards please)
			for (int i = 0; i < listViewRemoteProjectList.Items.Count; i++)
			{
				if (listViewRemoteProjectList.Items[i].ImageIndex != ProjectStatusImageIndex.DISCONNECTED)
				{
					int index = dlg.RemoteMachineList.Add(listViewRemoteProjectList.Items[i]);
					if (listViewRemoteProjectList.Items[i].Selected)
						dlg.SelectedRemoteMachine = index;
				}
			}
			if (dlg.RemoteMachineList.Count == 0) // no NS7s, so return
			{
				this.MessageBoxShow(Helper.GetString(Define.STRINGID_NOAVAILABLEMACHINES), "Interact Xpress Manager", 
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				return;
			}

			// get username and password
			if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
			{
				// get remote info associated with selected remote machine
				ListViewItem remoteItem = (ListViewItem)dlg.RemoteMachineList[dlg.SelectedRemoteMachine];
				RemoteMachineInfo remoteInfo = (RemoteMachineInfo)remoteItem.Tag;

				// store login
				m_LastUseRemoteStartupUser = dlg.UseRemoteStartupUser;
				m_LastRemoteUsername = dlg.Username;
				m_LastRemotePassword = dlg.Password;
				remoteInfo.UseRemoteStartupUser = dlg.UseRemoteStartupUser;
				remoteInfo.RemoteUsername = dlg.Username;
				remoteInfo.RemotePassword = dlg.Password;

				// gather driver files that need to be sent
				ArrayList specialDriverPaths = new ArrayList();
				foreach (ListViewItem item in dlg.driversListView.SelectedItems)
				{
					// The last subitem of each selected driver row holds the package path.
					if (item.SubItems.Count > 0)
						specialDriverPaths.Add(item.SubItems[item.SubItems.Count-1].Text);
				}

				// display an error message if there is not enough memory for transfer
				long totalKB = 0;
				foreach (String path in specialDriverPaths)
				{
					System.IO.FileInfo fi = new System.IO.FileInfo(path);
					totalKB += Convert.ToInt64(fi.Length);
				}
				totalKB /= 1024;
				// The same rule as sending a project: total driver size in whole KB, refused when
				// it reaches or exceeds the remote's free space.
				if (totalKB >= remoteInfo.FreeDiskSpace)
				{
					ListViewItem firstItem = dlg.driversListView.SelectedItems[0];
					this.MessageBoxShow(String.Format(Helper.GetString(Define.STRINGID_NOTENOUGHREMOTEFREESPACE),
						remoteItem.Text, firstItem.Text),
						"Interact Xpress Manager", 
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
					return;
				}

				// initialize and perform the transfer
				{
					TransferData transData = new TransferData();
					transData.Put = true;
					transData.RemoteItem = remoteItem;
					transData.Items |= TransferItems.DRIVERS; // special driver
					transData.Drivers = specialDriverPaths;
					Transfer(transData, 8);
				}
			}
		}
		#endregion
		#region Get Project
		private void buttonGet_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (listViewRemoteProjectList.SelectedItems.Count <= 0)
					return;

				TransferringProject = true;
				// get remote machine info
				ListViewItem remoteItem = listViewRemoteProjectList.SelectedItems[0];
				RemoteMachineInfo remoteInfo = (RemoteMachineInfo)remoteItem.Tag;

				if (!remoteInfo.Flash)
				{
					SetStatusText(Helper.GetString(Define.STRINGID_RETRIEVINGPROJECTINFO));

					// for ftp, handle getting of remote info info async in case it times out
					// because it is possible to request project before remote info arrives
					GetProjectInfoFromRemoteDelegate getInfoDelegate = new GetProjectInfoFromRemoteDelegate(GetProjectInfoFromRemote);
					// GetProjectInfoFromRemote runs on a thread-pool thread and
					// ButtonGetFunctionCallback continues on that thread, not the UI thread, once
					// it finishes. This keeps a slow or timed-out remote from freezing the window.
					getInfoDelegate.BeginInvoke(remoteItem, new System.AsyncCallback(ButtonGetFunctionCallback), remoteItem);
				}
				else
				{
					// flash has synchronous button enabled while getting remote info, so go straight to continue function
					ButtonGetFunctionContinue(remoteItem);
				}
			}
			catch (Exception ex)
			{
				Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unabled to get project");
				TransferringProject = false;
			}
		}

		/// <summary>
		/// Runs on the thread-pool thread that finished GetProjectInfoFromRemote. Any exception is
		/// logged and clears TransferringProject so the window does not stay in a transferring
		/// state.
		/// </summary>
		private void ButtonGetFunctionCallback(System.IAsyncResult ar)
		{
			try
			{
				// get remote machine info
				ListViewItem remoteItem = (ListViewItem)ar.AsyncState;

				ButtonGetFunctionContinue(remoteItem);
			}
			catch (Exception ex)
			{
				Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unabled to get project");
				TransferringProject = false;
			}
		}

		/// <summary>
		/// Shared tail of a get for both remote panels and flash cards. Every exit path leaves
		/// TransferringProject false: the early returns clear it themselves and the final line
		/// covers success and exceptions.
		/// </summary>
		private void ButtonGetFunctionContinue(ListViewItem remoteItem)
		{
			try
			{
				RemoteMachineInfo remoteInfo = (RemoteMachineInfo)remoteItem.Tag;
				// if not flash, wait for FTP to establish connection
				if (!remoteInfo.Flash)
				{
					// Polls for up to 1000 iterations of 10 ms, about 10 seconds, while the project
					// column still shows the placeholder string 5229, which means remote info has
					// not arrived yet. DoEvents lets the info update reach the list item during
					// the wait.
					for (int i = 0; i < 1000 && remoteItem.SubItems[RemoteColumnIndex.PROJECT].Text == Helper.GetString(Define.STRINGID_UNAVAILABLE); ++i)
					{
						Application.DoEvents();
						Thread.Sleep(10);
					}
					// if didn't get info, display error
					if (remoteItem.SubItems[RemoteColumnIndex.PROJECT].Text == Helper.GetString(Define.STRINGID_UNAVAILABLE))
					{
						this.MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_MACHINENOTRESPONDING), remoteItem.Text),
							"Interact Xpress Manager", 
							MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
						this.TransferringProject = false;
						return;
					}
				}

				// display an error message if the remote NS7's is running a higher firmware than Manager
				if (Helper.CompareVersions(remoteItem.SubItems[RemoteColumnIndex.FIRMWARE_VERSION].Text, 
					HIGHEST_FIRMWARE_VERSION) > 0)
				{
					if (this.MessageBoxShow(
							String.Format(Helper.GetString(Define.STRINGID_NOLOCALFIRMWAREFORREMOTEPROJECT), 
							remoteItem.SubItems[RemoteColumnIndex.PROJECT].Text),
							"Interact Xpress Manager", 
							MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.OK)
					{
						TransferringProject = false;
						return;
					}
				}

				// try transfer, disabling of the controls are handled here because of how they can be enabled in response to firmware dialog
				SetStatusText(Helper.GetString(Define.STRINGID_INITIATINGGETPROJECT));
				TransferData transData = new TransferData();
				transData.Put = false;
				transData.Items |= TransferItems.PROJECT;
				transData.RemoteItem = remoteItem;
				Transfer(transData, ProgressSteps.GET_PROJECT);
			}
			catch (Exception ex)
			{
				Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unabled to get project");
			}
			TransferringProject = false;
		}
		#endregion
		#region Transfer
		/// <summary>
		/// Disables every control, runs PrepareTransfer on a thread-pool thread, and pumps Windows
		/// messages every 10 ms until it completes, so the caller does not return before the
		/// transfer ends but the window still repaints and handles the cancel button. Controls are
		/// re-enabled only after the background work reports completion.
		/// </summary>
		private void Transfer(TransferData transData, int progSteps)
		{
			this.EnableAllControls(false);

			// call PrepareTransfer asynchronously so we can disable all other UI components
			PrepareTransferCaller caller = new PrepareTransferCaller(this.PrepareTransfer);
			IAsyncResult asr = caller.BeginInvoke(transData, progSteps, null, null);

			// don't let function return until transfer completes, but execute windows messages
			System.Threading.Thread.Sleep(0);
			while (!asr.IsCompleted)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}

			this.EnableAllControls(true);
		}

		public void PrepareTransfer(TransferData transData, int progSteps)
		{
			// also re-enables all controls on exit from send/get project button (including successfully sending project)
			using (AtomicAction action = new AtomicAction())
			{
				action.EnableAllControls = enableAllControlsDelegate;
				action.ReinitProgressBar = reinitProgressBarDelegate;
				action.Start();

				// bounce progress bar for key actions
				IncreaseProgressCount(progSteps);

				// if send attempt is cancelled, set to true by connect and cancel button
				this.CancelTransfer = false;

				RemoteMachineInfo remoteInfo = (RemoteMachineInfo)transData.RemoteItem.Tag;
				// Flash cards are copied directly and panels go through FTP; both paths run inside
				// this AtomicAction, which re-enables the controls when it is disposed.
				if (remoteInfo.Flash)
					this.FlashTransfer(transData);
				else
					this.FTPTransfer(transData);
			}
		}
		#endregion
	}
}
