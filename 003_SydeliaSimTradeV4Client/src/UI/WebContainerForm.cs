using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Web;

using AxSHDocVw;
using System.Runtime.InteropServices;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.March;
using Sydelia.March.Message.Binary;

namespace Sydelia.SimTradeV4.Client.UI
{
    /// <summary>
    /// 容器窗体
    /// </summary>
    /// <remarks>
    /// 		
    /// </remarks>
    public class WebContainerForm : Form, Interop.MSHTMLHost.IDocHostUIHandler, Interop.MSHTMLHost.IOleClientSite
    {
        #region 自定义函数引用
        /// <summary>
        /// Polled by TranslateAccelerator to read whether Alt or Ctrl is held when a key message
        /// arrives; a negative result means the key is down now.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern Int16 GetAsyncKeyState(int vKey);
        #endregion

        #region 私有变量
        private System.ComponentModel.Container components = null;
        //<--定义HRESULT-->
        private const int S_OK      = 0; // 0x00000000
        /// <summary>
        /// The MSHTML host callbacks return their HRESULT by throwing a COMException with this
        /// code; S_FALSE tells MSHTML to run its own handling, S_OK tells it the host has already
        /// dealt with the event.
        /// </summary>
        private const int S_FALSE   = 1; // 0x00000001

        //<--定义COMMANDSTATETYPE-->
        private const int CONTEXT_MENU_CONTROL   = 2; // 0x00000002

        //<--定义私有变量-->
        private bool isDoingOperation = false;
        #endregion

        /// <summary>
        /// Subclasses must call InitializeWebControl or SetClientSite themselves; until the
        /// browser's client site is this form, none of the key and menu filtering below applies.
        /// </summary>
        public WebContainerForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            isDoingOperation = false;

            // Subscribing here and unsubscribing only in Closing means a form that is disposed
            // without closing stays referenced by ApplicationManager.
            this.Closing += new CancelEventHandler(WebContainerForm_Closing);
            ApplicationManager.Instance.MessageReceived += new SessionEventHandler(ApplicationInstance_MessageReceived);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Size = new System.Drawing.Size(300,300);
            this.Text = "WebContainerForm";
        }
        #endregion

        #region 窗体介入接口
        /// <summary>
        /// 控制WebBrowser接收用户操作
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="bEnable"></param>
        public void ControlWebBrowser(AxSHDocVw.AxWebBrowser browser, bool bEnable)
        {
            // Disabling the browser and raising the busy flag happen together, so a page cannot
            // start a second operation while Closing is being refused.
            this.isDoingOperation = !bEnable;
            browser.Enabled = !this.isDoingOperation;
        }

        /// <summary>
        /// 初始化WebBrowser控件
        /// </summary>
        /// <param name="form"></param>
        /// <param name="browser"></param>
        /// <param name="filepath"></param>
        public void InitializeWebControl(Form form,AxSHDocVw.AxWebBrowser browser,string filepath)
        {
            // A relative file path is resolved against the local UI resource folder; use
            // InitializeWebControlWithFullURL for remote pages.
            InitializeWebControlWithFullURL(form, browser, System.IO.Path.Combine(PathManager.UIResourcePath, filepath));
        }

        public void InitializeWebControlWithFullURL(Form form, AxSHDocVw.AxWebBrowser browser, string fullUrl)
        {
            browser.Dock = DockStyle.Fill;
            // Turning off drop-target and browser registration keeps dragged files or links from
            // navigating the embedded page away.
            browser.RegisterAsDropTarget = false;
            browser.RegisterAsBrowser = false;
            // SetClientSite must run before Navigate2 so the first document already picks up this
            // form's host handler. If the control has no OCX yet, the cast yields null and the
            // call throws.
            Interop.MSHTMLHost.IOleObject oleObject = browser.GetOcx() as Interop.MSHTMLHost.IOleObject;
            oleObject.SetClientSite(this);

            object url = fullUrl;
            object nullobj = null;
            browser.Navigate2(ref url, ref nullobj, ref nullobj, ref nullobj, ref nullobj);
        }
        #endregion

        #region Interop.MSHTMLHost.IDocHostUIHandler 成员

        /// <summary>
        /// 显示系统右键菜单
        /// </summary>
        /// <param name="dwID"></param>
        /// <param name="ppt"></param>
        /// <param name="pcmdtReserved"></param>
        /// <param name="pdispReserved"></param>
        public void ShowContextMenu(uint dwID, ref Interop.MSHTMLHost.tagPOINT ppt, object pcmdtReserved, object pdispReserved)
        {
            //允许不支持此功能
            if (dwID == CONTEXT_MENU_CONTROL)
            {
                // Throwing with S_FALSE is how the handler returns its result code to MSHTML; both
                // branches currently return the same code.
                throw new System.Runtime.InteropServices.COMException("", S_FALSE);
            }
            throw new System.Runtime.InteropServices.COMException("", S_FALSE);
        }

