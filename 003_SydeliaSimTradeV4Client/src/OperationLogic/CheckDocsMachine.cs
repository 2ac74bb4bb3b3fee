/*
 * Static checks on the documents of one company account and operation, using table M00 and strings
 * that list documents. A document list is a ';'-separated string of entries, each with exactly
 * three ','-separated fields. The first field is a document type number, and Validate passes the
 * second field to CheckDocM and matches it against M0002. Each of the three string parsers throws
 * ArgumentException on an entry with another field count. Contain and Check compare the first
 * field with a DocType's integer value as text. The database overloads of Contain read the M0005
 * column through GetDocList, while DocIsReadOnly and Validate query M00 directly.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using DataTable = System.Data.DataTable;

namespace Sydelia.SimTradeV4.Client.OperationLogic
{
	/// <summary>
	/// 检查单据的机器
	/// </summary>	
	public class CheckDocsMachine
	{
		/// <summary>
		/// 取单据列表。
		/// </summary>
		/// <param name="account"></param>
		/// <param name="operationNo"></param>
		/// <param name="ds"></param>
		public static void GetDocList(string account,int operationNo,ref DataSet ds)
		{
            try
            {
                // The using block closes the connection even when Fill throws, and the exception
                // is then rethrown to the caller.
                using (OleDbConnection connection = DBObject.GetConnection())
                {
                    connection.Open();


                    const string SQL = "SELECT M0005 FROM M00 WHERE M0001=@M0001 AND M0022=@M0022";
                    OleDbCommand command = new OleDbCommand(SQL, connection);
                    command.Parameters.Add(new OleDbParameter("@M0001", OleDbType.VarChar, 40));
                    command.Parameters.Add(new OleDbParameter("@M0022", OleDbType.BigInt));
                    command.Parameters["@M0001"].Value = account;
                    command.Parameters["@M0022"].Value = operationNo;
                    

                    OleDbDataAdapter da = new OleDbDataAdapter(command);
                    // Rows are added as a table named M00 to the caller's data set, next to
                    // whatever it already holds; callers that read Tables[0] rely on passing an
                    // empty set.
                    da.Fill(ds,"M00");
                }
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}		

		/// <summary>
		///  判断单据是否不可订正。
		/// </summary>
		/// <param name="account"></param>
		/// <param name="operationNo"></param>
		/// <param name="docType"></param>
		/// <returns>true不可订正</returns>
		public static bool DocIsReadOnly(string account,int operationNo,int docType)
		{
			try
			{
				int rdValue;				
				
				using (OleDbConnection connection = DBObject.GetConnection())
				{				
					connection.Open();
				
					const string SQL = "SELECT M0011 FROM M00 WHERE M0001=@M0001 AND M0022=@M0022 AND M0005=@M0005";
					OleDbCommand command = new OleDbCommand(SQL, connection);
					command.Parameters.Add(new OleDbParameter("@M0001", OleDbType.VarChar, 40));
					command.Parameters.Add(new OleDbParameter("@M0022", OleDbType.BigInt));
					command.Parameters.Add(new OleDbParameter("@M0005", OleDbType.TinyInt));
					command.Parameters["@M0001"].Value = account;
					command.Parameters["@M0022"].Value = operationNo;
					command.Parameters["@M0005"].Value = docType;

		
					OleDbDataAdapter da = new OleDbDataAdapter(command);
					DataSet ds = new DataSet();
					da.Fill(ds,"M00");
					
					// Takes M0011 from the first matching row; no row makes Rows[0] throw and a
					// DBNull value makes Convert throw, and both end in the catch below.
					rdValue = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
				}		
						
				// An M0011 of 0 means read-only; any other value, and any failure above, gives
				// false.
				return (rdValue == 0) ? true : false;	
			}
			catch
			{
				return false;
			}
		}


        /// <summary>
        /// 判断连续串中是否包含指定单据
        /// </summary>
        /// <param name="sourceDocs"></param>
        /// <param name="decDoc"></param>
        /// <returns></returns>
        public static bool Contain(string sourceDocs, DocType decDoc)
        {
            string[] s1 = sourceDocs.Split(new char[] { ';' });
            foreach (string s in s1)
            {
                
                string[] s2 = s.Split(new char[] { ',' });
                // Entries are checked only until a match is found, so a malformed entry after the
                // match does not throw; an empty sourceDocs gives one empty entry and throws.
                if (!s2.Length.Equals(3))
                {
                    throw new ArgumentException(s + "不符合'参数1,参数2,参数3'的格式。");
                }
                string docno = s2[0];
                // Exact text comparison: for a DocType with value 5, the entry "5,a,b" matches but
                // "05,a,b" does not.
                if (((int)decDoc).ToString().Equals(docno))
                {
                    return true;
                }
                
            }
            return false;
        }


        /// <summary>
        /// 是否包含指定单据
        /// </summary>
        /// <param name="account"></param>
        /// <param name="operationNo"></param>
        /// <param name="decDocs"></param>
        /// <returns></returns>
        public static bool Contain(string account, int operationNo, DocType[] decDocs)
        {			
			DataSet ds = new DataSet();
			// Fills a new set, so table M00 is Tables[0] below.
			GetDocList(account,operationNo,ref ds);

            ArrayList alDec = new ArrayList();
            ArrayList remainedDecs = new ArrayList();
            // alDec stays fixed for the loop while remainedDecs shrinks, because removing from a
            // list during its own enumeration would make ArrayList's enumerator throw.
            foreach (DocType decDoc in decDocs)
            {
                alDec.Add(decDoc);
                remainedDecs.Add(decDoc);
            }

            System.Data.DataRowCollection drc = ds.Tables[0].Rows;
            
            foreach(DataRow dr in drc)
            {
                foreach (DocType decDoc in alDec)
                {
                    int ddd = (int)decDoc;
                    if (ddd.ToString().Equals(dr[0].ToString()))
                    {
                        // Remove deletes one occurrence per call, but a type listed twice in
                        // decDocs is met twice in the inner loop, so one matching row clears both.
                        // Example: decDocs {3,5} with rows {5,7} leaves {3} and returns false.
                        remainedDecs.Remove(decDoc);
                        continue;
                    }
                }
            }

            // An empty decDocs array leaves nothing to find and returns true.
            if (remainedDecs.Count == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
		}

        /// <summary>
        /// 是否包含指定单据
        /// </summary>
        public static bool Contain(string account, int operationNo, DocType decDoc)
        {
            return Contain(account, operationNo, new DocType[] { decDoc });
        }

        /// <summary>
        /// 校验单据
        /// </summary>
        /// <param name="sourceDocs"></param>
        /// <param name="decDocs"></param>
        /// <returns></returns>
        public static CheckDocsResult Check(string sourceDocs, DocType[] decDocs)
        {
            // Empty input throws ArgumentNullException; a null string or array fails earlier with
            // NullReferenceException on Length.
            if (sourceDocs.Length == 0 || decDocs.Length == 0)
            {
                throw new ArgumentNullException();
            }
            ArrayList rsDoc = new ArrayList(); //无效单据
            ArrayList dsDoc = new ArrayList(decDocs); //规定的单据
            ArrayList srDoc = new ArrayList(); //有效单据
            string[] s1 = sourceDocs.Split(new char[] { ';' });
            foreach (string s in s1)
            {

                string[] s2 = s.Split(new char[] { ',' });
                if (!s2.Length.Equals(3))
                {
                    throw new ArgumentException(s + "不符合'参数1,参数2,参数3'的格式。");
                }
                string docno = s2[0];
                bool isValid = false;
                // Each required type can be claimed by only one entry because the match is removed
                // from dsDoc. The break right after Remove is needed, because continuing the
                // enumeration would throw.
                foreach (DocType dd in dsDoc)
                {
                    if (((int)dd).ToString().Equals(docno))
                    {
                        dsDoc.Remove(dd);
                        isValid = true;
                        break;
                    }
                }
                if (!isValid)
                {
                    // Entries whose type is not required, or whose type was already claimed, count
                    // as invalid.
                    rsDoc.Add(docno);
                }
                else
                {
                    srDoc.Add(docno);
                }

            }

            CheckDocsResult checkDocs = new CheckDocsResult();
            // Example: "1,a,b;2,c,d;2,e,f" against {1,2} claims both types, but the second "2"
            // entry is invalid, so the result is Fail with 2 valid and 1 invalid.
            if (dsDoc.Count == 0 && rsDoc.Count == 0) //存在规定的且，不存在无效的
            {
                checkDocs.Result = CDResult.Success;
            }
            else
            {
                checkDocs.Result = CDResult.Fail;
                checkDocs.Cause.Message = string.Format("有效单据个数{0},无效单据个数{1}。", srDoc.Count,rsDoc.Count);
            }
            return checkDocs;		
        }

        /// <summary>
        /// 有效性验证
        /// </summary>
        /// <param name="account">公司账号</param>
        /// <param name="docList">单据列表</param>
        /// <returns></returns>
        public static CheckDocsResult Validate(string account,string docList)
        {
			if (account.Length == 0 || docList.Length == 0)
			{
				throw new ArgumentNullException();
			}
            string[] doc = docList.Split(new char[] { ';' });
            string x = string.Empty;
            Client.DocCheck.CheckDoc cd = new Client.DocCheck.CheckDoc();
            for (int i = 0; i < doc.Length; i++ )
            {
                string str = doc[i];
                string[] s2 = str.Split(new char[] { ',' });
                if (!s2.Length.Equals(3))
                {
                   throw new ArgumentException(str + "不符合'参数1,参数2,参数3'的格式。");
                }

                // The second field identifies the document; a first result element other than "0"
                // marks it as failing.
                string[] strError = cd.CheckDocM(account, s2[1],"");
                if (!strError[0].Equals("0"))
                {
                    // long.Parse throws FormatException on a non-numeric key, and Rows[0] below
                    // throws when no M00 row matches; neither is caught here.
                    string sql = string.Format(@"SELECT M0007 FROM M00 WHERE M0001='{0}' AND M0002={1}", account.Replace("'", "''"), long.Parse(s2[1]));
                    DataTable dt = DBObject.GetDataTable(sql);
                    string text = dt.Rows[0]["M0007"].ToString();
                    // The M0007 texts of failing documents are joined with trailing spaces, so an
                    // empty x means every entry passed.
                    x = x + text + " ";
                }
            }
            CheckDocsResult checkDocs = new CheckDocsResult();
            if (x.Length == 0) //存在规定的且，不存在无效的
            {
                checkDocs.Result = CDResult.Success;
            }
            else
            {
                checkDocs.Result = CDResult.Fail;
                checkDocs.Cause.Message = string.Format("没有通过检查，检查失败的单据为：{0}。",x);
            }
            return checkDocs;

        }



	}
}
