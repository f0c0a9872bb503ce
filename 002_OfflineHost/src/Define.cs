/*
 * Gathers the application's fixed values in one class: file and folder names, registry subkey
 * paths and value names, XML names, request and reply texts with format placeholders, FTP folder
 * and command names, numeric string ids, log levels and custom window-message numbers. Everything
 * is const except PROJECT_FILENAMES, which pairs with the *_NAME_INDEX constants. Several texts
 * appear again as separate literals (registry roots, "nk.bin", "Project", "Drivers", "System"), so
 * changing one leaves the others as they are. The string ids are grouped in blocks of a hundred.
 */
namespace OfflineHost
{

    #region DEFINES
    /// <summary>
    /// Has no instance members, so it serves only as a container for the values; CommServer reads
    /// LOG_LEVEL from it.
    /// </summary>
    public class Define 
    {
        #region Application Definitions
        /// <summary>
        /// Matches the Windows MAX_PATH limit of 260 characters including the terminating null, so
        /// it fits buffers passed to Win32 calls that return paths.
        /// </summary>
        public const int MAX_PATH = 260;
        /// <summary>
        /// Four times RESPONSE_BUFFER_SIZE (4096 = 4 × 1024); the two constants are independent, so
        /// changing one does not change the other.
        /// </summary>
        public const int BUFFER_SIZE = 4096;

        /// <summary>
        /// REG_ROOT and the other registry roots spell this text out again rather than using this
        /// constant, so renaming the application here leaves the registry paths unchanged.
        /// </summary>
        public const string APP_NAME = "Interact Xpress Manager";		
		public const string APP_NAME_SHORT = "Interact Xpress";	
        /// <summary>
        /// As with APP_NAME, the registry root strings hold this text as literals, not through this
        /// constant.
        /// </summary>
        public const string COMPANY_NAME = "TELBEZO Seldelio Automation";
        public const string APP_COPYRIGHT = "2007";
        /// <summary>
        /// A bare file name with no folder, so where the log goes depends on the path it is
        /// combined with.
        /// </summary>
        public const string LOG_FILE = "Log.csv";

        /// <summary>
        /// Dot-prefixed folder names, not paths; each must be combined with a base folder before
        /// use.
        /// </summary>
        public const string WORKING_FOLDER_NAME = ".working";
        public const string TEMPLATE_FOLDER_NAME = ".template";
        public const string TEMPLATE_PROJECT_NAME = "Template";
       
        /// <summary>
        /// One scratch folder per kind of operation keeps the files of different operations in
        /// different folders.
        /// </summary>
        public const string FTPWORKING_FOLDER_NAME = ".ftpworking";
        public const string VERSIONWORKING_FOLDER_NAME = ".versionworking";
        public const string RENAMEWORKING_FOLDER_NAME = ".renameworking";
        public const string UPGRADEWORKING_FOLDER_NAME = ".upgradeworking";

        public const string FLASHWORKING_FOLDER_NAME = ".flashworking";
        public const string GETWORKING_FOLDER_NAME = ".getworking";
       
        public const string DEFAULT_PROJECT_FOLDER_NAME = "Projects";
        public const string DATASOURCES_FOLDER_NAME = "DataSources";

        /// <summary>
        /// Unlike most folder names here, this one holds two levels joined by a backslash, so
        /// combining it with a base path yields a nested folder.
        /// </summary>
        public const string DRIVERS_FOLDER_NAME = "COMM Server\\CE Drivers";
        public const string PROJECTBACKUP_FOLDER_NAME = "ProjectBackup";

        public const string SYSTEMFILES_FOLDER_NAME = "System Files";
        public const string SYSTEMFILES_VIRTUAL_FOLDER_NAME = "Virtual";
        public const string SYSTEMFILES_BIN_FOLDER_NAME = "Bin";

        /// <summary>
        /// Same text as EXTRACTED_VIRTUAL_SYSTEM_DIR and FTP_SYSTEM_FOLDER, but each is a separate
        /// constant.
        /// </summary>
        public const string FLASHSYSTEM_FOLDER_NAME = "System";

        /// <summary>
        /// File names only; finding or loading these files needs a directory added.
        /// </summary>
        public const string HMISYSTEMMODDLL = "HMISystemMod.dll";
        public const string OFFLINECOREDLL	= "OfflineCore.dll";
        public const string OFFLINESERVERDLL = "OfflineServer.dll";
        public const string SHELLDLL	= "Shell.dll";
        public const string SWFGENDLL = "SwfGen.dll";

        /// <summary>
        /// WEB_ABOUTBLANK is the standard empty-page address; the other three are bare names rather
        /// than full addresses.
        /// </summary>
        public const string WEB_OFFLINEHOST = "offlineWelcome";
        public const string WEB_ABOUTBLANK = "about:blank";
        public const string WEB_DESIGNER = "designer";
        public const string WEB_RUNTIME = "runtime";

