// Stand-in for Interop.MSHTMLHost, the interop of the interfaces through which a program hosts
// MSHTML: the ones the client's host classes implement or name, and IOleObject, through which the
// browser (AxSHDocVw.AxWebBrowser) takes its host. A host reports an HRESULT by throwing
// COMException; the browser only asks the host for window.external (GetExternal).
using System;
using System.Runtime.InteropServices;

namespace Interop.MSHTMLHost
{
    public interface IDocHostUIHandler
    {
        void ShowContextMenu(uint dwID, ref tagPOINT ppt, [MarshalAs(UnmanagedType.IUnknown)] object pcmdtReserved, [MarshalAs(UnmanagedType.IDispatch)] object pdispReserved);
        void GetHostInfo(ref _DOCHOSTUIINFO pInfo);
        void ShowUI(uint dwID, [MarshalAs(UnmanagedType.Interface)] IOleInPlaceActiveObject pActiveObject, [MarshalAs(UnmanagedType.Interface)] IOleCommandTarget pCommandTarget, [MarshalAs(UnmanagedType.Interface)] IOleInPlaceFrame pFrame, [MarshalAs(UnmanagedType.Interface)] IOleInPlaceUIWindow pDoc);
        void HideUI();
        void UpdateUI();
        void EnableModeless(int fEnable);
        void OnDocWindowActivate(int fActivate);
        void OnFrameWindowActivate(int fActivate);
        void ResizeBorder(ref tagRECT prcBorder, [MarshalAs(UnmanagedType.Interface)] IOleInPlaceUIWindow pUIWindow, int fRameWindow);
        void TranslateAccelerator(ref tagMSG lpmsg, ref Guid pguidCmdGroup, uint nCmdID);
        void GetOptionKeyPath(out string pchKey, uint dw);
        void GetDropTarget([MarshalAs(UnmanagedType.Interface)] IDropTarget pDropTarget, [MarshalAs(UnmanagedType.Interface)] out IDropTarget ppDropTarget);
        void GetExternal([MarshalAs(UnmanagedType.IDispatch)] out object ppDispatch);
        void TranslateUrl(uint dwTranslate, ref ushort pchURLIn, IntPtr ppchURLOut);
        void FilterDataObject([MarshalAs(UnmanagedType.Interface)] IDataObject pDO, [MarshalAs(UnmanagedType.Interface)] out IDataObject ppDORet);
    }

    public interface IOleClientSite
    {
        void SaveObject();
        void GetMoniker(uint dwAssign, uint dwWhichMoniker, [MarshalAs(UnmanagedType.Interface)] out IMoniker ppmk);
        void GetContainer([MarshalAs(UnmanagedType.Interface)] out IOleContainer ppContainer);
        void ShowObject();
        void OnShowWindow(int fShow);
        void RequestNewObjectLayout();
    }

    public interface IOleObject
    {
        void SetClientSite([MarshalAs(UnmanagedType.Interface)] IOleClientSite pClientSite);
    }

    // Named only as parameter types of the host's methods.
    public interface IOleInPlaceActiveObject { }
    public interface IOleCommandTarget { }
    public interface IOleInPlaceFrame { }
    public interface IOleInPlaceUIWindow { }
    public interface IDropTarget { }
    public interface IDataObject { }
    public interface IMoniker { }
    public interface IOleContainer { }
    public struct tagPOINT { }
    public struct tagRECT { }

    public struct tagMSG
    {
        public uint message;
        public uint wParam;
    }

    public struct _DOCHOSTUIINFO
    {
        public uint dwFlags;
    }

    public enum DOCHOSTUIFLAG
    {
        DOCHOSTUIFLAG_NO3DBORDER = 0x4,
        DOCHOSTUIFLAG_THEME = 0x40000
    }
}
