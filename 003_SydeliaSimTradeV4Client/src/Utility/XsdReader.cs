/*
 * Reads an XSD stored as a Win32 resource inside a native DLL and returns its text as a stream.
 * Read loads the module, finds the resource by upper-cased name, copies its bytes into a managed
 * array and then releases the resource and the module, so the returned MemoryStream does not
 * depend on the DLL staying loaded. The content must begin with the UTF-8 byte order mark, which
 * is skipped. The two helpers convert between strings and UTF-8 bytes.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace Sydelia.SimTradeV4.Client.Utility
{
    /// <summary>
    /// 从UIResource.DLL中读取存储为资源的XSD
    /// </summary>
    public class XsdReader
    {
        /// <summary>
        /// 打开一个dll文件，加载其中的资源
        /// </summary>
        /// <param name="lpFileName"></param>
        /// <returns></returns>
        [DllImport("Kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string lpFileName);

        /// <summary>
        /// 加载Library
        /// </summary>
        /// <param name="lpfFileName"></param>
        /// <param name="hFile"></param>
        /// <param name="dwFlags"></param>
        /// <returns></returns>
        [DllImport("Kernel32.dll", EntryPoint = "LoadLibraryEx")]
        public static extern IntPtr InternalLoadLibraryEx(string lpfFileName, IntPtr hFile, int dwFlags);

        /// <summary>
        /// 卸载dll文件，并释放其资源
        /// </summary>
        /// <param name="hModule"></param>
        /// <returns></returns>
        [DllImport("Kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// 查找dll中指定名称的特定类型的资源
        /// </summary>
        /// <param name="hModule"></param>
        /// <param name="lpName"></param>
        /// <param name="lpType"></param>
        /// <returns></returns>
        [DllImport("Kernel32.dll")]
        private static extern IntPtr FindResource(IntPtr hModule, String lpName, int lpType);

        /// <summary>
        /// 计算资源大小  
        /// </summary>
        /// <param name="hModule"></param>
        /// <param name="hResInfo"></param>
        /// <returns></returns>
        [DllImport("Kernel32.dll")]
        public static extern int SizeofResource(IntPtr hModule, IntPtr hResInfo);

        /// <summary>
        /// 将资源载入全局内存块  
        /// </summary>
        /// <param name="hModule"></param>
        /// <param name="hResInfo"></param>
        /// <returns></returns>
        [DllImport("Kernel32.dll")]
        public static extern IntPtr LoadResource(IntPtr hModule, IntPtr hResInfo);

        /// <summary>
        /// 释放由LoadResource载入的资源
        /// </summary>
        /// <param name="hglbResource"></param>
        /// <returns></returns>
        [DllImport("Kernel32.dll")]
        public static extern int FreeResource(IntPtr hglbResource);

        /// <summary>
        /// 复制内存块
        /// </summary>
        /// <param name="Destination"></param>
        /// <param name="Source"></param>
        /// <param name="Length"></param>
        [DllImport("Kernel32.dll")]
        public static extern void CopyMemory(IntPtr Destination, IntPtr Source, int Length);

        /// <summary>
        /// 从文件中读取数据流
        /// </summary>
        /// <param name="xsdFileName">xsd文件名(页面xsd文件全部以.xsd结尾)</param>
        /// <returns></returns>
        public static Stream Read(string xsdFileName)
        {
            IntPtr hModule;

            // On the Win32Windows platform the module is loaded with LoadLibrary from
            // UIResourceFile; every other platform uses LoadLibraryEx with flag 0x2 on
            // CertificateResourceFile.
            if (Environment.OSVersion.Platform == PlatformID.Win32Windows)
            {
                hModule = LoadLibrary(PathManager.UIResourceFile);
            }
            else
            {
                hModule = InternalLoadLibraryEx(PathManager.CertificateResourceFile, IntPtr.Zero, 0x00000002);
            }

            // Names are looked up upper-cased, so callers may pass the file name in any case; the
            // resource type is the fixed value 23.
            IntPtr hResInfo = FindResource(hModule, xsdFileName.ToUpper(), 23);
            int length = SizeofResource(hModule, hResInfo);
            IntPtr hresMem = LoadResource(hModule, hResInfo);

            Byte[] byData = new Byte[length];
            // The array is pinned so its address stays fixed while CopyMemory writes into it.
            GCHandle handle = GCHandle.Alloc(byData, GCHandleType.Pinned);
            IntPtr dataptr = Marshal.UnsafeAddrOfPinnedArrayElement(byData, 0);

            CopyMemory(dataptr, hresMem, length);

            // The copy finishes before the pin is released and before the resource and module are
            // freed, because hresMem points into the loaded module.
            handle.Free();
            FreeResource(hresMem);
            FreeLibrary(hModule);

            // Data must start with the UTF-8 byte order mark EF BB BF; the stream begins after
            // those three bytes, and anything else raises an exception naming the file.
            if (byData.Length >= 3 && byData[0] == 0xEF && byData[1] == 0xBB && byData[2] == 0xBF)
            {
                MemoryStream retVal = new MemoryStream(byData, 3, byData.Length - 3);
                return retVal;
            }
            else
            {
                throw new Exception(string.Format("文件 {0} 格式错误。", xsdFileName));
            }
        }

        /// <summary>
        /// 转换成byte[]
        /// </summary>
        /// <param name="xsdString"></param>
        /// <returns></returns>
        public static Byte[] ConverToBytes(String xsdString)
        {
            // Encoding.UTF8.GetBytes writes no byte order mark, so these bytes alone would not
            // pass the check in Read.
            return Encoding.UTF8.GetBytes(xsdString);
        }

        /// <summary>
        /// 转换成String
        /// </summary>
        /// <param name="xsdBytes"></param>
        /// <returns></returns>
        public static String ConvertToString(Byte[] xsdBytes)
        {
            // Decodes as UTF-8; a leading byte order mark in the input stays in the string as
            // U+FEFF.
            return Encoding.UTF8.GetString(xsdBytes);
        }
    }
}
