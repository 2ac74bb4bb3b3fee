/*
 * Grades one submitted trade document against stored reference data. The constructor uses
 * PublicFunction to load the company record, the business row, two B02 records, the contract XML
 * and a letter-of-credit XML, then loads the answer XML from the argument or from the stored copy.
 * CheckDoc runs the subclass's CheckDetail, which calls the protected Check* helpers. Most helpers
 * compare one answer field with one source; on a mismatch they lower scoresDst and append an error
 * item to a shared StringBuilder. When a check cannot apply, the helper lowers both the item count
 * and the score, so the item drops out of the percentage. CheckDoc then turns score over count
 * into a percentage, compares it with the pass rate for the document type, and returns a status,
 * the report XML and the percentage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Sydelia.SimTradeV4.Client.CheckDocFolder;
using Sydelia.SimTradeV4.Client.PingZheng;
using Sydelia.Logger;

namespace Sydelia.SimTradeV4.Client.OperationLogic.CheckDoc
{
    /// <summary>
    /// Subclasses supply CheckDetail and set the item count through CheckFieldCount. All scoring
    /// state lives in instance fields, and CheckDoc does not reset scoresDst or checkFieldCount. A
    /// second CheckDoc call therefore continues from whatever the first left, unless
    /// CheckFieldCount is set again.
    /// </summary>
    public abstract class CheckDocBase
    {
        /// <summary>
        /// The submitted answer being graded. Nearly every helper reads its fields through
        /// publicfunction.GetXmlNode. The constructor always loads it or throws.
        /// </summary>
        protected XmlDocument docAnswer;
        /// <summary>
        /// Company record for m0001. The company checks read columns from the first row of its
        /// first table only.
        /// </summary>
        DataSet dsCompanyInfo;
        /// <summary>
        /// Business row for the operation number. Besides direct comparisons, it supplies the M0130
        /// and M0131 keys for the two B02 lookups and the M0127 and M0152 status columns read by
        /// IsGoodsArrived.
        /// </summary>
        protected DataSet dsOperation;

        /// <summary>
        /// Error report for the current CheckDoc call. CheckDoc creates it, and every recorder that
        /// writes a message appends to it, so those recorders must only run inside CheckDoc, where
        /// it is non-null.
        /// </summary>
        StringBuilder builder;
        /// <summary>
        /// Its integer value selects the pass rate in CheckDoc. It also selects the message group
        /// key, "M" plus two digits, in the recorders.
        /// </summary>
        protected DocType docType;
        /// <summary>
        /// Denominator of the percentage, the number of items that count. Only CheckFieldCount,
        /// AddScore and SubScore change it; a failed check never does.
        /// </summary>
        int checkFieldCount;
        #region 构造函数及属性

        /// <summary>
        /// Data-access and XML helper shared by all checks. It is created first in the constructor
        /// because every later load goes through it.
        /// </summary>
        protected PublicFunction publicfunction = null;
        #endregion
        /// <summary>
        /// Numerator of the percentage. It starts equal to the item count and loses 1 per exact
        /// failure, 1 minus the similarity per fuzzy failure, or a caller-chosen amount per user
        /// failure.
        /// </summary>
        double scoresDst;
        /// <summary>
        /// Business number resolved from m0001 and m0002 in the constructor. It is reused for the
        /// contract, letter-of-credit and sibling-document lookups.
        /// </summary>
        protected string operationNo;

        /// <summary>
        /// B02 records looked up from the business row's M0130 and M0131 values. The DuiFang
        /// variants read the second one.
        /// </summary>
        DataSet dsB02, dsB02ByDuiFang;
        #region  公共方法
        /// <summary>
        /// 公司资料审核的总检查项数
        /// </summary>
        protected int CheckFieldCount
        {
            // Sets count and score together, so the document starts at 100 percent. Setting it
            // again mid-check would throw away deductions already taken.
            set
            {
                checkFieldCount = value;
                scoresDst = value;
            }
        }

        /// <summary>
        /// 添加分数
        /// </summary>
        /// <param name="score"></param>
        protected void AddScore(int score)
        {
            // Adds an item that starts as passed: both counts rise, so 10/10 becomes 11/11. A
            // later failure on that item lowers only the score.
            checkFieldCount += score;
            scoresDst += score;
        }

        /// <summary>
        /// 减少分数
        /// </summary>
        /// <param name="score"></param>
        protected void SubScore(int score)
        {
            // Drops an item from grading by lowering both counts. For example, 18/20 (90 percent)
            // becomes 17/19 (about 89.5 percent), so the percentage moves only through the changed
            // ratio.
            checkFieldCount -= score;
            scoresDst -= score;
        }

        /// <summary>
        /// 只减少得分
        /// </summary>
        /// <param name="score"></param>
        protected void SubScore1(int score)
        {
            // Deducts from the score without changing the item count. The effect on the percentage
            // equals a failed item, but no report item is appended.
            scoresDst -= score;
        }

        /// <summary>
        /// Contract XML. It stays null when no contract text is stored, and all contract helpers
        /// read it through GetXmlNode.
        /// </summary>
        protected XmlDocument docM07 = null;
        /// <summary>
        /// Letter-of-credit XML. It stays null when none is stored, and CheckWithLettersOfCredit
        /// treats that as not applicable.
        /// </summary>
        XmlDocument docM30 = null;
        /// <summary>
        /// When false, CheckDoc reports failure whatever the percentage. Nothing in this class
        /// clears it.
        /// </summary>
        protected bool _bCompleteAllMustFields = true;

        /// <summary>
        /// Loads every comparison source up front, in this order: company, business number,
        /// business row, both B02 records, letter of credit, contract, then answer. The business
        /// row's first row is read without a guard, so it must exist. Any lookup or parse failure
        /// propagates out of the constructor.
        /// </summary>
        public CheckDocBase(string m0001, string m0002, string answerXML)
        {
            publicfunction = new PublicFunction();
            dsCompanyInfo = publicfunction.GetCompanyInfo(m0001);
            operationNo = publicfunction.GetBusinessNo(m0001, m0002);
            dsOperation = publicfunction.GetBusinessData(m0001, operationNo);
            // Both B02 lookups take their keys from the same first business row, so they always
            // describe the same business as dsOperation.
            dsB02 = publicfunction.GetB02Info(dsOperation.Tables[0].Rows[0]["M0130"].ToString());
            dsB02ByDuiFang = publicfunction.GetB02Info(dsOperation.Tables[0].Rows[0]["M0131"].ToString());

            string m30Xml = publicfunction.GetM30(m0001, operationNo);
            // An empty result leaves docM30 null instead of loading it, because LoadXml rejects an
            // empty string.
            if (!m30Xml.Equals(string.Empty))
            {
                docM30 = new XmlDocument();
                // Clearing XmlResolver stops LoadXml from fetching any external DTD or entity the
                // stored XML refers to.
                docM30.XmlResolver = null;
                docM30.LoadXml(m30Xml);
            }

            // Same pattern as the letter of credit: an empty result leaves docM07 null.
            string contractXml = publicfunction.GetContractInfo(m0001, operationNo);
            if (!contractXml.Equals(string.Empty))
            {
                docM07 = new XmlDocument();
                docM07.XmlResolver = null;
                docM07.LoadXml(contractXml);
            }

            docAnswer = new XmlDocument();
            docAnswer.XmlResolver = null;
            // An empty argument means grading the stored copy of this document instead of text
            // passed in by the caller.
            if (answerXML == string.Empty)
            {
                PZ_Operation pzOperation = new PZ_Operation();
                DataSet dsDoc = pzOperation.LoadDoc(m0001, m0002);
                // The ToString of a byte array is its type name and never empty, so this test in
                // effect skips only a DBNull column. When it is skipped, answerXML stays empty,
                // LoadXml below throws, and construction fails.
                if (dsDoc.Tables[0].Rows[0]["M0018"].ToString() != string.Empty)
                {
                    byte[] buffer = (byte[])dsDoc.Tables[0].Rows[0]["M0018"];
                    // The stored document is raw UTF-8 bytes. Decoding with another encoding would
                    // garble non-ASCII text before parsing.
                    answerXML = Encoding.UTF8.GetString(buffer);
                }
            }
            docAnswer.LoadXml(answerXML);
        }

        /// <summary>
        /// 订单检查的具体检查方法
        /// </summary>
        protected abstract void CheckDetail();

        /// <summary>
        /// 完成检查检查.
        /// <para>1：CheckResult - Y: pass, N: Nopass,E:Exception</para>
        /// <para>2：DocString</para>
        /// <para>3：Score</para>
        /// </summary>
        /// <returns></returns>
        public string[] CheckDoc()
        {
            #region 订单审核
            // Slot 0 is the status ("0" pass, "1" fail), slot 1 the report XML, and slot 2 the
            // percentage. The defaults describe a passing document with score 0 until the try
            // block fills them.
            string[] returnStr = new string[3] { "0", "", "0" };
            // A new builder per call keeps items from an earlier call out of this report. The root
            // element is closed after the verdict item.
            builder = new StringBuilder("<r>");
            try
            {
                // The subclass checks run here, adjusting scoresDst and checkFieldCount and
                // appending report items as they go.
                CheckDetail();

                // The pass threshold is a percentage looked up by the document type's integer
                // value.
                double minScore = publicfunction.GetDocPassRate(((int)docType).ToString());
                // Worked example: 20 items, two exact failures and one fuzzy failure at similarity
                // 0.6 give 20 - 1 - 1 - 0.4 = 17.6, and 17.6 / 20 × 100 = 88. Because scoresDst is
                // a double, the division never throws, even when the count is 0.
                double s = scoresDst / checkFieldCount * 100;

                // A score equal to the threshold still passes. With a rate of 88 the example above
                // passes; with 90 it fails.
                if (s < minScore)
                    returnStr[0] = "1";
                // Formatted with the current culture, so the decimal separator in slot 2 follows
                // the machine's settings.
                returnStr[2] = s.ToString();
            }
            catch (Exception ex)
            {
                // Any exception from the checks or the rate lookup is logged and makes the
                // document fail. Slot 2 is left at "0" because it is set only after the percentage
                // is computed.
                LogManager.Instance.Write(LogLevel.Error, ex);
                returnStr[0] = "1";
            }

            // The verdict item always comes last, after any error items. A cleared must-fields
            // flag overrides a passing percentage.
            if (_bCompleteAllMustFields && returnStr[0] == "0")
            {
                builder.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
            }
            else
            {
                returnStr[0] = "1";

                // Slot 0 is forced to "1" here as well, so a failed must-fields flag shows as a
                // failing status even when the score passed.
                builder.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
            }

            builder.Append("</r>");
            returnStr[1] = builder.ToString();
            return returnStr;
            #endregion
        }

        /// <summary>
        /// 判断单据的内容是否等于公司资料中指定列的值
        /// </summary>
        /// <param name="docFieldName">单据中的相应字段</param>
        /// <param name="companyFieldName">公司资料中的相应字段</param>
        /// <param name="docFieldIndex">出错时存入的索引值</param>
        /// <returns>相等返回true;反之false</returns>
        protected bool CheckWithCompany(string docFieldName, string companyFieldName, string docFieldIndex)
        {
            // Exact comparison of one answer field with a company column. On a mismatch, the
            // company value goes into the report item as the expected answer.
            try
            {
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                string companyFieldValue = dsCompanyInfo.Tables[0].Rows[0][companyFieldName].ToString();

                if (!JudgeFunction.StrEquals(docFieldValue, companyFieldValue))
                {
                    RecordCheckInfoByPrecision(docFieldName, docFieldIndex, companyFieldValue);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing column, is scored as an ordinary exact failure
                // with no expected value shown.
                RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }

        /// <summary>
        /// 公司资料模糊判断(多）
        /// </summary>
        /// <param name="docFieldName">单据中的相应字段</param>
        /// <param name="companyFieldName">公司资料中的相应字段</param>
        /// <returns>相等返回true;反之false</returns>
        protected bool CheckWithCompanyByFuzzy(string docFieldName, string docFieldIndex, params string[] companyFieldName)
        {
            // Joins the listed company columns with single spaces into one expected string. The
            // answer is scored against it by similarity rather than equality.
            try
            {
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                string companyFieldValue = string.Empty;
                foreach (string cfn in companyFieldName)
                {
                    // A0426 is skipped only when its value already occurs in the joined text after
                    // the first character. A match at position 0, or an empty A0426 (IndexOf
                    // returns 0), is still appended.
                    if (cfn == "A0426")
                    {
                        string inviteCompany = dsCompanyInfo.Tables[0].Rows[0][cfn].ToString();
                        if (companyFieldValue.ToLower().IndexOf(inviteCompany.ToLower()) > 0)      //如訂單經辦人已包含於受益人庶內
                            continue;       //忽略
                    }
                    companyFieldValue += dsCompanyInfo.Tables[0].Rows[0][cfn].ToString() + " ";
                }
                // Strips the trailing space from the join. With no column names the string is
                // empty, Remove throws, and the catch scores the item as an exact failure.
                companyFieldValue = companyFieldValue.Remove(companyFieldValue.Length - 1, 1);

                // Similarity below 1 costs 1 minus the similarity, so 0.75 deducts 0.25. Only a
                // full score of 1 passes.
                double sc = JudgeFunction.StringAnalyser(companyFieldValue, docFieldValue);
                if (sc < 1)
                {
                    RecordCheckInfoByFuzzy(docFieldName, docFieldIndex, sc, companyFieldValue);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// Same join and A0426 rule as CheckWithCompanyByFuzzy; only the similarity function,
        /// StringAnalyser1, differs.
        /// </summary>
        protected bool CheckWithCompanyByFuzzy1(string docFieldName, string docFieldIndex, params string[] companyFieldName)
        {
            try
            {
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                string companyFieldValue = string.Empty;
                foreach (string cfn in companyFieldName)
                {
                    if (cfn == "A0426")
                    {
                        string inviteCompany = dsCompanyInfo.Tables[0].Rows[0][cfn].ToString();
                        if (companyFieldValue.ToLower().IndexOf(inviteCompany.ToLower()) > 0)      //如訂單經辦人已包含於受益人庶內
                            continue;       //忽略
                    }
                    companyFieldValue += dsCompanyInfo.Tables[0].Rows[0][cfn].ToString() + " ";
                }
                companyFieldValue = companyFieldValue.Remove(companyFieldValue.Length - 1, 1);

                double sc = JudgeFunction.StringAnalyser1(companyFieldValue, docFieldValue);
                if (sc < 1)
                {
                    RecordCheckInfoByFuzzy(docFieldName, docFieldIndex, sc, companyFieldValue);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// 判断此单据的的属性是否定义
        /// </summary>
        /// <param name="docFieldName">要检查的单据字段</param>
        /// <param name="docFieldIndex">出错时存入的索引号</param>
        /// <returns>已定义返回true;反之false</returns>
        protected bool CheckWithNotNull(string docFieldName, string docFieldIndex)
        {
            // An answer made only of whitespace counts as missing. Any exception is scored the
            // same way, as a one-point failure.
            try
            {
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                if (docFieldValue.Trim().Length == 0)
                {
                    RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }

        /// <summary>
        /// 检查出单日期是否正确
        /// </summary>
        /// <param name="yearFieldName">年</param>
        /// <param name="monthFieldName">月</param>
        /// <param name="dayFieldName">日</param>
        /// <param name="docFieldIndex">索引值</param>
        /// <returns></returns>
        protected bool CheckWithYearMonthDay(string yearFieldName, string monthFieldName, string dayFieldName, string docFieldIndex)
        {
            try
            {

                string year = publicfunction.GetXmlNode(docAnswer, yearFieldName);
                string month = publicfunction.GetXmlNode(docAnswer, monthFieldName);
                string day = publicfunction.GetXmlNode(docAnswer, dayFieldName);

                // Lengths are tested before trimming. So "24", "3", "7" become "2024-03-07", while
                // " 3" has length 2 and is not padded.
                if (year.Length == 2)
                {
                    year = "20" + year;
                }
                if (month.Length == 1)
                {
                    month = "0" + month;
                }
                if (day.Length == 1)
                {
                    day = "0" + day;
                }
                string docFieldValue = year.Trim() + "-" + month.Trim() + "-" + day.Trim();
                // Removes spaces left inside the parts so StrIsDate sees one compact string.
                docFieldValue = docFieldValue.Replace(" ", "");
                if (!JudgeFunction.StrIsDate(docFieldValue))
                {
                    // Both an invalid date and an exception are reported against the year field
                    // only, whichever part was wrong.
                    RecordCheckInfoByPrecision(yearFieldName, docFieldIndex, "");
                    return false;
                }
                return true;

            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(yearFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }

        }

        /// <summary>
        /// 检查单据和合同中的相应属性值是否相等
        /// </summary>
        /// <param name="docFieldName">单据中的相应字段</param>
        /// <param name="contractFieldName">合同中的相应字段</param>
        /// <param name="docFieldIndex"></param>
        /// <returns>相等返回true;反之false</returns>
        protected bool CheckWithContract(string docFieldName, string contractFieldName, string docFieldIndex)
        {
            // Exact comparison of an answer field with the contract. The contract value is
            // reported as the expected answer.
            try
            {
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                string contractFieldValue = publicfunction.GetXmlNode(docM07, contractFieldName);

                if (!JudgeFunction.StrEquals(docFieldValue, contractFieldValue))
                {
                    RecordCheckInfoByPrecision(docFieldName, docFieldIndex, contractFieldValue);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// Compares the two fields as numbers through StrToDouble. Text that differs only in form,
        /// such as "100" and "100.00", passes when both convert to the same value. The equality
        /// test has no tolerance.
        /// </summary>
        protected bool CheckWithContractByDouble(string docFieldName, string contractFieldName, string docFieldIndex)
        {
            try
            {
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                string contractFieldValue = publicfunction.GetXmlNode(docM07, contractFieldName);

                double docFieldNumber = JudgeFunction.StrToDouble(docFieldValue);
                double contractFieldNumber = JudgeFunction.StrToDouble(contractFieldValue);

                if (docFieldNumber != contractFieldNumber)
                {
                    RecordCheckInfoByPrecision(docFieldName, docFieldIndex, contractFieldValue);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// 检查部分单据明细与合同一致
        /// </summary>
        /// <param name="docFieldName">单据字段</param>
        /// <param name="contractFieldName">合同字段</param>
        /// <param name="docFieldIndex">验证字段</param>
        /// <returns></returns>
        protected bool CheckWithContractWithoutReturn(string docFieldName, string contractFieldName, string docFieldIndex)
        {
            try
            {
                // Lower-casing and turning each CR and LF into a space lets multi-line text match
                // across case. "Ab\r\ncd" becomes "ab  cd" with two spaces, because each break
                // character is replaced separately.
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName).ToLower().Replace("\r", " ").Replace("\n", " ");
                string contractFieldValue = publicfunction.GetXmlNode(docM07, contractFieldName).ToLower().Replace("\r", " ").Replace("\n", " ");

                if (!JudgeFunction.StrEquals(docFieldValue, contractFieldValue))
                {
                    RecordCheckInfoByPrecision(docFieldName, docFieldIndex, contractFieldValue);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }

        /// <summary>
        /// 判断单据的内容是否等于input指定的值(合同精确判断)
        /// </summary>
        /// <param name="docFieldName">单据中的相应字段</param>
        /// <param name="input">指定值</param>
        /// <param name="messgae">出错信息</param>
        /// <returns></returns>
        protected bool CheckWithContractByAnswer(string docFieldName, string contractFieldName, string answer, string message)
        {
            try
            {
                // This checks the contract itself, not the answer: the contract field must equal
                // the fixed answer string. docFieldName only labels the report item, which carries
                // the caller's message and costs 1.
                string docFieldValue = publicfunction.GetXmlNode(docM07, contractFieldName);
                if (!JudgeFunction.StrEquals(answer, docFieldValue))
                {
                    RecordCheckInfoByUser(1, message, docFieldName, docFieldValue);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByUser(1, message, docFieldName, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// 模糊判断(多）
        /// </summary>
        /// <param name="docFieldName">单据中的相应字段</param>
        /// <param name="contractFieldName">合同中的相应字段</param>
        /// <returns>相等返回true;反之false</returns>
        protected bool CheckWithContractByFuzzy(string docFieldName, string docFieldIndex, params string[] contractFieldName)
        {
            // Same join-and-similarity scoring as the company version, but over contract fields.
            // An exception goes to RecordCheckInfoByUnNormal, which drops the item from both
            // counts and appends no report item.
            try
            {
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                string contractFieldValue = string.Empty;
                foreach (string cfn in contractFieldName)
                {
                    // Each contract field is followed by a space, so N fields give N - 1
                    // separators once the trailing one is removed.
                    contractFieldValue += publicfunction.GetXmlNode(docM07, cfn) + " ";
                }
                contractFieldValue = contractFieldValue.Remove(contractFieldValue.Length - 1, 1);

                double sc = JudgeFunction.StringAnalyser(contractFieldValue, docFieldValue);
                if (sc < 1)
                {
                    RecordCheckInfoByFuzzy(docFieldName, docFieldIndex, sc, contractFieldValue);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByUnNormal();
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// Same as CheckWithContractByFuzzy, but scored with StringAnalyser1.
        /// </summary>
        protected bool CheckWithContractByFuzzy1(string docFieldName, string docFieldIndex, params string[] contractFieldName)
        {
            try
            {
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                string contractFieldValue = string.Empty;
                foreach (string cfn in contractFieldName)
                {
                    contractFieldValue += publicfunction.GetXmlNode(docM07, cfn) + " ";
                }
                contractFieldValue = contractFieldValue.Remove(contractFieldValue.Length - 1, 1);

                double sc = JudgeFunction.StringAnalyser1(contractFieldValue, docFieldValue);
                if (sc < 1)
                {
                    RecordCheckInfoByFuzzy(docFieldName, docFieldIndex, sc, contractFieldValue);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByUnNormal();
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// Builds the expected text from the contract fields, then adds the business column when
        /// needed. Contract fields "ABC Co" and "Shanghai" give "ABC Co Shanghai ". An operation
        /// value "Shanghai" is found at index 7 and not added. "ABC" is found at index 0, so it is
        /// appended, giving "ABC Co Shanghai ABC" after the trailing space is removed.
        /// </summary>
        protected bool CheckWithContractAndOperationByFuzzy(string docFieldName, string docFieldIndex, string operationFieldName, params string[] contractFieldName)
        {
            try
            {
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                string contractFieldValue = string.Empty;
                foreach (string cfn in contractFieldName)
                {
                    contractFieldValue += publicfunction.GetXmlNode(docM07, cfn) + " ";
                }
                string operationFieldValue = dsOperation.Tables[0].Rows[0][operationFieldName].ToString();
                // The test runs while the joined text still has its trailing space, and any
                // appended value gets its own space, so the single Remove below always strips
                // exactly one separator.
                if (contractFieldValue.ToLower().IndexOf(operationFieldValue.ToLower()) <= 0)
                    contractFieldValue += operationFieldValue + " ";
                contractFieldValue = contractFieldValue.Remove(contractFieldValue.Length - 1, 1);

                double sc = JudgeFunction.StringAnalyser(contractFieldValue, docFieldValue);
                if (sc < 1)
                {
                    RecordCheckInfoByFuzzy(docFieldName, docFieldIndex, sc, contractFieldValue);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByUnNormal();
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// Same as CheckWithContractAndOperationByFuzzy, but scored with StringAnalyser1.
        /// </summary>
        protected bool CheckWithContractAndOperationByFuzzy1(string docFieldName, string docFieldIndex, string operationFieldName, params string[] contractFieldName)
        {
            try
            {
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                string contractFieldValue = string.Empty;
                foreach (string cfn in contractFieldName)
                {
                    contractFieldValue += publicfunction.GetXmlNode(docM07, cfn) + " ";
                }
                string operationFieldValue = dsOperation.Tables[0].Rows[0][operationFieldName].ToString();
                if (contractFieldValue.ToLower().IndexOf(operationFieldValue.ToLower()) <= 0)
                    contractFieldValue += operationFieldValue + " ";
                contractFieldValue = contractFieldValue.Remove(contractFieldValue.Length - 1, 1);

                double sc = JudgeFunction.StringAnalyser1(contractFieldValue, docFieldValue);
                if (sc < 1)
                {
                    RecordCheckInfoByFuzzy(docFieldName, docFieldIndex, sc, contractFieldValue);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByUnNormal();
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        #endregion

        #region 海运 空运
        /// <summary>
        /// 判断是海运还是空运
        /// </summary>
        /// <returns>海运为truen,空运为false</returns>
        protected bool IsShip(string operationFieldName)
        {
            // Sea mode applies only when the business column equals "1" under StrEquals. Any other
            // value, including empty, is treated as air.
            string docFieldValue = dsOperation.Tables[0].Rows[0][operationFieldName].ToString();
            if (JudgeFunction.StrEquals(docFieldValue, "1"))
                return true;
            else
                return false;
        }
        /// <summary>
        /// 判断单据中传入的字段的值是否与指定的海运或空运的值相等
        /// </summary>
        /// <param name="docFieldName">验证的字段</param>
        /// <param name="docFieldIndex">出错时存储的索引号</param>
        /// <param name="srcSea">海运值</param>
        /// <param name="srcAir">空运值</param>
        /// <returns>相等返回true;反之false</returns>
        protected bool CheckWithShipOrAir(string docFieldName, string operationFieldName, string docFieldIndex, string srcSea, string srcAir)
        {
            // The expected value depends on the business row's mode. The report shows whichever of
            // srcSea or srcAir applied.
            try
            {
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                if (IsShip(operationFieldName))
                {
                    if (!JudgeFunction.StrEquals(docFieldValue, srcSea))
                    {
                        RecordCheckInfoByPrecision(docFieldName, docFieldIndex, srcSea);
                        return false;
                    }
                }
                else
                {
                    if (!JudgeFunction.StrEquals(docFieldValue, srcAir))
                    {
                        RecordCheckInfoByPrecision(docFieldName, docFieldIndex, srcAir);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        #endregion

        #region 特殊值判断（具体、已知、非回头图）
        /// <summary>
        /// 判断单据的内容是否此具体值
        /// </summary>
        /// <param name="docFieldName">单据中的相应字段</param>
        /// <param name="specialData">此具体值</param>
        /// <param name="docFieldIndex">出错时存入的索引值</param>
        /// <returns></returns>
        protected bool CheckWithSpecialData(string docFieldName, string specialData, string docFieldIndex)
        {
            // Exact comparison with a constant. On failure the constant is shown as the expected
            // answer.
            try
            {
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                if (!JudgeFunction.StrEquals(docFieldValue, specialData))
                {
                    RecordCheckInfoByPrecision(docFieldName, docFieldIndex, specialData);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// 判断单据的内容是否等于input指定的值
        /// </summary>
        /// <param name="docFieldName">单据中的相应字段</param>
        /// <param name="input">指定值</param>
        /// <param name="message">出错信息</param>
        /// <returns></returns>
        protected bool CheckWithSpecialData2(string docFieldName, string specialData, string message)
        {
            // Like CheckWithSpecialData, but the report text is the caller's message rather than
            // one looked up by index.
            try
            {
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                if (!JudgeFunction.StrEquals(docFieldValue, specialData))
                {
                    RecordCheckInfoByUser(1, message, docFieldName, specialData);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByUser(1, message, docFieldName, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }

        /// <summary>
        /// 检查单据的值与特定的值相等
        /// </summary>
        /// <param name="docFieldName">单据字段名</param>
        /// <param name="docFieldIndex">验证错误字段索引</param>
        /// <param name="specialDatas">相等的特定值</param>
        /// <returns>相等或不相等</returns>
        protected bool CheckWithSpecialData3(string docFieldName, string docFieldIndex, params string[] specialDatas)
        {
            // Passes if the answer equals any listed value. On failure des is still empty, so the
            // report shows no expected value.
            try
            {
                bool flag = false;
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                string des = string.Empty;
                foreach (string s in specialDatas)
                {
                    if (JudgeFunction.StrEquals(docFieldValue, s))
                    {
                        flag = true;
                        des = s;
                        break;
                    }
                }
                if (!flag)
                {
                    RecordCheckInfoByPrecision(docFieldName, docFieldIndex, des);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// 检查多个字段其中之一相等否
        /// </summary>
        /// <param name="specialData">对应DOC字段</param>
        /// <param name="docFieldIndex"></param>
        /// <param name="docFieldNames">验证字段数组</param>
        /// <returns></returns>
        protected bool CheckWithSpecialData4(string specialData, string docFieldIndex, params string[] docFieldNames)
        {
            // Scans several answer fields for one value and passes on the first match. Failures
            // are reported against the first field name, so at least one name must be passed.
            try
            {
                bool flag = false;
                string docFieldValue;
                foreach (string s in docFieldNames)
                {
                    docFieldValue = publicfunction.GetXmlNode(docAnswer, s);
                    if (JudgeFunction.StrEquals(docFieldValue, specialData))
                    {
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    RecordCheckInfoByPrecision(docFieldNames[0], docFieldIndex, specialData);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(docFieldNames[0], docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// 判断单据的内容是否等于指定的值(小表格）
        /// </summary>
        /// <param name="docFieldName">单据中的相应字段</param>
        /// <param name="specialData">指定值</param>
        /// <param name="docFieldIndex">错误检查序列</param>
        /// <param name="smallTablName">小表格名称</param>
        /// <param name="node">小表格节点</param>
        /// <returns></returns>
        protected bool CheckWithSpecialDataBySmallTable(string docFieldName, string specialData, string docFieldIndex, string smallTablName, XmlNode node)
        {
            // Reads the field relative to the given table-row node. A missing child makes
            // SelectSingleNode return null and InnerText throw; the catch then scores it through
            // the index lookup. On a plain mismatch, docFieldIndex itself becomes the message
            // text.
            try
            {
                string docFieldValue = node.SelectSingleNode(docFieldName).InnerText;
                if (!JudgeFunction.StrEquals(docFieldValue, specialData))
                {
                    RecordCheckInfoByUser(1, docFieldIndex, docFieldName, specialData);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// 检查字段是否已知
        /// </summary>
        /// <param name="docFieldName">单据对应字段</param>
        /// <param name="tag">Y表示已知，N表示未知正本，E为其他情况（由于中货航明确的额的情况，此状态下不得扣分）</param>
        /// <param name="messageByY"></param>
        /// <param name="messageByN"></param>
        /// <returns></returns>
        protected bool CheckWithSpecialDataByYN(string docFieldName, char tag, string messageByY, string messageByN)
        {
            try
            {
                // Tag 'Y' requires the answer to be "1". Tag 'N' requires it not to be "1". Any
                // other tag removes the item from both counts and passes.
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                if (tag.Equals('Y'))
                {
                    if (!JudgeFunction.StrEquals(docFieldValue, "1"))
                    {
                        RecordCheckInfoByUser(1, messageByY, docFieldName, "");
                        return false;
                    }
                }
                else if (tag.Equals('N'))
                {
                    if (JudgeFunction.StrEquals(docFieldValue, "1"))
                    {
                        RecordCheckInfoByUser(1, messageByN, docFieldName, "");
                        return false;
                    }
                }
                else
                {
                    SubScore(1);
                }
                return true;
            }
            catch (Exception ex)
            {
                // An exception costs 2 points rather than 1 and always uses the 'N' message.
                RecordCheckInfoByUser(2, messageByN, docFieldName, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }

        /// <summary>
        /// 检查字段的值是否等于指定的值,且信用证用量
        /// </summary>
        /// <param name="docFieldName"></param>
        /// <param name="specialData"></param>
        /// <param name="docFieldIndex"></param>
        /// <returns></returns>
        protected bool CheckWithSpecialDataByLettersOfCredit(string docFieldName, string specialData, string docFieldIndex)
        {
            // Applies only when the contract's M0720 equals "1". The inner exact check records its
            // own deduction and message. The returned boolean says only whether it ran: false
            // means it did.
            try
            {
                string isLetterOfCredit = publicfunction.GetXmlNode(docM07, "M0720");
                if (JudgeFunction.StrEquals(isLetterOfCredit, "1"))
                {
                    CheckWithSpecialData(docFieldName, specialData, docFieldIndex);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        #endregion

        #region 信用证
        /// <summary>
        /// 检查字段的值是否等于相应的信用证值
        /// </summary>
        /// <param name="docFieldName"></param>
        /// <param name="LOCFieldName"></param>
        /// <param name="docFieldIndex"></param>
        /// <returns></returns>
        protected bool CheckWithLettersOfCredit(string docFieldName, string LOCFieldName, string docFieldIndex)
        {
            // With no letter-of-credit document, the item is removed from both counts and reported
            // as passing.
            try
            {
                if (docM30 == null)
                {
                    RecordCheckInfoByUnNormal();
                    return true;
                }
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                string isLetterOfCredit = publicfunction.GetXmlNode(docM07, "M0720");
                string LCFieldValue;
                // The letter-of-credit comparison runs only when the contract's M0720 is exactly
                // "1". Otherwise the item is dropped from grading but still returns true.
                if (isLetterOfCredit.Equals("1"))
                {
                    LCFieldValue = publicfunction.GetXmlNode(docM30, LOCFieldName);
                    if (!JudgeFunction.StrEquals(docFieldValue, LCFieldValue))
                    {
                        RecordCheckInfoByPrecision(docFieldName, docFieldIndex, LCFieldValue);
                        return false;
                    }
                }
                else
                {
                    RecordCheckInfoByUnNormal();
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        #endregion

        #region 日期
        /// <summary>
        /// 判断单据的内容是否大于等于合同的值
        /// </summary>
        /// <param name="docFieldName">相应单据的字段</param>
        /// <param name="contractFieldName">相应合同的字段</param>
        /// <param name="docFieldIndex1">当单据的值不是正常的日期时作为错误存储的值</param>
        /// <param name="docFieldIndex2">当单据的值小于合同的值时作为错误存储的值</param>
        /// <returns>大于等于返回true；反之false</returns>
        protected bool CheckWithDate(string docFieldName, string contractFieldName, string docFieldIndex1, string docFieldIndex2)
        {
            // The answer date must be on or after the contract date. docFieldIndex1 labels an
            // unparsable answer and docFieldIndex2 one that is earlier; the same date passes.
            try
            {
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                string contractFieldValue = publicfunction.GetXmlNode(docM07, contractFieldName);
                if (JudgeFunction.StrIsDate(contractFieldValue))
                {
                    if (JudgeFunction.StrIsDate(docFieldValue))
                    {
                        DateTime docFieldDate = JudgeFunction.StrToDateTime(docFieldValue);
                        DateTime contractFieldDate = JudgeFunction.StrToDateTime(contractFieldValue);
                        if (docFieldDate.CompareTo(contractFieldDate) < 0)
                        {
                            RecordCheckInfoByPrecision(docFieldName, docFieldIndex2, "");
                            return false;
                        }
                    }
                    else
                    {
                        RecordCheckInfoByPrecision(docFieldName, docFieldIndex1, "");
                        return false;
                    }
                }
                else
                {
                    // An unparsable contract date makes the check not applicable, so the item
                    // leaves both counts.
                    SubScore(1);
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByUnNormal();
                // Logs a new exception naming the four arguments. Its inner exception is the
                // caught exception's InnerException, not the caught exception itself.
                LogManager.Instance.Write(LogLevel.Error, new Exception(string.Format("docFieldName - {0},contractFieldName - {1}, docFieldIndex1 - {2}, docFieldIndex2 - {3}", docFieldName, contractFieldName, docFieldIndex1, docFieldIndex2), ex.InnerException));
                return false;
            }
        }
        #endregion

        #region 首先判断，再对比
        /// <summary>
        /// 检查单据的内容和订单内容相等
        /// </summary>
        /// <param name="docFieldName">单据中的相应字段</param>
        /// <param name="operationFieldName">订单中的相应字段</param>
        /// <param name="docFieldIndex">出错时存入的索引值</param>
        /// <returns>相等返回true;反之false</returns>
        protected bool CheckWithOperationNotCase(string docFieldName, string operationFieldName, string docFieldIndex)
        {
            // Exact comparison with a column of the business row. The column value is reported as
            // expected.
            try
            {
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                string companyFieldValue = dsOperation.Tables[0].Rows[0][operationFieldName].ToString();

                if (!JudgeFunction.StrEquals(docFieldValue, companyFieldValue))
                {
                    RecordCheckInfoByPrecision(docFieldName, docFieldIndex, companyFieldValue);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }

        /// <summary>
        /// Same as CheckWithOperationNotCase, but reads the column from the B02 record found
        /// through M0130.
        /// </summary>
        protected bool CheckWithOperationAndB02NotCase(string docFieldName, string operationFieldName, string docFieldIndex)
        {
            try
            {

                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                string companyFieldValue = dsB02.Tables[0].Rows[0][operationFieldName].ToString();

                if (!JudgeFunction.StrEquals(docFieldValue, companyFieldValue))
                {
                    RecordCheckInfoByPrecision(docFieldName, docFieldIndex, companyFieldValue);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// Same again, but reads the B02 record found through M0131.
        /// </summary>
        protected bool CheckWithOperationAndDuiFangB02NotCase(string docFieldName, string operationFieldName, string docFieldIndex)
        {
            try
            {

                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                string companyFieldValue = dsB02ByDuiFang.Tables[0].Rows[0][operationFieldName].ToString();

                if (!JudgeFunction.StrEquals(docFieldValue, companyFieldValue))
                {
                    RecordCheckInfoByPrecision(docFieldName, docFieldIndex, companyFieldValue);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// 检查单据的内容和订单内容相等,用户检查
        /// </summary>
        /// <param name="docFieldName">单据中的相应字段</param>
        /// <param name="des">单据的字段</param>
        /// <param name="operationFieldName">订单字段</param>
        /// <param name="message">出错信息</param>
        /// <returns></returns>
        protected bool CheckWithOperationByUser(string docFieldName, string des, string operationFieldName, string message)
        {
            // Here the caller passes the answer value itself in des, and the business column is
            // the expected value. The report uses the caller's message and costs 1.
            try
            {
                string docFieldValue = dsOperation.Tables[0].Rows[0][operationFieldName].ToString();
                if (!JudgeFunction.StrEquals(des, docFieldValue))
                {
                    RecordCheckInfoByUser(1, message, docFieldName, docFieldValue);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByUser(1, message, docFieldName, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// Same as CheckWithOperationByUser, but takes the expected value from the M0130 B02
        /// record.
        /// </summary>
        protected bool CheckWithOperationAndB02ByUser(string docFieldName, string des, string operationFieldName, string message)
        {
            try
            {
                string docFieldValue = dsB02.Tables[0].Rows[0][operationFieldName].ToString();
                if (!JudgeFunction.StrEquals(des, docFieldValue))
                {
                    RecordCheckInfoByUser(1, message, docFieldName, docFieldValue);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByUser(1, message, docFieldName, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// Fuzzy comparison against business columns joined by spaces. An exception drops the item
        /// rather than failing it.
        /// </summary>
        protected bool CheckWithOperationByFuzzy(string docFieldName, string docFieldIndex, params string[] operationFieldName)
        {
            try
            {
                string docFieldValue = publicfunction.GetXmlNode(docAnswer, docFieldName);
                string operationFieldValue = string.Empty;
                foreach (string cfn in operationFieldName)
                {
                    operationFieldValue += dsOperation.Tables[0].Rows[0][cfn].ToString() + " ";
                }
                operationFieldValue = operationFieldValue.Remove(operationFieldValue.Length - 1, 1);

                double sc = JudgeFunction.StringAnalyser(operationFieldValue, docFieldValue);
                if (sc < 1)
                {
                    RecordCheckInfoByFuzzy(docFieldName, docFieldIndex, sc, operationFieldValue);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByUnNormal();
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// 前后单据的根据判断,精确判断
        /// </summary>
        /// <param name="des"></param>
        /// <param name="source"></param>
        /// <param name="docFieldName"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        protected bool CheckWithOneToOneByPrecision(string des, string source, string docFieldName, string message)
        {
            // Compares two values the caller already extracted. source is shown as the expected
            // value.
            try
            {
                if (!JudgeFunction.StrEquals(des, source))
                {
                    RecordCheckInfoByUser(1, message, docFieldName, source);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByUser(1, message, docFieldName, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        //客户要求记录单据对应的index
        protected bool CheckWithOneToOneByPrecisionWithDocFieldIndex(string des, string source, string docFieldName, string docFieldIndex)
        {
            // Same comparison, but the message comes from the docType message group by index
            // instead of from the caller.
            try
            {
                if (!JudgeFunction.StrEquals(des, source))
                {
                    RecordCheckInfoByPrecision(docFieldName, docFieldIndex, source);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByPrecision(docFieldName, docFieldIndex, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// 前后单据的根均判断,精确判断(Double）
        /// </summary>
        /// <param name="des"></param>
        /// <param name="source"></param>
        /// <param name="docFieldName"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        protected bool CheckWithOneToOneByDoublePrecision(string des, string source, string docFieldName, string message)
        {
            // Numeric version: both strings go through StrToDouble and must be exactly equal.
            try
            {
                double dblDes = JudgeFunction.StrToDouble(des);
                double dblSource = JudgeFunction.StrToDouble(source);

                if (dblDes != dblSource)
                {
                    RecordCheckInfoByUser(1, message, docFieldName, source);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByUser(1, message, docFieldName, "");
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// Averages the similarity taken both ways round. For example, 1.0 one way and 0.5 the
        /// other give 0.75, which fails and deducts 0.25.
        /// </summary>
        protected bool CheckWithOneToOneByFuzzy(string des, string docFieldName, string message, params string[] sources)
        {
            try
            {
                string s2 = string.Empty;
                foreach (string s in sources)
                {
                    s2 += s + " ";
                }
                s2 = s2.Remove(s2.Length - 1, 1);

                double sc1 = JudgeFunction.StringAnalyser(s2, des);
                double sc2 = JudgeFunction.StringAnalyser(des, s2);
                double sc = (sc1 + sc2) / 2;
                if (sc < 1)
                {
                    RecordCheckInfoByFuzzy(docFieldName, sc, message, s2);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByUnNormal();
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// 前后单据的根均判断,模糊判断
        /// </summary>
        /// <param name="des"></param>
        /// <param name="docFieldName"></param>
        /// <param name="message"></param>
        /// <param name="sources"></param>
        /// <returns></returns>
        protected bool CheckWithOneToOneByFuzzyM07(string des, string docFieldName, string message, params string[] sources)
        {
            // Joins the sources with spaces and scores them one way only with StringAnalyserM07_1.
            // A score below 1 deducts 1 minus the score.
            try
            {
                string s2 = string.Empty;
                foreach (string s in sources)
                {
                    s2 += s + " ";
                }
                s2 = s2.Remove(s2.Length - 1, 1);

                double sc1 = JudgeFunction.StringAnalyserM07_1(s2, des);

                if (sc1 < 1)
                {
                    RecordCheckInfoByFuzzy(docFieldName, sc1, message, s2);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByUnNormal();
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// 前后单据的时间的判断
        /// </summary>
        /// <param name="des"></param>
        /// <param name="source"></param>
        /// <param name="docFieldName"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        protected bool CheckWithSpecticalTimeByPrecision(string des, string source, string docFieldName, string message)
        {
            // An unparsable source date drops the item from both counts, and an unparsable des
            // fails it. Otherwise the two parsed dates must be exactly equal.
            try
            {
                if (JudgeFunction.StrIsDate(source))
                {
                    if (JudgeFunction.StrIsDate(des))
                    {
                        DateTime dtDes = JudgeFunction.StrToDateTime(des);
                        DateTime dtSou = JudgeFunction.StrToDateTime(source);
                        if (dtDes.CompareTo(dtSou) != 0)
                        {
                            RecordCheckInfoByUser(1, message, docFieldName, source);
                            return false;
                        }
                    }
                    else
                    {
                        RecordCheckInfoByUser(1, message, docFieldName, "");
                        return false;
                    }
                }
                else
                {
                    SubScore(1);
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByUnNormal();
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// 前后单据的时间的判断
        /// </summary>
        /// <param name="des"></param>
        /// <param name="source"></param>
        /// <param name="docFieldName"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        protected bool CheckWithSpecticalTimeByMonthPrecision(string des, string source, string docFieldName, string message)
        {
            try
            {
                if (JudgeFunction.StrIsDate(source))
                {
                    if (JudgeFunction.StrIsDate(des))
                    {
                        DateTime dtDes = JudgeFunction.StrToDateTime(des);
                        DateTime dtSou = JudgeFunction.StrToDateTime(source);
                        if (dtDes.CompareTo(dtSou) != 0)
                        {
                            RecordCheckInfoByUser(1, message, docFieldName, source);
                            return false;
                        }
                        else
                        {
                            //单据日期须以英文字母开头
                            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("^[A-Za-z]+$");
                            // Once the dates match, the answer's first character must be a Latin
                            // letter. "03/05" fails this test, while "March 5" can pass.
                            if (!reg.IsMatch(des.Substring(0, 1)))
                            {
                                RecordCheckInfoByUser(1, message, docFieldName, "");
                                return false;
                            }
                        }
                    }
                    else
                    {
                        RecordCheckInfoByUser(1, message, docFieldName, "");
                        return false;
                    }
                }
                else
                {
                    SubScore(1);
                }
                return true;
            }
            catch (Exception ex)
            {
                RecordCheckInfoByUnNormal();
                LogManager.Instance.Write(LogLevel.Error, ex);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Goods count as arrived only when M0127 parses to 0 and M0152 is not empty. A parse
        /// failure or missing column falls back to status 2, which means not arrived.
        /// </summary>
        protected bool IsGoodsArrived()
        {
            int status;
            string statusCode;
            try
            {
                status = int.Parse(dsOperation.Tables[0].Rows[0]["M0127"].ToString());
                statusCode = dsOperation.Tables[0].Rows[0]["M0152"].ToString();

            }
            catch
            {
                status = 2;
                statusCode = string.Empty;
            }
            if (status == 0 && statusCode != string.Empty)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #region private 错误信息处理
        /// <summary>
        /// 记录1线的错误信息
        /// </summary>
        /// <param name="docFieldName">单据字段名</param>
        /// <param name="docFieldIndex">出错检查列表</param>
        /// <param name="answer">订单的值</param>
        private void RecordCheckInfoByPrecision(string docFieldName, string docFieldIndex, string answer)
        {
            // Each exact failure costs one whole point.
            scoresDst -= 1;
            // Messages are grouped by document type: a docType value of 7 gives the key "M07", and
            // docFieldIndex picks the text within that group.
            string message = publicfunction.GetMsgStr(string.Format("M{0}", ((int)docType).ToString("00")), docFieldIndex);
            // The fragment from SetXmlNode carries the field name, the message and the expected
            // answer into the report.
            builder.Append(publicfunction.SetXmlNode(docFieldName, message, answer));
        }

        /// <summary>
        /// Marks a check as not applicable rather than failed. 20/20 becomes 19/19, still 100
        /// percent, and no report item is written.
        /// </summary>
        protected void RecordCheckInfoByUnNormal()
        {
            SubScore(1);
        }

        /// <summary>
        /// 记录用户自定义的错误
        /// </summary>
        /// <param name="score">扣掉的分数(默认为1)</param>
        /// <param name="message">错误的信息</param>
        /// <param name="docFieldName">单据中的字段</param>
        /// <param name="answer">订单里的正确值</param>
        protected void RecordCheckInfoByUser(double score, string message, string docFieldName, string answer)
        {
            // score is a double, so callers can deduct fractions or, as the Y/N check does on
            // error, more than one point.
            scoresDst -= score;
            builder.Append(publicfunction.SetXmlNode(docFieldName, message, answer));
        }

        /// <summary>
        /// 记录模糊判断的错误信息
        /// </summary>
        /// <param name="docFieldName">要检查单据的字段</param>
        /// <param name="sc">两字段的符合率</param>
        /// <param name="docFieldIndex">出错时索引值</param>
        /// <param name="answer">要检查的订单的值</param>
        private void RecordCheckInfoByFuzzy(string docFieldName, string docFieldIndex, double sc, string answer)
        {
            // Looks up the message the same way as the exact recorder, then defers to the overload
            // that applies the fractional deduction.
            string message = publicfunction.GetMsgStr(string.Format("M{0}", ((int)docType).ToString("00")), docFieldIndex);
            RecordCheckInfoByFuzzy(docFieldName, sc, message, answer);
        }
        private void RecordCheckInfoByFuzzy(string docFieldName, double sc, string message, string answer)
        {
            // Deducts only the shortfall from a full match, so similarity 0.6 costs 0.4.
            scoresDst -= 1 - sc;
            builder.Append(publicfunction.SetXmlNode(docFieldName, message, answer));
        }
        #endregion


        /// <summary>
        /// 获取指定类型的单据对象
        /// </summary>
        /// <param name="m0001">指定檔号</param>
        /// <param name="type">指定类型</param>
        /// <returns></returns>
        protected XmlDocument GetDocXmlDocument(string m0001, DocType type)
        {
            // Loads the stored document of another type for the same business number and decodes
            // its M0018 bytes as UTF-8. Any failure, including no row, returns null, so callers
            // must check for null.
            try
            {
                DataSet ds = new DataSet();
                publicfunction.GetM00(m0001, (int)type, operationNo, ref ds);
                byte[] buffer = (byte[])ds.Tables["M00"].Rows[0]["M0018"];
                string result = Encoding.UTF8.GetString(buffer);

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(result);
                return doc;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 获取指定单据的开单号
        /// </summary>
        /// <param name="m0001"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        protected string GetDocNumber(string m0001, DocType type)
        {

            // GetM00 runs outside the try, so its exceptions reach the caller. Only a missing
            // table, row or M0004 column turns into an empty string.
            DataSet ds = new DataSet();
            publicfunction.GetM00(m0001, (int)type, operationNo, ref ds);
            try
            {
                return ds.Tables[0].Rows[0]["M0004"].ToString();
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
