using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace OfflineHost
{
    /// <summary>
    /// Shared services of the manager: the language strings, the log file, version comparison,
    /// project names, the panel protocol's byte encoding, the firmware images beside the exe and
    /// the calls to the panel's web server. Every member is static.
    /// </summary>
    public static class Helper
    {
        #region Language Strings
        /// <summary>
        /// String id to text, filled once by Init. Hashtable allows any number of readers while
        /// nothing writes, so the worker threads may call GetString.
        /// </summary>
        private static Hashtable m_Strings = new Hashtable();

        /// <summary>
        /// Loads the language file beside the exe: Define.LANGUAGE_FILE_NAME + key +
        /// Define.LANGUAGE_FILE_EXT, e.g. OfflineLanguage_ENU.txt. The key is the HKCU value
        /// Define.LANGUAGE_KEY under Define.REG_ROOT, or Define.LANGUAGE_KEY_DEFAULT when that is
        /// missing; a key without its file falls back to the default. Each line is
        /// id, Define.LANGUAGE_DELIMITER, text, read with CSVDecoder, so a text holding a double
        /// quote must be written as a quoted field with the quote doubled. Lines whose first field
        /// is not a number (a header, a blank line) are skipped. Returns false when no file could
        /// be read or it held no strings; the caller then exits.
        /// </summary>
        public static bool Init()
        {
            try
            {
                string key = Define.LANGUAGE_KEY_DEFAULT;
                try
                {
                    RegistryKey rk = Registry.CurrentUser.OpenSubKey(Define.REG_ROOT, false);
                    if (rk != null)
                    {
                        object value = rk.GetValue(Define.LANGUAGE_KEY);
                        rk.Close();
                        if (value != null && value.ToString().Trim().Length > 0)
                        {
                            key = value.ToString().Trim();
                        }
                    }
                }
                catch
                {
                    // No registry: the default language is used.
                }

                string fileName = GetLanguageFileName(key);
                if (!File.Exists(fileName))
                {
                    fileName = GetLanguageFileName(Define.LANGUAGE_KEY_DEFAULT);
                }

                Hashtable strings = new Hashtable();
                CSVDecoder decoder = new CSVDecoder();
                // ReadAllText drops a byte order mark, so the first id parses like the others.
                decoder.CSV = File.ReadAllText(fileName, Encoding.UTF8);
                while (decoder.ReadLine())
                {
                    if (decoder.GetFieldCount() < 2)
                    {
                        continue;
                    }

                    int id;
                    if (int.TryParse(decoder.GetField(0).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                    {
                        strings[id] = decoder.GetField(1);
                    }
                }

                if (strings.Count == 0)
                {
                    return false;
                }

                m_Strings = strings;
                return true;
            }
            catch (Exception ex)
            {
                LogException(ex, Define.LOG_LEVEL.CRITICAL, "Unable to load the language file");
                return false;
            }
        }

        /// <summary>
        /// The text of a Define.STRINGID_* id. An id the language file lacks, or any id before
        /// Init, gives an empty string.
        /// </summary>
        public static string GetString(int id)
        {
            string text = m_Strings[id] as string;
            return (text == null) ? string.Empty : text;
        }

        private static string GetLanguageFileName(string key)
        {
            return Path.Combine(Application.StartupPath, Define.LANGUAGE_FILE_NAME + key + Define.LANGUAGE_FILE_EXT);
        }
        #endregion Language Strings

        #region Log File
        private static object m_LogLock = new object();

        /// <summary>
        /// Appends one line to Define.LOG_FILE beside the exe: date-time, level, message,
        /// exception type, exception message, each a quoted CSV field. The level is one of
        /// Define.LOG_LEVEL (1 critical, 2 warning, 3 info); other numbers are written as they
        /// are. Called from catch blocks, so it never throws.
        /// </summary>
        public static void LogException(Exception ex, int level, string message)
        {
            string type = string.Empty;
            string text = string.Empty;
            try
            {
                if (ex != null)
                {
                    type = ex.GetType().FullName;
                    text = ex.Message;
                }
            }
            catch
            {
            }
            WriteLog(level, message, type, text);
        }

        /// <summary>
        /// TraceLevel's numbers match Define.LOG_LEVEL: Error 1, Warning 2, Info 3 (Verbose 4).
        /// </summary>
        public static void LogException(Exception ex, TraceLevel level, string message)
        {
            LogException(ex, (int)level, message);
        }

        /// <summary>
        /// Appends a line without an exception; the last two fields stay empty. Never throws.
        /// </summary>
        public static void LogMessage(int level, string message)
        {
            WriteLog(level, message, string.Empty, string.Empty);
        }

        private static void WriteLog(int level, string message, string exceptionType, string exceptionMessage)
        {
            try
            {
                string levelName;
                switch (level)
                {
                    case Define.LOG_LEVEL.CRITICAL: levelName = "CRITICAL"; break;
                    case Define.LOG_LEVEL.WARNING:  levelName = "WARNING"; break;
                    case Define.LOG_LEVEL.INFO:     levelName = "INFO"; break;
                    default: levelName = level.ToString(CultureInfo.InvariantCulture); break;
                }

                string line = CsvField(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)) + "," +
                              CsvField(levelName) + "," +
                              CsvField(message) + "," +
                              CsvField(exceptionType) + "," +
                              CsvField(exceptionMessage) + Environment.NewLine;

                lock (m_LogLock)
                {
                    File.AppendAllText(Path.Combine(Application.StartupPath, Define.LOG_FILE), line, Encoding.UTF8);
                }
            }
            catch
            {
                // Logging must never fail its caller.
            }
        }

        /// <summary>
        /// Quotes a field, doubling inner quotes; line breaks become spaces so that each entry
        /// stays on one line.
        /// </summary>
        private static string CsvField(string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }
            value = value.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
        #endregion Log File

        #region Versions
        /// <summary>
        /// Compares two dotted versions part by part as numbers ("1.10" is above "1.9", a missing
        /// part counts as 0, so "1.6" equals "1.6.0"). Returns a negative number, 0 or a positive
        /// number like CompareTo. A version that is not known - null, empty, starting with '-'
        /// (e.g. "-1" or "-1.-1.-1"), the "unavailable" text (5229) or one without any digit -
        /// ranks below every real version, and two such versions are equal.
        /// </summary>
        public static int CompareVersions(string version1, string version2)
        {
            bool known1 = IsKnownVersion(version1);
            bool known2 = IsKnownVersion(version2);
            if (!known1 || !known2)
            {
                return (known1 ? 1 : 0) - (known2 ? 1 : 0);
            }

            string[] parts1 = version1.Trim().Split('.');
            string[] parts2 = version2.Trim().Split('.');
            int count = Math.Max(parts1.Length, parts2.Length);
            for (int i = 0; i < count; i++)
            {
                long part1 = (i < parts1.Length) ? VersionPart(parts1[i]) : 0;
                long part2 = (i < parts2.Length) ? VersionPart(parts2[i]) : 0;
                if (part1 != part2)
                {
                    return (part1 < part2) ? -1 : 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Compares version major1.minor1.build1 with major2.minor2.build2, the first three
        /// arguments being one version and the last three the other, e.g.
        /// CompareVersions(1, 5, 0, 1, 6, 0) is negative. A negative part (-1: not read from the
        /// machine yet) sorts below 0.
        /// </summary>
        public static int CompareVersions(int major1, int minor1, int build1, int major2, int minor2, int build2)
        {
            if (major1 != major2)
            {
                return major1.CompareTo(major2);
            }
            if (minor1 != minor2)
            {
                return minor1.CompareTo(minor2);
            }
            return build1.CompareTo(build2);
        }

        private static bool IsKnownVersion(string version)
        {
            if (version == null)
            {
                return false;
            }
            version = version.Trim();
            if (version.Length == 0 || version[0] == '-' || version == GetString(Define.STRINGID_UNAVAILABLE))
            {
                return false;
            }
            foreach (char c in version)
            {
                if (char.IsDigit(c))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The number at the start of a part ("3" of "3beta"); a part without one counts as 0.
        /// </summary>
        private static long VersionPart(string part)
        {
            part = part.Trim();
            int length = 0;
            while (length < part.Length && length < 18 && part[length] >= '0' && part[length] <= '9')
            {
                length++;
            }
            return (length == 0) ? 0 : long.Parse(part.Substring(0, length), CultureInfo.InvariantCulture);
        }
        #endregion Versions

        #region Project Names
        /// <summary>
        /// Returns fullPath itself when no project of that name exists in its folder, otherwise
        /// the first free "Name (2).lrp", "Name (3).lrp", ... in the same folder. Names are
        /// compared ignoring case, as on Windows.
        /// </summary>
        public static string GetProjectAutoname(string fullPath)
        {
            string folder = Path.GetDirectoryName(fullPath);
            if (folder == null)
            {
                folder = string.Empty;
            }
            string extension = Path.GetExtension(fullPath);
            if (extension.Length == 0)
            {
                extension = Define.PROJECT_EXT;
            }
            string name = Path.GetFileNameWithoutExtension(fullPath);

            if (!IsProjectFileTaken(folder, name + extension))
            {
                return fullPath;
            }

            for (int n = 2; ; n++)
            {
                string candidate = name + " (" + n.ToString(CultureInfo.InvariantCulture) + ")";
                if (!IsProjectFileTaken(folder, candidate + extension))
                {
                    return Path.Combine(folder, candidate + extension);
                }
            }
        }

        /// <summary>
        /// Checks a project name typed by the user and shows the reason in a message box when it
        /// is refused: empty (5329), longer than Define.PROJECT_MAX_LENGTH (5330), holding one of
        /// Define.PROJECT_INVALID_CHARS (5331), starting with a dot or a space (5332; the scratch
        /// folders are the names that start with a dot), or, when folder is not empty, already
        /// used by a project file in folder (5333, compared ignoring case). An empty folder checks
        /// the name only.
        /// </summary>
        public static bool ValidateProjectName(string name, string folder)
        {
            if (name == null || name.Length == 0)
            {
                MessageBox.Show(GetString(Define.STRINGID_PROJECTNAMEEMPTY), Define.APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (name.Length > Define.PROJECT_MAX_LENGTH)
            {
                MessageBox.Show(string.Format(GetString(Define.STRINGID_PROJECTNAMETOOLONG), Define.PROJECT_MAX_LENGTH), Define.APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (name.IndexOfAny(Define.PROJECT_INVALID_CHARS.ToCharArray()) >= 0)
            {
                MessageBox.Show(string.Format(GetString(Define.STRINGID_PROJECTNAMEINVALIDCHAR), Define.PROJECT_INVALID_CHARS), Define.APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (name[0] == '.' || char.IsWhiteSpace(name[0]))
            {
                MessageBox.Show(string.Format(GetString(Define.STRINGID_PROJECTNAMEINVALIDSTARTCHAR), name[0]), Define.APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (folder != null && folder.Length > 0 && IsProjectFileTaken(folder, name + Define.PROJECT_EXT))
            {
                MessageBox.Show(GetString(Define.STRINGID_PROJECTNAMEEXISTS), Define.APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when folder holds fileName, compared ignoring case.
        /// </summary>
        private static bool IsProjectFileTaken(string folder, string fileName)
        {
            string path = (folder.Length > 0) ? Path.Combine(folder, fileName) : fileName;
            if (File.Exists(path) || Directory.Exists(path))
            {
                return true;
            }
            try
            {
                string directory = (folder.Length > 0) ? folder : Directory.GetCurrentDirectory();
                if (Directory.Exists(directory))
                {
                    foreach (string entry in Directory.GetFileSystemEntries(directory))
                    {
                        if (string.Compare(Path.GetFileName(entry), fileName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
                // An unreadable folder only loses the case-insensitive part of the check.
            }
            return false;
        }
        #endregion Project Names

        #region Panel Protocol Encoding
        /// <summary>
        /// Returns a new buffer growBy bytes longer than bytes, holding its bytes at the start.
        /// A null buffer counts as empty.
        /// </summary>
        public static byte[] ResizeByteArray(byte[] bytes, int growBy)
        {
            int length = (bytes == null) ? 0 : bytes.Length;
            byte[] resized = new byte[length + Math.Max(0, growBy)];
            if (length > 0)
            {
                Array.Copy(bytes, resized, length);
            }
            return resized;
        }

        /// <summary>
        /// The "mun" encoding of the core protocol (the panel's greeting "mun" asks for it, "nom"
        /// for plain UTF-8; the greeting itself is always plain). The text is encoded as UTF-8 and
        /// byte i of the message is XORed with the key byte (0xA7 + 0x3D * i) mod 256, counted
        /// from the first byte of the whole request or reply. XOR makes the same operation undo
        /// it, so the panel side uses it both ways too.
        /// </summary>
        public static byte[] GetMungledBytes(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes((text == null) ? string.Empty : text);
            Mungle(bytes, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Decodes the first count bytes of a "mun" reply (see GetMungledBytes) to text. The
        /// buffer itself is left as it was.
        /// </summary>
        public static string GetUnmungledString(byte[] bytes, int count)
        {
            if (bytes == null)
            {
                return string.Empty;
            }
            count = Math.Max(0, Math.Min(count, bytes.Length));
            byte[] plain = new byte[count];
            Array.Copy(bytes, plain, count);
            Mungle(plain, count);
            return Encoding.UTF8.GetString(plain, 0, count);
        }

        private const byte MUNGLE_KEY_START = 0xA7;
        private const byte MUNGLE_KEY_STEP = 0x3D;

        private static void Mungle(byte[] bytes, int count)
        {
            byte key = MUNGLE_KEY_START;
            for (int i = 0; i < count; i++)
            {
                bytes[i] ^= key;
                key = unchecked((byte)(key + MUNGLE_KEY_STEP));
            }
        }
        #endregion Panel Protocol Encoding

        #region Firmware Files
        /// <summary>
        /// Form1's parser keeps its records in static fields, so two reads must not overlap.
        /// </summary>
        private static object m_BinFileLock = new object();

        /// <summary>
        /// Reads the versions of a firmware image with FirmwareBinVer.Form1.GetBinFileVersionB.
        /// It does not throw: Form1.GetBinFileVersionB gives formatType NotFound (IsValid false)
        /// for a missing file, or one that cannot be opened or read.
        /// </summary>
        public static FirmwareBinVer.Form1.VersionInfo GetBinFileVersionB(string binFilePath)
        {
            lock (m_BinFileLock)
            {
                return FirmwareBinVer.Form1.GetBinFileVersionB(binFilePath);
            }
        }

        /// <summary>
        /// Lists the firmware images (*.bin in System Files\Bin beside the exe) that can be sent
        /// to the machine: every image whose version could be read and whose firmware version is
        /// not older than the machine's (all readable images while the machine's version is not
        /// known). Each entry is "file name (firmware version)", e.g. "nk_1_6_3.bin (1.6.3.12)",
        /// sorted by file name; formSendFirmware splits it at " (". An empty list means the
        /// machine already runs the newest firmware there is. currentFilePath and
        /// currentFileName name the listed image that holds the machine's own firmware version
        /// (compared on the parts the machine reported), or are empty when none does.
        /// </summary>
        public static void GetFirmwareFilenames(RemoteMachineInfo machineInfo, out ArrayList fileNames, out string currentFilePath, out string currentFileName)
        {
            fileNames = new ArrayList();
            currentFilePath = string.Empty;
            currentFileName = string.Empty;

            try
            {
                string folder = Path.Combine(Application.StartupPath, Path.Combine(Define.SYSTEMFILES_FOLDER_NAME, Define.SYSTEMFILES_BIN_FOLDER_NAME));
                if (!Directory.Exists(folder))
                {
                    return;
                }

                // The machine's firmware version as far as it is known: "1.6.3.12", "1.6.3", or
                // "" while it has not been read (-1).
                int[] machineParts = new int[] { machineInfo.FirmwareVersion1, machineInfo.FirmwareVersion2, machineInfo.FirmwareVersion3, machineInfo.FirmwareVersion4 };
                string machineVersion = string.Empty;
                int machinePartCount = 0;
                while (machinePartCount < machineParts.Length && machineParts[machinePartCount] >= 0)
                {
                    machineVersion += ((machinePartCount > 0) ? "." : string.Empty) + machineParts[machinePartCount].ToString(CultureInfo.InvariantCulture);
                    machinePartCount++;
                }

                string[] files = Directory.GetFiles(folder, "*" + Define.SYSTEM_EXT);
                Array.Sort(files, StringComparer.OrdinalIgnoreCase);
                foreach (string file in files)
                {
                    FirmwareBinVer.Form1.VersionInfo info = GetBinFileVersionB(file);
                    if (!info.IsValid)
                    {
                        continue;
                    }

                    string fileName = Path.GetFileName(file);
                    if (machinePartCount == 0)
                    {
                        fileNames.Add(fileName + " (" + info.firmwareVersion + ")");
                        continue;
                    }

                    // Only the parts the machine reported are compared.
                    string[] parts = info.firmwareVersion.Split('.');
                    string comparable = string.Join(".", parts, 0, Math.Min(parts.Length, machinePartCount));
                    int compare = CompareVersions(comparable, machineVersion);
                    if (compare >= 0)
                    {
                        fileNames.Add(fileName + " (" + info.firmwareVersion + ")");
                        if (compare == 0 && currentFileName.Length == 0)
                        {
                            currentFilePath = file;
                            currentFileName = fileName;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to list the firmware files");
            }
        }
        #endregion Firmware Files

        #region Xpress Web
        // Calls to the panel's web server (firmware newer than 1.6.0), plain HTTP GET on port 80,
        // with no proxy and a 10 second time-out. Query values are URL-escaped; the reply body is
        // UTF-8 text.
        //
        //   GET http://<ip>/xpressweb/session
        //       -> 200, body: a new session id (surrounding white space is ignored; an empty
        //          body is a failure).
        //   GET http://<ip>/xpressweb/login?sid=<sid>&user=<user>&password=<password>
        //       -> 200 when the login is accepted; a non-empty body is the session id to use from
        //          then on, an empty body keeps the old one. 401 or 403 when it is refused.
        //   GET http://<ip>/xpressweb/network?sid=<sid>
        //       -> 200, body: the SQL statements that restore the panel's network settings.
        //   GET http://<ip>/xpressweb/timedate?sid=<sid>
        //       -> 200, body: the SQL statements that restore the panel's time/date settings.
        //          The caller appends this body directly after the network body, so each body
        //          should end its last statement with ";" and a line break.
        //
        // Any of them: 401 or 403 -> AccessDenied; another HTTP status -> Failed; no connection
        // or no reply in time -> NotConnected.

        /// <summary>
        /// Result of an Xpress web call.
        /// </summary>
        public enum XpressWebStatus
        {
            Succeeded,
            AccessDenied,
            NotConnected,
            Failed
        }

        private const int XPRESSWEB_TIMEOUT = 10000;

        /// <summary>
        /// Opens a session on the panel's web server; sessionId receives its id.
        /// </summary>
        public static XpressWebStatus XpressWebGetSessionID(string ipAddress, ref string sessionId)
        {
            string body = string.Empty;
            XpressWebStatus status = XpressWebRequest(ipAddress, "/xpressweb/session", ref body);
            if (status == XpressWebStatus.Succeeded)
            {
                if (body.Trim().Length == 0)
                {
                    return XpressWebStatus.Failed;
                }
                sessionId = body.Trim();
            }
            return status;
        }

        /// <summary>
        /// Logs the session in as username; the panel may hand back a new session id.
        /// </summary>
        public static XpressWebStatus XpressWebLogin(string ipAddress, ref string sessionId, string username, string password)
        {
            string body = string.Empty;
            XpressWebStatus status = XpressWebRequest(ipAddress,
                "/xpressweb/login?sid=" + Escape(sessionId) + "&user=" + Escape(username) + "&password=" + Escape(password),
                ref body);
            if (status == XpressWebStatus.Succeeded && body.Trim().Length > 0)
            {
                sessionId = body.Trim();
            }
            return status;
        }

        /// <summary>
        /// Fetches the SQL that restores the panel's network settings.
        /// </summary>
        public static XpressWebStatus XpressWebGetNetworkSettings(string ipAddress, ref string sessionId, ref string sql)
        {
            return XpressWebGetSql(ipAddress, "/xpressweb/network?sid=" + Escape(sessionId), ref sql);
        }

        /// <summary>
        /// Fetches the SQL that restores the panel's time and date settings.
        /// </summary>
        public static XpressWebStatus XpressWebGetTimeDateSettings(string ipAddress, ref string sessionId, ref string sql)
        {
            return XpressWebGetSql(ipAddress, "/xpressweb/timedate?sid=" + Escape(sessionId), ref sql);
        }

        private static XpressWebStatus XpressWebGetSql(string ipAddress, string pathAndQuery, ref string sql)
        {
            string body = string.Empty;
            XpressWebStatus status = XpressWebRequest(ipAddress, pathAndQuery, ref body);
            if (status == XpressWebStatus.Succeeded)
            {
                sql = body;
            }
            return status;
        }

        private static string Escape(string value)
        {
            return Uri.EscapeDataString((value == null) ? string.Empty : value);
        }

        private static XpressWebStatus XpressWebRequest(string ipAddress, string pathAndQuery, ref string body)
        {
            // An HTTP/1.0 GET on a socket of its own, read to its end: Mono's HttpWebRequest here
            // could stop reading replies for the rest of the process, each call then waiting out
            // its time-out although the panel had answered.
            string reply;
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    IAsyncResult connecting = client.BeginConnect(ipAddress, 80, null, null);
                    if (!connecting.AsyncWaitHandle.WaitOne(XPRESSWEB_TIMEOUT))
                    {
                        throw new TimeoutException("No connection within the time-out");
                    }
                    client.EndConnect(connecting);
                    client.SendTimeout = XPRESSWEB_TIMEOUT;
                    client.ReceiveTimeout = XPRESSWEB_TIMEOUT;
                    NetworkStream stream = client.GetStream();
                    byte[] request = Encoding.ASCII.GetBytes("GET " + pathAndQuery + " HTTP/1.0\r\nHost: " + ipAddress + "\r\n\r\n");
                    stream.Write(request, 0, request.Length);
                    MemoryStream data = new MemoryStream();
                    stream.CopyTo(data);
                    reply = Encoding.UTF8.GetString(data.ToArray());
                }
            }
            catch (Exception ex)
            {
                LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to reach the Xpress web server of " + ipAddress);
                return XpressWebStatus.NotConnected;
            }

            // "HTTP/1.x <code> <reason>", the headers, an empty line, then the body.
            int headersEnd = reply.IndexOf("\r\n\r\n");
            string[] statusLine = reply.Split(new char[] { ' ' }, 3);
            int code = 0;
            if (headersEnd >= 0 && statusLine.Length > 1)
            {
                int.TryParse(statusLine[1], NumberStyles.None, CultureInfo.InvariantCulture, out code);
            }
            if (code == 401 || code == 403)
            {
                return XpressWebStatus.AccessDenied;
            }
            if (code != 200)
            {
                LogException(new Exception("HTTP status " + code), Define.LOG_LEVEL.WARNING, "Xpress web request " + pathAndQuery.Split('?')[0] + " to " + ipAddress + " failed");
                return XpressWebStatus.Failed;
            }
            body = reply.Substring(headersEnd + 4);
            return XpressWebStatus.Succeeded;
        }
        #endregion Xpress Web
    }
}
