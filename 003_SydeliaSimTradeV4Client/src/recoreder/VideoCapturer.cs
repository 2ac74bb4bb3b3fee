/*
 * Drives a Video for Windows capture window. The constructor resolves the device from the lists
 * GetVideoInputDevices returns, creates a child capture window inside the given parent, connects
 * the driver and sends the requested video format. Preview and Photo then message that window.
 * Dispose disconnects the driver and destroys the window, and it zeroes the handle so a second
 * call does nothing. A failed driver connection disposes the window before throwing.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace recoreder
{
	/// <summary>
	/// 视频采集（摄像头），通过 Video for Windows 的采集窗口（avicap32.dll）：
	/// 连接采集驱动，设置视频格式，在预览窗口中预览，抓取一帧保存为位图。
	/// </summary>
	public class VideoCapturer : IDisposable
	{
		#region avicap32 / user32

		/// <summary>
		/// The capture messages are offsets from WM_USER, sent to the capture window with
		/// SendMessage.
		/// </summary>
		private const int WM_USER = 0x400;
		private const int WM_CAP_DRIVER_CONNECT = WM_USER + 10;
		private const int WM_CAP_DRIVER_DISCONNECT = WM_USER + 11;
		private const int WM_CAP_FILE_SAVEDIBA = WM_USER + 25;
		private const int WM_CAP_SET_VIDEOFORMAT = WM_USER + 45;
		private const int WM_CAP_SET_PREVIEW = WM_USER + 50;
		private const int WM_CAP_SET_PREVIEWRATE = WM_USER + 52;
		private const int WM_CAP_SET_SCALE = WM_USER + 53;
		private const int WM_CAP_GRAB_FRAME_NOSTOP = WM_USER + 61;
		private const int WS_CHILD = 0x40000000;
		private const int WS_VISIBLE = 0x10000000;
		/// <summary>
		/// VfW 最多 10 个采集驱动（索引 0-9）。
		/// </summary>
		private const short MaxDrivers = 10;

		/// <summary>
		/// Sequential layout gives the Win32 bitmap header layout: nine ints and two shorts, 40
		/// bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct BITMAPINFOHEADER
		{
			public int biSize;
			public int biWidth;
			public int biHeight;
			public short biPlanes;
			public short biBitCount;
			public int biCompression;
			public int biSizeImage;
			public int biXPelsPerMeter;
			public int biYPelsPerMeter;
			public int biClrUsed;
			public int biClrImportant;
		}

		[DllImport("avicap32.dll", EntryPoint = "capCreateCaptureWindowA", CharSet = CharSet.Ansi)]
		private static extern IntPtr capCreateCaptureWindow(string lpszWindowName, int dwStyle, int x, int y, int nWidth, int nHeight, IntPtr hwndParent, int nID);

		[DllImport("avicap32.dll", EntryPoint = "capGetDriverDescriptionA", CharSet = CharSet.Ansi)]
		private static extern bool capGetDriverDescription(short wDriverIndex, StringBuilder lpszName, int cbName, StringBuilder lpszVer, int cbVer);

		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		/// <summary>
		/// Passing the header by ref hands its address to the driver as lParam.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref BITMAPINFOHEADER lParam);

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Ansi)]
		private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, string lParam);

		[DllImport("user32.dll")]
		private static extern bool DestroyWindow(IntPtr hWnd);

		#endregion

		/// <summary>
		/// 采集窗口。
		/// </summary>
		private IntPtr hwndCapture = IntPtr.Zero;
		/// <summary>
		/// Used only by Preview, to set the frame interval.
		/// </summary>
		private int fps;

		/// <param name="hwnd">预览窗口。</param>
		/// <param name="device">设备名称，或 GetVideoInputDevices()[1] 中的驱动索引。</param>
		public VideoCapturer(IntPtr hwnd, int width, int height, int fps, int bpp, string device)
		{
			this.fps = fps;

			ArrayList[] devices = GetVideoInputDevices();
			// The device string is tried as a name first, then as an index string. The two lists
			// share one order, so the position found selects the driver number. With drivers at 0
			// and 2, "2" matches position 1.
			int index = devices[0].IndexOf(device);
			if (index < 0)
			{
				index = devices[1].IndexOf(device);
			}
			if (index < 0)
			{
				throw new ArgumentException("未找到视频设备：" + device, "device");
			}

			this.hwndCapture = capCreateCaptureWindow("VideoCapturer", WS_CHILD | WS_VISIBLE, 0, 0, width, height, hwnd, 0);
			if (this.hwndCapture == IntPtr.Zero)
			{
				throw new ApplicationException("不能创建视频采集窗口。");
			}
			// The stored index string is parsed back into the driver number; a zero reply means
			// the connection failed.
			if (SendMessage(this.hwndCapture, WM_CAP_DRIVER_CONNECT, int.Parse(devices[1][index].ToString()), 0) == 0)
			{
				this.Dispose();
				throw new ApplicationException("不能连接视频设备：" + device);
			}

			BITMAPINFOHEADER format = new BITMAPINFOHEADER();
			// Marshal.SizeOf gives 40 here, which is also sent as wParam with the format.
			format.biSize = Marshal.SizeOf(typeof(BITMAPINFOHEADER));
			format.biWidth = width;
			format.biHeight = height;
			format.biPlanes = 1;
			format.biBitCount = (short)bpp;
			// Rows are padded to 4-byte boundaries: 320 pixels at 24 bpp give (7680+31)/32*4 = 960
			// bytes per row, and with a height of 240 that is 230400 bytes.
			format.biSizeImage = ((width * bpp + 31) / 32) * 4 * height;
			SendMessage(this.hwndCapture, WM_CAP_SET_VIDEOFORMAT, format.biSize, ref format);
		}

		/// <summary>
		/// 视频输入设备：[0] 为名称，[1] 为驱动索引（VfW 以索引连接设备），顺序一致。
		/// </summary>
		public static ArrayList[] GetVideoInputDevices()
		{
			ArrayList names = new ArrayList();
			ArrayList indexes = new ArrayList();
			// All ten driver slots are probed, and only those with a description are listed, so a
			// list position can differ from the driver index.
			for (short i = 0; i < MaxDrivers; i++)
			{
				StringBuilder name = new StringBuilder(80);
				StringBuilder version = new StringBuilder(80);
				if (capGetDriverDescription(i, name, name.Capacity, version, version.Capacity))
				{
					names.Add(name.ToString());
					indexes.Add(i.ToString());
				}
			}
			return new ArrayList[] { names, indexes };
		}

		public void Preview()
		{
			// Converts fps into milliseconds per frame: 25 gives 40. Math.Max keeps an fps of 0
			// from dividing by zero.
			SendMessage(this.hwndCapture, WM_CAP_SET_PREVIEWRATE, 1000 / Math.Max(1, this.fps), 0);
			SendMessage(this.hwndCapture, WM_CAP_SET_SCALE, 1, 0);
			SendMessage(this.hwndCapture, WM_CAP_SET_PREVIEW, 1, 0);
		}

		/// <summary>
		/// 抓取一帧：保存为临时的 DIB 文件后读入内存。
		/// </summary>
		public Bitmap Photo()
		{
			string file = Path.GetTempFileName();
			try
			{
				// The save runs only if the grab succeeded, because || stops at the first zero
				// reply.
				if (SendMessage(this.hwndCapture, WM_CAP_GRAB_FRAME_NOSTOP, 0, 0) == 0
					|| SendMessage(this.hwndCapture, WM_CAP_FILE_SAVEDIBA, 0, file) == 0)
				{
					throw new ApplicationException("抓取视频帧失败。");
				}
				// The file is read fully into memory, so the Bitmap does not depend on the file
				// that finally deletes.
				return new Bitmap(new MemoryStream(File.ReadAllBytes(file)));
			}
			finally
			{
				// The temporary file is removed whether the grab succeeds or throws.
				File.Delete(file);
			}
		}

		public void Dispose()
		{
			if (this.hwndCapture != IntPtr.Zero)
			{
				SendMessage(this.hwndCapture, WM_CAP_DRIVER_DISCONNECT, 0, 0);
				DestroyWindow(this.hwndCapture);
				this.hwndCapture = IntPtr.Zero;
			}
		}
	}
}
