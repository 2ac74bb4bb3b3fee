/*
 * Static helpers that normalise strings and compare an entered value with a reference value as
 * text, number or date. The GetBanJiao variants map full-width characters and Chinese punctuation
 * to ASCII, and the text comparisons and date parsers pass their inputs through one of them first.
 * The StringAnalyser methods split the reference into tokens using the StrAnalyserIs*
 * first-character tests. They count the tokens that occur anywhere in the answer and return that
 * share as a score from 0.0 to 1.0. The parsing helpers catch errors and return false, 0 or the
 * default DateTime instead of throwing.
 */
using System;
namespace Sydelia.SimTradeV4.Client.CheckDocFolder
{
	/// <summary>
	/// JudgeFunction 的摘要说明。
	/// </summary>
	public class JudgeFunction
	{
		public JudgeFunction()
		{
		}

        /// <summary>
        /// 将单箙的符号变成半箙的符号
        /// </summary>
        /// <param name="QJstr"></param>
        /// <returns></returns>
        public static string GetBanJiao( string QJstr )
        {
            // output starts as the input. If the conversion loop throws, the punctuation
            // replacements below still run on the unconverted text.
            string output = QJstr;
            try
            {
                // Capacity and maximum capacity both equal the input length. This is enough
                // because every input character appends exactly one character, so the builder
                // never has to grow.
                System.Text.StringBuilder sb = new System.Text.StringBuilder( QJstr.Length, QJstr.Length );
                for( int i = 0 ; i < QJstr.Length ; i++ )
                {
                    // 65281–65373 is the full-width block from '!' to '}' (U+FF01–U+FF5D).
                    // Subtracting 65248 (0xFEE0) gives the ASCII character: full-width 'Ａ' is
                    // 65313, and 65313 − 65248 = 65, which is 'A'.
                    if( QJstr[i] >= 65281 && QJstr[i] <= 65373 )
                    {
                        sb.Append( ( char ) ( QJstr[i] - 65248 ) );
                    }
                    else if( QJstr[i] == 12288 )
                    {
                        // 12288 is the ideographic space U+3000. It lies outside the full-width
                        // block, so it is mapped to an ASCII space by its own test.
                        sb.Append( " " );
                    }
                    else
                    {
                        sb.Append( QJstr[i] );
                    }
                }
                output = sb.ToString();
            }
            catch
            {
            }
            // The Chinese full stop, curly quotes and long dash are not in the full-width block,
            // so they are replaced one by one after the loop.
            output = output.Replace( "。" , "." );
            output = output.Replace( "“" , "\"" );
            output = output.Replace( "”" , "\"" );
            output = output.Replace( "‘" , "'" );
            output = output.Replace( "’" , "'" );
            output = output.Replace( "—" , "-" );
            output = output.Replace( "　" , " " );
            // Every ASCII space is then removed, so "US Dollar" and "USDollar" end up identical.
            // Any comparison built on GetBanJiao therefore ignores word spacing.
            output = output.Replace( " " , "" );
            return output;
        }
        /// <summary>
        /// 将单箙的符号变成半箙的符号
        /// </summary>
        /// <param name="QJstr"></param>
        /// <returns></returns>
        public static string GetBanJiao1( string QJstr )
        {
            // Same conversion as GetBanJiao, except that spaces are kept. Word boundaries
            // therefore survive for the tokenizer in StringAnalyser1.
            string output = QJstr;
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder( QJstr.Length, QJstr.Length );
                for( int i = 0 ; i < QJstr.Length ; i++ )
                {
                    if( QJstr[i] >= 65281 && QJstr[i] <= 65373 )
                    {
                        sb.Append( ( char ) ( QJstr[i] - 65248 ) );
                    }
                    else if( QJstr[i] == 12288 )
                    {
                        sb.Append( " " );
                    }
                    else
                    {
                        sb.Append( QJstr[i] );
                    }
                }
                output = sb.ToString();
            }
            catch
            {
            }
            output = output.Replace( "。" , "." );
            output = output.Replace( "“" , "\"" );
            output = output.Replace( "”" , "\"" );
            output = output.Replace( "‘" , "'" );
            output = output.Replace( "’" , "'" );
            output = output.Replace( "—" , "-" );
            return output;
        }

