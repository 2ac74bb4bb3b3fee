/*
 * Shows message dialogs whose text and help-page path are looked up in table X01 by module and
 * code. Lookups are cached in a static Hashtable shared by all callers, and a lock on one static
 * object guards every cache access. The database query runs outside the lock, and a failed query
 * is not cached.
 */
namespace Sydelia.SimTradeV4.Client.SimMessage
{
	using System;
	using System.Data;
	using System.Data.OleDb;
	using System.Collections;

	/// <summary>
	/// SimMessageWeb 的摘要说明。
	/// 调用消息指针web页面
	/// </summary>
	public class SimMessageWeb
	{

		/// <summary>
		/// Lock object for messageCache. It is held only for cache reads and writes, not during the
		/// query.
		/// </summary>
		private static object _syncRoot = new object();

		/// <summary>
		/// Maps "module.-.code" keys to the two-element arrays that GetSimMessage returns.
		/// </summary>
		private static Hashtable messageCache = new Hashtable();

		
		public SimMessageWeb()
		{

		}

		/// <summary>
		/// 显示消息指针web页面
		/// </summary>
		/// <param name="MessageStr"></param>
		/// <param name="ErrorGrading"></param>
		public static void ShowSimMessageWebForm(string MessageStr, int ErrorGrading)
		{
			Sydelia.SimTradeV4.Client.SimMessage.ShowSimMessageForm newfrm = new Sydelia.SimTradeV4.Client.SimMessage.ShowSimMessageForm("", "", MessageStr, ErrorGrading);
			newfrm.ShowDialog();
		}

		/// <summary>
		/// 显示消息指针web页面，级别为 0（与异常信息的其他调用相同）
		/// </summary>
		/// <param name="MessageStr"></param>
		public static void ShowSimMessageWebForm(string MessageStr)
		{
			ShowSimMessageWebForm(MessageStr, 0);
		}

        /// <summary>
        /// 显示消息指针web页面
        /// </summary>
        /// <param name="ModuleStr"></param>
        /// <param name="CodeStr"></param>
        /// <param name="ErrorGrading"></param>
        public static void ShowSimMessageWebForm1(string ModuleStr, string CodeStr, int ErrorGrading)
        {
            // Unlike the overload below, this method does not set helpfilename on the form.
            string[] strs = SimMessageWeb.GetSimMessage(ModuleStr, CodeStr);
            Sydelia.SimTradeV4.Client.SimMessage.ShowSimMessageForm newfrm = new Sydelia.SimTradeV4.Client.SimMessage.ShowSimMessageForm(ModuleStr, CodeStr, strs[0], ErrorGrading);
            newfrm.ShowDialog();
        }

		/// <summary>
		/// 显示消息指针web页面
		/// </summary>
		/// <param name="ModuleStr"></param>
		/// <param name="CodeStr"></param>
		/// <param name="ErrorGrading"></param>
		public static void ShowSimMessageWebForm(string ModuleStr, string CodeStr , int ErrorGrading)
		{
			string[]  strs = SimMessageWeb.GetSimMessage(ModuleStr,CodeStr);
			Sydelia.SimTradeV4.Client.SimMessage.ShowSimMessageForm newfrm = new Sydelia.SimTradeV4.Client.SimMessage.ShowSimMessageForm(ModuleStr,CodeStr,strs[0] , ErrorGrading);
            string helpfilename = ApplicationManager.Instance.CommonSettings.HelpUrl;
            // If the stored help path contains "moin.cgi", that text is also removed from the
            // configured base URL.
            if (strs[1].IndexOf("moin.cgi") >= 0)
            {
                helpfilename = ApplicationManager.Instance.CommonSettings.HelpUrl.Replace("moin.cgi", "");
            }
            // An empty help path falls back to a default page chosen by IsPublicVersion. strs is
            // the cached array, so this default stays in the cache for later lookups of the same
            // key.
            if(strs[1]=="")
            {
                int IsPublicVersion = ApplicationManager.Instance.CommonSettings.IsPublicVersion;
                if (IsPublicVersion == 0)
                {
                    strs[1] = "/常见问题汇总";

                }
                else
                {
                    strs[1] = "/pocib常见问题";
                }
            }
            
            // The result is the base URL followed by the path with "moin.cgi" removed, then
            // ".html".
            helpfilename = helpfilename + strs[1].Replace("moin.cgi", "") + ".html";
            newfrm.helpfilename = helpfilename;
			newfrm.ShowDialog();
		}
        
		/// <summary>
		/// GetSimMessage
		/// </summary>
		/// <returns></returns>
        public static string[] GetSimMessage(string strX0101, string strX0102)
        {
            // Module and code joined by ".-.", for example "M79" and "3" give "M79.-.3".
            string key = strX0101 + ".-." + strX0102;

            // Two threads that miss at the same moment can both query; the check at the write
            // keeps whichever array was stored first.
            lock (_syncRoot)
            {
                if (messageCache.ContainsKey(key))
                    return messageCache[key] as string[];
            }

            string[] messagestr = new string[2] { "", "" };
            bool cacheable = true;

            DataSet ds = new DataSet();

            try
            {
                using (OleDbConnection conn = DBObject.GetConnectionFree())
                {
                    string selcmd = "select X0103,X0107 from X01 where X0101=@X0101 and X0102=@X0102";
                    OleDbCommand cmd = new OleDbCommand(selcmd, conn);
                    // OleDb binds parameters by position, so the Add order has to match the order
                    // of the placeholders in the query.
                    cmd.Parameters.Add("@X0101", OleDbType.VarChar, 10);
                    cmd.Parameters.Add("@X0102", OleDbType.VarChar, 10);
                    cmd.Parameters["@X0101"].Value = strX0101;
                    cmd.Parameters["@X0102"].Value = strX0102;

                    OleDbDataAdapter filUserInfo = new OleDbDataAdapter(cmd);

                    filUserInfo.Fill(ds, "X01");

                    if (ds.Tables["X01"].Rows.Count > 0)
                    {
                        messagestr[0] = ds.Tables["X01"].Rows[0]["X0103"].ToString();
                        messagestr[1] = ds.Tables["X01"].Rows[0]["X0107"].ToString();
                    }
                    else
                    {
                        // A missing row is cached too, so later calls return this text without
                        // querying again.
                        messagestr[0] = "找不到提示信息！";
                    }

                    filUserInfo.Dispose();
                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                // A failed query leaves the exception text as the message; it is not cached, so the
                // next lookup for the same key queries the database again.
                messagestr[0] = ex.ToString();
                cacheable = false;
            }
            finally
            {
                lock (_syncRoot)
                {
                    if (cacheable && !messageCache.ContainsKey(key))
                        messageCache[key] = messagestr;
                }
            }

            return messagestr;
        }
	}
}
