/*
 * Holds settings for converting between system time and simulated time, loaded from the
 * application's config settings and reached through one lazily created instance. Each string
 * property stores the raw text and, on set, parses it into its typed field. The text is stored
 * before parsing, so a value that fails to parse still replaces the text while the typed field
 * keeps its old value. GetSimTime and GetSysTime return the time they are given.
 */
using System;

namespace Sydelia.SimTradeV4.Common.Utility
{
    /// <summary>
    /// 时间机器，用于演示线系统时间和运行时间的换算
    /// </summary>
    public class TimeMachine
    {
        /// <summary>
        /// 基准演示时间 
        /// </summary>
        private DateTime baseSimDateTime;
        public String BaseSimDateTime
        {
            get { return baseSimDateTimeString; }
            set
            {
                baseSimDateTimeString = value;
                baseSimDateTime = DateTime.Parse(value);
            }
        }

        /// <summary>
        /// 基准系统时间
        /// </summary>
        private DateTime baseSysDateTime;
        public String BaseSysDateTime
        {
            get { return baseSysDateTimeString; }
            set
            {
                baseSysDateTimeString = value;
                baseSysDateTime = DateTime.Parse(value);
            }
        }


        private Int32[] dateTimeMap;

        /// <summary>
        /// Splits on commas and parses each piece as an int, so "1,2,3" gives {1, 2, 3}; an empty
        /// piece, as in "1,,3", throws FormatException.
        /// </summary>
        public String DateTimeMap
        {
            get { return dateTimeMapString; }
            set
            {
                dateTimeMapString = value;

                String[] dateTimeMapStringArray = value.Split(',');
                dateTimeMap = new int[dateTimeMapStringArray.Length];
                for (int i = 0; i < dateTimeMapStringArray.Length; i++)
                {
                    dateTimeMap[i] = int.Parse(dateTimeMapStringArray[i]);
                }
            }
        }

        /// <summary>
        /// 演示时间和系统时间的比率
        /// </summary>
        private Int32 simDaysInOneSysDay;
        /// <summary>
        /// Stored as an int and returned as its decimal text, so "07" reads back as "7".
        /// </summary>
        public String SimDaysInOneSysDay
        {
            get { return simDaysInOneSysDay.ToString(); }
            set { simDaysInOneSysDay = int.Parse(value); }
        }

        private String baseSimDateTimeString;

        private String baseSysDateTimeString;

        private String dateTimeMapString;

        /// <summary>
        /// 载入配置文件中的时间机器参数
        /// </summary>
        public void Load()
        {
            // Keys are applied in this order; a missing key throws at ToString and stops the load
            // with the earlier settings already applied.
            BaseSysDateTime = System.Configuration.ConfigurationSettings.AppSettings["TimeMachine.BaseSysDateTime"].ToString();
            BaseSimDateTime = System.Configuration.ConfigurationSettings.AppSettings["TimeMachine.BaseSimDateTime"].ToString();
            DateTimeMap = System.Configuration.ConfigurationSettings.AppSettings["TimeMachine.DateTimeMap"].ToString();
            SimDaysInOneSysDay = System.Configuration.ConfigurationSettings.AppSettings["TimeMachine.SimDaysInOneSysDay"].ToString();
        }

        /// <summary>
        /// 根据系统时间得到演示时间
        /// </summary>
        /// <param name="sysDateTime">系统时间</param>
        /// <returns>演示时间</returns>
        public DateTime GetSimTime(DateTime sysDateTime)
        {
	
            return sysDateTime;
        }

        /// <summary>
        /// 根据演示时间得到系统时间
        /// </summary>
        /// <param name="simDateTime">演示时间</param>
        /// <returns>系统时间</returns>
        public DateTime GetSysTime(DateTime simDateTime)
        {
            return  simDateTime;
        }

        /// <summary>
        /// 时间机器的唯一实例
        /// </summary>
        private class Nested
        {
            /// <summary>
            /// Created on the first read of Instance through the nested class's static
            /// initialization, and only once per application domain.
            /// </summary>
            internal static readonly TimeMachine instance = new TimeMachine();
        }
        public static TimeMachine Instance
        {
            get { return Nested.instance; }
        }
    }
}
