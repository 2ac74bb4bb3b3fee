/*
 * Shows one contract and its attached documents in an embedded browser, and runs a business
 * operation on that contract. The page is built by running m_infoDoc through an XSLT and placing
 * the result in the "content" element. btnSelect_Click loads a contract's operation XML into
 * m_infoDoc and fills m_M01 from the M01 table. The add and remove actions then change the danju
 * elements, and each change calls OnLoad to redraw the page. Before BusinessTreatment can run,
 * SetDoOperationBehavior must have set a behavior. The operation then disables the browser, calls
 * the behavior, and posts the result to ShowInfoHandler. ShowInfoHandler syncs tables if the
 * result asks for it, shows a message and enables the browser again.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;

// 1. SHDocVw, v1.1 interop 
using SHDocVw;
using AxSHDocVw;
using mshtml;

using Sydelia.SimTradeV4.Client;
using Sydelia.SimTradeV4.Client.PingZheng;
using Sydelia.SimTradeV4.Client.Utility;

using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.SimMessage;

using Sydelia.SimTradeV4.Client.UI;
using Sydelia.Logger;

namespace Sydelia.SimTradeV4.Client.Common
{
    /// <summary>
    /// The page calls these public methods with no arguments, or with a document type and number.
    /// m_bSelectContract stays false until a contract has been selected, and until then the add
    /// action and both operations only show a message.
    /// </summary>
    public class ContractUI : Sydelia.SimTradeV4.Client.UI.WebContainerForm
    {
        //声明一个WebBrowser
        private AxSHDocVw.AxWebBrowser axWebBrowser1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region 变量及属性

        /// <summary>
        /// Company code passed unchanged to the behavior's Execute call.
        /// </summary>
        private string m_companyNo;
        //操作员委托企业代码
        private CompanyType m_curCompanyType;	//当前公司的类型
        /// <summary>
        /// Name of the XSLT that OnLoad uses to turn m_infoDoc into the page's HTML.
        /// </summary>
        private string m_xsltName;

        /// <summary>
        /// Starts as an empty root so OnLoad and GetDocList can run before a contract is chosen.
        /// Its direct danju children are the documents that are listed, sent and removed.
        /// </summary>
        private XmlDocument m_infoDoc = null;
        /// <summary>
        /// Passed to the XSLT as the ImgTopFileName parameter on every redraw.
        /// </summary>
        private string m_imageName = null;	//用户顶部图片

        /// <summary>
        /// btnSelect_Click sets M0101 and M0102. PrepareM01 fills the other fields from the
        /// database row those two keys select.
        /// </summary>
        private M01 m_M01 = null;//【外Y】

        /// <summary>
        /// Set to true only after a contract's XML has loaded. It is never reset, so a later
        /// selection that fails keeps the previous contract usable.
        /// </summary>
        private bool m_bSelectContract = false;

        /// <summary>
        /// OnLoad copies the window title into this field, and help() adds a suffix to it to build
        /// the lookup.
        /// </summary>
        private string helpurl = "";
        #endregion
        #region 页面变量

        /// <summary>
        /// Null until SetDoOperationBehavior runs. DoOperation and DoOperationWithoutDoc throw
        /// ArgumentNullException while it is null.
        /// </summary>
        private IDoOperationBehavior m_doOperationBehavior = null;
        #endregion
        #region 构造函数

        /// <summary>
        /// 构造函数。（无Help文件名的方法）创建AD证明
        /// </summary>
        /// <param name="companyNo">企业代码</param>
        /// <param name="ctType">企业类型</param>
        /// <param name="xsltName">xslt名称 </param>
        /// <param name="imageName">图片名称</param>
        public ContractUI(string companyNo, CompanyType ctType, string xsltName, string imageName)
        {
            m_companyNo = companyNo;
            m_curCompanyType = ctType;
            m_xsltName = xsltName;
            m_imageName = imageName;

            m_infoDoc = new XmlDocument();
            m_infoDoc.LoadXml("<root></root>");

            m_M01 = new M01();//【外Y】

            // The browser control is created here, after the fields are set. The page itself is
            // only loaded later, by SetDoOperationBehavior.
            InitializeComponent();
        }
        #endregion

        #region Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //窗体初始化(Windows Form Designer generated code)
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        /// 
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ContractUI));

            this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
            this.SuspendLayout();

            // 
            // axWebBrowser1
            // 
            this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axWebBrowser1.Enabled = true;
            this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
            this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
            this.axWebBrowser1.Size = new System.Drawing.Size(924, 618);
            this.axWebBrowser1.TabIndex = 0;


            // 
            // ContractUI
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(924, 618);
            this.Controls.Add(this.axWebBrowser1);
            this.MaximizeBox = false;
            this.Name = "ContractUI";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            string lang = ApplicationManager.Instance.CommonSettings.UILanguage;
            if (lang == "Default")
            {
                this.Text = "合同窗口";
            }
            else
            {
                this.Text = "contact";
            }
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

        #region 页面UI诡啼??
        /// <summary>
        /// Redraws the whole content element from m_infoDoc on every call, so each method that
        /// changes the document calls it afterwards. Each XSLT parameter is a "name,value" string.
        /// The user image name is derived from m_M01.M0159, which PrepareM01 fills.
        /// </summary>
        public void OnLoad()
        {
           
            try
            {
                // Looks up the element with id "content" in the loaded page. The transform's HTML
                // replaces everything inside it.
                IHTMLElement element = WebPageProcessor.GetHTMLElement(this.axWebBrowser1, "content");

                element.innerHTML = XsltReader.TransformWithPage(m_infoDoc.InnerXml, m_xsltName,
                    new string[] {"ImgTopFileName," + m_imageName,
                    "ImgUseFileName," + OperationHelper.GetUserImageName(m_M01.M0159) 
                        });//【外Y】		

                // The title is saved before the English override replaces it, so help() sees the
                // title as it was at that point.
                this.helpurl = this.Text;
                string lang = ApplicationManager.Instance.CommonSettings.UILanguage;
                if (lang != "Default")
                {
                    this.Text = "Business Management";
                }
            }
            catch (Exception ex)
            {
                // On failure the error is only logged and the page keeps its previous content.
                LogManager.Instance.Write(LogLevel.ERROR, ex);
            }
        }

        /// <summary>
        /// 选择合同
        /// </summary>
        public void btnSelect_Click()
        {
            Bank.SelectHeTong sh = new Bank.SelectHeTong();
            if (sh.ShowDialog() == DialogResult.OK)
            {

                try
                {
                    // The operation XML is fetched before any field is assigned, so a failed
                    // lookup or a non-numeric M0102 leaves the current contract state unchanged.
                    string operationXML = OperationHelper.GetOperationInfoByContract(sh.M0101, int.Parse(sh.M0102));

                    m_M01.M0101 = sh.M0101;
                    m_M01.M0102 = int.Parse(sh.M0102);
                    // Needs M0101 and M0102 from the two lines above. It loads M0159, which the
                    // following OnLoad uses for the user image.
                    PrepareM01();

                    m_infoDoc.LoadXml(operationXML);

                    // Set only after LoadXml succeeds, so XML that fails to parse does not mark a
                    // contract as selected.
                    m_bSelectContract = true;
                    OnLoad();
                }
                catch (Exception ex)
                {
                    LogManager.Instance.Write(LogLevel.ERROR, ex);
                }
            }
        }

        /// <summary>
        /// 添加主页面附加单据
        /// </summary>
        public void btnAdd_Click()
        {

            //提示选择合同
            if (m_bSelectContract)
            {
                // The dialog gets m_infoDoc, the contract keys and the existing ids from
                // GetDocList2. When it closes with OK the page is redrawn from m_infoDoc.
                Bank.SelectDanJu sd = new Bank.SelectDanJu(m_infoDoc, m_M01.M0101, m_M01.M0102.ToString(), GetDocList2());
                if (sd.ShowDialog() == DialogResult.OK)
                {
                    OnLoad();
                }
            }
            else
            {
                // This is the same message DoOperation shows when no contract has been selected.
                SimMessageWeb.ShowSimMessageWebForm("X1", "120", 50);
            }
        }

        /// <summary>
        /// 点击“修改”按钮执行的事件
        /// 播放附属性证明单据录入页面（存根）
        /// </summary>
        /// <param name="m0001">单据类型</param>
        /// <param name="m0002">存根单据编号</param>
        public void btnMod_Click(string m0001, string m0002)
        {
            // A null type is treated as empty, so it shows message "121" instead of opening the
            // entry page.
            string str = m0001 == null ? string.Empty : m0001;
            if (str.Equals(string.Empty))
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "121", 50);
                return;
            }
            // The type and number come from the page's arguments, not from any field of this form.
            PZ_Operation oper = new PZ_Operation();

            //不使用私有成员变量，改用参数
            oper.ShowM00(m0001, m0002);
        }

        /// <summary>
        /// 点击“删除”按钮执行的事件
        /// </summary>
        /// <param name="m0001">单据类型</param>
        /// <param name="m0002">存根单据编号</param>
        public void btnRemove_Click(string m0001, string m0002)
        {
            // Only the number is checked; the type argument is not used in this method.
            string str = m0002 == null ? string.Empty : m0002;
            if (str.Equals(string.Empty))
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "122", 50);
                return;
            }

            XmlNode root = m_infoDoc.DocumentElement;

            //不使用私有成员变量，改用参数
            string xpath = string.Format("//danju[@id='{0}']", m0002);

            // For m0002 "7" the expression is //danju[@id='7']. If no element matches, nothing
            // changes and the page is not redrawn.
            if (root.SelectSingleNode(xpath) != null)
            {
                root.RemoveChild(root.SelectSingleNode(xpath));
                OnLoad();
            }
        }
        #endregion

        #region 页面业务逻辑
        /// <summary>
        /// 业务办理
        /// </summary>
        public void DoOperation()
        {


            // The behavior is checked before the contract, so a missing behavior throws even when
            // no contract is selected.
            if (this.m_doOperationBehavior == null)
            {
                throw new ArgumentNullException("m_doOperationBehavior", "请调用SetDoOperationBehavior设置行为接口。");
            }

            //提示选择合同
            if (!m_bSelectContract)
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "120", 50);
                return;
            }

            //获得存根单据列表
            string docList = this.GetDocList();

            //判断存根单据的数量
            if (docList.Length == 0)
            {
                // GetDocList returns an empty string when m_infoDoc has no danju children, so this
                // shows message "123" and the operation stops.
                SimMessageWeb.ShowSimMessageWebForm("X1", "123", 50);
                return;
            }

            // The browser stays disabled until ShowInfoHandler enables it again, and that happens
            // on both success and failure.
            ControlWebBrowser(axWebBrowser1, false);

            //初始化数据准备工作
            PrepareM01();


            // 替换 &
            docList = docList.Replace("&", "*#amp#*");
            OperationResult result;
            try
            {
                // Every '&' in the list has been replaced by "*#amp#*" before this call, so
                // "a&b.xml" is sent as "a*#amp#*b.xml".
                result = m_doOperationBehavior.Execute(m_M01, docList, m_companyNo, m_curCompanyType);//【外Y】
            }
            catch (Exception ex)
            {
                //不做异常删除记录的操作
                LogManager.Instance.Write(LogLevel.ERROR, ex);

                // Any exception becomes a Fail result with a null Title, so ShowInfoHandler shows
                // only the content text.
                result = new OperationResult();
                result.Result = OTResult.Fail;
                result.Cause.Title = null;
                result.Cause.Grade = 0;
                result.Cause.Content = "办理业务出错，请重试。";
            }

            //----显示一下信息
            ShowInfoDelegate showInfoHandler = new ShowInfoDelegate(this.ShowInfoHandler);
            // BeginInvoke queues ShowInfoHandler on the form's UI thread and returns at once, so
            // the message appears after this method has returned.
            BeginInvoke(showInfoHandler, new object[] { result });
        }

        /// <summary>
        /// Same flow as DoOperation but without the document list: it does not check that documents
        /// exist and passes an empty string to Execute.
        /// </summary>
        public void DoOperationWithoutDoc()
        {
            if (this.m_doOperationBehavior == null)
            {
                throw new ArgumentNullException("m_doOperationBehavior", "请调用SetDoOperationBehavior设置行为接口。");
            }

            //提示选择合同
            if (!m_bSelectContract)
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "120", 50);
                return;
            }

            ControlWebBrowser(axWebBrowser1, false);

            //初始化数据准备工作
            PrepareM01();

            OperationResult result;
            try
            {
                result = m_doOperationBehavior.Execute(m_M01, string.Empty, m_companyNo, m_curCompanyType);
            }
            catch (Exception ex)
            {
                //不做异常删除记录的操作
                LogManager.Instance.Write(LogLevel.ERROR, ex);

                result = new OperationResult();
                result.Result = OTResult.Fail;
                result.Cause.Title = null;
                result.Cause.Grade = 0;
                result.Cause.Content = "办理业务出错，请重试。";
            }

            //----显示一下信息
            ShowInfoDelegate showInfoHandler = new ShowInfoDelegate(this.ShowInfoHandler);
            BeginInvoke(showInfoHandler, new object[] { result });
        }

        /// <summary>
        /// Index 0 runs the operation without documents and index 1 runs it with the document list.
        /// Any other value does nothing.
        /// </summary>
        public void BusinessTreatment(int index)
        {
            switch (index)
            {
                case 0: DoOperationWithoutDoc(); break;
                case 1: DoOperation(); break;
                default: break;
            }
        }

        private delegate void ShowInfoDelegate(OperationResult result);

        /// <summary>
        /// 显示办理结果
        /// </summary>
        /// <param name="result"></param>
        private void ShowInfoHandler(OperationResult result)
        {
            //----如果需要同步表
            if (result.Result == OTResult.SyncData)
            {
                // Tag holds table names separated by commas. For example "A,B" splits into two
                // names that are synced together.
                string tableString = result.Tag;
                char[] s = { ',' };
                string[] tables = tableString.Split(s);

                SyncTablesHelper helper = new SyncTablesHelper();

                //----选择合同、发送含返回代码
                if (helper.Sync(tables) == true)
                {
                    result.Result = OTResult.Success;
                }
                else
                {

                    result.Result = OTResult.Fail;
                    result.Cause.Title = null;
                    result.Cause.Content = "同步表失败";
                }
                // The result is now Success or Fail, so this second call skips the sync branch and
                // goes on to show the message.
                ShowInfoHandler(result);

                return;
            }

            // A null Title means only the content is shown, with grade 0; otherwise title, content
            // and grade are shown.
            if (result.Cause.Title == null)
            {
                SimMessageWeb.ShowSimMessageWebForm(result.Cause.Content, 0);
            }
            else
            {
                SimMessageWeb.ShowSimMessageWebForm(result.Cause.Title, result.Cause.Content, result.Cause.Grade);
            }
            // Enables the browser that DoOperation or DoOperationWithoutDoc disabled.
            ControlWebBrowser(axWebBrowser1, true);
        }

        /// <summary>
        /// 设置办理行为接口对象
        /// </summary>
        /// <param name="behavior"></param>
        public void SetDoOperationBehavior(IDoOperationBehavior behavior)
        {
            // After storing the behavior, this loads the page file "html-ForBusinessDig.html" into
            // the browser, so it is also what puts the page on screen.
            m_doOperationBehavior = behavior;

            InitializeWebControl(this, axWebBrowser1, "html-ForBusinessDig.html");
        }


        #endregion

        /// <summary>
        /// 获取单据类型：主单据＋附属单据列表
        /// 输出格式：单据类型,单据编号,文件名称;……
        /// </summary>
        /// <returns></returns>


        private string GetDocList()
        {
            // Builds "type,id,file" for each direct danju child, using the M0005, id and M0004
            // attributes, joined by ';'. Two elements give "M03,7,a.xml;M17,8,b.xml". A missing
            // attribute becomes an empty field.
            string strResult = string.Empty;

            XmlNodeList danju = m_infoDoc.DocumentElement.SelectNodes("danju");

            foreach (XmlElement el in danju)
            {
                string m0002 = el.GetAttribute("id");			//单据编号
                string m0001 = el.GetAttribute("M0005");		//存根类型
                string m0004 = el.GetAttribute("M0004");

                string docInfo = "" + m0001 + "" + "," + m0002 + "" + "," + m0004;
                strResult += ((strResult == string.Empty) ? (docInfo) : ";" + docInfo);
            }

            return strResult;
        }


        /// <summary>
        /// 获取单据编号列表
        /// </summary>
        /// <returns></returns>
        private string GetDocList2()
        {
            // Returns each id followed by ';', so ids 7 and 8 give "7;8;". It returns an empty
            // string when there are no danju children.
            string strResult = string.Empty;

            if (m_infoDoc.DocumentElement.SelectNodes("danju").Count == 0)
            {
                return string.Empty;
            }

            XmlNodeList danju = m_infoDoc.DocumentElement.SelectNodes("danju");
            foreach (XmlElement el in danju)
            {
                string m0002 = el.GetAttribute("id");			//单据编号
                strResult += string.Format("{0};", m0002);
            }

            return strResult;
        }

        #region 【帮助】

        /// <summary>
        /// 从百科中获取IE伙伴关于本合同的常见问题
        /// </summary>
        public void help()
        {
            string titleName = this.Text;
            // A saved title using the ASCII slash is changed to the full-width slash form, and the
            // window title is set again for the current language.
            if (this.helpurl == "T/T寄单")
            {
                int curversion = ApplicationManager.Instance.CommonSettings.IsPublicVersion;
                if (curversion == 1)//上海公共版
                {
                    this.helpurl = "T／T寄单";
                }
                else
                {
                    this.helpurl = "T／T寄单";
                }
                string lang = ApplicationManager.Instance.CommonSettings.UILanguage;
                if (lang == "Default")
                {
                    this.Text = "T／T寄单";
                }
                else
                {
                    this.Text = "Post (T/T) documents";
                }
            }
            // The lookup term is the saved title with "常见问题" appended, and it is passed to
            // OpenBaike.
            string url1 = this.helpurl + "常见问题";

            string url = ApplicationManager.Instance.CommonSettings.HelpUrl;
            ApplicationManager.Instance.OpenBaike(url1);
        }
        #endregion

        /// <summary>
        /// Reads the M01 row for the current M0101 and M0102, with any single quotes in M0101
        /// doubled. If no row exists, Rows[0] throws, the error is logged, the method returns
        /// false, and the fields keep their earlier values.
        /// </summary>
        private bool PrepareM01()
        {
            try
            {
                string sql = string.Format("SELECT * FROM M01 WHERE M0101='{0}' AND M0102={1}",
                    (m_M01.M0101 ?? string.Empty).Replace("'", "''"), m_M01.M0102);

                DataTable dataTable = DBObject.GetDataTable(sql);

                m_M01.M0105 = int.Parse(dataTable.Rows[0]["M0105"].ToString());
                m_M01.M0106 = int.Parse(dataTable.Rows[0]["M0106"].ToString());
                m_M01.M0107 = int.Parse(dataTable.Rows[0]["M0107"].ToString());
                m_M01.M0108 = dataTable.Rows[0]["M0108"].ToString();
                m_M01.M0139 = dataTable.Rows[0]["M0139"].ToString();
                // Uses the invariant culture, so a stored "1.5" parses the same under any UI
                // culture.
                m_M01.M0140 = float.Parse(dataTable.Rows[0]["M0140"].ToString(), CultureInfo.InvariantCulture);
                m_M01.M0152 = dataTable.Rows[0]["M0152"].ToString();

                //合同用户代码 为绑定富文本模板提供标识。
                m_M01.M0159 = dataTable.Rows[0]["M0159"].ToString();

                //合同企业代码：为生成单证寻找企业备案表提供依据。
                m_M01.M0131 = dataTable.Rows[0]["M0131"].ToString();//【外Y】

                // If M0127 cannot be parsed, for example when the column is DBNull (ToString gives
                // an empty string), it falls back to 0 and the rest of the load still succeeds.
                try
                {
                    m_M01.M0127 = int.Parse(dataTable.Rows[0]["M0127"].ToString());//【外Y】
                }
                catch
                {
                    m_M01.M0127 = 0;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogManager.Instance.Write(LogLevel.ERROR, ex);
                return false;
            }
        }
    }
}