        /// <summary>
        /// 判断是否是double类
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool StrIsDouble( string str )
        {
            bool result = false;
            try
            {
                // double.Parse uses the current culture with its default number styles, so
                // surrounding whitespace, a sign, an exponent and group separators are accepted.
                // Null, empty or non-numeric text throws and yields false.
                double d = double.Parse( str );
                result = true;
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 字符串转换为Double
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static double StrToDouble( string str )
        {
            double date;
            try
            {
                date = double.Parse( str );
            }
            catch
            {
                // Unparseable text returns 0.0, which looks the same as a real zero. Call
                // StrIsDouble first when the two cases must be told apart.
                date = 0.0;
            }
            return date;
        }

        /// <summary>
        /// 字符串转换为Int
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int StrToInt( string str )
        {
            int date;
            try
            {
                // Parsing as double first lets decimal text through. The cast truncates toward
                // zero, so "12.9" gives 12 and "-3.7" gives -3; unparseable text gives 0.
                double d = double.Parse( str.Trim() );
                date = ( int ) d;
            }
            catch
            {
                date = 0;
            }
            return date;
        }

        /// <summary>
        /// 字符串转换为日期
        /// 日期格式:(xxxx-xx-xx)
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static DateTime StrToDateTime( string str )
        {
            // GetBanJiao turns full-width digits and hyphens into ASCII and drops spaces before
            // parsing, so full-width date text parses like ASCII text.
            str = GetBanJiao( str );
            DateTime dt = new DateTime();
            try
            {
                // An 8-character string that parses as a number is taken as yyyyMMdd and rewritten
                // with hyphens as yyyy-MM-dd before DateTime.Parse sees it.
                if( str.Length == 8 && StrIsDouble( str ) )
                {
                    str = string.Format( "{0}-{1}-{2}" , str.Substring( 0 , 4 ) , str.Substring( 4 , 2 ) , str.Substring( 6 , 2 ) );
                }
                dt = DateTime.Parse( str );
            }
            catch
            {
            }
            // On any failure dt is still new DateTime(), that is DateTime.MinValue, and that value
            // is returned instead of an error.
            return dt;
        }

        /// <summary>
        /// 判断是否是日期类
        /// 这里日期采用yyyy-mm-dd的ences,分隔符是"-"
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool StrIsDate( string str )
        {
            // Uses the same normalisation and 8-digit rewrite as StrToDateTime, so the two methods
            // agree on which strings count as dates.
            str = GetBanJiao( str );
            bool result = false;
            try
            {
                if( str.Length == 8 && StrIsDouble( str ) )
                {
                    str = string.Format( "{0}-{1}-{2}" , str.Substring( 0 , 4 ) , str.Substring( 4 , 2 ) , str.Substring( 6 , 2 ) );
                }
                DateTime dt = DateTime.Parse( str );
                result = true;
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 两个日期字符串比较日期是否相等
        /// </summary>
        /// <param name="str1"></param>
        /// <param name="str2"></param>
        /// <returns></returns>
        public static bool DateStrEquals( string str1 , string str2 )
        {
            bool result = false;
            try
            {
                DateTime t1 = StrToDateTime( str1 );
                DateTime t2 = StrToDateTime( str2 );
                // Each unparseable string becomes DateTime.MinValue, so two strings that both fail
                // to parse compare as equal here. DateTimeEquals checks StrIsDate before
                // comparing.
                if( t1 == t2 )
                {
                    result = true;
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 字符计算检查
        /// </summary>
        /// <param name="StrStandard"></param>
        /// <param name="StrAnalys"></param>
        /// <returns></returns>
        public static double StringAnalyser( string StrStandard , string StrAnalys )
        {
            // Line breaks become spaces and both texts are lowercased, so the scoring ignores
            // case.
            StrStandard = StrStandard.ToLower().Replace( "\r\n" , " " );
            StrAnalys = StrAnalys.ToLower().Replace( "\r\n" , " " );

            // GetBanJiao strips every space, so "ship 100 bags" becomes the tokens "ship", "100"
            // and "bags", but "ship bags" becomes the single token "shipbags". StringAnalyser1
            // keeps the spaces and separates the words.
            StrStandard = GetBanJiao( StrStandard );
            StrAnalys = GetBanJiao( StrAnalys );



            double result = 0.0;
            double nSameStrnum , nAllStrnum;
            string StrCur = StrStandard.ToLower();
            string Str_1 , Str_2;
            string StrCheck = StrAnalys.ToLower();

            // Str_1 is the unscanned rest of the reference, Str_2 is the letter or digit token
            // being built, and StrCheck is the answer every token is searched in.
            Str_1 = StrCur;
            Str_2 = "";
            nSameStrnum = 0.0;
            nAllStrnum = 0.0;
            // A blank reference scores 1.0 only against a blank answer; any non-blank answer
            // scores 0.0.
            if( StrCur.Trim() == "" )
            {
                if( StrCheck.Trim() == "" )
                {
                    result = 1.0;
                }
                else
                {
                    result = 0.0;
                }
                return result;
            }
            // Each pass consumes at least one character of Str_1, so the loop ends. Worked
            // example: the reference "USD 12.50/kg" becomes "usd12.50/kg" and yields the tokens
            // "usd", "12.50" and "kg". The answer "usd 12.50 per kg" contains all three and scores
            // 3/3 = 1.0, while "usd12.5/kg" misses "12.50" and scores 2/3.
            while( Str_1 != "" )
            {
                if( StrAnalyserIsEng( Str_1 ) )
                {
                    // A letter run can start right after a digit run, as in "100kg", so the pending
                    // digit token is counted here first.
                    if( Str_2 != "" )
                    {
                        // A token counts as matched when it appears anywhere in the answer, not
                        // necessarily as a whole word or in the same order, so "kg" also matches
                        // inside "kgs".
                        if( StrCheck.IndexOf( Str_2 ) >= 0 )
                            nSameStrnum++;
                        nAllStrnum++;
                    }
                    // Str_2 is cleared after a flush, so a letter run that directly follows a
                    // digit run, as in "100kg", forms its own token "kg".
                    Str_2 = "";
                    Str_2 += Str_1.Substring( 0 , 1 ).ToString();
                    Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                    // After the first letter, apostrophes (39) and hyphens (45) stay in the token,
                    // so "don't" and "cross-border" are each scored as one token.
                    while( StrAnalyserIsEng( Str_1 ) || StrAnalyserIsTru( Str_1 , 39 ) || StrAnalyserIsTru( Str_1 , 45 ) )
                    {
                        Str_2 += Str_1.Substring( 0 , 1 ).ToString();;
                        Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 ); ;
                    }
                }
                else if( StrAnalyserIsChs( Str_1 ) )
                {
                    if( Str_2 != "" )
                    {
                        if( StrCheck.IndexOf( Str_2 ) >= 0 )
                            nSameStrnum++;
                        nAllStrnum++;
                    }
                    // Each Chinese character is scored as its own token. A two-character reference
                    // therefore counts two tokens, and an answer containing only one of them
                    // scores 1/2.
                    if( StrCheck.IndexOf( Str_1.Substring( 0 , 1 ) ) >= 0 )
                        nSameStrnum++;
                    nAllStrnum++;
                    // Clearing Str_2 after the flush keeps that token from being counted a second
                    // time by a later branch.
                    Str_2 = "";
                    Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                }
                else if( StrAnalyserIsInt( Str_1 ) )
                {
                    if( Str_2 != "" )
                    {
                        if( StrCheck.IndexOf( Str_2 ) >= 0 )
                            nSameStrnum++;
                        nAllStrnum++;
                    }
                    Str_2 = "";
                    Str_2 += Str_1.Substring( 0 , 1 ).ToString();
                    Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                    // Digits and periods (46) form one token, so "12.50" is a single token, but
                    // "1,000" splits at the comma into "1" and "000".
                    while( StrAnalyserIsInt( Str_1 ) || StrAnalyserIsTru( Str_1 , 46 ) )
                    {
                        Str_2 += Str_1.Substring( 0 , 1 ).ToString();
                        Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                    }
                }

                else
                {
                    // Punctuation and any other character outside the three classes ends the
                    // pending token and is not scored itself.
                    if( Str_2 != "" )
                    {
                        if( StrCheck.IndexOf( Str_2 ) >= 0 )
                            nSameStrnum++;
                        nAllStrnum++;
                    }
                    Str_2 = "";
                    Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                }
            }
            // The token still pending when the text runs out is flushed here; without this step
            // the last word or number would not be counted.
            if( Str_2 != "" )
            {
                if( StrCheck.IndexOf( Str_2 ) >= 0 )
                    nSameStrnum++;
                nAllStrnum++;
            }
            // nAllStrnum stays 0 only when the reference is non-blank but has no letters, digits
            // or Chinese characters, such as "!!". Since nSameStrnum only grows together with
            // nAllStrnum, that case scores 1.0 whatever the answer.
            if( nAllStrnum == 0 )
            {
                if( nSameStrnum == 0 )
                {
                    result = 1.0;
                }
                else
                {
                    result = 0.0;
                }
            }
            else
            {
                // The score is the share of reference tokens found in the answer. Extra text in
                // the answer does not lower it, so an answer holding the reference plus more words
                // still scores 1.0.
                result = nSameStrnum / nAllStrnum;
            }
            return result;
        }

        /// <summary>
        /// 字符计算
        /// </summary>
        /// <param name="StrStandard"></param>
        /// <param name="StrAnalys"></param>
        /// <returns></returns>
        public static double StringAnalyser1( string StrStandard , string StrAnalys )
        {
            StrStandard = StrStandard.ToLower().Replace( "\r\n" , " " );
            StrAnalys = StrAnalys.ToLower().Replace( "\r\n" , " " );

            // With spaces kept, the reference "net weight" yields the tokens "net" and "weight".
            // The answer "weight net" still scores 1.0, because token order is not checked.
            StrStandard = GetBanJiao1( StrStandard );
            StrAnalys = GetBanJiao1( StrAnalys );



            double result = 0.0;
            double nSameStrnum , nAllStrnum;
            string StrCur = StrStandard.ToLower();
            string Str_1 , Str_2;
            string StrCheck = StrAnalys.ToLower();

            Str_1 = StrCur;
            Str_2 = "";
            nSameStrnum = 0.0;
            nAllStrnum = 0.0;
            if( StrCur.Trim() == "" )
            {
                if( StrCheck.Trim() == "" )
                {
                    result = 1.0;
                }
                else
                {
                    result = 0.0;
                }
                return result;
            }
            while( Str_1 != "" )
            {
                // The token rules are the same as in StringAnalyser: letter runs may contain ' and
                // -, digit runs may contain '.', each Chinese character stands alone, and anything
                // else separates tokens.
                if( StrAnalyserIsEng( Str_1 ) )
                {
                    if( Str_2 != "" )
                    {
                        if( StrCheck.IndexOf( Str_2 ) >= 0 )
                            nSameStrnum++;
                        nAllStrnum++;
                    }
                    Str_2 = "";
                    Str_2 += Str_1.Substring( 0 , 1 ).ToString();
                    Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                    while( StrAnalyserIsEng( Str_1 ) || StrAnalyserIsTru( Str_1 , 39 ) || StrAnalyserIsTru( Str_1 , 45 ) )
                    {
                        Str_2 += Str_1.Substring( 0 , 1 ).ToString();;
                        Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 ); ;
                    }
                }
                else if( StrAnalyserIsChs( Str_1 ) )
                {
                    if( Str_2 != "" )
                    {
                        if( StrCheck.IndexOf( Str_2 ) >= 0 )
                            nSameStrnum++;
                        nAllStrnum++;
                    }
                    if( StrCheck.IndexOf( Str_1.Substring( 0 , 1 ) ) >= 0 )
                        nSameStrnum++;
                    nAllStrnum++;
                    Str_2 = "";
                    Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                }
                else if( StrAnalyserIsInt( Str_1 ) )
                {
                    if( Str_2 != "" )
                    {
                        if( StrCheck.IndexOf( Str_2 ) >= 0 )
                            nSameStrnum++;
                        nAllStrnum++;
                    }
                    Str_2 = "";
                    Str_2 += Str_1.Substring( 0 , 1 ).ToString();
                    Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                    while( StrAnalyserIsInt( Str_1 ) || StrAnalyserIsTru( Str_1 , 46 ) )
                    {
                        Str_2 += Str_1.Substring( 0 , 1 ).ToString();
                        Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                    }
                }

                else
                {
                    if( Str_2 != "" )
                    {
                        if( StrCheck.IndexOf( Str_2 ) >= 0 )
                            nSameStrnum++;
                        nAllStrnum++;
                    }
                    Str_2 = "";
                    Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                }
            }
            if( Str_2 != "" )
            {
                if( StrCheck.IndexOf( Str_2 ) >= 0 )
                    nSameStrnum++;
                nAllStrnum++;
            }
            if( nAllStrnum == 0 )
            {
                if( nSameStrnum == 0 )
                {
                    result = 1.0;
                }
                else
                {
                    result = 0.0;
                }
            }
            else
            {
                result = nSameStrnum / nAllStrnum;
            }
            return result;
        }

        /// <summary>
        /// 判断是否是中文
        /// </summary>
        /// <param name="StrAnalys"></param>
        /// <returns></returns>
        public static bool StrAnalyserIsChs( string StrAnalys )
        {
            bool result = false;
            // Empty input returns false before Substring is reached; Substring would throw on an
            // empty string. Returning false also ends the tokenizer branches when the text runs
            // out.
            if( StrAnalys != "" )
            {
                string s = StrAnalys.Substring( 0 , 1 ).ToString();
                byte[] bytes = new byte[2];
                bytes = System.Text.Encoding.Default.GetBytes( s );
                // A character counts as Chinese when Encoding.Default encodes it as exactly two
                // bytes, so the result depends on the machine's default code page. ASCII encodes
                // to one byte.
                if( bytes.Length == 2 )
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 检查字符串中是否存在中文
        /// </summary>
        /// <param name="StrAnalys"></param>
        /// <returns></returns>
        public static bool StrAnalyserIsExistsChs( string StrAnalys )
        {
            bool result = false;
            // Converting full-width letters and digits to ASCII first stops them being reported as
            // Chinese; on a double-byte code page they would also encode to two bytes.
            StrAnalys = GetBanJiao( StrAnalys );
            try
            {
                if( StrAnalys != "" )
                {
                    // The loop stops at the first two-byte character or when the string is used
                    // up, so "abc中" is found on the fourth pass.
                    while( ! result && StrAnalys.Length >= 1 )
                    {
                        string s = StrAnalys.Substring( 0 , 1 ).ToString();
                        byte[] bytes = new byte[2];
                        bytes = System.Text.Encoding.Default.GetBytes( s );
                        if( bytes.Length == 2 )
                        {
                            result = true;
                        }
                        StrAnalys = StrAnalys.Substring( 1 , StrAnalys.Length - 1 );
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// 是否是英文
        /// </summary>
        /// <param name="StrAnalys"></param>
        /// <returns></returns>
        public static bool StrAnalyserIsEng( string StrAnalys )
        {
            bool result = false;
            if( StrAnalys != "" )
            {
                char[] cc = StrAnalys.ToCharArray();
                short sc = ( short ) cc[0];
                // Only the first character is tested, and only ASCII a–z (97–122) and A–Z (65–90)
                // count, so accented letters give false.
                if( ( sc >= 97 && sc <= 122 ) || ( sc >= 65 && sc <= 90 ) )
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 是否是整数
        /// </summary>
        /// <param name="StrAnalys"></param>
        /// <returns></returns>
        public static bool StrAnalyserIsInt( string StrAnalys )
        {
            bool result = false;
            if( StrAnalys != "" && StrAnalys != "" )
            {
                char[] cc = StrAnalys.ToCharArray();
                short sc = ( short ) cc[0];
                // Only the first character is tested against ASCII '0'–'9' (48–57): "5abc" is true
                // and "-5" is false.
                if( sc >= 48 && sc <= 57 )
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 判断是否是某个字符
        /// </summary>
        /// <param name="StrAnalys"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        public static bool StrAnalyserIsTru( string StrAnalys , int i )
        {
            bool result = false;
            // An empty string gives false. This is what ends the inner token loops of the
            // StringAnalyser methods when Str_1 runs out mid-token.
            if( StrAnalys != "" )
            {
                char[] cc = StrAnalys.ToCharArray();
                int ac = ( int ) cc[0];
                // Compares the first character's code with i. The tokenizers pass 39 (apostrophe),
                // 45 (hyphen) and 46 (period).
                if( ac == i )
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 是否英文月份
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsEnMonth( string str )
        {
            bool result = false;
            string[] mons = new string[ 12 ] { "January" , "February" , "March" , "April" , "May" , "June" , "July" , "August" , "September" , "October" , "November" , "December" };
            foreach( string mon in mons )
            {
                // Case-insensitive match on full English month names only: "MAY" is true, while
                // "Jan" and "Sept" are false.
                if( str.ToLower() == mon.ToLower() )
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 全角符号转化为半角并去除其中的换行符，并去除空格，比较是否相等
        /// </summary>
        /// <param name="str1"></param>
        /// <param name="str2"></param>
        /// <returns></returns>
        public static bool StrEquals( string str1 , string str2 )
        {
            bool result = false;
            // Both strings get the same steps: GetBanJiao (which also drops spaces), lowercasing,
            // and removal of tabs and line breaks. As a result "USD 100" and "usd100" are equal.
            str1 = GetBanJiao( str1 );
            str1 = str1.ToLower();
            str1 = str1.Replace( "\t" , "" );
            str1 = str1.Replace( "\r" , "" );
            str1 = str1.Replace( "\n" , "" );
            while( str1.IndexOf( "  " ) >= 0 )
            {
                str1 = str1.Replace( "  " , " " );
            }
            str2 = GetBanJiao( str2 );
            str2 = str2.ToLower();
            str2 = str2.Replace( "\t" , "" );
            str2 = str2.Replace( "\r" , "" );
            str2 = str2.Replace( "\n" , "" );
            while( str2.IndexOf( "  " ) >= 0 )
            {
                str2 = str2.Replace( "  " , " " );
            }
            if( str1.Trim() == str2.Trim() )
                result = true;
            return result;
        }

        /// <summary>
        /// 全角符号转化为半角并去除其中的换行符，并去除空格，查找是否存在字符串
        /// </summary>
        /// <param name="str1"></param>
        /// <param name="str2"></param>
        /// <returns></returns>
        public static bool StrExistsStr( string str1 , string str2 )
        {
            str1 = GetBanJiao( str1 );
            str2 = GetBanJiao( str2 );
            bool result = false;
            str1 = str1.ToLower().Replace( " " , "" );
            str2 = str2.ToLower().Replace( " " , "" );
            // Containment is tested after the same normalisation, so "Net Weight 20KG" contains
            // "weight 20 kg". An empty str2 is always found, because IndexOf of an empty string
            // returns 0.
            if( str1.IndexOf( str2 ) >= 0 )
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 去除时间部分
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static DateTime DateTrim( DateTime t )
        {
            DateTime dt = t;
            // Formatting to yyyy-MM-dd and parsing back yields the same calendar day at midnight.
            // If the parse fails, the original value, time included, is returned.
            string s = t.ToString( "yyyy-MM-dd" );
            try
            {
                dt = DateTime.Parse( s );
            }
            catch
            {
            }
            return dt;
        }

        /// <summary>
        /// 判断两个数是否相等
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <returns></returns>
        public static bool DoubleEquals( double d1 , double d2 )
        {
            bool result = false;
            // The tolerance depends on |d1| alone, so the test is not symmetric.
            // DoubleEquals(10.5, 10) uses the ≤1000 band and passes (0.5 < 1), while
            // DoubleEquals(10, 10.5) uses the ≤10 band and fails (0.5 ≥ 0.1).
            if( Math.Abs( d1 ) <= 0.01 )
            {
                if( Math.Abs( d1 - d2 ) < 0.0001 )
                {
                    result = true;
                }
            }
            else if( Math.Abs( d1 ) <= 1 )
            {
                if( Math.Abs( d1 - d2 ) < 0.01 )
                {
                    result = true;
                }
            }
            else if( Math.Abs( d1 ) <= 10 )
            {
                if( Math.Abs( d1 - d2 ) < 0.1 )
                {
                    result = true;
                }
            }
            else if( Math.Abs( d1 ) <= 1000 )
            {
                if( Math.Abs( d1 - d2 ) < 1 )
                {
                    result = true;
                }
            }
            else
            {
                // Above 1000 the tolerance is relative, 0.1% of |d1|. For d1 = 5000, d2 = 5004
                // passes (4 < 5) and d2 = 5006 fails.
                if( Math.Abs( d1 - d2 ) < Math.Abs( d1 ) * 0.001 )
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 判断两个日期是否相等
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <returns></returns>
        public static bool DateTimeEquals( string d1 , string d2 )
        {
            bool result = false;
            // Identical trimmed text is equal without any parsing. Otherwise both strings must
            // parse as dates, so two different non-date strings are unequal here, unlike in
            // DateStrEquals.
            if( d1.Trim() == d2.Trim() )
            {
                result = true;
            }
            else if( StrIsDate( d1 ) && StrIsDate( d2 ) )
            {
                if( StrToDateTime( d1 ) == StrToDateTime( d2 ) )
                {
                    result = true;
                }
            }
            return result;
        }



        /// <summary>
        /// 将单箙的符号变成半箙的符号 M07
        /// </summary>
        /// <param name="QJstr"></param>
        /// <returns></returns>
        public static string GetBanJiaoM07( string QJstr )
        {
            // Starts with the same full-width and punctuation conversion as GetBanJiao1, keeping
            // spaces, and then normalises how currencies and amounts are written.
            string output = QJstr;
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder( QJstr.Length , QJstr.Length );
                for( int i = 0 ; i < QJstr.Length ; i++ )
                {
                    if( QJstr[ i ] >= 65281 && QJstr[ i ] <= 65373 )
                    {
                        sb.Append( ( char ) ( QJstr[ i ] - 65248 ) );
                    }
                    else if( QJstr[ i ] == 12288 )
                    {
                        sb.Append( " " );
                    }
                    else
                    {
                        sb.Append( QJstr[ i ] );
                    }
                }
                output = sb.ToString();
            }
            catch
            {
            }
            output = output.Replace( "。" , "." );
            output = output.Replace( "“" , "\"" );
            output = output.Replace( "”" , "\"" );
            output = output.Replace( "‘" , "'" );
            output = output.Replace( "’" , "'" );
            output = output.Replace( "—" , "-" );

            // -用空格代替，去掉and和only
            output = output.Replace( "-" , " " );
            // The removal also hits "and" inside words, so "thousand" becomes "thous". Reference
            // and answer both pass through here, so they still match each other.
            output = output.Replace( "and" , "" );
            output = output.Replace( "only" , "" );

            // These literals are lowercase, so the text must already be lowercase, as
            // StringAnalyserM07 makes it; the ToLower below comes after them. Longer phrases go
            // first: if "us dollar" ran before "us dollars", the result would be "usds".
            output = output.Replace( "us dollars" , "usd" );
            output = output.Replace( "u.s.dollars" , "usd" );
            output = output.Replace( "us dollar" , "usd" );
            output = output.Replace( "u.s.dollar" , "usd" );
            output = output.Replace( "united states dollars" , "usd" );
            output = output.Replace( "united states dollar" , "usd" );
            output = output.Replace( "japanese yen" , "jpy" );
            // "euros" becomes "eurs", which still contains "eur" for the checks below.
            output = output.Replace( "euro" , "eur" );

            // "gbp" and "pounds" both end up as "pound", so either spelling in the answer matches
            // the other in the reference.
            output = output.Replace( "gbp" , "pound" );
            // pounds换成pound，用一个表示
            output = output.Replace( "pounds" , "pound" );

            output = output.ToLower();

            // Minor-unit words are dropped only when their currency is present. "usd ten and cents
            // fifty only" becomes "usd ten fifty" apart from extra spaces, because "and", "only"
            // and "cents" are all removed.
            int pnd = output.IndexOf( "usd" );
            if( pnd >= 0 )
            {
                output = output.Replace( "cents" , "" );
            }

            int pnd2 = output.IndexOf( "eur" );
            if( pnd2 >= 0 )
            {
                output = output.Replace( "cents" , "" );
            }

            int pnd3 = output.IndexOf( "jpy" );
            if( pnd3 >= 0 )
            {
                output = output.Replace( "sen" , "" );
            }

            int pnd4 = output.IndexOf( "pound" );
            if( pnd4 >= 0 )
            {
                output = output.Replace( "pence" , "" );
            }

            return output;
        }

        /// <summary>
        /// 全角符号转化为半角并去除其中的换行符，计算匹配程度
        /// 专为M07修改
        /// </summary>
        /// <param name="StrStandard"></param>
        /// <param name="StrAnalys"></param>
        /// <returns></returns>
        public static double StringAnalyserM07( string StrStandard , string StrAnalys )
        {
            // Lowercasing comes before GetBanJiaoM07 because that method's currency replacements
            // only match lowercase text.
            StrStandard = StrStandard.ToLower().Replace( "\r\n" , " " );
            StrAnalys = StrAnalys.ToLower().Replace( "\r\n" , " " );
            StrStandard = GetBanJiaoM07( StrStandard );
            StrAnalys = GetBanJiaoM07( StrAnalys );

            double result = 0.0;
            double nSameStrnum , nAllStrnum;
            string StrCur = StrStandard.ToLower();
            string Str_1 , Str_2;
            string StrCheck = StrAnalys.ToLower();

            Str_1 = StrCur;
            Str_2 = "";
            nSameStrnum = 0.0;
            nAllStrnum = 0.0;

            // An answer longer than the reference after normalisation scores 0.0 at once. For
            // example, the reference "usd 100" (7 characters) against "usd 1000" (8 characters)
            // scores 0.0. This test runs before the blank-reference test, so a blank reference
            // with a non-blank answer already returns here.
            if( StrAnalys.Trim().Length > StrStandard.Trim().Length )
            {
                result = 0.0;
                return result;
            }

            if( StrCur.Trim() == "" )
            {
                if( StrCheck.Trim() == "" )
                {
                    result = 1.0;
                }
                else
                {
                    result = 0.0;
                }
                return result;
            }
            while( Str_1 != "" )
            {
                if( StrAnalyserIsEng( Str_1 ) )
                {
                    if( Str_2 != "" )
                    {
                        if( StrCheck.IndexOf( Str_2 ) >= 0 )
                            nSameStrnum++;
                        nAllStrnum++;
                    }
                    Str_2 = "";
                    Str_2 += Str_1.Substring( 0 , 1 ).ToString();
                    Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                    while( StrAnalyserIsEng( Str_1 ) || StrAnalyserIsTru( Str_1 , 39 ) || StrAnalyserIsTru( Str_1 , 45 ) )
                    {
                        Str_2 += Str_1.Substring( 0 , 1 ).ToString();
                        Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                    }
                }
                else if( StrAnalyserIsChs( Str_1 ) )
                {
                    if( Str_2 != "" )
                    {
                        if( StrCheck.IndexOf( Str_2 ) >= 0 )
                            nSameStrnum++;
                        nAllStrnum++;
                    }
                    if( StrCheck.IndexOf( Str_1.Substring( 0 , 1 ) ) >= 0 )
                        nSameStrnum++;
                    nAllStrnum++;
                    Str_2 = "";
                    Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                }
                else if( StrAnalyserIsInt( Str_1 ) )
                {
                    if( Str_2 != "" )
                    {
                        if( StrCheck.IndexOf( Str_2 ) >= 0 )
                            nSameStrnum++;
                        nAllStrnum++;
                    }
                    Str_2 = "";
                    Str_2 += Str_1.Substring( 0 , 1 ).ToString();
                    Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                    while( StrAnalyserIsInt( Str_1 ) || StrAnalyserIsTru( Str_1 , 46 ) )
                    {
                        Str_2 += Str_1.Substring( 0 , 1 ).ToString();
                        Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                    }
                }

                else
                {
                    if( Str_2 != "" )
                    {
                        // 这里用于解决比较six,eight时的问题
                        if( Str_2 == "six" || Str_2 == "eight" || Str_2 == "seven" || Str_2 == "nine" )
                        {
                            // The trailing space makes these words match only when a space follows
                            // them in the answer. The reference "six hundred" therefore no longer
                            // matches the "six" inside "sixty hundred" and scores 1/2. The rule
                            // applies only when a separator ends the token; a number word at the
                            // very end of the reference is flushed below without the space.
                            Str_2 = Str_2 + " ";
                        }
                        if( StrCheck.IndexOf( Str_2 ) >= 0 )
                            nSameStrnum++;
                        nAllStrnum++;
                    }
                    Str_2 = "";
                    Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                }
            }
            if( Str_2 != "" )
            {
                if( StrCheck.IndexOf( Str_2 ) >= 0 )
                    nSameStrnum++;
                nAllStrnum++;
            }
            if( nAllStrnum == 0 )
            {
                if( nSameStrnum == 0 )
                {
                    result = 1.0;
                }
                else
                {
                    result = 0.0;
                }
            }
            else
            {
                result = nSameStrnum / nAllStrnum;
            }
            return result;
        }

        /// <summary>
        /// 全角符号转化为半角并去除其中的换行符，计算匹配程度
        /// 专为M07修改
        /// </summary>
        /// <param name="StrStandard"></param>
        /// <param name="StrAnalys"></param>
        /// <returns></returns>
        public static double StringAnalyserM07_1( string StrStandard , string StrAnalys )
        {
            // Same as StringAnalyserM07, including the length check, but without the
            // trailing-space rule for six, seven, eight and nine, so "six" also matches inside
            // "sixty".
            StrStandard = StrStandard.ToLower().Replace( "\r\n" , " " );
            StrAnalys = StrAnalys.ToLower().Replace( "\r\n" , " " );

            StrStandard = GetBanJiaoM07( StrStandard );
            StrAnalys = GetBanJiaoM07( StrAnalys );

            double result = 0.0;
            double nSameStrnum , nAllStrnum;
            string StrCur = StrStandard.ToLower();
            string Str_1 , Str_2;
            string StrCheck = StrAnalys.ToLower();

            Str_1 = StrCur;
            Str_2 = "";
            nSameStrnum = 0.0;
            nAllStrnum = 0.0;

            if( StrAnalys.Trim().Length > StrStandard.Trim().Length )
            {
                result = 0.0;
                return result;
            }

            if( StrCur.Trim() == "" )
            {
                if( StrCheck.Trim() == "" )
                {
                    result = 1.0;
                }
                else
                {
                    result = 0.0;
                }
                return result;
            }
            while( Str_1 != "" )
            {
                if( StrAnalyserIsEng( Str_1 ) )
                {
                    if( Str_2 != "" )
                    {
                        if( StrCheck.IndexOf( Str_2 ) >= 0 )
                            nSameStrnum++;
                        nAllStrnum++;
                    }
                    Str_2 = "";
                    Str_2 += Str_1.Substring( 0 , 1 ).ToString();
                    Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                    while( StrAnalyserIsEng( Str_1 ) || StrAnalyserIsTru( Str_1 , 39 ) || StrAnalyserIsTru( Str_1 , 45 ) )
                    {
                        Str_2 += Str_1.Substring( 0 , 1 ).ToString();
                        Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                    }
                }
                else if( StrAnalyserIsChs( Str_1 ) )
                {
                    if( Str_2 != "" )
                    {
                        if( StrCheck.IndexOf( Str_2 ) >= 0 )
                            nSameStrnum++;
                        nAllStrnum++;
                    }
                    if( StrCheck.IndexOf( Str_1.Substring( 0 , 1 ) ) >= 0 )
                        nSameStrnum++;
                    nAllStrnum++;
                    Str_2 = "";
                    Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                }
                else if( StrAnalyserIsInt( Str_1 ) )
                {
                    if( Str_2 != "" )
                    {
                        if( StrCheck.IndexOf( Str_2 ) >= 0 )
                            nSameStrnum++;
                        nAllStrnum++;
                    }
                    Str_2 = "";
                    Str_2 += Str_1.Substring( 0 , 1 ).ToString();
                    Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                    while( StrAnalyserIsInt( Str_1 ) || StrAnalyserIsTru( Str_1 , 46 ) )
                    {
                        Str_2 += Str_1.Substring( 0 , 1 ).ToString();
                        Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                    }
                }

                else
                {
                    if( Str_2 != "" )
                    {
                        if( StrCheck.IndexOf( Str_2 ) >= 0 )
                            nSameStrnum++;
                        nAllStrnum++;
                    }
                    Str_2 = "";
                    Str_1 = Str_1.Substring( 1 , Str_1.Length - 1 );
                }
            }
            if( Str_2 != "" )
            {
                if( StrCheck.IndexOf( Str_2 ) >= 0 )
                    nSameStrnum++;
                nAllStrnum++;
            }
            if( nAllStrnum == 0 )
            {
                if( nSameStrnum == 0 )
                {
                    result = 1.0;
                }
                else
                {
                    result = 0.0;
                }
            }
            else
            {
                result = nSameStrnum / nAllStrnum;
            }
            return result;
        }
    }
}
