// Stand-in for WMI (System.Management), which Mono lacks: the Win32_LogicalDisk queries the
// manager makes, answered from the machine's own file systems through DriveInfo. The setting
// OFFLINEHOST_REMOVABLE lists folders (separated by ':') that stand for mounted flash cards.
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
	/// <summary>
	/// One Win32_LogicalDisk: Name, DeviceID, Size, FreeSpace and DriveType of a mounted drive.
	/// </summary>
	public class ManagementObject
	{
		private string m_Path;
		private Hashtable m_Properties = new Hashtable();

		/// <summary>
		/// A path such as win32_logicaldisk.deviceid="C:"; on Linux the device id is the mount
		/// point followed by a colon, e.g. "/:".
		/// </summary>
		public ManagementObject(string path)
		{
			m_Path = path;
		}

		internal ManagementObject(DriveInfo drive)
		{
			Fill(drive);
		}

		internal ManagementObject(string card, DriveInfo drive)
		{
			Fill(drive);
			m_Properties["name"] = card;
			m_Properties["deviceid"] = card;
			m_Properties["drivetype"] = 2u;
		}

		public object this[string propertyName]
		{
			get { return m_Properties[propertyName.ToLowerInvariant()]; }
		}

		/// <summary>
		/// Reads the disk the path names; throws ManagementException when there is none.
		/// </summary>
		public void Get()
		{
			Match match = Regex.Match(m_Path ?? "", "^win32_logicaldisk\\.deviceid=\"(.*):\"$", RegexOptions.IgnoreCase);
			if (!match.Success)
				throw new ManagementException("Not found: " + m_Path);
			string root = match.Groups[1].Value;
			if (Path.DirectorySeparatorChar == '\\' || root.Length == 1 && char.IsLetter(root[0]))
				root += ":\\";
			DriveInfo drive = new DriveInfo(root);
			if (!drive.IsReady)
				throw new ManagementException("Not ready: " + m_Path);
			Fill(drive);
		}

		private void Fill(DriveInfo drive)
		{
			m_Properties["name"] = drive.Name.TrimEnd('\\');
			m_Properties["deviceid"] = m_Properties["name"];
			m_Properties["size"] = (ulong)drive.TotalSize;
			m_Properties["freespace"] = (ulong)drive.AvailableFreeSpace;
			m_Properties["drivetype"] = drive.DriveType == DriveType.Removable ? 2u : 3u;
		}
	}

	/// <summary>
	/// Runs "SELECT ... FROM Win32_LogicalDisk [WHERE DriveType=n]" over the mounted drives.
	/// </summary>
	public class ManagementObjectSearcher
	{
		private string m_Query;

		public ManagementObjectSearcher(string query)
		{
			m_Query = query;
		}

		public ManagementObjectCollection Get()
		{
			if (m_Query.IndexOf("Win32_LogicalDisk", StringComparison.OrdinalIgnoreCase) < 0)
				throw new ManagementException("Invalid class: " + m_Query);
			Match where = Regex.Match(m_Query, "DriveType\\s*=\\s*(\\d+)", RegexOptions.IgnoreCase);
			ArrayList found = new ArrayList();
			foreach (DriveInfo drive in DriveInfo.GetDrives())
			{
				if (!drive.IsReady)
					continue;
				ManagementObject disk = new ManagementObject(drive);
				if (!where.Success || disk["DriveType"].ToString() == where.Groups[1].Value)
					found.Add(disk);
			}
			string cards = Environment.GetEnvironmentVariable("OFFLINEHOST_REMOVABLE");
			foreach (string card in (cards ?? "").Split(new char[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries))
			{
				ManagementObject disk = new ManagementObject(card, new DriveInfo(Path.GetPathRoot(Path.GetFullPath(card))));
				if (!where.Success || disk["DriveType"].ToString() == where.Groups[1].Value)
					found.Add(disk);
			}
			return new ManagementObjectCollection(found);
		}

		/// <summary>
		/// Nothing is held between queries here.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public class ManagementObjectCollection : IEnumerable
	{
		private ArrayList m_Objects;

		internal ManagementObjectCollection(ArrayList objects)
		{
			m_Objects = objects;
		}

		public IEnumerator GetEnumerator()
		{
			return m_Objects.GetEnumerator();
		}

		public void Dispose()
		{
			m_Objects.Clear();
		}
	}

	public class ManagementException : Exception
	{
		public ManagementException(string message) : base(message)
		{
		}
	}
}
