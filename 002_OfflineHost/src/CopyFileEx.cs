using System;
using System.IO;

namespace OfflineHost
{
	/// <summary>
	/// Returned action tells the copy whether to continue, cancel, stop or go quiet.
	/// </summary>
	public delegate CopyFileCallbackAction CopyFileCallback( System.IO.FileInfo source, System.IO.FileInfo destination, object state, long totalFileSize, long totalBytesTransferred);

	/// <summary>
	/// Action returned from a CopyFileCallback.
	/// </summary>
	public enum CopyFileCallbackAction 
	{
		Continue,
		Cancel,
		Stop,
		Quiet
	}

	/// <summary>
	/// Options for the CopyFileEx and MoveFileWithProgress  functions
	/// </summary>
	[Flags]
	public enum CopyFileOptions 
	{
		None                                = 0x00000000,
		FailIfDestinationExists             = 0x00000001,
		Restartable                         = 0x00000002,
		AllowDecryptedDestination           = 0x00000008,
		/// <summary>
		/// All is the OR of the three non-zero flags: 1 | 2 | 8 = 0x0b.
		/// </summary>
		All							        = 0x0000000b,
	}
} // namespace OfflineHost
