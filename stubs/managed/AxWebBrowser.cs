// Stands in for the Internet Explorer ActiveX control as OfflineHost hosts it (AxSHDocVw.AxWebBrowser,
// SHDocVw.tagREADYSTATE; formMain.cs, formMain.StartupShutdown.cs, formMain.RemoteEditAndUI.cs, OfflineHostForm.cs). Mono has no
// ActiveX, so this is a plain Control: it renders nothing but the address it was sent to, reports
// the document complete, and raises DocumentComplete. It also stands for IE's Flash plug-in: on a
// page whose query string holds bGetFlashVersion=True it calls, as the page's script would,
// window.external.WebBrowserCallBack("SetFlashVersion", version), window.external being the object
// the UI handler's GetExternal returns. The version is FLASH_PLAYER_VERSION from the environment,
// "9,0,124,0" when unset. Nothing else of any page's script is imitated.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using MsHtmHstInterop;
using SHDocVw;

namespace SHDocVw
{
	public enum tagREADYSTATE
	{
		READYSTATE_UNINITIALIZED = 0,
		READYSTATE_LOADING = 1,
		READYSTATE_LOADED = 2,
		READYSTATE_INTERACTIVE = 3,
		READYSTATE_COMPLETE = 4
	}
}

namespace AxSHDocVw
{
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
		public object pDisp;
		public object uRL;

		public DWebBrowserEvents2_DocumentCompleteEvent(object pDisp, object uRL)
		{
			this.pDisp = pDisp;
			this.uRL = uRL;
		}
	}

	public class AxWebBrowser : Control, ISupportInitialize
	{
		private Label m_Label;
		private CustomDoc m_Document;
		private string m_LocationURL = "";
		private volatile tagREADYSTATE m_ReadyState = tagREADYSTATE.READYSTATE_UNINITIALIZED;
		private ContainerControl m_ContainingControl;
		private AxHost.State m_OcxState;

		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

		public AxWebBrowser()
		{
			m_Label = new Label();
			m_Label.Dock = DockStyle.Fill;
			m_Label.UseMnemonic = false;
			m_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			Controls.Add(m_Label);
		}

		/// <summary>The Flash version the stand-in plug-in reports.</summary>
		public static string FlashPlayerVersion
		{
			get
			{
				string version = Environment.GetEnvironmentVariable("FLASH_PLAYER_VERSION");
				return string.IsNullOrEmpty(version) ? "9,0,124,0" : version;
			}
		}

		public ContainerControl ContainingControl { get { return m_ContainingControl; } set { m_ContainingControl = value; } }
		public AxHost.State OcxState { get { return m_OcxState; } set { m_OcxState = value; } }
		public string LocationURL { get { return m_LocationURL; } }
		public tagREADYSTATE ReadyState { get { return m_ReadyState; } }

		/// <summary>The document, an ICustomDoc; null until the first Navigate.</summary>
		public object Document { get { return m_Document; } }

		/// <summary>
		/// Records the address and completes the page. On the control's own thread (or before it has
		/// a window) that happens before Navigate returns; from another thread it is posted to the
		/// control's thread, ReadyState staying READYSTATE_LOADING until then.
		/// </summary>
		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			string url = URL == null ? "" : URL;
			if (m_Document == null)
				m_Document = new CustomDoc();
			m_LocationURL = url;
			m_ReadyState = tagREADYSTATE.READYSTATE_LOADING;
			if (IsHandleCreated && InvokeRequired)
				BeginInvoke(new CompleteCaller(Complete), new object[] { url });
			else
				Complete(url);
		}

		public void BeginInit() { }
		public void EndInit() { }

		private delegate void CompleteCaller(string url);

		private void Complete(string url)
		{
			m_Label.Text = url;
			if (HasQueryPart(url, "bGetFlashVersion=True"))
				ReportFlashVersion();
			m_ReadyState = tagREADYSTATE.READYSTATE_COMPLETE;
			if (DocumentComplete != null)
				DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent(m_Document, url));
		}

		private void ReportFlashVersion()
		{
			object external = null;
			if (m_Document.UIHandler != null)
				m_Document.UIHandler.GetExternal(out external);
			if (external == null)
				return;
			try
			{
				// window.external is late bound, as from script.
				external.GetType().InvokeMember("WebBrowserCallBack", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
					null, external, new object[] { "SetFlashVersion", FlashPlayerVersion });
			}
			catch (Exception e)
			{
				// A failing callback is a script error: the page goes on loading.
				Trace.WriteLine("AxWebBrowser: SetFlashVersion failed: " + e);
			}
		}

		private static bool HasQueryPart(string url, string part)
		{
			int query = url.IndexOf('?');
			if (query < 0)
				return false;
			foreach (string item in url.Substring(query + 1).Split('&'))
				if (string.Equals(item, part, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}

		private class CustomDoc : ICustomDoc
		{
			public IDocHostUIHandler UIHandler;

			public void SetUIHandler(IDocHostUIHandler pUIHandler) { UIHandler = pUIHandler; }
		}
	}
}
