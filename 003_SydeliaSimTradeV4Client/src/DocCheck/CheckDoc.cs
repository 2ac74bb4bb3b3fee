/*
 * Checks a submitted document's XML against the checker that the document's M00 row selects.
 * CheckDocM reads M0005 and M0011 from M00 for the given M0001/M0002 pair. It then routes AnXML
 * either to CheckDocWaiter.TakeOrder with a DocType or to the CheckDocX method of a matching
 * CheckDocMxx class, and returns that checker's three-string array. When no row matches, M0005 is
 * empty, M0011 is "0", or the code has no case, the default array is returned unchanged.
 */
using System;
using Sydelia.SimTradeV4.Client.OperationLogic;
using System.Data;
using System.Data.OleDb;
using Sydelia.SimTradeV4.Client.CheckDocFolder;
namespace Sydelia.SimTradeV4.Client.DocCheck
{
	public class CheckDoc
	{
		public CheckDoc()
		{
			
		}
		/// <summary>
		/// Returns the checker's result; database errors propagate to the caller.
		/// </summary>
		public string[] CheckDocM(string M0001, string M0002, string AnXML)
		{
			string sBJ = "";
			// Result returned when no checker runs.
			string[] sVr = new string[]
			{
				"0",
				"<r></r>",
				"0"
			};
			string sM0011 = "";
			DataSet dataSet = new DataSet();
            try
            {
                using (OleDbConnection sqlConnection = DBObject.GetConnection())
                {
                    // OleDb binds ? placeholders by position, so the parameters must be added in
                    // M0001, M0002 order; their names are not used for matching.
                    string strSQL = "select M0005,M0011 from M00 where M0001=? and M0002=?";
                    OleDbCommand sqlComm = new OleDbCommand(strSQL, sqlConnection);
                    sqlComm.Parameters.Add("@M0001", OleDbType.VarChar, 40).Value = M0001;
                    // M0002 arrives as a string bound to a BigInt parameter, so it must be
                    // convertible to a 64-bit integer when the query runs, or the fill throws.
                    sqlComm.Parameters.Add("@M0002", OleDbType.BigInt).Value = M0002;
                    OleDbDataAdapter sqlDA = new OleDbDataAdapter(sqlComm);
                    sqlDA.Fill(dataSet, "M00");
                    // Only the first matching row is read; any further rows are ignored.
                    if (dataSet.Tables["M00"].Rows.Count > 0)
                    {
                        sBJ = dataSet.Tables["M00"].Rows[0]["M0005"].ToString();
                        sM0011 = dataSet.Tables["M00"].Rows[0]["M0011"].ToString();
                    }
                    sqlDA.Dispose();
                    sqlComm.Dispose();
                    sqlConnection.Dispose();
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
			// The comparison is on text: M0005 "5" with M0011 "1" runs CheckDocM05, while M0011
			// "0" returns the default without checking. A value such as "00" does not match "0"
			// and does not skip the check.
			if (sBJ != "" && sM0011 != "0")
			{
				// Seven codes (3, 17, 18, 43, 60, 61, 63) go through CheckDocWaiter with a
				// DocType. Every other listed code builds its CheckDocMxx with the same key pair,
				// and an unlisted code keeps the default.
				switch (sBJ)
				{
				case "3":
				{
					sVr = OperationLogic.CheckDocWaiter.Instance.TakeOrder(DocType.原产地证明书, M0001, M0002, AnXML);
					break;
				}
				case "5":
				{
					CheckDocM05 CheckObj = new CheckDocM05(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "6":
				{
					CheckDocM06 CheckObj = new CheckDocM06(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "7":
				{
					CheckDocM07 CheckObj = new CheckDocM07(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "17":
				{
					sVr = OperationLogic.CheckDocWaiter.Instance.TakeOrder(DocType.出境货物报检单, M0001, M0002, AnXML);
					break;
				}
				case "18":
				{
					sVr = OperationLogic.CheckDocWaiter.Instance.TakeOrder(DocType.入境货物报检单, M0001, M0002, AnXML);
					break;
				}
				case "19":
				{
					CheckDocM19 CheckObj = new CheckDocM19(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "21":
				{
					CheckDocM21 CheckObj = new CheckDocM21(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "28":
				{
					CheckDocM28 CheckObj = new CheckDocM28(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "31":
				{
					CheckDocM31 CheckObj = new CheckDocM31(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "33":
				{
					CheckDocM33 CheckObj = new CheckDocM33(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "37":
				{
					CheckDocM37 CheckObj = new CheckDocM37(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "39":
				{
					CheckDocM39 CheckObj = new CheckDocM39(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "40":
				{
					CheckDocM40 CheckObj = new CheckDocM40(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "42":
				{
					CheckDocM42 CheckObj = new CheckDocM42(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "43":
				{
					sVr = OperationLogic.CheckDocWaiter.Instance.TakeOrder(DocType.进口付汇到货核销表, M0001, M0002, AnXML);
					break;
				}
				case "54":
				{
					CheckDocM54 CheckObj = new CheckDocM54(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "58":
				{
					CheckDocM58 CheckObj = new CheckDocM58(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "60":
				{
					sVr = OperationLogic.CheckDocWaiter.Instance.TakeOrder(DocType.普惠制产地证明书, M0001, M0002, AnXML);
					break;
				}
				case "61":
				{
					sVr = OperationLogic.CheckDocWaiter.Instance.TakeOrder(DocType.输欧盟纺织品产地证, M0001, M0002, AnXML);
					break;
				}
				case "63":
				{
					sVr = OperationLogic.CheckDocWaiter.Instance.TakeOrder(DocType.化学材料申请鉴定表, M0001, M0002, AnXML);
					break;
				}
				case "65":
				{
					CheckDocM65 CheckObj = new CheckDocM65(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "67":
				{
					CheckDocM67 CheckObj = new CheckDocM67(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "76":
				{
					CheckDocM76 CheckObj = new CheckDocM76(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "77":
				{
					CheckDocM77 CheckObj = new CheckDocM77(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "79":
				{
					CheckDocM79 CheckObj = new CheckDocM79(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "89":
				{
					CheckDocM89 CheckObj = new CheckDocM89(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "90":
				{
					CheckDocM90 CheckObj = new CheckDocM90(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				// Case order in the switch has no effect, so "86" after "90" changes nothing.
				case "86":
				{
					CheckDocM86 CheckObj = new CheckDocM86(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "93":
				{
					CheckDocM93 CheckObj = new CheckDocM93(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				case "94":
				{
					CheckDocM94 CheckObj = new CheckDocM94(M0001, M0002);
					sVr = CheckObj.CheckDocX(AnXML);
					break;
				}
				}
			}
			// Holds either the default or exactly what the selected checker returned.
			return sVr;
		}
	}
}
