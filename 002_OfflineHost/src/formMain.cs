/*
 * Defines the main window as a Windows Forms form that also serves as the MSHTML document host UI
 * handler for its embedded web browser control. Construction runs in a fixed order. First,
 * designer setup builds the controls. Next, the browser loads a blank page so it has a document to
 * attach the handler to. Then OtherInitialize hooks the close guard and binds every delegate field
 * to a method of this form, and finally InitializeApp configures the application. While
 * m_Initializing is true, every attempt to close the window is cancelled, and Dispose runs
 * DisposeApp before releasing designer components and the base form.
 */
namespace OfflineHost {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Threading;
    using System.Net;
    using System.Net.Sockets;
    using System.Management;
    using System.Windows.Forms;
    using AxSHDocVw;
    using ICSharpCode.SharpZipLib.Zip;
    using MsHtmHstInterop;
    using SHDocVw;
    using NJFLib.Controls;

    public partial class formMain : Form, IDocHostUIHandler {
        private const int XPRESS_WPARAM = 8675309;
        System.Windows.Forms.Panel panelWebBrowser;
        GradientPanel panelLocal;
        GradientPanel panelRemote;
        System.Windows.Forms.Panel panelReplication;
        CollapsibleSplitter splitterRemote;
        CollapsibleSplitter splitterReplication;
        GradientPanel panelCurrentProject;
        System.Windows.Forms.Label labelLocalMachine;
        System.Windows.Forms.Label labelRemoteMachine;
        System.Windows.Forms.Panel panelLocalProjectList;
        System.Windows.Forms.Panel panelRemoteProjectList;
        ListViewEx listViewLocalProjectList;
        ListViewEx listViewRemoteProjectList;
        System.Windows.Forms.ColumnHeader columnHeaderLocalProject;
        System.Windows.Forms.ColumnHeader columnHeaderLocalProjectVersion;
        System.Windows.Forms.ColumnHeader columnHeaderLocalModified;
        System.Windows.Forms.ColumnHeader columnHeaderLocalFirmwareVersion;
        System.Windows.Forms.ColumnHeader columnHeaderRemoteMachine;
        System.Windows.Forms.ColumnHeader columnHeaderRemoteProject;
        System.Windows.Forms.ColumnHeader columnHeaderRemoteProjectVersion;
        System.Windows.Forms.ColumnHeader columnHeaderRemoteModified;
        System.Windows.Forms.ColumnHeader columnHeaderRemoteFirmwareVersion;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialogLocalProjectPath;
        private ProgressStatusBarWithButton statusBar;
        private System.Windows.Forms.ToolBar toolBarLocal;
        private System.Windows.Forms.StatusBarPanel statusBarPanelProgress;
        private System.Windows.Forms.StatusBarPanel statusBarPanelMessage;
        private System.Windows.Forms.Label labelProject;
        private System.Windows.Forms.ImageList imageListToolbar;
        private System.Windows.Forms.ImageList imageListTransfer;
        private System.Windows.Forms.ToolBarButton toolBarLocalButtonNew;
        private System.Windows.Forms.ToolBarButton toolBarLocalButtonOpen;
        private System.Windows.Forms.ToolBarButton toolBarLocalButtonSeparator1;
        private System.Windows.Forms.ToolBarButton toolBarLocalButtonCopy;
        private System.Windows.Forms.ToolBarButton toolBarLocalButtonPaste;
        private System.Windows.Forms.ToolBarButton toolBarLocalButtonSeparator2;
        private System.Windows.Forms.ToolBarButton toolBarLocalButtonDelete;
        private System.Windows.Forms.ToolBarButton toolBarLocalButtonRename;
        private System.Windows.Forms.ToolBarButton toolBarLocalButtonModifyVersion;
        private System.Windows.Forms.ToolBarButton toolBarLocalButtonUpgradeProject;
        private System.Windows.Forms.ToolBarButton toolBarLocalButtonSeparator3;
        private System.Windows.Forms.ToolBarButton toolBarLocalButtonRefresh;
        private System.Windows.Forms.ToolBar toolBarRemote;
        private System.Windows.Forms.ToolBarButton toolBarRemoteButtonOpen;
        private System.Windows.Forms.ToolBarButton toolBarRemoteButtonSeparator1;
        private System.Windows.Forms.ToolBarButton toolBarRemoteButtonAdd;
        private System.Windows.Forms.ToolBarButton toolBarRemoteButtonRemove;
        private System.Windows.Forms.ToolBarButton toolBarRemoteButtonSeparator2;
        private System.Windows.Forms.ToolBarButton toolBarRemoteButtonUpdateFirmwareFile;
        private System.Windows.Forms.ToolBarButton toolBarRemoteButtonSeparator3;
        private System.Windows.Forms.ToolBarButton toolBarRemoteButtonUpdateDrivers;
        private System.Windows.Forms.ToolBarButton toolBarRemoteButtonSeparator4;
        private System.Windows.Forms.ToolBarButton toolBarRemoteButtonRestartMachine;
        private System.Windows.Forms.ToolBarButton toolBarRemoteButtonRefresh;
        private BitmapButton buttonGet;
        private BitmapButton buttonSend;
        private System.Windows.Forms.ImageList imageListProjectStatus;
        private System.Windows.Forms.ContextMenu contextMenuLocal;
        private System.Windows.Forms.MenuItem menuItemLocalNew;
        private System.Windows.Forms.MenuItem menuItemLocalOpen;
        private System.Windows.Forms.MenuItem menuItemLocalCopy;
        private System.Windows.Forms.MenuItem menuItemLocalSeparator1;
        private System.Windows.Forms.MenuItem menuItemLocalPaste;
        private System.Windows.Forms.MenuItem menuItemLocalSeparator2;
        private System.Windows.Forms.MenuItem menuItemLocalDelete;
        private System.Windows.Forms.MenuItem menuItemLocalRename;
        private System.Windows.Forms.MenuItem menuItemLocalRefresh;
        private System.Windows.Forms.ContextMenu contextMenuRemote;
        private System.Windows.Forms.MenuItem menuItemRemoteOpen;
        private System.Windows.Forms.MenuItem menuItemRemoteSeparator1;
        private System.Windows.Forms.MenuItem menuItemRemoteSeparator2;
        private System.Windows.Forms.MenuItem menuItemRemoteRefresh;
        private System.Windows.Forms.MenuItem menuItemLocalSeparator3;
        private System.Windows.Forms.MenuItem menuItemRemoteAddMachine;
        private System.Windows.Forms.MenuItem menuItemRemoteRemoveMachine;
        private System.Windows.Forms.MenuItem menuItemLocalVersion;
        private System.Windows.Forms.MenuItem menuItemRemoteUpdateFirmwareFile;
        private System.Windows.Forms.MenuItem menuItemRemoteSeparator3;
        private System.Windows.Forms.MenuItem menuItemRemoteSeparator4;
        private System.Windows.Forms.MenuItem menuItemRemoteUpdateDrivers;
        private System.Windows.Forms.ImageList imageListSmallSize;
        private System.Windows.Forms.ImageList imageListMediumSize;
        private System.Windows.Forms.ImageList imageListLargeSize;
        private System.Windows.Forms.MenuItem menuItemLocalUpgrade;
        private System.Windows.Forms.StatusBarPanel statusBarPanelCancelButton;
        private System.Windows.Forms.MenuItem menuItemRemoteRestartMachine;
        private System.Windows.Forms.TabPage tbpProject;
        private System.Windows.Forms.TabPage tbpComm;
        private AxWebBrowser webBrowser;
        private System.Windows.Forms.Button cmdSettings;
        private System.Windows.Forms.Button cmdDisplay;
        private System.Windows.Forms.Button cmdHelp;
        private System.Windows.Forms.Button cmdClose;
        private ContextMenu ctxMnuClose;
        private MenuItem mnuCloseProj;
        private MenuItem mnuCloseExit;
        private ContextMenu ctxMnuSettings;
        private MenuItem mnuSettPromptUp;
        private MenuItem mnuSettLocalProjectPath;
        private ContextMenu ctxMnuDisplay;
        private ContextMenu ctxMnuHelp;
        private MenuItem mnuHelpAbout;
        private TabControl tabCtlMain;
        private TabControl tabCtlHidden;
        private CommServer commServer;
        private System.Windows.Forms.Label commError;
        private System.Windows.Forms.Label commErrorInfo;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Window message id registered as "XpressCommRequest" in InitializeApp, which WndProc
        /// answers; 0 until then.
        /// </summary>
        private uint xpressCommRequestID = 0;
        private MenuItem mnuHelpManager;
        private MenuItem mnuHelpShell;
        private MenuItem mnuHelpUG;
        private MenuItem mnuHelpCommServer;
        private MenuItem mnuHelpTS;
        private MenuItem mnuDispSmall;
        private MenuItem mnuDispMed;
        private MenuItem mnuDispLarge;
        private MenuItem menuItem1;
        
