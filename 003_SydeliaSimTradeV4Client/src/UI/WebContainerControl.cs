/*
 * Base user control that hosts an AxWebBrowser and makes itself the browser's OLE client site.
 * MSHTML then asks it, through IDocHostUIHandler, how to handle context menus, borders and
 * keyboard shortcuts. Derived controls call InitializeWebControl from their constructor. It sets
 * the browser options, installs this object as client site and only then navigates, so the loaded
 * page already uses these handlers. Most of the handler and IOleClientSite methods are empty or
 * return null, which leaves MSHTML's defaults. GetExternal hands this control to page script, and
 * TranslateAccelerator decides which keys the page may process.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Interop.MSHTMLHost;

using AxSHDocVw;
using SHDocVw;

namespace Sydelia.SimTradeV4.Client.UI
{
    public class WebContainerControl : UserControl, IDocHostUIHandler, IOleClientSite
    {
        // O—S_OK must be 0 
        // 1—S_FALSE for others   
        private const int S_OK = 0;
        /// <summary>
        /// Handlers report these codes by throwing a COMException that carries them as its HRESULT;
        /// to MSHTML, S_OK means the host handled the call and S_FALSE means MSHTML should use its
        /// own behaviour.
        /// </summary>
        private const int S_FALSE = 1;
        /// <summary>
        /// Compared with the menu id that MSHTML passes to ShowContextMenu.
        /// </summary>
        private const int CONTEXT_MENU_CONTROL = 2;
        /// <summary>
        /// Used by TranslateAccelerator to test whether a modifier key is down; a negative result
        /// means the high bit is set, so the key is held at the time of the call.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern short GetAsyncKeyState(int vKey);

        private System.ComponentModel.Container components = null;

        public WebContainerControl()
        {
            InitializeComponent();
        }
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// 窗体初始化
        /// </summary>
        private void InitializeComponent()
        {
            //
            // WebContainerControl
            //
            this.Name = "WebContainerControl";
            this.Size = new System.Drawing.Size(256, 184);
        }

        #region IDocHostUIHandler Impl.
        /// <param name="dwID"></param>
        /// <param name="ppt"></param>
        /// <param name="pcmdtReserved"></param>
        /// <param name="pdispReserved"></param>
        public void ShowContextMenu(uint dwID, ref tagPOINT ppt, [MarshalAs(UnmanagedType.IUnknown)] object pcmdtReserved, [MarshalAs(UnmanagedType.IDispatch)] object pdispReserved)
        {
            // Both paths end with S_FALSE, so every menu id, control menus included, gets MSHTML's
            // default context menu.
            if (dwID == CONTEXT_MENU_CONTROL) throw new COMException("", S_FALSE);

            throw new COMException("", S_FALSE); //调用默认的Context Menu。这里右键弹出IE自带的context menu
        }

        /// <param name="pInfo"></param>
        public void GetHostInfo(ref _DOCHOSTUIINFO pInfo)
        {
            //If dwFlags includes DOCHOSTUIFLAG_NO3DBORDER, the MSHTML control will not apply its standard 3-D 
            //borders.
            pInfo.dwFlags |= (uint)(DOCHOSTUIFLAG.DOCHOSTUIFLAG_NO3DBORDER | DOCHOSTUIFLAG.DOCHOSTUIFLAG_THEME);
        }

        /// <param name="dwID"></param>
        /// <param name="pActiveObject"></param>
        /// <param name="pCommandTarget"></param>
        /// <param name="pFrame"></param>
        /// <param name="pDoc"></param>
        public void ShowUI(uint dwID, [MarshalAs(UnmanagedType.Interface)] IOleInPlaceActiveObject pActiveObject, [MarshalAs(UnmanagedType.Interface)] IOleCommandTarget pCommandTarget, [MarshalAs(UnmanagedType.Interface)] IOleInPlaceFrame pFrame, [MarshalAs(UnmanagedType.Interface)] IOleInPlaceUIWindow pDoc)
        {
        }
        public void HideUI()
        {
        }
        public void UpdateUI()
        {
        }
        /// <param name="fEnable"></param>
        public void EnableModeless(int fEnable)
        {
        }
        /// <param name="fActivate"></param>
        public void OnDocWindowActivate(int fActivate)
        {
        }
        /// <param name="fActivate"></param>
        public void OnFrameWindowActivate(int fActivate)
        {
        }
        /// <param name="prcBorder"></param>
        /// <param name="pUIWindow"></param>
        /// <param name="fRameWindow"></param>
        public void ResizeBorder(ref tagRECT prcBorder, [MarshalAs(UnmanagedType.Interface)] IOleInPlaceUIWindow pUIWindow, int fRameWindow)
        {
        }
        /// <param name="lpmsg"></param>
        /// <param name="pguidCmdGroup"></param>
        /// <param name="nCmdID"></param>
        public void TranslateAccelerator(ref tagMSG lpmsg, ref Guid pguidCmdGroup, uint nCmdID)
        {
            // Only messages with this id are treated as key presses; anything else goes back to
            // MSHTML with S_FALSE.
            if (lpmsg.message != 256) throw new COMException("", S_FALSE); //It is not Accelerator

            // Keeps only the low byte of wParam, the key code compared below.
            lpmsg.wParam = (uint)(lpmsg.wParam & 0x000000ff);
            // With Alt held, S_OK marks the key as handled, so the page never processes it.
            if (GetAsyncKeyState(0x12) < 0) throw new COMException("", S_OK); //alt bypass

            // With Ctrl held, only Ctrl+A, Ctrl+C and Ctrl+V pass through to MSHTML; every other
            // Ctrl combination, such as Ctrl+N or Ctrl+P, is swallowed with S_OK.
            if (GetAsyncKeyState(0x11) < 0)//ctrl
            {
                if (lpmsg.wParam == 0x41 || // ctrl+A 
                    lpmsg.wParam == 0x43 || // ctrl+C 
                    lpmsg.wParam == 0x56 // ctrl+V 
                    ) throw new COMException("", S_FALSE);

                throw new COMException("", S_OK);
            }
            //function key
            if (lpmsg.wParam >= 0x70 && lpmsg.wParam <= 0x87) throw new COMException("", S_OK);

            throw new COMException("", S_FALSE);
        }
        /// <param name="pchKey"></param>
        /// <param name="dw"></param>
        public void GetOptionKeyPath(out string pchKey, uint dw)
        {
            pchKey = null;
        }
        /// <param name="pDropTarget"></param>
        /// <param name="ppDropTarget"></param>
        public void GetDropTarget([MarshalAs(UnmanagedType.Interface)] Interop.MSHTMLHost.IDropTarget pDropTarget, [MarshalAs(UnmanagedType.Interface)] out Interop.MSHTMLHost.IDropTarget ppDropTarget)
        {
            // No replacement drop target is given, so MSHTML keeps its own.
            ppDropTarget = null;
        }
        /// <param name="ppDispatch"></param>
        public void GetExternal([MarshalAs(UnmanagedType.IDispatch)] out object ppDispatch)
        {
            // Hands this control to the page as window.external, so script in the hosted HTML can
            // call the public members of the concrete derived control.
            ppDispatch = (object)this;
        }
        /// <param name="dwTranslate"></param>
        /// <param name="pchURLIn"></param>
        /// <param name="ppchURLOut"></param>
        public void TranslateUrl(uint dwTranslate, ref ushort pchURLIn, IntPtr ppchURLOut)
        {
        }
        /// <param name="pDO"></param>
        /// <param name="ppDORet"></param>
        public void FilterDataObject([MarshalAs(UnmanagedType.Interface)] Interop.MSHTMLHost.IDataObject pDO, [MarshalAs(UnmanagedType.Interface)] out Interop.MSHTMLHost.IDataObject ppDORet)
        {
            ppDORet = null;
        }
        public void SaveObject()
        {
        }
        /// <param name="dwAssign"></param>
        /// <param name="dwWhichMoniker"></param>
        /// <param name="ppmk"></param>
        public void GetMoniker(uint dwAssign, uint dwWhichMoniker, [MarshalAs(UnmanagedType.Interface)] out IMoniker ppmk)
        {
            ppmk = null;
        }
        /// <param name="ppContainer"></param>
        public void GetContainer([MarshalAs(UnmanagedType.Interface)] out IOleContainer ppContainer)
        {
            ppContainer = null;
        }
        public void ShowObject()
        {
        }
        /// <param name="fShow"></param>
        public void OnShowWindow(int fShow)
        {
        }
        public void RequestNewObjectLayout()
        {
        }
        #endregion
        #region bEnable用来控制页面刷新、查看源代码等右键菜单功能
        /// <summary>
        /// 控制WebBrowser控件右键菜单
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="bEnable"></param>
        public void ControlWebBrowser(AxSHDocVw.AxWebBrowser browser, bool bEnable)
        {
            // A disabled browser control takes no mouse or keyboard input, including its
            // right-click menu.
            browser.Enabled = bEnable;
        }
        /// <summary>
        /// 初始化网页控件
        /// </summary>
        /// <param name="control">T控件</param>
        /// <param name="browser">web控件</param>
        /// <param name="filepath">文件地址</param>
        public void InitializeWebControl(WebContainerControl control, AxWebBrowser browser, string filepath)
        {
            //文件地址转换
            string fullUrl = System.IO.Path.Combine(PathManager.UIResourcePath, filepath);

            //初始化
            InitializeWebControlWithFullURL(control, browser, fullUrl);
        }

        /// <summary>
        /// 初始化网页控件
        /// </summary>
        /// <param name="control">控件</param>
        /// <param name="browser">AxWebBrowser控件</param>
        /// <param name="fullUrl">URL</param>
        public void InitializeWebControlWithFullURL(WebContainerControl control, AxSHDocVw.AxWebBrowser browser, string fullUrl)
        {
            browser.Dock = DockStyle.Fill;
            // Dropped files do not make the browser navigate away, and the browser stays out of
            // the shell's list of windows used to resolve named targets.
            browser.RegisterAsDropTarget = false;
            browser.RegisterAsBrowser = false;
            // Suppresses MSHTML's own dialogs, such as script error boxes.
            browser.Silent = true;
            browser.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(browser_DocumentComplete);
            browser.BeforeNavigate2 += new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(browser_BeforeNavigate2);

            //注入代码，为了禁用右键菜单
            IOleObject o = browser.GetOcx() as IOleObject;
            // This must come before Navigate2, so the document created by that navigation finds
            // this object's IDocHostUIHandler on its client site; a null result from GetOcx would
            // make this line throw.
            o.SetClientSite(this);

            //导航
            object URL = (object)fullUrl;
            object o1 = null;
            // Navigate2 takes all of its arguments by reference; the same null object is passed
            // for flags, target frame, post data and headers.
            browser.Navigate2(ref URL, ref o1, ref o1, ref o1, ref o1);
        }

        void browser_BeforeNavigate2(object sender, DWebBrowserEvents2_BeforeNavigate2Event events)
        {
        }

        void browser_DocumentComplete(object sender, DWebBrowserEvents2_DocumentCompleteEvent events)
        {
        }
        #endregion
    }


}
