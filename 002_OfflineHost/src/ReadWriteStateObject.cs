using System;
using System.Net.Sockets; 
using System.Windows.Forms;

namespace OfflineHost
{
	/// <summary>
	/// Stores read/write state for an asynchronous connnection to a remote host 
	/// </summary>
	internal class ReadWriteStateObject
	{
		// NetworkStream used to read/write the data
		public NetworkStream	m_NetworkStream		= null;		
		// Receive buffer.
		public byte[]			m_ResponseBytes;
		// Remote Item (ListViewItem)
		public ListViewItem		m_Item;
		// Type of remote item.
		public int				m_Type;

		/// <summary>
		/// m_Type starts at -1 until the caller sets the type of the remote item.
		/// </summary>
		public ReadWriteStateObject(NetworkStream networkStream)
		{
			m_NetworkStream		= networkStream;
			m_ResponseBytes		= new byte[Define.RESPONSE_BUFFER_SIZE];
			m_Type				= -1;
		}
	}
} // namespace OfflineHost
