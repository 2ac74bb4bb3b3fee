using System;
using System.IO;
using System.Windows.Forms;

namespace Sydelia.SimTradeV4.Client
{
    public class PathManager
    {
        public static string UIPath
        {
            get
            {
                string language = "Default";
                if (ApplicationManager.Instance.CommonSettings != null)
                {
                    language = ApplicationManager.Instance.CommonSettings.UILanguage;
                }

                // Gives, for example, StartupPath\UI\Default\ with a trailing separator, so a file
                // name can be appended directly.
                string path = String.Format("{0}{1}UI{1}{2}{1}", Application.StartupPath, Path.DirectorySeparatorChar, language);
                return path;
            }
            // Any value assigned here is discarded, because the path is always recomputed.
            set { }
        }

        public static string UIResourcePath
        {
            get
            {
                return String.Format("res://{0}/", UIResourceFile);
            }
        }

        public static string UIResourceFile
        {
            get
            {
                string language = "Default";
                if (ApplicationManager.Instance.CommonSettings != null)
                {
                    language = ApplicationManager.Instance.CommonSettings.UILanguage;
                }

                return String.Format("{0}{1}Sydelia.UIResource.{2}.dll", Application.StartupPath, Path.DirectorySeparatorChar, language);
            }
        }

        public static string CertificateResourceFile
        {
            get
            {
                return String.Format("{0}{1}Sydelia.UIResource.Certificate.dll", Application.StartupPath, Path.DirectorySeparatorChar);
            }
        }

        public static string GetPingZhengFullPath(string filename)
        {
            // Names a resource inside the certificate DLL.
            return String.Format("res://{0}/{1}", CertificateResourceFile, filename);
        }

        public static string GetPingZhengXsdFullPath1(string filename)
        {
            // The XSD is taken from the Certificate/Xsd folder on disk, not from the resource DLL.
            return Path.Combine(System.Windows.Forms.Application.StartupPath, Path.Combine("Certificate/Xsd", filename));
        }
    }
}