        /// <summary>
        /// The folder names carry the same text as FTP_PROJECT_FOLDER and FTP_DRIVERPACKAGE_FOLDER,
        /// and REMOTE_SYSTEM_NAME matches SYSTEM_FILENAME, yet none refers to another.
        /// </summary>
        public const string REMOTE_PROJECT_FOLDER_NAME = "Project";
        public const string REMOTE_DRIVERS_FOLDER_NAME = "Drivers";
        public const string REMOTE_SYSTEM_NAME = "nk.bin";
       
        #endregion Application Definitions

        #region Project Path Constants
        /// <summary>
        /// Includes the leading dot, so it compares directly with what Path.GetExtension returns;
        /// PROJECT_DEFAULTNAME already ends with it.
        /// </summary>
        public const string PROJECT_EXT = ".lrp"; 
        public const string PROJECT_DEFAULTNAME = "New Project.lrp";
        /// <summary>
        /// Upper limit on a project name's length, in characters when compared with string.Length.
        /// </summary>
        public const int PROJECT_MAX_LENGTH = 64;
        /// <summary>
        /// After C# escapes are resolved this holds nine characters: / \ : * ? &lt; &gt; | and the
        /// double quote, which are the characters Windows forbids in file names; ToCharArray turns
        /// it into an argument for IndexOfAny.
        /// </summary>
        public const string PROJECT_INVALID_CHARS = "/\\:*?<>|\""; 
        #endregion

        #region Project Database Constants
        /// <summary>
        /// Must equal PROJECT_FILENAMES.Length, but nothing ties the two together, so adding a file
        /// means raising this count and adding an index by hand.
        /// </summary>
        public const int PROJECT_COMPONENT_COUNT = 5;
        /// <summary>
        /// Each index selects one entry of PROJECT_FILENAMES:
        /// PROJECT_FILENAMES[DEVICECONFIGDB_NAME_INDEX] is PROJECT_FILENAMES[2], which is
        /// "DeviceConfig.dat".
        /// </summary>
        public const int PROJECTDB_NAME_INDEX    = 0;
        public const int USERADMINDB_NAME_INDEX  = 1;
        public const int DEVICECONFIGDB_NAME_INDEX = 2;
        public const int PROJECTOPF_NAME_INDEX   = 3;
        public const int ALARMLOGDB_NAME_INDEX   = 4;
        /// <summary>
        /// Static but not readonly, unlike the consts around it, so both the array and its entries
        /// can be replaced at run time; the entry order must match the index constants above.
        /// </summary>
        public static string[] PROJECT_FILENAMES = new string[] { "Project.dat", 	// PROJECT_DATABASE
                                                      "UserAdmin.dat",	// USERADMIN_DATABASE
                                                      "DeviceConfig.dat",  // DEVICECONFIG_DATABASE
                                                      "ServerMain.opf",   // OPF_DATABASE
                                                      "AlarmLog.dat" };    // ALARM LOG DB
 
        public const string SYSTEMDB_NAME			= "system.dat";
        /// <summary>
        /// Includes the leading dot, like PROJECT_EXT.
        /// </summary>
        public const string DRIVERPACKAGE_EXT       = ".dpk";
        
        #endregion Project Database Constants

        #region System/Network Settings  Constants
        /// <summary>
        /// A relative path made of a subfolder and a file name, joined with a backslash.
        /// </summary>
        public const string NET_SETTINGS_FILENAME				 = "System\\system.sql";
        #endregion System / Network Settings Constants

        #region Virtual Drive Constants
        /// <summary>
        /// Same text as FLASHSYSTEM_FOLDER_NAME, held separately.
        /// </summary>
        public const string EXTRACTED_VIRTUAL_SYSTEM_DIR = "System";
        /// <summary>
        /// Ends with an underscore, so it is the start of a file name rather than a whole one;
        /// SYSTEM_EXT supplies the dot-prefixed extension.
        /// </summary>
        public const string VIRTUAL_SYSTEM_FILE_NAME = "OfflineSystem_";
        public const string SYSTEM_EXT = ".bin";
        #endregion Virtual Drive Constants

        #region System Constants
        /// <summary>
        /// Same text as REMOTE_SYSTEM_NAME; changing one leaves the other untouched.
        /// </summary>
        public const string SYSTEM_FILENAME			= "nk.bin";
        public const int SYSTEM_SYS				= 0;
        #endregion System Constants

        #region Registry Definitions
        /// <summary>
        /// A subkey path with no hive, so the caller picks the hive when opening it; as a verbatim
        /// string, each backslash is a single separator.
        /// </summary>
        public const string REG_ROOT = @"Software\TELBEZO Seldelio Automation\Interact Xpress Manager";
        public const string REG_PROJECTPATH = "ProjectPath";

        /// <summary>
        /// Four value names under REG_ROOT, one for each part of a four-part version.
        /// </summary>
        public const string REG_VERSION_MAJOR = "Major";
        public const string REG_VERSION_MINOR = "Minor";
        public const string REG_VERSION_SUBMINOR = "SubMinor";
        public const string REG_VERSION_BUILD = "Build";
        public const string REG_PROMPTFORUPGRADE   = "PromptForUpgrade";
        #endregion

