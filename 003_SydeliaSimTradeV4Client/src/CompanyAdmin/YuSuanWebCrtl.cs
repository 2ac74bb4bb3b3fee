/*
 * Shows and saves the import or export budget (table M02) for one operation in a hosted web page.
 * Activate loads the M01 row and picks the page from M0107 (1 import, 2 export) and the IsMatch
 * setting. OnLoad then locks the page once M0109 reaches 5 and copies the M02 values into its
 * inputs. Save reads the inputs back into an <M02> XML string, stores it in tempMessage and starts
 * a session. The session handlers validate the account, send that message, wait for the reply and
 * resync the local M02 table, with hasPendingOperation marking the time between sending and the
 * reply.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.SimTradeV4.Client.Bank;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.Common.DoOperationBehavior;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;
using Sydelia.SimTradeV4.Client.PingZheng;
using Sydelia.SimTradeV4.Client.SimMessage;
using Sydelia.SimTradeV4.Client.UI;
using mshtml;

namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
/// <summary>
/// YuSuanWebCrtl 的摘要说明。
/// </summary>
public class YuSuanWebCrtl : WebContainerControl, ISwitchableControl, Sydelia.SimTradeV4.Client.Common.ISessionUser
{
PZ_Operation Pz_ope = new PZ_Operation();
private AxSHDocVw.AxWebBrowser axWebBrowser;

// 会话用户账户
private string _account;

// 操作单号
private int _operationNo;

// 绑定会话状态
private bool hasPendingOperation = false;
/// <summary>
/// Built by Save and sent once the account is validated. Session_Started reads its Id, so it must
/// exist before SessionHelper.Start.
/// </summary>
private CommonMessage tempMessage;

// 当前 m01 对象
private OperationLogic.M01 m_currentM01 = null;

/// <summary>
/// 必需的设计器变量。
/// </summary>
private System.ComponentModel.Container components = null;

public YuSuanWebCrtl(string account, int operationNo)
{
_account = account;
_operationNo = operationNo;
InitializeComponent();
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

#region Component Designer generated code
/// <summary>
/// 设计器支持所需的方法 - 不要使用代码编辑器修改
/// 此方法的内容。
/// </summary>
private void InitializeComponent()
{
System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(YuSuanWebCrtl));
this.axWebBrowser = new AxSHDocVw.AxWebBrowser();
((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
this.SuspendLayout();
// 
// axWebBrowser
// 
this.axWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
this.axWebBrowser.Enabled = true;
this.axWebBrowser.Location = new System.Drawing.Point(0, 0);
this.axWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser.OcxState")));
this.axWebBrowser.Size = new System.Drawing.Size(256, 184);
this.axWebBrowser.TabIndex = 0;
// 
// YuSuanWebCrtl
// 
this.Controls.Add(this.axWebBrowser);
this.Name = "YuSuanWebCrtl";
((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
this.ResumeLayout(false);

}
#endregion

#region ISwitchableControl 成员

public void Activate()
{
// OnLoad reads the M01 cached here.
m_currentM01 = OperationHelper.GetM01(_account, _operationNo);
string htmlName = string.Empty;
// Only M0107 values 1 and 2 choose a page, and IsMatch == 1 picks the -GS variant. Any other M0107
// leaves htmlName empty.
switch (m_currentM01.M0107)
{
case 1: // 办理进口核算

if (ApplicationManager.Instance.CommonSettings.IsMatch ==1)
{
htmlName = "html-company-jinkouyusuan-GS.html";
}
else
{htmlName = "html-company-jinkouyusuan.html";}


break;
case 2: // 办理出口核算

if (ApplicationManager.Instance.CommonSettings.IsMatch == 1)
{
htmlName = "html-company-chukouyusuan-GS.html";
}
else
{
htmlName = "html-company-chukouyusuan.html";
}


break;
}

// 初始化浏览器控件
InitializeWebControl(this, this.axWebBrowser, htmlName);
}

public void Deactivate()
{
}

#endregion

public void ChangePage(string pageNum)
{
((BusinessManagerWeb)this.ParentForm).ChangePage(pageNum);
}

public void OnLoad()
{
// When M0109 >= 5 the page's inputs are disabled, but the stored values are still shown below.
if (m_currentM01.M0109 >= 5)
{
//合同保存以后则不允许修改预算表格
WebPageProcessor.ExecScript(axWebBrowser, string.Format("EnablePage('{0}')","false"));
}
// 下面是显示进口或出口的数据
DataSet m_02 = OperationHelper.GetM02(m_currentM01.M0101, m_currentM01.M0102);
switch (m_currentM01.M0107)
{
case 1: // 办理进口核算
ShowJinKouPage(m_02);
break;
case 2: // 办理出口核算
ShowChuKouPage(m_02);
break;
}

// The help link is HelpUrl plus a fixed percent-encoded page name: one name for import (M0107 ==
// 1) and another for every other value.
WebPageProcessor.ExecScript(axWebBrowser, string.Format("setBaikeUrl('{0}/{1}')",
ApplicationManager.Instance.CommonSettings.HelpUrl,
m_currentM01.M0107 == 1 ? "%E8%BF%9B%E5%8F%A3%E6%A0%B8%E7%AE%97" : "%E5%87%BA%E5%8F%A3%E6%8A%A5%E4%BB%B7"));
}

public void Save(string callback)
{
try
{
// M01 is read again so the lock check uses the current M0109, not the value seen by Activate.
m_currentM01 = OperationHelper.GetM01(_account, _operationNo);
if (m_currentM01.M0109 >= 5)
{
SimMessageWeb.ShowSimMessageWebForm("签订合同以后不能修改预算表。", 0);
return;
}
string m_02 = string.Empty;
tempMessage = new CommonMessage((int)MessageID.Server.IBSimTradeLogic_SaveYuSuan);
switch (m_currentM01.M0107)
{
case 1: // 办理进口核算
m_02 = SaveJinKouPage();
break;
case 2: // 办理出口核算
DataSet docData = Pz_ope.LoadDoc(_account, _operationNo.ToString(), 7);
// For export, document type 7 of this operation is checked. Saving stops when its M0011 is present
// and equals 0, and a non-numeric M0011 makes int.Parse throw.
if (docData.Tables[0].Rows.Count > 0 && docData.Tables[0].Rows[0]["M0011"].ToString() != "")
{
int M0011= int.Parse(docData.Tables[0].Rows[0]["M0011"].ToString());
if (M0011 ==0)
{
System.Windows.Forms.MessageBox.Show("合同已发送或已确认不能保存。");
return;
}
}
m_02 = SaveChuKouPage();
break;
}

tempMessage.Int0 = m_currentM01.M0107;
tempMessage.Int1 = m_currentM01.M0102;
tempMessage.String0 = m_currentM01.M0101;
tempMessage.String1 = m_02;
// The browser stays disabled until the reply arrives. The session starts only after tempMessage is
// complete, because the session handlers send it as it is.
ControlWebBrowser(axWebBrowser, false);
SessionHelper.Start(this);
}
catch
{
throw;
}
finally
{
// The page callback runs on every path, including the early returns and exceptions.
WebPageProcessor.ExecScript(axWebBrowser, string.Format("{0}()", callback));
}
}

private string SaveJinKouPage()
{
StringBuilder builder = new StringBuilder();
builder.Append("<M02>");
// Reads inputs M0204 through M0243; for M0205, a select, the text of the selected option is
// stored. A null value becomes "0", and the empty catch skips any field whose element is missing
// or fails. For example, m_02 = 4 with the value " 12.5 " adds <M0204>12.5</M0204>.
for (int m_02 = 4; m_02 <= 43; m_02++)
{
string fieldName = string.Format("M02{0}", m_02.ToString("00"));
try
{
if (m_02 == 5)
{
// 币种（ComboBox）需要特殊处理
IHTMLSelectElement htmlSelectElement = (IHTMLSelectElement)WebPageProcessor.GetHTMLElement(axWebBrowser, fieldName);
IHTMLOptionElement htmlOptionElement = htmlSelectElement.item(htmlSelectElement.selectedIndex, htmlSelectElement.selectedIndex) as IHTMLOptionElement;
SetBuilder(builder, fieldName, htmlOptionElement.text);
}
else
{
// 其他（InputText）
IHTMLInputElement htmlInputElement = (IHTMLInputElement)WebPageProcessor.GetHTMLElement(axWebBrowser, fieldName);
if (htmlInputElement.value != null)
{
SetBuilder(builder, fieldName, htmlInputElement.value.Trim());
}
else
{
SetBuilder(builder, fieldName, "0");
}
}
}
catch
{
}
}
builder.Append("</M02>");
return builder.ToString();
}

private string SaveChuKouPage()
{
StringBuilder builder = new StringBuilder();
builder.Append("<M02>");
// Works like SaveJinKouPage but stops at M0242.
for (int m_02 = 4; m_02 <= 42; m_02++)
{
string fieldName = string.Format("M02{0}", m_02.ToString("00"));
try
{
if (m_02 == 5)
{
// 币种（ComboBox）需要特殊处理
IHTMLSelectElement htmlSelectElement = (IHTMLSelectElement)WebPageProcessor.GetHTMLElement(axWebBrowser, fieldName);
IHTMLOptionElement htmlOptionElement = htmlSelectElement.item(htmlSelectElement.selectedIndex, htmlSelectElement.selectedIndex) as IHTMLOptionElement;
SetBuilder(builder, fieldName, htmlOptionElement.text);
}
else
{
// 其他（InputText）
IHTMLInputElement htmlInputElement = (IHTMLInputElement)WebPageProcessor.GetHTMLElement(axWebBrowser, fieldName);
if (htmlInputElement.value != null)
{
SetBuilder(builder, fieldName, htmlInputElement.value.Trim());
}
else
{
SetBuilder(builder, fieldName, "0");
}
}
}
catch
{
}
}
builder.Append("</M02>");
return builder.ToString();
}

private void SetBuilder(StringBuilder builder, string fieldName, string value)
{
builder.Append(string.Format("<{0}>{1}</{0}>", fieldName, value));
}

/// <summary>
/// 显示进口页面上的数据
/// </summary>
private void ShowJinKouPage(DataSet ds)
{
// 进口和出口共用的部分
ShowChuKouPage(ds);
// 显示进口的部分
for (int m_02 = 38; m_02 <= 43; m_02++)
{
// M0238 to M0242 were already filled by ShowChuKouPage and are written again; M0243 and M02431 are
// filled only here. These m_02 values already have two digits, so no padding is needed.
FillInputData(ds, string.Format("M02{0}", m_02));
FillInputData(ds, string.Format("M02{0}1", m_02.ToString("00")));
}
}

/// <summary>
/// 显示出口页面上的数据
/// </summary>
/// <param name="ds"></param>
private void ShowChuKouPage(DataSet ds)
{
string moneyType = OperationHelper.GetMoneyType(ApplicationManager.Instance.Account.Username);
// Single quotes are escaped so the value cannot end the script's string literal.
WebPageProcessor.ExecScript(axWebBrowser, string.Format("ShowMoneyType('{0}')", moneyType.Replace("'", "\\'")));
for (int m_02 = 4; m_02 <= 42; m_02++)
{
// A failure on one field is swallowed so the remaining fields are still filled.
try
{
// M0204 and M0206 are shown as raw text, M0205 goes to the page's select through configSelect, and
// every other field is formatted to two decimals by GetM02FieldValue.
switch (m_02)
{
case 4:
case 6:
string fieldname = string.Format("M02{0}", m_02.ToString("00"));
string val = ds.Tables[0].Rows[0][fieldname].ToString();
FillInputData(fieldname, val);
break;
case 5:
string m0205 = ds.Tables[0].Rows[0]["M0205"].ToString();
WebPageProcessor.ExecScript(axWebBrowser, string.Format("configSelect('{0}')", m0205.Replace("'", "\\'")));
break;
default:
FillInputData(ds, string.Format("M02{0}", m_02.ToString("00")));
break;
}
// Fields after 6 have a second input with the suffix 1; for example, m_02 = 7 fills M0207 and
// M02071.
if (m_02 > 6)
{
FillInputData(ds, string.Format("M02{0}1", m_02.ToString("00")));
}
}
catch
{
}
}
}

private DataSet GetB02()
{
DataSet ds;
try
{
// Returns the B02 rows whose B0215 is 'Y', in a table named B02.
using (OleDbConnection dbConnection = DBObject.GetConnection())
{
string strSql = "SELECT * FROM B02 WHERE B0215='Y'";
using (OleDbDataAdapter cmd = new OleDbDataAdapter(strSql, dbConnection))
{
ds = new DataSet();
cmd.Fill(ds, "B02");
return ds;
}
}
}
catch (Exception ex)
{
throw ex;
}
}

/// <summary>
/// 获得 M02 表中的字段，如果是空返回 null
/// </summary>
/// <param name="ds"></param>
/// <param name="fieldName"></param>
/// <returns></returns>
private string GetM02FieldValue(DataSet ds, string fieldName)
{
string val;
try
{
// The value is parsed as a double and formatted with two decimals, so 3.456 becomes "3.46".
// DBNull, non-numeric text or a missing column gives null, which FillInputData shows as an empty
// input.
val = Double.Parse(ds.Tables[0].Rows[0][fieldName].ToString()).ToString("0.00");
}
catch
{
val = null;
}
return val;
}

/// <summary>
/// 根据在 M02 表中查询得到的数据填充页控件
/// </summary>
/// <param name="ds"></param>
/// <param name="fieldName"></param>
private void FillInputData(DataSet ds, string fieldName)
{
string val = GetM02FieldValue(ds, fieldName);
FillInputData(fieldName, val);
}

private void FillInputData(string fieldName, string val)
{
IHTMLInputElement ctrlHTMLInputCtrl = (IHTMLInputElement)WebPageProcessor.GetHTMLElement(axWebBrowser, fieldName);
if (val == null)
{
val = "";
}

// A missing element is ignored rather than failing.
if (ctrlHTMLInputCtrl != null)
{
ctrlHTMLInputCtrl.value = val;
}
}

private void FillComboxData(DataSet ds, string fieldName, string m0205)
{
string combValue = string.Empty;
DataTable dt = ds.Tables[0];
foreach (DataRow row in dt.Rows)
{
combValue += row[fieldName].ToString().Trim() + ",";
}
// Drops the trailing comma, so rows A and B give "A,B". An empty table makes Remove throw
// ArgumentOutOfRangeException.
combValue = combValue.Remove(combValue.Length - 1, 1);
WebPageProcessor.ExecScript(axWebBrowser, string.Format("FillM0205('{0}','{1}')", combValue.Replace("'", "\\'"), m0205.Replace("'", "\\'")));
}

public void OpenDoc(string DocName)
{
ApplicationManager.Instance.OpenLink(string.Format(ApplicationManager.Instance.CommonSettings.DocUrlHelp(DocName)));
}

#region 会话处理

public void Session_Started(object sender, SessionEventArgs e)
{
// Passes hasPendingOperation by reference, together with the Id of the message that Save built.
SessionHelper.ValidateAccount(e.Session, ref hasPendingOperation, tempMessage.Id);
}

public void Session_MessageReceived(object sender, SessionEventArgs e)
{
// Handling is posted to the control's thread with BeginInvoke because it touches the browser.
this.BeginInvoke(new SessionMessageReceivedDelegate(SessionMessageReceivedHandler), e);
}

#endregion

private void SessionMessageReceivedHandler(SessionEventArgs e)
{
try
{
CommonMessage msg = e.Message as CommonMessage;
switch (msg.Id)
{
case (int)MessageID.Client.IBSimTradeLogic_SaveYuSuanReply:
SyncTablesHelper shelper;
hasPendingOperation = false;
SessionHelper.Stop(e.Session);
// A reply of 0 resyncs the local M02 table. The browser is re-enabled and success is shown only
// when Sync returns true.
if (msg.Int0 == 0) //  应答号为 0 表示成功
{
shelper = new SyncTablesHelper();
if (shelper.Sync(new string[] { "M02" }))
{
ControlWebBrowser(axWebBrowser, true);
SimMessageWeb.ShowSimMessageWebForm("X1", "231", 99);
}
}
else
{
Sydelia.Logger.LogManager.Instance.Write(Sydelia.Logger.LogLevel.Business_Error, string.Format("SaveYuSuanReply 失败，错误号：{0}", msg.Int0));
ControlWebBrowser(axWebBrowser, true);
SimMessageWeb.ShowSimMessageWebForm("X1", "232", 51);
}
break;
case (int)MessageID.SuperServer.ValidateAccountReply:
// The budget message is sent and the pending flag set only after a validation reply of 0.
if (msg.Int0 == 0) // 账户验证通过后发送预算数据
{
hasPendingOperation = true;
SessionHelper.Send(e.Session, tempMessage);
}
break;
}
}
catch (Exception ex)
{
SessionHelper.ProcessException(ex);
}
}

public void Session_Closed(object sender, SessionEventArgs e)
{
try
{
SessionHelper.UnLoadEvent(e.Session, this);
// A session that closes while a save is still waiting for its reply is reported as an exception.
if (hasPendingOperation)
{
SessionHelper.ProcessException(new Exception("YuSuanWebrtl.cs,连接断掉。"));
}
}
catch (Exception ex)
{
SessionHelper.ProcessException(ex);
}
}

public void Session_ExceptionCaught(object sender, ExceptionEventArgs e)
{
SessionHelper.ProcessException(e.Cause);
}
}
}
