/*
 * Manages the main form's local project list. It closes the open project, saving or discarding its
 * working copy, and it chooses the project folder. It also creates, copies, pastes, deletes,
 * renames and re-versions .lrp archives, and builds the template project from the highest
 * firmware. Rows are filled by streaming the project and user-admin databases out of each zip into
 * temp files and reading version columns through m_TemplateHMISystemModModule's SQL call, which
 * returns XML. Rename and version changes extract the archive to a working folder, run an UPDATE,
 * recompress it and copy it back over the .lrp. Shared state lives in m_CurrentProject,
 * m_ProjectPath and m_CopyFilename, and several list methods check InvokeRequired and marshal onto
 * the UI thread before touching the list view.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.ComponentModel;
using System.IO.Ports;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using MsHtmHstInterop;
using System.Net.Sockets;
using System.Management;

namespace OfflineHost
{
	public partial class formMain : Form, IDocHostUIHandler
	{
        /// <summary>
        /// Closes the open project and returns true when nothing is open afterwards, including when
        /// nothing was open to begin with. It returns false when the user cancels, when Prompt
        /// matches none of NORMAL, FOR_ACTION or NONE, when saving fails, or when an exception is
        /// logged. Save writes the local working copy back through StoreProject before the working
        /// folder is deleted, and ReturnToWelcome also reloads the welcome page.
        /// BrowseForProjectPath and CanProceedForAction abandon their action when this returns
        /// false.
        /// </summary>
        private bool CloseProject(int Prompt, bool Save, bool ReturnToWelcome)
        {
            // Any exception in the close, including from the prompts or the core calls, is logged
            // and the method returns false.
            try
            {
                if (!m_CurrentProject.ProjectOpen)
                {
                    return true;
                }

                // All closing steps run inside the AtomicAction, which is given the control-enable
                // and progress-reinit delegates before Start and is disposed when the block ends,
                // including on an early return.
                using (AtomicAction atomicAction = new AtomicAction())
                {
                    atomicAction.EnableAllControls = enableAllControlsDelegate;
                    atomicAction.ReinitProgressBar = reinitProgressBarDelegate;
                    atomicAction.Start();

                    IncreaseProgressCount(ProgressSteps.CLOSE_PROJECT);

                    // Okay stays false for an unrecognised Prompt value, so the method falls
                    // through to return false without closing anything.
                    bool Okay = false;
                    if (Prompt == CloseProjectPrompt.NORMAL)
                    {
                        // Button2, which is Cancel, is the default, so pressing Enter keeps the
                        // project open.
                        Okay = (MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_SUREYOUWANTTOCLOSE), m_CurrentProject.ProjectName), "Interact Xpress Manager", MessageBoxButtons.OKCancel,
                            MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.OK);
                    }
                    else if (Prompt == CloseProjectPrompt.FOR_ACTION)
                    {
                        Okay = (MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_MUSTBECLOSED), m_CurrentProject.ProjectName), "Interact Xpress Manager", MessageBoxButtons.OKCancel,
                            MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.OK);
                    }
                    else if (Prompt == CloseProjectPrompt.NONE)
                    {
                        Okay = true;
                    }

                    if (Okay)
                    {
                        // First shutdown core if it's running...
                        ShowStartupSplash(Helper.GetString(Define.STRINGID_STATUS_CLOSINGCURRENTPROJECT));
                        SetStatusText(Helper.GetString(Define.STRINGID_SHUTDOWNSERVER));
                        // DoEvents lets the splash and status text repaint before the shutdown
                        // call runs on this thread.
                        Application.DoEvents();
                        ShutdownAsync();

                        IncrementProgressBar();

                        // Close work on local project...
                        if (m_CurrentProject.Local)
                        {
                            // Working copy of the open local project; the delete further down
                            // removes the parent directory of this path, not just this folder.
                            string ProjectFolderPath = GetFolderPath(".working", m_CurrentProject.ProjectName);
                            if (Save)
                            {
                                SetStatusText(Helper.GetString(Define.STRINGID_SAVEPROJECT));
                                // If storing fails the project is not closed. Its version is read
                                // from the working database so StartLocalEditAsync can restart
                                // editing of the same working folder, and false tells the caller
                                // to stop.
                                if (!StoreProject(m_CurrentProject.ProjectName, ProjectFolderPath))
                                {
                                    // Fallback version passed on when the database cannot be read
                                    // or holds the older layout.
                                    string Version = "1.5";
                                    try
                                    {
                                        string DBFile = Path.Combine(ProjectFolderPath, Define.PROJECT_FILENAMES[Define.PROJECTDB_NAME_INDEX]);
                                        string SQL = "SELECT SystemVersion, UserVersion FROM Project;";
                                        StringBuilder Results;
                                        m_TemplateHMISystemModModule.Call_DAT_ExecuteSQL(DBFile, SQL, out Results);

                                        XmlDocument xmlDoc = new XmlDocument();
                                        xmlDoc.LoadXml(Results.ToString());
                                        // The SQL call returns XML whose document element's first
                                        // child carries one attribute per selected column; a
                                        // missing row or column throws, is caught below and leaves
                                        // Version at 1.5.
                                        XmlAttributeCollection AttribColl = xmlDoc.DocumentElement.ChildNodes[0].Attributes;
                                        XmlAttribute SystemVerAttrib = (XmlAttribute)AttribColl.GetNamedItem("SystemVersion");
                                        XmlAttribute UserVerAttrib = (XmlAttribute)AttribColl.GetNamedItem("UserVersion");

                                        // A SystemVersion of -1 marks the newer layout, where the
                                        // version sits in the firmware columns instead.
                                        if (Convert.ToInt32(SystemVerAttrib.Value) == -1)
                                        {
                                            // For 1.7 projects, get firmware version
                                            SQL = "SELECT FirmwareVersion1, FirmwareVersion2, FirmwareVersion3 FROM Project;";
                                            m_TemplateHMISystemModModule.Call_DAT_ExecuteSQL(DBFile, SQL, out Results);
                                            xmlDoc.RemoveAll();
                                            AttribColl.RemoveAll();
                                            xmlDoc.LoadXml(Results.ToString());
                                            AttribColl = xmlDoc.DocumentElement.ChildNodes[0].Attributes;
                                            SystemVerAttrib = (XmlAttribute)AttribColl.GetNamedItem("FirmwareVersion1"); ;
                                            UserVerAttrib = (XmlAttribute)AttribColl.GetNamedItem("FirmwareVersion2");
                                            XmlAttribute VerAttrib3 = (XmlAttribute)AttribColl.GetNamedItem("FirmwareVersion3");

                                            // The third part is appended only when it is positive:
                                            // firmware 2, 1, 3 gives 2.1.3, while 2, 1, 0 gives
                                            // 2.1.
                                            if (Convert.ToInt32(VerAttrib3.Value) > 0)
                                            {
                                                Version = SystemVerAttrib.Value +  "." +  UserVerAttrib.Value + "." + VerAttrib3.Value;
                                            }
                                            else
                                            {
                                                Version = SystemVerAttrib.Value + "." + UserVerAttrib.Value;
                                            }
                                        }
                                        else
                                        {
                                            // Other versions
                                            Version = "1.5";
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to obtain system version");
                                    }

                                    // The return below leaves ProjectOpen and the rest of
                                    // m_CurrentProject untouched, so the project is still the open
                                    // one.
                                    StartLocalEditAsync(ProjectFolderPath, Version);
                                    return false;
                                }
                                IncrementProgressBar();
                            }

                            // Called with false before the working files are removed. It runs
                            // whether or not Save was requested, so edits are discarded when Save
                            // is false.
                            LockProject(false);
                            try
                            {
                                // A failure here only logs a warning; the close continues and the
                                // project is still marked closed.
                                Directory.Delete(Directory.GetParent(ProjectFolderPath).FullName, true);
                            }
                            catch (Exception ex)
                            {
                                Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to delete " + ProjectFolderPath);
                            }
                        }
                        else if (m_CurrentProject.Flash)
                        {
                            try
                            {
                                HideCommTab();

                                // When the communication server is attached, the device
                                // configuration database is written into the Project subfolder of
                                // MachineName before the server is detached and closed.
                                if (commServer.Attached)
                                {
                                    string ExtractedFolderPath = Path.Combine(m_CurrentProject.MachineName, "Project");

                                    // Save project as extracted files
                                    commServer.SaveAs(Path.Combine(ExtractedFolderPath, Define.PROJECT_FILENAMES[Define.DEVICECONFIGDB_NAME_INDEX]));
                                    commServer.DetachWindow();
                                    commServer.Close();
                                }

                                // The flash working folder is keyed by the first character of the
                                // machine name after a leading separator (the drive letter on
                                // Windows); an empty machine name throws here and is logged by
                                // the catch.
                                Directory.Delete(Path.Combine(FLASHWORKING_DIR, m_CurrentProject.MachineName.TrimStart(Path.DirectorySeparatorChar)[0].ToString()), true);
                            }
                            catch (Exception ex)
                            {
                                Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to delete " + Path.Combine(FLASHWORKING_DIR, m_CurrentProject.MachineName.TrimStart(Path.DirectorySeparatorChar)[0].ToString()));
                            }
                        }

                        // Reset core back to template project...
                        if (ReturnToWelcome)
                        {
                            SetStatusText(Helper.GetString(Define.STRINGID_LOADINGWELCOMEPAGE));
                        }
                        // The core's project name, project path and web path system variables are
                        // pointed back at the template whether or not the welcome page is
                        // reloaded.
                        m_TemplateHMISystemModModule.Call_SYV_SetSystemVariable(Types.SystemVariable.SV_PATH_PROJECT_NAME, "Template");
                        m_TemplateHMISystemModModule.Call_SYV_SetSystemVariable(Types.SystemVariable.SV_PATH_PROJECT_PATH, TEMPLATE_DIR);
                        m_TemplateHMISystemModModule.Call_SYV_SetSystemVariable(Types.SystemVariable.SV_PATH_WEB, TEMPLATE_FIRMWARE_DIR);

                        // Reset system host back to welcome page...
                        if (ReturnToWelcome)
                        {
                            LoadWelcomePage(TEMPLATE_FIRMWARE_DIR, true);
                        }

                        IncrementProgressBar();

                        // Clear editing icon in project list if viewing...
                        ClearEditingIcon();

                        // ProjectOpen is cleared before the UI refresh calls below, so they see
                        // the project as closed.
                        m_CurrentProject.ProjectOpen = false;
                        HideCommTab();
                        if (m_CurrentProject.Local)
                        {
                            // The row refresh uses m_CurrentProject.Index, so it must run before
                            // Index is reset to -1 below; with -1 the item lookup would throw.
                            UpdateProjectInfoFromLocal(m_CurrentProject.Index);
                        }
                        else if (m_CurrentProject.Flash)
                        {
                            UpdateProjectInfoFromFlash(m_CurrentProject.Index);
                        }

                        m_CurrentProject.Index = -1;
                        m_CurrentProject.ProjectName = string.Empty;
                        m_CurrentProject.MachineName = string.Empty;
                        m_CurrentProject.Local = true;
                        m_CurrentProject.Flash = false;

                        UpdateProjectUI();

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to close project");
            }

            return false;
        }

        /// <summary>
        /// Asks the user for a new local project folder. The open project is first closed with save
        /// and a return to the welcome page; if that close returns false, nothing changes. On OK
        /// the folder is written to the ProjectPath value under the application's key in
        /// HKEY_CURRENT_USER, creating the key when OpenSubKey returns null, and the list is
        /// rebuilt from the new folder.
        /// </summary>
        private void BrowseForProjectPath()
        {
            try
            {
                if (!CloseProject(CloseProjectPrompt.FOR_ACTION, true, true))
                {
                    return;
                }

                folderBrowserDialogLocalProjectPath.Description = Helper.GetString(Define.STRINGID_SELECTPROJECTPATH) + "\n" + string.Format(Helper.GetString(Define.STRINGID_CURRENTPROJECTPATH), m_ProjectPath);
                // The dialog starts at the current folder only if it still exists.
                if (Directory.Exists(m_ProjectPath))
                {
                    folderBrowserDialogLocalProjectPath.SelectedPath = m_ProjectPath;
                }

                if (folderBrowserDialogLocalProjectPath.ShowDialog(this) == DialogResult.OK)
                {
                    m_ProjectPath = folderBrowserDialogLocalProjectPath.SelectedPath;
                    RegistryKey LpmKey = Registry.CurrentUser.OpenSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager", true);
                    if( LpmKey == null )
                    {
                        LpmKey = Registry.CurrentUser.CreateSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager");
                    }
                    LpmKey.SetValue("ProjectPath", m_ProjectPath);
                    LpmKey.Close();

                    LoadLocalProjectList();
                }
            }
            catch (Exception ex)
            {
                Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to browse for path");
            }
        }

        /// <summary>
        /// Creates a new local project from the template directory and opens it for editing. The
        /// suggested name starts from New Project.lrp in m_ProjectPath, passed through
        /// Helper.GetProjectAutoname; the dialog may change it, and the final .lrp path is rebuilt
        /// from the chosen name. The row is added and opened only when StoreProject succeeds and
        /// AddProjectToLocalList can read the new archive; otherwise the selection is left as it
        /// was.
        /// </summary>
        public void NewProject()
        {
            using (AtomicAction atomicAction = new AtomicAction())
            {
                atomicAction.EnableAllControls = enableAllControlsDelegate;
                atomicAction.ReinitProgressBar = reinitProgressBarDelegate;
                atomicAction.Start();

                IncreaseProgressCount(ProgressSteps.NEW_PROJECT);

                string ProjectPath = Path.Combine(m_ProjectPath, "New Project.lrp");
                ProjectPath = Helper.GetProjectAutoname(ProjectPath);

                formNewProject formNewProject = new formNewProject();
                formNewProject.ProjectName = Path.GetFileNameWithoutExtension(ProjectPath);
                formNewProject.ProjectPath = m_ProjectPath;
                if (formNewProject.ShowDialog(this) == DialogResult.OK)
                {
                    ProjectPath = Path.Combine(m_ProjectPath, formNewProject.ProjectName + ".lrp");

                    SetStatusText(Helper.GetString(Define.STRINGID_SAVEPROJECTTEMPLATE));

                    if (StoreProject(formNewProject.ProjectName, TEMPLATE_DIR))
                    {
                        IncrementProgressBar();

                        ListViewItem NewProject = AddProjectToLocalList(ProjectPath, false, false);
                        if (NewProject != null)
                        {
                            // Only the first selected row is deselected; every action in this file
                            // reads just SelectedItems[0].
                            if (listViewLocalProjectList.SelectedIndices.Count > 0)
                            {
                                listViewLocalProjectList.Items[listViewLocalProjectList.SelectedIndices[0]].Selected = false;
                            }

                            listViewLocalProjectList.EnsureVisible(NewProject.Index);
                            listViewLocalProjectList.Items[NewProject.Index].Selected = true;

                            SetStatusText(Helper.GetString(Define.STRINGID_OPENINGPROJECT));
                            // EditLocalProject takes no argument; the row selected just above is
                            // the new project.
                            EditLocalProject();

                            IncrementProgressBar();
                        }
                    }
                }
            }
        }


        #region Local Toolbar and List Methods
       
        /// <summary>
        /// Rebuilds the list from every *.lrp file in m_ProjectPath, first resolving m_ProjectPath
        /// from the registry or DEFAULT_PROJECT_PATH when it is empty. Off the UI thread,
        /// BeginUpdate, Clear and EndUpdate are marshalled through Invoke and the previous
        /// selection is neither captured nor restored. On the UI thread the selected project's name
        /// is remembered and that row is reselected after the rebuild if a row with that text
        /// exists.
        /// </summary>
        private void LoadLocalProjectList()
        {
            string CurrentItem = "";


            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(this.listViewLocalProjectList.BeginUpdate));
            }
            else
            {
                if (listViewLocalProjectList.SelectedItems.Count > 0)
                {
                    CurrentItem = listViewLocalProjectList.SelectedItems[0].Text;
                }
                this.listViewLocalProjectList.BeginUpdate();
            }

            using (AtomicAction atomicAction = new AtomicAction())
            {
                atomicAction.EnableAllControls = enableAllControlsDelegate;
                atomicAction.ReinitProgressBar = reinitProgressBarDelegate;
                atomicAction.Start();

                IncreaseProgressCount(ProgressSteps.LOAD_LOCAL_LIST);

                SetStatusText(Helper.GetString(Define.STRINGID_RETRIVEPROJECTPATH));

                try
                {
                    // The registry is read only while no path is known; a folder chosen in
                    // BrowseForProjectPath stays in m_ProjectPath and is reused.
                    if (m_ProjectPath.Length == 0)
                    {
                        RegistryKey LpmKey = Registry.CurrentUser.OpenSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager");
                        if (LpmKey != null)
                        {
                            // GetValue returns DEFAULT_PROJECT_PATH when the key exists but has no
                            // ProjectPath value.
                            m_ProjectPath = LpmKey.GetValue("ProjectPath", DEFAULT_PROJECT_PATH).ToString();
                        }
                        else
                        {
                            m_ProjectPath = DEFAULT_PROJECT_PATH;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to obtain project path");
                }

                IncrementProgressBar();

                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(this.listViewLocalProjectList.Items.Clear));
                }
                else
                {
                    this.listViewLocalProjectList.Items.Clear();
                }

                // A missing folder leaves the list empty without any error.
                if (Directory.Exists(m_ProjectPath))
                {

                    // Iterate through local project files...

                    try
                    {
                        SetStatusText(Helper.GetString(Define.STRINGID_EXTRACTPROJECTINFORMATION));

                        string[] Files = Directory.GetFiles(m_ProjectPath, "*.lrp");
                        // Adds one step per file to match the one increment made per file in the
                        // loop, plus the final increment after it.
                        IncreaseProgressCount(Files.Length);

                        foreach (string ProjectFile in Files)
                        {
                            SetStatusText(string.Format(Helper.GetString(Define.STRINGID_EXTRACTPROJECTINFORMATIONFOR), ProjectFile));

                            // A row whose archive can't be read still stays in the list with
                            // Unavailable columns; only the return value is null.
                            AddProjectToLocalList(ProjectFile, false, false);

                            IncrementProgressBar();
                        }

                        IncrementProgressBar();
                    }
                    catch (Exception ex)
                    {
                        Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to populate local projects");
                    }
                }
            }

            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(this.listViewLocalProjectList.EndUpdate));
            }
            else
            {
                if (CurrentItem.Length > 0)
                {
                    ListViewItem Item = this.listViewLocalProjectList.FindItemWithText(CurrentItem);
                    if (Item != null)
                    {
                        Item.Selected = true;
                    }
                }
                this.listViewLocalProjectList.EndUpdate();
            }
        }

        /// <summary>
        /// Appends a row for an .lrp file, marks it as being edited if it is the open local
        /// project, and fills its columns from the archive. Off the UI thread the call is re-issued
        /// through Invoke and its result returned. The new row is returned only when
        /// GetProjectInfoFromLocal succeeds, but it is added to the list either way; selectNew then
        /// moves the selection to it.
        /// </summary>
        private ListViewItem AddProjectToLocalList(string project, bool CheckForDuplicates, bool selectNew)
        {
            if (this.InvokeRequired)
            {
                return (ListViewItem)this.Invoke(addProjectToLocalListDelegate, new object[] { project, CheckForDuplicates, selectNew });
            }
            else
            {
                string ProjectName = Path.GetFileNameWithoutExtension(project);

                // Only the first row with the same text is removed before the fresh row is
                // appended.
                if (CheckForDuplicates)
                {
                    // AddProjectToLocalList used when closing projects, to add modified projects to the listing when changes aren't saved...
                    for (int Index = 0; Index < listViewLocalProjectList.Items.Count; Index++)
                    {
                        if (listViewLocalProjectList.Items[Index].Text == ProjectName)
                        {
                            listViewLocalProjectList.Items[Index].Remove();
                            break;
                        }
                    }
                }

                ListViewItem NewProject = new ListViewItem(ProjectName);
                // Tag holds the full archive path; later actions open files through it rather than
                // rebuilding the path from the row text.
                NewProject.Tag = project;
                // These three placeholder columns make the SubItems indexes exist before
                // GetProjectInfoFromLocal writes the firmware version, project version and
                // modified columns.
                NewProject.SubItems.Add(Helper.GetString(Define.STRINGID_UNAVAILABLE));
                NewProject.SubItems.Add(Helper.GetString(Define.STRINGID_UNAVAILABLE));
                NewProject.SubItems.Add(Helper.GetString(Define.STRINGID_UNAVAILABLE));
                listViewLocalProjectList.Items.Add(NewProject);

                if (m_CurrentProject.ProjectOpen && m_CurrentProject.Local && m_CurrentProject.ProjectName == NewProject.Text)
                {
                    NewProject.ImageIndex = ProjectStatusImageIndex.EDITING;
                    // Re-adding the open project's row gives it a new index, so
                    // m_CurrentProject.Index is moved to it.
                    m_CurrentProject.Index = NewProject.Index;
                }
                else
                {
                    NewProject.ImageIndex = ProjectStatusImageIndex.LOCAL;
                }

                // Extract zip files to access database...
                if (GetProjectInfoFromLocal(NewProject))
                {
                    if (selectNew)
                    {
                        if (listViewLocalProjectList.SelectedIndices.Count > 0)
                        {
                            listViewLocalProjectList.Items[listViewLocalProjectList.SelectedIndices[0]].Selected = false;
                        }
                        listViewLocalProjectList.EnsureVisible(NewProject.Index);
                        listViewLocalProjectList.Items[NewProject.Index].Selected = true;
                    }

                    return NewProject;
                }
            }

            return null;

        }

        /// <summary>
        /// Refreshes the columns of the row at listIndex, marshalled onto the UI thread when
        /// needed. listIndex must be a valid row index, which is why CloseProject calls this before
        /// resetting Index to -1.
        /// </summary>
        private bool UpdateProjectInfoFromLocal(int listIndex)
        {
            if (this.InvokeRequired)
            {
                return (bool)this.Invoke(updateProjectInfoFromLocalDelegate, new object[] { listIndex });
            }
            else
            {
                return GetProjectInfoFromLocal(listViewLocalProjectList.Items[listIndex]);
            }
        }

        /// <summary>
        /// Fills a row's firmware version, project version and modified columns from its .lrp
        /// archive and returns true on success. The project and user-admin databases are streamed
        /// out of the zip into two temp files, and the project database is queried for its version
        /// columns. GetLocalModifiedDate then reads both files for the timestamp, and the temp
        /// files are deleted. On any failure a warning is logged, the temp files are deleted and
        /// false is returned.
        /// </summary>
        private bool GetProjectInfoFromLocal(ListViewItem item)
        {
            if (this.InvokeRequired)
            {
                return (bool)this.Invoke(getProjectInfoFromLocalDelegate, new object[] { item });
            }

            bool ExtractSuccessful = false;

            string ProjectFile = item.Tag.ToString();
            string TempDBFile = string.Empty;
            string TempTimestampFile = string.Empty;

            // Extract zip files to access database...
            ZipInputStream zipInputStream = null;
            FileStream fileStream = null;
            try
            {
                // GetTempFileName creates each file empty, so both exist from here on unless the
                // catch below deletes them.
                TempDBFile = Path.GetTempFileName();
                TempTimestampFile = Path.GetTempFileName();

                zipInputStream = new ZipInputStream(File.OpenRead(ProjectFile));
                ZipEntry zipEntry;
                while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                {
                    // Other entries are skipped; fetching the next entry moves past them.
                    if (zipEntry.Name == Define.PROJECT_FILENAMES[Define.PROJECTDB_NAME_INDEX] || zipEntry.Name == Define.PROJECT_FILENAMES[Define.USERADMINDB_NAME_INDEX])
                    {
                        if (zipEntry.Name == Define.PROJECT_FILENAMES[Define.PROJECTDB_NAME_INDEX])
                        {
                            fileStream = File.Create(TempDBFile);
                        }
                        else if (zipEntry.Name == Define.PROJECT_FILENAMES[Define.USERADMINDB_NAME_INDEX])
                        {
                            fileStream = File.Create(TempTimestampFile);
                        }
                        // Copies the current entry in 2048-byte chunks until Read returns 0 at the
                        // entry's end: a 5000-byte entry is written as 2048, 2048 and 904 bytes.
                        int size = 2048;
                        byte[] data = new byte[2048];
                        while (true)
                        {
                            size = zipInputStream.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                fileStream.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }

                        // Each output stream is closed before the next entry opens its own; the
                        // finally only matters when an exception left the last one open.
                        fileStream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to extract " + ProjectFile);

                if (File.Exists(TempDBFile) && File.Exists(TempTimestampFile))
                {
                    File.Delete(TempDBFile);
                    File.Delete(TempTimestampFile);
                }
            }
            finally
            {
                if (zipInputStream != null)
                {
                    zipInputStream.Close();
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            // Both files exist unless the catch above deleted them after a failed extraction.
            if (File.Exists(TempDBFile) && File.Exists(TempTimestampFile))
            {
                try
                {
                    string SQL = "SELECT SystemVersion, UserVersion FROM Project;";
                    StringBuilder Results;
                    m_TemplateHMISystemModModule.Call_DAT_ExecuteSQL(TempDBFile, SQL, out Results);

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(Results.ToString());
                    XmlAttributeCollection AttribColl = xmlDoc.DocumentElement.ChildNodes[0].Attributes;
                    XmlAttribute SystemVerAttrib = (XmlAttribute)AttribColl.GetNamedItem("SystemVersion");
                    XmlAttribute UserVerAttrib = (XmlAttribute)AttribColl.GetNamedItem("UserVersion");

                    // A SystemVersion of -1 marks the newer layout. Project version then comes
                    // from ProjectVersion1 and 2, and firmware from FirmwareVersion1 to 3;
                    // otherwise firmware shows 1.5 and project version is
                    // SystemVersion.UserVersion.
                    if (Convert.ToInt32(SystemVerAttrib.Value) == -1)
                    {
                        // For 1.7 projects, revert back to original version...
                        SQL = "SELECT ProjectVersion1, ProjectVersion2, FirmwareVersion1, FirmwareVersion2, FirmwareVersion3 FROM Project;";
                        m_TemplateHMISystemModModule.Call_DAT_ExecuteSQL(TempDBFile, SQL, out Results);
                        xmlDoc.RemoveAll();
                        AttribColl.RemoveAll();
                        xmlDoc.LoadXml(Results.ToString());
                        AttribColl = xmlDoc.DocumentElement.ChildNodes[0].Attributes;
                        SystemVerAttrib = (XmlAttribute)AttribColl.GetNamedItem("ProjectVersion1"); ;
                        UserVerAttrib = (XmlAttribute)AttribColl.GetNamedItem("ProjectVersion2");
                        XmlAttribute FirmwareVer1Attrib = (XmlAttribute)AttribColl.GetNamedItem("FirmwareVersion1");
                        XmlAttribute FirmwareVer2Attrib = (XmlAttribute)AttribColl.GetNamedItem("FirmwareVersion2");
                        XmlAttribute FirmwareVer3Attrib = (XmlAttribute)AttribColl.GetNamedItem("FirmwareVersion3");
                        // The third part is shown only when it is positive: 2, 1, 3 gives 2.1.3
                        // and 2, 1, 0 gives 2.1.
                        if (Convert.ToInt32(FirmwareVer3Attrib.Value) > 0)
                        {
                            item.SubItems[LocalColumnIndex.FIRMWARE_VERSION].Text = FirmwareVer1Attrib.Value + "." + FirmwareVer2Attrib.Value + "." + FirmwareVer3Attrib.Value;
                        }
                        else
                        {
                            item.SubItems[LocalColumnIndex.FIRMWARE_VERSION].Text = FirmwareVer1Attrib.Value + "." + FirmwareVer2Attrib.Value;
                        }
                    }
                    else
                    {
                        // ModifyProjectVersion checks for this same 1.5 text to allow only the
                        // minor part, stored in UserVersion, to change.
                        item.SubItems[LocalColumnIndex.FIRMWARE_VERSION].Text = "1.5";
                    }

                    // Get project version...
                    item.SubItems[LocalColumnIndex.PROJECT_VERSION].Text = SystemVerAttrib.Value + "." + UserVerAttrib.Value;

                    // Get modified date...
                    DateTimeFormatInfo formatInfo = new DateTimeFormatInfo();
                    DateTime LastModified = GetLocalModifiedDate(TempDBFile, TempTimestampFile);
                    // ToLocalTime treats the value as UTC unless its Kind is already Local.
                    DateTime LocalizedModified = LastModified.ToLocalTime();
                    item.SubItems[LocalColumnIndex.MODIFIED].Text = LocalizedModified.ToString(formatInfo.ShortDatePattern + " " + formatInfo.ShortTimePattern);

                    File.Delete(TempDBFile);
                    File.Delete(TempTimestampFile);

                    ExtractSuccessful = true;
                }
                catch (Exception ex)
                {
                    Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to obtain project info");
                    File.Delete(TempDBFile);
                    File.Delete(TempTimestampFile);
                }
            }

            return ExtractSuccessful;
        }

        /// <summary>
        /// Remembers the selected archive path for PasteProject and refreshes the toolbar.
        /// CanProceedForAction first closes the project with save if it is the one open here, so
        /// the file copied at paste time holds those changes.
        /// </summary>
        private void CopyProject()
        {
            if (CanProceedForAction())
            {
                m_CopyFilename = listViewLocalProjectList.SelectedItems[0].Tag.ToString();

                UpdateLocalToolbarEnabled(true);
            }
        }

        /// <summary>
        /// Returns true when a row is selected and may be acted on. If it is the open local project
        /// it is closed with save via the FOR_ACTION prompt, and a cancelled or failed close
        /// returns false. Otherwise a project open in another instance is refused with an error
        /// message. With no selection it returns false.
        /// </summary>
        private bool CanProceedForAction()
        {
            if (listViewLocalProjectList.SelectedIndices.Count > 0)
            {
                string ProjectName = listViewLocalProjectList.SelectedItems[0].Text;

                if (m_CurrentProject.ProjectOpen &&
                   m_CurrentProject.Local &&
                   m_CurrentProject.ProjectName == ProjectName)
                {
                    if (!CloseProject(CloseProjectPrompt.FOR_ACTION, true, true))
                    {
                        return false;
                    }
                }
                else
                {
                    if (IsProjectOpenInAnotherInstance(ProjectName))
                    {
                        MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_OPENINANOTHERINSTANCE), ProjectName), "Interact Xpress Manager", MessageBoxButtons.OK,
                            MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                        return false;
                    }
                }

                return true;
            }

            return false;
        }


        /// <summary>
        /// Copies the remembered archive into m_ProjectPath under a name from
        /// Helper.GetProjectAutoname and adds its row. Nothing happens if m_CopyFilename is empty
        /// or the file no longer exists. An I/O error, such as an existing target (File.Copy does
        /// not overwrite here), is logged.
        /// </summary>
        private void PasteProject()
        {
            try
            {
                if (File.Exists(m_CopyFilename))
                {
                    string ProjectPath = Path.Combine(m_ProjectPath, Path.GetFileName(m_CopyFilename));
                    ProjectPath = Helper.GetProjectAutoname(ProjectPath);

                    File.Copy(m_CopyFilename, ProjectPath);

                    ListViewItem NewProject = AddProjectToLocalList(ProjectPath, false, false);
                    if (NewProject != null)
                    {
                        // The new row is only scrolled into view; unlike NewProject, the selection
                        // is not moved.
                        listViewLocalProjectList.EnsureVisible(NewProject.Index);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to paste project");
            }
        }

        /// <summary>
        /// Deletes the selected archive after confirmation; the &amp;&amp; means the prompt appears
        /// only when a row is selected. The row is removed only after File.Delete succeeds, so a
        /// failed delete leaves the list unchanged.
        /// </summary>
        private void DeleteProject()
        {
            if (listViewLocalProjectList.SelectedIndices.Count > 0 && MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_DELETEPROMPT), listViewLocalProjectList.SelectedItems[0].Text),
                "Interact Xpress Manager", MessageBoxButtons.OKCancel,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.OK)
            {
                try
                {
                    File.Delete(listViewLocalProjectList.SelectedItems[0].Tag.ToString());
                    listViewLocalProjectList.Items.RemoveAt(listViewLocalProjectList.SelectedIndices[0]);
                }
                catch (Exception ex)
                {
                    Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to delete project");
                }
            }
        }
       
        #endregion

        #region Template Methods

        /// <summary>
        /// Rebuilds TEMPLATE_DIR from scratch with the highest firmware. The directory is wiped and
        /// recreated, the firmware is extracted into it, and the system module is loaded under the
        /// name Template. A core module from the same assembly then runs init, start and stop
        /// before being deleted and unloaded. Failures are logged as warnings.
        /// </summary>
        private void CreateProjectTemplate()
        {
            try
            {
                if (Directory.Exists(TEMPLATE_DIR))
                {
                    Directory.Delete(TEMPLATE_DIR, true);
                }
                Directory.CreateDirectory(TEMPLATE_DIR);

                IncreaseProgressCount(ProgressSteps.CREATE_TEMPLATE); // Number of steps inside this method

                string HighestFirmwareAssembly = string.Empty;
                // ExtractFirmware fills HighestFirmwareAssembly, which both modules below load.
                if (!ExtractFirmware(HIGHEST_FIRMWARE_VERSION, TEMPLATE_DIR, ref HighestFirmwareAssembly))
                {
                    MessageBoxShow(Helper.GetString(Define.STRINGID_FIRMWAREDOESNOTEXIST), "Interact Xpress Manager",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    Application.Exit();
                }

                string VersionPathID = GetVersionPathID(HIGHEST_FIRMWARE_VERSION);

                // GetVersionPathID turns, for example, 2.1 into 2_1, giving OfflineSystem_2_1.
                string VirtualSystemSourceDir = Path.Combine(VIRTUALSYSTEM_DIR, "OfflineSystem_" + VersionPathID);

                // Use highest version of firmware assembly to create template...
                m_TemplateHMISystemModModule.LoadLibrary(HighestFirmwareAssembly,
                    "Template",
                    TEMPLATE_DIR, VirtualSystemSourceDir);

                    // Set project to Template...
                    OfflineCoreModule CoreModule = new OfflineCoreModule();
                    CoreModule.LoadLibrary(HighestFirmwareAssembly);


                    // Init...
                    SetStatusText(Helper.GetString(Define.STRINGID_INITIALIZETEMPLATE));
                    // The core calls run in the order init, start, stop, delete, then FreeLibrary;
                    // each of the first three advances the progress bar once.
                    CoreModule.Call_InitCore();
                    IncrementProgressBar();

                    // Prolog...
                    SetStatusText(Helper.GetString(Define.STRINGID_CREATETEMPLATE));
                    CoreModule.Call_StartCore();
                    IncrementProgressBar();

                    // Midlog...
                    SetStatusText(Helper.GetString(Define.STRINGID_STORETEMPLATE));
                    CoreModule.Call_StopCore();
                    IncrementProgressBar();

                    CoreModule.Call_DeleteCore();

                    CoreModule.FreeLibrary();
            }
            catch (Exception ex)
            {
                Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to create template");
            }
        }
        #endregion

        #region Project Item Methods
       

        /// <summary>
        /// Starts in-place label editing of the selected row once CanProceedForAction allows it;
        /// EndRenameProject handles the result.
        /// </summary>
        private void StartRenameProject()
        {
            if (CanProceedForAction())
            {
                UpdateAllowRenameOfLocalProject();
                listViewLocalProjectList.SelectedItems[0].BeginEdit();
            }
        }

        /// <summary>
        /// Finishes a label edit by renaming the .lrp file and writing the new name into its
        /// project database. Setting e.CancelEdit reverts the label; it is set for an invalid name,
        /// an unchanged name, or a failed file move. A failure while updating the database is only
        /// logged: the file keeps its new name and the row's Tag is still updated.
        /// </summary>
        private void EndRenameProject(LabelEditEventArgs e)
        {
            string NewProjectName = string.Empty;
            string OldProjectName = string.Empty;

            try
            {
                // A null label means the user cancelled the edit, for example with Escape.
                if (e.Label == null)
                {
                    // Operation cancelled...
                    return;
                }

                NewProjectName  = e.Label;
                OldProjectName = listViewLocalProjectList.Items[e.Item].Text;

                // The first check validates the name alone, with an empty folder.
                if (Helper.ValidateProjectName(NewProjectName, string.Empty) == false)
                {
                    e.CancelEdit = true;
                    return;
                }

                string OldProject = Path.Combine(m_ProjectPath, OldProjectName + ".lrp");
                string NewProject = Path.Combine(m_ProjectPath, NewProjectName + ".lrp");

                if (OldProjectName == NewProjectName)
                {
                    e.CancelEdit = true;
                    return;
                }

                // Only names that differ beyond letter case are checked against m_ProjectPath; a
                // case-only change such as Line to line goes straight to File.Move.
                if (string.Compare(OldProjectName, NewProjectName, true) != 0)
                {
                    if (Helper.ValidateProjectName(NewProjectName, m_ProjectPath) == false)
                    {
                        e.CancelEdit = true;
                        return;
                    }
                }

                File.Move(OldProject, NewProject);

                // Update Project name in db...
                try
                {
                    using (AtomicAction atomicAction = new AtomicAction())
                    {
                        atomicAction.EnableAllControls = enableAllControlsDelegate;
                        atomicAction.ReinitProgressBar = reinitProgressBarDelegate;
                        atomicAction.Start();

                        // Project is closed, so open zip file, update database, and re-zip file...
                        string FolderPath = GetFolderPath(".renameworking", NewProjectName);
                        // The archive is extracted into a working folder from GetFolderPath,
                        // updated, recompressed and copied back over the renamed file, and then
                        // the folder is deleted.
                        if (ExtractProjectFilesAsync(NewProject, FolderPath))
                        {
                            string DBFile = Path.Combine(FolderPath, Define.PROJECT_FILENAMES[Define.PROJECTDB_NAME_INDEX]);
                            // Single quotes are doubled so the name stays inside the SQL literal:
                            // Pump's Line becomes 'Pump''s Line'.
                            string SQL = string.Format("UPDATE Project SET Name='{0}';", NewProjectName.Replace("'", "''"));
                            StringBuilder Results;
                            m_TemplateHMISystemModModule.Call_DAT_ExecuteSQL(DBFile, SQL, out Results);

                            // CompressProjectFiles returns the path of the new archive, which is
                            // copied only if that file exists.
                            string ProjectPath = CompressProjectFiles(FolderPath);
                            if (File.Exists(ProjectPath))
                            {
                                // Overwrite is required because NewProject already exists after
                                // the move.
                                File.Copy(ProjectPath, NewProject, true);
                            }

                            if (Directory.Exists(FolderPath))
                            {
                                Directory.Delete(FolderPath, true);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to set project name");
                }

                // Tag must follow the move, because later actions open the archive through it.
                listViewLocalProjectList.Items[e.Item].Tag = NewProject;
            }
            catch (Exception ex)
            {
                Helper.LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to rename project from " + OldProjectName + " to " + NewProjectName);
                e.CancelEdit = true;
            }
        }

        #endregion

        #region Miscellaneous Methods

        /// <summary>
        /// Splits a major.minor string into two integers, defaulting to 1 and 0. For example, 3.12
        /// gives 3 and 12. Text without a dot, such as the Unavailable placeholder, makes Substring
        /// throw, which is logged and leaves both defaults. With 3.x, Major becomes 3 before the
        /// Minor conversion fails and Minor stays 0.
        /// </summary>
        void GetVersions(string CurrentVersion, ref int Major, ref int Minor)
        {
            Major =1;
            Minor = 0;

            try
            {
                int Count = CurrentVersion.IndexOf('.');
                Major = Convert.ToInt32(CurrentVersion.Substring(0, Count));
                Minor = Convert.ToInt32(CurrentVersion.Substring(Count + 1));
            }
            catch (Exception ex)
            {
                Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to get version");
            }
        }

        /// <summary>
        /// Maps a version string to a folder suffix. 1.5 and 1 give 0001, and the Unavailable
        /// placeholder or a value starting with '-' gives the highest firmware version with dots
        /// replaced. Anything else just has its dots replaced, so 2.1 gives 2_1.
        /// </summary>
        string GetVersionPathID(string version)
        {
            if (version == "1.5" || version == "1")
            {
                return "0001";
            }
            else if (version == Helper.GetString(Define.STRINGID_UNAVAILABLE) || 
                (version.Length > 0 && version[0] == '-'))
            {
                return HIGHEST_FIRMWARE_VERSION.Replace(".", "_");
            }
            else
            {
                return version.Replace(".", "_");
            }
        }

        #endregion

        #region Modify Version Methods

        /// <summary>
        /// Lets the user change the selected project's version in formModifyVersion and writes it
        /// into the archive's database. Projects whose firmware column shows 1.5 may only change
        /// the minor part, stored in UserVersion; others store major and minor in ProjectVersion1
        /// and ProjectVersion2. The archive is extracted, updated, recompressed and copied back,
        /// the row is refreshed, and errors are logged as warnings.
        /// </summary>
        private void ModifyProjectVersion()
        {
            if (listViewLocalProjectList.SelectedIndices.Count > 0)
            {
                ListViewItem Project = listViewLocalProjectList.SelectedItems[0];

                string ProjectName = Project.Text;
                bool UserVersionOnly = false;

                formModifyVersion modifyVersion = new formModifyVersion();
                modifyVersion.ProjectName = ProjectName;
                modifyVersion.CurrentVersion = Project.SubItems[LocalColumnIndex.PROJECT_VERSION].Text;
                modifyVersion.ModifiedDateTime = Project.SubItems[LocalColumnIndex.MODIFIED].Text;
                if (Project.SubItems[LocalColumnIndex.FIRMWARE_VERSION].Text == "1.5")
                {
                    modifyVersion.EnableMajorVersion = false;
                    UserVersionOnly = true;
                }
                else
                {
                    modifyVersion.EnableMajorVersion = true;
                }

                // The defaults hold if the version column cannot be parsed, for example while it
                // still reads Unavailable.
                int Major = 1;
                int Minor = 0;
                GetVersions(Project.SubItems[LocalColumnIndex.PROJECT_VERSION].Text, ref Major, ref Minor);
                modifyVersion.NewVersionMajor = Major;
                modifyVersion.NewVersionMinor= Minor;

                if (modifyVersion.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        using (AtomicAction atomicAction = new AtomicAction())
                        {
                            atomicAction.EnableAllControls = enableAllControlsDelegate;
                            atomicAction.ReinitProgressBar = reinitProgressBarDelegate;
                            atomicAction.Start();

                                // Project is closed, so open zip file, update database, and re-zip file...
                                string ProjectPath = Project.Tag.ToString();
                                string FolderPath = GetFolderPath(".versionworking", ProjectName);
                                // The database is touched only if extraction succeeded; on false
                                // the archive is left unchanged.
                                if (ExtractProjectFilesAsync(ProjectPath, FolderPath))
                                {
                                    string DBFile = Path.Combine(FolderPath, Define.PROJECT_FILENAMES[Define.PROJECTDB_NAME_INDEX]);
                                    string SQL;
                                    if (UserVersionOnly)
                                    {
                                        // Only the minor value is written, matching the second
                                        // half of the SystemVersion.UserVersion shown for these
                                        // projects.
                                        SQL = string.Format("UPDATE Project SET UserVersion={0};", modifyVersion.NewVersionMinor);
                                    }
                                    else
                                    {
                                        SQL = string.Format("UPDATE Project SET ProjectVersion1={0}, ProjectVersion2={1};", modifyVersion.NewVersionMajor, modifyVersion.NewVersionMinor);
                                    }
                                    StringBuilder Results;
                                    m_TemplateHMISystemModModule.Call_DAT_ExecuteSQL(DBFile, SQL, out Results);

                                    string CompressPath = CompressProjectFiles(FolderPath);
                                    if (File.Exists(CompressPath))
                                    {
                                        File.Copy(CompressPath, ProjectPath, true);
                                    }

                                    if (Directory.Exists(FolderPath))
                                    {
                                        Directory.Delete(FolderPath, true);
                                    }

                                    // Re-reads the rewritten archive so the version and modified
                                    // columns show the new values.
                                    GetProjectInfoFromLocal(Project);
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to set version");
                    }
                }
            }
        }

        #endregion
    }
}
