/*
 * Groups the enumerations shared across the host: three- and four-valued result states and numeric
 * identifiers for system variables.
 */
using System.Windows.Forms;
using System.Management;

namespace OfflineHost
{
	public class Types
	{
		//***************************************************
		public Types()
		{
		}

		//***************************************************
		public enum QuadState
		{
			qsTrue,
			qsFalse,
			qsError,
			qsUnknown
		}

		//***************************************************
		public enum SystemVariable
		{
			/// <summary>
			/// Later members count up from here, so SV_PATH_FIRST is 0x1001 and SV_PATH_WEB is
			/// 0x1002. The FIRST and LAST members mark group bounds, and inserting a member shifts
			/// every value after it.
			/// </summary>
			SV_NATIVE_VARS_FIRST = 0x1000,

			SV_PATH_FIRST,
			SV_PATH_WEB,
			SV_PATH_PROJECT_NAME,
			SV_PATH_PROJECT_PATH,
			SV_PATH_DATASOURCES,
			SV_PATH_DRIVERPACKAGES,
			SV_PATH_SYSTEM,
			SV_PATH_STYLES,
			SV_PATH_MEM_TEMP,
			SV_PATH_FTP_TEMP,
			SV_PATH_KEP_DRIVERS,
			SV_PATH_COMMSERVER_TEMPLATES,
			SV_PATH_HELP,
			SV_PATH_PERSISTENT_ROOT,
			SV_PATH_WINDOWS_ROOT,
			SV_PATH_LAST,

			SV_PORT_FIRST,
			SV_PORT_WEB,
			SV_PORT_CORE,
			SV_PORT_LAST,

			SV_NATIVE_VARS_LAST,

			SV_NONNATIVE_VARS_FIRST,

			SV_NONNATIVE_VARS_LAST,
		}

		//***************************************************
		public enum TriState
		{
			tsTrue,
			tsFalse,
			tsError
		}
	}
}
