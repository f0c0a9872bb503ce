/*
 * Opens, upgrades and saves locally stored projects. Each project is a zip archive that is
 * unpacked into a per-project working folder, run against a firmware set unpacked from a versioned
 * .bin archive, and zipped back over the original file. EditLocalProject picks the project, deals
 * with leftover working files, extracts the archive and hands off to StartLocalEditAsync.
 * StartLocalEditAsync runs StartLocalEdit on a pool thread while pumping UI messages.
 * StartLocalEdit chooses a firmware version, loads the core and HMI modules, starts the core and
 * the web server, then navigates to the project page. m_CurrentProject, m_coreRunning,
 * m_httpRunning, m_WorkingFolder and m_ProjectVersion carry state between these steps,
 * StoreProject writes the working folder back through CompressProjectFiles, and a named mutex per
 * project marks it as open.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Reflection;
using System.Xml.XPath;
using System.Xml.Xsl;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;

namespace OfflineHost
{
	public partial class formMain : System.Windows.Forms.Form, MsHtmHstInterop.IDocHostUIHandler
	{
		#region Upgrade Project
		/// <summary>
		/// Upgrades the selected project offline. It unpacks the archive and the firmware into a
		/// separate ".upgradeworking" folder, lets the core run once over those files, then zips
		/// them back over the project file. Only the first selected item is used, and with nothing
		/// selected the method does nothing.
		/// </summary>
		private void UpgradeProject()
		{
			//Are there any projects to upgrade?
			if(listViewLocalProjectList.SelectedIndices.Count > 0)
			{
				ListViewItem item = listViewLocalProjectList.SelectedItems[0];
				string ProjectName = item.Text;
				string FilePath = item.Tag.ToString();
				//if it a new project version already, don't allow upgrade
				if(Helper.CompareVersions(item.SubItems[LocalColumnIndex.FIRMWARE_VERSION].Text, HIGHEST_FIRMWARE_VERSION) >= 0)
				{
					// Reached when the project's firmware column compares equal to or above
					// HIGHEST_FIRMWARE_VERSION, so there is no newer firmware to move to.
					MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_PROJECTFULLYUPGRADED), ProjectName), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
					return;
				}
				// The dialog is pre-filled with the project's current version. After OK,
				// upgradeForm.Version is what ExtractFirmware uses below, so the dialog decides
				// the target firmware.
				formUpgradeProject upgradeForm = new formUpgradeProject();
				upgradeForm.ProjectName = ProjectName;
				upgradeForm.Version = item.SubItems[LocalColumnIndex.FIRMWARE_VERSION].Text;
				upgradeForm.m_UpgradeProjectType = OfflineHost.formUpgradeProject.UpgradeProjectType.UPT_MANUALLY;
				DialogResult result;
				// The dialog has to appear on the UI thread. From any other thread it goes through
				// Invoke, and the returned object is cast back to DialogResult.
				if (this.InvokeRequired)
					result = (DialogResult)this.Invoke(showUpgradeProjectFormDelegate, new object[] { upgradeForm });
				else
					result = upgradeForm.ShowDialog(this);
				
				//Ask To Upgrade
				if(result == DialogResult.OK)
				{
					// Any exception inside is logged and swallowed, so the caller gets no signal
					// of failure.
					try 
					{
						// The AtomicAction gets the control-enabling and progress-reset delegates
						// before Start. The using block disposes it on every exit, including the
						// early returns after a failed extraction.
						using(AtomicAction scopedEnabled = new AtomicAction())
						{
							scopedEnabled.EnableAllControls = enableAllControlsDelegate;
							scopedEnabled.ReinitProgressBar = reinitProgressBarDelegate;
							scopedEnabled.Start();

							//Create a folder to store the files
							string WorkingFolder = GetFolderPath(".upgradeworking", ProjectName);
							if(!Directory.Exists(WorkingFolder))
							{
								Directory.CreateDirectory(WorkingFolder);
							}
					
							// False means the archive was missing or unreadable; in the unreadable
							// case ExtractProjectFiles has already shown the error.
							if(!ExtractProjectFilesAsync(FilePath, WorkingFolder))
							{
								return;
							}

							//Extract the firmware
							string FirmwareDir = string.Empty;
							// ExtractFirmware points FirmwareDir at the "System" subfolder of the
							// working folder. It returns false if the .bin for that version is
							// missing or lacks one of the four required libraries.
							if(!ExtractFirmware(upgradeForm.Version, WorkingFolder, ref FirmwareDir))
							{
								return;
							}
							
							//Load Project
							OfflineCoreModule MyOfflineCoreModule = new OfflineCoreModule();
							MyOfflineCoreModule.LoadLibrary(FirmwareDir);
							// The virtual registry folder is named like the .bin, "OfflineSystem_"
							// plus the version's path ID, but without the ".bin" extension.
							string VersionID = GetVersionPathID(upgradeForm.Version);
							string VirtualRegistryPath = Path.Combine(VIRTUALSYSTEM_DIR, "OfflineSystem_" + VersionID);
							HMISystemModModule MyHMISystemModModule = new HMISystemModModule();
							// The HMI module is given the working folder as its data location, so
							// the core run below works on the extracted project files in place.
							MyHMISystemModModule.LoadLibrary(FirmwareDir, ProjectName, WorkingFolder, VirtualRegistryPath);
							
							//Start Project
							MyOfflineCoreModule.Call_InitCore();
							MyOfflineCoreModule.Call_StartCore();

							//Stop Project
							MyOfflineCoreModule.Call_StopCore();
							MyOfflineCoreModule.Call_DeleteCore();
							MyHMISystemModModule.FreeLibrary();
							MyOfflineCoreModule.FreeLibrary();
							
							//Compress the project back up and overwrite it
							string TempProjectName = CompressProjectFiles(WorkingFolder);
							if(File.Exists(TempProjectName))
							{
								//Move it over local project
								File.Copy(TempProjectName, FilePath, true);
							}
						
							//Remove the old temp
							if(Directory.Exists(WorkingFolder))
							{
								// The upgrade folder, including the temporary Project.lrp inside
								// it, is removed only after the copy.
								Directory.Delete(WorkingFolder, true);
							}

							//Update Project Info
							GetProjectInfoFromLocal(item);
						}
					}
					catch(Exception ex)
					{
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to upgrade project");
					}
				}
			}
		}
		#endregion
		#region Init Core
		/// <summary>
		/// Starts the offline core once and records that in m_coreRunning; later calls return true
		/// without touching the core. If the web server is already running while the core is not,
		/// it returns false without trying to start the core. Exceptions are logged and reported as
		/// false.
		/// </summary>
		private bool InitCore()
		{
			try
			{
				if(m_coreRunning)
				{
					return true;
				}
				if(m_httpRunning)
				{
					return false;
				}
				
				// Registers this step's progress units before the two IncrementProgressBar calls
				// that use them.
				IncreaseProgressCount(ProgressSteps.INIT_CORE);
				SetStatusText(Helper.GetString(Define.STRINGID_INITIALIZEDATABASE));
				m_CurrentOfflineCoreModule.Call_InitCore();
				IncrementProgressBar();
				
				SetStatusText(Helper.GetString(Define.STRINGID_STARTTHEDATABASE));
				// m_coreRunning is set only when Call_StartCore reports success; a failed start
				// falls through to return false.
				if(m_CurrentOfflineCoreModule.Call_StartCore())
				{
					IncrementProgressBar();
					m_coreRunning = true;
					return true;
				}
			}
			catch(Exception ex)
			{
				Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to init core");
			}
			return false;
		}
		#endregion
		#region Init Web Server
		/// <summary>
		/// Works like InitCore for the web server. Repeat calls return true once m_httpRunning is
		/// set, and the flag is set only when StartWebServer succeeds. FirmwareDir is the folder
		/// ExtractFirmware produced, handed to InitServer before the start.
		/// </summary>
		private bool InitWebServer(string FirmwareDir)			//Regular GUI
		{
			try 
			{
				if(m_httpRunning)
				{
					return true;
				}

				IncreaseProgressCount(ProgressSteps.INIT_WEBSERVER);
				SetStatusText(Helper.GetString(Define.STRINGID_INITIALIZEWEBSERVER));
				OfflineServer.InitServer(FirmwareDir);
				IncrementProgressBar();
				
				SetStatusText(Helper.GetString(Define.STRINGID_STARTWEBSERVER));
				if(OfflineServer.StartWebServer())
				{
					IncrementProgressBar();
					m_httpRunning = true;
					return true;
				}
			}
			catch(Exception ex)
			{
				Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to init web server");
			}
			return false;
		}
		#endregion
		#region IsLocalProjectAlreadyOpen
		/// <summary>
		/// True only when the current project is open, local rather than a flash edit, and has
		/// exactly this name; the name comparison is case-sensitive.
		/// </summary>
		private bool IsLocalProjectAlreadyOpen(string ProjectName)
		{
			if((m_CurrentProject.ProjectOpen) && (m_CurrentProject.Local))
			{
				if(m_CurrentProject.ProjectName == ProjectName)
				{
					return true;
				}
			}
			return false;
		}
		#endregion
		#region EditLocalProject
		/// <summary>
		/// Edits the project currently selected in the list, with no MRU entry supplied.
		/// </summary>
		private void EditLocalProject()
		{
			EditLocalProject(false, null);
		}

		/// <summary>
		/// With bFromWeb the project is located by name from oMRUItem and selected in the list;
		/// otherwise the current selection is used. The sequence is: close any open project, handle
		/// a leftover working folder, extract the archive, mark it as current, lock it, start the
		/// edit, and record it in the most-recent list.
		/// </summary>
		private void EditLocalProject(bool bFromWeb, MRUItem oMRUItem)
		{
			bool AbleToExtract = false;
			int i=0;
			try
			{
				// oMRUItem is read only when bFromWeb is true, which is why the plain overload can
				// pass null.
				if((listViewLocalProjectList.SelectedItems.Count == 0) && (bFromWeb == false))
				{
					MessageBoxShow(Helper.GetString(Define.STRINGID_SELECTPROJECT), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
					return;
				}

				using(AtomicAction scopedEnabled = new AtomicAction())
				{
					scopedEnabled.EnableAllControls = enableAllControlsDelegate;
					scopedEnabled.ReinitProgressBar = reinitProgressBarDelegate;
					scopedEnabled.Start();

					IncreaseProgressCount(ProgressSteps.INIT_LOCAL_EDIT);

					// The first list item whose text equals the MRU project name is selected. If
					// none matches, the user is told and nothing else happens.
					if(bFromWeb)
					{
						bool bFound = false;
						for(i = 0; i < listViewLocalProjectList.Items.Count; i++)
						{
							if(oMRUItem.ProjectName == listViewLocalProjectList.Items[i].Text)
							{
								listViewLocalProjectList.Items[i].Selected = true;
								bFound = true;
								break;
							}
						}

						if(bFound == false)
						{
							MessageBoxShow(Helper.GetString(Define.STRINGID_PROJECTDNE), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
							return;
						}
					}

					string projectName = listViewLocalProjectList.SelectedItems[0].Text;
					string projectPath = listViewLocalProjectList.SelectedItems[0].Tag.ToString();
					string WorkingDir = GetFolderPath(".working", projectName);

					// Reopening the project that is already open does nothing, and this is checked
					// before anything gets closed.
					if(IsLocalProjectAlreadyOpen(projectName))
					{
						return;
					}
					
					// CanProceedForAction must allow the edit and CloseProject with FOR_ACTION
					// must succeed; either returning false ends the method before the working
					// folder is touched.
					SetStatusText(Helper.GetString(Define.STRINGID_CLOSEPREVIOUSPROJECT));

					//Make sure we can do the edit
					if(!CanProceedForAction())
					{
						return;
					}

					//Attempt to close any previous project
					if(!CloseProject(CloseProjectPrompt.FOR_ACTION, true, false))
					{
						//Failed
						return;
					}

					ShowStartupSplash(Helper.GetString(Define.STRINGID_STATUS_OPENINGLOCALPROJECT));
					IncrementProgressBar();
					
					//Check for previous work
					//This previous working code could be overwritten by a Local Edit when using Upgrade Manager
					SetStatusText(Helper.GetString(Define.STRINGID_SYNCINGWITHPREVIOUSWORK));

					// Lets pending UI messages run so the splash and status text appear before the
					// file checks below.
					System.Windows.Forms.Application.DoEvents();
					try 
					{
						//Do we need to sync?
						if(Directory.Exists(WorkingDir))
						{
							// A working folder holding the project database file means an earlier
							// session left edits behind. If the .lrp still exists the user may
							// resume from those files. Declining, or a missing .lrp, deletes the
							// folder so extraction starts clean.
							if(File.Exists(Path.Combine(WorkingDir, Define.PROJECT_FILENAMES[Define.PROJECTDB_NAME_INDEX])))
							{
								//Offer to sync
								if(File.Exists(Path.Combine(m_ProjectPath, projectName + ".lrp")))
								{
									//Prompt to reload the project files
									formRestartAfterCrash restartDlg = new formRestartAfterCrash();
									restartDlg.ProjectName = projectName;
									// Resuming skips extraction: the existing working folder is
									// used as it is, and the method returns right after starting
									// the edit.
									if(restartDlg.ShowDialog(this) == DialogResult.OK)
									{
										//Set the open project variables
										m_CurrentProject.ProjectName = projectName;
										m_CurrentProject.Local = true;
										m_CurrentProject.ProjectOpen = true;
										// The index is looked up by name here rather than taken
										// from SelectedIndices, and stays -1 if no list item has
										// this name.
										m_CurrentProject.Index = -1;
										m_CurrentProject.Flash = false;
										for(i = 0; i < listViewLocalProjectList.Items.Count; i++)
										{
											if(listViewLocalProjectList.Items[i].Text == projectName)
											{
												m_CurrentProject.Index = i;
												break;
											}
										}

										//Set the mutex to keep this project open so its machine name can't change
										LockProject(true);

										//Display the proper icon
										SetEditingIcon();
										UpdateProjectUI();

										// The version comes from the list item's firmware column
										// and becomes m_ProjectVersion inside StartLocalEditAsync.
										StartLocalEditAsync(WorkingDir, listViewLocalProjectList.Items[m_CurrentProject.Index].SubItems[LocalColumnIndex.FIRMWARE_VERSION].Text);
										// Edits opened from the list record a new MRU entry built
										// from the project's folder and name; edits from the web
										// re-add the item they came from.
										if (bFromWeb == false)
										{
											//Save most recent list
											MRUItem addItem = new MRUItem(Path.GetDirectoryName(projectPath), m_CurrentProject.ProjectName, bool.TrueString, m_CurrentProject.MachineName);
											AddMRUItemToList(addItem);
										}
										else
										{
											AddMRUItemToList(oMRUItem);
										}

										return;
									}
									else
									{
										//Delete it all
										try 
										{
											// A failed delete is only logged, and the method
											// carries on to extraction into the same folder.
											Directory.Delete(WorkingDir, true);
										}
										catch(Exception ex2)
										{
											Helper.LogException(ex2, Define.LOG_LEVEL.CRITICAL, "Unable to delete " + WorkingDir);
										}
									}
								}
								else
								{
									//Delete it all
									try 
									{
										Directory.Delete(WorkingDir, true);
									}
									catch(Exception ex2)
									{
										Helper.LogException(ex2, Define.LOG_LEVEL.CRITICAL, "Unable to delete " + WorkingDir);
									}
								}
							}
						}
					}
					catch(Exception ex)
					{
						//Ignore the error
						Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to sync with previous work");
					}
					// Errors anywhere in the sync step are logged as warnings and do not stop the
					// normal extraction path below.
					IncrementProgressBar();

					//Create a folder to store the files
					Directory.CreateDirectory(WorkingDir);
					
					// A false result, from a missing archive or an unreadable zip, leaves the
					// current-project fields unchanged and skips starting the edit.
					AbleToExtract = ExtractProjectFilesAsync(projectPath, WorkingDir);
					if(AbleToExtract)
					{
						//Set the open project variables
						m_CurrentProject.ProjectName = projectName;
						m_CurrentProject.Local = true;
						m_CurrentProject.ProjectOpen = true;
						// Here the index is taken from the current selection.
						m_CurrentProject.Index = listViewLocalProjectList.SelectedIndices[0];
						m_CurrentProject.Flash = false;
						
						//Set the mutex to keep this project open so its machine name can't change
						LockProject(true);

						//Display the proper icon
						SetEditingIcon();
						// The mutex created by LockProject(true) now holds this project's name, so
						// IsProjectOpenInAnotherInstance returns true for it until
						// LockProject(false) closes it.
						UpdateProjectUI();

						StartLocalEditAsync(WorkingDir, listViewLocalProjectList.SelectedItems[0].SubItems[LocalColumnIndex.FIRMWARE_VERSION].Text);
					
						if (bFromWeb == false)
						{
							//Save most recent list
							MRUItem addItem = new MRUItem(Path.GetDirectoryName(projectPath), m_CurrentProject.ProjectName, bool.TrueString, m_CurrentProject.MachineName);
							AddMRUItemToList(addItem);
						}
						else
						{
							//Save most recent list
							AddMRUItemToList(oMRUItem);
						}
					}
				}

				// Reached only when the using block ends without an early return, whether or not
				// extraction succeeded.
				UpdateAllowRenameOfLocalProject();
			}
			catch(Exception ex)
			{
				Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to edit local project");
			}
		}
		#endregion
		#region Extract Project Files
		/// <summary>
		/// Runs ExtractProjectFiles synchronously on the calling thread and returns its result.
		/// </summary>
		private bool ExtractProjectFilesAsync(string ProjectFileName, string ExtractDir)
		{
			return ExtractProjectFiles(ProjectFileName, ExtractDir);
		}
		
		/// <summary>
		/// Unpacks every named entry of a project archive flat into ExtractDir, overwriting files
		/// with the same name. Returns false when the archive is missing (silently) or when reading
		/// the zip fails (logged and shown to the user). An entry that fails on its own is logged
		/// and skipped without changing the result.
		/// </summary>
		private bool ExtractProjectFiles(string ProjectFileName, string ExtractDir)
		{
			bool ret = false;

			//Verify they passed us a real project file
			if(!File.Exists(ProjectFileName))
			{
				return false;
			}

			//Create a folder to store the files
			if(!Directory.Exists(ExtractDir))
			{
				Directory.CreateDirectory(ExtractDir);
			}

			ZipInputStream zipStream = null;
			try
			{
				SetStatusText(Helper.GetString(Define.STRINGID_EXTRACTPROJECTFILES));
				IncreaseProgressCount(ProgressSteps.EXTRACT_PROJECT_FILES);

				//Extract the project
				zipStream = new ZipInputStream(File.OpenRead(ProjectFileName));
				ZipEntry zipEntry;
				while(null != (zipEntry =  zipStream.GetNextEntry()))
				{
					// Entries with an empty name have nothing to write and are passed over.
					if(zipEntry.Name != string.Empty)
					{
						FileStream fileOut = null;
						try
						{
							string EntryPath = Path.Combine(ExtractDir, zipEntry.Name);
							// An entry name such as "..\x" would resolve outside ExtractDir. That
							// entry throws, is logged below, and the loop moves on to the next
							// one.
							if(!IsPathInsideFolder(ExtractDir, EntryPath))
							{
								throw new IOException("Entry lies outside the extraction folder");
							}
							fileOut = System.IO.File.Create(EntryPath);
							int size = 2048;
							byte[] data = new byte[2048];
							while(true)
							{
								// ZipInputStream.Read returns data for the current entry only and
								// 0 at its end, so this loop copies exactly one entry in 2048-byte
								// chunks.
								size = zipStream.Read(data, 0, data.Length);
								if(size > 0)
								{
									fileOut.Write(data, 0, size);
								}
								else
								{
									break;
								}
							}
						}
						catch(Exception ex)
						{
							Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to extract " + zipEntry.Name);
						}
						finally
						{
							if(null != fileOut)
							{
								fileOut.Close();
							}
						}
					}
				}
				// Set after the loop even if some entries failed; only a stream-level exception
				// keeps it false.
				ret = true;
				IncrementProgressBar();
			}
			catch(Exception ex)
			{
				Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to extract project " + ProjectFileName);
				MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_INVALIDPROJECT), Path.GetFileNameWithoutExtension(ProjectFileName)), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
			}
			finally
			{
				if(null != zipStream)
				{
					zipStream.Close();
				}
			}
			return ret;
		}

		/// <summary>
		/// Resolves both paths to full form and checks, ignoring case, that the candidate starts
		/// with the base plus a trailing separator. Example: base "C:\p\work" becomes "C:\p\work\",
		/// so "C:\p\work\a.db" passes, while "C:\p\workX\a.db" and "C:\p\work\..\a.db" (full form
		/// "C:\p\a.db") fail. The base folder itself also fails because it lacks the final
		/// separator.
		/// </summary>
		private static bool IsPathInsideFolder(string BaseDir, string CandidatePath)
		{
			string root = Path.GetFullPath(BaseDir);
			if(!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				root += Path.DirectorySeparatorChar;
			}
			return Path.GetFullPath(CandidatePath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}
		#endregion
		#region Upgrade Project Form Delegate
		/// <summary>
		/// Shows the upgrade dialog modally with this form as owner. Its form-in, DialogResult-out
		/// shape matches what the Invoke calls in UpgradeProject and StartLocalEdit pass in and
		/// cast back.
		/// </summary>
		private DialogResult ShowUpgradeProjectForm(formUpgradeProject upgradeForm)
		{
			return upgradeForm.ShowDialog(this);
		}
		#endregion

		#region StartLocalEditAsync
		/// <summary>
		/// Stores the folder and version in m_WorkingFolder and m_ProjectVersion, which is how
		/// StartLocalEdit receives them, then runs StartLocalEdit on a pool thread through
		/// BeginInvoke. The caller stays blocked until it finishes. The loop pumps messages every
		/// 10 ms so the worker's Invoke calls on this form can run.
		/// </summary>
		private void StartLocalEditAsync(string WorkingFolder, string CurrentVersion)
		{
			m_WorkingFolder = WorkingFolder;
			m_ProjectVersion = CurrentVersion;

			StartLocalEditDelegate MyDelegate = new StartLocalEditDelegate(StartLocalEdit);
			IAsyncResult ar = MyDelegate.BeginInvoke(null, null);

			//MAKE SURE THE STATUS TEXT GETS UPDATED BEFORE RETURNING TO THE CALLING SUB
			while(!ar.IsCompleted)
			{
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
			}
		}
		#endregion
		#region Start Local Edit
		/// <summary>
		/// Runs on the pool thread started by StartLocalEditAsync, so its upgrade dialogs go
		/// through Invoke when InvokeRequired. It chooses the firmware version, extracts that
		/// firmware, loads the modules, starts core and server, and opens the project page. Any
		/// failure closes the project.
		/// </summary>
		private void StartLocalEdit()
		{
			try 
			{
				// The shared fields are copied first; the template-upgrade branch later overwrites
				// m_ProjectVersion.
				string WorkingFolder = m_WorkingFolder;
				string CurrentVersion = m_ProjectVersion;

				IncreaseProgressCount(ProgressSteps.LOCAL_EDIT);

				bool UpgradeTemplate = false;
				string VersionToUse = "1.5";		//To get to 1.6.1 upgrade
				string VersionID;
				// Three cases by comparing HIGHEST_FIRMWARE_VERSION with the project version.
				// Equal uses the current firmware if its .bin exists. Highest greater means an
				// older project that may be upgraded. Highest smaller means a project newer than
				// any firmware here, which is refused and closed.
				if(Helper.CompareVersions(HIGHEST_FIRMWARE_VERSION, CurrentVersion) == 0) {		//CurrentVersion == HIGHEST_FIRMWARE_VERSION
					VersionToUse = CurrentVersion;
					VersionID = GetVersionPathID(HIGHEST_FIRMWARE_VERSION);
					string Virtual_OfflineSystem_BIN = Path.Combine(VIRTUALSYSTEM_DIR, "OfflineSystem_" + VersionID + ".bin");
					// Without the .bin the project cannot run, so it is closed with no prompt.
					if(!File.Exists(Virtual_OfflineSystem_BIN))
					{
						MessageBoxShow(Helper.GetString(Define.STRINGID_FIRMWAREDOESNOTEXIST), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						CloseProject(CloseProjectPrompt.NONE, false, true);
						return;
					}
				}
				else if(Helper.CompareVersions(HIGHEST_FIRMWARE_VERSION, CurrentVersion) > 0) {
					//Found an old project, need to upgrade, check to see if we have the version available
					//subdir: VirtualSystem
					VersionID = GetVersionPathID(CurrentVersion);
					string Virtual_OfflineSystem_BIN = Path.Combine(VIRTUALSYSTEM_DIR, "OfflineSystem_" + VersionID + ".bin");
					// The older version's .bin is missing, so the project cannot run at its own
					// version. The forced dialog either supplies a version to upgrade to (OK), or
					// the project is closed.
					if(!File.Exists(Virtual_OfflineSystem_BIN))
					{
						//If we don't have the correct template version, we need to request it
						formUpgradeProject upgradeForm = new formUpgradeProject();
						upgradeForm.ProjectName = m_CurrentProject.ProjectName;
						upgradeForm.Version = CurrentVersion;
						upgradeForm.m_UpgradeProjectType = OfflineHost.formUpgradeProject.UpgradeProjectType.UPT_FORCED;
						DialogResult result;
						if(this.InvokeRequired)
							result = (DialogResult)this.Invoke(showUpgradeProjectFormDelegate, new object[] { upgradeForm });
						else
							result = upgradeForm.ShowDialog(this);
						
						if(result == DialogResult.OK)
						{
							//It's going to be upgraded anyway
							VersionToUse = upgradeForm.Version;
							UpgradeTemplate = true;
						}
						else
						{
							//Cancel -> Close Project
							CloseProject(CloseProjectPrompt.NONE, false, true);
							return;
						}
					}
					else
					{
						//Check if setting allow one click upgrade
						bool boolShowDialog = true;
						// When the older version's .bin is present, the user may still be asked
						// whether to upgrade. A PromptForUpgrade value under the current user's
						// settings key turns that prompt off; a missing key or value means prompt.
						RegistryKey oReg = Registry.CurrentUser.OpenSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager");
						if (oReg != null)
						{
							// Convert.ToBoolean reads the stored value, so a string "False" or a
							// number 0 disables the prompt.
							boolShowDialog = Convert.ToBoolean(oReg.GetValue("PromptForUpgrade", true));
							oReg.Close();
						}
						if (boolShowDialog)
						{
							formUpgradeProject upgradeForm = new formUpgradeProject();
							upgradeForm.ProjectName = m_CurrentProject.ProjectName;
							upgradeForm.Version = CurrentVersion;
							upgradeForm.m_UpgradeProjectType = OfflineHost.formUpgradeProject.UpgradeProjectType.UPT_ONLOAD;
							DialogResult result;
							if(this.InvokeRequired)
								result = (DialogResult)this.Invoke(showUpgradeProjectFormDelegate, new object[] { upgradeForm });
							else
								result = upgradeForm.ShowDialog(this);
						
							if(result == DialogResult.OK)
							{
								//Upgrade flag
								if(upgradeForm.Upgrade)
								{
									VersionToUse = upgradeForm.Version;
									UpgradeTemplate = true;
								}
								else
								{
									VersionToUse = CurrentVersion;
								}
							}
							else
							{
								CloseProject(CloseProjectPrompt.NONE, false, true);
								return;
							}
						}
						else
						{
							VersionToUse = CurrentVersion;
						}
					}
				}
				else
				{
					//You can't have a numerically lower version than what this xpress supports
					MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_NOAVAILABLEFIRMWARE), m_CurrentProject.ProjectName), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
					CloseProject(CloseProjectPrompt.NONE, false, true);
					return;
				}
				//---------- EXTRACT THE FIRMWARE FROM UPGRADE MANAGER ----------
				string FirmwareDir = string.Empty;
				bool ableToExtract = false;
				// A local edit extracts firmware into the project's working folder. A flash edit
				// uses a folder under FLASHWORKING_DIR named by the first character of the machine
				// name after leading separators are trimmed; for example "\Abc" gives "A".
				if(m_CurrentProject.Local)
					ableToExtract = ExtractFirmware(VersionToUse, WorkingFolder, ref FirmwareDir);			//LOCAL EDIT
				else
					ableToExtract = ExtractFirmware(VersionToUse, Path.Combine(FLASHWORKING_DIR, m_CurrentProject.MachineName.TrimStart(Path.DirectorySeparatorChar)[0].ToString()), ref FirmwareDir);		//FLASH EDIT

				// ExtractFirmware also returns false when the .bin unpacked but lacks any of the
				// four required libraries; either way the project is closed.
				if(!ableToExtract)
				{
					//This would only happen if the .bin got tampered -> BIN -> reopen Upgrade Manager (when reopen, couldn't find the BIN so it downloaded it again)
					//Work Around, when it happens, close the project
					MessageBoxShow(Helper.GetString(Define.STRINGID_FIRMWAREDOESNOTEXIST), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
					CloseProject(CloseProjectPrompt.NONE, false, true);
					return;
				}
				// Shutdown happens only once the firmware has extracted; every earlier exit closes
				// the project instead.
				ShutdownAsync();

				VersionID = GetVersionPathID(VersionToUse);
				string VirtualRegistryPath = Path.Combine(VIRTUALSYSTEM_DIR, "OfflineSystem_" + VersionID);
				// The core library is loaded before the HMI module. The HMI module receives the
				// project name, the working folder for its data files, and the virtual registry
				// folder for the chosen version.
				m_CurrentOfflineCoreModule.LoadLibrary(FirmwareDir);
				//string VirtualRegistryPath : Directory where Virtual File Server is located
				//string WorkingFolder : Directory where Data Files are located to read/write -> OfflineSystem.dll <- DataSet

				m_CurrentHMISystemModModule.LoadLibrary(FirmwareDir, m_CurrentProject.ProjectName, WorkingFolder, VirtualRegistryPath);

				SetStatusText(Helper.GetString(Define.STRINGID_INITIALIZEDATABASE));
				// Whether the core started is read later from m_coreRunning rather than from this
				// call's result.
				InitCore();
				IncrementProgressBar();

				//If we had to init the core above when it was shutdown by ShutdownAsync, this will
				//fail, if we don't init after shutting down, Alarms and IO don't work.
				if(UpgradeTemplate)
				{
					// For a local upgrade the core is stopped so the working files can be zipped
					// and copied over the .lrp, and then started again. m_coreRunning is cleared
					// by hand so InitCore restarts the core instead of returning early.
					if(m_CurrentProject.Local)
					{
						if(m_coreRunning)
						{
							ShutdownCore();
							m_coreRunning = false;
						}

						string TempName = CompressProjectFiles(WorkingFolder);
						string ProjectFileName = Path.Combine(m_ProjectPath, m_CurrentProject.ProjectName + ".lrp");
						if(File.Exists(TempName))
						{
							//Copy it into place
							File.Copy(TempName, ProjectFileName, true);
						}
						InitCore();
						UpdateProjectInfoFromLocal(m_CurrentProject.Index);
					}
					else
					{
						UpdateProjectInfoFromFlash(m_CurrentProject.Index);
					}
					// From here on m_ProjectVersion holds the upgraded version, not the one the
					// project was opened with.
					m_ProjectVersion = VersionToUse;
				}

				SetStatusText(Helper.GetString(Define.STRINGID_STARTWEBSERVER));
				InitWebServer(FirmwareDir);
				IncrementProgressBar();
	
				SafeWaitHandle commSetupEventHandle = null;
				// Creates a named auto-reset event, initially unsignalled. Its handle is given to
				// an AutoResetEvent below so it can be waited on from managed code.
				commSetupEventHandle = UnManaged.CreateEvent(IntPtr.Zero, false, false, "SaveCommSetupEvent");

				//Notify other managers that the machine # is being used						
				NotifyOtherManagers();
				AutoResetEvent notifyHandle = new AutoResetEvent(false);
				notifyHandle.SafeWaitHandle = commSetupEventHandle;
				// After the broadcast, this waits up to 1 s for a first signal, and only if one
				// arrives waits up to 10 s more for a second. Both waits time out quietly, so the
				// edit continues either way. With no listener this costs about 1 s; with a single
				// signal, up to 11 s.
				if(notifyHandle.WaitOne(1000, true))
				{
					notifyHandle.WaitOne(1000 * 10, true);
				}
				// Closing the AutoResetEvent also closes the event handle assigned to it.
				notifyHandle.Close();
				//Have to have a valid window to do anything with the Enabled = true flag
				if(this.InvokeRequired)
					this.Invoke(new MethodInvoker(ShowCommTab));
				else
					ShowCommTab();

				SetStatusText(Helper.GetString(Define.STRINGID_LOADPROJECT));
				// The page opens only when both the core and the web server report running. The
				// port comes from the HMI module's SV_PORT_WEB system variable, and the frame size
				// from m_MovieWidth and m_MovieHeight.
				if(m_httpRunning && m_coreRunning)
				{
					string PortWeb;
					m_CurrentHMISystemModModule.Call_SYV_GetSystemVariable(Types.SystemVariable.SV_PORT_WEB, out PortWeb);
					string url = string.Format("http://localhost:{0}/Shell.dll?page=mainFrameset&width={1}&height={2}&storeDimensions=1&newSession=1&mainFrame=main", PortWeb, m_MovieWidth, m_MovieHeight);
					Navigate(url, true);
				}
				IncrementProgressBar();
			}
			catch(Exception ex)
			{
				// Any exception in the edit sequence closes the project without a prompt.
				Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Project Edit Failed ");
				CloseProject(CloseProjectPrompt.NONE, false, true);
			}
		}
		#endregion

		#region NotifyOtherManagers
		/// <summary>
		/// Re-runs itself on the UI thread when needed, because it reads this.Handle. The handle is
		/// posted as lParam with xpressCommRequestID and XPRESS_WPARAM; PostMessage does not wait
		/// for receivers.
		/// </summary>
		private void NotifyOtherManagers()
		{
			if(this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(NotifyOtherManagers));
				return;
			}

			//0xFFFF is the magic value used to send a broadcast message to all windows
			UnManaged.PostMessage((IntPtr)0xFFFF, xpressCommRequestID, (IntPtr)XPRESS_WPARAM, this.Handle);
		}
		#endregion
		#region Extract Firmware
		/// <summary>
		/// Unpacks the versioned firmware .bin into a fresh "System" subfolder of ProjectDir.
		/// FirmwareDir is set only when the .bin exists, so otherwise callers keep the value they
		/// passed in. Success is judged by the four libraries being present afterwards, not by how
		/// extraction went.
		/// </summary>
		private bool ExtractFirmware(string FirmwareVersion, string ProjectDir, ref string FirmwareDir)
		{
			string VersionID = GetVersionPathID(FirmwareVersion);
			string Virtual_OfflineSystem_BIN = Path.Combine(VIRTUALSYSTEM_DIR, "OfflineSystem_" + VersionID + ".bin");
			if(!File.Exists(Virtual_OfflineSystem_BIN))
			{
				return false;
			}
			FirmwareDir = Path.Combine(ProjectDir, "System");
			// Any previous System folder is removed first, so files from another firmware version
			// cannot mix with this one.
			if(Directory.Exists(FirmwareDir)) {
				Directory.Delete(FirmwareDir, true);
			}
			Directory.CreateDirectory(FirmwareDir);
			ZipInputStream zipStream = null;
			try
			{
				zipStream = new ZipInputStream(File.OpenRead(Virtual_OfflineSystem_BIN));
				ZipEntry zipEntry;
				while(null != (zipEntry =  zipStream.GetNextEntry()))
				{
					if(zipEntry.Name != string.Empty) {
						FileStream fileOut = null;
						try
						{
							string EntryPath = Path.Combine(FirmwareDir, zipEntry.Name);
							if(!IsPathInsideFolder(FirmwareDir, EntryPath))
							{
								throw new IOException("Entry lies outside the firmware folder");
							}
							// Unlike project extraction, entries here may sit in subfolders, which
							// are created as needed. A directory entry such as "res/" has an empty
							// file name and only creates its folder.
							string EntryDir = Path.GetDirectoryName(EntryPath);
							if(!Directory.Exists(EntryDir))
							{
								Directory.CreateDirectory(EntryDir);
							}
							string EntryFileName = Path.GetFileName(EntryPath);
							if(EntryFileName.Length > 0)
							{
								fileOut = File.Create(EntryPath);
								int size = 2048;
								byte[] data = new byte[2048];
								while(true)
								{
									size = zipStream.Read(data, 0, data.Length);
									if(size > 0)
									{
										fileOut.Write(data, 0, size);
									}
									else
									{
										break;
									}
								}
							}
						}
						catch(Exception ex)
						{
							Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to extract " + zipEntry.Name);
						}
						finally
						{
							if(null != fileOut) {
								fileOut.Close();
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to extract firmware " + Virtual_OfflineSystem_BIN);
			}
			finally
			{
				if(null != zipStream) {
					zipStream.Close();
				}
			}

			// Extraction errors above are only logged; the result is true just when all four named
			// libraries ended up in the folder.
			return File.Exists(Path.Combine(FirmwareDir, "HMISystemMod.dll")) && File.Exists(Path.Combine(FirmwareDir, "OfflineCore.dll")) && File.Exists(Path.Combine(FirmwareDir, "Shell.dll")) && File.Exists(Path.Combine(FirmwareDir, "SwfGen.dll"));
		}
		#endregion
		#region StoreProject
		/// <summary>
		/// Saves the working folder back to the project file. It saves and detaches the comm
		/// server's workspace into the device configuration file, zips the working folder, and
		/// copies the archive over the project's .lrp under m_ProjectPath. On failure the user can
		/// retry, save an auto-named copy under PROJECTBACKUP_DIR, or cancel. Returns true after a
		/// successful copy or a backup, and false on cancel or an unexpected exception.
		/// </summary>
		private bool StoreProject(string ProjectName, string WorkingDir)
		{
			try
			{
				using(AtomicAction scopedEnabled = new AtomicAction())
				{
					scopedEnabled.EnableAllControls = enableAllControlsDelegate;
					scopedEnabled.ReinitProgressBar = reinitProgressBarDelegate;
					scopedEnabled.Start();

					IncreaseProgressCount(ProgressSteps.STORE_PROJECT);

					//If comm server is attached save the current workspace back
					//to .working/Comm
					HideCommTab();
					// The comm workspace is written before compressing, so the archive picks up
					// the latest device configuration.
					if(commServer.Attached)
					{
						//Write everything back to the file
						commServer.SaveAs(Path.Combine(WorkingDir, Define.PROJECT_FILENAMES[Define.DEVICECONFIGDB_NAME_INDEX]));
						commServer.DetachWindow();
						commServer.Close();
					}
					
					//Compress the project back up
					string TempName = CompressProjectFiles(WorkingDir);

					//Move it over local project
					string ProjectFileName = Path.Combine(m_ProjectPath, ProjectName + ".lrp");
					string BackupFileName = Path.Combine(PROJECTBACKUP_DIR, ProjectName + ".lrp");

					SetStatusText(Helper.GetString(Define.STRINGID_SAVINGPROJECT));

					// Starting at Retry makes the loop run at least once; after each failure, the
					// dialog's answer decides whether it runs again.
					DialogResult dlgResult = DialogResult.Retry;
					while(dlgResult == DialogResult.Retry) 
					{
						try
						{
							if(!Directory.Exists(m_ProjectPath))
							{
								Directory.CreateDirectory(m_ProjectPath);
							}
							// A missing temp archive fails like a failed copy, so the user is asked.
							if(File.Exists(TempName))
							{
								File.Copy(TempName, ProjectFileName, true);
								break;
							}
							throw new FileNotFoundException("No saved project was made", TempName);
						}
						catch(Exception ex)
						{
							Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to copy saved project from " + TempName + " to " + ProjectFileName);
							// The backup name goes through GetProjectAutoname on every failure,
							// before the dialog shows it.
							BackupFileName = Helper.GetProjectAutoname(BackupFileName);

							formUnableToSave dlgUnableToSave = new formUnableToSave();
							dlgUnableToSave.ProjectPath = ProjectFileName;
							dlgUnableToSave.BackupPath = BackupFileName;
							dlgResult = dlgUnableToSave.ShowDialog(this);

							if(dlgResult == DialogResult.OK)
							{
								if(!Directory.Exists(PROJECTBACKUP_DIR))
								{
									Directory.CreateDirectory(PROJECTBACKUP_DIR);
								}
								File.Copy(TempName, BackupFileName, true);
							}
							else if (dlgResult == DialogResult.Cancel)
							{
								return false;
							}
							//else Retry
						}										
					}

					IncrementProgressBar();
					return true;
				}
			}
			catch(Exception ex)
			{
				Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to store saved project");
			}
			return false;
		}
		#endregion
		#region Compress Project
		/// <summary>
		/// Archives every file listed in PROJECT_FILENAMES by building an all-true selection mask.
		/// </summary>
		private string CompressProjectFiles(string WorkingDir)
		{
			bool[] projectComponents = new bool[Define.PROJECT_FILENAMES.Length];
			for(int i=0; i<projectComponents.Length; i++)
			{
				projectComponents[i] = true;
			}
			return CompressProjectFiles(WorkingDir, projectComponents);
		}

		/// <summary>
		/// Writes the selected files from WorkingDir into Project.lrp inside WorkingDir and returns
		/// that path. The path is returned even when compression failed, but the file has then been
		/// deleted, so callers test File.Exists before using it. ProjectComponents must be at least
		/// as long as PROJECT_FILENAMES.
		/// </summary>
		private string CompressProjectFiles(string WorkingDir, bool[] ProjectComponents)
		{
			string TempName = Path.Combine(WorkingDir, "Project.lrp");
			ZipOutputStream zipStream = null;
			bool compressed = false;
			try
			{
				// One progress unit per listed file, used by the IncrementProgressBar at the
				// bottom of the loop whether or not that file was selected.
				IncreaseProgressCount(Define.PROJECT_FILENAMES.Length);
				zipStream = new ZipOutputStream(System.IO.File.Create(TempName));
				// Compression level 5 on SharpZipLib's 0 to 9 scale.
				zipStream.SetLevel(5);
				for(int i=0; i<Define.PROJECT_FILENAMES.Length; i++)
				{
					// Each listed component is stored by bare file name; a missing file is logged
					// and left out, while a file that is there but cannot be read fails the archive.
					if(ProjectComponents[i])
					{
						string FileName = Define.PROJECT_FILENAMES[i];
						SetStatusText(String.Format(Helper.GetString(Define.STRINGID_COMPRESSINGFILE), FileName));
						FileStream fileIn = null;
						try
						{
							fileIn = System.IO.File.OpenRead(Path.Combine(WorkingDir, FileName));
							// The whole file is read into memory so the entry's CRC and size can
							// be set before its data is written.
							byte[] buffer = new byte[fileIn.Length];
							fileIn.Read(buffer, 0, buffer.Length);
							Crc32 crc32 = new Crc32();
							crc32.Update(buffer);
							ZipEntry ze = new ZipEntry(FileName);
							ze.DateTime = DateTime.Now;
							ze.Size = fileIn.Length;
							ze.Crc = crc32.Value;
							zipStream.PutNextEntry(ze);
							zipStream.Write(buffer, 0, buffer.Length);
						}
						catch(Exception ex)
						{
							Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to compress project file " + FileName);
							if(File.Exists(Path.Combine(WorkingDir, FileName)))
							{
								throw;
							}
						}
						finally
						{
							if(null != fileIn)
							{
								fileIn.Close();
							}
						}
					}
					
					IncrementProgressBar();
				}
				// Finish writes the zip directory at the end of the archive. compressed is set
				// only after it succeeds, and the cleanup below tests that flag.
				zipStream.Finish();
				compressed = true;
			}
			catch(Exception ex)
			{
				Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to compress project");
			}
			finally
			{
				if(null != zipStream)
				{
					zipStream.Close();
				}
				// A failed archive is removed, so no caller copies it over a project.
				if(!compressed && File.Exists(TempName))
				{
					File.Delete(TempName);
				}
			}
			return TempName;
		}

		/// <summary>
		/// Zips the given driver files into compressedFileName under their bare file names. A file
		/// that cannot be read is logged and left out while the rest are still written, and any
		/// such failure makes the result false. The archive file is kept either way.
		/// </summary>
		private bool CompressDriverFiles(string compressedFileName, System.Collections.ArrayList drivers)
		{
			ZipOutputStream zipStream = null;
			bool result = true;
			try
			{
				zipStream = new ZipOutputStream(System.IO.File.Create(compressedFileName));
				zipStream.SetLevel(5);
				foreach(string zipFile in drivers)
				{
					FileStream fileIn = null;
					try
					{
						fileIn =System.IO.File.OpenRead(zipFile);
						byte[] buffer = new byte[fileIn.Length];
						fileIn.Read(buffer, 0, buffer.Length);
						Crc32 crc32 = new Crc32();
						crc32.Update(buffer);

						//Ignore the path info
						ZipEntry ze = new ZipEntry(Path.GetFileName(zipFile));
						ze.DateTime = DateTime.Now;
						ze.Size = fileIn.Length;
						ze.Crc = crc32.Value;
						zipStream.PutNextEntry(ze);
						zipStream.Write(buffer, 0, buffer.Length);
					}
					catch(Exception ex)
					{
						Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to compress driver file " + zipFile);
						result = false;
					}
					finally
					{
						if(null != fileIn)
						{
							fileIn.Close();
						}
					}
				}
				zipStream.Finish();
			}
			catch(Exception ex)
			{
				Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to compress drivers");
				result = false;
			}
			finally
			{
				if(null != zipStream)
				{
					zipStream.Close();
				}
			}
			return result;
		}
		#endregion
		#region Is Project Open In Another Instance
		/// <summary>
		/// Creating a named mutex that already exists gives createdNew false. So this is true while
		/// any process in the session, this one included, holds a handle to the project's mutex,
		/// such as the one LockProject(true) keeps. The handle made here is closed at once so it
		/// does not keep the name alive itself.
		/// </summary>
		private bool IsProjectOpenInAnotherInstance(string ProjectName)
		{
			bool createdNew = false;
			Mutex checkForOtherInstance = new Mutex(false, "Local\\Interact Xpress Manager" + ProjectName, out createdNew);
			checkForOtherInstance.Close();
			return !createdNew;
		}

		/// <summary>
		/// Lock creates and keeps the project's named mutex in the session-local namespace without
		/// taking ownership; only the name's existence matters. Unlock closes that handle, so the
		/// name disappears once no other handle holds it. Failures are only logged.
		/// </summary>
		private void LockProject(bool Lock)
		{
			try
			{
				if(Lock)
				{
					ProjectMutex = new Mutex(false, "Local\\Interact Xpress Manager" + m_CurrentProject.ProjectName);
				}
				else
				{
					ProjectMutex.Close();
				}
			}
			catch(Exception ex)
			{
				Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to lock project");
			}
		}
		#endregion

		#region SendBroadcastCallback
		/// <summary>
		/// Completes the broadcast send, then starts one asynchronous receive on m_BroadcastSocket,
		/// handled by ListenForBroadcastCallback. A fresh state object's m_ResponseBytes buffer
		/// takes up to RESPONSE_BUFFER_SIZE bytes. The IPEndPoint with IPAddress.Any and port 0 is
		/// a placeholder that the receive fills with the reply's sender.
		/// </summary>
		private void SendBroadcastCallback(IAsyncResult ar)
		{
			//Finish the broadcast
			try 
			{
				BroadcastStateObject bso = (BroadcastStateObject)ar.AsyncState;
				Socket sender = bso.m_Socket;
				sender.EndSendTo(ar);
				
				//Prepare to receive a response
				EndPoint responseReceiver = new IPEndPoint(IPAddress.Any, 0);
				BroadcastStateObject receiveState = new BroadcastStateObject(m_BroadcastSocket);
				m_BroadcastSocket.BeginReceiveFrom(receiveState.m_ResponseBytes, 0, Define.RESPONSE_BUFFER_SIZE, SocketFlags.None, ref responseReceiver, new AsyncCallback(ListenForBroadcastCallback), receiveState);
			}
			catch(Exception ex)
			{
				Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to EndSendTo for broadcast");
			}
		}
		#endregion
	}
}
