/*
 * Shows one stored form record inside an embedded web browser control, with a check button and a
 * red answer box at the bottom. M00_Load runs first: it looks up the form code (A1402) and title
 * using m0005, reads the record row keyed by m0001 and m0002 to get the seal strings, and
 * navigates the browser to the HTML page named after the code. pageload must run after that page
 * has loaded. It swaps the page's "source" element for the XML island that GetXML builds, fills a
 * few flag inputs for two codes, and paints up to four seal images. The check button and the
 * closing handler read the island back through GetBytes1 or GetBytes, which both pass it through
 * GetNewXml. The check button sends it to CheckDocM and shows the result through page scripts,
 * while closing compares it with the XML that GetXML loaded.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Xml;
using mshtml;
using Sydelia.March;
using Sydelia.March.Utility;
using Sydelia.SimTradeV4.Common.Utility;
using Sydelia.SimTradeV4.Client.UI;
using Sydelia.SimTradeV4.Client.SimMessage;
using Sydelia.SimTradeV4.Client.Seal;
using Sydelia.SimTradeV4.Client.DocCheck;
using Sydelia.SimTradeV4.Client.PingZheng;
using AxSHDocVw;


namespace Sydelia.SimTradeV4.Client.Teacher
{
	/// <summary>
	/// [M00] 的客户端通讯类
	/// M58[付款通知书] M31[支票] M54[贴现凭证] M39[缺勤信用证发票] M40[信用证发票]
	/// M17[信汇] M18[电汇] M03[普通支票] M65[]支票  M67[电汇凭条] M73[信汇委托书]
	/// M74[发文单] M76[报列单] M79[出库单] M89[领料单] M90[限额领料单]  M93[中国工商银行进账单（收账通知）支票] M94[特种转帐传票（借方凭证）汇票]
	/// M30[信用证开证申请书]
	/// M32[银行汇票申请书]
	/// </summary>
	public class T_M00 : UI.WebContainerForm
	{
		#region 变量

		#region  成员变量 

		
		/// <summary>
		/// 
		/// </summary>
		public Button btn_close;
		/// <summary>
		/// Set in M00_Load by converting the current clock to simulated time with TimeMachine and
		/// then back to system time.
		/// </summary>
		private DateTime inTime;
		/// <summary>
		/// Filled by GetXML from column M0022 only when that column is non-empty; otherwise it
		/// keeps its previous value, which starts at 0.
		/// </summary>
		private int M0022; //暂存标识
		/// <summary>
		/// Filled by GetXML from column M0016, or 0 when the column is empty.
		/// </summary>
		private int oldM0016; //检查次数
		/// <summary>
		/// Filled by GetXML from column M0012 parsed as a float, or 0 when the column is empty.
		/// </summary>
		private float oldTime;//检查时间
		/// <summary>
		/// Together with m0002, this is the key that LoadDoc and CheckDocM receive, so both must be
		/// set through the properties before the form loads.
		/// </summary>
		private string m0001 = "";
		private string m0002 = "";
		/// <summary>
		/// Overwritten in M00_Load from the record row whenever the row is found.
		/// </summary>
		private string m0004 = "";
		/// <summary>
		/// M00_Load passes the caller's value to LoadA14 first and only then overwrites it from the
		/// record row, so the property has to be set before the form is shown.
		/// </summary>
		private string m0005 = "";
		/// <summary>
		/// pageload copies this into the page's isreadonly input, and M00_Closing tests it for "1".
		/// M00_Load sets it to "0" whenever the record row is found.
		/// </summary>
		private string m0011 = "";
		/// <summary>
		/// Holds the result of the most recent LoadDoc call made by GetXML; every GetXML call
		/// replaces it.
		/// </summary>
		private DataSet ds;
		/// <summary>
		/// LoadA14 result; its first row supplies A1402 and A1403.
		/// </summary>
		private DataSet ds1;
		/// <summary>
		/// Read from the record row in M00_Load.
		/// </summary>
		private string M0014 = "";
		/// <summary>
		/// M0023 to M0026 are semicolon-separated seal descriptions read in M00_Load. pageload pads
		/// each one to four parts and draws it into div1 to div4.
		/// </summary>
		private string M0023 = "";
		private string M0024 = "";
		private string M0025 = "";
		private string M0026 = "";
		//检查结果分数。
		private string scores = "";
		/// <summary>
		/// Counts clicks of the check button that ran a check; it starts at 0 for each form
		/// instance.
		/// </summary>
		private int newM0016=0;
		/// <summary>
		/// Form code taken from the LoadA14 row. It selects the page "{code}.html", the schema
		/// "{code}.xsd", the cases in both XML rewrite switches and the extra branches in pageload.
		/// It stays "" when no row is found.
		/// </summary>
		private string A1402 = "";
		/// <summary>
		/// Form title from the LoadA14 row; M00_Load puts it in the window caption.
		/// </summary>
		private string A1403 = "";
		/// <summary>
		/// Set to 1 whenever a lookup finds no row, so that M00_Closing skips the unsaved-changes
		/// comparison.
		/// </summary>
		private int delteFlag = 0;
		/// <summary>
		/// The record XML exactly as GetXML loaded it, before the island wrapper and the per-code
		/// rewrites. M00_Closing uses it as the baseline when checking for unsaved changes.
		/// </summary>
		private string Load_Xml = "";
		/// <summary>
		/// Shared helper for reading and rewriting XML strings, used by GetXML, GetNewXml and
		/// pageload.
		/// </summary>
		private PingZheng.PZ_Operation Pz_ope = new PZ_Operation();
		public Button btn_check;
		/// <summary>
		/// Created in M00_Load from the application's connectivity settings.
		/// </summary>
		private March.ISession session = null;
		public AxSHDocVw.AxWebBrowser axWebBrowser1;
		/// <summary>
		/// Data access object that supplies the LoadA14 and LoadDoc results.
		/// </summary>
		private Teacher tea = new Teacher();
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		/// <summary>
		/// Holds the answer text; showasw makes it visible, and pageload and cancelling a check
		/// hide it again.
		/// </summary>
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label1;

		#endregion 

		#region  属性 

		/// <summary>
		/// 
		/// </summary>
		public string M0001
		{
			// Write-only; the caller sets this before showing the form because M00_Load and GetXML
			// pass it to LoadDoc.
			set{m0001=value;}
		}
		/// <summary>
		/// 
		/// </summary>
		public string M0002
		{
			// Write-only second key part, used together with M0001 in every LoadDoc and CheckDocM
			// call.
			set{m0002=value;}
		}
		/// <summary>
		/// 
		/// </summary>
		public string M0004
		{
			// Write-only; M00_Load replaces the value from the record row when the row exists.
			set{m0004=value;}
		}
		/// <summary>
		/// 
		/// </summary>
		public string M0005
		{
			// Write-only and needed before the form loads, because LoadA14 reads it before
			// M00_Load overwrites it from the record row.
			set{m0005=value;}
		}
		/// <summary>
		/// 
		/// </summary>
		public string M0011
		{
			// Write-only; the caller's value survives only when the record row is missing, because
			// M00_Load sets "0" otherwise.
			set{m0011=value;}
		}
		#endregion 

		#region  构造函数 

		/// <summary>
		/// 构造
		/// </summary>
		public T_M00()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		#endregion

		#region 释放资源

		/// <summary>
		/// Designer container. InitializeComponent never assigns it, so it stays null and Dispose
		/// skips it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// 释放任何正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing ) 
		{
			// Components are released only on an explicit Dispose, not when called from a
			// finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// Lets the base form release the browser control and the other child controls.
			base.Dispose( disposing );
		}

		#endregion

		#endregion

		#region 设计器支持方法 

//请不要使用代码编辑器修改
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(T_M00));
			this.btn_close = new System.Windows.Forms.Button();
			this.btn_check = new System.Windows.Forms.Button();
			this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// btn_close
			// 
			this.btn_close.Location = new System.Drawing.Point(288, 32);
			this.btn_close.Name = "btn_close";
			this.btn_close.TabIndex = 7;
			this.btn_close.Text = "关闭";
			this.btn_close.Click += new System.EventHandler(this.btn_close_Click);
			// 
			// btn_check
			// 
			this.btn_check.Location = new System.Drawing.Point(168, 32);
			this.btn_check.Name = "btn_check";
			this.btn_check.TabIndex = 8;
			this.btn_check.Text = "检查";
			this.btn_check.Click += new System.EventHandler(this.btn_check_Click);
			// 
			// axWebBrowser1
			// 
			this.axWebBrowser1.ContainingControl = this;
			this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axWebBrowser1.Enabled = true;
			this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
			this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
			this.axWebBrowser1.Size = new System.Drawing.Size(928, 510);
			this.axWebBrowser1.TabIndex = 5;
			// 
			// panel1
			// 
			this.panel1.AutoScroll = true;
			this.panel1.Controls.Add(this.axWebBrowser1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(928, 510);
			this.panel1.TabIndex = 11;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.textBox1);
			this.panel2.Controls.Add(this.btn_check);
			this.panel2.Controls.Add(this.btn_close);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 510);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(928, 72);
			this.panel2.TabIndex = 12;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.label1.ForeColor = System.Drawing.Color.Red;
			this.label1.Location = new System.Drawing.Point(464, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 11;
			this.label1.Text = "正确答案:";
			// 
			// textBox1
			// 
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.textBox1.ForeColor = System.Drawing.Color.Red;
			this.textBox1.Location = new System.Drawing.Point(464, 24);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox1.Size = new System.Drawing.Size(360, 40);
			this.textBox1.TabIndex = 10;
			this.textBox1.Text = "";
			// 
			// T_M00
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(928, 582);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel2);
			this.Name = "T_M00";
			this.Text = "M00";
			this.Closed += new System.EventHandler(this.M00_Closed);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.M00_Closing);
			this.Load += new System.EventHandler(this.M00_Load);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region 用户自定义函数
		/// <summary>
		/// Page_Load
		/// </summary>
		public void pageload()
		{
			// Any failure, such as a missing element, a failed cast or a failed seal lookup, shows
			// ex.Message with code 0 and skips the rest of the setup. Steps that ran before the
			// failure keep their effect.
			try
			{
				// The answer box stays hidden until showasw is called.
				textBox1.Visible=false;
				label1.Visible=false;

				//初始化Form
				mshtml.HTMLDocument doc = (mshtml.HTMLDocument)this.axWebBrowser1.Document;
				// Looks up the first element named or identified "isreadonly" and casts it to an
				// input, so the page must contain such an input.
				mshtml.HTMLInputElement div_el = (mshtml.HTMLInputElement)doc.all.item("isreadonly", 0);
				div_el.value = m0011; 
				
				// The replacement text from GetXML begins with <xml id='source'>, so the new
				// island keeps the id that GetBytes and GetBytes1 look up later.
				mshtml.IHTMLElement xml_el  = doc.getElementById("source");
				xml_el.outerHTML = GetXML();
				// The returned string is discarded, but the call still reloads the row and resets
				// ds, oldTime, oldM0016, M0022 and Load_Xml.
				GetXML();

				// For code M30, four page inputs receive values that GetXmlIsNull reads from the
				// element names given. Each read makes a fresh GetXML call, which reloads the row
				// each time.
				if(A1402 == "M30")
				{

					div_el = (mshtml.HTMLInputElement)doc.all.item("flag_47A",0);
					div_el.value =  Pz_ope.GetXmlIsNull(GetXML(),"M3026");

					div_el = (mshtml.HTMLInputElement)doc.all.item("flag_71B",0);
					div_el.value =  Pz_ope.GetXmlIsNull(GetXML(),"M3027");

					div_el = (mshtml.HTMLInputElement)doc.all.item("flag_48",0);
					div_el.value =  Pz_ope.GetXmlIsNull(GetXML(),"M3028");

					div_el = (mshtml.HTMLInputElement)doc.all.item("flag_57D",0);
					div_el.value =  Pz_ope.GetXmlIsNull(GetXML(),"M3030");

				}
				
				// Same pattern for code M32 with its own four element names and flag inputs.
				if(A1402 == "M32")
				{

					div_el = (mshtml.HTMLInputElement)doc.all.item("flag_32B",0);
					div_el.value =  Pz_ope.GetXmlIsNull(GetXML(),"M3216");

					div_el = (mshtml.HTMLInputElement)doc.all.item("flag_33B",0);
					div_el.value =  Pz_ope.GetXmlIsNull(GetXML(),"M3217");

					div_el = (mshtml.HTMLInputElement)doc.all.item("flag_34B",0);
					div_el.value =  Pz_ope.GetXmlIsNull(GetXML(),"M3218");

					div_el = (mshtml.HTMLInputElement)doc.all.item("flag_79",0);
					div_el.value =  Pz_ope.GetXmlIsNull(GetXML(),"M3219");
				}
				
				//动态匹配的控件的漏洞，致使页面加载不正常，暂采用异常处理方式。

				mshtml.HTMLDivElement div_element;
				// An empty string skips the seal. Otherwise the value is padded to at least four
				// parts: "A;B" splits into 2 parts, gets ";;" appended to become "A;B;;", and then
				// splits into "A","B","","". Values with four or more parts are left unchanged,
				// and parts past the fourth are ignored.
				if(M0023!="")
				{
					string[] divData1 = new string[4]{"","","",""};
					divData1 = M0023.Split(';');
					int divDataLength1 = divData1.Length;
					if(divDataLength1==1)
					{
						// The padding is written back to the field, so a later pageload call finds
						// four parts already and adds nothing.
						M0023 = M0023+";;;";
					}
					if(divDataLength1==2)
					{
						M0023 = M0023+";;";
					}
					if(divDataLength1==3)
					{
						M0023 = M0023+";";
					}
					divData1 = M0023.Split(';');
					// GetSeal receives the four parts and returns the image file name used as the
					// filter source.
					string filename1 = SealFactory.GetSeal(divData1[0],divData1[1],divData1[2],divData1[3]);
					
				    // The div is stretched to full width, and the IE AlphaImageLoader filter draws
				    // the image at its own size, as sizingMethod='image' requires.
				    div_element  = (mshtml.HTMLDivElement)doc.all.item("div1", 0);
				
					((mshtml.HTMLDivElement)div_element).runtimeStyle.width = "100%";

					((mshtml.HTMLDivElement)div_element).runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + filename1 + "',sizingMethod='image')";

					// Code M28 also draws the first seal into a second div, div1_2.
					if (A1402 == "M28")
					{
						mshtml.HTMLDivElement div_element3 = (mshtml.HTMLDivElement)doc.all.item("div1_2", 0);
				
						((mshtml.HTMLDivElement)div_element3).runtimeStyle.width = "100%";

						((mshtml.HTMLDivElement)div_element3).runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + filename1 + "',sizingMethod='image')";
					}
				}

				// Second seal goes into div2 and uses the same four-part padding as the first.
				if(M0024!="")
				{
					string[] divData2 = new string[4]{"","","",""};
					divData2 = M0024.Split(';');
					int divDataLength2 = divData2.Length;
					if(divDataLength2==1)
					{
						M0024 = M0024+";;;";
					}
					if(divDataLength2==2)
					{
						M0024 = M0024+";;";
					}
					if(divDataLength2==3)
					{
						M0024 = M0024+";";
					}
					divData2 = M0024.Split(';');
					string filename2 = SealFactory.GetSeal(divData2[0],divData2[1],divData2[2],divData2[3]);

					div_element  = (mshtml.HTMLDivElement)doc.all.item("div2", 0);
				
					((mshtml.HTMLDivElement)div_element).runtimeStyle.width = "100%";

					((mshtml.HTMLDivElement)div_element).runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + filename2 + "',sizingMethod='image')";
					// Codes M28 and M85 also draw the second seal into div2_1.
					if (A1402 == "M28")
					{
						mshtml.HTMLDivElement div_element1 = (mshtml.HTMLDivElement)doc.all.item("div2_1", 0);
				
						((mshtml.HTMLDivElement)div_element1).runtimeStyle.width = "100%";

						((mshtml.HTMLDivElement)div_element1).runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + filename2 + "',sizingMethod='image')";
					}
					if (A1402 == "M85")
					{
						mshtml.HTMLDivElement div_element1 = (mshtml.HTMLDivElement)doc.all.item("div2_1", 0);
				
						((mshtml.HTMLDivElement)div_element1).runtimeStyle.width = "100%";

						((mshtml.HTMLDivElement)div_element1).runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + filename2 + "',sizingMethod='image')";
					}
				}

				// Third seal goes into div3 and has no code-specific extra div.
				if(M0025!="")
				{
					string[] divData3 = new string[4]{"","","",""};
					divData3 = M0025.Split(';');
					int divDataLength3 = divData3.Length;
					if(divDataLength3==1)
					{
						M0025 = M0025+";;;";
					}
					if(divDataLength3==2)
					{
						M0025 = M0025+";;";
					}
					if(divDataLength3==3)
					{
						M0025 = M0025+";";
					}
					divData3 = M0025.Split(';');
					string filename3 = SealFactory.GetSeal(divData3[0],divData3[1],divData3[2],divData3[3]);

					div_element  = (mshtml.HTMLDivElement)doc.all.item("div3", 0);
				
					((mshtml.HTMLDivElement)div_element).runtimeStyle.width = "100%";

					((mshtml.HTMLDivElement)div_element).runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + filename3 + "',sizingMethod='image')";
				}
							
				// Fourth seal goes into div4, with the same padding and drawing steps.
				if(M0026!="")
				{
					string[] divData4 = new string[4]{"","","",""};
					divData4 = M0026.Split(';');
					int divDataLength4 = divData4.Length;
					if(divDataLength4==1)
					{
						M0026 = M0026+";;;";
					}
					if(divDataLength4==2)
					{
						M0026 = M0026+";;";
					}
					if(divDataLength4==3)
					{
						M0026 = M0026+";";
					}
					divData4 = M0026.Split(';');
					string filename4 = SealFactory.GetSeal(divData4[0],divData4[1],divData4[2],divData4[3]);

					div_element  = (mshtml.HTMLDivElement)doc.all.item("div4", 0);
				
					((mshtml.HTMLDivElement)div_element).runtimeStyle.width = "100%";

					((mshtml.HTMLDivElement)div_element).runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + filename4 + "',sizingMethod='image')";
				}
			}
			catch(Exception ex)
			{
				// Shows the exception text in the application's message window instead of letting
				// it escape.
				SimMessageWeb.ShowSimMessageWebForm(ex.Message,0);
			}
		}

		/// <summary>
		/// M00_Load
		/// </summary>
		private void M00_Load(object sender, System.EventArgs e)
		{	
			// Uses the m0005 value the caller set; the first row supplies the form code and title.
			ds1 = tea.LoadA14(m0005);
			if (ds1.Tables[0].Rows.Count>0)
			{
				A1402 = ds1.Tables[0].Rows[0]["A1402"].ToString();
				A1403 = ds1.Tables[0].Rows[0]["A1403"].ToString();
				

			}
			else
			{
				// No matching row: shows the message with code 2, marks delteFlag so closing skips
				// the comparison, and asks the form to close. The method does not return here, so
				// the following steps still run.
				SimMessageWeb.ShowSimMessageWebForm("无此单据记录！",2);
				delteFlag=1;
				this.Close();
			}
			// Caption is the title from the lookup, or "" when no row was found.
			this.Text = A1403;
			// The two calls convert the current clock to simulated time and then back to a system
			// time.
			DateTime dtInitialTime = TimeMachine.Instance.GetSimTime(System.DateTime.Now);
			inTime =  TimeMachine.Instance.GetSysTime(dtInitialTime);
			this.session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
			

			// Page path comes from the form code; for A1402 "M58" the file is "M58.html" under the
			// path PathManager returns.
			InitializeWebControlWithFullURL(this,this.axWebBrowser1,PathManager.GetPingZhengFullPath(String.Format("{0}.html",A1402)));

			DataSet ds_temp = new DataSet();
			// Reads the record row with the same key GetXML uses later. It supplies the seal
			// strings, replaces m0004 and m0005, and forces m0011 to "0".
			ds_temp=tea.LoadDoc(m0001,m0002);
				if(ds_temp.Tables[0].Rows.Count>0)
				{
					M0014 = ds_temp.Tables[0].Rows[0]["M0014"].ToString();

					M0023 = ds_temp.Tables[0].Rows[0]["M0023"].ToString();
					M0024 = ds_temp.Tables[0].Rows[0]["M0024"].ToString();
					M0025 = ds_temp.Tables[0].Rows[0]["M0025"].ToString();
					M0026 = ds_temp.Tables[0].Rows[0]["M0026"].ToString();
					m0011="0";
					m0004=ds_temp.Tables[0].Rows[0]["M0004"].ToString();
					m0005=ds_temp.Tables[0].Rows[0]["M0005"].ToString();
				}
				else
				{
					// Same no-record handling as above: message, delteFlag set, close requested.
					SimMessageWeb.ShowSimMessageWebForm("无此单据记录！",2);
					delteFlag=1;
					this.Close();
				}

		}
		
		/// <summary>
		/// 获取XML
		/// </summary>
		/// <returns></returns>
		public string GetXML() 
		{
			// Returns "" when no row is found, after the message is shown and close is requested.
			String xml="";
			// The schema file name is used only when the stored XML bytes are missing or empty.
			string filename = String.Format("{0}.xsd",A1402);
			
			// Reloads the row on every call, so every caller gets data that reflects the database
			// at that moment.
			ds = tea.LoadDoc(m0001,m0002);
				if(ds.Tables[0].Rows.Count>0)
				{
					// Empty columns count as 0. For example, "12.5" becomes 12.5f and "" becomes
					// 0.
					if(ds.Tables[0].Rows[0]["M0012"].ToString() != "")
					{
						oldTime = Convert.ToSingle(ds.Tables[0].Rows[0]["M0012"].ToString());
					}
					else
					{
						oldTime = 0;
					}
					if(ds.Tables[0].Rows[0]["M0016"].ToString() != "")
					{
						oldM0016 = Convert.ToInt32(ds.Tables[0].Rows[0]["M0016"].ToString());
					}
					else
					{
						oldM0016 = 0;
					}
					// Unlike the two fields above, M0022 is not reset when the column is empty.
					if(ds.Tables[0].Rows[0]["M0022"].ToString() != "")
					{
						M0022 = Convert.ToInt32(ds.Tables[0].Rows[0]["M0022"].ToString());
					}
					// A null database value converts to "". A stored byte array converts to its
					// type name, which is non-empty, so this test separates a missing column value
					// from a present one.
					if(ds.Tables[0].Rows[0]["M0018"].ToString() != "")
					{
						byte[] buffer = (byte[])ds.Tables[0].Rows[0]["M0018"];
						// A present but zero-length array falls back to the template, the same as
						// a missing value.
						if(buffer.Length!=0)
						{
							System.Text.Encoding Utf8 = System.Text.Encoding.UTF8;
							// Stored bytes are treated as UTF-8, matching the encoding GetBytes
							// uses.
							string texts = Utf8.GetString(buffer);
							xml = texts;
						}
						else
						{
							// Builds the XML from the row and the code's .xsd file through
							// PZ_Operation.
							xml = Pz_ope.strGetXml(ds,filename);
						}
					}
					else
					{
						xml = Pz_ope.strGetXml(ds,filename);
					}
					// Saved before wrapping and rewriting, so M00_Closing can later apply exactly
					// the GetNewXml rewrites that the page XML receives.
					Load_Xml = xml;
					// Wraps the content in an IE XML data island with id "source", ready to
					// replace the page element in pageload.
					xml = "<xml id='source'>"+xml+"</xml>";
					// Each case chains GetNewXml calls, one per element name with a flag string of
					// "0", "1" or "2", and each output feeds the next call. Codes with no case
					// return the wrapped XML without rewrites.
					switch(A1402)
					{
						case "M58" :
							xml = Pz_ope.GetNewXml(xml,"M5836","0");
							xml = Pz_ope.GetNewXml(xml,"M5837","0");
							xml = Pz_ope.GetNewXml(xml,"M5838","0");
							xml = Pz_ope.GetNewXml(xml,"M5839","0");
							xml = Pz_ope.GetNewXml(xml,"M5840","0");
							xml = Pz_ope.GetNewXml(xml,"M5841","0");
							xml = Pz_ope.GetNewXml(xml,"M5842","0");
							xml = Pz_ope.GetNewXml(xml,"M5843","0");
							xml = Pz_ope.GetNewXml(xml,"M5844","0");
							xml = Pz_ope.GetNewXml(xml,"M5845","0");
							xml = Pz_ope.GetNewXml(xml,"M5846","0");
							xml = Pz_ope.GetNewXml(xml,"M5847","0");
							break;
						case "M31" :
							xml = Pz_ope.GetNewXml(xml,"M3109","1");
							xml = Pz_ope.GetNewXml(xml,"M3110","1");
							xml = Pz_ope.GetNewXml(xml,"M3111","1");
							xml = Pz_ope.GetNewXml(xml,"M3112","1");
							xml = Pz_ope.GetNewXml(xml,"M3120","1");
							xml = Pz_ope.GetNewXml(xml,"M3121","1");
							xml = Pz_ope.GetNewXml(xml,"M3122","1");
							xml = Pz_ope.GetNewXml(xml,"M3123","1");
							xml = Pz_ope.GetNewXml(xml,"M3128","1");
							xml = Pz_ope.GetNewXml(xml,"M3129","1");
							xml = Pz_ope.GetNewXml(xml,"M3130","1");
							xml = Pz_ope.GetNewXml(xml,"M3131","1");
							xml = Pz_ope.GetNewXml(xml,"M3133","1");
							xml = Pz_ope.GetNewXml(xml,"M3137","1");
							xml = Pz_ope.GetNewXml(xml,"M3138","1");
							xml = Pz_ope.GetNewXml(xml,"M3139","1");
							xml = Pz_ope.GetNewXml(xml,"M3140","1");
							xml = Pz_ope.GetNewXml(xml,"M3141","1");
							xml = Pz_ope.GetNewXml(xml,"M3142","1");
							xml = Pz_ope.GetNewXml(xml,"M3143","1");
							xml = Pz_ope.GetNewXml(xml,"M3144","1");
							xml = Pz_ope.GetNewXml(xml,"M3145","1");
							xml = Pz_ope.GetNewXml(xml,"M3146","1");
							xml = Pz_ope.GetNewXml(xml,"M3147","1");
							xml = Pz_ope.GetNewXml(xml,"M3148","1");
							xml = Pz_ope.GetNewXml(xml,"M3149","1");
							xml = Pz_ope.GetNewXml(xml,"M3153","1");
							xml = Pz_ope.GetNewXml(xml,"M3154","1");
							xml = Pz_ope.GetNewXml(xml,"M3155","1");
							xml = Pz_ope.GetNewXml(xml,"M3158","1");
							xml = Pz_ope.GetNewXml(xml,"M3159","1");
							xml = Pz_ope.GetNewXml(xml,"M3160","1");
							xml = Pz_ope.GetNewXml(xml,"M3170","1");
							xml = Pz_ope.GetNewXml(xml,"M3171","1");
							xml = Pz_ope.GetNewXml(xml,"M3177","1");
							xml = Pz_ope.GetNewXml(xml,"M3178","1");
							xml = Pz_ope.GetNewXml(xml,"M3179","1");
							xml = Pz_ope.GetNewXml(xml,"M3180","1");
							xml = Pz_ope.GetNewXml(xml,"M3181","1");
							xml = Pz_ope.GetNewXml(xml,"M3182","1");
							break;
						case "M54" :
							xml = Pz_ope.GetNewXml(xml,"M5415","2");
							xml = Pz_ope.GetNewXml(xml,"M5417","2");
							xml = Pz_ope.GetNewXml(xml,"M5419","2");
							xml = Pz_ope.GetNewXml(xml,"M5421","2");
							xml = Pz_ope.GetNewXml(xml,"M5423","2");
							xml = Pz_ope.GetNewXml(xml,"M5425","2");
							break;
						case "M40" :
							xml = Pz_ope.GetNewXml(xml,"M4014","0");
							xml = Pz_ope.GetNewXml(xml,"M4015","0");
							xml = Pz_ope.GetNewXml(xml,"M4024","0");
							xml = Pz_ope.GetNewXml(xml,"M4025","0");
							xml = Pz_ope.GetNewXml(xml,"M4026","0");
							xml = Pz_ope.GetNewXml(xml,"M4027","0");
							xml = Pz_ope.GetNewXml(xml,"M4028","0");
							xml = Pz_ope.GetNewXml(xml,"M4029","0");
							xml = Pz_ope.GetNewXml(xml,"M4030","0");
							xml = Pz_ope.GetNewXml(xml,"M4034","0");
							xml = Pz_ope.GetNewXml(xml,"M4035","0");
							xml = Pz_ope.GetNewXml(xml,"M4043","0");
							xml = Pz_ope.GetNewXml(xml,"M4044","0");
							xml = Pz_ope.GetNewXml(xml,"M4052","0");
							xml = Pz_ope.GetNewXml(xml,"M4053","0");
							xml = Pz_ope.GetNewXml(xml,"M4087","0");
							break;
						case "M39" :
							xml = Pz_ope.GetNewXml(xml,"M3913","0");
							xml = Pz_ope.GetNewXml(xml,"M3914","0");
							xml = Pz_ope.GetNewXml(xml,"M3915","0");
							xml = Pz_ope.GetNewXml(xml,"M3916","0");
							xml = Pz_ope.GetNewXml(xml,"M3917","0");
							xml = Pz_ope.GetNewXml(xml,"M3918","0");
							xml = Pz_ope.GetNewXml(xml,"M3919","0");
							xml = Pz_ope.GetNewXml(xml,"M3920","0");
							xml = Pz_ope.GetNewXml(xml,"M3921","0");
							xml = Pz_ope.GetNewXml(xml,"M3931","0");
							xml = Pz_ope.GetNewXml(xml,"M3932","0");
							xml = Pz_ope.GetNewXml(xml,"M3933","0");
							xml = Pz_ope.GetNewXml(xml,"M3934","0");
							xml = Pz_ope.GetNewXml(xml,"M3935","0");
							xml = Pz_ope.GetNewXml(xml,"M3936","0");
							xml = Pz_ope.GetNewXml(xml,"M3937","0");
							xml = Pz_ope.GetNewXml(xml,"M3938","0");
							xml = Pz_ope.GetNewXml(xml,"M3939","0");
							xml = Pz_ope.GetNewXml(xml,"M3940","0");
							xml = Pz_ope.GetNewXml(xml,"M3941","0");
							xml = Pz_ope.GetNewXml(xml,"M3942","0");
							xml = Pz_ope.GetNewXml(xml,"M3943","0");
							xml = Pz_ope.GetNewXml(xml,"M3944","0");
							xml = Pz_ope.GetNewXml(xml,"M3945","0");
							xml = Pz_ope.GetNewXml(xml,"M3946","0");
							xml = Pz_ope.GetNewXml(xml,"M3947","0");
							xml = Pz_ope.GetNewXml(xml,"M3948","0");
							xml = Pz_ope.GetNewXml(xml,"M3949","0");
							break;
						case "M17" :
							xml = Pz_ope.GetNewXml(xml,"M1733","0");
							xml = Pz_ope.GetNewXml(xml,"M1734","0");
							xml = Pz_ope.GetNewXml(xml,"M1735","0");
							xml = Pz_ope.GetNewXml(xml,"M1736","0");
							xml = Pz_ope.GetNewXml(xml,"M1737","0");
							xml = Pz_ope.GetNewXml(xml,"M1738","0");
							xml = Pz_ope.GetNewXml(xml,"M1739","0");
							xml = Pz_ope.GetNewXml(xml,"M1740","0");
							xml = Pz_ope.GetNewXml(xml,"M1741","0");
							xml = Pz_ope.GetNewXml(xml,"M1742","0");
							xml = Pz_ope.GetNewXml(xml,"M1743","0");
							xml = Pz_ope.GetNewXml(xml,"M1744","0");
							xml = Pz_ope.GetNewXml(xml,"M1749","0");
							xml = Pz_ope.GetNewXml(xml,"M1750","0");
							xml = Pz_ope.GetNewXml(xml,"M1751","0");
							xml = Pz_ope.GetNewXml(xml,"M1752","0");
							xml = Pz_ope.GetNewXml(xml,"M1753","0");
							xml = Pz_ope.GetNewXml(xml,"M1754","0");
							xml = Pz_ope.GetNewXml(xml,"M1755","0");
							xml = Pz_ope.GetNewXml(xml,"M1756","0");
							xml = Pz_ope.GetNewXml(xml,"M1757","0");
							xml = Pz_ope.GetNewXml(xml,"M1758","0");
							xml = Pz_ope.GetNewXml(xml,"M1759","0");
							xml = Pz_ope.GetNewXml(xml,"M1760","0");
							xml = Pz_ope.GetNewXml(xml,"M1761","0");
							xml = Pz_ope.GetNewXml(xml,"M1762","0");
							break;
						// The M18 list repeats the eighteen names M1733 to M1744 and M1749 to
						// M1754 from M17, then adds its own five names.
						case "M18" :
							xml = Pz_ope.GetNewXml(xml,"M1733","0");
							xml = Pz_ope.GetNewXml(xml,"M1734","0");
							xml = Pz_ope.GetNewXml(xml,"M1735","0");
							xml = Pz_ope.GetNewXml(xml,"M1736","0");
							xml = Pz_ope.GetNewXml(xml,"M1737","0");
							xml = Pz_ope.GetNewXml(xml,"M1738","0");
							xml = Pz_ope.GetNewXml(xml,"M1739","0");
							xml = Pz_ope.GetNewXml(xml,"M1740","0");
							xml = Pz_ope.GetNewXml(xml,"M1741","0");
							xml = Pz_ope.GetNewXml(xml,"M1742","0");
							xml = Pz_ope.GetNewXml(xml,"M1743","0");
							xml = Pz_ope.GetNewXml(xml,"M1744","0");
							xml = Pz_ope.GetNewXml(xml,"M1749","0");
							xml = Pz_ope.GetNewXml(xml,"M1750","0");
							xml = Pz_ope.GetNewXml(xml,"M1751","0");
							xml = Pz_ope.GetNewXml(xml,"M1752","0");
							xml = Pz_ope.GetNewXml(xml,"M1753","0");
							xml = Pz_ope.GetNewXml(xml,"M1754","0");
							xml = Pz_ope.GetNewXml(xml,"M1786","0");
							xml = Pz_ope.GetNewXml(xml,"M1787","0");
							xml = Pz_ope.GetNewXml(xml,"M1788","0");
							xml = Pz_ope.GetNewXml(xml,"M1797","0");
							xml = Pz_ope.GetNewXml(xml,"M1798","0");
							break;
						case "M65" :
							xml = Pz_ope.GetNewXml(xml,"M6514","0");
							xml = Pz_ope.GetNewXml(xml,"M6528","0");
							xml = Pz_ope.GetNewXml(xml,"M6529","0");
							xml = Pz_ope.GetNewXml(xml,"M6530","0");
							xml = Pz_ope.GetNewXml(xml,"M6532","0");
							xml = Pz_ope.GetNewXml(xml,"M6534","0");
							xml = Pz_ope.GetNewXml(xml,"M6536","0");
							xml = Pz_ope.GetNewXml(xml,"M6538","0");
							xml = Pz_ope.GetNewXml(xml,"M6540","0");
							xml = Pz_ope.GetNewXml(xml,"M6542","0");
							xml = Pz_ope.GetNewXml(xml,"M6544","0");
							xml = Pz_ope.GetNewXml(xml,"M6546","0");
							xml = Pz_ope.GetNewXml(xml,"M6548","0");
							xml = Pz_ope.GetNewXml(xml,"M6552","0");
							xml = Pz_ope.GetNewXml(xml,"M6553","0");
							break;
						case "M67" :
							xml = Pz_ope.GetNewXml(xml,"M6752","0");
							xml = Pz_ope.GetNewXml(xml,"M6753","0");
							break;
						case "M73" :
							xml = Pz_ope.GetNewXml(xml,"M7332","0");
							xml = Pz_ope.GetNewXml(xml,"M7333","0");
							xml = Pz_ope.GetNewXml(xml,"M7334","0");
							xml = Pz_ope.GetNewXml(xml,"M7335","0");
							break;
						// M74 uses the same four M733x element names as M73.
						case "M74" :
							xml = Pz_ope.GetNewXml(xml,"M7332","0");
							xml = Pz_ope.GetNewXml(xml,"M7333","0");
							xml = Pz_ope.GetNewXml(xml,"M7334","0");
							xml = Pz_ope.GetNewXml(xml,"M7335","0");
							break;
						case "M76" :
							xml = Pz_ope.GetNewXml(xml,"M7616","0");
							xml = Pz_ope.GetNewXml(xml,"M7617","0");
							xml = Pz_ope.GetNewXml(xml,"M7621","0");
							xml = Pz_ope.GetNewXml(xml,"M7622","0");
							xml = Pz_ope.GetNewXml(xml,"M7623","0");
							xml = Pz_ope.GetNewXml(xml,"M7624","0");
							break;
						case "M79" :
							xml = Pz_ope.GetNewXml(xml,"M7909","0");
							xml = Pz_ope.GetNewXml(xml,"M7910","0");
							xml = Pz_ope.GetNewXml(xml,"M7911","0");
							xml = Pz_ope.GetNewXml(xml,"M7912","0");
							xml = Pz_ope.GetNewXml(xml,"M7913","0");
							xml = Pz_ope.GetNewXml(xml,"M7932","0");
							xml = Pz_ope.GetNewXml(xml,"M7933","0");
							xml = Pz_ope.GetNewXml(xml,"M7934","0");
							xml = Pz_ope.GetNewXml(xml,"M7937","0");
							xml = Pz_ope.GetNewXml(xml,"M7938","0");
							xml = Pz_ope.GetNewXml(xml,"M7939","0");
							xml = Pz_ope.GetNewXml(xml,"M7940","0");
							xml = Pz_ope.GetNewXml(xml,"M7945","0");
							xml = Pz_ope.GetNewXml(xml,"M7946","0");
							break;
						case "M89" :
							xml = Pz_ope.GetNewXml(xml,"M8909","0");
							xml = Pz_ope.GetNewXml(xml,"M8910","0");
							xml = Pz_ope.GetNewXml(xml,"M8911","0");
							xml = Pz_ope.GetNewXml(xml,"M8912","0");
							xml = Pz_ope.GetNewXml(xml,"M8913","0");
							xml = Pz_ope.GetNewXml(xml,"M8932","0");
							xml = Pz_ope.GetNewXml(xml,"M8933","0");
							xml = Pz_ope.GetNewXml(xml,"M8934","0");
							xml = Pz_ope.GetNewXml(xml,"M8937","0");
							xml = Pz_ope.GetNewXml(xml,"M8938","0");
							xml = Pz_ope.GetNewXml(xml,"M8939","0");
							xml = Pz_ope.GetNewXml(xml,"M8940","0");
							xml = Pz_ope.GetNewXml(xml,"M8945","0");
							xml = Pz_ope.GetNewXml(xml,"M8946","0");
							break;
						case "M90" :
							xml = Pz_ope.GetNewXml(xml,"M9016","0");
							xml = Pz_ope.GetNewXml(xml,"M9017","0");
							break;
						case "M30" :
							xml = Pz_ope.GetNewXml(xml,"M3035","0");
							xml = Pz_ope.GetNewXml(xml,"M3010","0");
							break;
					
						// M93 and M94 use the same suffix pattern as M79 and M89: 09 to 13, 32 to
						// 34, 37 to 40, and 45 to 46.
						case "M93" :
							xml = Pz_ope.GetNewXml(xml,"M9309","0");
							xml = Pz_ope.GetNewXml(xml,"M9310","0");
							xml = Pz_ope.GetNewXml(xml,"M9311","0");
							xml = Pz_ope.GetNewXml(xml,"M9312","0");
							xml = Pz_ope.GetNewXml(xml,"M9313","0");
							xml = Pz_ope.GetNewXml(xml,"M9332","0");
							xml = Pz_ope.GetNewXml(xml,"M9333","0");
							xml = Pz_ope.GetNewXml(xml,"M9334","0");
							xml = Pz_ope.GetNewXml(xml,"M9337","0");
							xml = Pz_ope.GetNewXml(xml,"M9338","0");
							xml = Pz_ope.GetNewXml(xml,"M9339","0");
							xml = Pz_ope.GetNewXml(xml,"M9340","0");
							xml = Pz_ope.GetNewXml(xml,"M9345","0");
							xml = Pz_ope.GetNewXml(xml,"M9346","0");
							break;
						case "M94" :
							xml = Pz_ope.GetNewXml(xml,"M9409","0");
							xml = Pz_ope.GetNewXml(xml,"M9410","0");
							xml = Pz_ope.GetNewXml(xml,"M9411","0");
							xml = Pz_ope.GetNewXml(xml,"M9412","0");
							xml = Pz_ope.GetNewXml(xml,"M9413","0");
							xml = Pz_ope.GetNewXml(xml,"M9432","0");
							xml = Pz_ope.GetNewXml(xml,"M9433","0");
							xml = Pz_ope.GetNewXml(xml,"M9434","0");
							xml = Pz_ope.GetNewXml(xml,"M9437","0");
							xml = Pz_ope.GetNewXml(xml,"M9438","0");
							xml = Pz_ope.GetNewXml(xml,"M9439","0");
							xml = Pz_ope.GetNewXml(xml,"M9440","0");
							xml = Pz_ope.GetNewXml(xml,"M9445","0");
							xml = Pz_ope.GetNewXml(xml,"M9446","0");
							break;
					}
				}
				else
				{
					// No row: message with code 2, delteFlag set, close requested, and xml stays
					// "".
					SimMessageWeb.ShowSimMessageWebForm("无此单据记录！",2);
					delteFlag=1;
					this.Close();
				}
			
			// Callers either place this in the page (pageload) or pass it to GetXmlIsNull; the
			// Load_Xml field is set as a side effect.
			return xml;
		}

		/// <summary>
		/// 
		/// </summary>
		private void btn_check_Click(object sender, System.EventArgs e)
		{
			// The button caption works as a two-state toggle: "检查" runs a check, and "取消检查" hides
			// the result and switches the caption back.
			if(this.btn_check.Text == "取消检查") 
			{
				this.btn_check.Enabled = false;
				mshtml.HTMLDocument doc = (mshtml.HTMLDocument)this.axWebBrowser1.Document;
				mshtml.IHTMLWindow2 w = doc.parentWindow;
				// hideBall is a script function expected in the loaded page; it removes the check
				// display.
				w.execScript("hideBall()","javascript");
				this.btn_check.Text = "检查";
				
				textBox1.Visible=false;
				label1.Visible=false;
				this.btn_check.Enabled = true;
			}
			else if(this.btn_check.Text == "检查")
			{
				this.btn_check.Enabled = false;
				DocCheck.CheckDoc check = new CheckDoc();
				string[] checktemp = new string[2];
				// Sends the page's current island XML, after GetNewXml, to CheckDocM with the
				// record key. Element 1 of the result is the text that is displayed.
				checktemp = check.CheckDocM(m0001,m0002,GetBytes1());
				string checker = checktemp[1];
				// Each CR LF pair becomes the four characters backslash r backslash n before the
				// text is placed in the page.
				checker = checker.Replace("\r\n","\\r\\n");

				PZ_Operation p1 = new PZ_Operation();

				mshtml.HTMLDocument doc = (mshtml.HTMLDocument)this.axWebBrowser1.Document;

				// The page must contain an element with id "list"; its text is replaced with the
				// check output.
				mshtml.HTMLDivElement div_el = (object)doc.getElementById("list") as mshtml.HTMLDivElement;
				div_el.innerText = checker;

				mshtml.IHTMLWindow2 w = doc.parentWindow;
				// showBall_tea is a script function in the page that shows the check output.
				w.execScript("showBall_tea()","javascript");
				
				// Counted only when a check actually ran, not when a check is cancelled.
				this.newM0016 = this.newM0016 + 1;
				this.btn_check.Text = "取消检查";
				this.btn_check.Enabled = true;
			}
		}

		/// <summary>
		/// 取得字节数组
		/// </summary>
		/// <returns></returns>
		public byte[] GetBytes() 
		{
			// Reads the page's current island; focusing the window first makes sure the browser
			// document is the active one before reading.
			mshtml.HTMLDocument doc = (mshtml.HTMLDocument)this.axWebBrowser1.Document;
			((mshtml.HTMLDocument)doc).parentWindow.focus();
			mshtml.IHTMLElement xml_el  = doc.getElementById("source");
			// The "xml" attribute of an IE data island returns its current XML text, including any
			// edits made on the page.
			System.Object xmlstr = xml_el.getAttribute("xml",0);
			string text = xmlstr as string;
			// Applies the code's GetNewXml1 rewrites before encoding, so the result matches what
			// the M00_Closing baseline receives.
			text = GetNewXml(text,A1402);
			System.Text.Encoding Utf8 = System.Text.Encoding.UTF8;
			byte[] Bytes = Utf8.GetBytes(text);
			return Bytes;

		}

		/// <summary>
		/// 取得字符
		/// </summary>
		/// <returns></returns>
		public string GetBytes1() 
		{
			// Same read as GetBytes but returns the string unencoded; the check paths pass it to
			// CheckDocM.
			mshtml.HTMLDocument doc = (mshtml.HTMLDocument)this.axWebBrowser1.Document;
			((mshtml.HTMLDocument)doc).parentWindow.focus();
			mshtml.IHTMLElement xml_el  = doc.getElementById("source");
			System.Object xmlstr = xml_el.getAttribute("xml",0);
			string text = xmlstr as string;
			text = GetNewXml(text,A1402);
			return (String)text;

		}

		/// <summary>
		/// 获得新的XML文档。
		/// </summary>
		/// <param name="elemtn">tag字符串</param>
		/// <param name="XmlFlag">流程</param>
		/// <returns></returns>
		private string GetNewXml(string elemtn, string XmlFlag)
		{
			// Follows the code cases of GetXML's switch but calls GetNewXml1. The lists are not
			// identical: there is no M30 case, and M65 starts at M6528. A change to one switch
			// must be made to the other separately. Unknown codes return the input unchanged.
			switch(XmlFlag)
			{
				case "M58":
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5836","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5837","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5838","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5839","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5840","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5841","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5842","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5843","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5844","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5845","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5846","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5847","0");
					break;
				case "M31":
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3109","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3110","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3111","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3112","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3120","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3121","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3122","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3123","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3128","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3129","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3130","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3131","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3133","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3137","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3138","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3139","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3140","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3141","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3142","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3143","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3144","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3145","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3146","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3147","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3148","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3149","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3153","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3154","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3155","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3158","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3159","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3160","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3170","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3171","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3177","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3178","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3179","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3180","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3181","1");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3182","1");
					break;
				case "M54":
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5415","2");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5417","2");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5419","2");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5421","2");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5423","2");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M5425","2");
					break;
				case "M40":
					elemtn = Pz_ope.GetNewXml1(elemtn,"M4014","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M4015","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M4024","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M4025","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M4026","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M4027","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M4028","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M4029","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M4030","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M4034","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M4035","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M4043","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M4044","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M4052","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M4053","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M4087","0");
					break;
				case "M39":
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3913","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3914","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3915","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3916","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3917","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3918","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3919","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3920","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3921","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3931","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3932","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3933","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3934","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3935","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3936","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3937","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3938","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3939","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3940","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3941","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3942","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3943","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3944","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3945","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3946","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3947","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3948","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M3949","0");
					break;
				case "M17":
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1733","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1734","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1735","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1736","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1737","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1738","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1739","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1740","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1741","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1742","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1743","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1744","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1749","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1750","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1751","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1752","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1753","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1754","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1755","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1756","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1757","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1758","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1759","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1760","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1761","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1762","0");
					break;
				case "M18":
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1733","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1734","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1735","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1736","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1737","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1738","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1739","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1740","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1741","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1742","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1743","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1744","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1749","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1750","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1751","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1752","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1753","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1754","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1797","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1798","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1786","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1787","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M1788","0");
					break;
				case "M65":
					elemtn = Pz_ope.GetNewXml1(elemtn,"M6528","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M6529","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M6530","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M6532","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M6534","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M6536","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M6538","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M6540","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M6542","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M6544","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M6546","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M6548","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M6552","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M6553","0");
					break;
				case "M67":
					elemtn = Pz_ope.GetNewXml1(elemtn,"M6752","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M6753","0");
					break;
				case "M73":
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7332","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7333","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7334","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7335","0");
					break;
				case "M74":
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7332","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7333","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7334","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7335","0");
					break;
				case "M76":
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7616","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7617","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7621","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7622","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7623","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7624","0");
					break;
				case "M79":
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7909","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7910","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7911","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7912","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7913","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7932","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7933","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7934","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7937","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7938","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7939","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7940","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7945","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M7946","0");
					break;
				case "M89":
					elemtn = Pz_ope.GetNewXml1(elemtn,"M8909","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M8910","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M8911","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M8912","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M8913","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M8932","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M8933","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M8934","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M8937","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M8938","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M8939","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M8940","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M8945","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M8946","0");
					break;
				case "M90":
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9016","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9017","0");
					break;
				
				case "M93":
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9309","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9310","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9311","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9312","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9313","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9332","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9333","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9334","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9337","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9338","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9339","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9340","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9345","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9346","0");
					break;
				case "M94":
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9409","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9410","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9411","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9412","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9413","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9432","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9433","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9434","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9437","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9438","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9439","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9440","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9445","0");
					elemtn = Pz_ope.GetNewXml1(elemtn,"M9446","0");
					break;
			}
		
			return elemtn;
		}

		/// <summary>
		/// 检查单据 组成 a24_doc_check_result 对象 集合 
		/// </summary>
		public void checkDoc()
		{
			// Runs the same CheckDocM call as the check button, but only stores result element 2
			// in scores and displays nothing.
			DocCheck.CheckDoc dd = new CheckDoc();
			string[]  doccheck = new string[3];
			doccheck = dd.CheckDocM(m0001,m0002,GetBytes1());
			string doccheck1 = doccheck[1];
			doccheck1 = doccheck1.Replace("\r\n","\\r\\n");
			scores = doccheck[2];
			PZ_Operation p1 = new PZ_Operation();
			mshtml.HTMLDocument doc = (mshtml.HTMLDocument)this.axWebBrowser1.Document;
		}

		/// <summary>
		/// 关闭
		/// </summary>
		private void btn_close_Click(object sender, System.EventArgs e)
		{
			// Close raises M00_Closing, which may cancel it.
			this.Close();
		}

		/// <summary>
		/// M00_Closed
		/// </summary>
		private void M00_Closed(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// m00_close
		/// </summary>
		private void M00_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The unsaved-changes comparison runs only when m0011 is "1" and no lookup failed; in
			// every other case the close goes ahead.
			if(m0011 == "1") { //判断是否为创建而关闭 1创建 0为打开
                if (delteFlag == 0) 
                {
                    // Current page XML after GetNewXml, decoded back from the UTF-8 bytes GetBytes
                    // produced.
                    string xmlok = System.Text.Encoding.UTF8.GetString(GetBytes());
                    // Vertical tab characters are removed from both sides because XML 1.0 does not
                    // allow them, and LoadXml would otherwise throw.
                    xmlok = xmlok.Replace("\v", "");
                    XmlDocument xdDocumentNew = new XmlDocument();
                    // A null resolver stops LoadXml from fetching any external DTD or entity that
                    // the XML refers to.
                    xdDocumentNew.XmlResolver = null;
                    xdDocumentNew.LoadXml(xmlok);

                    XmlDocument xdDocumentOld = new XmlDocument();
                    xdDocumentOld.XmlResolver = null;
                    // The baseline goes through the same GetNewXml rewrites as the page side, so
                    // only real edits make the two differ.
                    string strOld = GetNewXml(this.Load_Xml, A1402);
                    strOld = strOld.Replace("\v", "");
                    xdDocumentOld.LoadXml(strOld);

                    // Line endings are normalized before comparing, so "a\r\nb" on one side and
                    // "a\rb" on the other count as equal.
                    if (xdDocumentNew.InnerXml.Replace("\r\n", "\r") != xdDocumentOld.InnerXml.Replace("\r\n", "\r")) 
                    {
                        // Yes lets the window close and discards the edits; No cancels the close
                        // and keeps the window open.
                        DialogResult dialogResult = MessageBox.Show("单据尚未保存,确定关闭窗口吗？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (dialogResult == DialogResult.Yes) 
                        {
                            e.Cancel = false;
                        } 
                        else
                        {
                            e.Cancel = true;
                        }
                    } 
                    else 
                    {
                        e.Cancel = false;
                    }
                }
                else 
                {
                    e.Cancel = false;
                }
            }
		}
		/// <summary>
		/// 设置教师端，学生单位答案信息
		/// </summary>
		public  void showasw(string asw)
		{
			// Shows the answer area that pageload and cancelling a check hide.
			textBox1.Visible=true;
			label1.Visible=true;
			// Each prime character ′ becomes an ASCII apostrophe, so "It′s" is displayed as
			// "It's".
			asw = asw.Replace("′","'");
			textBox1.Text=asw;
		}
		#endregion
	}
}
