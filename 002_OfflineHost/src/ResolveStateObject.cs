using System;
using System.Net.Sockets;
using System.Windows.Forms;

namespace OfflineHost
{
	/// <summary>
	/// Stores state of asychronous name resolution
	/// </summary>
	internal class ResolveStateObject
	{
		// Remote Item (ListViewItem)
		public ListViewItem		m_Item;
		// Type of remote item.
		public int				m_Type;

		/// <summary>
		/// m_Type starts at -1 until the type of the remote item is set.
		/// </summary>
		public ResolveStateObject()
		{
			m_Type				= -1;
		}
	}
} // namespace OfflineHost
