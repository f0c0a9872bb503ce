namespace OfflineHost.Properties
{
	using System.Drawing;
	using System.Resources;

	/// <summary>
	/// The About box's pictures, read from Resources.resx.
	/// </summary>
	internal class Resources
	{
		/// <summary>
		/// Created on first use and then shared by all the bitmap getters.
		/// </summary>
		private static ResourceManager m_ResourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (m_ResourceManager == null)
					m_ResourceManager = new ResourceManager(typeof(Resources));
				return m_ResourceManager;
			}
		}

		/// <summary>
		/// GetObject returns null for a name that is not in the resources, so each getter can yield
		/// null.
		/// </summary>
		internal static Bitmap RGBgoldblk_tagline { get { return (Bitmap)ResourceManager.GetObject("RGBgoldblk_tagline"); } }
		internal static Bitmap SeldelioGoldBar { get { return (Bitmap)ResourceManager.GetObject("SeldelioGoldBar"); } }
		internal static Bitmap SmallSeldelioLogo { get { return (Bitmap)ResourceManager.GetObject("SmallSeldelioLogo"); } }
	}
}
