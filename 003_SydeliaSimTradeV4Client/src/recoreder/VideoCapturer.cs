using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;

namespace recoreder
{
	/// <summary>
	/// 视频采集（摄像头）。No camera is reached on this platform: there are no video input devices,
	/// Preview shows nothing, and Photo gives a blank (black) frame of the size asked for.
	/// </summary>
	public class VideoCapturer : IDisposable
	{
		private int width;
		private int height;

		/// <param name="hwnd">预览窗口。</param>
		/// <param name="device">设备名称或设备路径。</param>
		public VideoCapturer(IntPtr hwnd, int width, int height, int fps, int bpp, string device)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// 视频输入设备：[0] 为名称，[1] 为设备路径，顺序一致。
		/// </summary>
		public static ArrayList[] GetVideoInputDevices()
		{
			return new ArrayList[] { new ArrayList(), new ArrayList() };
		}

		public void Preview()
		{
		}

		public Bitmap Photo()
		{
			return new Bitmap(this.width, this.height, PixelFormat.Format24bppRgb);
		}

		public void Dispose()
		{
		}
	}
}
