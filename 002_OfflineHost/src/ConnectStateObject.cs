using System;
using System.Net.Sockets;
using System.Windows.Forms;

namespace OfflineHost
{
	/// <summary>
	/// Stores connnection state for an asynchronous connection to a remote host 
	/// </summary>
	internal class ConnectStateObject
	{
		// Client socket
		public Socket			m_Socket			= null;		
		// Remote Item (ListViewItem)
		public ListViewItem		m_Item;
		// Type of remote item.
		public int				m_Type;

		/// <summary>
		/// m_Type starts at -1 until the caller assigns a type; m_Item is left null.
		/// </summary>
		public ConnectStateObject(Socket socket)
		{
			m_Socket			= socket;
			m_Type				= -1;
		}
	}
} // namespace OfflineHost