        #region Startup Registry Definitions
        /// <summary>
        /// A subkey of REG_ROOT written out in full; if REG_ROOT changes, this root and the other
        /// full-path roots below must be changed with it.
        /// </summary>
        public const string REG_FIRMWARE_ROOT       = @"Software\TELBEZO Seldelio Automation\Interact Xpress Manager\System";
        #endregion

        #region Window Placement Registry Definitions
        public const string REG_WINDOWPLACEMENT_ROOT = @"Software\TELBEZO Seldelio Automation\Interact Xpress Manager\WindowPlacement";
        /// <summary>
        /// Value names under REG_WINDOWPLACEMENT_ROOT; the panel keys reuse names such as "Width",
        /// which causes no clash because they live under different subkeys.
        /// </summary>
        public const string REG_WINDOWPLACEMENT_LEFT = "Left";
        public const string REG_WINDOWPLACEMENT_TOP  = "Top";
        public const string REG_WINDOWPLACEMENT_WIDTH = "Width";
        public const string REG_WINDOWPLACEMENT_HEIGHT = "Height";
        public const string REG_WINDOWPLACEMENT_WINDOWSTATE = "WindowState";

        /// <summary>
        /// Default position and size: top-left corner at 200, 200 and a size of 850 by 750.
        /// </summary>
        public const int DEFAULT_WINDOWPLACEMENT_LEFT = 200;
        public const int DEFAULT_WINDOWPLACEMENT_TOP = 200;
        public const int DEFAULT_WINDOWPLACEMENT_WIDTH = 850;
        public const int DEFAULT_WINDOWPLACEMENT_HEIGHT = 750;
        /// <summary>
        /// 0 is the value of FormWindowState.Normal in Windows Forms.
        /// </summary>
        public const int DEFAULT_WINDOWPLACEMENT_WINDOWSTATE = 0;
        #endregion

        #region MRU File List
        /// <summary>
        /// Names for the recent-project list; each entry records a project name, a machine name and
        /// a location.
        /// </summary>
        public const string REG_MRU = "MRU";		
		public const string REG_MRU_PROJNAME = "Project Name";		
		public const string REG_MRU_MACHINENAME = "Machine Name";		
		public const string REG_MRU_LOCATION = "Location";
        public const string REG_MRU_LOCAL = "Local";
        /// <summary>
        /// Severity codes passed as plain ints, as CommServer does with LOG_LEVEL.WARNING; lower
        /// numbers are more severe, from CRITICAL = 1 to INFO = 3.
        /// </summary>
        public struct LOG_LEVEL
        {
            public const int CRITICAL = 1;
            public const int WARNING = 2;
            public const int INFO = 3;
        }

        #endregion

        #region Panel Registry Definitions
        /// <summary>
        /// The Replication and Remote roots below are subkeys of this one, again written out in
        /// full rather than built from it.
        /// </summary>
        public const string REG_PANEL_ROOT = @"Software\TELBEZO Seldelio Automation\Interact Xpress Manager\Panel";
        public const string REG_PANEL_COLLAPSED  = "Collapsed";
        public const string REG_PANEL_WIDTH = "Width";
        public const string REG_PANEL_HEIGHT = "Height";

        public const string REG_PANEL_REPLICATION_ROOT = @"Software\TELBEZO Seldelio Automation\Interact Xpress Manager\Panel\Replication";
        /// <summary>
        /// The default width equals DEFAULT_WINDOWPLACEMENT_WIDTH, so the panel starts as wide as
        /// the default window.
        /// </summary>
        public const int DEFAULT_PANEL_REPLICATION_WIDTH = 850;
        public const int DEFAULT_PANEL_REPLICATION_HEIGHT = 300;
        public const int DEFAULT_PANEL_REPLICATION_COLLAPSED = 0;

        public const string REG_PANEL_REMOTE_ROOT = @"Software\TELBEZO Seldelio Automation\Interact Xpress Manager\Panel\Remote";
        /// <summary>
        /// The standard Windows key for per-user Internet settings, outside this application's
        /// registry root; ProxyEnable and ProxyOverride are value names inside it.
        /// </summary>
        public const string REG_INTERNETSETTINGS_ROOT = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";
        public const string REG_PROXYENABLE = "ProxyEnable";
        public const string REG_PROXYOVERRIDE = "ProxyOverride";
        
        
        
        public const int DEFAULT_PANEL_REMOTE_WIDTH = 400;
        public const int DEFAULT_PANEL_REMOTE_HEIGHT = 300;
        public const int DEFAULT_PANEL_REMOTE_COLLAPSED = 0;
        #endregion