        /// <summary>
        /// Each delegate field stays null until OtherInitialize binds it to the matching method of
        /// this form; the constructor calls OtherInitialize before InitializeApp, so code reached
        /// from InitializeApp onward finds them set.
        /// </summary>
        private MessageBoxDelegate messageBoxDelegate = null;
        private SetStatusTextDelegate setStatusTextDelegate = null;
        private SetProgressBarValueDelegate setProgressBarValueDelegate = null;
        private IncrementProgressBarDelegate incrementProgressBarDelegate = null;
        private IncreaseProgressCountDelegate increaseProgressCountDelegate = null;
        /// <summary>
        /// Public, like enableAllControlsDelegate and addProjectToLocalListDelegate, so code
        /// outside this class can reach the bound method through the form instance.
        /// </summary>
        public ReinitProgressBarDelegate reinitProgressBarDelegate = null;
        private ShowPanelButtonDelegate showPanelButtonDelegate = null;
        private GetProjectInfoFromLocalDelegate getProjectInfoFromLocalDelegate = null;
        private GetProjectInfoFromRemoteDelegate getProjectInfoFromRemoteDelegate = null;
        private GetProjectInfoFromFlashDelegate getProjectInfoFromFlashDelegate = null;
        private AddRemoteMachineToListDelegate addRemoteMachineToListDelegate = null;
        private GetProjectAlreadyExistsDelegate getProjectAlreadyExistsDelegate = null;
        public EnableAllControlsDelegate enableAllControlsDelegate = null;
        private ShowStartupSplashDelegate showStartupSplashDelegate = null;
        public AddProjectToLocalListDelegate addProjectToLocalListDelegate = null;
        private AddProjectToListFlashDelegate addProjectToListFlashDelegate = null;
        private ShowUpgradeProjectFormDelegate showUpgradeProjectFormDelegate = null;
        private RemoteLoginShowDelegate remoteLoginShowDelegate = null;
        private UpdateProjectInfoFromLocalDelegate updateProjectInfoFromLocalDelegate = null;
        private UpdateProjectInfoFromFlashDelegate updateProjectInfoFromFlashDelegate = null;
        /// <summary>
        /// Starts as an empty string, not null, so string operations on it are valid before a path
        /// is assigned.
        /// </summary>
        string m_ProjectPath = String.Empty;
        bool m_AlreadyActivated = false;
        bool m_coreRunning;
        bool m_httpRunning;
        /// <summary>
        /// Starts true and is set true again in OtherInitialize; while it holds, Form1_Cancel
        /// cancels every close request.
        /// </summary>
        bool m_Initializing = true;
        // Machine broadcast socket & associated
        // data members...
        Socket m_BroadcastSocket;	// ...send/receive broadcasts with this.
        IPEndPoint m_BroadcastRemoteEndPoint;	// ...set to destination of broadcast here.
        IPEndPoint m_BroadcastLocalEndPoint;	// ...set to source address of response here.
        bool m_BroadcastSocketReady = false;	// ...can't send until this goes true.
        object m_BroadcastSocketReadyLock;	// ...synchronization object around above.
        // Discovered machines file information...
        ArrayList m_StoredMachines;	// ...array "file" of MapRemoteToLocal.
        MapAddressToResponse m_MapAddressToResponse;	// ...maps local address to broadcast response.
        object m_MapAddressToResponseLock;	// ...sync object for above.
        bool m_DontResetStatusMessage = false;	// ..for specialized status message responses.
        private string HIGHEST_FIRMWARE_VERSION = "-1";
        /// <summary>
        /// All directory and file path fields below start as empty strings, so reading one before
        /// it is assigned yields an empty string rather than null.
        /// </summary>
        private string TEMPLATE_DIR = string.Empty;
        private string TEMPLATE_FIRMWARE_DIR = string.Empty;
        private string FLASHWORKING_DIR = string.Empty;
        private string PROJECTBACKUP_DIR = string.Empty;
        private string VIRTUALSYSTEM_DIR = string.Empty;
        private string DEPLOYABLESYSTEM_DIR = string.Empty;
        private string DEFAULT_PROJECT_PATH = string.Empty;
        private string STORED_MACHINE_FILE = string.Empty;
        private string m_CopyFilename = string.Empty;
        /// <summary>
        /// ProjectOpen tells whether a project is open; InitializeApp starts it empty.
        /// </summary>
        private CurrentProject m_CurrentProject;	// ...the project that's currently open (local), if any.
        /// <summary>
        /// Remote login values start empty and false, so nothing from a previous login is present
        /// until these are assigned.
        /// </summary>
        private string m_LastRemoteUsername = string.Empty;
        private string m_LastRemotePassword = string.Empty;
        private bool m_LastUseRemoteStartupUser = false;
        private Mutex ProjectMutex;		// ...mutex around all writing to the project
        private bool[] m_LocalSortDirection;	// ...one bool per column, remembers when
        private bool[] m_RemoteSortDirection;	// ...the user first clicks a particular column, and if
        /// <summary>
        /// Starts at qsUnknown rather than at a definite yes or no state.
        /// </summary>
        private Types.QuadState m_KillOtherClients = Types.QuadState.qsUnknown;
        // Browser size variables
        private int m_BrowserWidth;
        private int m_BrowserHeight;
        // FlashPlayer Version variables
        private string m_FlashPlayerVersion = "0";
        private int m_FlashPlayerMinMajorVersion = 7;
        private string m_MovieWidth;
        private string m_MovieHeight;
        // Offline HMI System Module variables
        private OfflineCoreModule m_CurrentOfflineCoreModule = null;
        private HMISystemModModule m_CurrentHMISystemModModule = null;
        // Template HMI System Module variable
        private HMISystemModModule m_TemplateHMISystemModModule = null;
        // Transfer Project variables
        private bool CancelTransfer;
        private bool TransferringProject;
        private string m_WorkingFolder; //The temporary working project - from remote & into remote
        private string m_ProjectVersion; // project version
        /// <summary>
        /// Defaults to false without an initializer, so the flash version counts as not validated
        /// until this is set.
        /// </summary>
        private bool m_bIsValidFlashVer; // Validates flash version
    
