/*
 * Loads XSLT stylesheets stored as resources in the UI resource module and applies them to XML
 * text. Read loads the module with Win32 calls and copies the named resource into a managed byte
 * array. It then checks for and drops the UTF-8 byte order mark before returning the text.
 * Transform and TransformWithPage parse the XML, compile the stylesheet returned by Read with
 * XslTransform, write the output to memory and decode it as UTF-8. TransformWithPage also passes
 * "name,value" strings as stylesheet parameters.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Web.UI;


namespace Sydelia.SimTradeV4.Client.Utility
{
	public class XsltReader
	{        
        /// <summary>
        /// Win32 entry points that Read uses to open the module, find a resource, get its size,
        /// load it, copy it and release it afterwards.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto, SetLastError = true)] 
        public static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("Kernel32.dll", EntryPoint = "LoadLibraryEx")]
        public static extern IntPtr InternalLoadLibraryEx(string lpfFileName, IntPtr hFile, int dwFlags);

        [DllImport("Kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);
        //上面这三个函数是用于导入动态链接库资源的函数

        [DllImport("Kernel32.dll")]
        private static extern IntPtr FindResource(IntPtr hModule, string lpName, int lpType);//此函数是用于查找资源名称的

        [DllImport("Kernel32.dll")]
        public static extern int SizeofResource(IntPtr hModule, IntPtr hResInfo);//此函数是用于得到资源大小的

        [DllImport("Kernel32.dll")]
        public static extern IntPtr LoadResource(IntPtr hModule, IntPtr hResInfo);//得到资源所在的指针句柄

        [DllImport("Kernel32.dll")]
        public static extern int FreeResource(IntPtr hglbResource);//此函数可以忽略，是系统自动调用的

        [DllImport("Kernel32.dll")]
        public static extern void CopyMemory(IntPtr Destination, IntPtr Source, int Length);//此函数是作复制用的，原码为#define CopyMemory RtlCopyMemory.lib Kernel32.lib
		
        public static string Read(string xsltFileName)
        {
            IntPtr Instance;
            // Win32Windows is the Windows 9x family, which uses plain LoadLibrary; every other
            // platform loads the module through LoadLibraryEx with flag 2.
            if (Environment.OSVersion.Platform == PlatformID.Win32Windows)
            {
                Instance = LoadLibrary(PathManager.UIResourceFile);
            }
            else
            {
                Instance = InternalLoadLibraryEx(PathManager.UIResourceFile, IntPtr.Zero, 2);
            }            

            IntPtr rc;
            // The name is upper-cased before the lookup with resource type 23.
            rc = FindResource(Instance, xsltFileName.ToUpper(), 23);//得到资源的编号
            int ResourceSize;
            ResourceSize = SizeofResource(Instance, rc);//取得资源的Size
            IntPtr res;
            res = LoadResource(Instance, rc);//得到句柄
            // The buffer is exactly the size of the resource; it is pinned only for the copy and
            // unpinned straight after.
            byte [] lyFileBuff = new byte[ResourceSize];//这里，你应该声明一个足够大的 字节数组
            GCHandle gch=GCHandle.Alloc(lyFileBuff, GCHandleType.Pinned);
            IntPtr pResource= Marshal.UnsafeAddrOfPinnedArrayElement(lyFileBuff, 0);
            CopyMemory(pResource, res, ResourceSize);//复制过来
            gch.Free();

            // Both handles are released before decoding, since the data now lives in the managed
            // array.
            FreeResource(res);//释放指针
            FreeLibrary(Instance);//释放句柄

            // The first three bytes must be 239, 187 and 191, the UTF-8 byte order mark, and
            // decoding starts after them. A resource without the mark, or shorter than three
            // bytes, throws a format error that names the file.
            if ((lyFileBuff.Length>=3)
                &&(lyFileBuff[0]==239)
                &&(lyFileBuff[1]==187)
                &&(lyFileBuff[2]==191))
            {
                return Encoding.UTF8.GetString(lyFileBuff,3,lyFileBuff.Length-3);
            }
            else
                throw new Exception(string.Format("文件 {0} 格式错误。",xsltFileName));
        }

		/// <summary>
		/// 根据XML文档和XSLT文档得到转换后HTML文本
		/// </summary>
		/// <param name="xmlData">XML数据</param>
		/// <param name="xsltFileName">XSLT文件名，不包括路径</param>
		/// <returns>转换后HTML文本</returns>
		public static string Transform(string xmlData, string xsltFileName)
		{
		    XmlDocument xmlDoc = new XmlDocument();
            // With XmlResolver set to null, external resources referenced by the input XML are not
            // fetched while it is parsed.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlData);

			XmlDocument xslDoc = new XmlDocument();
            string xsltData = Read(xsltFileName);
            xslDoc.LoadXml(xsltData);
            
			XslTransform xslTransform = new XslTransform();
            xslTransform.Load(xslDoc.CreateNavigator(), null, (Evidence)null);
			
            MemoryStream memStream=new MemoryStream();

            // The output is written to memory as bytes and decoded as UTF-8 below, whatever
            // encoding the stylesheet declares.
            xslTransform.Transform(xmlDoc, null, memStream, null);

            //得到UTF-8的正确字符串，并最后删去byte order mark
            string xsltResult=Encoding.UTF8.GetString(memStream.ToArray());
            // When the decoded text contains U+FEFF, the first character, where a byte order mark
            // written at the start of the stream ends up, is dropped.
            if (xsltResult.IndexOf('\xfeff')!=-1)
            {
                return xsltResult.Substring(1,xsltResult.Length-1);
            }
            else
            {
                return xsltResult;
            }
		}


        /// <summary>
        /// Same steps as Transform, except that each entry in vars becomes a stylesheet parameter.
        /// </summary>
        public static string TransformWithPage(string xmlData, string xsltFileName, params string[] vars)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlData);

            XmlDocument xslDoc = new XmlDocument();
            string xsltData = Read(xsltFileName);
            xslDoc.LoadXml(xsltData);

            XslTransform xslTransform = new XslTransform();
            xslTransform.Load(xslDoc.CreateNavigator(), null, (Evidence)null);                       

            MemoryStream memStream = new MemoryStream();

            XsltArgumentList xsltargs = new XsltArgumentList();
            foreach (string var in vars)
            {
                // Each entry is split on commas: "page,2" adds the parameter page with value "2"
                // in the empty namespace. Text after a second comma is ignored, and an entry with
                // no comma throws IndexOutOfRangeException.
                string[] par = var.Split(',');
                xsltargs.AddParam(par[0], "", par[1]);
            }

            xslTransform.Transform(xmlDoc, xsltargs, memStream, null);

            //得到UTF-8的正确字符串，并最后删去byte order mark
            string xsltResult = Encoding.UTF8.GetString(memStream.ToArray());
            if (xsltResult.IndexOf('\xfeff') != -1)
            {
                return xsltResult.Substring(1, xsltResult.Length - 1);
            }
            else
            {
                return xsltResult;
            }
        }
	}
}
