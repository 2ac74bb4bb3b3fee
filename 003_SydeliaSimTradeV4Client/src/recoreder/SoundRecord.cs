/*
 * Records from the first DirectSound capture device into an in-memory WAV image of 16-bit, mono,
 * 8000 Hz PCM, and reports the input level through VolumeChanged. StartRecord writes a 44-byte
 * header with zero sizes and creates a 16 KiB circular capture buffer with sixteen 1 KiB
 * notification points. It then starts a thread that waits on the shared AutoResetEvent and starts
 * looping capture. Each signal runs RecordCapturedData, which copies the bytes between the last
 * read offset and the device's read position into the stream. StopRecord ends the thread, drains
 * the remaining data, patches the two size fields and returns the whole file as bytes.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

using Microsoft.DirectX;
using Microsoft.DirectX.DirectSound;

namespace recoreder
{
	/// <summary>
	/// SoundRecord 的摘要说明。
	/// 录音入口
	/// 录制的文件为16位PCM编码，单通道，8K
	/// </summary>
	internal class SoundRecord
	{
		/// <summary>
		/// 16 notification points of 1024 bytes each give a 16384-byte buffer: about 1.02 s at
		/// 16000 bytes per second, with a signal about every 64 ms.
		/// </summary>
		private const int NotifyCount = 16;         //指定时间间隔采集的个数
		/// <summary>
		/// Shared by the capture buffer's notifications, the worker thread and StopRecord;
		/// StopRecord setting it to null is what ends the worker loop.
		/// </summary>
		private AutoResetEvent _notificationEvent;
		/// <summary>
		/// 采集缓冲器的长度
		/// </summary>
		private int _soundBufferSize;
		/// <summary>
		/// 采集设备
		/// </summary>
		private Capture _captureDevice;
		/// <summary>
		/// 采集缓冲器
		/// </summary>
		private CaptureBuffer _captureBuffer = null;
		/// <summary>
		/// 声音文件名*.wav
		/// </summary>
		private string _saveAudioFileName;
		/// <summary>
		/// 采集偏移量
		/// </summary>
		private int _captureBufferOffset = 0;
		/// <summary>
		/// 通知
		/// </summary>
		private Notify _notify;
		/// <summary>
		/// 采集缓冲器中，指定时间长度（指定采集的个数 NotifyCount）的长度
		/// </summary>
		private int _notifyBufferSize = 0;
		/// <summary>
		/// 通知线程
		/// </summary>
		private Thread _notifyThread;
		/// <summary>
		/// 数据长度
		/// </summary>
		private int _waveDataSize = 0;
		/// <summary>
		/// 创建声音文件的内存流
		/// </summary>
		private MemoryStream _waveFileStream;
		/// <summary>
		/// 声音格式
		/// </summary>
		private WaveFormat _waveFormat;
		/// <summary>
		/// 写声音文件的读写器
		/// </summary>
		private BinaryWriter _waveBinaryWriter;

        /// <summary>
        /// 声音电平变化事件
        /// </summary>
        public event VolumeChangedDelegate VolumeChanged;

        /// <summary>
        /// 声音电平变化事件
        /// </summary>
        /// <param name="value"></param>
        private void OnVolumeChanged(int value)
        {
            // Raised on whichever thread runs RecordCapturedData, usually the notification thread,
            // so UI handlers have to marshal to their own thread.
            if (VolumeChanged != null)
            {
                VolumeChanged(value);
            }
        }

		public SoundRecord()
		{
			// The state returned by InitCaptureDevice is discarded here, and _captureDevice stays
			// null when no device exists or creation fails.
			InitCaptureDevice();
			_waveFormat = CreateWaveFormat();
		}

        /// <summary>
        /// 设置生成语音文件名
        /// </summary>
        /// <param name="filename"></param>
        public void SetFileName(string filename)
        { 
            this._saveAudioFileName =filename;
        }
		/// <summary>
		/// 开始录音
		/// </summary>
		public void StartRecord()
		{
			// Order matters: the stream must exist before notifications write to it, and the
			// buffer must exist before Notify is attached to it and capture starts.
			CreateSoundFile();
			CreateCaptureBuffer();
			InitNotifications();
			// Passing true keeps capture looping over the circular buffer until Stop.
			_captureBuffer.Start(true);
		}
        /// <summary>
        /// 停止录音
        /// </summary>
        /// <returns></returns>
        public byte[] StopRecord()
		{
            if ( this._notificationEvent != null )
            {
                // Wakes the worker one last time; nulling the field next makes its loop exit when
                // it checks the field again.
                this._notificationEvent.Set();
                this._notificationEvent = null;
            }

            if ( this._captureBuffer != null )
            {
                this._captureBuffer.Stop();
                // Drains the bytes captured since the last notification; lock(this) keeps this
                // from overlapping with a read the worker is still doing.
                RecordCapturedData();
                _waveBinaryWriter.Seek(4,SeekOrigin.Begin);
                // Offset 4 is the RIFF size, the file length minus 8: the 44-byte header minus 8
                // leaves 36, so 16000 data bytes give 16036.
                _waveBinaryWriter.Write(_waveDataSize + 36);
                _waveBinaryWriter.Seek(40,SeekOrigin.Begin);
                // Offset 40 is the data chunk size, right after the "data" tag.
                _waveBinaryWriter.Write(_waveDataSize);
               
                _waveFileStream.Position = 0;
                byte[] tmp = new byte[_waveFileStream.Length];
                _waveFileStream.Read(tmp,0,tmp.Length);
                _waveBinaryWriter.Close();
                _waveFileStream.Close();
                _waveBinaryWriter = null;
                _waveFileStream = null;
                return tmp;
             }
            // Reached when no capture buffer was ever created.
            return null;
		}
		/// <summary>
		/// 初始化采集设备
		/// </summary>
		/// <returns></returns>
		private CaptureDeviceState InitCaptureDevice()
		{
			CaptureDevicesCollection col= new CaptureDevicesCollection();
			Guid g ;
			if ( col.Count > 0 )
			{
				// Always takes the first device in the system's list.
				g = col[0].DriverGuid;
			}
			else
			{
				return CaptureDeviceState.NoFoundDevice;
			}
			try
			{
				_captureDevice = new Capture( g );
			}
			catch ( DirectXException )
			{
				return CaptureDeviceState.CreatedDeviceFail;
			}
			return CaptureDeviceState.CreatedDeviceSuccess;
		}
		/// <summary>
		/// 生成声音格式
		/// </summary>
		/// <returns></returns>
		private WaveFormat CreateWaveFormat()
		{
			WaveFormat format = new WaveFormat();
			format.FormatTag = WaveFormatTag.Pcm;
			format.SamplesPerSecond = 8000;
			format.BitsPerSample = 16;
			format.Channels = 1;
			// BlockAlign = 1 * (16 / 8) = 2 bytes per frame, and AverageBytesPerSecond = 2 * 8000
			// = 16000.
			format.BlockAlign = (short)(format.Channels * (format.BitsPerSample / 8));
			format.AverageBytesPerSecond = format.BlockAlign * format.SamplesPerSecond;
			return format;
		}
		/// <summary>
		/// 创建采集缓冲器
		/// </summary>
		private void CreateCaptureBuffer()
		{
			CaptureBufferDescription desc = new CaptureBufferDescription();
			desc.Format = _waveFormat;
			_notifyBufferSize = 1024;
			_soundBufferSize = NotifyCount * _notifyBufferSize;
			desc.BufferBytes = _soundBufferSize;
			_captureBuffer = new CaptureBuffer(desc,_captureDevice);
			_captureBufferOffset = 0;
		}
		/// <summary>
		/// 开始通知线程
		/// </summary>
		private void InitNotifications()
		{
			BufferPositionNotify[] posNotify = new BufferPositionNotify[NotifyCount];
			_notificationEvent = new AutoResetEvent(false);
			// New threads are foreground by default, so this one keeps the process alive until
			// StopRecord ends its loop; until capture signals, it just blocks on the event.
			_notifyThread = new Thread(new ThreadStart(AudioDataArrivedThread));
			_notifyThread.Start();

			for(int index = 0;index<posNotify.Length;index++)
			{
				// Each point is the last byte of a 1024-byte block (1023, 2047, ... 16383), so the
				// event fires as each block fills.
				posNotify[index].Offset = _notifyBufferSize + index * _notifyBufferSize - 1;
				posNotify[index].EventNotifyHandle = _notificationEvent.Handle;
			}
			_notify = new Notify(_captureBuffer);
			_notify.SetNotificationPositions(posNotify);
		}
		/// <summary>
		/// 处理采集缓冲器中的数据
		/// </summary>
		private void RecordCapturedData()
		{
			int readPos, capturePos, lockSize;
            lock (this)
            {
                _captureBuffer.GetCurrentPosition(out capturePos, out readPos);
                System.Console.WriteLine(string.Format("currentCapturePosition：{0}", capturePos));
                System.Console.WriteLine(string.Format("currentReadPosition：{0}", readPos));

                // Bytes available since the last read. Example: offset 15360 with readPos 1024
                // gives -14336, and adding 16384 below yields 2048 after the wrap.
                lockSize = readPos - _captureBufferOffset;
                System.Console.WriteLine(string.Format("lockSize：{0}", lockSize));
                if (lockSize == 0)
                {
                    return;
                }
                if (lockSize < 0)
                {
                    //由于采集缓冲器是循环使用的，当readPos小于
                    //_captureBufferOffset时，lockSize是一个小于零的值，
                    //为了采集将要读取的数据长度为正数，加上缓冲器的长度
                    lockSize += _soundBufferSize;
                }
                System.Console.WriteLine(string.Format("lockSize：{0}", lockSize));
                //读取录到的数据，返回类型是Array
                byte[] captureData = (byte[])_captureBuffer.Read(_captureBufferOffset, typeof(byte), LockFlag.FromWriteCursor, lockSize);
                //分析出的频率数组，以便转换到柱状图
                double[] waveReadFrequency = new double[captureData.Length / 4];
                // Steps 4 bytes, which is every second 16-bit mono sample, and stops before the
                // last 4-byte group, whose slot stays 0.
                for (int i = 0, j = 0; i < captureData.Length; i += 4, j++)
                {
                    if (i + 4 >= captureData.Length)
                    {
                        break;
                    }
                    waveReadFrequency[j] = BitConverter.ToInt16(captureData, i);
                }
                

                //计算音频电平
                double maxWaveFrequency = 0;
                // Sums the absolute sample values; dividing by the count and by 32767 gives the
                // mean level as a percent, so a mean of 16384 gives 50.
                foreach (double d in waveReadFrequency)
                {
                    short sh = (short)d;
                    if (sh > 0)
                    {
                        maxWaveFrequency += sh;
                    }
                    else
                    {
                        maxWaveFrequency += -sh;
                    }
                }
                //取平均值，转换为相对于满量程的百分比
                int pt = (int)(maxWaveFrequency / waveReadFrequency.Length / 32767d * 100);
                System.Console.WriteLine(string.Format("电平：{0}", pt));
                OnVolumeChanged(pt);

                // Raw capture bytes are appended after the header unchanged, since the capture
                // format equals the format written in the header.
                _waveBinaryWriter.Write(captureData, 0, captureData.Length);
                _waveDataSize += captureData.Length;

                _captureBufferOffset += ((int)captureData.Length);
                System.Console.WriteLine(string.Format("captureData.Length：{0}", captureData.Length));
                System.Console.WriteLine(string.Format("_captureBufferOffset：{0}", _captureBufferOffset));
                System.Console.WriteLine(string.Format("_soundBufferSize：{0}",_soundBufferSize));
                // Wraps the offset into the circular buffer, so 15360 + 2048 = 17408 becomes 1024.
                _captureBufferOffset %= _soundBufferSize;
                System.Console.WriteLine(string.Format("_captureBufferOffset模：{0}", _captureBufferOffset));
            }
		}
        /// <summary>
        /// 通知线程运行方法
        /// </summary>
		private void AudioDataArrivedThread()
		{
			AutoResetEvent notificationEvent;
			// Copies the field to a local once per pass, so a null written by StopRecord between
			// the check and WaitOne cannot cause a call on null.
			while( (notificationEvent = this._notificationEvent) != null )
			{
				// -1 waits with no timeout.
				notificationEvent.WaitOne( -1,true);
				RecordCapturedData();				
			}
		}
        /// <summary>
        /// 生成输出声音文件
        /// </summary>
		private void CreateSoundFile()
		{
			_waveFileStream = new MemoryStream();
			_waveBinaryWriter = new BinaryWriter(_waveFileStream);
			short blockAlign = 0;
			// For the fixed 16-bit mono format this gives 2, matching BlockAlign; combinations
			// outside the three listed leave 0.
			if ( _waveFormat.BitsPerSample == 8 && _waveFormat.Channels == 1 )
			{
				blockAlign = 1;
			}
			else if ( (_waveFormat.BitsPerSample == 8 && _waveFormat.Channels == 2 ) ||
				( _waveFormat.BitsPerSample == 16 && _waveFormat.Channels == 1 ))
			{
				blockAlign = 2;
			}
			else if ( _waveFormat.BitsPerSample == 16 && _waveFormat.Channels == 2 )
			{
				blockAlign = 4;
			}
			// BinaryWriter's default UTF-8 encoding writes these ASCII characters as one byte
			// each, so each tag takes 4 bytes and the header totals 44.
			_waveBinaryWriter.Write(new char[4]{'R','I','F','F'});
			// RIFF size placeholder at offset 4, patched by StopRecord.
			_waveBinaryWriter.Write((int)0);
			_waveBinaryWriter.Write(new char[4]{'W','A','V','E'});
			_waveBinaryWriter.Write(new char[4]{'f','m','t',' '});
			// The fmt chunk length is 16, followed by format code 1 for PCM.
			_waveBinaryWriter.Write((int)16);
			_waveBinaryWriter.Write((short)1);
			_waveBinaryWriter.Write((short)_waveFormat.Channels);
			_waveBinaryWriter.Write(_waveFormat.SamplesPerSecond);
			_waveBinaryWriter.Write(_waveFormat.AverageBytesPerSecond);
			_waveBinaryWriter.Write(blockAlign);
			_waveBinaryWriter.Write((short)_waveFormat.BitsPerSample);

			_waveBinaryWriter.Write(new char[4]{'d','a','t','a'});
			// Data size placeholder at offset 40; the header ends at byte 44, where the captured
			// samples start.
			_waveBinaryWriter.Write((int)0);			
		}
	}
}
