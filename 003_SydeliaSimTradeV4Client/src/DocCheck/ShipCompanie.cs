/*
 * Builds a four-part comma-separated code string for a contract's inspection object. It draws on
 * two sources: a stored document whose M0018 column holds UTF-8 XML, and the product list of the
 * account linked to the contract. The first part is an object type code, and the other three parts
 * are integers read from XML nodes, or 0. When node M6529 is "1", the type comes from the first
 * character of the product's B0405 value. Otherwise four groups of XML flags decide the type and
 * fill in the integers.
 */
using System;
using System.Text;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
	public class ShipCompanie
	{
		public ShipCompanie()
		{
		}
        //传入合同号和FromSystem来获得所对应的产品的船公司船期*相关的字符串
        public static string GetShippingCompaniesStr(string M0001, string M0002)
        {
            // Stays empty and is returned as is when either key is empty or the stored document
            // has no M0018 content, so callers must read "" as no result.
            string Ret_Str = "";
            System.Data.DataSet DS;
            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();

          PingZheng.PZ_Operation po = new PingZheng.PZ_Operation();
            CheckDocFolder.PublicFunction publicClass = new CheckDocFolder.PublicFunction();

            if (M0001 != "" && M0002 != "")
			{
                DS = po.LoadDoc(M0001, M0002);

                // Only row 0 of table 0 is read, so LoadDoc must return at least one row. A DBNull
                // M0018 becomes "" through ToString and skips the whole computation.
                if (DS.Tables[0].Rows[0]["M0018"].ToString() != "")
                {
                    //********************************************************************************
                    //得到XML上的节点数据
                    //********************************************************************************
                    System.String strXml; 
                    // The column holds raw bytes, which are decoded as UTF-8 before parsing;
                    // LoadXml throws if the text is not well-formed XML.
                    byte[] bt = (byte[])(DS.Tables[0].Rows[0]["M0018"]);
                    strXml = System.Text.Encoding.UTF8.GetString(bt);

                    xmldoc.LoadXml(strXml);

                    //********************************************************************************
                    //得到需要计算的值
                    //********************************************************************************

                    string ContractNo;  //要办理的业务的合同号
                    string UserName;    //要办理的业务的客户户头
                    System.Data.DataSet products_ds;    //所得到的产品情况表

                    // The three lookups chain: the two keys give the business number, that gives
                    // the account, and the account gives the product table whose first row
                    // supplies B0405.
                    ContractNo = publicClass.GetBusinessNo(M0001, M0002);   //得到合同对应的业务的编号
                    UserName = publicClass.GetHeTongPRNo(M0001, ContractNo);      //得到合同对应的户头
                    products_ds = publicClass.GetProductInfo(UserName);      //得到合同对应户头下的产品的列表
                    // Only the first character of the trimmed B0405 value from the first product
                    // row is kept, e.g. "0abc" gives "0"; an empty B0405 makes Substring throw.
                    string Pattern_Code = "";       //主要的报检对象的代码*
                    //Pattern_Code为“0”代表出境货物，为“1”代表入境货物，为“2”代表出境运输工具，
                    //为“3”代表入境运输工具，为“4”代表出境人员
                    Pattern_Code = products_ds.Tables[0].Rows[0]["B0405"].ToString().Trim();      //报检类别*

                    //取报检类别的第一个字符，即为对象类型
                    Pattern_Code = Pattern_Code.Substring(0, 1);

                    //********************************************************************************
                    //得到中检传来的必报对象情况
                    //********************************************************************************

                    string SCJYJGQRDYDMBZLX = publicClass.GetXmlNode(xmldoc, "M6529").Trim();	//中检给出的**报检对象兼顾类型代码**
                    // Each node value is trimmed and later compared only with "1"; any other text,
                    // including an empty value, counts as not set.
                    string SCJYJGQRDYDMBZQK = publicClass.GetXmlNode(xmldoc, "M6530").Trim();	//中检给出的**报检对象兼顾情况**
                    string SCJYJGQRDYDMJZBZQD = publicClass.GetXmlNode(xmldoc, "M6532").Trim();//中检给出的**报检对象兼顾对象(加注包装清单)**
                    string SCJYJGQRDYDMBZBQWEHZ = publicClass.GetXmlNode(xmldoc, "M6534").Trim();//中检给出的**报检对象兼顾对象(标注包装唛头信息)**
                    string SCJYJGQRDYDMBZHPXX = publicClass.GetXmlNode(xmldoc, "M6536").Trim();	//中检给出的**报检对象兼顾对象(标注货品信息)**
                    string SCJYJGQRDYDMSCXXBZ = publicClass.GetXmlNode(xmldoc, "M6538").Trim();	//中检给出的**报检对象兼顾对象(上传随附单据信息)**
                    string SCJYJGQRDYDMSCXXBB = publicClass.GetXmlNode(xmldoc, "M6540").Trim();	//中检给出的**报检对象兼顾对象(上传标准报检单信息)**
                    string JBDXLX_JDDX_BZJGDXX = publicClass.GetXmlNode(xmldoc, "M6542").Trim();//中检给出的**报检对象兼顾对象(报检员信息)**
                    string SCJYJGQRDYDMSFCJZSJDXLX = publicClass.GetXmlNode(xmldoc, "M6544").Trim();//中检给出的**报检对象兼顾对象(选择授权证书)**
                    string SCJYJGQRDYDMSFCJDJBBZJDXLX = publicClass.GetXmlNode(xmldoc, "M6546").Trim();//中检给出的**报检对象兼顾对象(企业登记备案资料)**
                    string SCJYJGQRDYDMSFSCSPNHBJYBABZJDXLX = publicClass.GetXmlNode(xmldoc, "M6548").Trim();//中检给出的**报检对象兼顾对象(特殊海快运合同资料)**

                    //********************************************************************************
                    //开始得到给出的报检对象的类型代码，要通过两个步骤得到，
                    //第一步、首先确认是否存在多种报检对象
                    //第二步、确定具体单据的必报对象的类型
                    //********************************************************************************
                    string RetBDLX = "";

                    //********************************************************************************
                    //第一步、首先确认是否存在多种报检对象
                    //********************************************************************************
                    if (SCJYJGQRDYDMBZLX == "1")
                    {	//如果中检说只有一种类型，则按报检产品对应的报检对象给出类型代码
                        // Codes "0" to "3" map to "1" to "4"; any other first character, such as
                        // "4", leaves RetBDLX empty, so the result then starts with a bare comma.
                        switch (Pattern_Code)
                        {
                            case "0":
                                RetBDLX = "1";
                                break;
                            case "1":
                                RetBDLX = "2";
                                break;
                            case "2":
                                RetBDLX = "3";
                                break;
                            case "3":
                                RetBDLX = "4";
                                break;
                        }

                        // In the single-type case the three integer parts are always 0, e.g.
                        // Pattern_Code "1" gives "2,0,0,0".
                        Ret_Str = RetBDLX + ",0,0,0";
                    }
                    else
                    {	//存在对象兼顾的情况
                        // A new int array starts at zeros, so a slot whose flag is not "1" stays 0
                        // in the output.
                        int[] Dxjgqk = new int[3];
                        //先得到兼顾各种对象时的情况
                        if (SCJYJGQRDYDMBZQK == "1" ||
                            SCJYJGQRDYDMJZBZQD == "1" ||
                            SCJYJGQRDYDMBZBQWEHZ == "1")
                        {
                            // The first group sets type "1" and converts the node just after each
                            // set flag (M6531, M6533, M6535) into slots 0 to 2 through StrToInt.
                            RetBDLX = "1";
                            if (SCJYJGQRDYDMBZQK == "1")
                                Dxjgqk[0] = CheckDocFolder.JudgeFunction.StrToInt(publicClass.GetXmlNode(xmldoc, "M6531").Trim());
                            if (SCJYJGQRDYDMJZBZQD == "1")
                                Dxjgqk[1] = CheckDocFolder.JudgeFunction.StrToInt(publicClass.GetXmlNode(xmldoc, "M6533").Trim());
                            if (SCJYJGQRDYDMBZBQWEHZ == "1")
                                Dxjgqk[2] = CheckDocFolder.JudgeFunction.StrToInt(publicClass.GetXmlNode(xmldoc, "M6535").Trim());
                        }
                        // The four groups are tested in order and none skips the others, so when
                        // several groups have a set flag the last one decides RetBDLX and
                        // overwrites earlier slots. Example: M6530 = "1" and M6542 = "1" give type
                        // "3", with slot 0 first read from M6531 and then replaced by M6543.
                        if (SCJYJGQRDYDMBZHPXX == "1" ||
                            SCJYJGQRDYDMSCXXBZ == "1" ||
                            SCJYJGQRDYDMSCXXBB == "1")
                        {
                            RetBDLX = "2";
                            if (SCJYJGQRDYDMBZHPXX == "1")
                                Dxjgqk[0] = CheckDocFolder.JudgeFunction.StrToInt(publicClass.GetXmlNode(xmldoc, "M6537").Trim());
                            if (SCJYJGQRDYDMSCXXBZ == "1")
                                Dxjgqk[1] = CheckDocFolder.JudgeFunction.StrToInt(publicClass.GetXmlNode(xmldoc, "M6539").Trim());
                            if (SCJYJGQRDYDMSCXXBB == "1")
                                Dxjgqk[2] = CheckDocFolder.JudgeFunction.StrToInt(publicClass.GetXmlNode(xmldoc, "M6541").Trim());
                        }
                        // The last two groups have only two flags each, so they never write slot
                        // 2; a value an earlier group left there stays in the output.
                        if (JBDXLX_JDDX_BZJGDXX == "1" ||
                            SCJYJGQRDYDMSFCJZSJDXLX == "1")
                        {
                            RetBDLX = "3";
                            if (JBDXLX_JDDX_BZJGDXX == "1")
                                Dxjgqk[0] = CheckDocFolder.JudgeFunction.StrToInt(publicClass.GetXmlNode(xmldoc, "M6543").Trim());
                            if (SCJYJGQRDYDMSFCJZSJDXLX == "1")
                                Dxjgqk[1] = CheckDocFolder.JudgeFunction.StrToInt(publicClass.GetXmlNode(xmldoc, "M6545").Trim());
                        }
                        if (SCJYJGQRDYDMSFCJDJBBZJDXLX == "1" ||
                            SCJYJGQRDYDMSFSCSPNHBJYBABZJDXLX == "1")
                        {
                            RetBDLX = "4";
                            if (SCJYJGQRDYDMSFCJDJBBZJDXLX == "1")
                                Dxjgqk[0] = CheckDocFolder.JudgeFunction.StrToInt(publicClass.GetXmlNode(xmldoc, "M6547").Trim());
                            if (SCJYJGQRDYDMSFSCSPNHBJYBABZJDXLX == "1")
                                Dxjgqk[1] = CheckDocFolder.JudgeFunction.StrToInt(publicClass.GetXmlNode(xmldoc, "M6549").Trim());
                        }

                        // With no flag set in any group, RetBDLX stays empty and the result is
                        // ",0,0,0"; otherwise e.g. type "2" with slot values 5, 0, 7 gives
                        // "2,5,0,7".
                        Ret_Str = string.Format("{0},{1},{2},{3}", RetBDLX, Dxjgqk[0].ToString(), Dxjgqk[1].ToString(), Dxjgqk[2].ToString());
                    }
                }
			}
			return Ret_Str;	//返回所需结果
        }
    }
}
