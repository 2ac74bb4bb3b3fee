/*
 * Entry point of a launcher that allows one instance per install folder. It starts
 * Main\Launcher.exe beside itself with "/launcher" plus its own arguments, and waits for it to
 * exit. After each exit, any files in the Update folder beside the launcher are moved over the
 * Main folder, and the child is started again if its exit code was 2. Any exception reaching Main
 * is shown in ErrorForm with an empty help address, which hides its Find Solution button.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using Sydelia.AutoUpdater;
using System.Reflection;
using System.Threading;

namespace Sydelia.AutoUpdater
{
	/// <summary>
	/// Starter 的摘要说明。
	/// </summary>
	public class Starter
	{
		const string APPLICATION_EXE_NAME = "Launcher.exe";
		const string APPLICATION_FOLDER_NAME = "Main";
		const string UPDATE_FOLDER_NAME = "Update";

		private static string _commandLineArgs = "/launcher";
		private static string _applicationExeFullName = null;
		private static string _updatePath = null;

		private static ResourceManager resourceManager = null;
		/// <summary>
		/// Kept in a static field so the named mutex stays referenced and owned while the child
		/// program runs.
		/// </summary>
		private static Mutex _instanceMutex = null;

		[STAThread]
		static void Main(string[] args)
		{
			try
			{
				resourceManager = new ResourceManager("Sydelia.AutoUpdater.Starter",Assembly.GetExecutingAssembly());

				if (Starter.HasAInstanceRun())
				{
					System.Windows.Forms.MessageBox.Show(resourceManager.GetString("MultiInstanceProhibited"),resourceManager.GetString("Prompt"), MessageBoxButtons.OK,MessageBoxIcon.Error);
					return;
				}
				InternalStartProcessAndWait(args);
			}
			catch (Exception ex)
			{
				new ErrorForm(resourceManager.GetString("ReInstall"), string.Empty ,ex).ShowDialog();
			}
		}
		/// <summary>
		/// 通过快捷方式启动主程序进程，将获取快捷方式中的参数传递到主程序，并更新主程序的参数
		/// </summary>
		private static void InternalStartProcessAndWait(string[] args)
		{
			// Each argument is appended after a space. For example, args a and b give "/launcher a
			// b".
			foreach (string arg in args)
				_commandLineArgs = string.Format("{0} {1}",_commandLineArgs,arg);

			string applicationFolderFullPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			_applicationExeFullName = System.IO.Path.Combine(applicationFolderFullPath,System.IO.Path.Combine(APPLICATION_FOLDER_NAME,APPLICATION_EXE_NAME));
			_updatePath = System.IO.Path.Combine(applicationFolderFullPath,UPDATE_FOLDER_NAME);

			Starter.StartProcessAndWait();
		}

		/// <summary>
		/// 判断此程序是否已经运行
		/// </summary>
		private static bool HasAInstanceRun()
		{
			bool result;
			try 
			{
				// The name embeds the startup path with directory separators removed, so only
				// copies started from the same folder collide. createdNew is false when another
				// process already holds the name, and the method returns its negation. If this
				// call throws, a fixed shared name is used instead.
				_instanceMutex = new Mutex(true,string.Format("Sydelia.iTrade.Starter.{0}", System.Windows.Forms.Application.StartupPath.Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "")),out result);
			} 
			catch (Exception) 
			{
				_instanceMutex = new Mutex(true,"Sydelia.iTrade.Starter",out result);
			}
			return !result;
		}

		private static void StartProcessAndWait()
		{
			bool isExitFromMyself = true;
			while (isExitFromMyself)
			{
				//Run Application.
				ProcessStartInfo startInfo = new ProcessStartInfo(_applicationExeFullName);
				startInfo.WorkingDirectory = Path.GetDirectoryName(_applicationExeFullName);
				startInfo.Arguments = _commandLineArgs;

				Process process = Process.Start(startInfo);

				if (process != null)
				{
					process.WaitForExit();
					// Exit code 2 restarts the child after updates are applied. Any other code, or
					// Process.Start returning null, ends the loop and the launcher.
					isExitFromMyself =(process.ExitCode == 2);
					//whether there exists the folder for updating files
					if (Directory.Exists(_updatePath))
						MoveDirectoryFiles(_updatePath,Path.GetDirectoryName(_applicationExeFullName));
				}
				else
					isExitFromMyself = false;
			}
		}

		//将一个文件夹下的文件移动到另一个文件夹中，类似于拷贝、剪切
		private static void MoveDirectoryFiles(string sourcePath,string destinationPath)
		{
			// An existing destination file is deleted first, because File.Move fails when the
			// target exists.
			foreach(string file in Directory.GetFiles(sourcePath))
			{
				string destination = System.IO.Path.Combine(destinationPath,Path.GetFileName(file));
				if (File.Exists(destination))
					File.Delete(destination);
				File.Move(file,destination);
			}
			// Subfolders are recreated under the destination and moved recursively. Each call
			// deletes its own source folder at the end, so the Update folder is gone once a move
			// completes.
			foreach(string folder in Directory.GetDirectories(sourcePath))
			{
				string folderDestination = System.IO.Path.Combine(destinationPath,Path.GetFileName(folder));
				string folderSource = System.IO.Path.Combine(sourcePath ,Path.GetFileName(folder));
				if (!Directory.Exists(folderDestination))
					Directory.CreateDirectory(folderDestination);
				MoveDirectoryFiles(folderSource,folderDestination);
			}

			Directory.Delete(sourcePath,true);
		}
	}
}
