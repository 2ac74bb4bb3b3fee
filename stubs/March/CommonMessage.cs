// Stand-in for Sydelia.March.Message.Binary.CommonMessage (Sydelia.March.dll): the one message type
// the client sends and receives. On the wire (both ends are this library) a message is, little-endian:
// Id, Int0..Int3 (int32 each), String0..String3 (UTF-8), Bytes0, Bytes1; each string or byte array
// is an int32 length (-1 for null) followed by its bytes.
using System.IO;
using System.Text;

namespace Sydelia.March.Message.Binary
{
	public class CommonMessage
	{
		private int id;

		public CommonMessage(int id)
		{
			this.id = id;
		}

		public int Id { get { return this.id; } }
		public int Int0 { get; set; }
		public int Int1 { get; set; }
		public int Int2 { get; set; }
		public int Int3 { get; set; }
		public string String0 { get; set; }
		public string String1 { get; set; }
		public string String2 { get; set; }
		public string String3 { get; set; }
		public byte[] Bytes0 { get; set; }
		public byte[] Bytes1 { get; set; }

		internal byte[] ToBytes()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(this.id);
			writer.Write(this.Int0);
			writer.Write(this.Int1);
			writer.Write(this.Int2);
			writer.Write(this.Int3);
			foreach (string s in new string[] { this.String0, this.String1, this.String2, this.String3 })
			{
				WriteBytes(writer, s == null ? null : Encoding.UTF8.GetBytes(s));
			}
			WriteBytes(writer, this.Bytes0);
			WriteBytes(writer, this.Bytes1);
			writer.Flush();
			return stream.ToArray();
		}

		/// <summary>Reads one message; throws EndOfStreamException when the stream ends.</summary>
		internal static CommonMessage Read(BinaryReader reader)
		{
			CommonMessage message = new CommonMessage(reader.ReadInt32());
			message.Int0 = reader.ReadInt32();
			message.Int1 = reader.ReadInt32();
			message.Int2 = reader.ReadInt32();
			message.Int3 = reader.ReadInt32();
			message.String0 = ReadString(reader);
			message.String1 = ReadString(reader);
			message.String2 = ReadString(reader);
			message.String3 = ReadString(reader);
			message.Bytes0 = ReadBytes(reader);
			message.Bytes1 = ReadBytes(reader);
			return message;
		}

		private static void WriteBytes(BinaryWriter writer, byte[] bytes)
		{
			writer.Write(bytes == null ? -1 : bytes.Length);
			if (bytes != null)
			{
				writer.Write(bytes);
			}
		}

		private static byte[] ReadBytes(BinaryReader reader)
		{
			int length = reader.ReadInt32();
			if (length < 0)
			{
				return null;
			}
			byte[] bytes = reader.ReadBytes(length);
			if (bytes.Length < length)
			{
				throw new EndOfStreamException();
			}
			return bytes;
		}

		private static string ReadString(BinaryReader reader)
		{
			byte[] bytes = ReadBytes(reader);
			return bytes == null ? null : Encoding.UTF8.GetString(bytes);
		}
	}
}
