using System.IO;
using System.Text;
using Ixrelin.Network;
using Xunit;

namespace Game.Tests.Network
{
	public class IxrelinDecoderTests
	{
		[Fact]
		public void ReadsVarintsZigZagAndLengthPrefixedStrings()
		{
			// 300 as a varint (AC 02), -3 zigzagged (05), then "ok" with its varint length.
			var bytes = new byte[] { 0xAC, 0x02, 0x05, 0x02, (byte)'o', (byte)'k' };
			var d = new IxrelinDecoder(bytes);
			Assert.Equal(300u, d.ReadUI32());
			Assert.Equal(-3L, d.ReadSI64());
			Assert.Equal("ok", d.ReadStr());
			Assert.True(d.IsEof());
			Assert.Throws<EndOfStreamException>(() => d.ReadUI8());
		}
	}
}