        /// <summary>
        /// 获取主机信息
        /// </summary>
        /// <param name="pInfo"></param>
        public void GetHostInfo(ref Interop.MSHTMLHost._DOCHOSTUIINFO pInfo)
        {
            //不显示3D边框
            pInfo.dwFlags |= 0x00000004 | 0x00040000;
        }

        /// <summary>
        /// 展示用户界面
        /// </summary>
        /// <param name="dwID"></param>
        /// <param name="pActiveObject"></param>
        /// <param name="pCommandTarget"></param>
        /// <param name="pFrame"></param>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        public void ShowUI(uint dwID, Interop.MSHTMLHost.IOleInPlaceActiveObject pActiveObject, Interop.MSHTMLHost.IOleCommandTarget pCommandTarget, Interop.MSHTMLHost.IOleInPlaceFrame pFrame, Interop.MSHTMLHost.IOleInPlaceUIWindow pDoc)
        {

        }

        /// <summary>
        /// 隐藏用户界面
        /// </summary>
        /// <returns></returns>
        public void HideUI()
        {

        }

        /// <summary>
        /// 更新用户界面
        /// </summary>
        /// <returns></returns>
        public void UpdateUI()
        {

        }

        /// <summary>
        /// 处理用户界面活动
        /// </summary>
        /// <param name="fEnable"></param>
        /// <returns></returns>
        public void EnableModeless(int fEnable)
        {

        }

        /// <summary>
        /// 窗口切换处理
        /// </summary>
        /// <param name="fActivate"></param>
        /// <returns></returns>
        public void OnDocWindowActivate(int fActivate)
        {

        }

        /// <summary>
        /// 窗口失去失去焦点
        /// </summary>
        /// <param name="fActivate"></param>
        /// <returns></returns>
        public void OnFrameWindowActivate(int fActivate)
        {

        }

        /// <summary>
        /// 改变边框大小（空）
        /// </summary>
        /// <param name="prcBorder"></param>
        /// <param name="pUIWindow"></param>
        /// <param name="fRameWindow"></param>
        /// <returns></returns>
        public void ResizeBorder(ref Interop.MSHTMLHost.tagRECT prcBorder, Interop.MSHTMLHost.IOleInPlaceUIWindow pUIWindow, int fRameWindow)
        {

        }

        /// <summary>
        /// 处理快捷键
        /// </summary>
        /// <param name="lpmsg"></param>
        /// <param name="pguidCmdGroup"></param>
        /// <param name="nCmdID"></param>
        /// <returns></returns>
        //<--处理WM_KEYDOWN-->
        public void TranslateAccelerator(ref Interop.MSHTMLHost.tagMSG lpmsg, ref Guid pguidCmdGroup, uint nCmdID)
        {
            // These are the virtual-key codes for Alt and Ctrl, passed to GetAsyncKeyState.
            int isAlt      = 18;
            int isCtrl     = 17;

            //判断是否keydown事件
            if(lpmsg.message != 0x0100)
            {
                //IE缺省处理
                throw new System.Runtime.InteropServices.COMException("",S_FALSE);
            }

            //过滤键值
            lpmsg.wParam = lpmsg.wParam & 255;

            //判断处理alt按键
            if (GetAsyncKeyState(isAlt) < 0)
            {
                //IE缺省处理
                throw new System.Runtime.InteropServices.COMException("",S_OK);
            }
            
            //判断处理ctrl按键
            if (GetAsyncKeyState(isCtrl) < 0 )
            {
                //ctrl+(C,V,A,Enter)执行IE缺省处理
                if ( lpmsg.wParam == 65 || lpmsg.wParam == 67 || lpmsg.wParam == 86 || lpmsg.wParam == 13 )
                {
                    //IE缺省处理
                    throw new System.Runtime.InteropServices.COMException("",S_FALSE);
                }
                else
                {
                    //拦截ctrl组合键
                    throw new System.Runtime.InteropServices.COMException("",S_OK);
                }
            }

            //判断处理功能按键(F1~F12)
            if (lpmsg.wParam >= 112 && lpmsg.wParam <= 135)
            {
                //拦截功能按键
                throw new System.Runtime.InteropServices.COMException("",S_OK);
            }

            //IE缺省处理
            throw new System.Runtime.InteropServices.COMException("",S_FALSE);
        }

