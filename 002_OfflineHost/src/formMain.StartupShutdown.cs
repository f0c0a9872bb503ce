/*
 * Hosts the main form's start-up and shutdown on a Windows Forms STA thread. After the form is
 * first activated, it checks the embedded browser's splash page and the proxy settings, then runs
 * a start-up sequence on a worker thread while the UI thread keeps pumping messages. The worker
 * reports progress through helpers that marshal each update back to the UI thread; the status
 * bar's Maximum grows by a step count and each finished step adds one to its Value. On close, a
 * form that is initializing or transferring refuses to close. DisposeApp then closes the broadcast
 * socket and comm server, saves the stored machines list, stops the web server and core on a
 * pumped worker call, and deletes the temporary folders.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using Microsoft.Win32;
using ICSharpCode.SharpZipLib.Zip;

namespace OfflineHost
{
	public partial class formMain : System.Windows.Forms.Form, MsHtmHstInterop.IDocHostUIHandler
	{
		// main entry point
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.DoEvents();
			// Run blocks until the main form closes, so everything the form starts lives inside
			// this call.
			Application.Run(new formMain());
		}

        //Custom window message hook
        protected override void WndProc(ref Message m) 
        {
            // xpressCommRequestID is registered by name in InitializeApp, so a process that
            // registers the same name gets the same message number.
            if (m.Msg == (long)xpressCommRequestID) //Handle the custom message
            {
                // When LParam carries this window's own handle the message is passed on without
                // action. Otherwise the named event is signalled once before RequestCommSetup and
                // once after it, so a process waiting on the event can see both the start and the
                // end of the setup.
                if (m.WParam.ToInt32() == XPRESS_WPARAM && this.Handle != m.LParam)
                {
                    // Access mask passed to OpenEvent for the named event.
                    uint access = 0x1F0003;
                    Microsoft.Win32.SafeHandles.SafeWaitHandle swh = null;
                    // The opened handle is attached to an AutoResetEvent only so that Set and
                    // Close can be used on it; the AutoResetEvent created with false is not used
                    // on its own.
                    swh = UnManaged.OpenEvent(access, false, "SaveCommSetupEvent");
                    AutoResetEvent are = new AutoResetEvent(false);
                    are.SafeWaitHandle = swh;
                    are.Set();
                    RequestCommSetup();
                    are.Set();
                    are.Close();
                }
             }
             // Every message, the custom one included, still reaches the base handler.
             base.WndProc(ref m);
        } // WndProc()       
        #region	Projects//
        private void Navigate(string url, bool WaitForCompleteLoad)
        {
            // Flags and Empty are boxed into objects because the COM Navigate signature takes
            // every optional argument by reference.
            object Flags = 0;
            object Empty = string.Empty;
            webBrowser.Navigate(url, ref Flags, ref Empty, ref Empty, ref Empty);

            // With WaitForCompleteLoad the caller spins here, running DoEvents, until the browser
            // reports READYSTATE_COMPLETE. Other window messages and events can run inside this
            // loop. If the page never finishes loading, the call never returns.
            if (WaitForCompleteLoad)
            {
                while(webBrowser.ReadyState != SHDocVw.tagREADYSTATE.READYSTATE_COMPLETE)
                {
                    Application.DoEvents();
                }
            }
        }
        private void CopyProjectFiles(string Source, string Destination)
        {
            CopyProjectFiles(Source, Destination, false);
        }
        /// <summary>
        /// Copies each name in Define.PROJECT_FILENAMES from Source to Destination and overwrites
        /// existing files. The try surrounds the whole loop, so the first file that fails ends the
        /// copy: files copied before it stay, later ones are skipped, and the caller is not told.
        /// </summary>
        private void CopyProjectFiles(string Source, string Destination, bool UseProgressBar)
        {
            try
            {

                if (!Directory.Exists(Destination))
                    Directory.CreateDirectory(Destination);	// make sure the project dir exists

                foreach (string filename in Define.PROJECT_FILENAMES)
                {
                    if (UseProgressBar)
                        FileCopyWithProgress(Path.Combine(Source, filename), Path.Combine(Destination, filename));
                    else
                        File.Copy(Path.Combine(Source, filename), Path.Combine(Destination, filename), true);
                }
            }
            catch(Exception exc)
            {
                Helper.LogException(exc, Define.LOG_LEVEL.CRITICAL, "Unable to copy project files");
            }
        }
        // makes sure the project folders exist
        private string GetFolderPath(string FolderType, string ProjectName)
        {
            try
            {
                // Builds TEMP\<app folder>\ProjectName\FolderType. For example, ProjectName "Demo"
                // and FolderType "Images" give a path ending in \Demo\Images, and the folder is
                // created if it is missing.
                string RetVal = Path.Combine(Path.GetTempPath(),Path.Combine("Interact Xpress Manager", Path.Combine(ProjectName, FolderType)));
                if (!Directory.Exists(RetVal))
                {
                    Directory.CreateDirectory(RetVal); // make sure the project dir exists
                }
                return RetVal;
            }
            catch (Exception exc)
            {
               Helper.LogException(exc, Define.LOG_LEVEL.CRITICAL, "Unable to get folder path");
            }
            // Reached only after an exception has been logged, so callers receive an empty string
            // rather than a path.
            return String.Empty;
        }
        #endregion Projects

		#region generic helper functions

        /// <summary>
        /// Writes each byte as two upper-case hex digits in array order. For example, {0x0A, 0xFF}
        /// gives "0AFF", and an empty array gives "".
        /// </summary>
        private string EncodeHexString(byte [] byteArray)
        {
            StringBuilder hexStr = new StringBuilder();
            for (int i = 0; i < byteArray.Length; i++)
            {
                hexStr.Append(byteArray[i].ToString("X2"));
            }
            return hexStr.ToString();
        }

        public DialogResult MessageBoxShow(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultbutton)
        {
            // When called from a worker thread, the box is shown on the UI thread through Invoke,
            // which blocks until the user answers and then returns that DialogResult.
            if (this.InvokeRequired == true)
            {
                MessageBoxDelegate messageBoxInvoker = new MessageBoxDelegate(messageBoxDelegate);
                return (DialogResult)(this.Invoke(messageBoxInvoker, new Object[] { text, caption, buttons, icon, defaultbutton }));
            }
            return MessageBox.Show(text, caption, buttons, icon, defaultbutton);
        }
        public RemoteLoginResult RemoteLoginShow(string username, string password)
        {
            RemoteLoginResult loginResult = new RemoteLoginResult();
            formRemoteLogin loginDialog;
            // On a worker thread the call is re-made on the UI thread, and that call's result is
            // returned. The loginResult built above is not used on this path.
            if (this.InvokeRequired == true)
            {
                RemoteLoginShowDelegate remoteLoginInvoker = new RemoteLoginShowDelegate(remoteLoginShowDelegate);
                return (RemoteLoginResult)(this.Invoke(remoteLoginInvoker, new Object[] { username, password }));
            }
            // The dialog is pre-filled with the passed credentials, and whatever the fields hold
            // afterwards is returned along with the DialogResult, whichever button closed it.
            loginDialog = new formRemoteLogin();
            loginDialog.Username = username;
            loginDialog.Password = password;
            loginResult.dialogResult = loginDialog.ShowDialog(this);
            loginResult.username = loginDialog.Username;
            loginResult.password = loginDialog.Password;
            return loginResult;
        }

        #endregion  generic Helper functions

        #region Process bar functions
        /// <summary>
        /// Resets Value, Minimum and Maximum to zero so that later IncreaseProgressCount calls can
        /// build a fresh total.
        /// </summary>
        public void ReinitProgressBar()
        {
            if (this.InvokeRequired == true)
            {
                this.Invoke(reinitProgressBarDelegate);
                return;
            }

            statusBar.progressBar.Value = 0;
            statusBar.progressBar.Minimum = 0;
            statusBar.progressBar.Maximum = 0;
            // m_DontResetStatusMessage is a one-shot flag. When it is set, the current status text
            // is kept for this one reset and the flag is cleared, so the next reset shows the
            // ready text again.
            if (!m_DontResetStatusMessage)
            {
                SetStatusText(Helper.GetString(Define.STRINGID_READY));
            }
            else
            {
                m_DontResetStatusMessage = false;
            }
        }
        /// <summary>
        /// Raises the bar's total by append steps. Each step is later completed by one
        /// IncrementProgressBar call, so the two counts must match.
        /// </summary>
        private void IncreaseProgressCount(int append)
        {
            if (statusBar.InvokeRequired == true)
            {
                statusBar.Invoke(increaseProgressCountDelegate, new object[] { append });
                return;
            }
            statusBar.progressBar.Maximum += append;
        }
        private void IncrementProgressBar()
        {
            if (statusBar.InvokeRequired == true)
            {
                // On a worker thread this marshals to incrementProgressBarDelegate with a step of
                // 1, the same result as the direct call to the int overload below.
                statusBar.Invoke(incrementProgressBarDelegate, new object[] { 1 });
                return;
            }
            IncrementProgressBar(1);
        }
        private void IncrementProgressBar(int progress)
        {
            if (statusBar.InvokeRequired == true)
            {
                statusBar.Invoke(incrementProgressBarDelegate, new object[] { progress });
                return;
            }
            // Value + progress must stay within Minimum..Maximum, because a WinForms ProgressBar
            // throws ArgumentOutOfRangeException for a Value outside that range. This is why every
            // increment must be matched by an earlier IncreaseProgressCount.
            SetProgressBarValue(statusBar.progressBar.Value + progress);
        }
        private void SetProgressBarValue(int progress)
        {
            if (statusBar.InvokeRequired == true)
            {
                statusBar.Invoke(setProgressBarValueDelegate, new object[] { progress });
                return;
            }
            statusBar.progressBar.Value = progress;
        }
        private void SetStatusText(string message)
        {
            if (this.InvokeRequired == true)
            {
                this.Invoke(setStatusTextDelegate, new object[] { message });
                return;
            }
            statusBarPanelMessage.Text = message;
        }
        /// <summary>
        /// Shows or hides the status bar's panel button, whose caption Localization sets to the
        /// cancel string.
        /// </summary>
        private void ShowPanelButton(bool show)
        {
            if (statusBar.InvokeRequired == true)
            {
                statusBar.Invoke(showPanelButtonDelegate, new object[] { show });
                return;
            }
            statusBar.PanelsButtonShow = show;
        }
        #endregion Process bar functions

        /// <summary>
        /// Sets up all form state in one guarded block, then the broadcast socket in a second
        /// block. A failure in the first block is logged and the socket is still attempted.
        /// </summary>
        private void InitializeApp()
		{
			try
			{
                try
                {
                    // A failure to size the browser is ignored so that initialization continues.
                    SetBrowserDimensions((int)EnumBrowserSize.S57);
                }
                catch
                {
                }

                // Helper.Init must run before Localization and any Helper.GetString call below.
                // Application.Exit does not return here, so the rest of this method still runs
                // after a failed Init.
                if (!Helper.Init())
                {
                    Application.Exit();
                }

                // initialize variables
                m_BroadcastSocketReady = false;
                // DisposeApp locks on this object while it clears m_BroadcastSocketReady and
                // closes the socket.
                m_BroadcastSocketReadyLock = new object();

                m_CurrentOfflineCoreModule = new OfflineCoreModule();
                m_CurrentHMISystemModModule = new HMISystemModModule();
                m_TemplateHMISystemModModule = new HMISystemModModule();
                

                Localization();
				m_DontResetStatusMessage = false;
				m_KillOtherClients = Types.QuadState.qsUnknown;
				m_CurrentProject = new CurrentProject();
				m_CurrentProject.ProjectName = String.Empty;
				m_CurrentProject.MachineName = String.Empty;
				m_CurrentProject.ProjectOpen = false;
				// Index -1 together with ProjectOpen false describes the state with no project
				// open.
				m_CurrentProject.Index = -1;
				m_CurrentProject.Local = true;
				m_CurrentProject.Flash = false;
				m_LastRemoteUsername = String.Empty;
				m_LastRemotePassword = String.Empty;
				m_LastUseRemoteStartupUser = false;
                TransferringProject = false;

                m_MapAddressToResponse = new MapAddressToResponse();
                m_MapAddressToResponseLock = new object();

                
                // One sort-direction flag per list column, all starting false. The arrays take
                // their size from the designer's column count, so they must be built after the
                // list views exist.
                m_LocalSortDirection = new Boolean[listViewLocalProjectList.Columns.Count];
                for (int i = 0; i < m_LocalSortDirection.Length; i++)
                    m_LocalSortDirection[i] = false;

                m_RemoteSortDirection = new Boolean[listViewRemoteProjectList.Columns.Count];
                for (int i = 0; i < m_RemoteSortDirection.Length; i++)
                    m_RemoteSortDirection[i] = false;


                // Initializing our template variables
                Random TempDirGenerator = new Random();
                // The random number makes the template folder name vary between runs, for example
                // ".template_12345". DisposeApp deletes this folder recursively on shutdown.
                TEMPLATE_DIR = Path.Combine(Path.GetTempPath(),Path.Combine("Interact Xpress Manager", ".template_" + TempDirGenerator.Next().ToString()));
                TEMPLATE_FIRMWARE_DIR = Path.Combine(TEMPLATE_DIR, "System");

                // Initializing our directory-level variables
                FLASHWORKING_DIR = Path.Combine(Path.GetTempPath(),Path.Combine("Interact Xpress Manager", ".flashworking"));
                // These folders and the machines file sit beside the executable, while the
                // template and flash working folders are under the user's temp path.
                DEFAULT_PROJECT_PATH = Path.Combine(Application.StartupPath, "Projects");
                STORED_MACHINE_FILE = Path.Combine(Application.StartupPath, "Machines.xml");	// added machines file
                PROJECTBACKUP_DIR = Path.Combine(Application.StartupPath, "ProjectBackup");
                VIRTUALSYSTEM_DIR = Path.Combine(Application.StartupPath, @"System Files\Virtual");
                DEPLOYABLESYSTEM_DIR = Path.Combine(Application.StartupPath, @"System Files\Bin");

                // Initializing our classes
                try
                {
                    commServer = new CommServer();
                    // Both steps share one try, so if CommServer construction throws, the window
                    // message is not registered and WndProc compares against the default
                    // xpressCommRequestID.
                    xpressCommRequestID = UnManaged.RegisterWindowMessage("XpressCommRequest");
                }
                catch (Exception exc)
                {
                    Helper.LogException(exc, Define.LOG_LEVEL.CRITICAL, "Unable to initialize Comm Server.");
                }
                
                // CreateSubKey opens the key or creates it under HKEY_LOCAL_MACHINE. This needs
                // write access there; if it throws, the outer catch logs the failure.
                RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager\\System");
                if (key != null)
                {

                    // When no version subkeys exist, a default one is created so that the scan
                    // below always has at least one entry.
                    if (key.GetSubKeyNames().GetLength(0) == 0)
                    {
                        key.CreateSubKey("1.6.3");
                    }
                    // Keeps the greatest version seen. A subkey replaces HIGHEST_FIRMWARE_VERSION
                    // only when Helper.CompareVersions ranks it strictly higher, so the starting
                    // value stays if nothing beats it.
                    foreach (string version in key.GetSubKeyNames())
                    {
                        // carefully perform this comparison
                        if (Helper.CompareVersions(version, HIGHEST_FIRMWARE_VERSION) > 0)
                        {
                            HIGHEST_FIRMWARE_VERSION = version;
                        }
                    }
                    key.Close();
                }
			}
			catch(Exception e)
			{
				Helper.LogException(e, Define.LOG_LEVEL.CRITICAL, "Unable to initialize variables");
			}

            // create, bind, and activate our udp socket
            try
            {
                // Port 0 lets the operating system choose a free local port for the UDP socket.
                m_BroadcastLocalEndPoint = new IPEndPoint(IPAddress.Any, 0);
                // The OFFLINEHOST_BROADCAST setting replaces the broadcast address (a test points it
                // at 127.0.0.1).
                string broadcastAddress = Environment.GetEnvironmentVariable("OFFLINEHOST_BROADCAST");
                m_BroadcastRemoteEndPoint = new IPEndPoint(String.IsNullOrEmpty(broadcastAddress) ? IPAddress.Broadcast : IPAddress.Parse(broadcastAddress), Define.PORT_BROADCAST_CORE);
                m_BroadcastSocket = new Socket(m_BroadcastLocalEndPoint.Address.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                m_BroadcastSocket.Bind(m_BroadcastLocalEndPoint);
                // The Broadcast option must be on before the socket may send to a broadcast
                // address.
                m_BroadcastSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                // Set last, so the flag is true only when every step above has succeeded.
                m_BroadcastSocketReady = true;
            }
            catch(Exception exc)
            {
                Helper.LogException(exc, Define.LOG_LEVEL.CRITICAL, "Unable to initialize broadcast socket");
			}
		}

		private void formMain_Activated(object sender, System.EventArgs e)
		{
            // Activated fires each time the window regains focus. StartupThread sets
            // m_AlreadyActivated on its first run, so later activations return here.
            if (m_AlreadyActivated)
            {
                return;
            }

            LoadWindowState();
            Application.DoEvents();     // wait for window visual state

            CheckWindowsFirewall();

            // If either check fails, that check has already disabled the controls and shown its
            // own page, and the start-up sequence is never run.
            if (!IsFlashPlayerVersionValid()) return;

            if (!IsProxyBypassed()) return;

            UnLockMainMenu(false);
            StartupThreadDelegate startupThreadInvoker = new StartupThreadDelegate(StartupThread);
            IAsyncResult iar = startupThreadInvoker.BeginInvoke(null, null);
            // The UI thread pumps messages while StartupThread runs on a pool thread. Without
            // this, the worker's Invoke calls would wait for a UI thread that is blocked waiting
            // for the worker, and both would hang.
            while (!iar.IsCompleted)
            {
                Thread.Sleep(10);
                Application.DoEvents();
            }
        } // formMain_Activated()
        private void StartupThread()
        {
            try
            {
                // Set at once on the worker so that Activated events raised during the pumping
                // loop above return early.
                m_AlreadyActivated = true;
                using (AtomicAction atomicAction = new AtomicAction())
                {
                    // The AtomicAction is given the enable-controls and progress-reset delegates.
                    // Disposing it at the end of the using block happens before m_Initializing is
                    // cleared and the main menu is unlocked.
                    atomicAction.EnableAllControls = enableAllControlsDelegate;
                    atomicAction.ReinitProgressBar = reinitProgressBarDelegate;
                    atomicAction.Start();
                    // ProgressSteps.ACTIVATE sets the number of steps; five IncrementProgressBar
                    // calls follow here, while LoadWelcomePage adds and completes its own steps.
                    IncreaseProgressCount(ProgressSteps.ACTIVATE);
                    this.Invoke(new MethodInvoker(() => this.Text = "Interact Xpress Manager"));
                    UpdateProjectUI();
                    ShowStartupSplash(Helper.GetString(Define.STRINGID_STATUS_LOADING));

                    SetStatusText(Helper.GetString(Define.STRINGID_CREATINGPROJECTTEMPLATE));
                    CreateProjectTemplate();
                    IncrementProgressBar();

                    SetStatusText(Helper.GetString(Define.STRINGID_LOADINGLOCALPROJECTLIST));
                    LoadLocalProjectList();
                    IncrementProgressBar();

                    SetStatusText(Helper.GetString(Define.STRINGID_LOADINGSTOREDMACHINES));
                    // The list is replaced before LoadStoredMachines fills it, and DisposeApp
                    // later writes it back to STORED_MACHINE_FILE.
                    m_StoredMachines = new ArrayList();
                    LoadStoredMachines();
                    IncrementProgressBar();

                    SetStatusText(Helper.GetString(Define.STRINGID_LOADINGREMOTEPROJECTLIST));
                    LoadRemoteProjectList();
                    IncrementProgressBar();

                    SetStatusText(Helper.GetString(Define.STRINGID_LOADINGWELCOMEPAGE));
                    // The welcome page is served from the template's firmware folder, using the
                    // template system module to read the port.
                    LoadWelcomePage(TEMPLATE_FIRMWARE_DIR, true);
                    IncrementProgressBar();
                }
                m_Initializing = false;
                UnLockMainMenu(true);
            }
            catch (Exception exc)
            {
                // Because failures are caught here, the pumping loop in formMain_Activated ends
                // normally and the window stays open.
                Helper.LogException(exc, Define.LOG_LEVEL.WARNING, "Manager Initialization Failed!");
                // The window may close after a failed start-up.
                m_Initializing = false;
                // On failure any partly opened state is closed.
                CloseProject(CloseProjectPrompt.NONE, false, true);
                return;
            }
        }
        #region Localization
        /// <summary>
        /// Sets every visible caption and tooltip from Helper.GetString. It depends on Helper.Init
        /// having loaded the strings, and InitializeApp calls it only after that.
        /// </summary>
        private void Localization()
        {
            // local buttons
            labelLocalMachine.Text = Helper.GetString(Define.STRINGID_LOCAL);
            toolBarLocalButtonNew.ToolTipText = Helper.GetString(Define.STRINGID_NEW);
            toolBarLocalButtonOpen.ToolTipText = Helper.GetString(Define.STRINGID_OPEN);
            toolBarLocalButtonCopy.ToolTipText = Helper.GetString(Define.STRINGID_COPY);
            toolBarLocalButtonPaste.ToolTipText = Helper.GetString(Define.STRINGID_PASTE);
            toolBarLocalButtonDelete.ToolTipText = Helper.GetString(Define.STRINGID_DELETE);
            toolBarLocalButtonRename.ToolTipText = Helper.GetString(Define.STRINGID_RENAME);
            toolBarLocalButtonModifyVersion.ToolTipText = Helper.GetString(Define.STRINGID_MODIFYVERSION);
            toolBarLocalButtonUpgradeProject.ToolTipText = Helper.GetString(Define.STRINGID_UPGRADEPROJECT);
            toolBarLocalButtonRefresh.ToolTipText = Helper.GetString(Define.STRINGID_REFRESH);
            // local menu items
            menuItemLocalNew.Text = Helper.GetString(Define.STRINGID_NEW);
            menuItemLocalOpen.Text = Helper.GetString(Define.STRINGID_OPEN);
            menuItemLocalCopy.Text = Helper.GetString(Define.STRINGID_COPY);
            menuItemLocalPaste.Text = Helper.GetString(Define.STRINGID_PASTE);
            menuItemLocalDelete.Text = Helper.GetString(Define.STRINGID_DELETE);
            menuItemLocalRename.Text = Helper.GetString(Define.STRINGID_RENAME);
            menuItemLocalVersion.Text = Helper.GetString(Define.STRINGID_MODIFYVERSION);
            menuItemLocalUpgrade.Text = Helper.GetString(Define.STRINGID_UPGRADEPROJECT);
            menuItemLocalRefresh.Text = Helper.GetString(Define.STRINGID_REFRESH);
            // local column headers
            columnHeaderLocalProject.Text = Helper.GetString(Define.STRINGID_PROJECT);
            columnHeaderLocalProjectVersion.Text = Helper.GetString(Define.STRINGID_VERSION);
            columnHeaderLocalModified.Text = Helper.GetString(Define.STRINGID_MODIFIED);
            columnHeaderLocalFirmwareVersion.Text = Helper.GetString(Define.STRINGID_FIRMWARE);

            // remote buttons
            labelRemoteMachine.Text = Helper.GetString(Define.STRINGID_REMOTE);
            toolBarRemoteButtonOpen.ToolTipText = Helper.GetString(Define.STRINGID_OPEN);
            toolBarRemoteButtonAdd.ToolTipText = Helper.GetString(Define.STRINGID_ADDMACHINE);
            toolBarRemoteButtonRemove.ToolTipText = Helper.GetString(Define.STRINGID_REMOVEMACHINE);
            toolBarRemoteButtonUpdateFirmwareFile.ToolTipText = Helper.GetString(Define.STRINGID_UPDATEFIRMWARE);
            toolBarRemoteButtonRefresh.ToolTipText = Helper.GetString(Define.STRINGID_REFRESH);
            // remote menu items
            menuItemRemoteOpen.Text = Helper.GetString(Define.STRINGID_OPEN);
            menuItemRemoteAddMachine.Text = Helper.GetString(Define.STRINGID_ADDMACHINE);
            menuItemRemoteRemoveMachine.Text = Helper.GetString(Define.STRINGID_REMOVEMACHINE);
            menuItemRemoteUpdateFirmwareFile.Text = Helper.GetString(Define.STRINGID_UPDATEFIRMWARE);
            menuItemRemoteUpdateDrivers.Text = Helper.GetString(Define.STRINGID_UPDATEDRIVERS);
            menuItemRemoteRestartMachine.Text = Helper.GetString(Define.STRINGID_RESTARTMACHINE);
            menuItemRemoteRefresh.Text = Helper.GetString(Define.STRINGID_REFRESH);
            // remote column headers
            columnHeaderRemoteMachine.Text = Helper.GetString(Define.STRINGID_MACHINE);
            columnHeaderRemoteProject.Text = Helper.GetString(Define.STRINGID_PROJECT);
            columnHeaderRemoteProjectVersion.Text = Helper.GetString(Define.STRINGID_VERSION);
            columnHeaderRemoteModified.Text = Helper.GetString(Define.STRINGID_MODIFIED);
            columnHeaderRemoteFirmwareVersion.Text = Helper.GetString(Define.STRINGID_FIRMWARE);
            // tooltips
            ToolTip toolTip = new ToolTip();
            toolTip.SetToolTip(buttonSend, Helper.GetString(Define.STRINGID_SEND));
            toolTip.SetToolTip(buttonGet, Helper.GetString(Define.STRINGID_GET));
            // menus
            cmdSettings.Text = Helper.GetString(Define.STRINGID_SETTINGS);
            cmdHelp.Text = Helper.GetString(Define.STRINGID_HELP);
            cmdDisplay.Text = Helper.GetString(Define.STRINGID_DISPLAY);
            cmdClose.Text = Helper.GetString(Define.STRINGID_CLOSE);
            // display;
            mnuDispSmall.Text = Helper.GetString(Define.STRINGID_DISP_SMALL);
            mnuDispMed.Text = Helper.GetString(Define.STRINGID_DISP_MEDIUM);
            mnuDispLarge.Text = Helper.GetString(Define.STRINGID_DISP_LARGE);
            // help
            mnuHelpAbout.Text = Helper.GetString(Define.STRINGID_ABOUT);
            mnuHelpUG.Text = Helper.GetString(Define.STRINGID_HELP_USERGUIDE);
            mnuHelpManager.Text = Helper.GetString(Define.STRINGID_HELP_MANAGER);
            mnuHelpShell.Text = Helper.GetString(Define.STRINGID_HELP_XPRESS);
            mnuHelpCommServer.Text = Helper.GetString(Define.STRINGID_HELP_COMMSERVER);
            mnuHelpTS.Text = Helper.GetString(Define.STRINGID_HELP_TECHSUP);
            // settings
            mnuSettPromptUp.Text = Helper.GetString(Define.STRINGID_PROMPTFORUPGRADE);
            mnuSettLocalProjectPath.Text = Helper.GetString(Define.STRINGID_LOCAL_PROJECT_PATH);
            mnuCloseProj.Text = Helper.GetString(Define.STRINGID_CLOSEPROJECT);
            mnuCloseExit.Text = Helper.GetString(Define.STRINGID_EXITMANAGER);

            folderBrowserDialogLocalProjectPath.Description = Helper.GetString(Define.STRINGID_SELECTPROJECTPATH);
            // status bar Panel Button
            statusBar.PanelsButtonText = Helper.GetString(Define.STRINGID_CANCEL);

            //comm server tab page
            commError.Text = Helper.GetString(Define.STRINGID_COMMSETUPERROR);
            // The comm error text is built from three strings, each after the first added on a new
            // line with "\n".
            commErrorInfo.Text = Helper.GetString(Define.STRINGID_COMMSETUPERRORINFO1);
            commErrorInfo.Text = commErrorInfo.Text + "\n" + Helper.GetString(Define.STRINGID_COMMSETUPERRORINFO2);
            commErrorInfo.Text = commErrorInfo.Text + "\n" + Helper.GetString(Define.STRINGID_COMMSETUPERRORINFO3);
            tbpComm.Text = Helper.GetString(Define.STRINGID_COMM);
        }
        #endregion Localization

        #region Miscellaneous Functions

        #region CheckWindowsFirewall
        /// <summary>
        /// Adds the executable in the startup folder to the firewall's application list and enables
        /// it. Every exception is swallowed, so a missing firewall or missing rights does not stop
        /// start-up.
        /// </summary>
        private void CheckWindowsFirewall()
        {
            try
            {
                WinXPSP2FireWall FireWall = new WinXPSP2FireWall();
                FireWall.Initialize();

                // Add our process to the firewall list
                string ApplicationPath = Application.StartupPath + "\\OfflineHost.exe";
                FireWall.AddApplication(ApplicationPath, "Interact Xpress Manager");
                FireWall.SetAppEnabled(ApplicationPath, true);
            }
            catch
            {
            }
        } // CheckWindowsFirewall()
        #endregion CheckWindowsFirewall

        #region IsFlashPlayerVersionValid
        private bool IsFlashPlayerVersionValid()
        {
            // Loads the splash page with bGetFlashVersion=True and waits for it to load fully,
            // then reads m_bIsValidFlashVer.
            string url = Application.StartupPath + "\\OfflineStartupSplash.html?StatusTextStr=" + "&bGetFlashVersion=True" + "&bShowGetFlashPage=False" + "&bShowGetProxyBypassPage=False";
            Navigate(url, true);

            // On an invalid version, the controls are disabled, the menu is unlocked, and
            // m_Initializing is cleared so the form can still close. The splash page is then
            // reloaded in its mode that shows how to get the player.
            if (!m_bIsValidFlashVer)
            {
                EnableAllControls(false);
                UnLockMainMenu(true);
                m_Initializing = false;
                mnuCloseProj.Visible = false;
                SetStatusText(Helper.GetString(Define.STRINGID_STATUS_FLASHPLAYERNOTINSTALLED));
                url = Application.StartupPath + "\\OfflineStartupSplash.html?StatusTextStr=" + "&bGetFlashVersion=False" + "&bShowGetFlashPage=True" + "&bShowGetProxyBypassPage=False";
                Navigate(url, true);
            }
            return m_bIsValidFlashVer;
        }
        #endregion IsFlashPlayerVersionValid

        #region IsProxyBypassed
        /// <summary>
        /// Returns true when the Internet Settings key is missing, when ProxyEnable is false, or
        /// when ProxyOverride contains "&lt;local&gt;" (for example "*.lan;&lt;local&gt;").
        /// Otherwise it disables the UI, shows the proxy bypass page, and returns false.
        /// </summary>
        private bool IsProxyBypassed()
        {
            bool localProxyBypassed = false;
            string proxyServiceOverride = "";

            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings");
            if (key != null)
            {
                // ProxyEnable is stored as a DWORD, and Convert.ToBoolean maps 0 to false and any
                // other number to true.
                localProxyBypassed = Convert.ToBoolean(key.GetValue("ProxyEnable", false));
                if (localProxyBypassed)
                {
                    proxyServiceOverride = key.GetValue("ProxyOverride", "").ToString();
                    if (proxyServiceOverride.IndexOf("<local>") != -1)
                    {
                        key.Close();                            //Need to explicitly close this key so other programs can get access to it
                        return true;
                    }
                    else
                    {
                        EnableAllControls(false);
                        UnLockMainMenu(true);
                        m_Initializing = false;
                        mnuCloseProj.Visible = false;
                        SetStatusText(Helper.GetString(Define.STRINGID_STATUS_PROXYOVERRIDE));
                        string url = Application.StartupPath + "\\OfflineStartupSplash.html?StatusTextStr=" + "&bGetFlashVersion=False" + "&bShowGetFlashPage=False" + "&bShowGetProxyBypassPage=True";
                        Navigate(url, true);
                        key.Close();
                        return false;
                    }
                }
                key.Close();
            }
            return true;
        }        

        /// <summary>
        /// Opens the key writable and adds "&lt;local&gt;" to ProxyOverride when the proxy is on
        /// and the entry is absent. It returns true whenever the proxy is enabled, and false when
        /// the key is missing or the proxy is off.
        /// </summary>
        private bool SetBypassProxy()
        {
            bool localProxyBypassed = false;
            string proxyServiceOverride = "";

            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", true);
            if (key != null)
            {
                localProxyBypassed = Convert.ToBoolean(key.GetValue("ProxyEnable", false));
                if (localProxyBypassed)
                {
                    proxyServiceOverride = key.GetValue("ProxyOverride", "").ToString();
                    // The separator is added only to a non-empty list. For example, "a.corp"
                    // becomes "a.corp;<local>" and "" becomes "<local>".
                    if (proxyServiceOverride.IndexOf("<local>") == -1)
                    {

                        //Add Local address
                        if (proxyServiceOverride != "")
                            proxyServiceOverride = proxyServiceOverride + ";<local>";
                        else
                            proxyServiceOverride = proxyServiceOverride + "<local>";

                        key.SetValue("ProxyOverride", proxyServiceOverride);
                    }
                    key.Close();                            //Need to explicitly close this key so other programs can get access to it
                    return true;
                }
            }
            return false;
        }
        #endregion IsProxyBypassed

        #region ShowStartupSplash
        private void ShowStartupSplash(string StatusText)
        {
            // Calls from the worker are re-made on the UI thread, because Navigate waits on the
            // browser's ReadyState and runs DoEvents.
            if (this.InvokeRequired)
            {
                Invoke(showStartupSplashDelegate, new object[] { StatusText });
            }
            else
            {
                // StatusText is placed into the query string as it is, without URL encoding.
                string url = Application.StartupPath + "\\OfflineStartupSplash.html?StatusTextStr=" + StatusText + "&bGetFlashVersion=False" + "&bShowGetFlashPage=False" + "&bShowGetProxyBypassPage=False";
                Navigate(url, true);
            }
        }
        #endregion ShowStartupSplash 
        #endregion

        #region Closing and Disposing
        private void formMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing is refused while start-up or a project transfer is in progress.
			if (m_Initializing || TransferringProject)
			{
				e.Cancel = true;
				return;
			}

			// cleanup has to be done before the program exit event so that I's don't conflict on Closing()

			if (!CloseProject(CloseProjectPrompt.NONE, true, false))
			{
				e.Cancel = true;
				return;
			}

            StoreWindowState();

		}
        /// <summary>
        /// Runs the shutdown steps in a fixed order. Each risky step has its own try, so one
        /// failure does not stop the steps after it, apart from the comm server and the template
        /// FreeLibrary.
        /// </summary>
        void DisposeApp()
        {
            try
            {
                // The flag is cleared and the socket closed under the same lock, so code that
                // checks m_BroadcastSocketReady under that lock never sees true for a closed
                // socket.
                lock (m_BroadcastSocketReadyLock)
                {
                    m_BroadcastSocketReady = false;
                    m_BroadcastSocket.Close();
                }
            }
            catch (Exception exc)
            {
                Helper.LogException(exc, Define.LOG_LEVEL.CRITICAL, "Unable to close broadcast socket");
            }

            if (commServer != null)
            {
                HideCommTab();
                commServer.DetachWindow();
                commServer.Close();
            }

            
            // save added machines to file
            XmlTextWriter xmlTextWriter = null;
			try
			{
                // Writes <Machines> with one <Machine Name=".." CorePort=".."/> per stored entry,
                // in list order, to the file next to the executable. UTF-8 is used and the
                // existing file is overwritten.
                xmlTextWriter = new XmlTextWriter(STORED_MACHINE_FILE, System.Text.Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xmlTextWriter.WriteStartDocument(false);
                xmlTextWriter.WriteStartElement("Machines");
				for (int i = 0; i < m_StoredMachines.Count; i++)
				{
                    RemoteMachineInfo machine = (RemoteMachineInfo)m_StoredMachines[i];
                    xmlTextWriter.WriteStartElement("Machine");
                    xmlTextWriter.WriteAttributeString("Name", machine.MachineName);
                    xmlTextWriter.WriteAttributeString("CorePort", machine.CorePort.ToString()); 
                    xmlTextWriter.WriteEndElement();
                    
				}
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.Flush();

			}
			catch(Exception exc)
			{
				Helper.LogException(exc, Define.LOG_LEVEL.CRITICAL, "Unable to save added machines");
			}
			finally
			{
				// The writer is closed in finally so the file handle is released even when writing
				// fails.
				if ( null != xmlTextWriter )
                    xmlTextWriter.Close();
            }
            //Close down asynchronously so OnExit has a chance to get processed 
            ShutdownAsync();

            // The template module is freed only after ShutdownAsync has stopped the web server and
            // core, and before its folder is deleted.
            m_TemplateHMISystemModModule.FreeLibrary();
            try
            {
                if (Directory.Exists(TEMPLATE_DIR))
                {
                        Directory.Delete(TEMPLATE_DIR, true);
                }
            }
            catch (Exception exc)
            {
                Helper.LogException(exc, Define.LOG_LEVEL.WARNING, "Unable to delete " + TEMPLATE_DIR);
            }

            try
            {
                // delete the firmware working directory
                if (Directory.Exists(FLASHWORKING_DIR))
                {
                        Directory.Delete(FLASHWORKING_DIR, true);
                }
            }
            catch (Exception exc)
            {
                Helper.LogException(exc, Define.LOG_LEVEL.WARNING, "Unable to delete " + FLASHWORKING_DIR);
            }
        }// DisposeApp()
        
        /// <summary>
        /// Runs Shutdown on a pool thread and pumps messages until it finishes, so any message or
        /// Invoke the shutdown needs from the UI thread can still be processed.
        /// </summary>
        void ShutdownAsync()
        {
            ShutdownDelegate shutdownInvoker = new ShutdownDelegate(Shutdown);
            IAsyncResult iar = shutdownInvoker.BeginInvoke(null, null);
            while(!iar.IsCompleted)
            {
                Thread.Sleep(10);
                Application.DoEvents();
            }
        }

        void Shutdown()
        {
            try
            {
                // The web server and core are stopped before their modules are freed by
                // FreeLibrary. On an exception, the remaining steps are skipped and the project is
                // closed.
                ShutdownWebServer();
                ShutdownCore();
                m_CurrentOfflineCoreModule.FreeLibrary();
                m_CurrentHMISystemModModule.FreeLibrary();
            }
            catch (Exception exc)
            {
                Helper.LogException(exc, Define.LOG_LEVEL.WARNING, "An error occurred during shutdown.");
                CloseProject(CloseProjectPrompt.NONE, false, true);
            }
        }
        void ShutdownWebServer()
        {
            // m_httpRunning guards the stop, so a second call does nothing.
            if(m_httpRunning)
            {
                OfflineServer.StopWebServer();
                m_httpRunning = false;
            }
        }
        void ShutdownCore()
        {
            if(m_coreRunning)
            {
                // The core is stopped before it is deleted, and the flag is cleared so a repeated
                // ShutdownCore makes no further calls.
                m_CurrentOfflineCoreModule.Call_StopCore();
                m_CurrentOfflineCoreModule.Call_DeleteCore();
                m_coreRunning = false;
            }
        }
        #endregion

        #region welcome page
        private void LoadWelcomePage(string FirmwareDir, bool Template)
        {
            // Adds this method's own steps to the bar's total; the two IncrementProgressBar calls
            // below complete them.
            IncreaseProgressCount(ProgressSteps.LOAD_WELCOME);
            SetStatusText(Helper.GetString(Define.STRINGID_STARTWEBSERVER));
            InitWebServer(FirmwareDir);
            IncrementProgressBar();

            SetStatusText(Helper.GetString(Define.STRINGID_LOADINGWELCOMEPAGE));
            // If the web server failed to start, nothing is loaded, but the second step is still
            // counted so the bar ends full.
            if (m_httpRunning)
            {
                string webPort;
                if (Template)
                {
                    m_TemplateHMISystemModModule.Call_SYV_GetSystemVariable(Types.SystemVariable.SV_PORT_WEB, out webPort);
                }
                else
                {
                    m_CurrentHMISystemModModule.Call_SYV_GetSystemVariable(Types.SystemVariable.SV_PORT_WEB, out webPort);
                }
                String url = "http://localhost:" + webPort + "/Shell.dll" + "?page=offlineWelcome";
                Navigate(url, true);
            }
            IncrementProgressBar();
		}
        #endregion welcome page

        #region buttonClose_Click
        /// <summary>
        /// The third argument here is true, whereas formMain_Closing passes false and the start-up
        /// failure path passes true with a second argument of false.
        /// </summary>
        private void buttonClose_Click(object sender, System.EventArgs e)
        {
            // Closes the current project.
            CloseProject(CloseProjectPrompt.NONE, true, true);
        }
        #endregion buttonClose_Click
    }
}