        #region Machine File
        /// <summary>
        /// The first five are XML names for the root, each machine entry, and its name and port;
        /// the last two end as display labels rather than XML names.
        /// </summary>
        public const string MACHINE_FILE						= "Machines.xml";
		public const string MACHINE_XML_ROOT					= "Machines";
		public const string MACHINE_XML_MACHINE_NODE			= "Machine";
		public const string MACHINE_XML_MACHINE_NAME			= "Name";
		public const string MACHINE_XML_MACHINE_COREPORT		= "CorePort";
        public const string MACHINE_COREPORT_LABEL				= "Interact Xpress Port:";
		public const string MACHINE_LABEL						= "Interact Xpress Machine";
        #endregion

        #region XML Project Info Elements
        /// <summary>
        /// Names in the project information XML; the four numbered parts mirror the four registry
        /// version values.
        /// </summary>
        public const string XML_PROJECTINFO_PROJECTNAME        = "name";
        public const string XML_PROJECTINFO_SYSTEMVERSION      = "systemVersion";
        public const string XML_PROJECTINFO_USERVERSION        = "userVersion";
        public const string XML_PROJECTINFO_DATE               = "modified";
        public const string XML_PROJECTINFO_MACHINENAME        = "hostname";
		public const string XML_PROJECTINFO_PROJECTVER1        = "projectVer1";
		public const string XML_PROJECTINFO_PROJECTVER2        = "projectVer2";
		public const string XML_PROJECTINFO_PROJECTVER3        = "projectVer3";
		public const string XML_PROJECTINFO_PROJECTVER4        = "projectVer4";
        #endregion

        #region XML System Information Elements
        /// <summary>
        /// XML names are case-sensitive and must match exactly; the free-disk-space entry uses the
        /// short name "stg", so search replies by this value, not by the constant's name.
        /// </summary>
        public const string XML_SYSTEMINFO_FREEDISKSPACE       = "stg";
        public const string XML_SYSTEMINFO_FIRMWAREVERSION     = "firmwareVersion";
        public const string XML_SYSTEMINFO_PLATFORMVERSION     = "platformVersion";
		public const string XML_SYSTEMINFO_HARDWAREVERSION     = "hardwareVersion";
		public const string XML_SYSTEMINFO_FIRMWAREBUILD	   = "firmwareBuildNumber";
		public const string XML_SYSTEMINFO_PLATFORMVER1        = "platformVer1";
		public const string XML_SYSTEMINFO_PLATFORMVER2        = "platformVer2";
		public const string XML_SYSTEMINFO_PLATFORMVER3        = "platformVer3";
		public const string XML_SYSTEMINFO_PLATFORMVER4        = "platformVer4";
		public const string XML_SYSTEMINFO_FIRMWAREVER1        = "firmwareVer1";
		public const string XML_SYSTEMINFO_FIRMWAREVER2        = "firmwareVer2";
		public const string XML_SYSTEMINFO_FIRMWAREVER3        = "firmwareVer3";
		public const string XML_SYSTEMINFO_FIRMWAREVER4        = "firmwareVer4";
        #endregion

        #region XML Client Information elements
        /// <summary>
        /// These are the two attribute names used inside BROADCAST_REQUEST.
        /// </summary>
        public const string XML_BROADCAST_MESSAGE              = "message";
        public const string XML_BROADCAST_PORT                 = "port";

        public const string XML_STATUS_CLIENTS                 = "clients";
        public const string XML_STATUS_RUNTIMECLIENTS          = "runtimeClients";
        public const string XML_STATUS_DESIGNERCLIENTS         = "designerClient";
        public const string XML_STATUS_ISCONNECTED             = "isConnected";
        #endregion

        #region Core Commands
        /// <summary>
        /// A fixed port number; the request carries a second port separately through its {0}
        /// placeholder.
        /// </summary>
        public const int PORT_BROADCAST_CORE                   = 6939;
        /// <summary>
        /// A composite format string: string.Format(BROADCAST_REQUEST, 5000) gives &lt;broadcast
        /// message='Core there?' port='5000' /&gt;. Single quotes avoid escaping inside the
        /// verbatim literal.
        /// </summary>
        public const string BROADCAST_REQUEST                  = @"<broadcast message='Core there?' port='{0}' />";
        public const string BROADCAST_RESPONSE                 = @"Core here.";
        public const int RESPONSE_BUFFER_SIZE                  = 1024;

        /// <summary>
        /// Self-closing elements with no attributes; each is the whole request text.
        /// </summary>
        public const string PROJECT_INFO_REQUEST               = @"<project.info />";
        public const string CORE_STATUS_REQUEST                = @"<core.status />";
        public const string SYSTEM_INFO_REQUEST                = @"<sys.info />";

        public const string CORE_SUSPEND                       = @"<core.suspend />";
        public const string CORE_RESUME                        = @"<core.resume />";

        public const string CORE_ERROR                         = @"<error/>";


        /// <summary>
        /// Two placeholders, username as {0} and password as {1}; string.Format inserts both values
        /// as given.
        /// </summary>
        public const string RESTART_REQUEST                    = @"<sys.reboot username='{0}' password='{1}' />";

