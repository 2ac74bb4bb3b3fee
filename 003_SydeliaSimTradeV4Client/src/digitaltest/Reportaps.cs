/*
 * Spells an amount out in words, in English through Saytotal, Saynumeric and Cwords, and in
 * Chinese capital numerals through Csaytotal, Csaynumeric and c_cwords. Each converter pads the
 * whole value to twelve integer digits and two decimals, then reads the digits back by position:
 * English in three-digit groups, Chinese in four-digit 亿, 万 and unit groups. The total functions
 * spell the whole part, then add the fraction as cents or as 角 and 分, ending with ONLY. or 整.
 */
using System;

namespace digitaltest
{
    class Reportaps
    {




        #region 数字转英文
        /// <summary>
        /// Words for 0 to 19, each with a leading space so they join directly; entries 0 to 9 also
        /// spell single decimal digits.
        /// </summary>
        static string[] a = new string[20] { " ZERO", " ONE", " TWO", " THREE", " FOUR", " FIVE", " SIX", " SEVEN", " EIGHT", " NINE", " TEN", " ELEVEN", " TWELVE", " THIRTEEN", " FOURTEEN", " FIFTEEN", " SIXTEEN", " SEVENTEEN", " EIGHTEEN", " NINETEEN" };
        static string[] b = new string[10] { "", "", " TWENTY", " THIRTY", " FORTY", " FIFTY", " SIXTY", " SEVENTY", " EIGHTY", " NINETY" };

        #region public static string Saytotal(double numeric, string unit1, string unit2)
        /// <summary>
        /// Builds an amount phrase: 123.45 with units DOLLARS and CENTS gives ' ONE HUNDRED AND
        /// TWENTY THREE DOLLARS AND CENTS FORTY FIVE ONLY.', with unit2 placed before the cent
        /// words.
        /// </summary>
        public static string Saytotal(double numeric, string unit1, string unit2)
        {
            try
            {
                string s = "";

                // Zero, negative values and amounts below 0.001 return null rather than a phrase.
                if (numeric < 0.001)
                {
                    s = " NIL";
                    return null;
                }

                // A unit without surrounding whitespace gets one leading space; an empty unit adds
                // nothing.
                if (unit1.Trim() == unit1 && unit1!="")
                {
                    unit1 = " " + unit1;
                }

                if (unit2.Trim() == unit2 && unit2 != "")
                {
                    unit2 = " " + unit2;
                }

                if (numeric > double.MaxValue)
                {
                    numeric = double.MaxValue;
                }

                int i;
                double db;
                string str = "";
                int index = 0;

                // The whole part is taken by cutting the default string form at the decimal point,
                // so 123.45 gives db = 123.
                str = Convert.ToString(numeric);
                index = str.IndexOf('.');
                if (index > 0)
                {
                    db = double.Parse(str.Substring(0, index));
                }

                else
                {
                    db = double.Parse(str);
                }

                if (db > 0)
                {
                    s = Saynumeric(db) + unit1;
                }
                else
                {
                    s = s + " ZERO" + unit1;
                }


                // The remainder is rounded to two places, so the cents are characters 2 and 3 of a
                // string like 0.45, giving i = 45.
                string str1 = (numeric - db).ToString("0.00");
                i = (str1[2] - '0') * 10 + (str1[3] - '0');

                if (i > 0)
                {
                    s = s + " AND";
                    if (i == 1)
                    {
                        s = s + unit2 + " ONE";
                    }
                    else
                    {
                        s = s + unit2 + Cwords(i, "");
                    }
                }

                s = s + " ONLY.";
                return s;
            }
            catch
            {
                return "";
            }
        }
        #endregion

