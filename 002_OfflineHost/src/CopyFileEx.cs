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

	/// <summary>
	/// Copies a file in blocks, reporting each block to a CopyFileCallback that may cancel it.
	/// </summary>
	public sealed class FileUtilities
	{
		private FileUtilities() {}

		/// <summary>
		/// Cancel removes the partial copy and throws OperationCanceledException; Stop keeps what
		/// was written and returns; Quiet goes on without further callbacks.
		/// </summary>
		public static void CopyFile(FileInfo source, FileInfo destination, CopyFileOptions options, CopyFileCallback callback, object state)
		{
			if ((options & CopyFileOptions.FailIfDestinationExists) != 0 && destination.Exists)
				throw new IOException(destination.FullName + " already exists");

			bool cancelled = false;
			using (FileStream input = source.OpenRead())
			using (FileStream output = new FileStream(destination.FullName, FileMode.Create, FileAccess.Write))
			{
				byte[] buffer = new byte[65536];
				long total = input.Length, done = 0;
				int read;
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					output.Write(buffer, 0, read);
					done += read;
					if (callback == null)
						continue;
					CopyFileCallbackAction action = callback(source, destination, state, total, done);
					if (action == CopyFileCallbackAction.Quiet)
						callback = null;
					else if (action == CopyFileCallbackAction.Stop)
						return;
					else if (action == CopyFileCallbackAction.Cancel)
					{
						cancelled = true;
						break;
					}
				}
			}
			if (cancelled)
			{
				destination.Delete();
				throw new OperationCanceledException("Copy of " + source.FullName + " cancelled");
			}
		}
	}
} // namespace OfflineHost
