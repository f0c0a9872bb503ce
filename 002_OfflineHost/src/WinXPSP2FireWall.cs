using System;
using System.Reflection;

namespace OfflineHost
{
	/// <summary>
	/// Lists the program among the firewall's authorized applications through the firewall's
	/// COM manager (HNetCfg.FwMgr). Where that manager is missing, Initialize throws.
	/// </summary>
	public class WinXPSP2FireWall
	{
		/// <summary>
		/// CurrentProfile of the firewall manager; null until Initialize has run, and both other
		/// methods depend on it.
		/// </summary>
		private object m_Profile;

		public void Initialize()
		{
			// Passing true makes GetTypeFromProgID throw when the ProgID is not registered, rather
			// than return null.
			object manager = Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwMgr", true));
			m_Profile = Get(Get(manager, "LocalPolicy"), "CurrentProfile");
		}

		public void AddApplication(string path, string name)
		{
			object app = Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication", true));
			Set(app, "ProcessImageFileName", path);
			Set(app, "Name", name);
			Set(app, "Enabled", true);
			object apps = Get(m_Profile, "AuthorizedApplications");
			// Every COM member is reached late-bound through InvokeMember, so a misspelt member
			// name fails only at run time.
			apps.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, apps, new object[] { app });
		}

		public void SetAppEnabled(string path, bool enabled)
		{
			object apps = Get(m_Profile, "AuthorizedApplications");
			// The application entry is looked up by the same path that AddApplication stores as
			// ProcessImageFileName.
			Set(apps.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, apps, new object[] { path }), "Enabled", enabled);
		}

		private static object Get(object target, string name)
		{
			return target.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, null);
		}

		private static void Set(object target, string name, object value)
		{
			target.GetType().InvokeMember(name, BindingFlags.SetProperty, null, target, new object[] { value });
		}
	}
} // namespace OfflineHost