        #region public static string Saynumeric(double numeric)
        /// <summary>
        /// Spells a value as words: 1005 gives ' ONE THOUSAND AND FIVE' and 2.05 gives ' TWO POINT
        /// ZERO FIVE'. The digit positions below assume the whole part fits in twelve digits.
        /// </summary>
        public static string Saynumeric(Double numeric)
        {
            string strdst = "", str1 = "";
            int i;
            string strdst2 = "";
            int PLUS = 0;
            if (Math.Abs(numeric) < 0.001)
            { 
                strdst2 = " NIL";
                return strdst2;
            }
            if (numeric < 0)
            {
                PLUS = 1;
                numeric = 0 - numeric;
            }
            if (numeric > double.MaxValue)
            {
                numeric = double.MaxValue;
            }
            // Characters 0 to 11 hold the whole digits, 12 the point, and 13 and 14 the decimals;
            // 1005 becomes 000000001005.00.
            strdst = numeric.ToString("000000000000.00");
     

            if ((numeric >= 1) && (numeric < 2))
            {
                str1 = str1 + " ONE";
            }
            else if (numeric >= 2)
            {
                string str2 = "";
               // 十亿
                i = (strdst[0] - '0') * 100 + (strdst[1] - '0') * 10 + (strdst[2] - '0');
                if (i > 0)
                {
                    str2 = Cwords(i, " BILLION");
                    str1 = str1 + str2;
                }
                
                // 百万
                i = (strdst[3] - '0') * 100 + (strdst[4] - '0') * 10 + (strdst[5] - '0');
                if (i > 0)
                {
                    str2 = Cwords(i, " MILLION");
                    str1 = str1 + str2;
                }

                //千
                i = (strdst[6] - '0') * 100 + (strdst[7] - '0') * 10 + (strdst[8] - '0');
                if (i > 0)
                {
                    str2 = Cwords(i, " THOUSAND");
                    str1 = str1 + str2;
                }

                //百
                i = (strdst[9] - '0') * 100 + (strdst[10] - '0') * 10 + (strdst[11] - '0');
                if (i > 0)
                {
                    if (i >= 100)
                    {
                        str2 = Cwords(i,"");
                        str1 = str1 + str2;
                    }
                    else
                    {
                        // str2 is non-empty only when a higher group produced words, so AND goes
                        // before a units group under 100 only after thousands or more: 1005 gives
                        // ONE THOUSAND AND FIVE, but 5 gives FIVE.
                        if (str2 != "")
                        {
                            str2 = " AND"+Cwords(i, "");
                        }
                        else
                        {
                            str2 = Cwords(i, "");
                        }
                        str1 = str1 + str2;                       
                    }
                }
            }
                       
            // Values under 1 skip both branches and are spelled ZERO before any decimals.
            if (str1.CompareTo("") == 0) str1 = str1 + " ZERO";

            i = (strdst[13] - '0') * 10 + (strdst[14 ] - '0');
            if (i > 0)
            {
                str1 = str1 + " POINT";
                str1 = str1 + a[(int)(strdst[(13)]) - 48];
                str1 = str1 + a[(int)(strdst[(14)]) - 48];
            }

            if (PLUS == 1)
                strdst2 = " MINUS ";

            strdst2 = strdst2 + str1;

            return strdst2;                                      
        }
        #endregion


        #region static string Cwords(int i, string s2)
        /// <summary>
        /// Spells one group from 1 to 999 and appends the group word s2. single is the last two
        /// digits when they are under 20, else the units digit, so 342 gives ' THREE HUNDRED AND
        /// FORTY TWO' and 15 gives ' FIFTEEN'.
        /// </summary>
        static string Cwords(int i, string s2)
        {
            string s;
            int t;
            t=i/100;
            int ten = (i % 100)/10;
            int single = (ten < 2) ? (i % 100) : (i % 10);
            string s1 = "";

            if (t == 0)
            {
                // A round ten such as 40 leaves out the units word, which would otherwise add
                // ZERO.
                if (ten > 1 && (single == 0))
                {
                    s1 = string.Format("{0}{1}", b[ten],s2);
                }
                else
                {
                              

                    s1 = string.Format("{0}{1}{2}", b[ten], a[single],s2);
                }
            }
            else
            {
                if (ten != 0 || single != 0)
                {
                    if (ten > 1 && (single == 0))
                    {
                        s1 = string.Format("{0} HUNDRED AND{1}{2}", a[t], b[ten],s2);
                    }
                    else
                    {
                        s1 = string.Format("{0} HUNDRED AND{1}{2}{3}", a[t], b[ten], a[single],s2);
                    }
                }

                else
                {
                    s1 = string.Format("{0} HUNDRED{1}", a[t],s2);
                }
            }

            s = s1;
            return s;
        }
        #endregion

