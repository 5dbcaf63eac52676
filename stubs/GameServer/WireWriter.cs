// Writes the game client's wire format (see WireReader).
using System;
using System.IO;
using System.Text;

namespace GameServer
{
	internal sealed class WireWriter
	{
		private readonly MemoryStream m_Stream = new MemoryStream();

		public WireWriter UI64(ulong value)
		{
			while (value >= 0x80)
			{
				m_Stream.WriteByte((byte)(value | 0x80));
				value >>= 7;
			}
			m_Stream.WriteByte((byte)value);
			return this;
		}

		public WireWriter UI32(uint value) { return UI64(value); }

		public WireWriter SI64(long value) { return UI64(value >= 0 ? (ulong)value << 1 : ~((ulong)value << 1)); }

		public WireWriter Raw(byte[] data)
		{
			m_Stream.Write(data, 0, data.Length);
			return this;
		}

		public WireWriter Bytes(byte[] data)
		{
			data = data ?? new byte[0];
			UI32((uint)data.Length);
			return Raw(data);
		}

		public WireWriter Str(string text) { return Bytes(Encoding.UTF8.GetBytes(text ?? string.Empty)); }

		public WireWriter Guid(Guid value) { return Raw(value.ToByteArray()); }

		public byte[] ToArray() { return m_Stream.ToArray(); }
	}
}
