/*
 * Reads TLS records from an underlying stream, decrypts and decompresses each one through a record
 * layer, and hands out application data one fragment at a time. Read and ReadByte drain m_Buffer,
 * which holds the plaintext of the last application-data fragment, and call FillBuffer for the
 * next record when it runs dry. A short header or an alert record sets m_Eof, after which reads
 * return nothing. The handshake helpers use ReadRecord instead, check the expected record and
 * message types, and feed handshake bytes to the caller's hasher.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Ixrelin.Network
{
	internal class TlsInputStream
	{
		private TlsRecordLayer m_RecordLayer;
		private MemoryStream m_Buffer;
		private Stream m_Stream;
		/// <summary>
		/// Once set, this stays set. FillBuffer and ReadRecord then return at once without reading
		/// the stream again.
		/// </summary>
		private bool m_Eof;

		public TlsInputStream(Stream stream)
		{
			this.m_RecordLayer = new TlsRecordLayer();
			this.m_Buffer = new MemoryStream();
			this.m_Stream = stream;
			this.m_Eof = false;
		}

		public TlsInputStream(Stream stream, byte[] secret, byte[] key)
		{
			this.m_RecordLayer = new TlsRecordLayer(secret, key);
			this.m_Buffer = new MemoryStream();
			this.m_Stream = stream;
			this.m_Eof = false;
		}

		public void Reset(byte[] secret, byte[] key)
		{
			this.m_RecordLayer.Reset(secret, key);
			this.m_Buffer = new MemoryStream();
		}

		/// <summary>
		/// Loops until size bytes are copied or no further record arrives, so the result can be
		/// smaller than size, and is 0 at end. For example, asking for 100 bytes with 30 buffered
		/// copies those 30, then FillBuffer loads the next fragment and the remaining 70 come from
		/// it.
		/// </summary>
		public int Read(byte[] data, int offset, int size)
		{
			int total = 0;
			while (size > 0) {
				var bytes = this.m_Buffer.Read(data, offset, size);
				if (bytes > 0) {
					offset += bytes;
					size -= bytes;
					total += bytes;
				} else {
					// An empty fragment gives a buffer that reads 0 bytes, so the loop simply
					// fetches another record.
					if (!this.FillBuffer())
						break;
				}
			}
			return total;
		}

		public int ReadByte()
		{
			var result = this.m_Buffer.ReadByte();
			if (result < 0) {
				if (FillBuffer()) {
					result = this.m_Buffer.ReadByte();
				} else {
					result = -1;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the stream's own result when nothing at all was read, otherwise the partial
		/// total, so callers compare the result against the requested count.
		/// </summary>
		private static int ReadFully(Stream stream, byte[] data, int offset, int count)
		{
			int total = 0;
			while (count > 0) {
				int bytes = stream.Read(data, offset, count);
				if (bytes <= 0) {
					if (total == 0)
						return bytes;
					break;
				}

				total += bytes;
				offset += bytes;
				count -= bytes;
			}
			return total;
		}

		private bool FillBuffer()
		{
			if (this.m_Eof)
				return false;

			// The header holds the type, the major and minor version, and a 16-bit big-endian
			// fragment length.
			var header = new byte[5];
			var bytes = ReadFully(m_Stream, header, 0, header.Length);
			if (bytes < header.Length) {
				this.m_Eof = true;
				return false;
			}

			var record = new TlsRecord();
			record.type = header[0];
			record.version_major = header[1];
			record.version_minor = header[2];
			// Only version 3.3, the TLS 1.2 wire value, is accepted; anything else throws.
			if (record.version_major != 3 || record.version_minor != 3)
				throw new Exception("Unsupported TLS version");

			// For example, header bytes 0x01 0x40 give a 320-byte fragment; the largest possible
			// length is 65535.
			int length = (header[3] << 8) | header[4];
			record.fragment = new byte[length];
			bytes = ReadFully(m_Stream, record.fragment, 0, record.fragment.Length);
			if (bytes < record.fragment.Length)
				throw new Exception("Invalid fragment");

			// Decryption runs before the type is checked, so an alert record also passes through
			// the record layer before the stream is ended.
			var fragment = this.m_RecordLayer.Decompress(this.m_RecordLayer.Decrypt(record));
			// 0x15 is an alert record, which is treated as end of data rather than as an error.
			if (record.type == 0x15) {
				this.m_Eof = true;
				return false;
			}
			if (record.type != 0x17)
				throw new Exception("Unexpected TLS type");

			this.m_Buffer = new MemoryStream(fragment);
			return true;
		}

		/// <summary>
		/// Uses the same framing as FillBuffer, but returns a record of any type with its fragment
		/// replaced by plaintext. Returns null at end of stream.
		/// </summary>
		internal TlsRecord ReadRecord()
		{
			if (this.m_Eof)
				return null;

			var header = new byte[5];
			var bytes = ReadFully(m_Stream, header, 0, header.Length);
			if (bytes < header.Length) {
				this.m_Eof = true;
				return null;
			}

			var record = new TlsRecord();
			record.type = header[0];
			record.version_major = header[1];
			record.version_minor = header[2];
			if (record.version_major != 3 || record.version_minor != 3)
				throw new Exception("Unsupported TLS version");

			int length = (header[3] << 8) | header[4];
			record.fragment = new byte[length];
			bytes = ReadFully(m_Stream, record.fragment, 0, record.fragment.Length);
			if (bytes < record.fragment.Length)
				throw new Exception("Invalid fragment");

			record.fragment = this.m_RecordLayer.Decompress(this.m_RecordLayer.Decrypt(record));
			return record;
		}

		/// <summary>
		/// Hashes the whole fragment, including its 4-byte handshake header, and expects a
		/// ServerHello (0x02) first in the record. The random is taken at offset 6: 1 type byte, 3
		/// length bytes and 2 version bytes precede it.
		/// </summary>
		internal byte[] ReadServerHello(HandshakeHasher hasher)
		{
			var record = this.ReadRecord();
			if (record == null)
				return null;

			if (record.type != 0x16) {
				throw new Exception("Unexpected TLS type");
			}

			hasher.TransformBlock(record.fragment, 0, record.fragment.Length, null, 0);

			if (record.fragment[0] != 0x02) {
				throw new Exception("Unexpected TLS message");
			}

			var random = new byte[32];
			Buffer.BlockCopy(record.fragment, 6, random, 0, 32);
			return random;
		}

		/// <summary>
		/// Each record is read as carrying a single handshake message whose type is its first byte.
		/// Every record is hashed; Certificate (0x0b) is skipped, ServerHelloDone (0x0e) ends the
		/// loop, and any other message throws.
		/// </summary>
		internal void ReadServerHelloDone(HandshakeHasher hasher)
		{
			for (; ;) {
				var record = this.ReadRecord();
				if (record == null)
					return;

				if (record.type != 0x16) {
					throw new Exception("Unexpected TLS type");
				}

				hasher.TransformBlock(record.fragment, 0, record.fragment.Length, null, 0);

				if (record.fragment[0] == 0x0b) {
					continue;
				}
				if (record.fragment[0] != 0x0e) {
					throw new Exception("Unexpected TLS message");
				}

				break;
			}
		}

		/// <summary>
		/// Expects a change-cipher-spec record (0x14) whose payload starts with 1. It is not
		/// hashed, since it is not a handshake message.
		/// </summary>
		internal void ReadChangeCipherSpec()
		{
			var record = this.ReadRecord();
			if (record == null)
				return;

			if (record.type != 0x14) {
				throw new Exception("Unexpected TLS type");
			}

			if (record.fragment[0] != 0x01) {
				throw new Exception("Unexpected TLS message");
			}
		}

		/// <summary>
		/// A Finished record must be exactly 16 bytes: a 4-byte header with type 0x14 and length
		/// 12, then the 12 verify bytes that are returned.
		/// </summary>
		internal byte[] ReadFinished()
		{
			var record = this.ReadRecord();
			if (record == null)
				return null;

			if (record.type != 0x16) {
				throw new Exception("Unexpected TLS type");
			}

			if (record.fragment[0] != 0x14) {
				throw new Exception("Unexpected TLS message");
			}

			if (record.fragment.Length != 16) {
				throw new Exception("Unexpected TLS Finished length");
			}

			int length = (record.fragment[1] << 16) | (record.fragment[2] << 8) | record.fragment[3];
			if (length != 12) {
				throw new Exception("Unexpected TLS Finished length");
			}

			var data = new byte[12];
			Buffer.BlockCopy(record.fragment, 4, data, 0, 12);
			return data;
		}
	}
}