        #endregion


        #region 数字转中文
        static string[] c_a = new string[10] { "零", "壹", "贰", "叁", "肆", "伍", "陆", "柒", "捌", "玖" };
        /// <summary>
        /// Place marks for thousands, hundreds and tens in a four-digit group; units have none.
        /// </summary>
        static string[] c_b = new string[4] { "仟", "佰", "拾", "" };

       # region
        /// <summary>
        /// Whole part from Csaynumeric plus unt1, then non-zero 角 and 分 digits, then 整: 12.34 with
        /// 元 gives 壹拾贰元叁角肆分整, and 0.5 gives 零元伍角整.
        /// </summary>
        public static string Csaytotal(double numeric, string unt1, string unt2)
        {
            try
            {
                string d = "";
                string s1 = "";
                string s2 = "";

                // Amounts below 0.001, including zero and negatives, give an empty string.
                if (numeric < 0.001)
                {
                    d = d + "空";
                    return "";
                }

                if (numeric > double.MaxValue)
                {
                    numeric = double.MaxValue;
                }

                int i;
                double db;
                string str = "";
                int index = 0;

                str = Convert.ToString(numeric);
                index = str.IndexOf('.');
                if (index > 0)
                {
                    // The whole part is parsed as double so large amounts keep their digits
                    // before spelling.
                    db = double.Parse(str.Substring(0, index));
                }
                else
                {
                    db = double.Parse(str);
                }

                d = Csaynumeric(db) + unt1;
                s1 = (numeric - db).ToString("0.00");
                i = s1[2] - '0';

                if (i > 0)
                {
                    s2 = string.Format("{0}{1}",c_a[i],"角");
                    d= d + s2;
                }
                i = s1[3] - '0';

                if (i > 0)
                {
                    s2 = string.Format("{0}{1}", c_a[i], "分");
                    d = d + s2;
                }
                d = d + "整";

                return d;
            }
            catch
            {
                return "";
            }
        }
        #endregion

        #region private static string Csaynumeric(double numeric)
        /// <summary>
        /// Prefixes 负 for negatives and appends 点 with each decimal digit; as in Saynumeric, the
        /// positions assume at most twelve whole digits.
        /// </summary>
        private static string Csaynumeric(Double numeric)
        {
            string d = "";
            string str = "";
            string str2 = "";
            int i;
            int PLUS = 0;
            if (Math.Abs(numeric) < 0.001)
            {
                d = "零";
                return d;
            }
            if (numeric < 0)
            {
                PLUS = 1;
                numeric = 0 - numeric;
            }
            if (numeric > double.MaxValue)
            {
                numeric = double.MaxValue;
            }

            str = numeric.ToString("000000000000.00");
            
           //亿

            if ((numeric >= 1) && (numeric < 2))
            {
                str2 = str2 + c_a[1];
            }
            else if (numeric >= 2)
            {
                // Characters 0 to 3 form the 亿 group, 4 to 7 the 万 group and 8 to 11 the units
                // group. Each later call also passes the last digit of the group before it, so
                // c_cwords can tell whether a zero separates them.
                i = (str[0] - '0') * 1000 + (str[1] - '0') * 100 + (str[2] - '0') * 10 + (str[3] - '0');
                if (i > 0)
                {                    
                    c_cwords(i, ref str2, "亿", 1);
                }

                //万
                i = (str[4] - '0') * 1000 + (str[5] - '0') * 100 + (str[6] - '0') * 10 + (str[7] - '0');
                if (i > 0)
                {
                    c_cwords(i, ref str2, "万", str[3] - '0');
                }


                i = (str[8] - '0') * 1000 + (str[9] - '0') * 100 + (str[10] - '0') * 10 + (str[11] - '0');
                if (i > 0)
                {
                    // For 11000 the 万 group yields 壹万 and this group, whose previous digit is 1,
                    // adds 壹仟. For 100001000 the previous digit is 0, so 零壹仟 follows 壹亿.
                    c_cwords(i, ref str2, "", str[7] - '0');
                }
            }
            if (str2.CompareTo("") == 0) str2 = str2 + "零";

            i = (str[13] - '0') * 10 + (str[14] - '0');
            if (i > 0)
            {
                str2 = str2 + "点";
                str2 = str2 + c_a[(int)(str[(13)]) - 48];
                str2 = str2 + c_a[(int)(str[(14)]) - 48];
            }

            d = "";
            if (PLUS == 1)
                d = "负";

            d = d + str2;
            
            return d;
        }
        #endregion

