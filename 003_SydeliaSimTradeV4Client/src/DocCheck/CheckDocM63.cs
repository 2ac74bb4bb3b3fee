/*
 * Scores a document of type 化学材料申请鉴定表 by comparing its fields with product, company and date data,
 * once for each M08 node.
 */
using System.Data.OleDb;
using System.Xml;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.OperationLogic.CheckDoc;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
public class CheckDocM63 : CheckDocBase
{
public CheckDocM63(string m0001, string m0002, string answerXML)
: base(m0001, m0002, answerXML)
{
docType = DocType.化学材料申请鉴定表;
// xml需要检查出来的字段数量
CheckFieldCount = 0;
}

protected override void CheckDetail()
{
// 检查化学品信息
XmlNodeList nodeList = docM07.SelectNodes("//M08");
// Each M08 node is worth 5 points, so three nodes add 15.
int commonProCount = nodeList.Count * 5;
AddScore(commonProCount);
foreach (XmlNode node in nodeList)
{
string moduledocNo = node.SelectSingleNode("M0803").InnerText;
// ProductInfo must be prepared from the node's M0803 before the name checks read it.
ProductInfo.Prepare(moduledocNo, node);
CheckWithSpecialData("M6307", ProductInfo.中文名称, "1");
CheckWithSpecialData("M6308", ProductInfo.英文名称, "2");
CheckWithCompany("M6314", "A0413", "7");
CheckWithCompany("M6315", "A0407", "8");
CheckWithDate("M6316", "M0711", "9", "10");
}
}
}
}
