/*
 * Hosts a tabbed main window that shows projects in a web browser control and, for local or flash
 * projects, embeds a separate comm server window in a tab page that is moved between a visible and
 * a hidden tab control. Script in the loaded page calls back into the form through a dispatch-only
 * callback class, which opens recent projects, starts new ones, records the player version and
 * forces a redisplay. A recent-project list lives under per-user registry keys numbered from 1;
 * GetMRUItemList reads it and AddMRUItemToList rewrites it newest first. Wrapper classes hold
 * native module ids for the offline core and system module, and a comparer sorts the project list
 * views by column.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using SHDocVw;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using Microsoft.Win32;
using System.Runtime;
using System.Management ;
using ICSharpCode.SharpZipLib.Zip;

namespace OfflineHost
{
    public partial class formMain : Form, MsHtmHstInterop.IDocHostUIHandler
    {
        //internal structures
        private struct CurrentProject
        {
			/// <summary>
			/// State of the project currently loaded; the comm tab handler reads ProjectOpen, Local
			/// and Flash to decide whether the comm tab may be selected.
			/// </summary>
			public string	ProjectName;
			public string	MachineName;
			public bool		ProjectOpen;
			public int		Index;
			public bool		Local;
            public bool     Flash;
        }

        #region Event Handlers


        private void mnuCloseProj_Click(object sender, System.EventArgs e)
        {
            // Passes the NONE prompt constant and true for both flags, so closing from the menu
            // asks nothing first.
            CloseProject(CloseProjectPrompt.NONE, true, true);
        }

        private void mnuCloseExit_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void ctxMnuSettings_Popup(object sender, System.EventArgs e)
        {
            // Notify user for toolkit update
            bool bPrompt = true;
            // The key or the value may be absent; both cases leave bPrompt at true, so upgrade
            // prompting is on by default.
            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager");
            if (key != null)
            {
                // Convert.ToBoolean accepts a stored boolean or a string such as "False"; a value
                // that converts to neither throws here.
                bPrompt = Convert.ToBoolean(key.GetValue("PromptForUpgrade", true));
                key.Close();
            }
            // Runs each time the menu pops up, so the check mark always mirrors the registry at
            // that moment rather than a cached value.
            mnuSettPromptUp.Checked = bPrompt;
        }

        private void tabCtlMain_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Only selection of the comm tab needs handling; other tabs fall through
                // untouched.
                if (tabCtlMain.SelectedTab == tbpComm)
                {
                    // Selection is pushed back to the project tab when no project is open, or when
                    // the open project is neither local nor flash.
                    if (!m_CurrentProject.ProjectOpen || (!m_CurrentProject.Local && !m_CurrentProject.Flash))
                    {
                        // can only show comm tab when a local or flash project is loaded
                        tabCtlMain.SelectedTab = tbpProject;
                    }
                    else
                    {
                        if (commServer.Attached)
                        {
                            IntPtr insertAfter = new IntPtr(0);
                            // Handle 0 as the insert-after window is the top of the Z order in
                            // Win32 SetWindowPos, and flag 0x0040 shows the window; this places
                            // the comm server window over the tab at the browser's x position with
                            // the browser's display size.
                            UnManaged.SetWindowPos(commServer.Handle, insertAfter, webBrowser.Location.X, 0, webBrowser.DisplayRectangle.Width, webBrowser.DisplayRectangle.Height, 0x0040);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while placing the window is only logged as a warning, so the tab
                // switch itself still completes.
                Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to attach to comm server.");
            }
        }

        private void tbpComm_Resize(object sender, System.EventArgs e)
        {
            // Centres a band of width m_BrowserWidth + 5 inside the client area minus 32, then
            // shifts by 16; e.g. width 1000 and browser 800 give (1000 - 32 - 805) / 2 + 16 = 97,
            // while width 700 gives -52, which is clamped to 0.
            int xLoc = (tabCtlMain.ClientSize.Width - 32 - (m_BrowserWidth + 5)) / 2 + 16;
            if (xLoc < 0)
                xLoc = 0;

            // The two error labels keep their vertical positions and follow the centred x,
            // indented by 10 and 20.
            commError.Location = new Point(xLoc + 10, commError.Location.Y);
            commErrorInfo.Location = new Point(xLoc + 20, commErrorInfo.Location.Y);
            // The comm server window is moved only while it is attached and its tab is showing, so
            // resizes of a hidden tab leave it alone.
            if (commServer.Attached && tabCtlMain.SelectedTab == tbpComm)
            {
                IntPtr insertAfter = new IntPtr(0); 
                // Unlike the selection and paint handlers, this uses the centred xLoc and flag
                // 0x0010, which in Win32 SetWindowPos moves without activating the window.
                UnManaged.SetWindowPos(commServer.Handle, insertAfter, xLoc, 0, webBrowser.DisplayRectangle.Width, webBrowser.DisplayRectangle.Height, 0x0010);
            }
        }

        private void tbpComm_Paint(object sender, PaintEventArgs e)
        {
            if (commServer.Attached && tabCtlMain.SelectedTab == tbpComm)
            {
                // force the comm server to fully repaint itself
                UnManaged.RECT rect = new UnManaged.RECT();
                // The rectangle starts at 0,0 and spans the browser's full size, so the whole
                // visible area of the comm window is invalidated.
                rect.right = webBrowser.Size.Width;
                rect.bottom = webBrowser.Size.Height;

                // Passing false skips erasing the background; UpdateWindow then makes the window
                // paint right away instead of waiting for the message queue.
                UnManaged.InvalidateRect(commServer.Handle, ref rect, false);
                UnManaged.UpdateWindow(commServer.Handle);

                IntPtr insertAfter = new IntPtr(0);
                // Repositions and shows the window after the repaint, the same placement as in the
                // selection handler.
                UnManaged.SetWindowPos(commServer.Handle, insertAfter, webBrowser.Location.X, 0, webBrowser.DisplayRectangle.Width, webBrowser.DisplayRectangle.Height, 0x0040);
            }
        }
        #endregion

        #region Communication Subroutines
        /// <summary>
        /// Add the Comm Server tab into the control
        /// </summary>
        private void ShowCommTab()
        {
            // The comm server loads the device configuration database found in the working folder,
            // so m_WorkingFolder must already point at the open project's files.
            commServer.Load(System.IO.Path.Combine(m_WorkingFolder, Define.PROJECT_FILENAMES[Define.DEVICECONFIGDB_NAME_INDEX]));
            // The comm server window is parented to the tab page's handle, which is what the
            // resize and paint handlers later position.
            commServer.AttachWindow(tbpComm.Handle);
            // The Contains check keeps the tab from being added twice when ShowCommTab is called
            // again for an already visible tab.
            if (!tabCtlMain.Controls.Contains(tbpComm))
            {
                tabCtlMain.Controls.Add(tbpComm);
            }
        }

        /// <summary>
        /// Remove the Comm Server tab from sight
        /// </summary>
        private void HideCommTab()
        {
            // Selection is moved to the project tab first so that the tab control does not remain
            // on a page that is about to leave it.
            if (tabCtlMain.SelectedTab == tbpComm)
            {
                tabCtlMain.SelectedTab = tbpProject;
            }
            if (!tabCtlHidden.Controls.Contains(tbpComm))
            {
                // Adding a control to a second container removes it from the first in Windows
                // Forms, so this moves the tab out of the visible tab control into the hidden one.
                tabCtlHidden.Controls.Add(tbpComm);
            }
         }

        public void RequestCommSetup()
        {
            // Save runs before DetachWindow, so comm settings are written while the window is
            // still attached.
            if (commServer != null)
            {
                commServer.Save();
                commServer.DetachWindow();
            }
        } //RequestCommSetup

        #endregion

        /// <summary>
        /// Dispatch target that page script calls with a function name and a single comma-joined
        /// argument string; each case forwards to a member of the owning form.
        /// </summary>
        public class WebBrowserCallBackClass : IWebBrowserCallBack
        {
            private formMain formMain;

            //constructor
            public WebBrowserCallBackClass(formMain ownerForm)
            {
                this.formMain = ownerForm;
            }

            public void WebBrowserCallBack(string function, string argArray)
            {
                switch (function)
                {
                    case "OpenProjectMRURequest":
                        // argArray in the form: "Location,ProjectName,Local,MachineName"
                        Array argument = argArray.Split(new char[] { ',' });
                        MRUItem oMRUItem = new MRUItem(argument.GetValue(0).ToString(), argument.GetValue(1).ToString(), argument.GetValue(2).ToString(), argument.GetValue(3).ToString());
                        formMain.OpenProject(oMRUItem);
                        break;
                    case "OpenNewProject":
                        formMain.NewProject();
                        break;
                    case "SetFlashVersion":
                        // The raw version string is stored as given; only its first field is
                        // parsed, e.g. "10,0,45,2" yields major version 10, which is then compared
                        // with the form's minimum.
                        formMain.m_FlashPlayerVersion = argArray;
                        Array versionParts = argArray.Split(new char[] { ',' });
                        // A first field that is not an integer makes Convert.ToInt32 throw,
                        // leaving m_bIsValidFlashVer unchanged.
                        if (Convert.ToInt32(versionParts.GetValue(0).ToString()) >= formMain.m_FlashPlayerMinMajorVersion)
                        {
                            formMain.m_bIsValidFlashVer = true;
                        }
                        else
                        {
                            formMain.m_bIsValidFlashVer = false;
                        }
                        break;
                    case "SetBypassProxy":
                        formMain.SetBypassProxy();
                        break;
                    case "Refresh":
                        // If the Comm server is invoked on the same system as the XpressMgr
                        // the display is garbled when the user does a UAC task switch.
                        // This vainly tries to force a refresh.
                        formMain.Hide();
                        // Hiding and showing the form makes Windows redraw the whole window,
                        // including the embedded comm server.
                        formMain.Show();
                        break;
                    // Unknown function names are ignored.
                    default:
                        break;
                }//switch
            }//WebBrowserCallBack
        }//WebBrowserCallBackclass

        #region MS Help Event Handlers

        private void webBrowser_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
        {
            string url = e.uRL.ToString();

            try
            {
                // A URL without a query string, or without an "=" after the "?", keeps this
                // default and so gets the shell title.
                string state = "about:blank";

                // Takes the value of the first query parameter only, whatever its name:
                // "page.htm?state=designer&x=1" yields "designer", and "page.htm?state=runtime"
                // with no "&" yields "runtime" through the Substring to the end.
                int stateLoc = url.IndexOf("?");
                if (stateLoc > -1)
                {
                    int stateArgLoc = url.IndexOf("=", stateLoc);
                    int stateArgEnd = -1;
                    if (stateArgLoc > stateLoc)
                    {
                        stateArgEnd = url.IndexOf("&", stateArgLoc);
                        if (stateArgEnd > stateArgLoc)
                        {
                            state = url.Substring(stateArgLoc+1, stateArgEnd - (stateArgLoc+1));
                        }
                        else
                        {
                            state = url.Substring(stateArgLoc+1);
                        }
                    }
                }

                // Each known state selects a localized title for the project tab; any other value,
                // including an empty one, gets the generic project title.
                switch (state)
                {
                    case "designer":
                        tbpProject.Text = Helper.GetString(Define.STRINGID_DESIGNER);
                        break;
                    case "runtime":
                        tbpProject.Text = Helper.GetString(Define.STRINGID_RUNTIME);
                        break;
                    case "offlineWelcome":
                    case "about:blank":
                        tbpProject.Text = Helper.GetString(Define.STRINGID_SHELL);
                        break;
                    default:
                        tbpProject.Text = Helper.GetString(Define.STRINGID_PROJECT);
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failure only leaves the tab title as it was and logs a warning.
                Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to determine project state");
            }


        }

        private void mnuHelpManager_Click(object sender, System.EventArgs e)
        {
            try
            {
                // This path and the shell and contact help paths are relative, while only the comm
                // server help is rooted at Application.StartupPath; any exception from ShowHelp
                // shows the same help-not-found message.
                Help.ShowHelp(this, "Help\\Manager\\XMHome.html");
            }
            catch
            {
                MessageBoxShow(Helper.GetString(Define.STRINGID_HELPDNE), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        private void mnuHelpShell_Click(object sender, System.EventArgs e)
        {
            try
            {
                Help.ShowHelp(this, "Help\\Shell\\XpressHome.htm");
            }
            catch
            {
                MessageBoxShow(Helper.GetString(Define.STRINGID_HELPDNE), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        private void mnuHelpCommServer_Click(object sender, System.EventArgs e)
        {
            try
            {
                Help.ShowHelp(this, Application.StartupPath + "\\COMM Server\\Help\\servermain.chm");
            }
            catch
            {
                MessageBoxShow(Helper.GetString(Define.STRINGID_HELPDNE), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        private void mnuHelpTS_Click(object sender, System.EventArgs e)
        {
            try
            {
                Help.ShowHelp(this, "Help\\Manager\\contact.html");
            }
            catch
            {
                MessageBoxShow(Helper.GetString(Define.STRINGID_HELPDNE), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        #endregion MS Help Event Handlers

        #region Project Routines
        public bool OpenProject(MRUItem oMRUItem)
        {
            // The comparison is exact and case-sensitive, so only the string "True" opens a local
            // project; "true" or an empty string opens as remote.
            if (oMRUItem.Local == "True")
            {
                EditLocalProject(true, oMRUItem);
            }
            else
            {
                EditRemoteProject(true, oMRUItem);
            }
            // Returns true whatever the edit routines do.
            return true;
        }

        /// <summary>
        /// Reads MRU entries from consecutive numbered subkeys starting at 1 and stops at the first
        /// missing number, so a gap hides every later entry.
        /// </summary>
        public ArrayList GetMRUItemList()
        {
            bool bMoreKeys = true;
            int i = 1;
            string sLocation, sLocal, sProjName, sMachineName, sKey;
            ArrayList items = new ArrayList();

            while (bMoreKeys)
            {
                sKey = "Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager" + "\\MRU\\" + i.ToString();
                RegistryKey oRegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sKey);
                if (oRegKey != null)
                {
                    sLocation = Convert.ToString(oRegKey.GetValue("Location", ""));
                    sLocal = Convert.ToString(oRegKey.GetValue("Local", ""));
                    sProjName = Convert.ToString(oRegKey.GetValue("Project Name", ""));
                    // When no machine name is stored, the project name is used in its place.
                    sMachineName = Convert.ToString(oRegKey.GetValue("Machine Name", sProjName));

                    // Entries keep registry order, so index 0 is the key numbered 1, the most
                    // recent entry as written by AddMRUItemToList.
                    items.Add(new MRUItem(sLocation, sProjName, sLocal, sMachineName));

                    i = i + 1;
                    oRegKey.Close();
                }
                else
                {
                    bMoreKeys = false;
                }
            }

            return items;
        }

        /// <summary>
        /// Moves or inserts an item at the top of the list and rewrites at most iNumKeys entries;
        /// e.g. existing A,B,C,D,E plus C becomes C,A,B,D,E, and adding a new F becomes F,A,B,C,D.
        /// </summary>
        public bool AddMRUItemToList(MRUItem oMRUItem)
        {
            bool bMoreKeys = true;
            int i = 1;
            int iNumKeys = 5;
            string sLocation, sLocal, sProjName, sMachineName, sKey;
            ArrayList items = new ArrayList();
            MRUItem itemFromReg;

            while (bMoreKeys)
            {
                sKey = "Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager" + "\\MRU\\" + i.ToString();
                RegistryKey oRegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sKey);
                if (oRegKey != null)
                {
                    sLocation = Convert.ToString(oRegKey.GetValue("Location", ""));
                    sLocal = Convert.ToString(oRegKey.GetValue("Local", ""));
                    sProjName = Convert.ToString(oRegKey.GetValue("Project Name", ""));
                    sMachineName = Convert.ToString(oRegKey.GetValue("Machine Name", sProjName));

                    itemFromReg = new MRUItem(sLocation, sProjName, sLocal, sMachineName);

                    // Uses the overloaded != operator, which compares Location, Local and
                    // ProjectName without regard to case and ignores MachineName, so an existing
                    // copy of the item is dropped and reappears only at the front.
                    if (itemFromReg != oMRUItem)
                        items.Add(itemFromReg);
                    i = i + 1;
                    oRegKey.Close();
                }
                else
                {
                    bMoreKeys = false;
                }
            }
            // The new item goes to index 0 after the stored entries have been read, so it is
            // written to key 1.
            items.Insert(0, oMRUItem);

            // Stops at whichever is smaller, iNumKeys or the list length, so an empty registry
            // produces just key 1.
            for (int j = 0; (j < iNumKeys) && (j < items.Count); j++)
            {
                MRUItem tmpMRUItem = (MRUItem)items[j];
                sKey = "Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager" + "\\MRU\\" + (j + 1).ToString();
                // CreateSubKey opens the key if it exists or creates it, so each numbered key is
                // overwritten in place.
                RegistryKey oRegKey = Registry.CurrentUser.CreateSubKey(sKey);
                oRegKey.SetValue("Location", tmpMRUItem.Location);
                oRegKey.SetValue("Local", tmpMRUItem.Local);
                oRegKey.SetValue("Project Name", tmpMRUItem.ProjectName);
                oRegKey.SetValue("Machine Name", tmpMRUItem.MachineName);
                oRegKey.Close();
            }

            return true;
        }
        #endregion Project Routines

        #region Nested Types
        /// <summary>
        /// Each delegate mirrors the parameter list of a form routine of similar name;
        /// OpenProjectDelegate, for example, matches OpenProject(MRUItem) above.
        /// </summary>
        private delegate ListViewItem AddProjectToListFlashDelegate(string driveName, long freeSpace);
        public delegate ListViewItem AddProjectToLocalListDelegate(string project, bool CheckForDuplicates, bool selectNew);
        private delegate void AddRemoteMachineProjectInfoToListDelegate(ListViewItem item, string ProjectInfo);
        private delegate void AddRemoteMachineSystemInfoToListDelegate(ListViewItem item, string SystemInfo);
        private delegate void AddRemoteMachineToListDelegate(string MachineName, int CorePort, bool StoredMachine);
        public delegate bool CloseProjectCaller(int Prompt, bool Save, bool ReturnToWelcome);
        public delegate void EnableAllControlsDelegate(bool Enable);
        public delegate bool ExtractProjectFilesDelegate(string ProjectFileName, string ExtractDir);
        private delegate RenameOverwriteProjectResult GetProjectAlreadyExistsDelegate(string localProjectPath);
        private delegate void GetProjectInfoFromFlashDelegate(ListViewItem item);
        private delegate bool GetProjectInfoFromLocalDelegate(ListViewItem item);
        private delegate void GetProjectInfoFromRemoteDelegate(ListViewItem item);
        private delegate void IncreaseProgressCountDelegate(int append);
        private delegate void IncrementProgressBarDelegate(int progress);
        private delegate DialogResult MessageBoxDelegate(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultbutton);
        public delegate bool OpenProjectDelegate(MRUItem oMRUItem);
        public delegate void PrepareTransferCaller(TransferData transData, int progSteps);
        public delegate void ReinitProgressBarDelegate();
        private delegate RemoteLoginResult RemoteLoginShowDelegate(string username, string password);
        private delegate void RestartMachineHandlerDelegate(ListViewItem item, string ResponseString);
        private delegate void SetProgressBarValueDelegate(int progress);
        private delegate void SetStatusTextDelegate(string message);
        private delegate void ShowPanelButtonDelegate(bool show);
        private delegate void ShowStartupSplashDelegate(string StatusText);
        private delegate DialogResult ShowUpgradeProjectFormDelegate(formUpgradeProject upgradeForm);
        private delegate void ShutdownDelegate();
        private delegate void StartLocalEditDelegate();
        private delegate void StartupThreadDelegate();
        private delegate void UpdateProjectInfoFromFlashDelegate(int listIndex);
        private delegate bool UpdateProjectInfoFromLocalDelegate(int listIndex);

        /// <summary>
        /// Declared as dispatch-only so COM clients such as page script bind to WebBrowserCallBack
        /// by name at run time.
        /// </summary>
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface IWebBrowserCallBack
        {
            void WebBrowserCallBack(string function, string argArray);
        }

        /// <summary>
        /// Integer codes for the first argument of CloseProject; the close-project menu handler
        /// passes NONE.
        /// </summary>
        public struct CloseProjectPrompt
        {
            public const int NONE = 0;
            public const int NORMAL = 1;
            public const int FOR_ACTION = 2;
        }

        /// <summary>
        /// Positions of items in the local context menu, separators included, so they must stay in
        /// step with the menu's item order.
        /// </summary>
        private struct ContextMenuLocalIndex
        {
            public const int NEW = 0;
            public const int OPEN = 1;
            public const int SEPARATOR1 = 2;
            public const int COPY = 3;
            public const int PASTE = 4;
            public const int SEPARATOR2 = 5;
            public const int DELETE = 6;
            public const int RENAME = 7;
            public const int MODIFYVERSION = 8;
            public const int UPGRADEPROJECT = 9;
            public const int SEPARATOR3 = 10;
            public const int REFRESH = 11;
        }

        /// <summary>
        /// Positions in the remote context menu; there is no SEPARATOR3, and the numbering runs
        /// straight from SEPARATOR2 at 4 to SEPARATOR5 at 9.
        /// </summary>
        private struct ContextMenuRemoteIndex
        {
            public const int OPEN = 0;
            public const int SEPARATOR1 = 1;
            public const int ADDMACHINE = 2;
            public const int REMOVEMACHINE = 3;
            public const int SEPARATOR2 = 4;
            public const int UPDATEFIRMWAREFILE = 5;
            public const int RESTARTMACHINE = 6;
            public const int SEPARATOR4 = 7;
            public const int UPDATEDRIVERS = 8;
            public const int SEPARATOR5 = 9;
            public const int REFRESH = 10;
        }

        private struct DisplayIndex
        {
            public const bool UNCHECKED = false;
            public const bool CHECKED = true;
        }

        /// <summary>
        /// Values 0 to 6 match the return codes of the Win32 GetDriveType function.
        /// </summary>
        private struct DriveType
        {
            public const int DRIVE_UNKNOWN = 0;
            public const int DRIVE_NOROOT = 1;
            public const int DRIVE_REMOVEABLE = 2;
            public const int DRIVE_LOCALDISK = 3;
            public const int DRIVE_NETWORK = 4;
            public const int DRIVE_CD = 5;
            public const int DRIVE_RAMDRIVE = 6;
        }

        /// <summary>
        /// Column positions in the local list view; ListViewItemComparer checks MODIFIED to switch
        /// to date comparison.
        /// </summary>
        public struct LocalColumnIndex
        {
            public const int PROJECT = 0;
            public const int PROJECT_VERSION = 1;
            public const int MODIFIED = 2;
            public const int FIRMWARE_VERSION = 3;
        }

        private struct NetworkDataType
        {
            public const int PROJECTINFO = 0;
            public const int PROJECTINFO_BEFORE_MUNGLE = 1;
            public const int PROJECTINFO_AFTER_MUNGLE = 2;
            public const int CORESTATUS = 3;
            public const int CORESTATUS_BEFORE_MUNGLE = 4;
            public const int CORESTATUS_AFTER_MUNGLE = 5;
            public const int SYSTEMINFO = 6;
            public const int SYSTEMINFO_BEFORE_MUNGLE = 7;
            public const int SYSTEMINFO_AFTER_MUNGLE = 8;
            public const int RESTART = 9;
            public const int RESTART_BEFORE_MUNGLE = 10;
            public const int RESTART_AFTER_MUNGLE = 11;
        }

        private struct ProgressSteps
        {
            public const int ACTIVATE = 5;
            public const int LOCAL_EDIT = 5;
            public const int CREATE_TEMPLATE = 5;
            public const int INIT_CORE = 4;
            public const int INIT_WEBSERVER = 3;
            public const int LOAD_WELCOME = 2;
            public const int INIT_LOCAL_EDIT = 2;
            public const int EXTRACT_PROJECT_FILES = 1;
            public const int INIT_REMOTE_EDIT = 1;
            public const int LOAD_LOCAL_LIST = 2;
            public const int LOAD_REMOTE_LIST = 3;
            public const int STORE_PROJECT = 1;
            public const int NEW_PROJECT = 2;
            public const int CLOSE_PROJECT = 3;
            public const int SEND_PROJECT = 8;
            public const int GET_PROJECT = 6;
            public const int SEND_SYSTEM = 8;
            public const int SEND_SYSTEM_SETTINGS = 7;
            public const int GET_SYSTEM_SETTINGS = 6;
        }

        /// <summary>
        /// SetBrowserDimensions' small, medium and large sizes.
        /// </summary>
        private enum EnumBrowserSize { S57, S8, S104 }

        private struct ProjectStatusImageIndex
        {
            public const int LOCAL = 0;
            public const int EDITING = 1;
            public const int CONNECTED = 2;
            public const int DISCONNECTED = 3;
            public const int REMOVEABLE = 4;
            public const int WARNING = 5;
        }

        /// <summary>
        /// The remote list view has the machine name first, so each shared column sits one place
        /// further right than in the local view.
        /// </summary>
        public struct RemoteColumnIndex
        {
            public const int MACHINE = 0;
            public const int PROJECT = 1;
            public const int PROJECT_VERSION = 2;
            public const int MODIFIED = 3;
            public const int FIRMWARE_VERSION = 4;
        }

        private struct ToolbarImageIndex
        {
            public const int NEW = 0;
            public const int OPEN = 1;
            public const int COPY = 2;
            public const int PASTE = 3;
            public const int DELETE = 4;
            public const int REFRESH = 5;
            public const int ADDMACHINE = 6;
            public const int REMOVEMACHINE = 7;
            public const int SETTINGS = 8;
            public const int UPDATEFIRMWAREFILE = 9;
            public const int UPDATEDRIVERS = 10;
            public const int RESTARTMACHINE = 11;
            public const int RENAME = 12;
            public const int MODIFYVERSION = 13;
            public const int UPGRADEPROJECT = 14;
        }

        private struct TransferImageIndex
        {
            public const int SEND_ENABLED = 0;
            public const int GET_ENABLED = 1;
            public const int SEND_DISABLED = 2;
            public const int GET_DISABLED = 3;
        }

        /// <summary>
        /// Each constant sets its own bit, so they combine with OR, e.g. PROJECT | SYSTEM gives
        /// 0x0101, and are tested with AND.
        /// </summary>
        private struct TransferItems
        {
            public const uint PROJECT = 0x0001;
            public const uint DRIVERS = 0x0010;
            public const uint SYSTEM = 0x0100;
            public const uint SYSTEM_SETTINGS = 0x1000;
        }
        #endregion Nested Types
    }//class formMain

    /// <summary>
    /// One recent-project entry, holding its four fields as strings exactly as stored in the
    /// registry.
    /// </summary>
    public class MRUItem
    {
        private string m_sLocation;
        private string m_sProjName;
        private string m_sLocal;
        private string m_sMachineName;

        /// <summary>
        /// Initializes a new instance of the T:OfflineHost.MRUItem class.
        /// </summary>
        /// <param name="sLocation">The Location.</param>
        /// <param name="sProjName">The ProjectName.</param>
        /// <param name="sLocal">The local string.</param>
        /// <param name="sMachineName">The MachineName.</param>
        public MRUItem(string sLocation, string sProjName, string sLocal, string sMachineName)
        {
            m_sLocation = sLocation;
            m_sProjName = sProjName;
            m_sLocal = sLocal;
            m_sMachineName = sMachineName;
        }

        public string Location
        {
            set
            {
                m_sLocation = value;
            }
            get
            {
                return m_sLocation;
            }
        }
        public string ProjectName
        {
            set
            {
                m_sProjName = value;
            }
            get
            {
                return m_sProjName;
            }
        }
        public string Local
        {
            set
            {
                m_sLocal = value;
            }
            get
            {
                return m_sLocal;
            }
        }
        public string MachineName
        {
            set
            {
                m_sMachineName = value;
            }
            get
            {
                return m_sMachineName;
            }
        }
        /// <summary>
        /// Casts rhs, so passing an object of any other type throws InvalidCastException.
        /// </summary>
        public override bool Equals(object rhs)
        {
            return this == (MRUItem)rhs;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Equality ignores MachineName and letter case, so "C:\\Proj" and "c:\\proj" with the same
        /// Local and ProjectName count as the same entry.
        /// </summary>
        public static bool operator ==(MRUItem lhs, MRUItem rhs)
        {
            if (lhs.Location.ToUpper() != rhs.Location.ToUpper())
                return false;
            if (lhs.Local.ToUpper() != rhs.Local.ToUpper())
                return false;
            if (lhs.ProjectName.ToUpper() != rhs.ProjectName.ToUpper())
                return false;
            return true;

        }
        /// <summary>
        /// Written as the exact negation of ==, checking the same three fields with the same case
        /// folding.
        /// </summary>
        public static bool operator !=(MRUItem lhs, MRUItem rhs)
        {
            if (lhs.Location.ToUpper() != rhs.Location.ToUpper())
                return true;
            if (lhs.Local.ToUpper() != rhs.Local.ToUpper())
                return true;
            if (lhs.ProjectName.ToUpper() != rhs.ProjectName.ToUpper())
                return true;
            return false;

        }

    }

    /// <summary>
    /// Holds the id returned by the native LoadCore and passes it to every other call; LoadLibrary
    /// must run first, or the calls receive id 0.
    /// </summary>
    public class OfflineCoreModule
    {
        [DllImport("VirtualSystem.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int LoadCore(string str);

        [DllImport("VirtualSystem.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool FreeCore(int id);

        [DllImport("VirtualSystem.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool InitCore(int id, string str);

        [DllImport("VirtualSystem.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DeleteCore(int id);

        [DllImport("VirtualSystem.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool StartCore(int id);

        [DllImport("VirtualSystem.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool StopCore(int id);

        private string m_FirmwarePath;
        private int m_InterfaceID;
        public OfflineCoreModule()
        {
            m_FirmwarePath = string.Empty;
        }
        ~OfflineCoreModule()
        {
            // Runs on the finalizer thread and frees whatever id is current, which is 0 once
            // FreeLibrary has already run.
            FreeLibrary();
        }
        public void LoadLibrary(string FirmwarePath)
        {
            // The path is stored before loading because Call_InitCore later passes the same
            // firmware path to the core.
            m_FirmwarePath = FirmwarePath;

            // Any previously loaded core is freed before the new one replaces its id.
            FreeLibrary();
            // The core module is expected as OfflineCore.dll inside the firmware folder.
            m_InterfaceID = LoadCore(System.IO.Path.Combine(m_FirmwarePath, "OfflineCore.dll"));
        }
        public void FreeLibrary()
        {
            FreeCore(m_InterfaceID);
            // Resetting to 0 means a later FreeLibrary, including the finalizer's, passes 0 rather
            // than the stale id.
            m_InterfaceID = 0;
        }
        public Boolean Call_InitCore()
        {
            return InitCore(m_InterfaceID, m_FirmwarePath);
        }
        public void Call_DeleteCore()
        {
            DeleteCore(m_InterfaceID);
        }
        public Boolean Call_StartCore()
        {
            return StartCore(m_InterfaceID);
        }
        public Boolean Call_StopCore()
        {
            return StopCore(m_InterfaceID);
        }
    }

    /// <summary>
    /// Wraps the native system module the same way: one id from LoadHMISystemMod, reused by the
    /// system variable and SQL calls until FreeLibrary resets it to 0.
    /// </summary>
    public class HMISystemModModule
    {
        [DllImport("VirtualSystem.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int LoadHMISystemMod(string str);

        [DllImport("VirtualSystem.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void FreeHMISystemMod(int id);

        [DllImport("VirtualSystem.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SYV_SetSystemVariable(int id, ref int SystemVariable, string Value);

        [DllImport("VirtualSystem.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SYV_GetSystemVariable(int id, ref int SystemVariable, StringBuilder Value, int bufSize);

        [DllImport("VirtualSystem.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DAT_ExecuteSQL(int id, string dbFile, string sql, StringBuilder xmlResult, int size, out int reqSize);

        private string m_FirmwarePath;
        private int m_InterfaceID;
        public HMISystemModModule()
        {
            m_FirmwarePath = string.Empty;
            m_InterfaceID = 0;
        }
        ~HMISystemModModule()
        {
            FreeLibrary();
        }
        public void LoadLibrary(string FirmwarePath, string ProjectName, string ProjectPath, string offlineSystemPath)
        {
            m_FirmwarePath = FirmwarePath;

            FreeLibrary();

            // Create offline system directory
            if (!Directory.Exists(offlineSystemPath))
            {
                // The offline system folder is created before loading so the SV_PATH_SYSTEM value
                // set below names an existing directory.
                Directory.CreateDirectory(offlineSystemPath);
            }

            m_InterfaceID = LoadHMISystemMod(System.IO.Path.Combine(m_FirmwarePath, "HMISystemMod.dll"));
            // The path variables are set only when loading returned a nonzero id, which is the
            // only success signal shown here.
            if (m_InterfaceID != 0)
            {
                Call_SYV_SetSystemVariable(Types.SystemVariable.SV_PATH_PROJECT_NAME, ProjectName);
                Call_SYV_SetSystemVariable(Types.SystemVariable.SV_PATH_PROJECT_PATH, ProjectPath);
                Call_SYV_SetSystemVariable(Types.SystemVariable.SV_PATH_WEB, FirmwarePath);
                // Data sources and driver packages are resolved under the application's startup
                // folder, while temporary files go to the user's temp path.
                Call_SYV_SetSystemVariable(Types.SystemVariable.SV_PATH_DATASOURCES, System.IO.Path.Combine(Application.StartupPath, "DataSources"));
                Call_SYV_SetSystemVariable(Types.SystemVariable.SV_PATH_DRIVERPACKAGES, System.IO.Path.Combine(Application.StartupPath, "COMM Server\\CE Drivers"));
                Call_SYV_SetSystemVariable(Types.SystemVariable.SV_PATH_MEM_TEMP, Path.GetTempPath());
                Call_SYV_SetSystemVariable(Types.SystemVariable.SV_PATH_SYSTEM, offlineSystemPath);
                Call_SYV_SetSystemVariable(Types.SystemVariable.SV_PATH_WINDOWS_ROOT, Application.StartupPath);
            }
        }
        public void FreeLibrary()
        {
            FreeHMISystemMod(m_InterfaceID);
            m_InterfaceID = 0;
        }
        public Boolean Call_SYV_SetSystemVariable(Types.SystemVariable SystemVariable, string Value)
        {
            // The enum value is copied into a local because the native call takes it by reference.
            int t = (int)SystemVariable;
            return SYV_SetSystemVariable(m_InterfaceID, ref t, Value);
        }
        public Boolean Call_SYV_GetSystemVariable(Types.SystemVariable SystemVariable, out string Value)
        {
            int t = (int)SystemVariable;
            // The 260-character buffer caps the returned value; the same size is passed to the
            // native call so it knows how much room there is.
            StringBuilder sbValue = new StringBuilder(260);
            Boolean retcode = SYV_GetSystemVariable(m_InterfaceID, ref t, sbValue, 260);
            Value = sbValue.ToString();
            return retcode;
        }//Call_SYV_GetSystemVariable

        // We handle our own freeing resources without using MemAlloc so we instantiate the StringBuilder and pass it as a parameter.
        public Boolean Call_DAT_ExecuteSQL(string DatabasePath, string SQL, out StringBuilder ResultSet)
        {
            // Starts with a 4096-character buffer; the native call reports in nReqSize how much it
            // needed.
            ResultSet = new StringBuilder(4096);
            int nReqSize;

            bool b = false;
           
            b = DAT_ExecuteSQL(m_InterfaceID, DatabasePath, SQL, ResultSet, 4096, out nReqSize);
            // When the result did not fit, the buffer is grown and the query runs a second time;
            // e.g. nReqSize 10000 leads to a retry with capacity and size 10000, and the second
            // call's result is returned.
            if (nReqSize > 4096)
            {
                ResultSet.EnsureCapacity(nReqSize);
                b = DAT_ExecuteSQL(m_InterfaceID, DatabasePath, SQL, ResultSet, nReqSize, out nReqSize);
            }
            return b;
        }    
    }//HMISystemModModule


    /// <summary>
    /// Sorts list view items by one column, either as dates or as strings, with unavailable cells
    /// last and, for remote lists, flash machines after the others.
    /// </summary>
    public class ListViewItemComparer : IComparer
    {
        private int m_column;
        private bool[] m_sortDirection;
        private bool m_local;
        private string m_unavailable;
        public ListViewItemComparer(int column, ref bool[] sortDirection, bool local, string unavailable)
        {
            m_column = column;
            // The array is shared with the caller, so the flip below persists: building a comparer
            // for the same column twice reverses the order back.
            m_sortDirection = sortDirection;
            m_sortDirection[m_column] = !m_sortDirection[m_column];
            m_local = local;
            m_unavailable = unavailable;
        } //ListViewItemComparer

        public int Compare(object x, object y)
        {
            // Both items must have a subitem at m_column, or the indexer throws.
            string	sx = ((ListViewItem)x).SubItems[m_column].Text;
            string	sy = ((ListViewItem)y).SubItems[m_column].Text;

			// always sort N/A information to the bottom
			if (sx == m_unavailable)
			{
				// The unavailable test runs before the direction swap, so such cells stay at the
				// end in both sort orders; "N/A" against "1.0" returns 1.
				if (sx == sy)
					return(0);
				else
					return(1);    // send it to the end
			}

			if (sy == m_unavailable)
			{
				if (sx == sy)
					return(0);
				else
					return(-1);    // send it to the beginning
			}

    		//switch x and y if reverse sort
	    	if (!m_sortDirection[m_column]) 
            {	
 		        // When the column's flag is false, swapping the texts inverts every later
 		        // comparison, giving descending order.
 		        string temp = sx;
		        sx = sy;
		        sy = temp;
            }

		    if (m_local)
    		{
                // Modified cells are parsed as dates, so "2/1" sorts after "10/1" by date even
                // though it sorts first as text; a cell that does not parse throws.
                if (m_column == formMain.LocalColumnIndex.MODIFIED)
                    return DateTime.Compare(DateTime.Parse(sx), DateTime.Parse(sy));
                else
                    return string.Compare(sx, sy);
            }
            else
		    {
                // Remote items must carry a RemoteMachineInfo in Tag; the cast throws otherwise.
                RemoteMachineInfo rx = (RemoteMachineInfo)((ListViewItem)x).Tag;
                RemoteMachineInfo ry = (RemoteMachineInfo)((ListViewItem)y).Tag;

                // Flash placement is read from the unswapped items, so flash machines sort after
                // the others whatever the column direction.
                if (rx.Flash != ry.Flash)
                {
                    // Sort flash to last
                    if (rx.Flash)
                        return 1;
                    else
                        return -1;
                }
                else
                {
				    if (m_column == formMain.RemoteColumnIndex.MODIFIED)
				    {
                        return DateTime.Compare(DateTime.Parse(sx), DateTime.Parse(sy));
				    }
				    else
				    {
                        return string.Compare(sx, sy);
				    }
                }
            }
        }//Compare
    }//ListViewItemComparer
}//namespace OfflineHost
