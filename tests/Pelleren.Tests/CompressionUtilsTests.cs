/*
 * Checks that Compress and Decompress undo each other on a 2500-byte array, and that both return
 * null when given null.
 */
using Pelleren.Support.Downloads;
using Xunit;

namespace Pelleren.Tests
{
    /// <summary>
    /// The gzip helpers behind the parameter files.
    /// </summary>
    public class CompressionUtilsTests
    {
        [Fact]
        public void BytesRoundTripAcrossTheBlockSize()
        {
            byte[] plain = new byte[2500];
            for (int i = 0; i < plain.Length; i++)
            {
                // i * 7 % 251 gives a repeating but varied pattern, for example i = 40 gives 280 %
                // 251 = 29, so a lost or reordered byte fails the comparison.
                plain[i] = (byte)(i * 7 % 251);
            }

            Assert.Equal(plain, CompressionUtils.Decompress(CompressionUtils.Compress(plain)));
        }

        [Fact]
        public void NullGivesNull()
        {
            Assert.Null(CompressionUtils.Compress((byte[])null));
            Assert.Null(CompressionUtils.Decompress((byte[])null));
        }
    }
}
