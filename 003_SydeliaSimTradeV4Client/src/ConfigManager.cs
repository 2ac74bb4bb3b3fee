/*
 * Reads and writes the add entries of the executable's .config file, creating a file with an empty
 * appSettings section on first construction if none exists. Each GetValue and SetValue call
 * reloads the file from disk, and SetValue saves it back, so nothing is cached between calls.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace Sydelia.SimTradeV4.Client
{
	public class ConfigManager
	{
		public ConfigManager()
		{
			string AppPath = System.Windows.Forms.Application.ExecutablePath + ".config";
			if(!File.Exists(AppPath))
			{
				using(FileStream fs = new FileStream(AppPath,FileMode.Create))
				{
					string str = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><configuration><appSettings></appSettings></configuration>";
					byte[] strUTF8 = Encoding.UTF8.GetBytes(str);
					fs.Write(strUTF8,0,strUTF8.Length);
				}
			}
		}
		public string GetValue(string AppKey)
		{
			try
			{
				string AppPath = System.Windows.Forms.Application.ExecutablePath + ".config";
				XmlDocument doc = new XmlDocument();
				doc.Load(AppPath);
				XmlNode node = doc.SelectSingleNode("//appSettings");
				XmlElement element = FindAddElement(node, AppKey);
				// A missing key, a missing value attribute or any load error all give "".
				return element==null?"":element.Attributes["value"].InnerText;				
			}
			catch(Exception ex)
			{
				return "";
			}
		}
		/// <summary>
		/// Updates the matching add element or appends a new one under appSettings; every exception
		/// is swallowed.
		/// </summary>
		public void SetValue(string AppKey, string AppValue)
		{
			try
			{
				string AppPath = System.Windows.Forms.Application.ExecutablePath + ".config";
				XmlDocument doc = new XmlDocument();
				doc.Load(AppPath);
				XmlNode node = doc.SelectSingleNode("//appSettings");

				XmlElement element = FindAddElement(node, AppKey);
				if(element!=null)
				{
					element.SetAttribute("value",AppValue);
				}
				else
				{
					XmlElement subel = doc.CreateElement("add");
					subel.SetAttribute("key",AppKey);
					subel.SetAttribute("value",AppValue);
					node.AppendChild(subel);
				}
				doc.Save(AppPath);
			}
			catch(Exception ex)
			{
			}
		}

		private static XmlElement FindAddElement(XmlNode node, string AppKey)
		{
			// The //add path is evaluated from the document root, so it matches add elements
			// anywhere in the file, not only under node, and the first one with the key wins.
			foreach (XmlNode child in node.SelectNodes("//add"))
			{
				XmlElement candidate = child as XmlElement;
				if (candidate != null && candidate.GetAttribute("key") == AppKey)
				{
					return candidate;
				}
			}
			return null;
		}

		/// <summary>
		/// Holds the shared instance, which Nested's type initializer creates no later than the
		/// first read of Instance.
		/// </summary>
		private class Nested
		{
			internal static readonly ConfigManager instance = new ConfigManager();
		}

		public static ConfigManager Instance
		{
			get
			{
				return Nested.instance;
			}
		}
	}
}
