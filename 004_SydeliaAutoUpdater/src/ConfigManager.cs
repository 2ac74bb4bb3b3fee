 /*
  * Reads and writes key/value pairs in the XML settings file that sits next to the running
  * executable, named after it with ".config" appended. The constructor creates a minimal file with
  * an empty appSettings section if none exists. Each GetValue and SetValue call reloads the whole
  * file, and SetValue saves it straight back. All failures are swallowed, so GetValue returns an
  * empty string instead of throwing.
  */
 using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace Sydelia.AutoUpdater
{
    public class ConfigManager
    {
        public static ConfigManager Instance
        {
            // The nested class holds the shared instance, so it is constructed the first time
            // Instance is read.
            get { return Nested.instance; }
        }

        private class Nested
        {
            internal static readonly ConfigManager instance = new ConfigManager();
        }

        public ConfigManager()
        {
            // The path is the executable path plus ".config"; for example, App.exe gives
            // App.exe.config.
            string configFile = Application.ExecutablePath + ".config";
            if (!File.Exists(configFile))
            {
                using (FileStream fs = new FileStream(configFile, FileMode.Create))
                {
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\" ?><configuration><appSettings></appSettings></configuration>");
                    fs.Write(bytes, 0, bytes.Length);
                }
            }
        }

        public string GetValue(string AppKey)
        {
            try
            {
                string configFile = Application.ExecutablePath + ".config";
                XmlDocument doc = new XmlDocument();
                doc.Load(configFile);
                XmlNode node = doc.SelectSingleNode("//appSettings");

                // Covers a missing file, bad XML, or a missing value attribute; callers compare
                // the result to "", never to null.
                XmlElement element = (XmlElement)node.SelectSingleNode("//add[@key='" + AppKey + "']");
                if (element != null)
                    return element.Attributes["value"].InnerText;
                else
                    return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public void SetValue(string AppKey, string AppValue)
        {
            try
            {
                string configFile = Application.ExecutablePath + ".config";
                // The file is recreated here as well, in case it was deleted after the constructor
                // ran.
                if (!File.Exists(configFile))
                {
                    using (FileStream fs = new FileStream(configFile, FileMode.Create))
                    {
                        byte[] bytes = System.Text.Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\" ?><configuration><appSettings></appSettings></configuration>");
                        fs.Write(bytes, 0, bytes.Length);
                    }
                }

                XmlDocument doc = new XmlDocument();
                doc.Load(configFile);
                XmlNode node = doc.SelectSingleNode("//appSettings");

                XmlElement element1 = (XmlElement)node.SelectSingleNode("//add[@key='" + AppKey + "']");
                // An existing key is overwritten in place; a new key is appended as an add element
                // under appSettings.
                if (element1 != null)
                {
                    element1.SetAttribute("value", AppValue);
                }
                else
                {
                    XmlElement element2 = doc.CreateElement("add");
                    element2.SetAttribute("key", AppKey);
                    element2.SetAttribute("value", AppValue);
                    node.AppendChild(element2);
                }
                // Any error while loading or saving is ignored, so a failed write leaves no trace
                // for the caller.
                doc.Save(configFile);
            }
            catch (Exception)
            {
            }
        }
    }
}
