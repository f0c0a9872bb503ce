/*
 * Lets the form answer the callbacks of its embedded HTML document host. Most callbacks are empty,
 * so the host gets success and nothing changes. The drag-drop and data-object hooks hand back
 * null. Script that reaches the external object gets a callback object bound to this form. The
 * context-menu and accelerator hooks answer by throwing a COM error whose code is 1.
 */
using System;
using System.IO.Ports;
using System.Management;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace OfflineHost
{
	/// <summary>
	/// Summary description for formMain.
	/// </summary>
	public partial class formMain : System.Windows.Forms.Form, MsHtmHstInterop.IDocHostUIHandler
	{
		void MsHtmHstInterop.IDocHostUIHandler.EnableModeless(int fEnable)
		{

		}
		void MsHtmHstInterop.IDocHostUIHandler.FilterDataObject(MsHtmHstInterop.IDataObject pDO, out MsHtmHstInterop.IDataObject ppDORet)
		{
			// A null return object tells the host that no replacement data object is offered.
			ppDORet = null;
		}
		void MsHtmHstInterop.IDocHostUIHandler.GetDropTarget(MsHtmHstInterop.IDropTarget pDropTarget, out MsHtmHstInterop.IDropTarget ppDropTarget)
		{
			// A null drop target means the host keeps its own drag-and-drop handling.
			ppDropTarget = null;
		}
		void MsHtmHstInterop.IDocHostUIHandler.GetExternal(out object ppDispatch)
		{
			// A new callback object is made on each request and given this form, so script calls
			// through the external object end up on the form's members.
			ppDispatch = new WebBrowserCallBackClass(this);
		}
		void MsHtmHstInterop.IDocHostUIHandler.GetHostInfo(ref MsHtmHstInterop._DOCHOSTUIINFO pInfo)
		{

		}
		void MsHtmHstInterop.IDocHostUIHandler.GetOptionKeyPath(out string pchKey, uint dw)
		{
			pchKey = null;
		}
		void MsHtmHstInterop.IDocHostUIHandler.HideUI()
		{

		}
		void MsHtmHstInterop.IDocHostUIHandler.OnDocWindowActivate(int fActivate)
		{

		}
		void MsHtmHstInterop.IDocHostUIHandler.OnFrameWindowActivate(int fActivate)
		{

		}
		void MsHtmHstInterop.IDocHostUIHandler.ResizeBorder(ref MsHtmHstInterop.tagRECT prcBorder, MsHtmHstInterop.IOleInPlaceUIWindow pUIWindow, int fRameWindow)
		{

		}
		void MsHtmHstInterop.IDocHostUIHandler.ShowContextMenu(uint dwID, ref MsHtmHstInterop.tagPOINT ppt, object pcmdtReserved, object pdispReserved)
		{
			// Throwing COMException makes the interop layer return its error code, here 1
			// (S_FALSE), instead of success, so the host is told this handler showed no menu of
			// its own.
			throw new System.Runtime.InteropServices.COMException("", 1); 
		}
		void MsHtmHstInterop.IDocHostUIHandler.ShowUI(uint dwID, MsHtmHstInterop.IOleInPlaceActiveObject pActiveObject, MsHtmHstInterop.IOleCommandTarget pCommandTarget, MsHtmHstInterop.IOleInPlaceFrame pFrame, MsHtmHstInterop.IOleInPlaceUIWindow pDoc)
		{

		}
		void MsHtmHstInterop.IDocHostUIHandler.TranslateAccelerator(ref MsHtmHstInterop.tagMSG lpmsg, ref Guid pguidCmdGroup, uint nCmdID)
		{
			throw new System.Runtime.InteropServices.COMException("", 1); // no accelerator processing
		}
		void MsHtmHstInterop.IDocHostUIHandler.TranslateUrl(uint dwTranslate, ref ushort pchURLIn, IntPtr ppchURLOut)
		{

		}
		void MsHtmHstInterop.IDocHostUIHandler.UpdateUI()
		{

		}
	}
}
