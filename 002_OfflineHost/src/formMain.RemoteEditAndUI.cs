/*
 * Lists remote machines and flash-media project folders, reads project details from two database
 * files on flash media, opens a remote project for editing, and keeps the toolbars, title bar and
 * row icons in step with the current selection and the open project. Much of it shares the
 * m_CurrentProject fields (ProjectOpen, Local, Flash, MachineName, ProjectName, Index) and the
 * RemoteMachineInfo stored in each remote row's Tag. EditRemoteProject closes any open project,
 * fills m_CurrentProject, and only then calls SetEditingIcon and UpdateProjectUI, because both
 * read those fields. Window and panel layout is saved to and restored from the current user's
 * registry. File copies report progress in kilobyte steps and can be cancelled from the status
 * bar.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Forms;

using System.Collections;                       // For CollectionBase
using System.IO;                                // For Directory() & FileInfo()
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;              // For ICSharpCode.SharpZipLib
using ICSharpCode.SharpZipLib.Checksum;        // For ICSharpCode.SharpZipLib
using MsHtmHstInterop;

namespace OfflineHost
{
    public partial class formMain : Form, IDocHostUIHandler
    {
        /// <summary>
        /// Runs the same query against both database files and returns the later of the two
        /// ModifiedDate values. Each result comes back as XML text, and the date is the
        /// ModifiedDate attribute of the first child of the root element.
        /// </summary>
        private DateTime GetLocalModifiedDate(string sDB, string sDB2)
        {
            DateTime dt;
            DateTime dt2;
            StringBuilder sbLocal = null;
            // Only the ModifiedDate column of the System table is read, and the same query string
            // is reused for the second file.
            String sQuery = "SELECT ModifiedDate FROM System;";   // T1208

            m_TemplateHMISystemModModule.Call_DAT_ExecuteSQL(sDB, sQuery, out sbLocal);
            XmlDocument XmlDocLocal = new XmlDocument();
            XmlDocLocal.LoadXml(sbLocal.ToString());
            // Only the first row is used; a missing row or attribute throws here, and
            // GetProjectInfoFromFlash catches and logs that.
            XmlAttributeCollection XmlAttrCollectionLocal = XmlDocLocal.DocumentElement.ChildNodes[0].Attributes;
            XmlAttribute xattModifiedDate = (XmlAttribute)XmlAttrCollectionLocal.GetNamedItem("ModifiedDate");
            dt = DateTime.Parse(xattModifiedDate.Value);
            
            m_TemplateHMISystemModModule.Call_DAT_ExecuteSQL(sDB2, sQuery, out sbLocal);
            // LoadXml replaces the whole content of the reused document, so nothing from the first
            // file's result remains.
            XmlDocLocal.LoadXml(sbLocal.ToString());
            XmlAttrCollectionLocal = XmlDocLocal.DocumentElement.ChildNodes[0].Attributes;
            xattModifiedDate = (XmlAttribute)XmlAttrCollectionLocal.GetNamedItem("ModifiedDate");
            dt2 = DateTime.Parse(xattModifiedDate.Value);

            // The ">=" makes a tie return the first file's value; if the first date is earlier,
            // the second file's date is returned.
            return (dt >= dt2) ? dt : dt2;
        }
        /// <summary>
        /// Entry point for code running off the UI thread. listIndex must be a valid row index of
        /// the remote list, because the row is looked up after marshalling.
        /// </summary>
        private void UpdateProjectInfoFromFlash(int listIndex)
        {
            if (this.InvokeRequired == true)
            {
                // Invoke blocks until the delegate has run on the UI thread, and the return stops
                // the same work from running a second time on the calling thread.
                this.Invoke(updateProjectInfoFromFlashDelegate, new object[] { listIndex });
                return;
            }
            GetProjectInfoFromFlash(listViewRemoteProjectList.Items[listIndex]);
        }
        // GetProjectInfoFromFlash
        private void GetProjectInfoFromFlash(ListViewItem item)
        {
            // Refreshes one remote row from the flash media whose path is the row's text. It reads
            // the name and version columns, the firmware version, and the later modified date of
            // the two databases. If this row's project is the one being edited, it also re-marks
            // the row and retitles the window. The first check re-invokes the method on the UI
            // thread, because it writes list view sub-items.
            if (this.InvokeRequired == true)
            {
                this.Invoke(getProjectInfoFromFlashDelegate, new object[] { item });
                return;
            }
            // The project database and the user-admin database both sit in the "Project" subfolder
            // of the row's path; if either file is absent, the row is left unchanged.
            String sDB = System.IO.Path.Combine(item.Text, System.IO.Path.Combine("Project", Define.PROJECT_FILENAMES[Define.PROJECTDB_NAME_INDEX]));
            String sDB2 = System.IO.Path.Combine(item.Text, System.IO.Path.Combine("Project", Define.PROJECT_FILENAMES[Define.USERADMINDB_NAME_INDEX]));
            try
            {
                if (System.IO.File.Exists(sDB) == true && System.IO.File.Exists(sDB2) == true)
                {
                    StringBuilder sbLocal = null;
                    // The name shown before this refresh is kept in the Tag object so the
                    // current-project check below can still match after the column is overwritten
                    // with the name read from disk.
                    RemoteMachineInfo rmi = (RemoteMachineInfo)item.Tag;

                    rmi.PreviousProjectName = item.SubItems[RemoteColumnIndex.PROJECT].Text;
                    // In the first query, a SystemVersion value of -1 marks the newer table
                    // layout, which is read with a second query below.
                    String sQuery = "SELECT Name, SystemVersion, UserVersion FROM Project;";   // T035
                    m_TemplateHMISystemModModule.Call_DAT_ExecuteSQL(sDB, sQuery, out sbLocal);
                    XmlDocument XmlDocLocal = new XmlDocument();
                    XmlDocLocal.LoadXml(sbLocal.ToString());
                    XmlAttributeCollection XmlAttrCollectionLocal = XmlDocLocal.DocumentElement.ChildNodes[0].Attributes;
                    XmlAttribute xattName = (XmlAttribute)XmlAttrCollectionLocal.GetNamedItem("Name");
                    item.SubItems[RemoteColumnIndex.PROJECT].Text = xattName.Value;
                    XmlAttribute xattSV = (XmlAttribute)XmlAttrCollectionLocal.GetNamedItem("SystemVersion");

                    XmlAttribute xattUV = (XmlAttribute)XmlAttrCollectionLocal.GetNamedItem("UserVersion");
                    // Convert.ToInt32 throws for a non-numeric value, and that exception ends the
                    // refresh in the catch below.
                    if (Convert.ToInt32(xattSV.Value) == -1) // 1.7 or later
                    {
                        // In the newer layout, ProjectVersion1 and ProjectVersion2 replace
                        // SystemVersion and UserVersion as the major and minor numbers shown in
                        // the project version column.
                        sQuery = "SELECT ProjectVersion1, ProjectVersion2, FirmwareVersion1, FirmwareVersion2, FirmwareVersion3 FROM Project;";   // T035
                        m_TemplateHMISystemModModule.Call_DAT_ExecuteSQL(sDB, sQuery, out sbLocal);
                        XmlDocLocal.RemoveAll();
                        XmlAttrCollectionLocal.RemoveAll();
                        XmlDocLocal.LoadXml(sbLocal.ToString());
                        XmlAttrCollectionLocal = XmlDocLocal.DocumentElement.ChildNodes[0].Attributes;
                        xattSV = (XmlAttribute)XmlAttrCollectionLocal.GetNamedItem("ProjectVersion1");
                        xattUV = (XmlAttribute)XmlAttrCollectionLocal.GetNamedItem("ProjectVersion2");
                        XmlAttribute xattFV1 = (XmlAttribute)XmlAttrCollectionLocal.GetNamedItem("FirmwareVersion1");
                        XmlAttribute xattFV2 = (XmlAttribute)XmlAttrCollectionLocal.GetNamedItem("FirmwareVersion2");
                        XmlAttribute xattFV3 = (XmlAttribute)XmlAttrCollectionLocal.GetNamedItem("FirmwareVersion3");
                        // The third firmware part is shown only when it is positive: with parts 2,
                        // 1, 0 the column shows "2.1", and with 2, 1, 4 it shows "2.1.4".
                        if (Convert.ToInt32(xattFV3.Value) > 0)
                            item.SubItems[RemoteColumnIndex.FIRMWARE_VERSION].Text = xattFV1.Value + "." + xattFV2.Value + "." + xattFV3.Value;
                        else
                            item.SubItems[RemoteColumnIndex.FIRMWARE_VERSION].Text = xattFV1.Value + "." + xattFV2.Value;
                    }
                    else // pre-1.7
                        item.SubItems[RemoteColumnIndex.FIRMWARE_VERSION].Text = "1.5";
                    // For the older layout, SystemVersion 3 and UserVersion 7 show as "3.7", and
                    // the firmware column always reads "1.5".
                    item.SubItems[RemoteColumnIndex.PROJECT_VERSION].Text = xattSV.Value + "." + xattUV.Value;                      

                    // A new DateTimeFormatInfo carries the invariant culture's patterns, so the
                    // modified column is formatted the same way whatever the user's regional
                    // settings are.
                    System.Globalization.DateTimeFormatInfo dtInfo = new System.Globalization.DateTimeFormatInfo();

                    DateTime dt = GetLocalModifiedDate(sDB, sDB2);
                    // If the stored string has no time-zone marker, DateTime.Parse gives an
                    // Unspecified kind, which ToLocalTime treats as UTC before converting.
                    DateTime dtLocal = dt.ToLocalTime();
                    item.SubItems[RemoteColumnIndex.MODIFIED].Text = dtLocal.ToString(dtInfo.ShortDatePattern + " " + dtInfo.ShortTimePattern);

                    // The re-match is only attempted when the open project is a flash project from
                    // this same path.
                    if (m_CurrentProject.ProjectOpen == true && m_CurrentProject.Local == false && m_CurrentProject.Flash == true && m_CurrentProject.MachineName == item.Text)
                    {
                        bool bNamesMatch = false;
                        // If the row previously showed the "unavailable" text, there is no earlier
                        // name, so the freshly read name is compared instead. Otherwise the name
                        // shown before the refresh is used, so a project renamed on the media
                        // still matches the open one.
                        if (rmi.PreviousProjectName == Helper.GetString(Define.STRINGID_UNAVAILABLE))
                            bNamesMatch = (m_CurrentProject.ProjectName == item.SubItems[RemoteColumnIndex.PROJECT].Text);
                        else
                            bNamesMatch = (m_CurrentProject.ProjectName == rmi.PreviousProjectName);

                        if (bNamesMatch == true)
                        {
                            // The open project takes on the row's index and its newly read name,
                            // and UpdateProjectUI then puts that name in the title bar.
                            item.ImageIndex = ProjectStatusImageIndex.EDITING;
                            m_CurrentProject.Index = item.Index;
                            m_CurrentProject.ProjectName = item.SubItems[RemoteColumnIndex.PROJECT].Text;
                            UpdateProjectUI();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The exception is logged as a warning and not rethrown, so any columns written
                // before the failure keep their new values.
                Helper.LogException(exc, Define.LOG_LEVEL.WARNING, "Unable to GetProjectInfoFromFlash for " + sDB);
            }
        }
        /// <summary>
        /// On OK from the modal dialog, builds a RemoteMachineInfo flagged as stored, keeps it in
        /// m_StoredMachines and adds its row; Cancel changes nothing.
        /// </summary>
        private void AddStoredMachine()
        {
            formAddMachine form = new formAddMachine();
            if (form.ShowDialog(this) == DialogResult.OK)
            {
                RemoteMachineInfo rmi = new RemoteMachineInfo();
                rmi.MachineName = form.Machine;
                rmi.CorePort = form.CorePort;
                rmi.StoredMachine = true;
                m_StoredMachines.Add(rmi);
                AddRemoteMachineToList(rmi.MachineName, rmi.CorePort, true);
            }
        }
        /// <summary>
        /// Acts only on the first selected row after confirmation; Button2 makes Cancel the default
        /// answer.
        /// </summary>
        private void RemoveStoredMachine()
        {
            if (listViewRemoteProjectList.SelectedIndices.Count > 0)
                if (MessageBoxShow(string.Format(Helper.GetString(Define.STRINGID_REMOVEREMOTE), listViewRemoteProjectList.SelectedItems[0].Text), "Interact Xpress Manager", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.OK)
                {
                    RemoteMachineInfo rmi = (RemoteMachineInfo)listViewRemoteProjectList.SelectedItems[0].Tag;
                    // Only entries flagged as stored are removed from m_StoredMachines, but the
                    // row leaves the list view in either case.
                    if (rmi.StoredMachine == true)
                        m_StoredMachines.Remove(rmi);
                    listViewRemoteProjectList.Items.RemoveAt(listViewRemoteProjectList.SelectedIndices[0]);
                }
        }
        /// <summary>
        /// Returns true only when a remote project is open and both its project name and machine
        /// name equal the given ones, compared with case-sensitive string equality.
        /// </summary>
        private bool IsRemoteProjectAlreadyOpen(string ProjectName, string MachineName) {
            if (m_CurrentProject.ProjectOpen == true && m_CurrentProject.Local == false && m_CurrentProject.ProjectName == ProjectName && m_CurrentProject.MachineName == MachineName)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Used by the toolbar and menu: edits the selected row, with no MRU item.
        /// </summary>
        private void EditRemoteProject() { EditRemoteProject(false, null); }
        /// <summary>
        /// Opens the selected remote project, or the one named by an MRU entry when bFromWeb is
        /// true. Flash entries start a local edit of their Project folder. Network machines are
        /// opened in the embedded browser at their IP address. Any exception is logged, and the
        /// method then returns without rethrowing.
        /// </summary>
        private void EditRemoteProject(bool bFromWeb, MRUItem oMRUItem)
        {
            try
            {
                // A selection is required only for list-driven calls; the web path makes its own
                // selection below.
                if (listViewRemoteProjectList.SelectedItems.Count == 0 && bFromWeb == false)
                {
                    MessageBoxShow(Helper.GetString(Define.STRINGID_SELECTPROJECT), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    return;
                }
                // The delegates are set before Start, and the using block disposes the action on
                // every exit, including the early returns below.
                using(AtomicAction aa = new AtomicAction())
                {
                    aa.EnableAllControls =  enableAllControlsDelegate;
                    aa.ReinitProgressBar = reinitProgressBarDelegate;
                    aa.Start();
                    // Start Atomic Operation
                    IncreaseProgressCount(ProgressSteps.INIT_REMOTE_EDIT);
                    String ActionProjectName = "";
                    String ActionMachineName = "";
                    String ActionIPAddress = "";
                    int command_index = 0;
                    RemoteMachineInfo rmi = null;

                    int iCount = 0;
                    if(bFromWeb)
                    {
                        command_index = 0;
                        // Linear scan comparing each row's IP address text with oMRUItem.Location;
                        // the first match is selected, and command_index is left at that row for
                        // m_CurrentProject.Index below.
                        while(command_index < listViewRemoteProjectList.Items.Count)
                        { // locate machine in our array
                            rmi = (RemoteMachineInfo)listViewRemoteProjectList.Items[command_index].Tag;
                            if(rmi.ipAddress.ToString() == oMRUItem.Location)
                            {
                                listViewRemoteProjectList.Items[command_index].Selected = true;
                                iCount = 1; // mark as 'we found it'
                                break;
                            }                     
                            command_index++;
                        }
                        // iCount still 0 means no row matched, so the user is warned and nothing
                        // is opened.
                        if(iCount == 0)
                        {
                            MessageBoxShow(Helper.GetString(Define.STRINGID_PROJECTDNE), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                            return;
                        }
                    }

                    // From here both paths read the project, machine and address from the first
                    // selected row.
                    ActionProjectName = listViewRemoteProjectList.SelectedItems[0].SubItems[RemoteColumnIndex.PROJECT].Text;
                    ActionMachineName = listViewRemoteProjectList.SelectedItems[0].Text;
                    rmi = (RemoteMachineInfo)listViewRemoteProjectList.SelectedItems[0].Tag;
                    ActionIPAddress = rmi.ipAddress.ToString();                                             // IP Address

                    // find out if the project is already open and return if it is
                    if(IsRemoteProjectAlreadyOpen(ActionProjectName, ActionMachineName))
                        return;
                    
                    // CloseProject returning false stops the edit before any of m_CurrentProject
                    // is changed.
                    SetStatusText(Helper.GetString(Define.STRINGID_CLOSEPREVIOUSPROJECT));
                    if(CloseProject(CloseProjectPrompt.FOR_ACTION, true, false) == false)
                        return;
                    ShowStartupSplash(Helper.GetString(Define.STRINGID_STATUS_OPENINGREMOTEPROJECT));
                    IncrementProgressBar();
                    Application.DoEvents();
                    // These fields must be set before SetEditingIcon and UpdateProjectUI, which
                    // read them to mark the row and build the title.
                    m_CurrentProject.ProjectName = ActionProjectName;
                    m_CurrentProject.MachineName = ActionMachineName;
                    m_CurrentProject.Local = false; // default to false
                    m_CurrentProject.ProjectOpen = true;
                    m_CurrentProject.Flash = rmi.Flash;
                    // The row index comes from the selection for list calls and from the scan
                    // position for web calls.
                    if(bFromWeb == false)
                        m_CurrentProject.Index = listViewRemoteProjectList.SelectedIndices[0];
                    else
                        m_CurrentProject.Index = command_index;
                    SetEditingIcon();
                    UpdateProjectUI();
                    if(bFromWeb == false)
                    {
                        // List-driven opens record a new MRU entry keyed by the IP address.
                        MRUItem CurrMRUItem = new MRUItem(ActionIPAddress, m_CurrentProject.ProjectName, "False", m_CurrentProject.MachineName);   // not allowed to do a local edit of remote settings.
                        AddMRUItemToList(CurrMRUItem);
                    }
                    else
                    { // reset the MRU machine to what we've found
                        // The incoming entry is re-added with the machine name taken from the
                        // matched row.
                        oMRUItem.MachineName = m_CurrentProject.MachineName;
                        AddMRUItemToList(oMRUItem);
                    }
                    // Flash entries pass the row's firmware version column to the local edit,
                    // which is started from the machine path's Project folder.
                    if(rmi.Flash == true)
                    {
                        string sLocalDir = System.IO.Path.Combine(ActionMachineName, "Project");
                        StartLocalEditAsync(sLocalDir, listViewRemoteProjectList.SelectedItems[0].SubItems[RemoteColumnIndex.FIRMWARE_VERSION].Text); // do async as an exception might need to be thrown
                    }
                    else
                    {
                        StartRemoteEdit(ActionIPAddress);
                    }
                    // End Atomic Operation
                }
            }
            catch (Exception exc)
            {
                Helper.LogException(exc, Define.LOG_LEVEL.WARNING, "Unable to edit remote project");
            }
        }
        /// <summary>
        /// Calls ShutdownAsync first, then loads the machine's shell page with the current movie
        /// size. For example, after the medium setting the URL carries width=8.33 and height=6.25.
        /// </summary>
        private void StartRemoteEdit(string Machine)
        {
            ShutdownAsync();
            string strUrl = string.Format("http://{0}/Shell.dll?page=mainFrameset&width={1}&height={2}&storeDimensions=1&newSession=1&CreateFrame=2&mainFrame=main", Machine, m_MovieWidth, m_MovieHeight);
            Navigate(strUrl, true);
        }
        /// <summary>
        /// Re-invokes on the UI thread if needed, then passes the same flag to every toolbar and
        /// button updater. With true, each updater recomputes its state from the selection instead
        /// of enabling everything.
        /// </summary>
        private void EnableAllControls(bool Enable)
        {
            if (this.InvokeRequired == true)
            {
                this.Invoke(enableAllControlsDelegate, new object[] { Enable });
                return;
            }
            UpdateSendEnabled(Enable);
            UpdateGetEnabled(Enable);
            UpdateLocalToolbarEnabled(Enable);
            UpdateRemoteToolbarEnabled(Enable);
            UnLockMainMenu(Enable);
        }
        /// <summary>
        /// When enabled, New and Refresh are always on, Open and Copy need a selection, and Paste
        /// needs a non-empty m_CopyFilename.
        /// </summary>
        private void UpdateLocalToolbarEnabled(bool Enable)
        {
            if (Enable == true)
            {
                toolBarLocalButtonNew.Enabled = true;
                toolBarLocalButtonOpen.Enabled = listViewLocalProjectList.SelectedIndices.Count > 0;
                toolBarLocalButtonCopy.Enabled = listViewLocalProjectList.SelectedIndices.Count > 0;
                toolBarLocalButtonPaste.Enabled = m_CopyFilename.Length > 0;
                toolBarLocalButtonRefresh.Enabled = true;
                listViewLocalProjectList.Enabled = true;
                if (m_CurrentProject.ProjectOpen == true && m_CurrentProject.Local == true)
                {
                    // With a local project open, Delete, Rename and Modify Version stay off for
                    // the row being edited, and Upgrade stays off entirely.
                    toolBarLocalButtonDelete.Enabled = listViewLocalProjectList.SelectedIndices.Count > 0 && listViewLocalProjectList.SelectedItems[0].Text != m_CurrentProject.ProjectName;
                    toolBarLocalButtonRename.Enabled = toolBarLocalButtonDelete.Enabled;
                    toolBarLocalButtonModifyVersion.Enabled = toolBarLocalButtonDelete.Enabled;
                    toolBarLocalButtonUpgradeProject.Enabled = false;
                }
                else
                {
                    toolBarLocalButtonDelete.Enabled = listViewLocalProjectList.SelectedIndices.Count > 0;
                    toolBarLocalButtonRename.Enabled = toolBarLocalButtonDelete.Enabled;
                    toolBarLocalButtonModifyVersion.Enabled = toolBarLocalButtonDelete.Enabled;
                    toolBarLocalButtonUpgradeProject.Enabled = true;
                }
            }
            else
            {
                toolBarLocalButtonNew.Enabled = false;
                toolBarLocalButtonOpen.Enabled = false;
                toolBarLocalButtonCopy.Enabled = false;
                toolBarLocalButtonPaste.Enabled = false;
                toolBarLocalButtonDelete.Enabled = false;
                toolBarLocalButtonRename.Enabled = false;
                toolBarLocalButtonModifyVersion.Enabled = false;
                toolBarLocalButtonUpgradeProject.Enabled = false;
                toolBarLocalButtonRefresh.Enabled = false;
                listViewLocalProjectList.Enabled = false;
            }
        }
        /// <summary>
        /// When enabled, the remote buttons follow the first selected row. Network rows allow Open
        /// and Restart only when Connected is true or error. Flash rows allow Open only when their
        /// Project folder holds the project database. Update Firmware is allowed for connected,
        /// error or flash rows, and Remove only for non-flash rows. Add, Update Drivers and Refresh
        /// are always on.
        /// </summary>
        private void UpdateRemoteToolbarEnabled(bool Enable)
        {
            if (Enable == true)
            {
                bool bOpen = false;
                bool bFirmware = false;
                bool bDelete = false;
                bool bRestart = false;
                if (listViewRemoteProjectList.SelectedIndices.Count > 0)
                {
                    ListViewItem item = listViewRemoteProjectList.SelectedItems[0];
                    RemoteMachineInfo rmi = (RemoteMachineInfo)item.Tag;

                    // For example, a network row with Connected false leaves Open, Restart and
                    // Update Firmware off, while Remove stays on.
                    if (rmi.Flash == false)
                    {
                        bOpen = (rmi.Connected == Types.TriState.tsTrue || rmi.Connected == Types.TriState.tsError);
                        bRestart = (rmi.Connected == Types.TriState.tsTrue || rmi.Connected == Types.TriState.tsError);
                    }
                    else
                    {
                        String sDir = System.IO.Path.Combine(item.Text, "Project");
                        if (System.IO.Directory.Exists(sDir) == true)
                            bOpen = System.IO.File.Exists(System.IO.Path.Combine(sDir, Define.PROJECT_FILENAMES[Define.PROJECTDB_NAME_INDEX]));
                    }
                    bFirmware = (rmi.Connected == Types.TriState.tsTrue || rmi.Connected == Types.TriState.tsError || rmi.Flash == true);
                    bDelete = rmi.Flash == false;
                }
                toolBarRemoteButtonOpen.Enabled = bOpen;
                toolBarRemoteButtonAdd.Enabled = true;
                toolBarRemoteButtonRemove.Enabled = bDelete;
                toolBarRemoteButtonRestartMachine.Enabled = bRestart;
                toolBarRemoteButtonUpdateFirmwareFile.Enabled = bFirmware;
                toolBarRemoteButtonUpdateDrivers.Enabled = true;
                toolBarRemoteButtonRefresh.Enabled = true;
                listViewRemoteProjectList.Enabled = true;
            }
            else
            {
                toolBarRemoteButtonOpen.Enabled = false;
                toolBarRemoteButtonAdd.Enabled = false;
                toolBarRemoteButtonRemove.Enabled = false;
                toolBarRemoteButtonRestartMachine.Enabled = false;
                toolBarRemoteButtonUpdateFirmwareFile.Enabled = false;
                toolBarRemoteButtonUpdateDrivers.Enabled = false;
                toolBarRemoteButtonRefresh.Enabled = false;
                listViewRemoteProjectList.Enabled = false;
            }
        }
        /// <summary>
        /// Label editing starts allowed, and is turned off only when the first selected row is the
        /// local project currently open.
        /// </summary>
        private void UpdateAllowRenameOfLocalProject()
        {
            listViewLocalProjectList.LabelEdit = true;
            if (listViewLocalProjectList.SelectedIndices.Count > 0)
            {
                string sItem = listViewLocalProjectList.SelectedItems[0].Text;
                if (m_CurrentProject.ProjectOpen == true && m_CurrentProject.Local == true && m_CurrentProject.ProjectName == sItem)
                {
                    listViewLocalProjectList.LabelEdit = false;
                }
            }
        }
        /// <summary>
        /// Send needs both the enable flag and a local selection, and the button image is switched
        /// to match its state.
        /// </summary>
        private void UpdateSendEnabled(bool Enable)
        {
            if (Enable == true && listViewLocalProjectList.SelectedIndices.Count > 0)
            {
                buttonSend.Enabled = true;
                buttonSend.ImageIndex = TransferImageIndex.SEND_ENABLED;
            }
            else
            {
                buttonSend.Enabled = false;
                buttonSend.ImageIndex = TransferImageIndex.SEND_DISABLED;
            }
        }
        /// <summary>
        /// Get follows the same rule as the remote Open button: a network row that is connected or
        /// in error, or a flash row whose project database exists.
        /// </summary>
        private void UpdateGetEnabled(bool Enable)
        {
            bool bGet = false;
            if (Enable == true && listViewRemoteProjectList.SelectedIndices.Count > 0)
            {
                ListViewItem item = listViewRemoteProjectList.SelectedItems[0];
                RemoteMachineInfo rmi = (RemoteMachineInfo)item.Tag;

                if (rmi.Flash == false)
                {
                    // An error state still counts as reachable here, the same as in the remote
                    // toolbar.
                    bGet = (rmi.Connected == Types.TriState.tsTrue || rmi.Connected == Types.TriState.tsError);
                }
                else
                {
                    string sDir = System.IO.Path.Combine(item.Text, "Project");
                    if (System.IO.Directory.Exists(sDir) == true)
                        bGet = System.IO.File.Exists(System.IO.Path.Combine(sDir, Define.PROJECT_FILENAMES[Define.PROJECTDB_NAME_INDEX]));
                }
            }
            if (bGet == true)
            {
                buttonGet.Enabled = true;
                buttonGet.ImageIndex = TransferImageIndex.GET_ENABLED;
            }
            else
            {
                buttonGet.Enabled = false;
                buttonGet.ImageIndex = TransferImageIndex.GET_DISABLED;
            }
        }
        /// <summary>
        /// Marks the open project's row in the local or remote list, chosen by Local. A negative
        /// Index marks nothing, and an out-of-range Index throws, which is caught and logged.
        /// </summary>
        private void SetEditingIcon()
        {
            if (this.InvokeRequired == true)
            {
                this.Invoke(new MethodInvoker(SetEditingIcon));
                return;
            }
            try
            {
                if (m_CurrentProject.Index >= 0)
                {
                    if (m_CurrentProject.Local == true)
                        listViewLocalProjectList.Items[m_CurrentProject.Index].ImageIndex = ProjectStatusImageIndex.EDITING;
                    else
                        listViewRemoteProjectList.Items[m_CurrentProject.Index].ImageIndex = ProjectStatusImageIndex.EDITING;
                }
            }
            catch (Exception exc)
            {
                Helper.LogException(exc, Define.LOG_LEVEL.WARNING, "Unable to set editing icon");
            }
        }
        /// <summary>
        /// Resets every row in the list that holds the open project, not just the row at Index.
        /// Local rows get the local image. Flash remote rows get the removable image, and network
        /// rows get an image chosen from Connected. Nothing changes when Index is negative.
        /// </summary>
        private void ClearEditingIcon()
        {
            if (this.InvokeRequired == true)
            {
                this.Invoke(new MethodInvoker(ClearEditingIcon));
                return;
            }
            try
            {
                if (m_CurrentProject.Index >= 0)
                {
                    if (m_CurrentProject.Local == true)
                    {
                        foreach (ListViewItem item in listViewLocalProjectList.Items)
                        {
                            item.ImageIndex = ProjectStatusImageIndex.LOCAL;
                        }
                    }
                    else
                    {
                        foreach (ListViewItem item in listViewRemoteProjectList.Items)
                        {
                            RemoteMachineInfo rmi = (RemoteMachineInfo)item.Tag;
                            if (rmi.Flash == true)
                                item.ImageIndex = ProjectStatusImageIndex.REMOVEABLE;
                            else
                            {
                                // A Connected value that matches none of the three cases leaves
                                // that row's image as it was.
                                switch (rmi.Connected)
                                {
                                    case Types.TriState.tsTrue: item.ImageIndex = ProjectStatusImageIndex.CONNECTED; break;
                                    case Types.TriState.tsFalse: item.ImageIndex = ProjectStatusImageIndex.DISCONNECTED; break;
                                    case Types.TriState.tsError: item.ImageIndex = ProjectStatusImageIndex.WARNING; break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Helper.LogException(exc, Define.LOG_LEVEL.WARNING, "Unable to clear editing icon");
            }
        }
        /// <summary>
        /// With a project open, the title becomes the base caption followed by Local:\\ and the
        /// project name, or Remote:\\, the machine name, a backslash and the project name. DoEvents
        /// lets the new title paint during the long operations that call this method.
        /// </summary>
        private void UpdateProjectUI()
        {
            if (m_CurrentProject.ProjectOpen == true)
            {
                mnuCloseProj.Visible = true;
                if (m_CurrentProject.Local == true)
                {
                    this.Text = "Interact Xpress Manager - Local:\\\\" + m_CurrentProject.ProjectName;
                    Application.DoEvents();
                }
                else
                {
                    this.Text = "Interact Xpress Manager - Remote:\\\\" + m_CurrentProject.MachineName + "\\" + m_CurrentProject.ProjectName;
                    Application.DoEvents();
                }
            }
            else
            {
                mnuCloseProj.Visible = false;
                // With no project open, the caption of whichever form is active is reset; when the
                // application is not active, ActiveForm is null and no caption changes.
                if (Form.ActiveForm != null)
                    Form.ActiveForm.Text = "Interact Xpress Manager";
            }
        }
        /// <summary>
        /// Nothing is written while minimized. Bounds are written only in the normal state, so a
        /// maximized window keeps its last normal bounds and records only the Maximized state. Each
        /// of the three registry keys is opened for writing, or created if it is missing.
        /// </summary>
        private void StoreWindowState()
        {
            if (this.WindowState != FormWindowState.Minimized)
            {
                // Set the registry "WindowPlacement" information
                Microsoft.Win32.RegistryKey rk;
                rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager\\WindowPlacement", true);
                if (rk == null)
                    rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager\\WindowPlacement");

                if (this.WindowState == FormWindowState.Normal)
                {
                    rk.SetValue("Left", this.Bounds.Left);
                    rk.SetValue("Top", this.Bounds.Top);
                    rk.SetValue("Width", this.Bounds.Width);
                    rk.SetValue("Height", this.Bounds.Height);
                }
                rk.SetValue("WindowState", Convert.ToInt32(this.WindowState));
                rk.Close();

                rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager\\Panel\\Remote", true);
                if (rk == null)
                    rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager\\Panel\\Remote");
                rk.SetValue("Collapsed", splitterRemote.IsCollapsed);
                rk.SetValue("Width", panelRemote.Size.Width);
                rk.SetValue("Height", panelRemote.Size.Height);
                rk.Close();
                rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager\\Panel\\Replication", true);

                if (rk == null)
                    rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager\\Panel\\Replication");
                rk.SetValue("Collapsed", splitterReplication.IsCollapsed);
                rk.SetValue("Width", panelReplication.Size.Width);
                rk.SetValue("Height", panelReplication.Size.Height);
                rk.Close();
            }
        }
        /// <summary>
        /// Reads the same three keys. A missing key leaves that part of the layout as it was, and a
        /// missing value falls back to its Define default. Bounds are applied before WindowState,
        /// so leaving a restored maximized state returns to the saved normal bounds.
        /// </summary>
        private void LoadWindowState()
        {
            // Read the registry "WindowPlacement" information
            Microsoft.Win32.RegistryKey rk;
            rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager\\WindowPlacement");
            if (rk != null)
            {
                int iLeft = Convert.ToInt32(rk.GetValue("Left", Define.DEFAULT_WINDOWPLACEMENT_LEFT));
                int iTop = Convert.ToInt32(rk.GetValue("Top", Define.DEFAULT_WINDOWPLACEMENT_TOP));
                int iWidth = Convert.ToInt32(rk.GetValue("Width", Define.DEFAULT_WINDOWPLACEMENT_WIDTH));
                int iHeight = Convert.ToInt32(rk.GetValue("Height", Define.DEFAULT_WINDOWPLACEMENT_HEIGHT));
                this.Bounds = new System.Drawing.Rectangle(iLeft, iTop, iWidth, iHeight);
                this.WindowState = (FormWindowState)rk.GetValue("WindowState", Define.DEFAULT_WINDOWPLACEMENT_WINDOWSTATE);
                rk.Close();
            }
            rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager\\Panel\\Remote");
            if (rk != null)
            {
                int iWidth = Convert.ToInt32(rk.GetValue("Width", Define.DEFAULT_PANEL_REMOTE_WIDTH));
                int iHeight = Convert.ToInt32(rk.GetValue("Height", Define.DEFAULT_PANEL_REMOTE_HEIGHT));
                panelRemote.Size = new System.Drawing.Size(iWidth, iHeight);
                bool bCollapsed = Convert.ToBoolean(rk.GetValue("Collapsed", false));
                // ToggleState flips the splitter, so it is called only when the current state
                // differs from the saved one.
                if ((splitterRemote.IsCollapsed == true && bCollapsed == false) ||
                    (splitterRemote.IsCollapsed == false && bCollapsed == true))
                {
                    splitterRemote.ToggleState();
                }
                rk.Close();
            }
            rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager\\Panel\\Replication");
            if (rk != null)
            {
                int iWidth = Convert.ToInt32(rk.GetValue("Width", Define.DEFAULT_PANEL_REPLICATION_WIDTH));
                int iHeight = Convert.ToInt32(rk.GetValue("Height", Define.DEFAULT_PANEL_REPLICATION_HEIGHT));
                panelReplication.Size = new System.Drawing.Size(iWidth, iHeight);
                bool bCollapsed = Convert.ToBoolean(rk.GetValue("Collapsed", false));
                if ((splitterReplication.IsCollapsed == true && bCollapsed == false) ||
                    (splitterReplication.IsCollapsed == false && bCollapsed == true))
                {
                    splitterReplication.ToggleState();
                }
                rk.Close();
            }
        }
        /// <summary>
        /// The progress range counts kilobytes plus one, so a file under 1 KB still has a step. For
        /// example, 5000 bytes gives 4 + 1 = 5 steps. fileCopyCallback then moves the bar as bytes
        /// arrive.
        /// </summary>
        private void FileCopyWithProgress(String SourcePath, String TargetPath)
        {
            FileInfo info = new FileInfo(SourcePath);
            FileInfo targetInfo = new FileInfo(TargetPath);

            m_DontResetStatusMessage = true;
            ReinitProgressBar();
            IncreaseProgressCount(Convert.ToInt32(info.Length / 1024) + 1);
            FileUtilities.CopyFile(info, targetInfo, CopyFileOptions.None, new CopyFileCallback(fileCopyCallback), null);
        }
        /// <summary>
        /// Called during the copy. It sets the bar to whole kilobytes transferred, so the 5000-byte
        /// example reaches 4 of 5 steps. It returns Cancel once CancelTransfer is set and leaves
        /// the flag unchanged.
        /// </summary>
        private CopyFileCallbackAction fileCopyCallback(FileInfo src, FileInfo dst, object state, long totalFileSize, long totalBytesTransferred)
        {
            SetProgressBarValue(Convert.ToInt32(totalBytesTransferred / 1024));
            CopyFileCallbackAction ret = CopyFileCallbackAction.Continue;
            if (CancelTransfer)
                ret = CopyFileCallbackAction.Cancel;
            return ret;
        }
        #region event handlers
        #region statusbar events
        /// <summary>
        /// Sets the flag that fileCopyCallback checks, so a running copy stops at its next progress
        /// report.
        /// </summary>
        private void statusBar_ButtonClicked(object sender, EventArgs e) { CancelTransfer = true; }
        #endregion
        #region display methods
        /// <summary>
        /// Sizes 0, 1 and 2 select small, medium and large browser and movie dimensions, and tick
        /// the matching menu item. Any other value keeps the previous dimensions and ticks, but
        /// still resizes and recentres the browser.
        /// </summary>
        private void SetBrowserDimensions(int size)
        {
            panelWebBrowser.AutoScrollPosition = new System.Drawing.Point(0, 0);

            switch (size)
            {
                case 0: // small
                    m_BrowserWidth = 640;
                    m_BrowserHeight = 484;
                    m_MovieHeight = "5";
                    m_MovieWidth = "6.66";

                    mnuDispSmall.Checked = true;
                    mnuDispMed.Checked = false;
                    mnuDispLarge.Checked = false;
                    break;

                case 1: // medium
                    m_BrowserWidth = 800;
                    m_BrowserHeight = 604;
                    m_MovieHeight = "6.25";
                    m_MovieWidth = "8.33";

                    mnuDispSmall.Checked = false;
                    mnuDispMed.Checked = true;
                    mnuDispLarge.Checked = false;
                    break;

                case 2: // large
                    m_BrowserWidth = 1024;
                    m_BrowserHeight = 772;
                    m_MovieHeight = "8";
                    m_MovieWidth = "10.66";

                    mnuDispSmall.Checked = false;
                    mnuDispMed.Checked = false;
                    mnuDispLarge.Checked = true;
                    break;
            }

            // Five pixels are added to the browser width. The left edge centres it inside the tab
            // less a 16-pixel margin on each side. For example, a tab width of 900 with medium
            // gives (900 - 32 - 805) / 2 + 16 = 47.
            webBrowser.Size = new System.Drawing.Size((m_BrowserWidth + 5), m_BrowserHeight);
            int Left = (((tabCtlMain.ClientSize.Width - 32) - ((m_BrowserWidth + 5))) / 2) + 16;
            // A tab narrower than the browser gives a negative offset, which is clamped to 0.
            if (Left < 0)
                Left = 0;
            webBrowser.Top = 0;
            webBrowser.Left = Left;

            if (m_CurrentProject.ProjectOpen == true)
            {
                // With a project open, everything from "&width=" onward is cut and the new size is
                // appended, so the page reloads at the new dimensions. A URL without that part
                // gets the size appended to the whole address.
                string URL = webBrowser.LocationURL;
                int iIndex = URL.IndexOf("&width=");
                if (iIndex > -1)
                    URL = URL.Substring(0, iIndex);
                string strUrl = string.Format("{0}&width={1}&height={2}&storeDimensions=1", URL, m_MovieWidth, m_MovieHeight);
                Navigate(strUrl, true);
            }
        }
        #endregion
        #region general methods
        /// <summary>
        /// Despite the name, true enables the four commands and false disables them.
        /// </summary>
        private void UnLockMainMenu(bool bLockState)
        {
            cmdSettings.Enabled = bLockState;
            cmdDisplay.Enabled = bLockState;
            cmdHelp.Enabled = bLockState;
            cmdClose.Enabled = bLockState;
        }
        /// <summary>
        /// The Conditional attribute removes calls to this method from builds without DEBUG
        /// defined. The ref parameter shadows the field of the same name and grows the passed value
        /// by 200.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void Debug_AddBrowserHeight(ref int m_BrowserHeight)
        {
            m_BrowserHeight = m_BrowserHeight + 200;
        }
        #endregion
        #region toolbar events
        /// <summary>
        /// Dispatches on the clicked button's image index, not on the button object. Any exception
        /// is logged as critical and not rethrown.
        /// </summary>
        private void toolBarLocal_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            try
            {
                switch (e.Button.ImageIndex)
                {
                    case ToolbarImageIndex.NEW: NewProject(); break;
                    case ToolbarImageIndex.OPEN: EditLocalProject(); break;
                    case ToolbarImageIndex.COPY: CopyProject(); break;
                    case ToolbarImageIndex.PASTE: PasteProject(); break;
                    case ToolbarImageIndex.DELETE: DeleteProject(); break;
                    case ToolbarImageIndex.RENAME: StartRenameProject();  break;
                    case ToolbarImageIndex.MODIFYVERSION: ModifyProjectVersion(); break;
                    case ToolbarImageIndex.UPGRADEPROJECT: UpgradeProject(); break;
                    case ToolbarImageIndex.REFRESH: LoadLocalProjectList(); break;
                    // The settings dialog is modal to this form.
                    case ToolbarImageIndex.SETTINGS:
                        formSettings form = new formSettings();
                        form.ShowDialog(this);
                        break;
                }
            }
            catch (Exception exc)
            {
                Helper.LogException(exc, Define.LOG_LEVEL.CRITICAL, "Unable to handle local action");
            }
        }
        /// <summary>
        /// Uses the same image-index dispatch as the local toolbar, so OPEN and REFRESH here act on
        /// the remote list.
        /// </summary>
        private void toolBarRemote_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            try
            {
                switch (e.Button.ImageIndex)
                {
                    case ToolbarImageIndex.OPEN: EditRemoteProject(); break;
                    case ToolbarImageIndex.ADDMACHINE: AddStoredMachine(); break;
                    case ToolbarImageIndex.REMOVEMACHINE: RemoveStoredMachine(); break;
                    case ToolbarImageIndex.RESTARTMACHINE: RestartMachine(); break;
                    case ToolbarImageIndex.UPDATEDRIVERS: UpdateDrivers(); break;
                    case ToolbarImageIndex.UPDATEFIRMWAREFILE: UpdateSystem(); break;
                    case ToolbarImageIndex.REFRESH: LoadRemoteProjectList(); break;
                }
            }
            catch (Exception exc)
            {
                Helper.LogException(exc, Define.LOG_LEVEL.CRITICAL, "Unable to handle remote action");
            }
        }
        #endregion
        #region menu events
        /// <summary>
        /// Each menu handler calls the same routine as its toolbar button, so behaviour stays the
        /// same whichever is used.
        /// </summary>
        private void menuItemLocalNew_Click(object sender, EventArgs e) { NewProject(); }
        private void menuItemLocalOpen_Click(object sender, EventArgs e) { EditLocalProject(); }
        private void menuItemLocalCopy_Click(object sender, EventArgs e) { CopyProject(); }
        private void menuItemLocalPaste_Click(object sender, EventArgs e) { PasteProject(); }
        private void menuItemLocalDelete_Click(object sender, EventArgs e) { DeleteProject(); }
        private void menuItemLocalRename_Click(object sender, EventArgs e) { StartRenameProject(); }
        private void menuItemLocalVersion_Click(object sender, EventArgs e) { ModifyProjectVersion(); }
        private void menuItemLocalUpgrade_Click(object sender, EventArgs e) { UpgradeProject(); }
        private void menuItemLocalRefresh_Click(object sender, EventArgs e) { LoadLocalProjectList(); }

        /// <summary>
        /// The remote menu items map one-to-one to the remote toolbar actions.
        /// </summary>
        private void menuItemRemoteOpen_Click(object sender, EventArgs e) { EditRemoteProject(); }
        private void menuItemRemoteAddMachine_Click(object sender, EventArgs e) { AddStoredMachine(); }
        private void menuItemRemoteRemoveMachine_Click(object sender, EventArgs e) { RemoveStoredMachine(); }
        private void menuItemRemoteRefresh_Click(object sender, EventArgs e) { LoadRemoteProjectList(); }
        private void menuItemRemoteUpdateFirmwareFile_Click(object sender, EventArgs e) { UpdateSystem(); }
        private void menuItemRemoteUpdateDrivers_Click(object sender, EventArgs e) { UpdateDrivers(); }
        private void menuItemRemoteRestartMachine_Click(object sender, EventArgs e) { RestartMachine(); }
        #endregion
        #region button clicks
        /// <summary>
        /// Delegates the path selection to BrowseForProjectPath.
        /// </summary>
        private void buttonPathBrowse_Click(object sender, EventArgs e) { BrowseForProjectPath(); }
        #endregion
        #endregion
    }
}
