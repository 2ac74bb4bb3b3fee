/*
 * Runs the updater's progress window and the launch sequence around an Updater. Main refuses to
 * start without command-line arguments, keeps them, and runs the form. On load, the form hides and
 * probes a configured web address; depending on the result and the IsInternet setting, it either
 * opens a server-settings dialog first or goes straight to ShowMainForm and CheckForUpdate.
 * CheckForUpdate configures the Updater, subscribes every event, then calls TryUpdate. Handlers
 * turn events into progressNumber/progressText, which pictureBoxProgress_Paint draws, and they
 * marshal to the form's thread before touching the UI. The run ends through Exit with code 0 or 2,
 * or after starting the client executable.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.Resources;

namespace Sydelia.AutoUpdater
{
    /// <summary>
    /// Summary description for MainForm.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Used as the manifest file name only when no manifesturl setting overrides the server
        /// list.
        /// </summary>
        private const string MANIFEST_FILE_NAME = "manifest.xml";
        /// <summary>
        /// Looked up in the same directory as this assembly when the update finishes.
        /// </summary>
        private const string APPLICATION_EXE_NAME = "SYRANORClient.exe";
        private const string UPDATE_FOLDER_NAME = "Update";

        private System.ComponentModel.IContainer components;
        private Label labelProgressbar;
        private PictureBox pictureBoxProgressNumberStrip;
        private PictureBox pictureBoxProgressNumber;
        private PictureBox pictureBoxProgressBar;
        private PictureBox pictureBoxProgress;

        /// <summary>
        /// Created in CheckForUpdate; the form drives it only through its properties and events.
        /// </summary>
        private Updater updater;

        /// <summary>
        /// Default manifest URL prefixes, replaced in CheckForUpdate when the manifesturl setting
        /// is not empty.
        /// </summary>
        private string[] MANIFEST_URL_PREFIXS = new string[] { 
            "http://update1.example/",
            "http://update2.example/",
            "http://update3.example/"
        };

        /// <summary>
        /// Percentage from 0 to 100, written by UpdateProgressNumber and read by
        /// pictureBoxProgress_Paint to size the bar and choose digits.
        /// </summary>
        private int progressNumber = 0;
        private string progressText = "";
        /// <summary>
        /// Assigned in Main before the form is constructed; every handler that builds a message
        /// reads it.
        /// </summary>
        private static ResourceManager resourceManager;
        /// <summary>
        /// Built in Main with a leading space per argument, then extended with the URL switches
        /// before it is passed to the client.
        /// </summary>
        private static string commandLineArgs = "";

        public MainForm()
        {
            InitializeComponent();
        }

        //当前进度信息
        private void UpdateProgressText(string text)
        {
            this.progressText = text;
            this.InvalidateProgress();
        }

        //当前进度数量
        private void UpdateProgressNumber(long current, long total)
        {
            // Uses long arithmetic before the cast; for example, 512 of 2048 gives 100*512/2048 =
            // 25, and a total of 0 or less shows as 100.
            progressNumber = total <= 0 ? 100 : (int)(100 * current / total);
            this.InvalidateProgress();
        }

        // 更新程序在它自己的线程上报告进度；进度条在窗体的线程上重绘。
        private void InvalidateProgress()
        {
            // BeginInvoke does not wait, so the reporting thread continues while the repaint is
            // queued on the form's thread.
            if (this.InvokeRequired)
                this.BeginInvoke(new MethodInvoker(this.InvalidateProgress));
            else
                this.pictureBoxProgress.Invalidate();
        }

        /// <summary>
        /// Matches SelectDefaultUpdateServer so that method can be passed to Control.Invoke, which
        /// needs a delegate.
        /// </summary>
        private delegate ArrayList SelectDefaultUpdateServerEventHandler(SelectDefaultUpdateServerEventArgs e);
        //选择服务器
        private ArrayList SelectDefaultUpdateServer(SelectDefaultUpdateServerEventArgs e)
        {
            ArrayList arr;
            // With zero or one server the list is returned unchanged and no dialog appears.
            if (e.ServerList.Count < 2)
            {
                arr = e.ServerList;
            }
            else//两台以上服务器询问用户选择
            {
                SelectUpdateServerForm selectServer = new SelectUpdateServerForm(this, e.ServerList);
                selectServer.ShowDialog(this);
                // Exit(0) only asks the message loop to end; this method still runs to its return.
                if (!selectServer.UserSelect)
                    Exit(0);

                // The main form reappears at the dialog's position, where the user just looked.
                this.Location = selectServer.Location;
                this.Show();

                arr = selectServer.Servers;

                selectServer.Dispose();
            }

            return arr;
        }

        //在已登录用户主线程上下文中选择服务器
        private ArrayList Updater_SelectDefaultUpdateServer(object sender, SelectDefaultUpdateServerEventArgs e)
        {
            // Invoke is synchronous, so the updater's thread waits here until the user has chosen
            // and gets the chosen list back as the return value.
            return (ArrayList)this.Invoke(new SelectDefaultUpdateServerEventHandler(this.SelectDefaultUpdateServer), new object[] { e });
        }

        private void Updater_UpdateManifestLoading(object sender, EventArgs e)
        {
            UpdateProgressText(resourceManager.GetString("UpdateManifestLoading"));
        }

        private void Updater_FileVerifying(object sender, FileVerifyingEventArgs e)
        {
            // The resource string's format slots receive the current file index and the total file
            // count.
            UpdateProgressText(string.Format(resourceManager.GetString("FileVerifying"), e.FilesIndex, e.FilesTotal));
        }

        private void Updater_UpdateBegin(object sender, EventArgs e)
        {
            UpdateProgressText(resourceManager.GetString("UpdateBegin"));
        }

        private void Updater_Downloading(object sender, DownloadingEventArgs e)
        {
            // The percentage and the byte counts come from the same event, so bar and text stay in
            // step.
            UpdateProgressNumber(e.DownloadedBytes, e.TotalBytes);
            UpdateProgressText(string.Format(resourceManager.GetString("Downloading"), e.DownloadedBytes, e.TotalBytes));
        }

        private void Updater_DownloadCompleted(object sender, EventArgs e)
        {
            UpdateProgressNumber(100, 100);
            UpdateProgressText(resourceManager.GetString("DownloadCompleted"));
        }

        private void Updater_UpdateCompleted(object sender, EventArgs e)
        {
            UpdateProgressNumber(100, 100);
            UpdateProgressText(resourceManager.GetString("UpdateCompleted"));
        }

        private void Updater_UpdateError(object sender, UpdateErrorEventArgs e)
        {
            // 更新程序在它自己的线程上报告错误；错误窗口在窗体的线程上打开。
            if (this.InvokeRequired)
            {
                // Invoke rather than BeginInvoke, so the updater's thread waits until the error
                // window has closed and exit has been requested.
                this.Invoke(new Updater.UpdateErrorEventHandler(Updater_UpdateError), new object[] { sender, e });
                return;
            }
            UpdateProgressNumber(100, 100);
            UpdateProgressText(resourceManager.GetString("UpdateError"));

            StringBuilder sbMessage = new StringBuilder();
            // Checked from the most specific known causes down to a generic message, and each
            // branch puts its own URL or path into the text.
            if (e.Cause is UpdateManifestLoadException)//从 Web 服务器读取升级清单文件错误, 403, 404
            {
                UpdateManifestLoadException cause = e.Cause as UpdateManifestLoadException;
                sbMessage.Append(string.Format(resourceManager.GetString("UpdateManifestLoadException"), cause.Url));
            }
            else if (e.Cause is DownloadFileException)//从 Web 服务器下载文件错误, 403, 404
            {
                DownloadFileException cause = e.Cause as DownloadFileException;
                sbMessage.Append(string.Format(resourceManager.GetString("DownloadFileException"), cause.Url));
            }
            else if (e.Cause is UnzipException)//解压缩 Zip 文件错误, Permission denied
            {
                UnzipException cause = e.Cause as UnzipException;
                sbMessage.Append(string.Format(resourceManager.GetString("UnzipException"), cause.DestPath));
            }
            else
            {
                sbMessage.Append(string.Format(resourceManager.GetString("UpdateException")));
            }

            // The error window gets the message, the pocibbaikeurl setting and the original
            // exception, and is modal; the process exits with code 0 once it closes.
            new ErrorForm(sbMessage.ToString(), ConfigManager.Instance.GetValue("pocibbaikeurl"), e.Cause).ShowDialog();
            Exit(0);
        }

        private void Updater_Restart(object sender, EventArgs e)
        {
            // Exit code 2 separates a restart request from every other ending, which exits with 0.
            Exit(2);
        }

        private void Updater_RunApplication(object sender, EventArgs e)
        {
            try
            {
                UpdateProgressNumber(100, 100);
                UpdateProgressText(resourceManager.GetString("RunApplication"));

                // The client is resolved next to this assembly, and its folder becomes the working
                // directory, so relative paths in the client resolve there.
                string applicationExe = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), APPLICATION_EXE_NAME);

                ProcessStartInfo startInfo = new ProcessStartInfo(applicationExe);
                startInfo.WorkingDirectory = Path.GetDirectoryName(applicationExe);

                // For example, Main arguments "-a x" with settings M and B produce " -a x
                // -pocibmainweburl M -pocibbaikeurl B".
                commandLineArgs = string.Format("{0} {1} {2} {3} {4}", 
                    commandLineArgs,
                    "-pocibmainweburl",
                    ConfigManager.Instance.GetValue("pocibmainweburl"),
                    "-pocibbaikeurl",
                    ConfigManager.Instance.GetValue("pocibbaikeurl")
                );
                
                startInfo.Arguments = commandLineArgs;

                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                // A failed launch is wrapped and reported like any update error, which shows the
                // error window and exits.
                Updater_UpdateError(this, new UpdateErrorEventArgs(new RunApplicationException(APPLICATION_EXE_NAME, ex)));
            }

            // Reached after a successful start too, so the updater always closes once the client
            // has been started.
            Exit(0);
        }

        private delegate void ExitEventHandler(int exitCode);
        private void Exit(int exitCode)
        {
            // Restart 和 RunApplication 来自更新程序的线程；窗体在它们自己的线程上关闭。
            if (this.InvokeRequired)
            {
                // Synchronous, so the calling thread does not go on before the exit code is set.
                this.Invoke(new ExitEventHandler(Exit), new object[] { exitCode });
                return;
            }
            // The exit code is set first, so the process reports it when Application.Run returns
            // in Main.
            System.Environment.ExitCode = exitCode;
            System.Windows.Forms.Application.Exit();
        }

        private void CheckForUpdate()
        {
            this.Show();

            try
            {
                updater = new Updater();

                updater.MainForm = this;

                // Updates are resolved under the directory holding this assembly, with the Update
                // folder given relative to it.
                updater.BasePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                updater.UpdatePath = UPDATE_FOLDER_NAME;
                string configManifesturl = ConfigManager.Instance.GetValue("manifesturl");
                bool flag = false;
                // GetValue returns "" for a missing key, so the null check never decides anything
                // on its own.
                if (configManifesturl != null && configManifesturl != "")
                {
                    // Prefixes are separated by '*'; for example, "a*b" gives two prefixes, and
                    // the manifest file name is then left empty.
                    this.MANIFEST_URL_PREFIXS = configManifesturl.Split('*');
                    flag = true;
                }

                updater.ManifestFileName = flag ? string.Empty : MANIFEST_FILE_NAME;
                updater.ManifestUrlPrefixs = MANIFEST_URL_PREFIXS;

                // All handlers are attached before TryUpdate, so no event raised during the update
                // is missed.
                updater.SelectDefaultUpdateServer += new Updater.SelectDefaultUpdateServerEventHandler(Updater_SelectDefaultUpdateServer);
                updater.UpdateManifestLoading += new EventHandler(Updater_UpdateManifestLoading);
                updater.FileVerifying += new Updater.FileVerifyingEventHandler(Updater_FileVerifying);
                updater.UpdateBegin += new EventHandler(Updater_UpdateBegin);
                updater.Downloading += new Updater.DownloadingEventHandler(Updater_Downloading);
                updater.DownloadCompleted += new EventHandler(Updater_DownloadCompleted);
                updater.UpdateCompleted += new EventHandler(Updater_UpdateCompleted);
                updater.UpdateError += new Updater.UpdateErrorEventHandler(Updater_UpdateError);
                updater.Restart += new EventHandler(Updater_Restart);
                updater.RunApplication += new EventHandler(Updater_RunApplication);

                updater.TryUpdate();
            }
            catch (Exception e)
            {
                // Exceptions from setup or TryUpdate take the same error path, which shows the
                // error window and exits.
                Updater_UpdateError(this, new UpdateErrorEventArgs(e));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
            this.labelProgressbar = new System.Windows.Forms.Label();
            this.pictureBoxProgressNumberStrip = new System.Windows.Forms.PictureBox();
            this.pictureBoxProgressNumber = new System.Windows.Forms.PictureBox();
            this.pictureBoxProgressBar = new System.Windows.Forms.PictureBox();
            this.pictureBoxProgress = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // labelProgressbar
            // 
            this.labelProgressbar.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(249)), ((System.Byte)(220)), ((System.Byte)(166)));
            this.labelProgressbar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelProgressbar.Location = new System.Drawing.Point(32, 137);
            this.labelProgressbar.Name = "labelProgressbar";
            this.labelProgressbar.Size = new System.Drawing.Size(0, 5);
            this.labelProgressbar.TabIndex = 12;
            // 
            // pictureBoxProgressNumberStrip
            // 
            this.pictureBoxProgressNumberStrip.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.pictureBoxProgressNumberStrip.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxProgressNumberStrip.Image")));
            this.pictureBoxProgressNumberStrip.Location = new System.Drawing.Point(292, 27);
            this.pictureBoxProgressNumberStrip.Name = "pictureBoxProgressNumberStrip";
            this.pictureBoxProgressNumberStrip.Size = new System.Drawing.Size(250, 25);
            this.pictureBoxProgressNumberStrip.TabIndex = 15;
            this.pictureBoxProgressNumberStrip.TabStop = false;
            this.pictureBoxProgressNumberStrip.Visible = false;
            // 
            // pictureBoxProgressNumber
            // 
            this.pictureBoxProgressNumber.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxProgressNumber.Location = new System.Drawing.Point(465, 222);
            this.pictureBoxProgressNumber.Name = "pictureBoxProgressNumber";
            this.pictureBoxProgressNumber.Size = new System.Drawing.Size(54, 27);
            this.pictureBoxProgressNumber.TabIndex = 28;
            this.pictureBoxProgressNumber.TabStop = false;
            this.pictureBoxProgressNumber.Visible = false;
            // 
            // pictureBoxProgressBar
            // 
            this.pictureBoxProgressBar.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(24)), ((System.Byte)(123)), ((System.Byte)(208)));
            this.pictureBoxProgressBar.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxProgressBar.Image")));
            this.pictureBoxProgressBar.Location = new System.Drawing.Point(456, 65);
            this.pictureBoxProgressBar.Name = "pictureBoxProgressBar";
            this.pictureBoxProgressBar.Size = new System.Drawing.Size(93, 86);
            this.pictureBoxProgressBar.TabIndex = 27;
            this.pictureBoxProgressBar.TabStop = false;
            this.pictureBoxProgressBar.Visible = false;
            // 
            // pictureBoxProgress
            // 
            this.pictureBoxProgress.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxProgress.Image")));
            this.pictureBoxProgress.Location = new System.Drawing.Point(45, 195);
            this.pictureBoxProgress.Name = "pictureBoxProgress";
            this.pictureBoxProgress.Size = new System.Drawing.Size(520, 78);
            this.pictureBoxProgress.TabIndex = 30;
            this.pictureBoxProgress.TabStop = false;
            this.pictureBoxProgress.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxProgress_Paint);
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(600, 350);
            this.Controls.Add(this.pictureBoxProgress);
            this.Controls.Add(this.pictureBoxProgressNumber);
            this.Controls.Add(this.pictureBoxProgressBar);
            this.Controls.Add(this.pictureBoxProgressNumberStrip);
            this.Controls.Add(this.labelProgressbar);
            this.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Update";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// STAThread is needed for the Windows Forms dialogs. Without arguments the form never
        /// starts, and only an error message box is shown.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The resource base name must match the embedded resources; a missing string comes
            // back as null and formats as empty text.
            resourceManager = new ResourceManager("Sydelia.AutoUpdater.Launcher", Assembly.GetExecutingAssembly());

            if (args.Length > 0)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    // Each argument is appended after a space; for example, args "-u" and "x" give
                    // " -u x".
                    commandLineArgs = string.Format("{0} {1}", commandLineArgs, args[i]);
                }

                Application.EnableVisualStyles();
                Application.Run(new MainForm());
            }
            else
            {
                MessageBox.Show(resourceManager.GetString("CantRunDirectly"), resourceManager.GetString("Error"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // The form stays hidden until ShowMainForm, so only the server dialog or the progress
            // window is ever visible.
            this.Hide();
            
            this.Text = resourceManager.GetString("Caption");
            UpdateProgressNumber(0, 100);
            UpdateProgressText(resourceManager.GetString("UpdateInitialize"));

            // Check webserviceurl
            bool isCheckinUrl = false;
            string webserviceurl = ConfigManager.Instance.GetValue("pocibmainweburl");
            // An IsInternet value of exactly "0" marks the machine as having no internet access;
            // any other value, or none, counts as online.
            bool isnotinternet = ConfigManager.Instance.GetValue("IsInternet") == "0" ? true : false;
            if (webserviceurl != null && webserviceurl != "")
            {
                try
                {
                    byte[] Result;
                    WebClient MyWebClient = new WebClient();
                    Result = MyWebClient.DownloadData(webserviceurl);
                    string testContent = Encoding.UTF8.GetString(Result);
                    // The probe counts as passed only if the response contains a fixed marker
                    // string; otherwise the server dialog is shown.
                    if (testContent.IndexOf("0EC3894BFCF648348706E67C6504BFD7") == -1)
                    {
                        isCheckinUrl = true;
                    }                    
                }
                catch (Exception)
                {                    
                   // A failed download is treated the same as a missing marker.
                   isCheckinUrl = true;
                }

                // With IsInternet set to "0", a failed probe does not open the server dialog.
                isCheckinUrl = isCheckinUrl && !isnotinternet;
            }
            else
            {
                // With no web address configured, the server dialog is always shown.
                isCheckinUrl = true;
            }
            if (isCheckinUrl)
            {
                // The Closed handler runs when the modal dialog closes and decides whether to go
                // on or exit.
                UpdateManifestServerForm updateServer = new UpdateManifestServerForm();
                updateServer.Closed += new EventHandler(this.UpdateManifestServerForm_Closed);
                updateServer.ShowDialog();
            }
            else
            {
                // 投递执行：Load 结束、窗体线程已为 Invoke 所知之后才开始检查更新
                // （否则在 Mono 上，从更新程序的线程调用 Invoke 会就地执行）。
                this.BeginInvoke(new MethodInvoker(this.ShowMainForm));
            }
        }

        private void ShowMainForm()
        {
            this.Show();
            this.pictureBoxProgressNumber.Visible = true;
            // Called on the form's thread through BeginInvoke, after the form is visible.
            CheckForUpdate();
        }

        private void pictureBoxProgress_Paint(object sender, PaintEventArgs e)
        {
            // Drawing happens on a copy of the background image, which is then copied to the
            // screen in one call; both copies are disposed at the end.
            Bitmap bitmap = new Bitmap(pictureBoxProgress.Image);
            Graphics graphics = Graphics.FromImage(bitmap);
            Image progressBar = pictureBoxProgressBar.Image;
            // The bar image is cropped from the left to the percentage; at 40% with a 500-pixel
            // bar, 200 pixels are drawn.
            int width = (int)(this.progressNumber * progressBar.Width / 100d);
            int height = progressBar.Height;

            graphics.DrawImage(progressBar, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);

            Image numberStrip = pictureBoxProgressNumberStrip.Image;
            // Slots for hundreds, tens, units and a 30-pixel trailing glyph; digit d is taken from
            // the strip at x = d*22-1.
            Rectangle p0 = new Rectangle(412, 25, 22, 25);
            Rectangle p1 = new Rectangle(430, 25, 22, 25);
            Rectangle p2 = new Rectangle(451, 25, 22, 25);
            Rectangle p3 = new Rectangle(471, 25, 30, 25);

            if (this.progressNumber == 100)
            {
                // For 100, the hundreds slot takes the digit at x 21 (d=1) and both other slots
                // take x -1 (d=0).
                graphics.DrawImage(numberStrip, p0, 21, 0, 22, 25, GraphicsUnit.Pixel);
                graphics.DrawImage(numberStrip, p1, -1, 0, 22, 25, GraphicsUnit.Pixel);
                graphics.DrawImage(numberStrip, p2, -1, 0, 22, 25, GraphicsUnit.Pixel);
            }
            else
            {
                if (this.progressNumber > 9)
                {
                    // For 47, the tens slot reads x 4*22-1 = 87 and the units slot reads x 7*22-1
                    // = 153.
                    graphics.DrawImage(numberStrip, p1, this.progressNumber / 10 * 22 - 1, 0, 22, 25, GraphicsUnit.Pixel);
                    graphics.DrawImage(numberStrip, p2, (this.progressNumber - 10 * (this.progressNumber / 10)) * 22 - 1, 0, 22, 25, GraphicsUnit.Pixel);
                }
                else
                {
                    // Below 10 only the units slot is drawn; for example, 5 reads x 109.
                    graphics.DrawImage(numberStrip, p2, this.progressNumber * 22 - 1, 0, 22, 25, GraphicsUnit.Pixel);
                }
            }
            // The trailing glyph at source x 219 is drawn at every percentage.
            graphics.DrawImage(numberStrip, p3, 219, 0, 30, 25, GraphicsUnit.Pixel);

            graphics.DrawString(this.progressText, this.Font, Brushes.White, new PointF(20, 31));

            e.Graphics.DrawImage(bitmap, 0, 0);
            graphics.Dispose();
            bitmap.Dispose();
        }

        private void UpdateManifestServerForm_Closed(object sender, EventArgs e)
        {
            // The server dialog must have saved a manifesturl; if none is set, the updater exits
            // with code 0 instead of updating.
            string configManifesturl = ConfigManager.Instance.GetValue("manifesturl");
            if (configManifesturl == null || configManifesturl == "")
            {
                Exit(0);
            }
            else
            {
                this.BeginInvoke(new MethodInvoker(this.ShowMainForm));
            }
        }
    }

    /// <summary>
    /// Carries the destination path that the error handler puts into the unzip error message.
    /// </summary>
    public class UnzipException : Exception
    {
        private string _destPath;

        public string DestPath
        {
            get { return _destPath; }
            set { _destPath = value; }
        }

        public UnzipException(string destPath, Exception ex)
            : base("UnzipException", ex)
        {
            this._destPath = destPath;
        }

        public UnzipException(string destPath)
            : base("UnzipException")
        {
            this._destPath = destPath;
        }
    }

    //文件校验事件参数
    public class FileVerifyingEventArgs : System.EventArgs
    {
        /// <summary>
        /// Event data for each file check; MainForm formats FilesIndex and FilesTotal into the
        /// progress text, and FileName is carried along.
        /// </summary>
        private string _fileName;

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        
        private int _filesIndex;

        public int FilesIndex
        {
            get { return _filesIndex; }
            set { _filesIndex = value; }
        }

        private int _filesTotal;

        public int FilesTotal
        {
            get { return _filesTotal; }
            set { _filesTotal = value; }
        }

        public FileVerifyingEventArgs(string fileName, int filesIndex, int filesTotal)
        {
            this.FileName = fileName;
            this.FilesIndex = filesIndex;
            this.FilesTotal = filesTotal;
        }
    }
}