        /// <summary>
        /// Steps run in a fixed order: controls exist first, the browser then gets a document for
        /// the UI handler, delegates and the close guard follow, and application setup comes last.
        /// </summary>
        public formMain() {
            InitializeComponent();

            //Initialize browser page
            object Flags = 0;
            object TargetFrameName = string.Empty;
            object PostData = string.Empty;
            object Headers = string.Empty;
            // Loading about:blank gives the control a document object; without a navigation
            // webBrowser.Document would not yet exist for the cast below.
            webBrowser.Navigate("about:blank", ref Flags, ref TargetFrameName, ref PostData, ref Headers);

            // The cast to ICustomDoc goes through COM interface lookup and throws if the document
            // does not support that interface.
            ICustomDoc customDoc = (ICustomDoc)webBrowser.Document;
            // Registers this form as the IDocHostUIHandler for the loaded document, so the MSHTML
            // host callbacks this class implements are routed to it.
            customDoc.SetUIHandler(this);

            // Runs after browser setup and before InitializeApp, so the delegates and the close
            // guard are in place before application configuration begins.
            OtherInitialize();

            // Configure app.
            InitializeApp();
        }

        /// <summary>
        /// Hooks the Closing event and builds every delegate field, each bound to the same-named
        /// method on this form; it invokes none of them.
        /// </summary>
        private void OtherInitialize() {

            // Subscribing here, before InitializeApp runs, means a close requested while start-up
            // is still in progress is cancelled by Form1_Cancel.
            Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Cancel);