        #region
        /// <summary>
        /// Appends one four-digit group to s1, then the mark s2. yi, wan, qian and bai take the
        /// thousands, hundreds, tens and units digits, and j is the previous group's last digit.
        /// </summary>
        static void c_cwords(int i, ref string s1, string s2, int j)
        {
            //千
            int yi = i / 1000;
            i = i - (yi * 1000);

            //百
            int wan = i / 100;
            i = i - (wan * 100);

            //拾
            int qian = i / 10;
            i = i - (qian * 10);


            //个
            int bai = i;

          
            string s = "";
            //千
            if (yi != 0)
            {
                // A thousands digit gets 零 only when earlier text exists and the previous group
                // ended in 0.
                if (j == 0 && (string.Compare(s1, "") != 0))
                {
                    s = string.Format("零{0}{1}", c_a[yi], c_b[0]);
                }
                else
                {
                    s = string.Format("{0}{1}", c_a[yi], c_b[0]);
                }
                s1 = s1 + s;               
            }

            //百
            if (wan != 0)
            {
                // s is still empty here only if the thousands digit was 0, so 零 marks the gap
                // after earlier text: 10500 becomes 壹万零伍佰.
                if ((string.Compare(s1, "") != 0) && (string.Compare(s, "") == 0))
                {
                    s = string.Format("零{0}{1}", c_a[wan], c_b[1]);
                }

                else
                {
                    s = "";
                    s = string.Format("{0}{1}{2}", s, c_a[wan], c_b[1]);
                }

                s1 = s1 + s;
            }

            //拾
            if (qian != 0)
            {
                // The tens digit gets 零 after a non-zero thousands and a zero hundreds (1010 gives
                // 壹仟零壹拾), or when it starts the group after earlier text.
                if ((yi != 0 && wan == 0) || (yi == 0 && wan == 0 && string.Compare(s1, "") != 0))
                {
                    s = string.Format("零{0}{1}", c_a[qian], c_b[2]);
                }

                else
                {
                    s = "";
                    s = string.Format("{0}{1}{2}", s, c_a[qian], c_b[2]);
                }
                s1 = s1 + s;
            }

            //个
            if (bai != 0)
            {
                // The units digit gets 零 when a higher place is set but the tens is 0 (1005 gives
                // 壹仟零伍), or when it is the group's only digit after earlier text.
                if ((yi != 0 || wan != 0) && qian == 0 || ((yi == 0 && wan == 0 && qian == 0) && string.Compare(s1, "") != 0))
                {
                    s = string.Format("零{0}{1}", c_a[bai], c_b[3]);
                }

                else
                {
                    s = "";
                    s = string.Format("{0}{1}{2}", s, c_a[bai], c_b[3]);
                }
                s1 = s1 + s;
            }
            s1 = s1 + s2;
        }
        #endregion

        #endregion
    }
}