        /// <summary>
        /// In a verbatim string "" stands for one quote, so this text is &lt;error
        /// text="unspecified error" /&gt; with double quotes, unlike the single-quoted request
        /// templates.
        /// </summary>
        public const string RESTART_ERROR_UNSPECIFIED          = @"<error text=""unspecified error"" />"; 
        public const string RESTART_ERROR_LOGINREQUIRED        = @"<error text=""login required"" />"; 
        public const string RESTART_ERROR_INVALIDLOGIN         = @"<error text=""invalid login"" />"; 
        public const string RESTART_ERROR_NOEDIT               = @"<error text=""no edit"" />";
        public const string RESTART_ERROR_NOREMOTE             = @"<error text=""no remote"" />";
        public const string RESTART_ERROR_STARTUPNOEDIT        = @"<error text=""startup no edit"" />";
        /// <summary>
        /// The success reply is the request's element name alone, with no attributes.
        /// </summary>
        public const string RESTART_SUCCESS                    = @"<sys.reboot />";

       
        #endregion

        #region FTP Constants
        public const string FTP_DEFAULT_USERNAME               = "$OFFLINE$";
        public const string FTP_DEFAULT_PASSWORD               = "$OFFLINE$";


        /// <summary>
        /// A verbatim single backslash used as the FTP root path.
        /// </summary>
        public const string FTP_ROOT_FOLDER                    = @"\";
        /// <summary>
        /// Same texts as REMOTE_PROJECT_FOLDER_NAME and REMOTE_DRIVERS_FOLDER_NAME, held as
        /// separate constants.
        /// </summary>
        public const string FTP_PROJECT_FOLDER                 = "Project";
        public const string FTP_DRIVERPACKAGE_FOLDER           = "Drivers";
        public const string FTP_OS_FOLDER                      = "Root";
        public const string FTP_SYSTEM_FOLDER                  = "System";


        /// <summary>
        /// Extension command names outside the base FTP command set; a server that does not support
        /// them rejects them.
        /// </summary>
        public const string FTP_SITE_MD5                       = "XMD5";
        public const string FTP_SITE_SIZE                      = "XSIZ";
        #endregion

        #region Language Constants
        /// <summary>
        /// Ends with an underscore, so it is a file-name prefix; LANGUAGE_VERSION and
        /// LANGUAGE_FILE_EXT are the other pieces.
        /// </summary>
        public const string LANGUAGE_FILE_NAME                 = "OfflineLanguage_";
        public const string LANGUAGE_VERSION                   = "001";
        public const string LANGUAGE_FILE_EXT                  = ".txt";

        public const string LANGUAGE_KEY                       = "Key";
        public const string LANGUAGE_KEY_DEFAULT               = "ENU";

        /// <summary>
        /// A tab separates fields, so an entry's text may contain commas and spaces but not tabs.
        /// </summary>
        public const string LANGUAGE_DELIMITER                 = "\t";
        #endregion


        #region Status String Ids
        /// <summary>
        /// Each group of string ids takes a block of a hundred (51xx status, 52xx standard, 53xx
        /// message and status boxes, 54xx dialogs); this block runs without gaps from 5101 to 5153,
        /// and a new id should take an unused number in its block.
        /// </summary>
        public const int STRINGID_LOADINGLOCALPROJECTLIST = 5101;
        public const int STRINGID_LOADINGSTOREDMACHINES   = 5102;
        public const int STRINGID_LOADINGREMOTEPROJECTLIST = 5103;
        public const int STRINGID_CREATINGPROJECTTEMPLATE = 5104;
        public const int STRINGID_LOADINGWELCOMEPAGE      = 5105;
        public const int STRINGID_SETWEBPATH              = 5106;
        public const int STRINGID_SETDATASOURCESPATH      = 5107;
        public const int STRINGID_SETDRIVERPACKAGESPATH   = 5108;
        public const int STRINGID_SETTEMPPATH             = 5109;
        public const int STRINGID_SETSYSTEMPATH           = 5110;
        public const int STRINGID_STARTWEBSERVER          = 5111;
        public const int STRINGID_SAVEPROJECTTEMPLATE     = 5112;
        public const int STRINGID_OPENINGPROJECT          = 5113;
		public const int STRINGID_RETRIVEPROJECTPATH	  = 5114;
		public const int STRINGID_EXTRACTPROJECTINFORMATION = 5115;
		public const int STRINGID_EXTRACTPROJECTINFORMATIONFOR = 5116;
		public const int STRINGID_INITIALIZETEMPLATE = 5117;
		public const int STRINGID_SETTEMPLATENAME = 5118;
		public const int STRINGID_SETTEMPLATEPATH = 5119;
		public const int STRINGID_CREATETEMPLATE = 5120;
		public const int STRINGID_STORETEMPLATE = 5121;
		public const int STRINGID_CLOSEPREVIOUSPROJECT = 5122;
		public const int STRINGID_SYNCINGWITHPREVIOUSWORK = 5123;
		public const int STRINGID_EXTRACTPROJECTFILES = 5124;
		public const int STRINGID_SHUTDOWNPREVIOUSPROJECT = 5125;
		public const int STRINGID_INITIALIZEDATABASE = 5126;
		public const int STRINGID_SETPROJECTPATH = 5127;
		public const int STRINGID_LOADPROJECT = 5128;

