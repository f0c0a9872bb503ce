/*
 * Holds what the host knows about one remote machine: its address, core port, credentials, enabled
 * project components, connection state and reported platform and firmware versions. The
 * constructor sets sentinel defaults (-1 for the port and every version part, empty strings,
 * IPAddress.None) and numbers each instance from a static counter. Equals and the == and !=
 * operators built on it compare only the machine name, core port and the StoredMachine and Flash
 * flags, while the hash code is the per-instance number.
 */
using System;
using System.Net;


namespace OfflineHost
{
	public class RemoteMachineInfo
	{
		/*************************************************************************/
		public string		MachineName;
		public IPAddress	ipAddress;
		public int			CorePort;
		public bool			StoredMachine;
		public bool			Flash;
		public string		RemoteUsername;
		public string		RemotePassword;
		public bool			UseRemoteStartupUser;
		public bool[]		ProjectComponents;
		public Types.TriState	Connected;

		/// <summary>
		/// Creation-order number taken from Counter: the first instance gets 0, the next 1, and so
		/// on. Only GetHashCode reads it.
		/// </summary>
		private int			ID;
		static int			Counter = 0;

		public bool			Mungle;

		// Platform Version and Device Firmware Version
		public int			PlatformVersion1;
		public int			PlatformVersion2;
		public int			PlatformVersion3;
		public int			PlatformVersion4;

		public int			FirmwareVersion1;
		public int			FirmwareVersion2;
		public int			FirmwareVersion3;
		public int			FirmwareVersion4;

		public long			FreeDiskSpace;

		public string		PreviousProjectName;


		/*************************************************************************/
		public RemoteMachineInfo()
		{
			this.MachineName			= string.Empty;
			this.ipAddress				= IPAddress.None;
			this.CorePort				= -1;
			this.StoredMachine			= false;
			this.Flash					= false;
			this.RemoteUsername			= string.Empty;
			this.RemotePassword			= string.Empty;
			this.UseRemoteStartupUser	= true;

			this.ProjectComponents = new bool[Define.PROJECT_COMPONENT_COUNT];

			// If ALARMLOGDB_NAME_INDEX lies outside the array, no entry matches and every
			// component starts enabled.
			for (int i = 0; i < this.ProjectComponents.Length; i++)
			{
				if (i == Define.ALARMLOGDB_NAME_INDEX)
				{
					this.ProjectComponents[i] = false;
				}
				else
				{
					this.ProjectComponents[i] = true;
				}
			}

			this.Connected				= Types.TriState.tsFalse;
			this.Mungle					= false;

			this.FirmwareVersion1		= -1;
			this.FirmwareVersion2		= -1;
			this.FirmwareVersion3		= -1;
			this.FirmwareVersion4		= -1;

			this.PlatformVersion1		= -1;
			this.PlatformVersion2		= -1;
			this.PlatformVersion3		= -1;
			this.PlatformVersion4		= -1;

			this.FreeDiskSpace			= 0;

			this.PreviousProjectName	= String.Empty;

			this.ID = Counter;
			Counter++;
		}

		/*************************************************************************/
		public override bool Equals(object obj)
		{
			// Null or an object of another type is never equal.
			RemoteMachineInfo info = obj as RemoteMachineInfo;
			// Casting to object compares references directly instead of going through the
			// overloaded == operator, which itself calls Equals.
			if ((object)info == null)
			{
				return false;
			}

			// The name may match either the other machine's name or the text form of its
			// ipAddress, so a machine whose name is another's address text counts as equal when
			// port and flags agree. Credentials, versions, disk space and connection state are not
			// compared.
			if	(this.MachineName == info.MachineName || this.MachineName == info.ipAddress.ToString())
			{
				if (this.CorePort == info.CorePort && this.StoredMachine == info.StoredMachine && this.Flash == info.Flash)
				{
					return true;
				}
			}

			return false;
		}

		/*************************************************************************/
		public static bool operator == (RemoteMachineInfo rmi1, RemoteMachineInfo rmi2)
		{
			// A null left operand equals only null.
			if ((object)rmi1 == null)
			{
				return ((object)rmi2 == null);
			}
			// A null right operand reaches Equals, which returns false.
			return (rmi1.Equals(rmi2));
		}

		/*************************************************************************/
		public static bool operator != (RemoteMachineInfo rmi1, RemoteMachineInfo rmi2)
		{
			return (!(rmi1 == rmi2));
		}

		/*************************************************************************/
		public override int GetHashCode()
		{

			return this.ID;
		}
	}
}