        /// <summary>
        /// 获取OptionValue
        /// </summary>
        /// <param name="pchKey"></param>
        /// <param name="dw"></param>
        /// <returns></returns>
        public void GetOptionKeyPath(out string pchKey, uint dw)
        {
            // A null key path means no per-host registry overrides are applied.
            pchKey = null;
        }

        /// <summary>
        /// 拖放处理（空）
        /// </summary>
        /// <param name="pDropTarget"></param>
        /// <param name="ppDropTarget"></param>
        /// <returns></returns>
        public void GetDropTarget(Interop.MSHTMLHost.IDropTarget pDropTarget, out Interop.MSHTMLHost.IDropTarget ppDropTarget)
        {
            //拖动窗口设置为空
            ppDropTarget = null;
        }

        /// <summary>
        /// 返回IDispatch到HTMLWindow2.external
        /// </summary>
        /// <param name="ppDispatch"></param>
        /// <returns></returns>
        public void GetExternal(out object ppDispatch)
        {
            //返回WebContainerForm实例指针
            ppDispatch = this;
        }

        /// <summary>
        /// URL预处理（空）
        /// </summary>
        /// <param name="dwTranslate"></param>
        /// <param name="pchURLIn"></param>
        /// <param name="ppchURLOut"></param>
        /// <returns></returns>
        public void TranslateUrl(uint dwTranslate, ref ushort pchURLIn, IntPtr ppchURLOut)
        {
        }

        /// <summary>
        /// 过滤数据
        /// </summary>
        /// <param name="pDO"></param>
        /// <param name="ppDORet"></param>
        /// <returns></returns>
        public void FilterDataObject(Interop.MSHTMLHost.IDataObject pDO, out Interop.MSHTMLHost.IDataObject ppDORet)
        {
            // A null result leaves the data object as it is.
            ppDORet = null;
        }

        #endregion

        #region Interop.MSHTMLHost.IOleClientSite 成员

        /// <summary>
        /// 在OLE对象要保存时的相关操作（空）
        /// </summary>
        /// <returns></returns>
        public void SaveObject()
        {

        }

        /// <summary>
        /// 得到应用程序的Moniker（空）
        /// </summary>
        /// <param name="dwAssign"></param>
        /// <param name="dwWhichMoniker"></param>
        /// <param name="ppmk"></param>
        /// <returns></returns>
        public void GetMoniker(uint dwAssign, uint dwWhichMoniker, out Interop.MSHTMLHost.IMoniker ppmk)
        {
            ppmk = null;
        }

        /// <summary>
        /// 得到容器的有效接口
        /// </summary>
        /// <param name="ppContainer"></param>
        /// <returns></returns>
        public void GetContainer(out Interop.MSHTMLHost.IOleContainer ppContainer)
        {
            ppContainer = null;
        }

        /// <summary>
        /// 显示对象
        /// </summary>
        /// <returns></returns>
        public void ShowObject()
        {

        }

        /// <summary>
        /// 显示/隐藏对象（空）
        /// </summary>
        /// <param name="fShow"></param>
        /// <returns></returns>
        public void OnShowWindow(int fShow)
        {

        }

        /// <summary>
        /// 据请求重画（空）
        /// </summary>
        /// <returns></returns>
        public void RequestNewObjectLayout()
        {

        }

        #endregion

        #region 窗体事件

        /// <summary>
        /// 窗口关闭处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private void WebContainerForm_Closing( object sender, CancelEventArgs e )
        {
            // While an operation is in progress, closing is refused and the message subscription
            // is kept, so the completion message can still clear the flag.
            if (this.isDoingOperation)
            {
                e.Cancel = true;
                Alert.Show("业务正在处理，请稍候关闭。");
            }
            else
            {
                // A new delegate over the same method and target compares equal, so this removes
                // the handler added in the constructor.
                ApplicationManager.Instance.MessageReceived -=
                        new Sydelia.March.SessionEventHandler(ApplicationInstance_MessageReceived);
            }
        }
        #endregion

        #region 网络通讯事件处理
        
        /// <summary>
        /// 网络通讯消息响应处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private void ApplicationInstance_MessageReceived(object sender, SessionEventArgs e )
        {
            // The message is assumed to be a CommonMessage; any other type leaves the variable
            // null and the next line throws.
            CommonMessage serverInfoNotifyMessage = e.Message as CommonMessage;
            // Only message id 34450 ends the busy state. The browser is not re-enabled here; that
            // needs ControlWebBrowser with true.
            if (serverInfoNotifyMessage.Id == 34450)
            {
                this.isDoingOperation = false;
            }
        }
        #endregion
    }
}
