using System.IO;
using Modbus.IO;
using Xunit;

namespace VelvaNix.Tests.Modbus
{
    public class ModbusRtuFramingTests
    {
        [Fact]
        public void RtuFramesCarryTheModbusCrcLowByteFirst()
        {
            // Read input registers: slave 1, function 04, start 0, 10 registers; CRC 0x0D70.
            Assert.Equal(new byte[] { 0x01, 0x04, 0x00, 0x00, 0x00, 0x0A, 0x70, 0x0D },
                ModbusRtuFrame.Build(1, new byte[] { 0x04, 0x00, 0x00, 0x00, 0x0A }));

            // Its answer with two registers (1, 2) comes back as the PDU; a wrong CRC is refused.
            var answer = new byte[] { 0x01, 0x04, 0x04, 0x00, 0x01, 0x00, 0x02, 0x2B, 0x85 };
            Assert.Equal(new byte[] { 0x04, 0x04, 0x00, 0x01, 0x00, 0x02 }, ModbusRtuFrame.ReadResponse(Reader(answer), 1));
            answer[8] ^= 0xFF;
            Assert.Throws<IOException>(() => ModbusRtuFrame.ReadResponse(Reader(answer), 1));
        }

        private static System.Func<int, byte[]> Reader(byte[] bytes)
        {
            int position = 0;
            return count =>
            {
                var part = new byte[count];
                System.Array.Copy(bytes, position, part, 0, count);
                position += count;
                return part;
            };
        }
    }
}
