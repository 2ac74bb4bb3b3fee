/*
 * Checks a client install against an XML manifest fetched over HTTP and installs whatever differs,
 * all on one background thread. TryUpdate starts Update, which loads recorded digests of
 * user-writable files from Version.xml, then downloads and parses the manifest, trying each
 * manifest URL in turn. Each listed file is judged current either by a matching recorded digest or
 * by matching length plus MD5. Files that differ get package URLs built from the chosen update
 * servers, are downloaded through WinINet and are unzipped into the update folder, with progress
 * counted across all packages. The _alterableFileList table and its dirty flag are shared by
 * Verify, Unzip and the Version.xml load and save pair, and every stage reports through events
 * raised on the worker thread.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace Sydelia.AutoUpdater
{
    /// <summary>
    /// Callers set BasePath, UpdatePath, ManifestUrlPrefixs and ManifestFileName before TryUpdate;
    /// MainForm is used only as the parent window of the proxy-credential dialog. Every event below
    /// is raised from the worker thread started by TryUpdate, so handlers that touch forms must
    /// marshal to the UI thread themselves.
    /// </summary>
    public class Updater
    {
        public delegate void DownloadingEventHandler(object sender, DownloadingEventArgs e);
        public delegate void FileVerifyingEventHandler(object sender, FileVerifyingEventArgs e);
        public delegate void UpdateErrorEventHandler(object sender, UpdateErrorEventArgs e);
        /// <summary>
        /// Unlike the other handlers, this one returns a value: the server list in the order to
        /// use, whose first element becomes the stored default server.
        /// </summary>
        public delegate ArrayList SelectDefaultUpdateServerEventHandler(object sender, SelectDefaultUpdateServerEventArgs e);

        // INTERNET_FLAG_RELOAD | INTERNET_FLAG_NO_CACHE_WRITE | INTERNET_FLAG_KEEP_CONNECTION
        private const long RequestFlags = 0x84400000L;

        /// <summary>
        /// When true, every server in the ordered list becomes a fallback URL for each package;
        /// when false, each package gets only the first server's URL.
        /// </summary>
        private readonly bool AutoSwitchUpdateServerOnFailer = false;
        /// <summary>
        /// When true and the configured default server is found in the manifest, the
        /// server-selection event is skipped; otherwise the handler is always asked to choose.
        /// </summary>
        private readonly bool AutoUpdateOnDefaultExist = false;
        public Form MainForm;
        /// <summary>
        /// Tried in array order by LoadUpdateManifest until one yields a manifest that parses.
        /// </summary>
        private string[] _manifestUrlPrefixs;
        private string _manifestFileName;
        /// <summary>
        /// Holds UpdateServer objects read from the manifest's updateurl nodes; Update reorders a
        /// copy of it for package downloads.
        /// </summary>
        private ArrayList _updatePackagePrefixs = new ArrayList();
        private string _basePath;
        private string _updatePath;
        /// <summary>
        /// Maps a relative path (manifest path combined with file name) to the digest last recorded
        /// for that alterable file.
        /// </summary>
        private Hashtable _alterableFileList;
        /// <summary>
        /// Set whenever _alterableFileList changes, and only then does SaveAlterableVersionInfo
        /// rewrite Version.xml.
        /// </summary>
        private bool _alterableVersionDirtyFlag;
        /// <summary>
        /// Sum of PackageLength over the packages being downloaded; the denominator of Downloading
        /// progress.
        /// </summary>
        private int _bytesToBeDownloaded = 0;
        /// <summary>
        /// Running count of package bytes read so far across all packages, rewound when a package
        /// retries on another URL.
        /// </summary>
        private int _bytesDownloaded = 0;

        public string ManifestFileName
        {
            get { return _manifestFileName; }
            set { _manifestFileName = value; }
        }
        public string[] ManifestUrlPrefixs
        {
            get { return _manifestUrlPrefixs; }
            set { _manifestUrlPrefixs = value; }
        }

        #region    Properties

        public string UserAgent
        {
            // Sent as the WinINet session agent for both manifest and package requests, and it
            // carries the running application's product version.
            get { return "POCIB AutoUpdater S.W. " + Application.ProductVersion; }
        }

        public string BasePath
        {
            get { return _basePath; }
            set { _basePath = value; }
        }

        public string UpdatePath
        {
            get { return Path.Combine(Directory.GetParent(BasePath).FullName, _updatePath); }
            set { _updatePath = value; }
        }

        public event SelectDefaultUpdateServerEventHandler SelectDefaultUpdateServer;

        #endregion    Properties

        #region    Events

        public event EventHandler UpdateManifestLoading;
        public event FileVerifyingEventHandler FileVerifying;
        public event EventHandler UpdateBegin;
        public event DownloadingEventHandler Downloading;
        public event EventHandler DownloadCompleted;
        public event EventHandler UpdateCompleted;
        public event UpdateErrorEventHandler UpdateError;
        public event EventHandler Restart;
        public event EventHandler RunApplication;

        #endregion    Events

        #region    Public Functions

        //对外暴露的接口
        public void TryUpdate()
        {
            // Returns at once; results arrive only through the events. As a background thread it
            // does not keep the process alive if the application exits mid-update.
            Thread t = new Thread(Update);
            t.IsBackground = true;
            t.Start();
        }

        #endregion    Public Functions

        #region    Private   Functions
        //根据指定Path和多个url，生成完整的下载url
        private string[] BuildUrls(string[] prefixes, string filePath)
        {
            // Produces one URL per prefix, in the same order, so index order of prefixes is the
            // retry order of the resulting URLs.
            string[] urls = new string[prefixes.Length];
            for (int i = 0; i < prefixes.Length; i++)
            {
                // A slash is inserted only when the prefix lacks a trailing / or \: srv/app with
                // x.zip gives srv/app/x.zip, while srv/app/ gives the same without doubling.
                urls[i] = prefixes[i] + (((prefixes[i].EndsWith("/") || (prefixes[i].EndsWith("\\")))) ? "": "/") + filePath;
            }
            return urls;
        }

        //升级核心函数
        private void Update()
        {
            // Order matters: the Version.xml table must be loaded before Verify consults it, and
            // saving straight after Verify persists digests that Verify confirmed for alterable
            // files. When ManifestFileName is empty, the prefixes are used as complete manifest
            // URLs instead of being combined with a file name.
            try
            {
                //先加载修改过的配置文件
                LoadAlterableVersionInfo();

                //检查升级文件，获取需要下载的文件列表
                ArrayList toBeUpdatedFileList = Verify(
                    LoadUpdateManifest(
                    _manifestFileName == string.Empty ? _manifestUrlPrefixs : BuildUrls(_manifestUrlPrefixs, _manifestFileName)));
                //保存可写的文件版本信息
                SaveAlterableVersionInfo();

                // An empty list means every file matched, so the application is launched instead
                // of downloading.
                if (toBeUpdatedFileList.Count > 0)
                {
                    OnUpdateBegin();
                    //选择缺省升级服务器
                    string defaultServerUrl = ConfigManager.Instance.GetValue("defaultupdateurl");
                    // Builds a copy of the server list with the configured default moved to the
                    // front and the rest kept in manifest order.
                    ArrayList _update_Package_Prefixs = new ArrayList();
                    bool exist = false;
                    foreach (UpdateServer updateServer in _updatePackagePrefixs)
                    {
                        // The comparison ignores case, so a stored default of SRV/APP matches a
                        // manifest path of srv/app; that server is flagged Selected.
                        if (string.Compare(updateServer.Path, defaultServerUrl, true) == 0)
                        {
                            exist = true;
                            updateServer.Selected = true;
                            _update_Package_Prefixs.Insert(0, updateServer);
                        }
                        else
                            _update_Package_Prefixs.Add(updateServer);
                    }

                    // The handler sees the reordered list and may return it in a new order; its
                    // first entry is saved as the new default for later runs.
                    if (!exist || !AutoUpdateOnDefaultExist)
                    {
                        _update_Package_Prefixs = OnSelectDefaultUpdateServer(_update_Package_Prefixs);
                        // The returned list must have at least one server; an empty list throws
                        // here and ends in UpdateError.
                        ConfigManager.Instance.SetValue("defaultupdateurl", ((UpdateServer)_update_Package_Prefixs[0]).Path);
                    }
                    // Both branches give every package a Urls array in server priority order,
                    // which DownloadAndUnZipFile walks on failure.
                    if (AutoSwitchUpdateServerOnFailer)
                    {
                        // 如果自动进行升级服务器切换, 先生成优先列表

                        string[] urls = new string[_update_Package_Prefixs.Count];
                        for (int i = 0; i < urls.Length; i++)
                            urls[i] = ((UpdateServer)_update_Package_Prefixs[i]).Path;

                        // 再为每个下载项目生成完整列表
                        foreach (UpdateFileItem item in toBeUpdatedFileList)
                        {
                            // Each package URL is a server prefix plus the name.digest.zip package
                            // name set by LoadUpdateManifest.
                            item.Urls = BuildUrls(urls, item.PackagePathName);
                        }
                    }
                    else
                    {
                        // 如果不需要切换升级服务器，则只生成一组完整的地址

                        foreach (UpdateFileItem item in toBeUpdatedFileList)
                        {
                            // Only the top-priority server is used, so a failed download on it has
                            // no other URL to fall back on.
                            item.Urls = BuildUrls(new string[] { ((UpdateServer)_update_Package_Prefixs[0]).Path },item.PackagePathName);
                        }
                    }

                    //下载升级包
                    DownloadPackages(toBeUpdatedFileList);
                }
                else
                {
                    // Nothing to update, just run the application
                    OnRunApplication();
                }
            }
            catch (Exception ex)
            {
                // Any exception from loading, verifying, saving or server selection ends the run
                // here and is only reported, not rethrown.
                OnUpdateError(ex);
            }
        }

        //下载升级包
        private void DownloadPackages(ArrayList toBeUpdatedFileList)
        {
            try
            {
                //计算升级总字节数
                _bytesDownloaded = 0;
                // Totals are recomputed from PackageLength values in the manifest, e.g. packages
                // of 300 and 700 bytes give a denominator of 1000.
                _bytesToBeDownloaded = 0;
                foreach (UpdateFileItem item in toBeUpdatedFileList)
                {
                    _bytesToBeDownloaded += item.PackageLength;
                }

                //依次下载每一个升级包，并解压
                foreach (UpdateFileItem item in toBeUpdatedFileList)
                {
                    // Packages are handled one at a time in manifest order; an exception stops the
                    // remaining packages and skips the three completion events.
                    DownloadAndUnZipFile(item);
                }
                //下载升级包完成
                OnDownloadCompleted();
                //更新程序更新完成
                OnUpdateCompleted();
                //更新完成，要求重启程序
                OnRestart();
            }
            catch (Exception ex)
            {
                // Download and unzip failures arrive here wrapped as DownloadFileException.
                OnUpdateError(ex);
            }
        }

        //下载并解析升级配置文件
        private ArrayList LoadUpdateManifest(string[] urls)
        {
            // Incremented before each attempt, so inside catch it already tells whether another
            // URL remains.
            int urlIndex = 0;
            string url;
            ArrayList fileList;

            do
            {
                url = urls[urlIndex++];
                OnUpdateManifestDownloading();

                // A new list per attempt discards items parsed from a manifest that failed partway
                // through.
                fileList = new ArrayList();
                IntPtr hSession = IntPtr.Zero;
                IntPtr hConnect = IntPtr.Zero;
                IntPtr hResource = IntPtr.Zero;
                try
                {
                    Uri uri = new Uri(url);
                    // Each attempt opens its own session, connection and request, all released in
                    // finally.
                    hSession = WinINet.InternetOpen(UserAgent, 0, null, null, 0);
                    if (hSession.Equals(IntPtr.Zero))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error(), "InternetOpen failed.");
                    }

                    hConnect = WinINet.InternetConnect(hSession, uri.Host, uri.Port, null, null, WinINet.INTERNET_SERVICE_HTTP, 0, IntPtr.Zero);
                    if (hConnect.Equals(IntPtr.Zero))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error(), "InternetConnect failed.");
                    }

                    // Only host, port and path-with-query from the URL are used; the request goes
                    // through the HTTP service of WinINet.
                    hResource = WinINet.HttpOpenRequest(hConnect, "GET", uri.PathAndQuery, null, null, IntPtr.Zero, RequestFlags, IntPtr.Zero);
                    if (hResource.Equals(IntPtr.Zero))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error(), "HttpOpenRequest failed.");
                    }

                    bool ret;
                    // This loop repeats only when the proxy dialog asks for a retry; every other
                    // path breaks out or throws.
                    while (true)
                    {
                        ret = WinINet.HttpSendRequest(hResource, null, 0, null, 0);
                        if (!ret)
                        {
                            throw new Win32Exception(Marshal.GetLastWin32Error(), "HttpSendRequest failed.");
                        }

                        int statusCode = 0;
                        int statusCodeLength = Marshal.SizeOf(statusCode);
                        int index = 0;
                        // The flag asks for the status as a number written into statusCode rather
                        // than as text.
                        ret = WinINet.HttpQueryInfo(hResource, WinINet.HTTP_QUERY_FLAG_NUMBER | WinINet.HTTP_QUERY_STATUS_CODE, ref statusCode, ref statusCodeLength, ref index);
                        if (!ret)
                        {
                            throw new Win32Exception(Marshal.GetLastWin32Error(), "HttpQueryInfo failed.");
                        }
                        // A 404 and any status outside 200 to 299 throw, which sends control to
                        // the catch and on to the next URL.
                        switch (statusCode) // 进行简单的错误处理
                        {
                            case 404: // 404 File Not Found
                                throw new Win32Exception(404, "404 File Not Found.");
                            case 407: // 407 Requires proxy authentication
                                {
                                    const int FLAGS_ERROR_UI_FILTER_FOR_ERRORS = 0x0001;
                                    const int FLAGS_ERROR_UI_FLAGS_CHANGE_OPTIONS = 0x0002;
                                    const int FLAGS_ERROR_UI_FLAGS_GENERATE_DATA = 0x0004;
                                    const int ERROR_SUCCESS = 0;
                                    const int ERROR_INTERNET_INCORRECT_PASSWORD = 12014;
                                    const int ERROR_INTERNET_FORCE_RETRY = 12032;
                                    const int ERROR_CANCELLED = 1223;
                                    const int ERROR_INVALID_HANDLE = 6;

                                    int dwFlags = FLAGS_ERROR_UI_FILTER_FOR_ERRORS | FLAGS_ERROR_UI_FLAGS_GENERATE_DATA | FLAGS_ERROR_UI_FLAGS_CHANGE_OPTIONS;
                                    // Shows the WinINet credential dialog on MainForm for the
                                    // pending request so the user can enter proxy credentials.
                                    int result = WinINet.InternetErrorDlg(MainForm.Handle, hResource, ERROR_INTERNET_INCORRECT_PASSWORD, dwFlags, IntPtr.Zero);
                                    switch (result)
                                    {
                                        case ERROR_SUCCESS:
                                            throw new Win32Exception(ERROR_CANCELLED, "InternetErrorDlg Cancel button was clicked by the user.");
                                        case ERROR_CANCELLED:
                                            throw new Win32Exception(ERROR_CANCELLED, "InternetErrorDlg was canceled by the user.");
                                        case ERROR_INVALID_HANDLE:
                                            throw new Win32Exception(ERROR_INVALID_HANDLE, "InternetErrorDlg parent window's handle is invalid.");
                                        case ERROR_INTERNET_FORCE_RETRY:
                                            // Here continue applies to the enclosing while loop,
                                            // not the switch, so the request is sent again with
                                            // the new credentials.
                                            continue;
                                        default:
                                            throw new Win32Exception(result, "InternetErrorDlg failed.");
                                    }
                                }
                            default:
                                if (statusCode < 200 || statusCode >= 300)
                                    throw new Win32Exception(statusCode, "HTTP request failed with status " + statusCode + ".");
                                break;
                        }
                        // Reached only after a 2xx status, leaving the send loop to read the body.
                        break;
                    }

                    // The body is read in 1024-byte chunks until InternetReadFile reports zero
                    // bytes, which marks the end of the response.
                    byte[] buffer = new byte[1024]; // 1kb
                    int bytesAvaliable = buffer.Length;
                    int bytesRead = 0;
                    int kbDownloaded = 0;

                    string manifest = null;
                    using (MemoryStream ms = new MemoryStream())
                    {
                        bool endFlag = false;
                        while (!endFlag)
                        {
                            bool internetReadFileResult = WinINet.InternetReadFile(hResource, buffer, bytesAvaliable, ref bytesRead);
                            if (!internetReadFileResult)
                            {
                                throw new Win32Exception(Marshal.GetLastWin32Error(), "InternetReadFile can not read response from \"" + uri + "\"");
                            }
                            if (bytesRead != 0)
                            {
                                ms.Write(buffer, 0, bytesRead);
                                kbDownloaded += bytesRead;
                            }
                            else
                            {
                                endFlag = true;
                            }
                        }

                        // GetBuffer can be longer than the written data, so the byte count limits
                        // decoding; despite its name kbDownloaded holds bytes, not kilobytes.
                        manifest = Encoding.UTF8.GetString(ms.GetBuffer(), 0, kbDownloaded);
                    }

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(manifest);

                    // Server entries parsed here are appended to _updatePackagePrefixs.
                    XmlNodeList urlNodes = xmlDoc.SelectNodes("//updateurl/url");
                    if (urlNodes != null)
                    {
                        if (urlNodes.Count == 0)
                        {
                            // With no url nodes, the server prefix is derived by deleting
                            // manifest.xml from the URL that served the manifest; the replacement
                            // is case-sensitive, so a differently cased name stays in place.
                            _updatePackagePrefixs.Add(new UpdateServer("默认", url.Replace("manifest.xml", "")));
                        }
                        else
                            foreach (XmlNode node in urlNodes)
                            {
                                // A server's display name falls back to its URL text when the name
                                // attribute is absent.
                                _updatePackagePrefixs.Add(
                                        new UpdateServer(node.Attributes["name"] != null ?
                                                         node.Attributes["name"].Value : node.InnerText, node.InnerText));
                            }
                    }
                    else
                    {
                        throw new UpdateManifestParseException(new string[] { url });
                    }

                    XmlNodeList fileNodes = xmlDoc.SelectNodes("//files/file");
                    if (fileNodes != null)
                    {
                        foreach (XmlNode fileNode in fileNodes)
                        {
                            UpdateFileItem fileItem = new UpdateFileItem();

                            // The path, name, length, packagelength and digest attributes are
                            // required; a missing one throws a NullReferenceException and a
                            // non-numeric length a FormatException, both of which move on to the
                            // next manifest URL.
                            fileItem.Path = fileNode.Attributes["path"].Value;
                            // Dropping the first character turns \bin into bin, which Verify needs
                            // because Path.Combine would otherwise discard BasePath in favour of a
                            // rooted path.
                            if (Path.IsPathRooted(fileItem.Path))
                                fileItem.Path = fileItem.Path.Remove(0, 1);

                            // 获取文件的 alterable 属性
                            XmlAttribute attrAlterable = fileNode.Attributes["alterable"];
                            // The alterable flag accepts true in any letter case; absent or any
                            // other value means false.
                            if (attrAlterable != null && attrAlterable.Value.ToLower().Equals("true"))
                            {
                                fileItem.Alterable = true;
                            }
                            else
                            {
                                fileItem.Alterable = false;
                            }

                            fileItem.Name = fileNode.Attributes["name"].Value;
                            fileItem.Length = int.Parse(fileNode.Attributes["length"].Value);
                            fileItem.PackageLength = int.Parse(fileNode.Attributes["packagelength"].Value);
                            fileItem.Digest = fileNode.Attributes["digest"].Value;

                            // Package names encode the digest, e.g. name app.exe with digest d1
                            // gives app.exe.d1.zip.
                            fileItem.PackagePathName = string.Format("{0}.{1}.zip", fileItem.Name, fileItem.Digest);

                            fileList.Add(fileItem);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Error occurred when downloading Manifest.xml
                    // but has more url to try
                    if (urlIndex < urls.Length)
                        continue;
                    // Reached only when the last URL failed; the wrapped exception is the error
                    // from that last attempt.
                    throw new UpdateManifestLoadException(urls, ex);
                }
                finally
                {
                    // Runs before the retry continue or the throw, so each attempt closes its
                    // handles, in reverse order of opening.
                    if (!hResource.Equals(IntPtr.Zero))
                    {
                        WinINet.InternetCloseHandle(hResource);
                    }
                    if (!hConnect.Equals(IntPtr.Zero))
                    {
                        WinINet.InternetCloseHandle(hConnect);
                    }
                    if (!hSession.Equals(IntPtr.Zero))
                    {
                        WinINet.InternetCloseHandle(hSession);
                    }
                }
                // Success on any URL ends the loop; the do-while condition is only reached through
                // continue.
                break;
            } while (true);

            return fileList;
        }

        //加载可写配置文件
        private void LoadAlterableVersionInfo()
        {
            // Resetting here makes each Update run start from whatever Version.xml holds now.
            _alterableVersionDirtyFlag = false;
            _alterableFileList = new Hashtable();
            // Any failure reading or parsing Version.xml leaves the table empty or partial, which
            // only means more files go through full verification.
            try
            {
                string versionConfigFilePath = Path.Combine(BasePath, "Version.xml");
                if (File.Exists(versionConfigFilePath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(versionConfigFilePath);
                    XmlNodeList xmlNodeList = doc.SelectNodes("//file");
                    foreach (XmlNode node in xmlNodeList)
                    {
                        XmlAttribute nameAttr = node.Attributes["name"];
                        XmlAttribute digestAttr = node.Attributes["digest"];
                        // Entries missing either attribute are skipped, and for a repeated name
                        // the last entry wins.
                        if (nameAttr != null && digestAttr != null)
                        {
                            _alterableFileList[nameAttr.Value] = digestAttr.Value;
                        }
                    }
                }
            }
            catch (Exception)
            {
                //do nothing
            }
        }

        //保存可写配置文件
        private void SaveAlterableVersionInfo()
        {
            // Skips the write when nothing changed since LoadAlterableVersionInfo, leaving
            // Version.xml untouched.
            if (!_alterableVersionDirtyFlag)
                return;

            string versionConfigFilePath = Path.Combine(BasePath, "Version.xml");
            StringBuilder versionRes = new StringBuilder();
            versionRes.Append("<version>");
            foreach (string file in _alterableFileList.Keys)
            {
                // Writes the same version/file name/digest layout that LoadAlterableVersionInfo
                // reads back.
                versionRes.Append(
                    string.Format("<file name=\"{0}\" digest=\"{1}\" />", file,
                                  _alterableFileList[file]));
            }
            versionRes.Append("</version>");

            // FileMode.Create replaces any existing Version.xml completely.
            using (FileStream fs = new FileStream(versionConfigFilePath, FileMode.Create))
            {
                byte[] data = Encoding.UTF8.GetBytes(versionRes.ToString());

                fs.Write(data, 0, data.Length);
                fs.Flush();
                fs.Close();
            }
        }

        //比对本地文件与升级配置文件中的信息
        private ArrayList Verify(ArrayList fileItems)
        {
            ArrayList toBeUpdateFiles = new ArrayList();

            int fileIndex = 0;
            foreach (UpdateFileItem item in fileItems)
            {
                // The index passed to handlers is 1-based, running from 1 to the manifest's file
                // count.
                OnFileVerifying(item.Name, ++fileIndex, fileItems.Count);

                bool thisFileIsOK = false;
                // This relative form is also the key used in _alterableFileList and Version.xml.
                string relativePathName = Path.Combine(item.Path, item.Name);
                string fullPathName = Path.Combine(BasePath, relativePathName);
                // A missing file is always scheduled for download. An existing alterable file
                // counts as current when its recorded digest equals the manifest digest, so local
                // edits to it are not overwritten; otherwise the file is checked by length and
                // then by MD5.
                if (File.Exists(fullPathName))
                {
                    //首先校验文件是否被更新过，如果更新过，则米没，否则会更新到原始文件
                    if (item.Alterable && _alterableFileList.Contains(relativePathName) && _alterableFileList[relativePathName].Equals(item.Digest))
                    {
                        thisFileIsOK = true;
                    }
                    //校验文件，检查文件的更改
                    if (!thisFileIsOK &&
                        new FileInfo(fullPathName).Length == item.Length
                        )
                    {
                        //创建MD5验证服务
                        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                        // If the file cannot be opened or read, for example because another
                        // process locks it, it stays marked for download.
                        try
                        {
                            using (FileStream fs = File.Open(fullPathName, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                byte[] computedHash = md5.ComputeHash(fs);
                                StringBuilder sb = new StringBuilder();
                                foreach (byte b in computedHash)
                                {
                                    // The hash becomes lowercase hex, two digits per byte (0x0A
                                    // gives 0a); the comparison is case-sensitive, so manifest
                                    // digests must be lowercase hex to match.
                                    sb.Append(string.Format("{0:x2}", b));
                                }
                                if (sb.ToString().Equals(item.Digest))
                                {
                                    // A matching alterable file has its digest recorded so that
                                    // later runs accept it even after local edits.
                                    if (item.Alterable)
                                    {
                                        _alterableFileList[relativePathName] = item.Digest;
                                        _alterableVersionDirtyFlag = true;
                                    }
                                    thisFileIsOK = true;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // do nothing, just update the package (overwrite)
                        }
                    }
                }

                // Anything not proven current by a digest is returned for download, in manifest
                // order.
                if (!thisFileIsOK)
                {
                    toBeUpdateFiles.Add(item);
                }
            }

            return toBeUpdateFiles;
        }

        //下载并解压文件
        private void DownloadAndUnZipFile(UpdateFileItem item)
        {
            IntPtr hSession = IntPtr.Zero;
            IntPtr hConnect = IntPtr.Zero;
            IntPtr hResource = IntPtr.Zero;
            int urlIndex = 0;
            // Snapshot of progress before this package, so a retry can rewind it.
            int _tmpBytesDownloaded = _bytesDownloaded;
            do
            {
                // With 300 bytes done before this package and a failed first URL at 450, the retry
                // reports progress from 300 again instead of counting the lost bytes twice.
                _bytesDownloaded = _tmpBytesDownloaded;  // Resume @_bytesDownloaded
                // Advanced before the attempt, so the catch can tell whether another URL remains.
                string url = item.Urls[urlIndex++];
                try
                {
                    Uri uri = new Uri(url);
                    hSession = WinINet.InternetOpen(UserAgent, 0, null, null, 0);
                    if (hSession.Equals(IntPtr.Zero))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error(), "InternetOpen failed.");
                    }

                    hConnect = WinINet.InternetConnect(hSession, uri.Host, uri.Port, null, null, WinINet.INTERNET_SERVICE_HTTP, 0, IntPtr.Zero);
                    if (hConnect.Equals(IntPtr.Zero))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error(), "InternetConnect failed.");
                    }

                    hResource = WinINet.HttpOpenRequest(hConnect, "GET", uri.PathAndQuery, null, null, IntPtr.Zero, RequestFlags, IntPtr.Zero);
                    if (hResource.Equals(IntPtr.Zero))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error(), "HttpOpenRequest failed.");
                    }

                    bool ret;
                    while (true)
                    {
                        ret = WinINet.HttpSendRequest(hResource, null, 0, null, 0);
                        if (!ret)
                        {
                            throw new Win32Exception(Marshal.GetLastWin32Error(), "HttpSendRequest failed.");
                        }

                        int statusCode = 0;
                        int statusCodeLength = Marshal.SizeOf(statusCode);
                        int index = 0;
                        ret = WinINet.HttpQueryInfo(hResource, WinINet.HTTP_QUERY_FLAG_NUMBER | WinINet.HTTP_QUERY_STATUS_CODE, ref statusCode, ref statusCodeLength, ref index);
                        if (!ret)
                        {
                            throw new Win32Exception(Marshal.GetLastWin32Error(), "HttpQueryInfo failed.");
                        }
                        switch (statusCode) // 进行简单的错误处理
                        {
                            case 404: // 404 File Not Found
                                throw new Win32Exception(404, "404 File Not Found.");
                            case 407: // 407 Requires proxy authentication
                                {
                                    const int FLAGS_ERROR_UI_FILTER_FOR_ERRORS = 0x0001;
                                    const int FLAGS_ERROR_UI_FLAGS_CHANGE_OPTIONS = 0x0002;
                                    const int FLAGS_ERROR_UI_FLAGS_GENERATE_DATA = 0x0004;
                                    const int ERROR_SUCCESS = 0;
                                    const int ERROR_INTERNET_INCORRECT_PASSWORD = 12014;
                                    const int ERROR_INTERNET_FORCE_RETRY = 12032;
                                    const int ERROR_CANCELLED = 1223;
                                    const int ERROR_INVALID_HANDLE = 6;

                                    int dwFlags = FLAGS_ERROR_UI_FILTER_FOR_ERRORS | FLAGS_ERROR_UI_FLAGS_GENERATE_DATA | FLAGS_ERROR_UI_FLAGS_CHANGE_OPTIONS;
                                    int result = WinINet.InternetErrorDlg(MainForm.Handle, hResource, ERROR_INTERNET_INCORRECT_PASSWORD, dwFlags, IntPtr.Zero);
                                    switch (result)
                                    {
                                        case ERROR_SUCCESS:
                                            throw new Win32Exception(ERROR_CANCELLED, "InternetErrorDlg Cancel button was clicked by the user.");
                                        case ERROR_CANCELLED:
                                            throw new Win32Exception(ERROR_CANCELLED, "InternetErrorDlg was canceled by the user.");
                                        case ERROR_INVALID_HANDLE:
                                            throw new Win32Exception(ERROR_INVALID_HANDLE, "InternetErrorDlg parent window's handle is invalid.");
                                        case ERROR_INTERNET_FORCE_RETRY:
                                            continue;
                                        default:
                                            throw new Win32Exception(result, "InternetErrorDlg failed.");
                                    }
                                }
                            default:
                                if (statusCode < 200 || statusCode >= 300)
                                    throw new Win32Exception(statusCode, "HTTP request failed with status " + statusCode + ".");
                                break;
                        }
                        break;
                    }

                    byte[] buffer = new byte[1024]; // 1kb
                    int bytesAvaliable = buffer.Length;
                    int bytesRead = 0;
                    int kbDownloaded = 0;

                    // The whole package is held in memory before unzipping.
                    MemoryStream ms = new MemoryStream();

                    bool endFlag = false;
                    while (!endFlag)
                    {
                        bool internetReadFileResult = WinINet.InternetReadFile(hResource, buffer, bytesAvaliable, ref bytesRead);
                        if (!internetReadFileResult)
                        {
                            throw new Win32Exception(Marshal.GetLastWin32Error(), "InternetReadFile can not read response from \"" + uri + "\"");
                        }
                        if (bytesRead != 0)
                        {
                            ms.Write(buffer, 0, bytesRead);
                            kbDownloaded += bytesRead;
                            // Progress is global across packages, so handlers see one rising count
                            // against _bytesToBeDownloaded.
                            _bytesDownloaded += bytesRead;

                            OnDownloading(_bytesDownloaded, _bytesToBeDownloaded);
                        }
                        else
                        {
                            endFlag = true;
                        }
                    }

                    // Unzipping sits inside the try, so a corrupt or rejected archive also falls
                    // through to the next URL.
                    Unzip(ms, item);
                }
                catch (Exception ex)
                {
                    // Error occurred when downloading file
                    // but has more url to try
                    if (urlIndex >= item.Urls.Length)
                        // 全部 url 都尝试过了,
                        throw new DownloadFileException(item.Urls, ex);
                    // Try next url
                    continue;
                }
                finally
                {
                    // Handles are closed both before a retry and before the final
                    // DownloadFileException propagates.
                    if (!hResource.Equals(IntPtr.Zero))
                    {
                        WinINet.InternetCloseHandle(hResource);
                    }
                    if (!hConnect.Equals(IntPtr.Zero))
                    {
                        WinINet.InternetCloseHandle(hConnect);
                    }
                    if (!hSession.Equals(IntPtr.Zero))
                    {
                        WinINet.InternetCloseHandle(hSession);
                    }
                }
                // A download and unzip that both succeed end the retry loop.
                break;
            } while (true);
        }

        //解压缩.......sharpziplib
        private void Unzip(Stream zipFileStream, UpdateFileItem item)
        {
            string curFile = "";
            try
            {
                // The stream was just written to, so its position is at the end and must be
                // rewound before reading entries.
                zipFileStream.Position = 0;
                using (ZipInputStream zipStream = new ZipInputStream(zipFileStream))
                {
                    ZipEntry entry;
                    while ((entry = zipStream.GetNextEntry()) != null)
                    {
                        // Entries land under UpdatePath plus the manifest path, not under
                        // BasePath.
                        curFile = Path.Combine(Path.Combine(UpdatePath, item.Path), entry.Name);
                        // Entry names containing .. or a rooted path can resolve elsewhere; any
                        // entry outside UpdatePath aborts the whole package.
                        if (!IsInsideFolder(UpdatePath, curFile))
                        {
                            throw new IOException("Entry \"" + entry.Name + "\" resolves outside the update folder.");
                        }

                        // The directory is created for every entry, so directory entries need no
                        // further handling.
                        Directory.CreateDirectory(Path.GetDirectoryName(curFile));
                        if (!entry.IsDirectory)
                        {
                            // File.Create overwrites a file already in the update folder.
                            using (FileStream fileStream = File.Create(curFile))
                            {
                                byte[] rawData = new byte[10240]; // 10kb
                                int size;
                                while ((size = zipStream.Read(rawData, 0, rawData.Length)) > 0)
                                {
                                    fileStream.Write(rawData, 0, size);
                                }
                                fileStream.Flush();
                                fileStream.Close();
                            }
                        }

                        //如果是可写文件，则更新Version.xml的信息
                        if (item.Alterable)
                        {
                            // Uses the same relative key as Verify and records the manifest digest
                            // for the package's file; it runs once per entry but changes the table
                            // at most once per package.
                            string filename = Path.Combine(item.Path, item.Name);
                            if (!_alterableFileList.Contains(filename) || !_alterableFileList[filename].Equals(item.Digest))
                            {
                                _alterableFileList[filename] = item.Digest;
                                _alterableVersionDirtyFlag = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // curFile names the last entry attempted, or is empty if the archive failed before
                // its first entry.
                throw new UnzipException(curFile, ex);
            }
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // Both paths are normalized to full paths without trailing separators before
            // comparing, with case ignored.
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(full, root, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        #region    Event

        /// <summary>
        /// Each On method raises its event only when a handler is attached, so events without
        /// subscribers are silently skipped.
        /// </summary>
        private void OnUpdateManifestDownloading()
        {
            if (UpdateManifestLoading != null)
                UpdateManifestLoading(this, EventArgs.Empty);
        }

        private void OnFileVerifying(string file, int fileIndex, int fileTotal)
        {
            if (FileVerifying != null)
            {
                FileVerifyingEventArgs e = new FileVerifyingEventArgs(file, fileIndex, fileTotal);
                FileVerifying(this, e);
            }
        }

        private void OnUpdateBegin()
        {
            if (UpdateBegin != null)
                UpdateBegin(this, EventArgs.Empty);
        }

        private void OnDownloading(int downloadedLength, int totalLength)
        {
            if (Downloading != null)
            {
                DownloadingEventArgs e = new DownloadingEventArgs(downloadedLength, totalLength);
                Downloading(this, e);
            }
        }

        private void OnDownloadCompleted()
        {
            if (DownloadCompleted != null)
                DownloadCompleted(this, EventArgs.Empty);
        }

        private void OnUpdateCompleted()
        {
            if (UpdateCompleted != null)
                UpdateCompleted(this, EventArgs.Empty);
        }

        /// <summary>
        /// With no handler the list is used unchanged; with several handlers, the return value of
        /// the last one invoked is the one used.
        /// </summary>
        private ArrayList OnSelectDefaultUpdateServer(ArrayList serverList)
        {
            if (SelectDefaultUpdateServer != null)
                return SelectDefaultUpdateServer(this,
                    new SelectDefaultUpdateServerEventArgs(serverList));
            return serverList;
        }

        private void OnRestart()
        {
            if (Restart != null)
                Restart(this, EventArgs.Empty);
        }

        //更新成功，直接启动程序
        private void OnRunApplication()
        {
            if (RunApplication != null)
                RunApplication(this, EventArgs.Empty);
        }

        /// <summary>
        /// With no UpdateError handler, failures caught in Update and DownloadPackages are dropped
        /// without any other report.
        /// </summary>
        private void OnUpdateError(Exception ex)
        {
            if (UpdateError != null)
            {
                UpdateErrorEventArgs e = new UpdateErrorEventArgs(ex);
                UpdateError(this, e);
            }
        }

        #endregion    Event

        #endregion    Private   Functions
    }

    /// <summary>
    /// Carries an UpdateServer together with an integer speed value, both set only through the
    /// constructor.
    /// </summary>
    public class ItemTestSpeedCompletedEventArgs : EventArgs
    {
        public int Speed;
        public UpdateServer Server;

        public ItemTestSpeedCompletedEventArgs(UpdateServer server, int speed)
        {
            this.Speed = speed;
            this.Server = server;
        }
    }
}
