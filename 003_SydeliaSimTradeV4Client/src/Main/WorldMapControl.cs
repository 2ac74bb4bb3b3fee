/*
 * Hosts a web browser control that shows a world map page and exposes data the page can request.
 * The constructor chooses between two local HTML pages from the IsFlash setting, passing the UI
 * language only to the second page, and hands the browser to the base class's
 * InitializeWebControl. GetUIPath and GetCountryInfo return the UI resource path and an XML dump
 * of country rows.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.UI;

namespace Sydelia.SimTradeV4.Client.Main
{
    /// <summary>
    /// WorldMapControl 的摘要说明。
    /// </summary>
    public class WorldMapControl : WebContainerControl, ISwitchableControl
    {
        private AxSHDocVw.AxWebBrowser webBrowserMain;
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;

        public WorldMapControl()
        {
            // 该调用是 Windows.Forms 窗体设计器所必需的。
            InitializeComponent();

            // Only the value 1 selects html-worldmap.html; any other value loads the HTML page
            // with a language query string.
            int iIsFlash = ApplicationManager.Instance.CommonSettings.IsFlash;
            if (iIsFlash == 1)
            {
                this.InitializeWebControl(this, webBrowserMain, "html-worldmap.html");
            }
            else
            {
                string str_Language = ApplicationManager.Instance.CommonSettings.UILanguage;
                this.InitializeWebControl(this, webBrowserMain, "html-worldmap-html.html" + "?language=" + str_Language);
            }
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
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

        #region Web操作

        /// <summary>
        /// Switching hooks required by ISwitchableControl; both do nothing here.
        /// </summary>
        public void Activate()
        {
        }

        public void Deactivate()
        {
        }

        #endregion

        #region 需要插入页面的数据

        /// <summary>
        /// 获取UI资源路径。
        /// </summary>
        /// <returns></returns>
        public string GetUIPath()
        {
            return PathManager.UIPath;
        }

        /// <summary>
        /// 获取数据。
        /// </summary>
        /// <returns></returns>
        public string GetCountryInfo()
        {
            DataSet ds = new DataSet();

            try
            {
                // The using block closes the connection even when Fill throws.
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    conn.Open();

                    // Only rows whose b0215 is 'Y' are read, four columns each, into a table named
                    // B02.
                    OleDbCommand cmdSelectB02 = new OleDbCommand("SELECT B0201, B0209, B0210, B0217 FROM B02 WHERE b0215 = 'Y'", conn);

                    OleDbDataAdapter dapB02 = new OleDbDataAdapter(cmdSelectB02);
                    dapB02.Fill(ds, "B02");
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and the XML of the empty DataSet is still returned, so the
                // page gets a result instead of an exception.
                LogManager.Instance.Write(LogLevel.FATAL, ex);
            }
            return ds.GetXml();
        }

        #endregion

        #region 组件设计器生成的代码
        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器 
        /// 修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WorldMapControl));
            this.webBrowserMain = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.webBrowserMain)).BeginInit();
            this.SuspendLayout();
            // 
            // webBrowserMain
            // 
            this.webBrowserMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowserMain.Enabled = true;
            this.webBrowserMain.Location = new System.Drawing.Point(0, 0);
            this.webBrowserMain.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("webBrowserMain.OcxState")));
            this.webBrowserMain.Size = new System.Drawing.Size(448, 288);
            this.webBrowserMain.TabIndex = 0;
            // 
            // WorldMapControl
            // 
            this.Controls.Add(this.webBrowserMain);
            this.Name = "WorldMapControl";
            this.Size = new System.Drawing.Size(448, 288);
            ((System.ComponentModel.ISupportInitialize)(this.webBrowserMain)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
