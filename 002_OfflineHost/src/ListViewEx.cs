using System.ComponentModel;
using System.Windows.Forms;

namespace OfflineHost
{
	/// <summary>
	/// The main window's project lists: a ListView that the designer adds to its components.
	/// </summary>
	public class ListViewEx : ListView
	{
		public ListViewEx(IContainer container)
		{
			container.Add(this);
		}
	}
} // namespace OfflineHost
