using System;
using System.Collections;

namespace OfflineHost
{
	/// <summary>
	/// Summary description for TransferData.
	/// </summary>
	public class TransferData
	{
		public bool					Put;					// Indicates if we are putting or getting
		public uint					Items;					// Number of items within the transfercomplete frame
		public string				CompressedProjectPath;	// Path to compressed project
		public ArrayList			Drivers;				// List of Drivers
		public string				SystemFileName;			// Name of System file
		public System.Windows.Forms.ListViewItem RemoteItem;// Remote Startup Item (if a PUT)
		public string				LocalProjectName;		// Local Project Name (if a PUT)
		public string				SQL;					// SQL

		/// <summary>
		/// Defaults describe a put with no items, no drivers and empty paths.
		/// </summary>
		public TransferData()
		{
			Put						= true;
			Items					= 0;
			CompressedProjectPath	= System.String.Empty;
			Drivers					= new ArrayList();
			SystemFileName			= System.String.Empty;
			LocalProjectName		= System.String.Empty;
			SQL						= System.String.Empty;
		}
	}

	/// <summary>
	/// Nesting counter shared by all instances: only the outermost Start disables the controls and
	/// only the last Dispose re-enables them, so each Start must be paired with exactly one
	/// Dispose.
	/// </summary>
	public class AtomicAction : IDisposable
	{
		public formMain.EnableAllControlsDelegate EnableAllControls;
		public formMain.ReinitProgressBarDelegate ReinitProgressBar;
		private static int ActomicActionCount = 0;

		public AtomicAction()
		{
		}

		/// <summary>
		/// Both delegates must be set before Start is called, or the first call throws.
		/// </summary>
		public void Start()
		{
			if (ActomicActionCount == 0)
			{
				ReinitProgressBar();
				EnableAllControls(false);
			}

			++ActomicActionCount;
		}

		public void Dispose()
		{
			// Uses <= 1 rather than == 1, so an extra Dispose still re-enables the controls,
			// though the count then goes below zero.
			if (ActomicActionCount <= 1)
			{
				ReinitProgressBar();
				EnableAllControls(true);
			}

			--ActomicActionCount;
		}
	}
} // namespace OfflineHost
