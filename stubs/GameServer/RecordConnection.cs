// The server end of the client's record layer (src/Ixrelin/Network/TlsIo.cs, TlsInputStream.cs,
// TlsOutputStream.cs, IxrelinConnection.cs): TLS 1.2 records, whose application data carries
// varint-length messages. Plain connections send application records from the start. An encrypted
// connection opens with the handshake the client speaks (TLS_RSA_WITH_AES_128_CBC_SHA, no
// certificate): ServerHello and ServerHelloDone; the client's pre-master secret, decrypted with this
// server's RSA key; master secret and record keys from the SHA-256 PRF; the client's Finished checked
// (a wrong one closes the connection); ChangeCipherSpec and the server's Finished. From then on
// records both ways carry an HMAC-SHA1 and are AES-128-CBC encrypted with an explicit IV.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	internal sealed class RecordConnection
	{
		private const byte ChangeCipherSpec = 0x14;
		private const byte Handshake = 0x16;
		private const byte ApplicationData = 0x17;
		private const int MaxFragment = 16384;

		private readonly Stream m_Stream;
		private readonly RSA m_Key;
		private MemoryStream m_Data = new MemoryStream();
		private Cipher m_Read;		// set once the client's ChangeCipherSpec has come
		private Cipher m_Write;		// set once the server's has gone

		/// <summary>key: the private half of the RSA key whose modulus the client is given.</summary>
		public RecordConnection(Stream stream, RSA key)
		{
			m_Stream = stream;
			m_Key = key;
		}

		/// <summary>
		/// The next message body, or null when the client closed the connection.
		/// </summary>
		public byte[] ReadMessage()
		{
			ulong size = 0;
			int shift = 0;
			int b;
			do
			{
				b = ReadDataByte();
				if (b < 0)
				{
					return null;
				}
				size |= (ulong)(b & 0x7F) << shift;
				shift += 7;
			} while ((b & 0x80) != 0);

			var body = new byte[size];
			for (ulong i = 0; i < size; ++i)
			{
				b = ReadDataByte();
				if (b < 0)
				{
					throw new EndOfStreamException();
				}
				body[i] = (byte)b;
			}
			return body;
		}

		public void WriteMessage(byte[] body)
		{
			var message = new WireWriter().Bytes(body).ToArray();
			for (int offset = 0; offset < message.Length; offset += MaxFragment)
			{
				var fragment = new byte[Math.Min(MaxFragment, message.Length - offset)];
				Buffer.BlockCopy(message, offset, fragment, 0, fragment.Length);
				WriteRecord(ApplicationData, fragment);
			}
			m_Stream.Flush();
		}

		private int ReadDataByte()
		{
			int b;
			while ((b = m_Data.ReadByte()) < 0)
			{
				byte type;
				byte[] fragment;
				if (!ReadRecord(out type, out fragment))
				{
					return -1;
				}
				if (type == ApplicationData)
				{
					m_Data = new MemoryStream(fragment);
				}
				else if (type == Handshake && m_Read == null && fragment.Length >= 38 && fragment[0] == 0x01)
				{
					AnswerHandshake(fragment);
				}
				else
				{
					throw new IOException("Unexpected record " + type);
				}
			}
			return b;
		}

		private void AnswerHandshake(byte[] clientHello)
		{
			using (var transcript = IncrementalHash.CreateHash(HashAlgorithmName.SHA256))
			{
				transcript.AppendData(clientHello);
				var hello = new byte[4 + 2 + 32 + 1 + 2 + 1];
				hello[0] = 0x02;				// server_hello
				hello[3] = (byte)(hello.Length - 4);
				hello[4] = 3;					// TLS 1.2
				hello[5] = 3;
				RandomNumberGenerator.Fill(new Span<byte>(hello, 6, 32));
				hello[38] = 0;					// no session id
				hello[39] = 0x00;				// TLS_RSA_WITH_AES_128_CBC_SHA
				hello[40] = 0x2f;
				hello[41] = 0;					// null compression
				WriteHandshake(transcript, hello);
				WriteHandshake(transcript, new byte[] { 0x0e, 0, 0, 0 });	// server_hello_done
				m_Stream.Flush();
				byte[] clientRandom = clientHello[6..38], serverRandom = hello[6..38];

				byte[] keyExchange = ReadHandshake(0x10);
				transcript.AppendData(keyExchange);
				byte[] preMaster;
				try
				{
					lock (m_Key)
					{
						preMaster = m_Key.Decrypt(keyExchange[6..], RSAEncryptionPadding.Pkcs1);
					}
				}
				catch (CryptographicException)
				{
					// as TLS does: a secret that does not decrypt fails at the Finished check
					preMaster = RandomNumberGenerator.GetBytes(48);
				}
				byte[] master = Prf(preMaster, "master secret", clientRandom.Concat(serverRandom).ToArray(), 48);
				byte[] keys = Prf(master, "key expansion", serverRandom.Concat(clientRandom).ToArray(), (20 + 16) * 2);

				byte type;
				byte[] fragment;
				if (!ReadRecord(out type, out fragment) || type != ChangeCipherSpec)
				{
					throw new IOException("ChangeCipherSpec expected");
				}
				m_Read = new Cipher(keys[0..20], keys[40..56]);
				byte[] finished = ReadHandshake(0x14);
				byte[] expected = Prf(master, "client finished", transcript.GetCurrentHash(), 12);
				if (!CryptographicOperations.FixedTimeEquals(finished.AsSpan(4), expected))
				{
					throw new IOException("The client's Finished does not match");
				}
				transcript.AppendData(finished);

				WriteRecord(ChangeCipherSpec, new byte[] { 1 });
				m_Write = new Cipher(keys[20..40], keys[56..72]);
				byte[] verify = Prf(master, "server finished", transcript.GetCurrentHash(), 12);
				WriteRecord(Handshake, new byte[] { 0x14, 0, 0, 12 }.Concat(verify).ToArray());
				m_Stream.Flush();
			}
		}

		private byte[] ReadHandshake(byte messageType)
		{
			byte type;
			byte[] fragment;
			if (!ReadRecord(out type, out fragment) || type != Handshake || fragment.Length < 6 || fragment[0] != messageType)
			{
				throw new IOException("Handshake message " + messageType + " expected");
			}
			return fragment;
		}

		private void WriteHandshake(IncrementalHash transcript, byte[] message)
		{
			transcript.AppendData(message);
			WriteRecord(Handshake, message);
		}

		/// <summary>The TLS 1.2 PRF: P_SHA256(secret, label + seed).</summary>
		private static byte[] Prf(byte[] secret, string label, byte[] seed, int length)
		{
			using (var hmac = new HMACSHA256(secret))
			{
				byte[] labelSeed = Encoding.ASCII.GetBytes(label).Concat(seed).ToArray();
				byte[] a = labelSeed, result = new byte[0];
				while (result.Length < length)
				{
					a = hmac.ComputeHash(a);
					result = result.Concat(hmac.ComputeHash(a.Concat(labelSeed).ToArray())).ToArray();
				}
				return result[..length];
			}
		}

		private bool ReadRecord(out byte type, out byte[] fragment)
		{
			type = 0;
			fragment = null;
			var header = new byte[5];
			if (!ReadFully(header))
			{
				return false;
			}
			if (header[1] != 3 || header[2] != 3)
			{
				throw new IOException("Unsupported TLS version");
			}
			type = header[0];
			fragment = new byte[(header[3] << 8) | header[4]];
			if (!ReadFully(fragment))
			{
				throw new EndOfStreamException();
			}
			if (m_Read != null)
			{
				fragment = m_Read.Open(type, fragment);
			}
			return true;
		}

		private bool ReadFully(byte[] buffer)
		{
			int total = 0;
			while (total < buffer.Length)
			{
				int n = m_Stream.Read(buffer, total, buffer.Length - total);
				if (n <= 0)
				{
					return false;
				}
				total += n;
			}
			return true;
		}

		private void WriteRecord(byte type, byte[] fragment)
		{
			if (m_Write != null)
			{
				fragment = m_Write.Seal(type, fragment);
			}
			var header = new byte[] { type, 3, 3, (byte)(fragment.Length >> 8), (byte)fragment.Length };
			m_Stream.Write(header, 0, header.Length);
			m_Stream.Write(fragment, 0, fragment.Length);
		}

		/// <summary>One direction's record protection: MAC key, AES key and sequence number.</summary>
		private sealed class Cipher
		{
			private const int MacLength = 20;
			private readonly byte[] m_MacKey;
			private readonly Aes m_Aes = Aes.Create();
			private ulong m_Seq;

			public Cipher(byte[] macKey, byte[] key)
			{
				m_MacKey = macKey;
				m_Aes.Key = key;
			}

			public byte[] Seal(byte type, byte[] data)
			{
				byte[] mac = Mac(type, data, data.Length);
				int pad = 16 - (data.Length + MacLength) % 16;
				var plain = new byte[data.Length + MacLength + pad];
				data.CopyTo(plain, 0);
				mac.CopyTo(plain, data.Length);
				plain.AsSpan(data.Length + MacLength).Fill((byte)(pad - 1));
				byte[] iv = RandomNumberGenerator.GetBytes(16);
				return iv.Concat(m_Aes.EncryptCbc(plain, iv, PaddingMode.None)).ToArray();
			}

			public byte[] Open(byte type, byte[] fragment)
			{
				if (fragment.Length < 16 + 32 || fragment.Length % 16 != 0)
				{
					throw new IOException("Bad record length");
				}
				byte[] plain = m_Aes.DecryptCbc(fragment.AsSpan(16), fragment.AsSpan(0, 16), PaddingMode.None);
				int length = plain.Length - MacLength - plain[^1] - 1;
				if (length < 0 || !CryptographicOperations.FixedTimeEquals(Mac(type, plain, length), plain.AsSpan(length, MacLength)))
				{
					throw new IOException("Bad record MAC");
				}
				return plain[..length];
			}

			private byte[] Mac(byte type, byte[] data, int length)
			{
				var header = new byte[13];
				BinaryPrimitives.WriteUInt64BigEndian(header, m_Seq++);
				header[8] = type;
				header[9] = 3;
				header[10] = 3;
				header[11] = (byte)(length >> 8);
				header[12] = (byte)length;
				using (var hmac = new HMACSHA1(m_MacKey))
				{
					return hmac.ComputeHash(header.Concat(data.Take(length)).ToArray());
				}
			}
		}
	}
}
