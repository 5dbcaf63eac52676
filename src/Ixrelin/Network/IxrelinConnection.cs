using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace Ixrelin.Network
{
	/// <summary>
	/// One call to the game server: connect, run the TLS handshake when the connection is
	/// encrypted, send one request, read one reply, close.
	/// Messages both ways are a varint length and then the body, carried in TLS application
	/// records (plain records when not encrypted). A request body is the method name, the 16-byte
	/// session id and the arguments; a reply body is an ErrorCode and then either the result
	/// fields (Success) or the server's message.
	/// </summary>
	internal class IxrelinConnection
	{
		private const int MacLength = 20;	// HMAC-SHA1
		private const int KeyLength = 16;	// AES-128

		public static IxrelinEncoder Request(string method, Guid sessionId)
		{
			var request = new IxrelinEncoder();
			request.WriteStr(method);
			request.WriteGuid(sessionId);
			return request;
		}

		/// <summary>
		/// Sends the request and returns a decoder positioned at the result fields. An error reply
		/// throws IxrelinServerException with the server's code and message.
		/// </summary>
		public static IxrelinDecoder Call(string host, int port, bool encrypted, int connectTimeout, IxrelinEncoder request)
		{
			using (var client = new TcpClient())
			{
				var connect = client.ConnectAsync(host, port);
				if (!connect.Wait(connectTimeout > 0 ? connectTimeout : -1))
				{
					throw new TimeoutException("Connect timeout");
				}
				var stream = client.GetStream();
				var output = new TlsOutputStream(stream);
				var input = new TlsInputStream(stream);
				if (encrypted)
				{
					Handshake(input, output);
				}

				var body = request.ToArray();
				var length = new IxrelinEncoder();
				length.WriteUI32((UInt32)body.Length);
				var header = length.ToArray();
				output.Write(header, 0, header.Length);
				output.Write(body, 0, body.Length);
				output.Flush();

				var reply = ReadMessage(input);
				var dec = new IxrelinDecoder(reply);
				var code = (ErrorCode)dec.ReadUI32();
				if (code != ErrorCode.Success)
				{
					throw new IxrelinServerException(code, dec.ReadStr());
				}
				return dec;
			}
		}

		private static byte[] ReadMessage(TlsInputStream input)
		{
			UInt32 size = 0;
			int shift = 0;
			int b;
			do
			{
				b = input.ReadByte();
				if (b < 0)
				{
					throw new EndOfStreamException();
				}
				size |= (UInt32)(b & 0x7F) << shift;
				shift += 7;
			} while ((b & 0x80) != 0);

			var data = new byte[size];
			if (input.Read(data, 0, data.Length) < data.Length)
			{
				throw new EndOfStreamException();
			}
			return data;
		}

		/// <summary>
		/// TLS 1.2 handshake with TLS_RSA_WITH_AES_128_CBC_SHA: the pre-master secret goes to the
		/// server under its RSA key (TlsOutputStream, from the settings), both sides derive the record keys
		/// with the SHA-256 PRF, and the Finished messages are checked both ways.
		/// </summary>
		private static void Handshake(TlsInputStream input, TlsOutputStream output)
		{
			var hasher = new HandshakeHasher();
			var clientRandom = output.WriteClientHello(hasher);
			var serverRandom = input.ReadServerHello(hasher);
			if (serverRandom == null)
			{
				throw new EndOfStreamException();
			}
			input.ReadServerHelloDone(hasher);
			var preMaster = output.WriteClientKeyExchange(hasher);

			var master = Prf(preMaster, "master secret", Concat(clientRandom, serverRandom), 48);
			var keys = Prf(master, "key expansion", Concat(serverRandom, clientRandom), (MacLength + KeyLength) * 2);
			var clientMac = Slice(keys, 0, MacLength);
			var serverMac = Slice(keys, MacLength, MacLength);
			var clientKey = Slice(keys, MacLength * 2, KeyLength);
			var serverKey = Slice(keys, MacLength * 2 + KeyLength, KeyLength);

			output.WriteChangeCipherSpec();
			output.Reset(clientMac, clientKey);
			hasher.TransformFinalBlock(new byte[0], 0, 0);
			output.WriteFinished(Prf(master, "client finished", hasher.Hash, 12), hasher);

			input.ReadChangeCipherSpec();
			input.Reset(serverMac, serverKey);
			var serverVerify = input.ReadFinished();
			hasher.TransformFinalBlock(new byte[0], 0, 0);
			var expected = Prf(master, "server finished", hasher.Hash, 12);
			if (serverVerify == null || !CryptographicOperations.FixedTimeEquals(serverVerify, expected))
			{
				throw new Exception("Invalid TLS Finished");
			}
		}

		private static byte[] Prf(byte[] secret, string label, byte[] seed, int length)
		{
			var hash = new P_hash(new HMACSHA256(secret), Concat(Encoding.ASCII.GetBytes(label), seed));
			var result = new byte[length];
			for (int i = 0; i < length; ++i)
			{
				result[i] = hash.Next();
			}
			return result;
		}

		private static byte[] Concat(byte[] a, byte[] b)
		{
			var result = new byte[a.Length + b.Length];
			Buffer.BlockCopy(a, 0, result, 0, a.Length);
			Buffer.BlockCopy(b, 0, result, a.Length, b.Length);
			return result;
		}

		private static byte[] Slice(byte[] data, int offset, int count)
		{
			var result = new byte[count];
			Buffer.BlockCopy(data, offset, result, 0, count);
			return result;
		}
	}
}
