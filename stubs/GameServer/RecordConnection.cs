// The server end of the client's record layer (src/Ixrelin/Network/TlsIo.cs, TlsInputStream.cs,
// TlsOutputStream.cs): TLS 1.2 records, whose application data carries varint-length messages.
// Plain connections send application records from the start. An encrypted connection opens with
// a TLS handshake: the server answers the ClientHello with ServerHello and ServerHelloDone, but
// the pre-master secret that follows is encrypted to the RSA key built into the client, whose
// private half this server does not have (the built-in key is a zero placeholder), so the
// connection is closed there.
using System;
using System.IO;
using System.Security.Cryptography;

namespace GameServer
{
	internal sealed class RecordConnection
	{
		private const byte Handshake = 0x16;
		private const byte ApplicationData = 0x17;
		private const int MaxFragment = 16384;

		private readonly Stream m_Stream;
		private MemoryStream m_Data = new MemoryStream();

		public RecordConnection(Stream stream)
		{
			m_Stream = stream;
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
				else if (type == Handshake && fragment.Length > 0 && fragment[0] == 0x01)
				{
					AnswerClientHello();
				}
				else
				{
					throw new IOException("Handshake cannot go on: no private key for the client's built-in RSA key");
				}
			}
			return b;
		}

		private void AnswerClientHello()
		{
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
			WriteRecord(Handshake, hello);
			WriteRecord(Handshake, new byte[] { 0x0e, 0, 0, 0 });	// server_hello_done
			m_Stream.Flush();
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
			var header = new byte[] { type, 3, 3, (byte)(fragment.Length >> 8), (byte)fragment.Length };
			m_Stream.Write(header, 0, header.Length);
			m_Stream.Write(fragment, 0, fragment.Length);
		}
	}
}
