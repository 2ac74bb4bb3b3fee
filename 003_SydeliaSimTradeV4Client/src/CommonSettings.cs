/*
 * Holds client-wide settings such as URLs, product identity, UI language and paths. Some values
 * live in fields, while others are read from ConfigManager.Instance on every access. For LoginUrl,
 * HelpUrl, IsPublicVersion, IsFlash and IEPath, a non-empty config value takes precedence over the
 * built-in field, so the config store must be ready before these getters run. Assigning SiteUrl
 * also overwrites CompanyUrl and UserUrl.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Sydelia.SimTradeV4.Client
{
	public class CommonSettings
	{
		public string BackgroundWebAccessUrl
		{
			get
			{
				return this.BACKGROUND_WEBACCESS_URL;
			}
		}
		public string LoginUrl
		{
			get
			{
                // A missing (null) or empty "loginurl" entry falls back to LOGIN_URL; the lookup
                // is not cached, so each read queries the config again.
                string t = ConfigManager.Instance.GetValue("loginurl");
                if (t != null && t != "")
                { return t; }
                else
                { return this.LOGIN_URL; }
			}
		}
		private string LOGIN_URL = "http://www.tradeclient.example/login.aspx";
		private string HELP_URL = "http://www.tradeclient.example/baike";
		private string BACKGROUND_WEBACCESS_URL = "about:blank";
		private string CONNECTION_STRING = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=POCIBClient.dat;";
        private int isMatch = 0;
        public string ProductName
        {
            get { return productName; }
            set { productName = value; }
        }
        public string ProductVersion
        {
            get { return productVersion; }
            set { productVersion = value; }
        }
        public string ProductId
        {
            get { return productId; }
            set { productId = value; }
        }
        public int IsMatch
        {
            set { isMatch = value; }
            get { return isMatch; }
        }

        private string productName;
        private string productVersion;
        private string productId;

        /// <summary>
        /// Stays 100 until a caller assigns another value.
        /// </summary>
        private int contractValidity=100;
        public int ContractValidity
        {
            set { contractValidity = value; }
            get { return contractValidity; }
        }
        private string _UILanguage = "Default";
		private string pipaPath = "";
		private string _helpurl = "";
        public string UILanguage
        {
            // Maps a code string to a UI resource name: only "1" selects "Default_EN", while "0",
            // "2", any other text and null all select "Default".
            set
            {
                switch (value)
                {
                    case "0":
                        _UILanguage = "Default";
                        break;
                    case "1":
                        _UILanguage = "Default_EN";
                        break;
                    case "2":
                        _UILanguage = "Default";
                        break;
                    default:
                        _UILanguage = "Default";
                        break;
                }
            }
            get { return _UILanguage; }
        }

        /// <summary>
        /// Joins HelpUrl, DocName and ".html", adding "/" only when HelpUrl lacks a trailing slash
        /// or backslash. A base of "docs" or "docs/" with DocName "intro" both give
        /// "docs/intro.html". HelpUrl is read up to twice, and each read consults the config.
        /// </summary>
        public string DocUrlHelp(string DocName)
        {
            if (HelpUrl.EndsWith("\\") || HelpUrl.EndsWith("/"))
            {
                return HelpUrl + DocName + ".html";
            }
            else
            {
                return HelpUrl + "/" + DocName + ".html";
            }
        }

        public int IsPublicVersion  // 判断是否为客户端的外部版本。2-公共版  1-政府版  0--企业版
        {
            get
            {
                // Only whether "IsInternet" is non-empty matters, not its content: any such value
                // yields 1, and a missing or empty entry yields 0.
                int result = 1;
                string Tmpstr1 = ConfigManager.Instance.GetValue("IsInternet");
                if (Tmpstr1 != null && Tmpstr1 != "")
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }

                return result;
            }
        }

        public int IsFlash
        {
            get
            {
                int result = 1;
                // Same rule keyed on "IsFlash": any non-empty entry gives 1, otherwise 0.
                string Tmpstr1 = ConfigManager.Instance.GetValue("IsFlash");
                if (Tmpstr1 != null && Tmpstr1 != "")
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }

                return result;
            }
        } 

		public string ConnectionString
		{
			get
			{
				return this.CONNECTION_STRING;
			}
			set
			{
				this.CONNECTION_STRING = value;
			}
		}
		public string HelpUrl
		{
			get
			{
                // Precedence is a non-empty "helpurl" config entry, then a non-empty value given
                // to the setter, then HELP_URL, so the setter has no visible effect while the
                // config entry is set.
                string temp = ConfigManager.Instance.GetValue("helpurl");

                if (temp != null && temp != "")
                {
                    return temp;
                }
                else
                {
                    if (_helpurl != null && _helpurl != "")
                    {
                        return this._helpurl;
                    }
                    return this.HELP_URL;
                }
			}
			set
			{
				this._helpurl = value;
			}
		}

		private string siteUrl;
		public string SiteUrl
		{
			get
			{
			    return this.siteUrl;
			}
			set
			{
				// Removes exactly one trailing slash or backslash, so "a/" is stored as "a" and
				// "a//" as "a/"; a null value throws on EndsWith.
				if (value.EndsWith("\\") || value.EndsWith("/"))
				{
					this.siteUrl = value.Remove(value.Length -1,1);
				}
				else
				{
					this.siteUrl = value;
				}
				// These receive the untrimmed value, so "/company" and "/user" are appended after
				// any trailing separator that siteUrl itself dropped.
				CompanyUrl = value;
				UserUrl = value;
            }
		}
        private string hrSiteUrl;
		public string HRSiteUrl
		{
			get
			{
                return this.hrSiteUrl;
			}
			set
			{
				if (value.EndsWith("\\") || value.EndsWith("/"))
				{
					this.hrSiteUrl = value.Remove(value.Length -1,1);
				}
				else
				{
					this.hrSiteUrl = value;
				}
			}
		}

		private string jobsSiteUrl;
		public string JobsSiteUrl
		{
			get
			{
				return this.jobsSiteUrl;
			}
			set
			{
				if (value.EndsWith("\\") || value.EndsWith("/"))
				{
					this.jobsSiteUrl = value.Remove(value.Length -1,1);
				}
				else
				{
					this.jobsSiteUrl = value;
				}
			}
		}

		private string askSiteUrl;
		public string AskSiteUrl
		{
			get
			{
				return this.askSiteUrl;
			}
			set
			{
				if (value.EndsWith("\\") || value.EndsWith("/"))
				{
					this.askSiteUrl = value.Remove(value.Length -1,1);
				}
				else
				{
					this.askSiteUrl = value;
				}
			}
		}

		private string companyUrl;
		public string CompanyUrl
		{
			get
			{
				return this.companyUrl;
			}
			set
			{
				this.companyUrl = value + "/company";
			}
		}

		private string userUrl;
		public string UserUrl
		{
			get
			{
				return this.userUrl;
			}
			set
			{
				this.userUrl = value + "/user";
			}
		}

		private DateTime startTime;
		public DateTime StartTime
		{
			get
			{
				return this.startTime;
			}
			set
			{
				this.startTime = value;
			}
		}

		private string _IEPath;
		public string IEPath
		{
			get
			{
                // A chrome.exe in a sibling "Google Chrome" folder of the startup directory
                // overrides both the cached and the configured path, even one just assigned
                // through the setter.
                string chromeFile = System.IO.Path.Combine(Application.StartupPath, @"../Google Chrome/chrome.exe");
                if (File.Exists(chromeFile))
                    return chromeFile;

                // Loaded lazily from the "IEPatch" key and then cached; if the config returns
                // null, the lookup repeats on the next read.
                if (this._IEPath == null)
                {
                    this._IEPath = ConfigManager.Instance.GetValue("IEPatch");
                }
				return this._IEPath;
			}
			set
			{
                // Persists the path to the config before caching it, so a later session reads it
                // back through the getter.
                ConfigManager.Instance.SetValue("IEPatch", value);
				this._IEPath = value;
			}
		}

        public string PIPAPath
        {
            get 
            {
                return pipaPath;
            }
            set
            {
                pipaPath = value;
            }
        }



	}
}
