using System.Runtime.InteropServices;

namespace OfflineHost
{
    /// <summary>
    /// Summary description for OfflineServer.
    /// </summary>
    public class OfflineServer
    {
        /// <summary>
        /// Start the web server
        /// </summary>
        [DllImport("OfflineServer.dll", CharSet=CharSet.Auto)]
        public static extern bool StartWebServer();

        /// <summary>
        /// Stop the web server
        /// </summary>
        [DllImport("OfflineServer.dll", CharSet=CharSet.Auto)]
        public static extern bool StopWebServer();

        /// <summary>
        /// Is the web server running? (used to kill the host app if it is running in host only mode)
        /// </summary>
        [DllImport("OfflineServer.dll", CharSet=CharSet.Auto)]
        public static extern bool IsWebServerRunning();

        /// <summary>
        /// Connects the manger to the web server
        /// </summary>
        [DllImport("OfflineServer.dll", CharSet=CharSet.Auto)]
        public static extern int WebServerConnect();

        /// <summary>
        /// Inits the OfflineServer code.  Must be called before any other call.
        /// </summary>
        [DllImport("OfflineServer.dll", CharSet=CharSet.Ansi)]
        public static extern bool InitServer(string DLLPath);

        /// <summary>
        /// Every member is a static import, so instances hold no state.
        /// </summary>
        public OfflineServer()
        {
           
        }
    }
} // namespace OfflineHost