		public const int STRINGID_SAVINGPROJECT = 5129;
		public const int STRINGID_COMPRESSINGFILE = 5130;
		public const int STRINGID_LOADSTOREDMACHINES = 5131;
		public const int STRINGID_DISCOVERREMOTEMACHINES = 5132;
		public const int STRINGID_LOADLOCALSTORAGE = 5133;
		public const int STRINGID_DETERMININGSTATUSOFCLIENTS = 5134;

		public const int STRINGID_INITIATINGSENDPROJECT = 5135;
		public const int STRINGID_CONNECTINGTOMACHINE = 5136;
		public const int STRINGID_LOGIN = 5137;
		public const int STRINGID_CHANGEDIRECTORY = 5138;
		public const int STRINGID_SENDINGPROJECT = 5139;
		public const int STRINGID_SENDINGDRIVER = 5140;
		public const int STRINGID_DISCONNECTING = 5141;
		public const int STRINGID_TRANSFERCOMPLETE = 5142;
		public const int STRINGID_TRANSFERFAILED = 5143;
		public const int STRINGID_INITIATINGGETPROJECT = 5144;
		public const int STRINGID_GETTINGPROJECT = 5145;
		public const int STRINGID_INITIALIZEWEBSERVER = 5146;
		public const int STRINGID_SETDATABASEPORT = 5147;
		public const int STRINGID_SHUTDOWNSERVER = 5148;
		public const int STRINGID_SAVEPROJECT = 5149;
		public const int STRINGID_SETPROJECTNAME = 5150;
		public const int STRINGID_STARTTHEDATABASE = 5151;
		public const int STRINGID_SENDINGSYSTEM = 5152;
		public const int STRINGID_NOREMOTEPERMISSIONS = 5153;
        #endregion Status String Ids

        #region Standard String Ids
        /// <summary>
        /// 5221 and 5226 through 5228 are not used in this block.
        /// </summary>
        public const int STRINGID_LOCAL           = 5201;
        public const int STRINGID_NEW             = 5202;
        public const int STRINGID_OPEN            = 5203;
        public const int STRINGID_COPY            = 5204;
        public const int STRINGID_PASTE           = 5205;
        public const int STRINGID_DELETE          = 5206;
        public const int STRINGID_REFRESH         = 5207;
        public const int STRINGID_RENAME          = 5208;
        public const int STRINGID_MODIFYVERSION   = 5209;
        public const int STRINGID_PROJECT         = 5210;
        public const int STRINGID_VERSION         = 5211;
        public const int STRINGID_MODIFIED        = 5212;
        public const int STRINGID_MACHINE         = 5213;
        public const int STRINGID_ADDMACHINE      = 5214;
        public const int STRINGID_REMOVEMACHINE   = 5215;
        public const int STRINGID_UPDATEFIRMWARE  = 5216;
        public const int STRINGID_REMOTE          = 5217;
        public const int STRINGID_PATH            = 5218;
        public const int STRINGID_UPDATESYSTEM    = 5219;
        public const int STRINGID_CLOSE           = 5220;
        public const int STRINGID_WEBLINKS        = 5222;
        public const int STRINGID_SEND            = 5223;
        public const int STRINGID_GET             = 5224;
        public const int STRINGID_BROWSEPROJECTPATH = 5225;
        public const int STRINGID_UNAVAILABLE     = 5229;
        public const int STRINGID_READY           = 5230;
        public const int STRINGID_CONNECTED       = 5231;
        public const int STRINGID_DISCONNECTED    = 5232;
        public const int STRINGID_DUPLICATEMACHINE= 5233;
        public const int STRINGID_UPGRADEPROJECT  = 5234;
        public const int STRINGID_SETTINGS        = 5235;
        public const int STRINGID_RESTARTMACHINE  = 5236;
		public const int STRINGID_CONFIRMRESTART  = 5237;
        #endregion Standard String Ids

