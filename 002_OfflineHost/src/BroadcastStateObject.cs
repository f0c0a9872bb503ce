using System.Net.Sockets; 

namespace OfflineHost
{
	/// <summary>
	/// Stores broadcast state for an asynchronous broadcast session.
	/// </summary>
	internal class BroadcastStateObject
	{
		// Client  socket.
		public Socket	m_Socket					= null;
		// Receive buffer.
		public byte[]	m_ResponseBytes;

		/// <summary>
		/// Receive buffer is fixed at 1024 bytes per broadcast read.
		/// </summary>
		public BroadcastStateObject(Socket socket)
		{
			m_Socket			= socket;
			m_ResponseBytes		= new byte[Define.RESPONSE_BUFFER_SIZE];
		}
	}
} // namespace OfflineHost
