using System.Text;
using Pelleren.Support;
using Xunit;

namespace Pelleren.Tests
{
    /// <summary>
    /// The frame check and the byte orders of the serial link to a drive.
    /// </summary>
    public class ModbusCommsTests
    {
        [Fact]
        public void CalcCRCIsTheModbusCrc16()
        {
            byte[] message = Encoding.ASCII.GetBytes("123456789");

            Assert.Equal(0x4B37, new ModbusComms().CalcCRC(message, message.Length));
        }

        [Fact]
        public void DecodeReadsHighFirstOrLowFirst()
        {
            byte[] message = { 0xAC, 0x12, 0x34 };
            ModbusComms comms = new ModbusComms();

            Assert.Equal(0x1234, comms.DecodeMessageHL(message, 1));
            Assert.Equal(0x3412, comms.DecodeMessageLH(message, 1));
        }
    }
}
