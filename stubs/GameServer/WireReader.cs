// Reads the game client's wire format (see src/Ixrelin/Network/IxrelinConnection.cs): LEB128
// varints, zigzag varints, varint-length UTF-8 strings and byte arrays, raw 16-byte GUIDs, and
// arrays of numbers or strings after their varint count.
using System;
using System.IO;
using System.Text;

namespace GameServer
{
	internal sealed class WireReader
	{
		private readonly byte[] m_Data;
		private int m_Offset;

		public WireReader(byte[] data)
		{
			m_Data = data;
		}

		public ulong UI64()
		{
			ulong value = 0;
			int shift = 0;
			byte b;
			do
			{
				if (m_Offset >= m_Data.Length)
				{
					throw new EndOfStreamException();
				}
				b = m_Data[m_Offset++];
				value |= (ulong)(b & 0x7F) << shift;
				shift += 7;
			} while ((b & 0x80) != 0);
			return value;
		}

		public uint UI32() { return (uint)UI64(); }

		public long SI64()
		{
			ulong n = UI64();
			return (long)(n >> 1) ^ -((long)n & 1);
		}

		public byte[] Raw(int size)
		{
			if (size < 0 || m_Offset + size > m_Data.Length)
			{
				throw new EndOfStreamException();
			}
			var result = new byte[size];
			Buffer.BlockCopy(m_Data, m_Offset, result, 0, size);
			m_Offset += size;
			return result;
		}

		public byte[] Bytes() { return Raw((int)UI32()); }

		public string Str() { return Encoding.UTF8.GetString(Bytes()); }

		public Guid Guid() { return new Guid(Raw(16)); }

		public uint[] UI32Array()
		{
			var result = new uint[UI32()];
			for (int i = 0; i < result.Length; ++i)
			{
				result[i] = UI32();
			}
			return result;
		}

		public string[] StrArray()
		{
			var result = new string[UI32()];
			for (int i = 0; i < result.Length; ++i)
			{
				result[i] = Str();
			}
			return result;
		}
	}
}