        #region Message Box Ids
        /// <summary>
        /// Runs from 5301 to 5337, and the Status Box group below continues the same run from 5338.
        /// </summary>
        public const int STRINGID_SELECTPROJECTPATH                    = 5301;
        public const int STRINGID_CURRENTPROJECTPATH                   = 5302;
        public const int STRINGID_OPENINANOTHERINSTANCE                = 5303;
        public const int STRINGID_DELETEPROMPT                         = 5304;
        public const int STRINGID_INVALIDPROJECT                       = 5305;
        public const int STRINGID_REMOVEREMOTE                         = 5306;
        public const int STRINGID_SELECTPROJECT                        = 5307;
        public const int STRINGID_NOAVAILABLEMACHINES                  = 5308;
        public const int STRINGID_MACHINENOTRESPONDING                 = 5309;
        public const int STRINGID_UNABLETODECOMPRESSPROJECT            = 5310;
        public const int STRINGID_DRIVERFILESDONOTEXIST                = 5311;
        public const int STRINGID_REMOTESTARTUPUSERREQUIREDLOGON       = 5312;
        public const int STRINGID_REMOTESTARTUPUSERNOEDITPERMISSIONS   = 5313;
        public const int STRINGID_INVALIDUSERNAMEPASSWORD              = 5314;
        public const int STRINGID_NOEDITPERMISSIONS                    = 5315;
        public const int STRINGID_ERRORDURINGPROJECTTRANSFER           = 5316;
        public const int STRINGID_SUREYOUWANTTOCLOSE                   = 5317;
        public const int STRINGID_MUSTBECLOSED                         = 5318;
        public const int STRINGID_OTHERCLIENTSCONNECTED                = 5319;
        public const int STRINGID_NOAVAILABLEFIRMWARE                  = 5320;
        public const int STRINGID_FIRMWAREDOESNOTEXIST                 = 5321;
        public const int STRINGID_PROJECTFULLYUPGRADED                 = 5322;
        public const int STRINGID_INVALIDSYSTEMINFO                    = 5323;
        public const int STRINGID_NOTENOUGHREMOTEFREESPACE             = 5324;
        public const int STRINGID_MACHINEFULLYUPGRADED                 = 5325;
        public const int STRINGID_NOLOCALFIRMWAREFORREMOTEPROJECT      = 5326;
        public const int STRINGID_LATESTSYSTEMREQUIRED                 = 5327;
        public const int STRINGID_NOTENOUGHLOCALFREESPACE              = 5328;
		public const int STRINGID_PROJECTNAMEEMPTY                     = 5329;
		public const int STRINGID_PROJECTNAMETOOLONG                   = 5330;
		public const int STRINGID_PROJECTNAMEINVALIDCHAR               = 5331;
		public const int STRINGID_PROJECTNAMEINVALIDSTARTCHAR          = 5332;
		public const int STRINGID_PROJECTNAMEEXISTS                    = 5333;
		public const int STRINGID_NOAVAILABLEFIRMWAREFILES             = 5334;
		public const int STRINGID_NOVALIDFIRMWAREFILE                  = 5335;
		public const int STRINGID_DRIVENOTRESPONDING                   = 5336;
		public const int STRINGID_RETRIEVINGPROJECTINFO                = 5337;
        #endregion

