// Stand-in for the update servers of the launcher (004 Updater.cs, SpeedTester.cs), made at
// start from the files in a folder (site/update/): manifest.xml listing each file (path, name,
// length, lower-case hex MD5, package length) and two update servers, /update/ and /update2/,
// both served here; one zip package <name>.<md5>.zip per file holding that file; and test.zip
// for the speed test.
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Sydelia.StandInServer
{
	public class UpdateSite
	{
		private static readonly string[] Servers = { "update/", "update2/" };

		// Name under a server ("manifest.xml", "test.zip", "<name>.<md5>.zip") -> content.
		private Hashtable files = new Hashtable();

		public string ManifestUrl;

		public UpdateSite(string folder, string baseUrl)
		{
			ManifestUrl = baseUrl + Servers[0] + "manifest.xml";
			StringBuilder manifest = new StringBuilder("<manifest><updateurl>");
			for (int i = 0; i < Servers.Length; i++)
			{
				manifest.AppendFormat("<url name=\"更新服务器 {0}\">{1}</url>", i + 1, baseUrl + Servers[i]);
			}
			manifest.Append("</updateurl><files>");
			foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
			{
				byte[] data = File.ReadAllBytes(file);
				string name = Path.GetFileName(file);
				string path = Path.GetDirectoryName(file).Substring(folder.Length).TrimStart(Path.DirectorySeparatorChar);
				StringBuilder digest = new StringBuilder();
				foreach (byte b in MD5.Create().ComputeHash(data))
				{
					digest.Append(b.ToString("x2"));
				}
				byte[] package = Zip(name, data);
				files[name + "." + digest + ".zip"] = package;
				manifest.AppendFormat("<file path=\"{0}\" name=\"{1}\" length=\"{2}\" packagelength=\"{3}\" digest=\"{4}\" />",
					SecurityElement.Escape(path), SecurityElement.Escape(name), data.Length, package.Length, digest);
			}
			manifest.Append("</files></manifest>");
			// UTF-8 without a byte order mark: the launcher's LoadXml fails on one.
			files["manifest.xml"] = Encoding.UTF8.GetBytes(manifest.ToString());
			files["test.zip"] = new byte[256 * 1024];
		}

		// The content for a path under one of the servers, or null.
		public byte[] Get(string path)
		{
			foreach (string server in Servers)
			{
				if (path.StartsWith("/" + server))
					return (byte[])files[path.Substring(server.Length + 1)];
			}
			return null;
		}

		private static byte[] Zip(string name, byte[] data)
		{
			MemoryStream zip = new MemoryStream();
			using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
			using (Stream entry = archive.CreateEntry(name).Open())
			{
				entry.Write(data, 0, data.Length);
			}
			return zip.ToArray();
		}
	}
}
