/*
 * Checks how the updater compares manifest entries with the files on disk, calling its private
 * methods through reflection. Item builds an entry whose length and lowercase hex MD5 match a
 * text's UTF-8 bytes. The test writes files that match or differ from those entries, then loads
 * the alterable version record, runs Verify and saves the record, in that order. A second Updater
 * over the same folder reloads the saved Version.xml.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Sydelia.AutoUpdater;
using Xunit;

namespace Sydelia.Tests
{
	public class LauncherVerifyTests
	{
		static object Call(Updater updater, string name, params object[] args)
		{
			return typeof(Updater).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(updater, args);
		}

		static UpdateFileItem Item(string name, string content, bool alterable)
		{
			byte[] data = Encoding.UTF8.GetBytes(content);
			// File.WriteAllText writes UTF-8 with no byte order mark, so for the same text this
			// digest and length equal the file's; "hello" gives Length 5.
			StringBuilder digest = new StringBuilder();
			foreach (byte b in MD5.Create().ComputeHash(data))
				digest.Append(b.ToString("x2"));
			return new UpdateFileItem { Name = name, Path = "", Length = data.Length, Digest = digest.ToString(), Alterable = alterable };
		}

		[Fact]
		public void QueuesFilesWhoseSizeOrDigestDiffersAndKeepsChangedAlterableFiles()
		{
			string basePath = Path.Combine(Path.GetTempPath(), "verify-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(basePath);
			File.WriteAllText(Path.Combine(basePath, "same.txt"), "hello");
			File.WriteAllText(Path.Combine(basePath, "longer.txt"), "hello!");
			File.WriteAllText(Path.Combine(basePath, "samesize.txt"), "jello");
			File.WriteAllText(Path.Combine(basePath, "settings.xml"), "<a/>");
			Updater updater = new Updater { BasePath = basePath };
			ArrayList items = new ArrayList { Item("same.txt", "hello", false), Item("longer.txt", "hello", false),
				Item("samesize.txt", "hello", false), Item("missing.txt", "x", false), Item("settings.xml", "<a/>", true) };

			Call(updater, "LoadAlterableVersionInfo");
			ArrayList queued = (ArrayList)Call(updater, "Verify", items);
			Call(updater, "SaveAlterableVersionInfo");

			// same.txt matches in size and digest. longer.txt differs in size (6 bytes against 5).
			// samesize.txt has 5 bytes like its entry but another digest. missing.txt has no file.
			// settings.xml matches.
			Assert.Equal(new[] { "longer.txt", "samesize.txt", "missing.txt" }, queued.ToArray().Select(i => ((UpdateFileItem)i).Name));
			Assert.Contains("name=\"settings.xml\"", File.ReadAllText(Path.Combine(basePath, "Version.xml")));

			// The user edits the alterable file: Version.xml still holds the manifest's digest, so it is kept.
			File.WriteAllText(Path.Combine(basePath, "settings.xml"), "<a edited='1'/>");
			updater = new Updater { BasePath = basePath };
			Call(updater, "LoadAlterableVersionInfo");
			Assert.Empty((ArrayList)Call(updater, "Verify", new ArrayList { items[4] }));
			// A new manifest digest for it queues it again.
			Assert.Single((ArrayList)Call(updater, "Verify", new ArrayList { Item("settings.xml", "<b/>", true) }));
			Directory.Delete(basePath, true);
		}
	}
}
