using System;
using System.IO;
using System.Text;

namespace Ixrelin.Network
{
	/// <summary>
	/// Writes what IxrelinDecoder reads: LEB128 varints, zigzag varints for signed values,
	/// varint-length UTF-8 strings and byte arrays, and GUIDs as their 16 raw bytes.
	/// </summary>
	internal class IxrelinEncoder
	{
		private MemoryStream m_Stream = new MemoryStream();

		public void WriteUI32(UInt32 value)
		{
			WriteUI64(value);
		}

		public void WriteUI64(UInt64 value)
		{
			while (value >= 0x80)
			{
				m_Stream.WriteByte((byte)(value | 0x80));
				value >>= 7;
			}
			m_Stream.WriteByte((byte)value);
		}

		public void WriteSI64(long value)
		{
			WriteUI64(IxrelinDecoder.ToZigZag64(value));
		}

		public void WriteBool(bool value)
		{
			WriteUI32(value ? 1u : 0u);
		}

		/// <summary>
		/// A null string is written as an empty one.
		/// </summary>
		public void WriteStr(string value)
		{
			WriteBytes(Encoding.UTF8.GetBytes(value ?? string.Empty));
		}

		/// <summary>
		/// A null array is written as an empty one.
		/// </summary>
		public void WriteBytes(byte[] value)
		{
			if (value == null)
			{
				value = new byte[0];
			}
			WriteUI32((UInt32)value.Length);
			m_Stream.Write(value, 0, value.Length);
		}

		public void WriteGuid(Guid value)
		{
			var bytes = value.ToByteArray();
			m_Stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Arrays are a varint count and then their elements; a null array is written as an empty one.
		/// </summary>
		public void WriteUI16Array(ushort[] values)
		{
			if (values == null)
			{
				WriteUI32(0);
				return;
			}
			WriteUI32((UInt32)values.Length);
			foreach (var v in values)
			{
				WriteUI32(v);
			}
		}

		public void WriteUI32Array(uint[] values)
		{
			if (values == null)
			{
				WriteUI32(0);
				return;
			}
			WriteUI32((UInt32)values.Length);
			foreach (var v in values)
			{
				WriteUI32(v);
			}
		}

		public void WriteStrArray(string[] values)
		{
			if (values == null)
			{
				WriteUI32(0);
				return;
			}
			WriteUI32((UInt32)values.Length);
			foreach (var v in values)
			{
				WriteStr(v);
			}
		}

		public byte[] ToArray()
		{
			return m_Stream.ToArray();
		}
	}
}