            m_Initializing = true;

            // Each delegate wraps an instance method, so invoking it later runs that method
            // against this form object.
            messageBoxDelegate = new MessageBoxDelegate(this.MessageBoxShow);
            setStatusTextDelegate = new SetStatusTextDelegate(this.SetStatusText);
            setProgressBarValueDelegate = new SetProgressBarValueDelegate(this.SetProgressBarValue);
            incrementProgressBarDelegate = new IncrementProgressBarDelegate(this.IncrementProgressBar);
            increaseProgressCountDelegate = new IncreaseProgressCountDelegate(this.IncreaseProgressCount);
            reinitProgressBarDelegate = new ReinitProgressBarDelegate(this.ReinitProgressBar);
            showPanelButtonDelegate = new ShowPanelButtonDelegate(this.ShowPanelButton);
            getProjectInfoFromLocalDelegate = new GetProjectInfoFromLocalDelegate(this.GetProjectInfoFromLocal);
            getProjectInfoFromRemoteDelegate = new GetProjectInfoFromRemoteDelegate(this.GetProjectInfoFromRemote);
            getProjectInfoFromFlashDelegate = new GetProjectInfoFromFlashDelegate(this.GetProjectInfoFromFlash);
            addRemoteMachineToListDelegate = new AddRemoteMachineToListDelegate(this.AddRemoteMachineToList);
            getProjectAlreadyExistsDelegate = new GetProjectAlreadyExistsDelegate(this.GetProjectAlreadyExists);
            enableAllControlsDelegate = new EnableAllControlsDelegate(this.EnableAllControls);
            showStartupSplashDelegate = new ShowStartupSplashDelegate(this.ShowStartupSplash);
            addProjectToLocalListDelegate = new AddProjectToLocalListDelegate(this.AddProjectToLocalList);
            addProjectToListFlashDelegate = new AddProjectToListFlashDelegate(this.AddProjectToListFlash);
            showUpgradeProjectFormDelegate = new ShowUpgradeProjectFormDelegate(this.ShowUpgradeProjectForm);
            remoteLoginShowDelegate = new RemoteLoginShowDelegate(this.RemoteLoginShow);
            updateProjectInfoFromLocalDelegate = new UpdateProjectInfoFromLocalDelegate(this.UpdateProjectInfoFromLocal);
            updateProjectInfoFromFlashDelegate = new UpdateProjectInfoFromFlashDelegate(this.UpdateProjectInfoFromFlash);
        }

        /// <summary>
        /// Cancels the close only while m_Initializing is true; otherwise it leaves e.Cancel as it
        /// arrived, so other Closing handlers can still cancel or allow the close.
        /// </summary>
        protected void Form1_Cancel(object sender, System.ComponentModel.CancelEventArgs e) {

            if (m_Initializing) {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// DisposeApp runs first and on both paths, whether disposing is true or false, so
        /// application teardown happens before components are released; the designer container is
        /// disposed only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing) {

            DisposeApp();

            if (disposing) {
                // components is null when the designer created no container, so the check avoids
                // calling Dispose on a null reference.
                if (components != null) {
                    components.Dispose();
                }
            }

            // Base Form cleanup comes last, after this class's own resources have been released.
            base.Dispose(disposing);
        }
    }
}
