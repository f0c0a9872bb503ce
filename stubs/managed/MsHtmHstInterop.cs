// Stands in for MsHtmHstInterop, the interop assembly of MSHTML's hosting interfaces. The program
// implements IDocHostUIHandler (formMain.DocHostUIHandler.cs fixes the signatures) and hands it to the document
// through ICustomDoc.SetUIHandler (formMain.cs); AxSHDocVw.AxWebBrowser calls back only GetExternal.
// The other types appear in those signatures only; the program reads none of their members.
using System;

namespace MsHtmHstInterop
{
	public interface IDocHostUIHandler
	{
		void ShowContextMenu(uint dwID, ref tagPOINT ppt, object pcmdtReserved, object pdispReserved);
		void GetHostInfo(ref _DOCHOSTUIINFO pInfo);
		void ShowUI(uint dwID, IOleInPlaceActiveObject pActiveObject, IOleCommandTarget pCommandTarget, IOleInPlaceFrame pFrame, IOleInPlaceUIWindow pDoc);
		void HideUI();
		void UpdateUI();
		void EnableModeless(int fEnable);
		void OnDocWindowActivate(int fActivate);
		void OnFrameWindowActivate(int fActivate);
		void ResizeBorder(ref tagRECT prcBorder, IOleInPlaceUIWindow pUIWindow, int fRameWindow);
		void TranslateAccelerator(ref tagMSG lpmsg, ref Guid pguidCmdGroup, uint nCmdID);
		void GetOptionKeyPath(out string pchKey, uint dw);
		void GetDropTarget(IDropTarget pDropTarget, out IDropTarget ppDropTarget);
		void GetExternal(out object ppDispatch);
		void TranslateUrl(uint dwTranslate, ref ushort pchURLIn, IntPtr ppchURLOut);
		void FilterDataObject(IDataObject pDO, out IDataObject ppDORet);
	}

	public interface ICustomDoc
	{
		void SetUIHandler(IDocHostUIHandler pUIHandler);
	}

	public interface IDataObject { }
	public interface IDropTarget { }
	public interface IOleInPlaceUIWindow { }
	public interface IOleInPlaceActiveObject { }
	public interface IOleCommandTarget { }
	public interface IOleInPlaceFrame { }

	public struct _DOCHOSTUIINFO { }
	public struct tagRECT { }
	public struct tagPOINT { }
	public struct tagMSG { }
}
