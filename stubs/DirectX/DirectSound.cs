// Stand-in for Managed DirectX 1.1 sound capture (Microsoft.DirectX.dll, Microsoft.DirectX.DirectSound.dll):
// only what recoreder/SoundRecord.cs uses. One capture device; capturing gives silence: once started,
// the ring buffer fills with zero bytes at the format's byte rate, the capture position moves on,
// and a timer sets the notification events whose positions have been passed.
// With the environment variable DIRECTX_STANDIN_LEVEL set to a percentage (1..100), the device hears a
// steady tone instead (16-bit samples, a 1 kHz square wave at that share of full scale): the client's
// recording window counts its seconds down only while it hears sound.
using System;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Microsoft.DirectX
{
	public class DirectXException : Exception
	{
		public DirectXException(string message) : base(message) { }
	}
}

namespace Microsoft.DirectX.DirectSound
{
	public enum WaveFormatTag { Pcm = 1 }

	public enum LockFlag { FromWriteCursor = 1 }

	public struct WaveFormat
	{
		public WaveFormatTag FormatTag { get; set; }
		public short Channels { get; set; }
		public short BitsPerSample { get; set; }
		public int SamplesPerSecond { get; set; }
		public short BlockAlign { get; set; }
		public int AverageBytesPerSecond { get; set; }
	}

	public struct DeviceInformation
	{
		public Guid DriverGuid;
	}

	/// <summary>The capture devices: the single stand-in device.</summary>
	public class CaptureDevicesCollection
	{
		internal static readonly Guid DeviceGuid = new Guid("def00001-9c6d-47ed-aaf1-4dda8f2b5c03");

		public int Count { get { return 1; } }

		public DeviceInformation this[int index]
		{
			get
			{
				if (index != 0) throw new ArgumentOutOfRangeException("index");
				DeviceInformation info = new DeviceInformation();
				info.DriverGuid = DeviceGuid;
				return info;
			}
		}
	}

	public class Capture
	{
		public Capture(Guid driverGuid)
		{
			if (driverGuid != CaptureDevicesCollection.DeviceGuid && driverGuid != Guid.Empty)
				throw new DirectXException("No capture device " + driverGuid);
		}
	}

	public class CaptureBufferDescription
	{
		public int BufferBytes { get; set; }
		public WaveFormat Format { get; set; }
	}

	public struct BufferPositionNotify
	{
		public int Offset { get; set; }
		public IntPtr EventNotifyHandle { get; set; }
	}

	public class CaptureBuffer
	{
		private readonly int _size;
		private readonly WaveFormat _format;
		private Timer _timer;
		private DateTime _startTime;
		private long _captured;      // bytes captured since Start, at the last tick
		private bool _looping;
		private BufferPositionNotify[] _positions = new BufferPositionNotify[0];
		private EventWaitHandle[] _events = new EventWaitHandle[0];

		public CaptureBuffer(CaptureBufferDescription desc, Capture device)
		{
			if (device == null) throw new ArgumentNullException("device");
			_size = desc.BufferBytes;
			_format = desc.Format;
		}

		public void Start(bool looping)
		{
			lock (this)
			{
				_looping = looping;
				_captured = 0;
				_startTime = DateTime.UtcNow;
				_timer = new Timer(delegate { Tick(); }, null, 20, 20);
			}
		}

		public void Stop()
		{
			lock (this)
			{
				if (_timer == null) return;
				Tick();
				_timer.Dispose();
				_timer = null;
			}
		}

		// Moves the capture position on by the time passed and sets the events of the positions passed.
		private void Tick()
		{
			lock (this)
			{
				if (_timer == null) return;
				int block = Math.Max(1, (int)_format.BlockAlign);
				long now = (long)((DateTime.UtcNow - _startTime).TotalSeconds * _format.AverageBytesPerSecond) / block * block;
				if (!_looping && now > _size) now = _size;
				for (int i = 0; i < _positions.Length; i++)
				{
					if (Passed(now, _positions[i].Offset) > Passed(_captured, _positions[i].Offset))
						_events[i].Set();
				}
				_captured = now;
			}
		}

		// How many times the byte at ring offset 'offset' has been written after 'bytes' bytes.
		private long Passed(long bytes, int offset)
		{
			return bytes > offset ? (bytes - 1 - offset) / _size + 1 : 0;
		}

		// The caller's events arrive as handles: each is wrapped in an event object that sets it.
		internal void SetPositions(BufferPositionNotify[] positions)
		{
			lock (this)
			{
				_positions = (BufferPositionNotify[])positions.Clone();
				_events = new EventWaitHandle[positions.Length];
				for (int i = 0; i < positions.Length; i++)
				{
					_events[i] = new EventWaitHandle(false, EventResetMode.AutoReset);
					SafeWaitHandle own = _events[i].SafeWaitHandle;
					_events[i].SafeWaitHandle = new SafeWaitHandle(positions[i].EventNotifyHandle, false);
					own.Dispose();
				}
			}
		}

		public void GetCurrentPosition(out int capturePosition, out int readPosition)
		{
			lock (this)
			{
				Tick();
				capturePosition = readPosition = (int)(_captured % _size);
			}
		}

		/// <summary>
		/// Reads captured data: silence, so zeros of the asked type and shape; or, with
		/// DIRECTX_STANDIN_LEVEL, the tone's 16-bit samples as bytes.
		/// </summary>
		public Array Read(int bufferStartingLocation, Type returnedDataType, LockFlag flag, params int[] ranks)
		{
			Array data = Array.CreateInstance(returnedDataType, ranks);
			int level;
			byte[] bytes = data as byte[];
			if (bytes == null || _format.BitsPerSample != 16 || !int.TryParse(Environment.GetEnvironmentVariable("DIRECTX_STANDIN_LEVEL"), out level) || level <= 0)
				return data;
			short amplitude = (short)(Math.Min(level, 100) * 32767 / 100);
			int period = Math.Max(2, _format.SamplesPerSecond / 1000);
			for (int i = 0; i + 1 < bytes.Length; i += 2)
			{
				// The sample's place in the stream, so the wave goes on across reads.
				int sample = ((bufferStartingLocation + i) / 2) % period;
				short value = sample < period / 2 ? amplitude : (short)-amplitude;
				bytes[i] = (byte)value;
				bytes[i + 1] = (byte)(value >> 8);
			}
			return data;
		}
	}

	public class Notify
	{
		private readonly CaptureBuffer _buffer;

		public Notify(CaptureBuffer buffer)
		{
			_buffer = buffer;
		}

		public void SetNotificationPositions(BufferPositionNotify[] positionArray)
		{
			_buffer.SetPositions(positionArray);
		}
	}
}
