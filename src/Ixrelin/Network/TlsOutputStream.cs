/*
 * Frames data into TLS records and writes them to an underlying stream. Application data collects
 * in m_Buffer and goes out in records of at most MaxLength plaintext bytes. Each handshake helper
 * builds one message in the same buffer, hashes it and sends it at once. Every record passes
 * through the record layer's Compress and then Encrypt before the 5-byte header is written with
 * the resulting length. The helpers send whatever the buffer already holds, so data from Write
 * must be flushed before a handshake message is built.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace Ixrelin.Network
{
	internal class TlsOutputStream
	{
		private TlsRecordLayer m_RecordLayer;
		private MemoryStream m_Buffer;
		private Stream m_Stream;
		/// <summary>
		/// 16384 is 2^14, the TLS limit on plaintext per record.
		/// </summary>
		private const int MaxLength = 16384;

		RNGCryptoServiceProvider m_RandGen = new RNGCryptoServiceProvider();

		public TlsOutputStream(Stream stream)
		{
			this.m_RecordLayer = new TlsRecordLayer();
			this.m_Buffer = new MemoryStream();
			this.m_Stream = stream;
		}

		public TlsOutputStream(Stream stream, byte[] secret, byte[] key)
		{
			this.m_RecordLayer = new TlsRecordLayer(secret, key);
			this.m_Buffer = new MemoryStream();
			this.m_Stream = stream;
		}

		public void Reset(byte[] secret, byte[] key)
		{
			this.m_RecordLayer.Reset(secret, key);
			this.m_Buffer = new MemoryStream();
		}

		/// <summary>
		/// Flushes only while more input remains, so the last chunk, even a full one, stays
		/// buffered until the next Write or Flush. For example, writing 40000 bytes into an empty
		/// buffer sends 16384 and 16384 and keeps 7232.
		/// </summary>
		public void Write(byte[] data, int offset, int size)
		{
			while (size > 0) {
				// Position equals the buffer's length here, because FlushBuffer resets both
				// together.
				var accept = MaxLength - m_Buffer.Position;
				var bytes = size < accept ? size : (int)accept;
				this.m_Buffer.Write(data, offset, bytes);
				offset += bytes;
				size -= bytes;
				if (size > 0)
					this.FlushBuffer();
			}
		}

		public void WriteByte(byte value)
		{
			this.m_Buffer.WriteByte(value);
			if (this.m_Buffer.Position >= MaxLength)
				this.FlushBuffer();
		}

		public void Flush()
		{
			this.FlushBuffer();
			this.m_Stream.Flush();
		}

		private void FlushBuffer()
		{
			// With nothing buffered no record is sent, so Flush never emits an empty record.
			if (this.m_Buffer.Position == 0) {
				return;
			}

			var record = new TlsRecord();
			record.type = 0x17;
			record.version_major = 3;
			record.version_minor = 3;

			record.fragment = this.m_RecordLayer.Compress(this.m_Buffer.ToArray());
			// Encrypt sees the record with its type and version already set. The header length is
			// taken after this step, so it counts the encrypted size.
			record.fragment = this.m_RecordLayer.Encrypt(record);

			var header = new byte[5];
			header[0] = record.type;
			header[1] = record.version_major;
			header[2] = record.version_minor;
			header[3] = (byte)((record.fragment.Length >> 8) & 0xff);
			header[4] = (byte)(record.fragment.Length & 0xff);

			this.m_Stream.Write(header, 0, header.Length);
			this.m_Stream.Write(record.fragment, 0, record.fragment.Length);

			// Both the length and the position are cleared, so the next Write starts at offset 0
			// and the free space in Write is computed correctly.
			this.m_Buffer.SetLength(0);
			this.m_Buffer.Position = 0;
		}

		/// <summary>
		/// Builds a public-only key from the modulus and exponent 65537. Convert.FromBase64String
		/// throws FormatException if the setting is not valid base64.
		/// </summary>
		private static RSACryptoServiceProvider CreateRsaKey()
		{
			RSAParameters rsaKeyInfo = new RSAParameters();
			// placeholder: the server's 1024-bit RSA public key modulus (128 bytes), unless the setting gives it (base64)
			string modulus = SystemConfig.getConfigString("game_server_rsa_modulus", null);
			rsaKeyInfo.Modulus = modulus == null ? new byte[128] : Convert.FromBase64String(modulus);
			rsaKeyInfo.Exponent = new byte[] { 0x01, 0x00, 0x01 };

			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024);
			rsa.ImportParameters(rsaKeyInfo);

			return rsa;
		}

		/// <summary>
		/// Returns the 32-byte client random, whose first 4 bytes are replaced by the current Unix
		/// time in seconds, big-endian.
		/// </summary>
		internal byte[] WriteClientHello(HandshakeHasher hasher)
		{
			DateTime d1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			DateTime d = DateTime.UtcNow;

			uint u = (uint)(long)(d - d1970).TotalSeconds;

			var rand = new byte[32];
			m_RandGen.GetBytes(rand);

			rand[0] = (byte)((u >> 24) & 0xff);
			rand[1] = (byte)((u >> 16) & 0xff);
			rand[2] = (byte)((u >> 8) & 0xff);
			rand[3] = (byte)(u & 0xff);

			this.m_Buffer.WriteByte(0x01); // client_hello
			// The 3-byte handshake length 0x000033 is 51: 2 version, 32 random, 1 session id
			// length, 4 cipher suite bytes, 2 compression bytes, 2 extensions length and 8
			// extension bytes. Any change to the body must update it.
			this.m_Buffer.WriteByte(0x00);
			this.m_Buffer.WriteByte(0x00);
			this.m_Buffer.WriteByte(0x33);
			this.m_Buffer.WriteByte(0x03); // version
			this.m_Buffer.WriteByte(0x03);
			this.m_Buffer.Write(rand, 0, rand.Length);
			this.m_Buffer.WriteByte(0); // session_id empty

			this.m_Buffer.WriteByte(0x00); // cipher_suites
			this.m_Buffer.WriteByte(0x02);
			this.m_Buffer.WriteByte(0x00);
			this.m_Buffer.WriteByte(0x2f); // TLS_RSA_WITH_AES_128_CBC_SHA

			this.m_Buffer.WriteByte(0x01); // compression_method
			this.m_Buffer.WriteByte(0x00); // null compression

			this.m_Buffer.WriteByte(0x00);
			this.m_Buffer.WriteByte(0x08); // extension length
			this.m_Buffer.WriteByte(0x00); // extension type: signature_algorithms
			this.m_Buffer.WriteByte(0x0d);
			this.m_Buffer.WriteByte(0x00); // extension length
			this.m_Buffer.WriteByte(0x04);
			this.m_Buffer.WriteByte(0x00); // extension value length
			this.m_Buffer.WriteByte(0x02);
			this.m_Buffer.WriteByte(0x04); // SHA256
			this.m_Buffer.WriteByte(0x01); // RSA

			var message = this.m_Buffer.ToArray();
			// Only the handshake message is hashed, not the record header, the same as on the
			// reading side.
			hasher.TransformBlock(message, 0, message.Length, null, 0);

			var record = new TlsRecord();
			record.type = 0x16;
			record.version_major = 3;
			record.version_minor = 3;

			record.fragment = this.m_RecordLayer.Compress(message);
			record.fragment = this.m_RecordLayer.Encrypt(record);

			var header = new byte[5];
			header[0] = record.type;
			header[1] = record.version_major;
			header[2] = record.version_minor;
			header[3] = (byte)((record.fragment.Length >> 8) & 0xff);
			header[4] = (byte)(record.fragment.Length & 0xff);

			this.m_Stream.Write(header, 0, header.Length);
			this.m_Stream.Write(record.fragment, 0, record.fragment.Length);

			m_Buffer.SetLength(0);
			m_Buffer.Position = 0;

			return rand;
		}

		/// <summary>
		/// Makes a 48-byte premaster secret whose first two bytes are the client version 3,3. It is
		/// encrypted with PKCS#1 v1.5 padding, since false means no OAEP. The plaintext secret is
		/// returned for key derivation.
		/// </summary>
		internal byte[] WriteClientKeyExchange(HandshakeHasher hasher)
		{
			var random = new byte[48];
			m_RandGen.GetBytes(random);
			random[0] = 3;
			random[1] = 3;

			var rsa = CreateRsaKey();
			var encrypted = rsa.Encrypt(random, false);

			this.m_Buffer.WriteByte(0x10); // client_key_exchange
			this.m_Buffer.WriteByte(0x00);
			this.m_Buffer.WriteByte(0x00);
			// 0x000082 is 130: a 2-byte length prefix plus 128 bytes of ciphertext, and 0x0080 is
			// that 128. Both assume a 1024-bit key.
			this.m_Buffer.WriteByte(0x82);
			this.m_Buffer.WriteByte(0x00);
			this.m_Buffer.WriteByte(0x80);
			this.m_Buffer.Write(encrypted, 0, encrypted.Length);

			var message = this.m_Buffer.ToArray();
			hasher.TransformBlock(message, 0, message.Length, null, 0);

			var record = new TlsRecord();
			record.type = 0x16;
			record.version_major = 3;
			record.version_minor = 3;

			record.fragment = this.m_RecordLayer.Compress(message);
			record.fragment = this.m_RecordLayer.Encrypt(record);

			var header = new byte[5];
			header[0] = record.type;
			header[1] = record.version_major;
			header[2] = record.version_minor;
			header[3] = (byte)((record.fragment.Length >> 8) & 0xff);
			header[4] = (byte)(record.fragment.Length & 0xff);

			this.m_Stream.Write(header, 0, header.Length);
			this.m_Stream.Write(record.fragment, 0, record.fragment.Length);

			m_Buffer.SetLength(0);
			m_Buffer.Position = 0;

			return random;
		}

		/// <summary>
		/// Sends one byte, 1, in a change-cipher-spec record (0x14). It is not hashed, and it goes
		/// out under whatever keys the record layer holds at the time of the call.
		/// </summary>
		internal void WriteChangeCipherSpec()
		{
			this.m_Buffer.WriteByte(0x01); // change_cipher_spec
			var record = new TlsRecord();
			record.type = 0x14;
			record.version_major = 3;
			record.version_minor = 3;

			record.fragment = this.m_RecordLayer.Compress(m_Buffer.ToArray());
			record.fragment = this.m_RecordLayer.Encrypt(record);

			var header = new byte[5];
			header[0] = record.type;
			header[1] = record.version_major;
			header[2] = record.version_minor;
			header[3] = (byte)((record.fragment.Length >> 8) & 0xff);
			header[4] = (byte)(record.fragment.Length & 0xff);

			this.m_Stream.Write(header, 0, header.Length);
			this.m_Stream.Write(record.fragment, 0, record.fragment.Length);

			m_Buffer.SetLength(0);
			m_Buffer.Position = 0;
		}

		/// <summary>
		/// The header is type 0x14 followed by a 3-byte length; 12 bytes of verify data give 14 00
		/// 00 0C. The message is hashed after it is built, so the transcript then includes the
		/// client Finished.
		/// </summary>
		internal void WriteFinished(byte[] verifyData, HandshakeHasher hasher)
		{
			this.m_Buffer.WriteByte(0x14);
			this.m_Buffer.WriteByte((byte)((verifyData.Length >> 16) & 0xff));
			this.m_Buffer.WriteByte((byte)((verifyData.Length >> 8) & 0xff));
			this.m_Buffer.WriteByte((byte)(verifyData.Length & 0xff));
			this.m_Buffer.Write(verifyData, 0, verifyData.Length);

			var message = this.m_Buffer.ToArray();
			hasher.TransformBlock(message, 0, message.Length, null, 0);

			var record = new TlsRecord();
			record.type = 0x16;
			record.version_major = 3;
			record.version_minor = 3;

			record.fragment = this.m_RecordLayer.Compress(message);
			record.fragment = this.m_RecordLayer.Encrypt(record);

			var header = new byte[5];
			header[0] = record.type;
			header[1] = record.version_major;
			header[2] = record.version_minor;
			header[3] = (byte)((record.fragment.Length >> 8) & 0xff);
			header[4] = (byte)(record.fragment.Length & 0xff);

			this.m_Stream.Write(header, 0, header.Length);
			this.m_Stream.Write(record.fragment, 0, record.fragment.Length);

			m_Buffer.SetLength(0);
			m_Buffer.Position = 0;
		}
	}
}
