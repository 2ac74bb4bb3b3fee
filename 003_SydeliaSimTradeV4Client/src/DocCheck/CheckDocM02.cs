/*
 * Checks a user's M02 record and returns "0" for pass or "1" for fail. It fails when no record is
 * found, when M0205 is blank, or when fewer than five of the columns M0206 to M0244 hold a number
 * above zero.
 */
using System;
using System.Data;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
    /// <summary>
    /// CheckDocM02 的摘要说明。
    /// </summary>
    public class CheckDocM02
    {
        DataSet ds;

        public CheckDocM02()
        {
        }

        //验证案例函数
        public string CheckDocX(string sM0001, string sM0022)
        {
            string result = "0";
            int strlen = 0;
            Sydelia.SimTradeV4.Client.CheckDocFolder.PublicFunction MyPF = new Sydelia.SimTradeV4.Client.CheckDocFolder.PublicFunction();
            try
            {
                ds = MyPF.GetUserM02(sM0001, sM0022);
                // No table means no record. A table with no rows throws at Rows[0], and the outer
                // catch returns "1".
                if (ds.Tables.Count == 0)
                {
                    result = "1";
                }
                else
                {
                    string M0205 = ds.Tables[0].Rows[0]["M0205"].ToString().Trim();
                    if (M0205 == "")
                    {
                        //代理有效性号不能为空
                        result = "1";
                    }
                    else
                    {
                        result = "1"; //一个都没有
                        // Builds the names M0206 to M0244; PadLeft only matters for single digits,
                        // as in 6 becoming M0206. A missing column or a non-numeric value throws
                        // and is skipped by the empty catch, so it counts as zero.
                        for (int i = 6; i <= 44; i++)
                        {
                            string M02 = "M02";
                            string M02XX = i.ToString().PadLeft(2, '0');
                            M02 += M02XX;
                            try
                            {
                                string M02XX1 = ds.Tables[0].Rows[0][M02].ToString().Trim();
                                double M02XX2 = Convert.ToDouble(M02XX1);
                                if (M02XX2 > 0)
                                {
                                    strlen = strlen + 1;
                                }
                            }
                            catch
                            {

                            }

                            // The fifth positive column passes the record, and setting i to 46
                            // ends the loop early.
                            if (strlen >= 5)
                            {
                                result = "0";
                                i = 46;
                            }
                        }
                    }
                }
            }
            catch (System.Exception E)
            {
                result = "1"; //数据不合法
                Sydelia.Logger.LogManager.Instance.Write(Sydelia.Logger.LogLevel.Debug, E);
            }
            return result;
        }
    }
}
