/*
 * Reads values in order from a window of a byte array. Unsigned integers are base-128 varints:
 * each byte carries 7 bits, low group first, and a set high bit means another byte follows.
 * Strings are a varint byte length followed by UTF-8 bytes, and signed 64-bit values are
 * zigzag-mapped onto varints. Every instance read advances one shared cursor, so fields must be
 * read in the order they were written. A read that would pass the end bound throws
 * EndOfStreamException.
 */
using System;
using System.IO;
using System.Text;

namespace Ixrelin.Network
{
    public class IxrelinDecoder
    {
        private byte[] m_Data;
        private int m_Offset;
        private int m_EndPos;

        public IxrelinDecoder(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException();
            }
            m_Data = bytes;
            m_Offset = 0;
            m_EndPos = bytes.Length;
        }

        /// <summary>
        /// Limits reads to the range [index, index+count); for example, index 2 and count 3 reads
        /// bytes 2 to 4 only.
        /// </summary>
        public IxrelinDecoder(byte[] bytes, int index, int count)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException();
            }
            var end = index + count;
            if (index < 0 || count < 0 || end > bytes.Length)
            {
                throw new ArgumentOutOfRangeException();
            }

            m_Data = bytes;
            m_Offset = index;
            m_EndPos = end;
        }

        public byte[] ReadBytes(int size)
        {
            if ((m_Offset + size) > m_EndPos)
            {
                throw new EndOfStreamException();
            }
            var ret = new byte[size];
            for (int i = 0; i < size; ++i)
            {
                ret[i] = m_Data[m_Offset + i];
            }
            m_Offset += size;
            return ret;
        }

        public string ReadStr()
        {
            // The prefix counts UTF-8 bytes, not characters.
            var size = (int)ReadUI32();
            if ((m_Offset + size) > m_EndPos)
            {
                throw new EndOfStreamException();
            }
            var result = Encoding.UTF8.GetString(m_Data, m_Offset, size);
            m_Offset += size;
            return result;
        }

        public byte ReadUI8()
        {
            // Decodes a full varint and keeps only the low bits, so an encoded 300 comes back as
            // 44.
            return (byte)ReadUI32();
        }

        public UInt16 ReadUI16()
        {
            return (UInt16)ReadUI32();
        }

        public UInt32 ReadUI32()
        {
            UInt32 value = 0;
            byte b;
            UInt32 i = 0;
            do
            {
                if (m_Offset >= m_EndPos)
                {
                    throw new EndOfStreamException();
                }
                b = m_Data[m_Offset++];
                // Example: bytes AC 02 give 0x2C, then 2 shifted left by 7 (256), for a total of
                // 300.
                value |= (uint)(b & 0x7F) << ((int)i & 0x1F);
                i += 7;
            } while ((b & 0x80) != 0);
            return value;
        }

        public UInt64 ReadUI64()
        {
            UInt64 value = 0;
            byte b;
            UInt32 i = 0;
            do
            {
                if (m_Offset >= m_EndPos)
                {
                    throw new EndOfStreamException();
                }
                b = m_Data[m_Offset++];
                value |= (ulong)(b & 0x7F) << (int)i;
                i += 7;
            } while ((b & 0x80) != 0);
            return value;
        }

        public static long FromZigZag64(UInt64 n)
        {
            // Undoes the zigzag mapping: 0→0, 1→-1, 2→1, 3→-2.
            return (long)(n >> 1) ^ -((long)n & 1);
        }

        public static UInt64 ToZigZag64(long n)
        {
            // Negative n maps to odd codes and non-negative n to even codes, so -1→1 and 1→2.
            return (n >= 0) ? ((UInt64)n) << 1 : (UInt64)~(n << 1);
        }

        public long ReadSI64()
        {
            var u64 = ReadUI64();
            return FromZigZag64(u64);
        }

        public bool IsEof()
        {
            // Lets callers loop over records until the window is used up.
            return (m_Offset >= m_EndPos);
        }
    }
}
