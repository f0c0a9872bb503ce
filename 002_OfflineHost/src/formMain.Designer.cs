using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace OfflineHost
{
	/// <summary>
	/// Summary description for formMain.
	/// </summary>
	public partial class formMain : System.Windows.Forms.Form, MsHtmHstInterop.IDocHostUIHandler
	{
		#region Visual Designer Code


		// NOTE: The following procedure is required by the Windows Form Designer
		// It can be modified using the Windows Form Designer.  
		// Do not modify it using the code editor.
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(formMain));
			this.panelLocal = new GradientPanel();
			this.panelLocalProjectList = new System.Windows.Forms.Panel();
			this.listViewLocalProjectList = new ListViewEx(components);
			this.columnHeaderLocalProject = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderLocalProjectVersion = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderLocalFirmwareVersion = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderLocalModified = new System.Windows.Forms.ColumnHeader();
			this.contextMenuLocal = new System.Windows.Forms.ContextMenu();
			this.menuItemLocalNew = new System.Windows.Forms.MenuItem();
			this.menuItemLocalOpen = new System.Windows.Forms.MenuItem();
			this.menuItemLocalSeparator1 = new System.Windows.Forms.MenuItem();
			this.menuItemLocalCopy = new System.Windows.Forms.MenuItem();
			this.menuItemLocalPaste = new System.Windows.Forms.MenuItem();
			this.menuItemLocalSeparator2 = new System.Windows.Forms.MenuItem();
			this.menuItemLocalDelete = new System.Windows.Forms.MenuItem();
			this.menuItemLocalRename = new System.Windows.Forms.MenuItem();
			this.menuItemLocalVersion = new System.Windows.Forms.MenuItem();
			this.menuItemLocalUpgrade = new System.Windows.Forms.MenuItem();
			this.menuItemLocalSeparator3 = new System.Windows.Forms.MenuItem();
			this.menuItemLocalRefresh = new System.Windows.Forms.MenuItem();
			this.imageListProjectStatus = new System.Windows.Forms.ImageList(components);
			this.toolBarLocal = new System.Windows.Forms.ToolBar();
			this.toolBarLocalButtonNew = new System.Windows.Forms.ToolBarButton();
			this.toolBarLocalButtonOpen = new System.Windows.Forms.ToolBarButton();
			this.toolBarLocalButtonSeparator1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarLocalButtonCopy = new System.Windows.Forms.ToolBarButton();
			this.toolBarLocalButtonPaste = new System.Windows.Forms.ToolBarButton();
			this.toolBarLocalButtonSeparator2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarLocalButtonDelete = new System.Windows.Forms.ToolBarButton();
			this.toolBarLocalButtonRename = new System.Windows.Forms.ToolBarButton();
			this.toolBarLocalButtonModifyVersion = new System.Windows.Forms.ToolBarButton();
			this.toolBarLocalButtonUpgradeProject = new System.Windows.Forms.ToolBarButton();
			this.toolBarLocalButtonSeparator3 = new System.Windows.Forms.ToolBarButton();
			this.toolBarLocalButtonRefresh = new System.Windows.Forms.ToolBarButton();
			this.imageListToolbar = new System.Windows.Forms.ImageList(components);
			this.labelLocalMachine = new System.Windows.Forms.Label();
			this.panelRemote = new GradientPanel();
			this.buttonGet = new BitmapButton();
			this.imageListTransfer = new System.Windows.Forms.ImageList(components);
			this.buttonSend = new BitmapButton();
			this.panelRemoteProjectList = new System.Windows.Forms.Panel();
			this.listViewRemoteProjectList = new ListViewEx(components);
			this.columnHeaderRemoteMachine = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderRemoteProject = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderRemoteProjectVersion = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderRemoteFirmwareVersion = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderRemoteModified = new System.Windows.Forms.ColumnHeader();
			this.contextMenuRemote = new System.Windows.Forms.ContextMenu();
			this.menuItemRemoteOpen = new System.Windows.Forms.MenuItem();
			this.menuItemRemoteSeparator1 = new System.Windows.Forms.MenuItem();
			this.menuItemRemoteAddMachine = new System.Windows.Forms.MenuItem();
			this.menuItemRemoteRemoveMachine = new System.Windows.Forms.MenuItem();
			this.menuItemRemoteSeparator2 = new System.Windows.Forms.MenuItem();
			this.menuItemRemoteUpdateFirmwareFile = new System.Windows.Forms.MenuItem();
			this.menuItemRemoteRestartMachine = new System.Windows.Forms.MenuItem();
			this.menuItemRemoteSeparator3 = new System.Windows.Forms.MenuItem();
			this.menuItemRemoteUpdateDrivers = new System.Windows.Forms.MenuItem();
			this.menuItemRemoteSeparator4 = new System.Windows.Forms.MenuItem();
			this.menuItemRemoteRefresh = new System.Windows.Forms.MenuItem();
			this.toolBarRemote = new System.Windows.Forms.ToolBar();
			this.toolBarRemoteButtonOpen = new System.Windows.Forms.ToolBarButton();
			this.toolBarRemoteButtonSeparator1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarRemoteButtonAdd = new System.Windows.Forms.ToolBarButton();
			this.toolBarRemoteButtonRemove = new System.Windows.Forms.ToolBarButton();
			this.toolBarRemoteButtonSeparator2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarRemoteButtonRestartMachine = new System.Windows.Forms.ToolBarButton();
			this.toolBarRemoteButtonUpdateFirmwareFile = new System.Windows.Forms.ToolBarButton();
			this.toolBarRemoteButtonSeparator3 = new System.Windows.Forms.ToolBarButton();
			this.toolBarRemoteButtonUpdateDrivers = new System.Windows.Forms.ToolBarButton();
			this.toolBarRemoteButtonSeparator4 = new System.Windows.Forms.ToolBarButton();
			this.toolBarRemoteButtonRefresh = new System.Windows.Forms.ToolBarButton();
			this.labelRemoteMachine = new System.Windows.Forms.Label();
			this.panelReplication = new System.Windows.Forms.Panel();
			this.splitterRemote = new NJFLib.Controls.CollapsibleSplitter();
			this.splitterReplication = new NJFLib.Controls.CollapsibleSplitter();
			this.panelCurrentProject = new GradientPanel();
			this.cmdClose = new System.Windows.Forms.Button();
			this.cmdHelp = new System.Windows.Forms.Button();
			this.cmdDisplay = new System.Windows.Forms.Button();
			this.cmdSettings = new System.Windows.Forms.Button();
			this.labelProject = new System.Windows.Forms.Label();
			this.imageListLargeSize = new System.Windows.Forms.ImageList(components);
			this.imageListMediumSize = new System.Windows.Forms.ImageList(components);
			this.imageListSmallSize = new System.Windows.Forms.ImageList(components);
			this.folderBrowserDialogLocalProjectPath = new System.Windows.Forms.FolderBrowserDialog();
			this.statusBar = new ProgressStatusBarWithButton();
			this.statusBarPanelMessage = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelProgress = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelCancelButton = new System.Windows.Forms.StatusBarPanel();
			this.panelWebBrowser = new System.Windows.Forms.Panel();
			this.tabCtlMain = new System.Windows.Forms.TabControl();
			this.tbpProject = new System.Windows.Forms.TabPage();
			this.webBrowser = new AxSHDocVw.AxWebBrowser();
			this.tabCtlHidden = new System.Windows.Forms.TabControl();
			this.tbpComm = new System.Windows.Forms.TabPage();
			this.commError = new System.Windows.Forms.Label();
			this.commErrorInfo = new System.Windows.Forms.Label();
			this.ctxMnuClose = new System.Windows.Forms.ContextMenu();
			this.mnuCloseProj = new System.Windows.Forms.MenuItem();
			this.mnuCloseExit = new System.Windows.Forms.MenuItem();
			this.ctxMnuSettings = new System.Windows.Forms.ContextMenu();
			this.mnuSettPromptUp = new System.Windows.Forms.MenuItem();
			this.mnuSettLocalProjectPath = new System.Windows.Forms.MenuItem();
			this.ctxMnuDisplay = new System.Windows.Forms.ContextMenu();
			this.mnuDispSmall = new System.Windows.Forms.MenuItem();
			this.mnuDispMed = new System.Windows.Forms.MenuItem();
			this.mnuDispLarge = new System.Windows.Forms.MenuItem();
			this.ctxMnuHelp = new System.Windows.Forms.ContextMenu();
			this.mnuHelpUG = new System.Windows.Forms.MenuItem();
			this.mnuHelpManager = new System.Windows.Forms.MenuItem();
			this.mnuHelpShell = new System.Windows.Forms.MenuItem();
			this.mnuHelpCommServer = new System.Windows.Forms.MenuItem();
			this.mnuHelpTS = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuHelpAbout = new System.Windows.Forms.MenuItem();
			this.panelLocal.SuspendLayout();
			this.panelLocalProjectList.SuspendLayout();
			this.panelRemote.SuspendLayout();
			this.panelRemoteProjectList.SuspendLayout();
			this.panelReplication.SuspendLayout();
			this.panelCurrentProject.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMessage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelProgress)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelCancelButton)).BeginInit();
			this.panelWebBrowser.SuspendLayout();
			this.tabCtlMain.SuspendLayout();
			this.tbpProject.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.webBrowser)).BeginInit();
			this.tabCtlHidden.SuspendLayout();
			this.tbpComm.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelLocal
			// 
			this.panelLocal.AutoScroll = true;
			this.panelLocal.BackColor = System.Drawing.Color.Gray;
			this.panelLocal.Controls.Add(this.panelLocalProjectList);
			this.panelLocal.Controls.Add(this.labelLocalMachine);
			this.panelLocal.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelLocal.DockPadding.Bottom = 10;
			this.panelLocal.DockPadding.Left = 10;
			this.panelLocal.DockPadding.Right = 10;
			this.panelLocal.DockPadding.Top = 40;
			this.panelLocal.GradientStartColor = System.Drawing.Color.DarkGray;
			this.panelLocal.LinearGradientMode = OfflineHost.LinearGradientMode.Vertical;
			this.panelLocal.Location = new System.Drawing.Point(0, 0);
			this.panelLocal.Name = "panelLocal";
			this.panelLocal.Size = new System.Drawing.Size(418, 300);
			this.panelLocal.TabIndex = 0;
			// 
			// panelLocalProjectList
			// 
			this.panelLocalProjectList.Controls.Add(this.listViewLocalProjectList);
			this.panelLocalProjectList.Controls.Add(this.toolBarLocal);
			this.panelLocalProjectList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelLocalProjectList.Location = new System.Drawing.Point(10, 40);
			this.panelLocalProjectList.Name = "panelLocalProjectList";
			this.panelLocalProjectList.Size = new System.Drawing.Size(398, 250);
			this.panelLocalProjectList.TabIndex = 3;
			// 
			// listViewLocalProjectList
			// 
			this.listViewLocalProjectList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																										this.columnHeaderLocalProject,
																										this.columnHeaderLocalProjectVersion,
																										this.columnHeaderLocalModified,
																										this.columnHeaderLocalFirmwareVersion});
			this.listViewLocalProjectList.ContextMenu = this.contextMenuLocal;
			this.listViewLocalProjectList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewLocalProjectList.FullRowSelect = true;
			this.listViewLocalProjectList.HideSelection = false;
			this.listViewLocalProjectList.LabelEdit = true;
			this.listViewLocalProjectList.Location = new System.Drawing.Point(0, 27);
			this.listViewLocalProjectList.MultiSelect = false;
			this.listViewLocalProjectList.Name = "listViewLocalProjectList";
			this.listViewLocalProjectList.Size = new System.Drawing.Size(398, 223);
			this.listViewLocalProjectList.SmallImageList = this.imageListProjectStatus;
			this.listViewLocalProjectList.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listViewLocalProjectList.TabIndex = 1;
			this.listViewLocalProjectList.View = System.Windows.Forms.View.Details;
			this.listViewLocalProjectList.BeforeLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listViewLocalProjectList_BeforeLabelEdit);
			this.listViewLocalProjectList.DoubleClick += new System.EventHandler(this.listViewLocalProjectList_DoubleClick);
			this.listViewLocalProjectList.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listViewLocalProjectList_AfterLabelEdit);
			this.listViewLocalProjectList.SelectedIndexChanged += new System.EventHandler(this.listViewLocalProjectList_SelectedIndexChanged);
			this.listViewLocalProjectList.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewLocalProjectList_ColumnClick);
			this.listViewLocalProjectList.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listViewLocalProjectList_KeyUp);
			// 
			// columnHeaderLocalProject
			// 
			this.columnHeaderLocalProject.Text = "Project";
			this.columnHeaderLocalProject.Width = 250;
			// 
			// columnHeaderLocalProjectVersion
			// 
			this.columnHeaderLocalProjectVersion.Text = "Version";
			// 
			// columnHeaderLocalModified
			// 
			this.columnHeaderLocalModified.Text = "Modified";
			this.columnHeaderLocalModified.Width = 100;
			// 
			// columnHeaderLocalFirmwareVersion
			// 
			this.columnHeaderLocalFirmwareVersion.Text = "Firmware";
			// 
			// contextMenuLocal
			// 
			this.contextMenuLocal.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.menuItemLocalNew,
																							this.menuItemLocalOpen,
																							this.menuItemLocalSeparator1,
																							this.menuItemLocalCopy,
																							this.menuItemLocalPaste,
																							this.menuItemLocalSeparator2,
																							this.menuItemLocalDelete,
																							this.menuItemLocalRename,
																							this.menuItemLocalVersion,
																							this.menuItemLocalUpgrade,
																							this.menuItemLocalSeparator3,
																							this.menuItemLocalRefresh});
			this.contextMenuLocal.Popup += new System.EventHandler(this.contextMenuLocal_Popup);
			// 
			// menuItemLocalNew
			// 
			this.menuItemLocalNew.Index = 0;
			this.menuItemLocalNew.Text = "New";
			this.menuItemLocalNew.Click += new System.EventHandler(this.menuItemLocalNew_Click);
			// 
			// menuItemLocalOpen
			// 
			this.menuItemLocalOpen.Index = 1;
			this.menuItemLocalOpen.Text = "Open";
			this.menuItemLocalOpen.Click += new System.EventHandler(this.menuItemLocalOpen_Click);
			// 
			// menuItemLocalSeparator1
			// 
			this.menuItemLocalSeparator1.Index = 2;
			this.menuItemLocalSeparator1.Text = "-";
			// 
			// menuItemLocalCopy
			// 
			this.menuItemLocalCopy.Index = 3;
			this.menuItemLocalCopy.Text = "Copy";
			this.menuItemLocalCopy.Click += new System.EventHandler(this.menuItemLocalCopy_Click);
			// 
			// menuItemLocalPaste
			// 
			this.menuItemLocalPaste.Index = 4;
			this.menuItemLocalPaste.Text = "Paste";
			this.menuItemLocalPaste.Click += new System.EventHandler(this.menuItemLocalPaste_Click);
			// 
			// menuItemLocalSeparator2
			// 
			this.menuItemLocalSeparator2.Index = 5;
			this.menuItemLocalSeparator2.Text = "-";
			// 
			// menuItemLocalDelete
			// 
			this.menuItemLocalDelete.Index = 6;
			this.menuItemLocalDelete.Text = "Delete";
			this.menuItemLocalDelete.Click += new System.EventHandler(this.menuItemLocalDelete_Click);
			// 
			// menuItemLocalRename
			// 
			this.menuItemLocalRename.Index = 7;
			this.menuItemLocalRename.Text = "Rename";
			this.menuItemLocalRename.Click += new System.EventHandler(this.menuItemLocalRename_Click);
			// 
			// menuItemLocalVersion
			// 
			this.menuItemLocalVersion.Index = 8;
			this.menuItemLocalVersion.Text = "Modify Version";
			this.menuItemLocalVersion.Click += new System.EventHandler(this.menuItemLocalVersion_Click);
			// 
			// menuItemLocalUpgrade
			// 
			this.menuItemLocalUpgrade.Index = 9;
			this.menuItemLocalUpgrade.Text = "Upgrade Project";
			this.menuItemLocalUpgrade.Click += new System.EventHandler(this.menuItemLocalUpgrade_Click);
			// 
			// menuItemLocalSeparator3
			// 
			this.menuItemLocalSeparator3.Index = 10;
			this.menuItemLocalSeparator3.Text = "-";
			// 
			// menuItemLocalRefresh
			// 
			this.menuItemLocalRefresh.Index = 11;
			this.menuItemLocalRefresh.Text = "Refresh";
			this.menuItemLocalRefresh.Click += new System.EventHandler(this.menuItemLocalRefresh_Click);
			// 
			// imageListProjectStatus
			// 
			this.imageListProjectStatus.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageListProjectStatus.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListProjectStatus.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListProjectStatus.ImageStream")));
			this.imageListProjectStatus.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// toolBarLocal
			// 
			this.toolBarLocal.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBarLocal.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.toolBarLocal.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																							this.toolBarLocalButtonNew,
																							this.toolBarLocalButtonOpen,
																							this.toolBarLocalButtonSeparator1,
																							this.toolBarLocalButtonCopy,
																							this.toolBarLocalButtonPaste,
																							this.toolBarLocalButtonSeparator2,
																							this.toolBarLocalButtonDelete,
																							this.toolBarLocalButtonRename,
																							this.toolBarLocalButtonModifyVersion,
																							this.toolBarLocalButtonUpgradeProject,
																							this.toolBarLocalButtonSeparator3,
																							this.toolBarLocalButtonRefresh});
			this.toolBarLocal.Divider = false;
			this.toolBarLocal.DropDownArrows = true;
			this.toolBarLocal.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.toolBarLocal.ImageList = this.imageListToolbar;
			this.toolBarLocal.Location = new System.Drawing.Point(0, 0);
			this.toolBarLocal.Name = "toolBarLocal";
			this.toolBarLocal.ShowToolTips = true;
			this.toolBarLocal.Size = new System.Drawing.Size(398, 27);
			this.toolBarLocal.TabIndex = 0;
			this.toolBarLocal.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.toolBarLocal.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarLocal_ButtonClick);
			// 
			// toolBarLocalButtonNew
			// 
			this.toolBarLocalButtonNew.ImageIndex = 0;
			this.toolBarLocalButtonNew.ToolTipText = "New";
			// 
			// toolBarLocalButtonOpen
			// 
			this.toolBarLocalButtonOpen.ImageIndex = 1;
			this.toolBarLocalButtonOpen.ToolTipText = "Open";
			// 
			// toolBarLocalButtonSeparator1
			// 
			this.toolBarLocalButtonSeparator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarLocalButtonCopy
			// 
			this.toolBarLocalButtonCopy.ImageIndex = 2;
			this.toolBarLocalButtonCopy.ToolTipText = "Copy";
			// 
			// toolBarLocalButtonPaste
			// 
			this.toolBarLocalButtonPaste.ImageIndex = 3;
			this.toolBarLocalButtonPaste.ToolTipText = "Paste";
			// 
			// toolBarLocalButtonSeparator2
			// 
			this.toolBarLocalButtonSeparator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarLocalButtonDelete
			// 
			this.toolBarLocalButtonDelete.ImageIndex = 4;
			this.toolBarLocalButtonDelete.ToolTipText = "Delete";
			// 
			// toolBarLocalButtonRename
			// 
			this.toolBarLocalButtonRename.ImageIndex = 12;
			this.toolBarLocalButtonRename.ToolTipText = "Rename";
			// 
			// toolBarLocalButtonModifyVersion
			// 
			this.toolBarLocalButtonModifyVersion.ImageIndex = 13;
			this.toolBarLocalButtonModifyVersion.ToolTipText = "ModifyVersion";
			// 
			// toolBarLocalButtonUpgradeProject
			// 
			this.toolBarLocalButtonUpgradeProject.ImageIndex = 14;
			this.toolBarLocalButtonUpgradeProject.ToolTipText = "Upgrade Project";
			// 
			// toolBarLocalButtonSeparator3
			// 
			this.toolBarLocalButtonSeparator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarLocalButtonRefresh
			// 
			this.toolBarLocalButtonRefresh.ImageIndex = 5;
			this.toolBarLocalButtonRefresh.ToolTipText = "Refresh";
			// 
			// imageListToolbar
			// 
			this.imageListToolbar.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageListToolbar.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolbar.ImageStream")));
			this.imageListToolbar.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// labelLocalMachine
			// 
			this.labelLocalMachine.AutoSize = true;
			this.labelLocalMachine.BackColor = System.Drawing.Color.Transparent;
			this.labelLocalMachine.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelLocalMachine.Location = new System.Drawing.Point(10, 8);
			this.labelLocalMachine.Name = "labelLocalMachine";
			this.labelLocalMachine.Size = new System.Drawing.Size(143, 27);
			this.labelLocalMachine.TabIndex = 0;
			this.labelLocalMachine.Text = "Local Projects";
			// 
			// panelRemote
			// 
			this.panelRemote.BackColor = System.Drawing.Color.Gray;
			this.panelRemote.Controls.Add(this.buttonGet);
			this.panelRemote.Controls.Add(this.buttonSend);
			this.panelRemote.Controls.Add(this.panelRemoteProjectList);
			this.panelRemote.Controls.Add(this.labelRemoteMachine);
			this.panelRemote.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelRemote.DockPadding.Bottom = 10;
			this.panelRemote.DockPadding.Left = 70;
			this.panelRemote.DockPadding.Right = 10;
			this.panelRemote.DockPadding.Top = 40;
			this.panelRemote.GradientStartColor = System.Drawing.Color.DarkGray;
			this.panelRemote.LinearGradientMode = OfflineHost.LinearGradientMode.Vertical;
			this.panelRemote.Location = new System.Drawing.Point(426, 0);
			this.panelRemote.Name = "panelRemote";
			this.panelRemote.Size = new System.Drawing.Size(416, 300);
			this.panelRemote.TabIndex = 2;
			// 
			// buttonGet
			// 
			this.buttonGet.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.buttonGet.BorderColor = System.Drawing.Color.DarkBlue;
			this.buttonGet.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonGet.FocusRectangleEnabled = true;
			this.buttonGet.ForeColor = System.Drawing.Color.Gainsboro;
			this.buttonGet.Image = ((System.Drawing.Image)(resources.GetObject("buttonGet.Image")));
			this.buttonGet.ImageBorderColor = System.Drawing.Color.Chocolate;
			this.buttonGet.ImageBorderEnabled = false;
			this.buttonGet.ImageDropShadow = false;
			this.buttonGet.ImageFocused = null;
			this.buttonGet.ImageInactive = ((System.Drawing.Image)(resources.GetObject("buttonGet.ImageInactive")));
			this.buttonGet.ImageIndex = 1;
			this.buttonGet.ImageList = this.imageListTransfer;
			this.buttonGet.ImageMouseOver = null;
			this.buttonGet.ImageNormal = ((System.Drawing.Image)(resources.GetObject("buttonGet.ImageNormal")));
			this.buttonGet.ImagePressed = ((System.Drawing.Image)(resources.GetObject("buttonGet.ImagePressed")));
			this.buttonGet.InnerBorderColor = System.Drawing.Color.LightGray;
			this.buttonGet.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
			this.buttonGet.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
			this.buttonGet.Location = new System.Drawing.Point(8, 200);
			this.buttonGet.Name = "buttonGet";
			this.buttonGet.OffsetPressedContent = true;
			this.buttonGet.Padding = 5;
			this.buttonGet.Size = new System.Drawing.Size(56, 40);
			this.buttonGet.StretchImage = false;
			this.buttonGet.TabIndex = 2;
			this.buttonGet.TextDropShadow = true;
			this.buttonGet.Click += new System.EventHandler(this.buttonGet_Click);
			// 
			// imageListTransfer
			// 
			this.imageListTransfer.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageListTransfer.ImageSize = new System.Drawing.Size(48, 35);
			this.imageListTransfer.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTransfer.ImageStream")));
			this.imageListTransfer.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// buttonSend
			// 
			this.buttonSend.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.buttonSend.BorderColor = System.Drawing.Color.DarkBlue;
			this.buttonSend.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonSend.FocusRectangleEnabled = true;
			this.buttonSend.ForeColor = System.Drawing.Color.Gainsboro;
			this.buttonSend.Image = ((System.Drawing.Image)(resources.GetObject("buttonSend.Image")));
			this.buttonSend.ImageBorderColor = System.Drawing.Color.Chocolate;
			this.buttonSend.ImageBorderEnabled = false;
			this.buttonSend.ImageDropShadow = false;
			this.buttonSend.ImageFocused = null;
			this.buttonSend.ImageInactive = ((System.Drawing.Image)(resources.GetObject("buttonSend.ImageInactive")));
			this.buttonSend.ImageIndex = 0;
			this.buttonSend.ImageList = this.imageListTransfer;
			this.buttonSend.ImageMouseOver = null;
			this.buttonSend.ImageNormal = ((System.Drawing.Image)(resources.GetObject("buttonSend.ImageNormal")));
			this.buttonSend.ImagePressed = ((System.Drawing.Image)(resources.GetObject("buttonSend.ImagePressed")));
			this.buttonSend.InnerBorderColor = System.Drawing.Color.LightGray;
			this.buttonSend.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
			this.buttonSend.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
			this.buttonSend.Location = new System.Drawing.Point(8, 120);
			this.buttonSend.Name = "buttonSend";
			this.buttonSend.OffsetPressedContent = true;
			this.buttonSend.Padding = 0;
			this.buttonSend.Size = new System.Drawing.Size(56, 40);
			this.buttonSend.StretchImage = false;
			this.buttonSend.TabIndex = 1;
			this.buttonSend.TextDropShadow = true;
			this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
			// 
			// panelRemoteProjectList
			// 
			this.panelRemoteProjectList.Controls.Add(this.listViewRemoteProjectList);
			this.panelRemoteProjectList.Controls.Add(this.toolBarRemote);
			this.panelRemoteProjectList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelRemoteProjectList.Location = new System.Drawing.Point(70, 40);
			this.panelRemoteProjectList.Name = "panelRemoteProjectList";
			this.panelRemoteProjectList.Size = new System.Drawing.Size(336, 250);
			this.panelRemoteProjectList.TabIndex = 1;
			// 
			// listViewRemoteProjectList
			// 
			this.listViewRemoteProjectList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																										 this.columnHeaderRemoteMachine,
																										 this.columnHeaderRemoteProject,
																										 this.columnHeaderRemoteProjectVersion,
																										 this.columnHeaderRemoteModified,
																										 this.columnHeaderRemoteFirmwareVersion});
			this.listViewRemoteProjectList.ContextMenu = this.contextMenuRemote;
			this.listViewRemoteProjectList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewRemoteProjectList.FullRowSelect = true;
			this.listViewRemoteProjectList.HideSelection = false;
			this.listViewRemoteProjectList.Location = new System.Drawing.Point(0, 27);
			this.listViewRemoteProjectList.MultiSelect = false;
			this.listViewRemoteProjectList.Name = "listViewRemoteProjectList";
			this.listViewRemoteProjectList.Size = new System.Drawing.Size(336, 223);
			this.listViewRemoteProjectList.SmallImageList = this.imageListProjectStatus;
			this.listViewRemoteProjectList.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listViewRemoteProjectList.TabIndex = 1;
			this.listViewRemoteProjectList.View = System.Windows.Forms.View.Details;
			this.listViewRemoteProjectList.DoubleClick += new System.EventHandler(this.listViewRemoteProjectList_DoubleClick);
			this.listViewRemoteProjectList.SelectedIndexChanged += new System.EventHandler(this.listViewRemoteProjectList_SelectedIndexChanged);
			this.listViewRemoteProjectList.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewRemoteProjectList_ColumnClick);
			// 
			// columnHeaderRemoteMachine
			// 
			this.columnHeaderRemoteMachine.Text = "Machine";
			this.columnHeaderRemoteMachine.Width = 120;
			// 
			// columnHeaderRemoteProject
			// 
			this.columnHeaderRemoteProject.Text = "Project";
			this.columnHeaderRemoteProject.Width = 200;
			// 
			// columnHeaderRemoteProjectVersion
			// 
			this.columnHeaderRemoteProjectVersion.Text = "Version";
			// 
			// columnHeaderRemoteModified
			// 
			this.columnHeaderRemoteModified.Text = "Modified";
			this.columnHeaderRemoteModified.Width = 100;
			// 
			// columnHeaderRemoteFirmwareVersion
			// 
			this.columnHeaderRemoteFirmwareVersion.Text = "Firmware Version";
			// 
			// contextMenuRemote
			// 
			this.contextMenuRemote.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.menuItemRemoteOpen,
																							 this.menuItemRemoteSeparator1,
																							 this.menuItemRemoteAddMachine,
																							 this.menuItemRemoteRemoveMachine,
																							 this.menuItemRemoteSeparator2,
																							 this.menuItemRemoteUpdateFirmwareFile,
																							 this.menuItemRemoteRestartMachine,
																							 this.menuItemRemoteSeparator3,
																							 this.menuItemRemoteUpdateDrivers,
																							 this.menuItemRemoteSeparator4,
																							 this.menuItemRemoteRefresh});
			this.contextMenuRemote.Popup += new System.EventHandler(this.contextMenuRemote_Popup);
			// 
			// menuItemRemoteOpen
			// 
			this.menuItemRemoteOpen.Index = 0;
			this.menuItemRemoteOpen.Text = "Open";
			this.menuItemRemoteOpen.Click += new System.EventHandler(this.menuItemRemoteOpen_Click);
			// 
			// menuItemRemoteSeparator1
			// 
			this.menuItemRemoteSeparator1.Index = 1;
			this.menuItemRemoteSeparator1.Text = "-";
			// 
			// menuItemRemoteAddMachine
			// 
			this.menuItemRemoteAddMachine.Index = 2;
			this.menuItemRemoteAddMachine.Text = "Add Machine";
			this.menuItemRemoteAddMachine.Click += new System.EventHandler(this.menuItemRemoteAddMachine_Click);
			// 
			// menuItemRemoteRemoveMachine
			// 
			this.menuItemRemoteRemoveMachine.Index = 3;
			this.menuItemRemoteRemoveMachine.Text = "Remove Machine";
			this.menuItemRemoteRemoveMachine.Click += new System.EventHandler(this.menuItemRemoteRemoveMachine_Click);
			// 
			// menuItemRemoteSeparator2
			// 
			this.menuItemRemoteSeparator2.Index = 4;
			this.menuItemRemoteSeparator2.Text = "-";
			// 
			// menuItemRemoteUpdateFirmwareFile
			// 
			this.menuItemRemoteUpdateFirmwareFile.Index = 5;
			this.menuItemRemoteUpdateFirmwareFile.Text = "Update PowerStation Firmware...";
			this.menuItemRemoteUpdateFirmwareFile.Click += new System.EventHandler(this.menuItemRemoteUpdateFirmwareFile_Click);
			// 
			// menuItemRemoteRestartMachine
			// 
			this.menuItemRemoteRestartMachine.Index = 6;
			this.menuItemRemoteRestartMachine.Text = "Restart Machine";
			this.menuItemRemoteRestartMachine.Click += new System.EventHandler(this.menuItemRemoteRestartMachine_Click);
			// 
			// menuItemRemoteSeparator3
			// 
			this.menuItemRemoteSeparator3.Index = 7;
			this.menuItemRemoteSeparator3.Text = "-";
			// 
			// menuItemRemoteUpdateDrivers
			// 
			this.menuItemRemoteUpdateDrivers.Index = 8;
			this.menuItemRemoteUpdateDrivers.Text = "Update Drivers...";
			this.menuItemRemoteUpdateDrivers.Click += new System.EventHandler(this.menuItemRemoteUpdateDrivers_Click);
			// 
			// menuItemRemoteSeparator4
			// 
			this.menuItemRemoteSeparator4.Index = 9;
			this.menuItemRemoteSeparator4.Text = "-";
			// 
			// menuItemRemoteRefresh
			// 
			this.menuItemRemoteRefresh.Index = 10;
			this.menuItemRemoteRefresh.Text = "Refresh";
			this.menuItemRemoteRefresh.Click += new System.EventHandler(this.menuItemRemoteRefresh_Click);
			// 
			// toolBarRemote
			// 
			this.toolBarRemote.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBarRemote.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.toolBarRemote.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																							 this.toolBarRemoteButtonOpen,
																							 this.toolBarRemoteButtonSeparator1,
																							 this.toolBarRemoteButtonAdd,
																							 this.toolBarRemoteButtonRemove,
																							 this.toolBarRemoteButtonSeparator2,
																							 this.toolBarRemoteButtonRestartMachine,
																							 this.toolBarRemoteButtonUpdateFirmwareFile,
																							 this.toolBarRemoteButtonSeparator3,
																							 this.toolBarRemoteButtonUpdateDrivers,
																							 this.toolBarRemoteButtonSeparator4,
																							 this.toolBarRemoteButtonRefresh});
			this.toolBarRemote.Divider = false;
			this.toolBarRemote.DropDownArrows = true;
			this.toolBarRemote.ImageList = this.imageListToolbar;
			this.toolBarRemote.Location = new System.Drawing.Point(0, 0);
			this.toolBarRemote.Name = "toolBarRemote";
			this.toolBarRemote.ShowToolTips = true;
			this.toolBarRemote.Size = new System.Drawing.Size(336, 27);
			this.toolBarRemote.TabIndex = 0;
			this.toolBarRemote.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarRemote_ButtonClick);
			// 
			// toolBarRemoteButtonOpen
			// 
			this.toolBarRemoteButtonOpen.ImageIndex = 1;
			this.toolBarRemoteButtonOpen.ToolTipText = "Open";
			// 
			// toolBarRemoteButtonSeparator1
			// 
			this.toolBarRemoteButtonSeparator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarRemoteButtonAdd
			// 
			this.toolBarRemoteButtonAdd.ImageIndex = 6;
			this.toolBarRemoteButtonAdd.ToolTipText = "Add Machine";
			// 
			// toolBarRemoteButtonRemove
			// 
			this.toolBarRemoteButtonRemove.ImageIndex = 7;
			this.toolBarRemoteButtonRemove.ToolTipText = "Remove Machine";
			// 
			// toolBarRemoteButtonSeparator2
			// 
			this.toolBarRemoteButtonSeparator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarRemoteButtonRestartMachine
			// 
			this.toolBarRemoteButtonRestartMachine.ImageIndex = 11;
			this.toolBarRemoteButtonRestartMachine.ToolTipText = "Restart Machine";
			// 
			// toolBarRemoteButtonUpdateFirmwareFile
			// 
			this.toolBarRemoteButtonUpdateFirmwareFile.ImageIndex = 9;
			this.toolBarRemoteButtonUpdateFirmwareFile.ToolTipText = "Update PowerStation Firmware";
			// 
			// toolBarRemoteButtonSeparator3
			// 
			this.toolBarRemoteButtonSeparator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarRemoteButtonUpdateDrivers
			// 
			this.toolBarRemoteButtonUpdateDrivers.ImageIndex = 10;
			this.toolBarRemoteButtonUpdateDrivers.ToolTipText = "Update Drivers";
			// 
			// toolBarRemoteButtonSeparator4
			// 
			this.toolBarRemoteButtonSeparator4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarRemoteButtonRefresh
			// 
			this.toolBarRemoteButtonRefresh.ImageIndex = 5;
			this.toolBarRemoteButtonRefresh.ToolTipText = "Refresh";
			// 
			// labelRemoteMachine
			// 
			this.labelRemoteMachine.AutoSize = true;
			this.labelRemoteMachine.BackColor = System.Drawing.Color.Transparent;
			this.labelRemoteMachine.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelRemoteMachine.Location = new System.Drawing.Point(70, 8);
			this.labelRemoteMachine.Name = "labelRemoteMachine";
			this.labelRemoteMachine.Size = new System.Drawing.Size(182, 27);
			this.labelRemoteMachine.TabIndex = 0;
			this.labelRemoteMachine.Text = "Remote Machines";
			// 
			// panelReplication
			// 
			this.panelReplication.Controls.Add(this.panelLocal);
			this.panelReplication.Controls.Add(this.splitterRemote);
			this.panelReplication.Controls.Add(this.panelRemote);
			this.panelReplication.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelReplication.Location = new System.Drawing.Point(0, 401);
			this.panelReplication.Name = "panelReplication";
			this.panelReplication.Size = new System.Drawing.Size(842, 300);
			this.panelReplication.TabIndex = 3;
			// 
			// splitterRemote
			// 
			this.splitterRemote.AnimationDelay = 20;
			this.splitterRemote.AnimationStep = 20;
			this.splitterRemote.BorderStyle3D = System.Windows.Forms.Border3DStyle.Raised;
			this.splitterRemote.ControlToHide = this.panelRemote;
			this.splitterRemote.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitterRemote.ExpandParentForm = false;
			this.splitterRemote.Location = new System.Drawing.Point(418, 0);
			this.splitterRemote.Name = "splitterRemote";
			this.splitterRemote.TabIndex = 1;
			this.splitterRemote.TabStop = false;
			this.splitterRemote.UseAnimations = false;
			this.splitterRemote.VisualStyle = NJFLib.Controls.VisualStyles.XP;
			// 
			// splitterReplication
			// 
			this.splitterReplication.AnimationDelay = 20;
			this.splitterReplication.AnimationStep = 20;
			this.splitterReplication.BorderStyle3D = System.Windows.Forms.Border3DStyle.Raised;
			this.splitterReplication.ControlToHide = this.panelReplication;
			this.splitterReplication.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitterReplication.ExpandParentForm = false;
			this.splitterReplication.Location = new System.Drawing.Point(0, 393);
			this.splitterReplication.Name = "splitterReplication";
			this.splitterReplication.TabIndex = 2;
			this.splitterReplication.TabStop = false;
			this.splitterReplication.UseAnimations = false;
			this.splitterReplication.VisualStyle = NJFLib.Controls.VisualStyles.XP;
			// 
			// panelCurrentProject
			// 
			this.panelCurrentProject.BackColor = System.Drawing.Color.Gray;
			this.panelCurrentProject.Controls.Add(this.cmdClose);
			this.panelCurrentProject.Controls.Add(this.cmdHelp);
			this.panelCurrentProject.Controls.Add(this.cmdDisplay);
			this.panelCurrentProject.Controls.Add(this.cmdSettings);
			this.panelCurrentProject.Controls.Add(this.labelProject);
			this.panelCurrentProject.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelCurrentProject.ForeColor = System.Drawing.SystemColors.ControlText;
			this.panelCurrentProject.GradientStartColor = System.Drawing.Color.DarkGray;
			this.panelCurrentProject.LinearGradientMode = OfflineHost.LinearGradientMode.Vertical;
			this.panelCurrentProject.Location = new System.Drawing.Point(0, 0);
			this.panelCurrentProject.Name = "panelCurrentProject";
			this.panelCurrentProject.Size = new System.Drawing.Size(842, 40);
			this.panelCurrentProject.TabIndex = 0;
			// 
			// cmdClose
			// 
			this.cmdClose.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(6)), ((System.Byte)(85)), ((System.Byte)(181)));
			this.cmdClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmdClose.ForeColor = System.Drawing.Color.White;
			this.cmdClose.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.cmdClose.Location = new System.Drawing.Point(248, 8);
			this.cmdClose.Name = "cmdClose";
			this.cmdClose.Size = new System.Drawing.Size(80, 24);
			this.cmdClose.TabIndex = 4;
			this.cmdClose.Text = "Close";
			this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
			// 
			// cmdHelp
			// 
			this.cmdHelp.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(6)), ((System.Byte)(85)), ((System.Byte)(181)));
			this.cmdHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmdHelp.ForeColor = System.Drawing.Color.White;
			this.cmdHelp.Location = new System.Drawing.Point(168, 8);
			this.cmdHelp.Name = "cmdHelp";
			this.cmdHelp.Size = new System.Drawing.Size(80, 24);
			this.cmdHelp.TabIndex = 3;
			this.cmdHelp.Text = "Help";
			this.cmdHelp.Click += new System.EventHandler(this.cmdHelp_Click);
			// 
			// cmdDisplay
			// 
			this.cmdDisplay.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(6)), ((System.Byte)(85)), ((System.Byte)(181)));
			this.cmdDisplay.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmdDisplay.ForeColor = System.Drawing.Color.White;
			this.cmdDisplay.Location = new System.Drawing.Point(88, 8);
			this.cmdDisplay.Name = "cmdDisplay";
			this.cmdDisplay.Size = new System.Drawing.Size(80, 24);
			this.cmdDisplay.TabIndex = 2;
			this.cmdDisplay.Text = "Display";
			this.cmdDisplay.Click += new System.EventHandler(this.cmdDisplay_Click);
			// 
			// cmdSettings
			// 
			this.cmdSettings.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(6)), ((System.Byte)(85)), ((System.Byte)(181)));
			this.cmdSettings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmdSettings.ForeColor = System.Drawing.Color.White;
			this.cmdSettings.Location = new System.Drawing.Point(8, 8);
			this.cmdSettings.Name = "cmdSettings";
			this.cmdSettings.Size = new System.Drawing.Size(80, 24);
			this.cmdSettings.TabIndex = 1;
			this.cmdSettings.Text = "Settings";
			this.cmdSettings.Click += new System.EventHandler(this.cmdSettings_Click);
			// 
			// labelProject
			// 
			this.labelProject.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.labelProject.BackColor = System.Drawing.Color.Transparent;
			this.labelProject.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelProject.ForeColor = System.Drawing.SystemColors.ControlText;
			this.labelProject.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelProject.ImageList = this.imageListProjectStatus;
			this.labelProject.Location = new System.Drawing.Point(336, 8);
			this.labelProject.Name = "labelProject";
			this.labelProject.Size = new System.Drawing.Size(456, 24);
			this.labelProject.TabIndex = 0;
			this.labelProject.Text = "Project";
			this.labelProject.Visible = false;
			// 
			// imageListLargeSize
			// 
			this.imageListLargeSize.ImageSize = new System.Drawing.Size(44, 34);
			this.imageListLargeSize.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListLargeSize.ImageStream")));
			this.imageListLargeSize.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListMediumSize
			// 
			this.imageListMediumSize.ImageSize = new System.Drawing.Size(33, 25);
			this.imageListMediumSize.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMediumSize.ImageStream")));
			this.imageListMediumSize.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListSmallSize
			// 
			this.imageListSmallSize.ImageSize = new System.Drawing.Size(17, 13);
			this.imageListSmallSize.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListSmallSize.ImageStream")));
			this.imageListSmallSize.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 701);
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						 this.statusBarPanelMessage,
																						 this.statusBarPanelProgress,
																						 this.statusBarPanelCancelButton});
			this.statusBar.PanelsButtonIndex = 2;
			this.statusBar.PanelsButtonShow = false;
			this.statusBar.PanelsButtonText = "";
			this.statusBar.PanelsProgressBarIndex = 1;
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(842, 22);
			this.statusBar.TabIndex = 3;
			this.statusBar.ButtonClicked += new System.EventHandler(this.statusBar_ButtonClicked);
			// 
			// statusBarPanelMessage
			// 
			this.statusBarPanelMessage.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusBarPanelMessage.Width = 526;
			// 
			// statusBarPanelProgress
			// 
			this.statusBarPanelProgress.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			this.statusBarPanelProgress.Width = 200;
			// 
			// panelWebBrowser
			// 
			this.panelWebBrowser.AutoScroll = true;
			this.panelWebBrowser.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(64)), ((System.Byte)(64)));
			this.panelWebBrowser.Controls.Add(this.tabCtlMain);
			this.panelWebBrowser.Controls.Add(this.tabCtlHidden);
			this.panelWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelWebBrowser.Location = new System.Drawing.Point(0, 40);
			this.panelWebBrowser.Name = "panelWebBrowser";
			this.panelWebBrowser.Size = new System.Drawing.Size(842, 353);
			this.panelWebBrowser.TabIndex = 1;
			this.panelWebBrowser.SizeChanged += new System.EventHandler(this.OnSizeChanged);
			// 
			// tabCtlMain
			// 
			this.tabCtlMain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.tabCtlMain.Controls.Add(this.tbpProject);
			this.tabCtlMain.Location = new System.Drawing.Point(8, 8);
			this.tabCtlMain.Name = "tabCtlMain";
			this.tabCtlMain.SelectedIndex = 0;
			this.tabCtlMain.Size = new System.Drawing.Size(825, 350);
			this.tabCtlMain.TabIndex = 1;
			this.tabCtlMain.TabStop = false;
			this.tabCtlMain.SelectedIndexChanged += new System.EventHandler(this.tabCtlMain_SelectedIndexChanged);
			// 
			// tbpProject
			// 
			this.tbpProject.AutoScroll = true;
			this.tbpProject.BackColor = System.Drawing.Color.Gray;
			this.tbpProject.Controls.Add(this.webBrowser);
			this.tbpProject.Location = new System.Drawing.Point(4, 22);
			this.tbpProject.Name = "tbpProject";
			this.tbpProject.Size = new System.Drawing.Size(817, 324);
			this.tbpProject.TabIndex = 0;
			this.tbpProject.Text = "Project";
			// 
			// webBrowser
			// 
			this.webBrowser.ContainingControl = this;
			this.webBrowser.Enabled = true;
			this.webBrowser.Location = new System.Drawing.Point(80, 11);
			this.webBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("webBrowser.OcxState")));
			this.webBrowser.Size = new System.Drawing.Size(640, 369);
			this.webBrowser.TabIndex = 0;
			this.webBrowser.TabStop = false;
			this.webBrowser.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.webBrowser_DocumentComplete);
			// 
			// tabCtlHidden
			// 
			this.tabCtlHidden.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.tabCtlHidden.Controls.Add(this.tbpComm);
			this.tabCtlHidden.Enabled = false;
			this.tabCtlHidden.Location = new System.Drawing.Point(8, 8);
			this.tabCtlHidden.Name = "tabCtlHidden";
			this.tabCtlHidden.SelectedIndex = 0;
			this.tabCtlHidden.Size = new System.Drawing.Size(825, 350);
			this.tabCtlHidden.TabIndex = 0;
			this.tabCtlHidden.Visible = false;
			// 
			// tbpComm
			// 
			this.tbpComm.BackColor = System.Drawing.Color.Gray;
			this.tbpComm.Controls.Add(this.commError);
			this.tbpComm.Controls.Add(this.commErrorInfo);
			this.tbpComm.Location = new System.Drawing.Point(4, 22);
			this.tbpComm.Name = "tbpComm";
			this.tbpComm.Size = new System.Drawing.Size(817, 324);
			this.tbpComm.TabIndex = 1;
			this.tbpComm.Text = "Comm";
			this.tbpComm.Resize += new System.EventHandler(this.tbpComm_Resize);
			this.tbpComm.Paint += new System.Windows.Forms.PaintEventHandler(this.tbpComm_Paint);
			// 
			// commError
			// 
			this.commError.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.commError.ForeColor = System.Drawing.Color.Red;
			this.commError.Location = new System.Drawing.Point(90, 8);
			this.commError.Name = "commError";
			this.commError.Size = new System.Drawing.Size(608, 23);
			this.commError.TabIndex = 1;
			this.commError.Text = "Unable to show the Communication Setup";
			// 
			// commErrorInfo
			// 
			this.commErrorInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.commErrorInfo.Location = new System.Drawing.Point(100, 50);
			this.commErrorInfo.Name = "commErrorInfo";
			this.commErrorInfo.Size = new System.Drawing.Size(600, 110);
			this.commErrorInfo.TabIndex = 0;
			this.commErrorInfo.Text = "Possible Causes:\nThe Communications Setup Window is open in another copy of Interact Xpress.\nThe Communication Drivers are not properly installed.";
			// 
			// ctxMnuClose
			// 
			this.ctxMnuClose.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.mnuCloseProj,
																						this.mnuCloseExit});
			// 
			// mnuCloseProj
			// 
			this.mnuCloseProj.Index = 0;
			this.mnuCloseProj.Text = "Close Project";
			this.mnuCloseProj.Click += new System.EventHandler(this.mnuCloseProj_Click);
			// 
			// mnuCloseExit
			// 
			this.mnuCloseExit.Index = 1;
			this.mnuCloseExit.Text = "Exit Manager";
			this.mnuCloseExit.Click += new System.EventHandler(this.mnuCloseExit_Click);
			// 
			// ctxMnuSettings
			// 
			this.ctxMnuSettings.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						   this.mnuSettPromptUp,
																						   this.mnuSettLocalProjectPath});
			this.ctxMnuSettings.Popup += new System.EventHandler(this.ctxMnuSettings_Popup);
			// 
			// mnuSettPromptUp
			// 
			this.mnuSettPromptUp.Index = 0;
			this.mnuSettPromptUp.Text = "Prompt to upgrade";
			this.mnuSettPromptUp.Click += new System.EventHandler(this.mnuSettPromptUp_Click);
			// 
			// mnuSettLocalProjectPath
			// 
			this.mnuSettLocalProjectPath.Index = 1;
			this.mnuSettLocalProjectPath.Text = "Local Project Path...";
			this.mnuSettLocalProjectPath.Click += new System.EventHandler(this.buttonPathBrowse_Click);
			// 
			// ctxMnuDisplay
			// 
			this.ctxMnuDisplay.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.mnuDispSmall,
																						  this.mnuDispMed,
																						  this.mnuDispLarge});
			// 
			// mnuDispSmall
			// 
			this.mnuDispSmall.Index = 0;
			this.mnuDispSmall.Text = "Small";
			this.mnuDispSmall.Click += new System.EventHandler(this.mnuDispSmall_Click);
			// 
			// mnuDispMed
			// 
			this.mnuDispMed.Index = 1;
			this.mnuDispMed.Text = "Medium";
			this.mnuDispMed.Click += new System.EventHandler(this.mnuDispMed_Click);
			// 
			// mnuDispLarge
			// 
			this.mnuDispLarge.Index = 2;
			this.mnuDispLarge.Text = "Large";
			this.mnuDispLarge.Click += new System.EventHandler(this.mnuDispLarge_Click);
			// 
			// ctxMnuHelp
			// 
			this.ctxMnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mnuHelpUG,
																					   this.mnuHelpManager,
																					   this.mnuHelpShell,
																					   this.mnuHelpCommServer,
																					   this.mnuHelpTS,
																					   this.menuItem1,
																					   this.mnuHelpAbout});
			// 
			// mnuHelpUG
			// 
			this.mnuHelpUG.Index = 0;
			this.mnuHelpUG.Text = "Interact Xpress Manager User Guide...";
			this.mnuHelpUG.Click += new System.EventHandler(this.mnuHelpUG_Click);
			// 
			// mnuHelpManager
			// 
			this.mnuHelpManager.Index = 1;
			this.mnuHelpManager.Text = "Interact Xpress Manager Help...";
			this.mnuHelpManager.Click += new System.EventHandler(this.mnuHelpManager_Click);
			// 
			// mnuHelpShell
			// 
			this.mnuHelpShell.Index = 2;
			this.mnuHelpShell.Text = "Interact Xpress Manager Shell Help...";
			this.mnuHelpShell.Click += new System.EventHandler(this.mnuHelpShell_Click);
			// 
			// mnuHelpCommServer
			// 
			this.mnuHelpCommServer.Index = 3;
			this.mnuHelpCommServer.Text = "Interact Xpress Manager CommServer Help...";
			this.mnuHelpCommServer.Click += new System.EventHandler(this.mnuHelpCommServer_Click);
			// 
			// mnuHelpTS
			// 
			this.mnuHelpTS.Index = 4;
			this.mnuHelpTS.Text = "Technical Support...";
			this.mnuHelpTS.Click += new System.EventHandler(this.mnuHelpTS_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 5;
			this.menuItem1.Text = "-";
			// 
			// mnuHelpAbout
			// 
			this.mnuHelpAbout.Index = 6;
			this.mnuHelpAbout.Text = "About Interact Xpress Manager";
			this.mnuHelpAbout.Click += new System.EventHandler(this.mnuHelpAbout_Click);
			// 
			// formMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(842, 723);
			this.Controls.Add(this.panelWebBrowser);
			this.Controls.Add(this.panelCurrentProject);
			this.Controls.Add(this.splitterReplication);
			this.Controls.Add(this.panelReplication);
			this.Controls.Add(this.statusBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(200, 200);
			this.Name = "formMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Interact Xpress Manager";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.formMain_Closing);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
			this.Activated += new System.EventHandler(this.formMain_Activated);
			this.panelLocal.ResumeLayout(false);
			this.panelLocalProjectList.ResumeLayout(false);
			this.panelRemote.ResumeLayout(false);
			this.panelRemoteProjectList.ResumeLayout(false);
			this.panelReplication.ResumeLayout(false);
			this.panelCurrentProject.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMessage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelProgress)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelCancelButton)).EndInit();
			this.panelWebBrowser.ResumeLayout(false);
			this.tabCtlMain.ResumeLayout(false);
			this.tbpProject.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.webBrowser)).EndInit();
			this.tabCtlHidden.ResumeLayout(false);
			this.tbpComm.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