        #region Status Box Ids
        public const int STRINGID_STATUS_LOADING                   = 5338;
        public const int STRINGID_STATUS_OPENINGLOCALPROJECT       = 5339;
        public const int STRINGID_STATUS_OPENINGREMOTEPROJECT      = 5340;
        public const int STRINGID_STATUS_CLOSINGCURRENTPROJECT     = 5341;
        public const int STRINGID_STATUS_FLASHPLAYERNOTINSTALLED   = 5342;
        public const int STRINGID_STATUS_PROXYOVERRIDE             = 5343;
        #endregion
        #region Dialog Strings
        /// <summary>
        /// Runs from 5401 to 5494, with 5468 unused.
        /// </summary>
        public const int STRINGID_OK = 5401;
        public const int STRINGID_CANCEL = 5402;
        public const int STRINGID_HELP = 5403;
        public const int STRINGID_FIND = 5404;
        public const int STRINGID_LITTLEROCKMACHINE = 5405;
        public const int STRINGID_LITTLEROCKPORT = 5406;
        public const int STRINGID_IPADDRESS = 5407;
        public const int STRINGID_MACHINENAME = 5408;
        public const int STRINGID_PORT = 5409;
        public const int STRINGID_CURRENTVERSION = 5410;
        public const int STRINGID_MODIFIEDDATETIME = 5411;
        public const int STRINGID_NEWVERSION = 5412;
        public const int STRINGID_NEWPROJECTMESSAGE = 5413;
        public const int STRINGID_NEWPROJECT = 5414;
        public const int STRINGID_USERNAME = 5415;
        public const int STRINGID_PASSWORD = 5416;
        public const int STRINGID_REMOTELOGIN = 5417;
        public const int STRINGID_ALREADYEXISTSMESSAGE = 5418;
        public const int STRINGID_OVERWRITE = 5419;
        public const int STRINGID_ALREADYEXISTS = 5420;
        public const int STRINGID_NEWPROJECTNAME = 5421;
        public const int STRINGID_RENAMEPROJECT = 5422;
        public const int STRINGID_RESUME = 5423;
        public const int STRINGID_REVERT = 5424;
        public const int STRINGID_RESTARTAFTERCRASHMESSAGE = 5425;
        public const int STRINGID_RESTARTAFTERCRASH = 5426;
        public const int STRINGID_SENDPROJECTTO = 5427;
        public const int STRINGID_CONNECTUSINGREMOTESTARTUPUSER = 5428;
        public const int STRINGID_OPTIONS = 5429;
        public const int STRINGID_SENDCOMPLETEPROJECT = 5430;
        public const int STRINGID_APPLICATIONFILES = 5431;
        public const int STRINGID_USERADMINFILES = 5432;
        public const int STRINGID_DRIVERFILES = 5433;
        public const int STRINGID_SENDPROJECT = 5434;
        public const int STRINGID_WRITEBACKUP = 5435;
        public const int STRINGID_RETRY = 5436;
        public const int STRINGID_OBSOLETE = 5437;
        public const int STRINGID_UNABLETOSAVE = 5438;
        public const int STRINGID_UPGRADEPROJECTONLOAD = 5439;
        public const int STRINGID_UPGRADEPROJECTMANUALLY = 5440;
        public const int STRINGID_UPGRADEPROJECTFORCED = 5441;
        public const int STRINGID_UPGRADENOW = 5442;
        public const int STRINGID_DONOTUPGRADE = 5443;
        public const int STRINGID_DONOTPROMPTFORUPGRADE = 5444;
        public const int STRINGID_PROMPTFORUPGRADE = 5445;
        public const int STRINGID_AVAILABLEVERSIONS = 5446;
        public const int STRINGID_SYSTEM = 5447;
        public const int STRINGID_SENDSYSTEMTO = 5448;
        public const int STRINGID_NAMEVALUESEPARATOR = 5449;
        public const int STRINGID_INITIATINGUPDATESYSTEM = 5450;
        public const int STRINGID_DISPLAY = 5451;
        public const int STRINGID_ABOUT = 5452;
        public const int STRINGID_HELP_USERGUIDE = 5453;
        public const int STRINGID_CLOSEPROJECT = 5454;
        public const int STRINGID_EXITMANAGER = 5455;
        public const int STRINGID_PROJECTDNE = 5456;
        public const int STRINGID_HELPDNE = 5457;
        public const int STRINGID_COMMSETUPERROR = 5458;
        public const int STRINGID_COMMSETUPERRORINFO1 = 5459;
        public const int STRINGID_COMMSETUPERRORINFO2 = 5460;
        public const int STRINGID_COMMSETUPERRORINFO3 = 5461;
        public const int STRINGID_UNABLETOSAVEMESSAGE1 = 5462;
        public const int STRINGID_UNABLETOSAVEMESSAGE2 = 5463;
        public const int STRINGID_UNABLETOSAVEMESSAGE3 = 5464;
        public const int STRINGID_UNABLETOSAVEMESSAGE4 = 5465;
        public const int STRINGID_UNABLETOSAVEMESSAGE5 = 5466;
        public const int STRINGID_UNABLETOSAVEMESSAGE6 = 5467;
        public const int STRINGID_HELP_MANAGER = 5469;
        public const int STRINGID_HELP_TECHSUP = 5470;
        public const int STRINGID_DESIGNER = 5471;
        public const int STRINGID_RUNTIME = 5472;
        public const int STRINGID_SHELL = 5473;
        public const int STRINGID_COMM = 5474;
        public const int STRINGID_DESIGNCLIENTSCONNECTED = 5475;
        public const int STRINGID_RUNCLIENTSCONNECTED = 5476;
        public const int STRINGID_MACHINEUPDATEBYOTHERS = 5477;
        public const int STRINGID_SENDSYSTEMSETTINGS = 5478;
        public const int STRINGID_GETSYSTEMSETTINGS = 5479;
        public const int STRINGID_SENDSYSTEMSETTINGSTO = 5480;
        public const int STRINGID_GETSYSTEMSETTINGSPROMPT = 5481;
        public const int STRINGID_UPDATEDRIVERS = 5482;
        public const int STRINGID_SENDDRIVERSTO = 5483;
        public const int STRINGID_ALARMLOG = 5484;
        public const int STRINGID_DISP_SMALL = 5485;
        public const int STRINGID_DISP_MEDIUM = 5486;
        public const int STRINGID_DISP_LARGE = 5487;
        public const int STRINGID_LOCAL_PROJECT_PATH = 5488;
        public const int STRINGID_HELP_COMMSERVER = 5489;
        public const int STRINGID_HELP_XPRESS = 5490;
        public const int STRINGID_PLATFORMCONFLICT = 5491;
        public const int STRINGID_FIRMWARE = 5492;
        public const int STRINGID_FIRMWARE_UPDATE_FAILED = 5493;
        public const int STRINGID_FIRMWARE_NET_WARNING = 5494;
        #endregion Dialog Strings

        #region Custom Messages
        /// <summary>
        /// In decimal, 0x2328 is 9000 and the MRU messages follow at 9001 through 9005, all above
        /// WM_USER (0x0400), where application-defined messages start. List slot n uses WM_MRU1 +
        /// (n - 1); for example, slot 3 is 0x232b.
        /// </summary>
        public const int WM_NEWPROJ = 0x2328;
        public const int WM_MRU1 = 0x2329;
        public const int WM_MRU2 = 0x232a;
        public const int WM_MRU3 = 0x232b;
        public const int WM_MRU4 = 0x232c;
        public const int WM_MRU5 = 0x232d;

		#endregion Custom Messages
	}
    #endregion DEFINES
}
