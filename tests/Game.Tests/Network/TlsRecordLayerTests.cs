using System;
using System.IO;
using System.Reflection;
using System.Text;
using Ixrelin.Network;
using Xunit;

namespace Game.Tests.Network
{
	// The record layer (TlsIo.cs, TlsInputStream.cs, TlsOutputStream.cs) is internal to the game, so
	// its streams are driven by reflection.
	public class TlsRecordLayerTests
	{
		static readonly Assembly Game = typeof(IxrelinDecoder).Assembly;
		static readonly byte[] Secret = Encoding.ASCII.GetBytes("0123456789abcdefghij");
		static readonly byte[] Key = Encoding.ASCII.GetBytes("fedcba9876543210");

		static object Create(string type, params object[] args)
		{
			return Activator.CreateInstance(Game.GetType("Ixrelin.Network." + type), BindingFlags.Public | BindingFlags.Instance, null, args, null);
		}

		static object Call(object target, string method, params object[] args)
		{
			try
			{
				return target.GetType().GetMethod(method).Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		static byte[] Send(byte[] payload, bool old, MemoryStream wire)
		{
			var output = old ? Create("TlsOutputStream", wire, Secret, Key) : Create("TlsOutputStream", (Stream)wire);
			if (!old)
			{
				Call(output, "Reset", Secret, Key);
			}
			Call(output, "Write", payload, 0, payload.Length);
			Call(output, "Flush");
			return wire.ToArray();
		}

		static byte[] Receive(byte[] records, bool old)
		{
			var input = old ? Create("TlsInputStream", new MemoryStream(records), Secret, Key) : Create("TlsInputStream", (Stream)new MemoryStream(records));
			if (!old)
			{
				Call(input, "Reset", Secret, Key);
			}
			var buffer = new byte[64];
			int n = (int)Call(input, "Read", buffer, 0, buffer.Length);
			Array.Resize(ref buffer, n);
			return buffer;
		}

		[Theory]
		[InlineData(false)]	// TLS 1.2: HMAC-SHA1, AES-128-CBC with TLS padding
		[InlineData(true)]	// old mode: deflate, AES-128-CBC with PKCS7
		public void RecordsRoundTripEncryptedAndRejectTampering(bool old)
		{
			var payload = Encoding.UTF8.GetBytes("login request");
			var records = Send(payload, old, new MemoryStream());

			Assert.Equal(new byte[] { 0x17, 3, 3 }, records[..3]);
			Assert.Equal(records.Length - 5, (records[3] << 8) | records[4]);
			Assert.Equal(-1, records.AsSpan().IndexOf(payload));
			Assert.Equal(payload, Receive(records, old));

			records[^1] ^= 0x01;
			Assert.ThrowsAny<Exception>(() => Receive(records, old));
		}
	}
}
