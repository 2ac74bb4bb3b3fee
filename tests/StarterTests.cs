/*
 * Tests the update starter end to end. The Starter assembly is copied into a fresh temp folder,
 * and a fake launcher compiled from source goes into its Main folder. Under mono, the starter
 * should rerun the launcher when it exits with 2, after moving the staged Update tree into Main.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using Microsoft.CSharp;
using Xunit;

namespace Sydelia.Tests
{
	public class StarterTests
	{
		// A launcher that records its arguments, stages an update and asks for a restart on its first run.
		const string FakeLauncher = @"
using System.IO;
class FakeLauncher {
	static int Main(string[] args) {
		File.AppendAllText(""runs.txt"", string.Join(""|"", args) + ""\n"");
		if (File.ReadAllLines(""runs.txt"").Length > 1) return 0;
		Directory.CreateDirectory(""../Update/sub"");
		File.WriteAllText(""../Update/sub/new.txt"", ""v2"");
		File.WriteAllText(""../Update/old.txt"", ""v2"");
		return 2;
	}
}";

		[Fact]
		public void RestartsOnExitCodeTwoAfterMovingUpdateIntoMain()
		{
			string root = Path.Combine(Path.GetTempPath(), "starter-" + Guid.NewGuid().ToString("N"));
			string main = Path.Combine(root, "Main");
			Directory.CreateDirectory(main);
			File.WriteAllText(Path.Combine(main, "old.txt"), "v1");
			File.Copy(typeof(Sydelia.AutoUpdater.Starter).Assembly.Location, Path.Combine(root, "Starter.exe"));
			CompilerResults built = new CSharpCodeProvider().CompileAssemblyFromSource(
				new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(main, "Launcher.exe") }, FakeLauncher);
			Assert.Empty(built.Errors);

			Process starter = Process.Start(new ProcessStartInfo("mono", "Starter.exe a b") { WorkingDirectory = root, UseShellExecute = false });
			Assert.True(starter.WaitForExit(60000));

			// The launcher prepends nothing itself, so "/launcher" comes from the starter. On the
			// second run runs.txt has two lines, so the launcher returns 0 and the loop ends.
			Assert.Equal(new[] { "/launcher|a|b", "/launcher|a|b" }, File.ReadAllLines(Path.Combine(main, "runs.txt")));
			// Shows that nested folders of Update are created in Main.
			Assert.Equal("v2", File.ReadAllText(Path.Combine(main, "sub", "new.txt")));
			// Shows that existing files in Main are overwritten.
			Assert.Equal("v2", File.ReadAllText(Path.Combine(main, "old.txt")));
			Assert.False(Directory.Exists(Path.Combine(root, "Update")));
			Directory.Delete(root, true);
		}
	}
}
