/*
 * Tests a table-driven CRC against known check values for the ASCII digits 123456789. Also tests a
 * fixed-capacity byte ring buffer that is filled from streams, drained with get and read without
 * consuming through peek.
 */
using System.IO;
using System.Linq;
using System.Text;
using TachoGraphApp.DTCOZensaVioLib.Utils;
using TachoGraphApp.Utilities.ZensavioUtilities;
using Xunit;

namespace TachoGraphApp.Tests
{
    public class CrcTests
    {
        static sbyte[] Check => Encoding.ASCII.GetBytes("123456789").Select(b => (sbyte)b).ToArray();

        [Fact]
        public void Crc32OfTheAppGivesTheReflectedCheckValue()
        {
            Assert.Equal(0x2DFD2D88L, new CRC(Parameters.CRC32).CalculateCRC(Check));
        }

        [Fact]
        public void TableDrivenCrcHandlesInitFinalXorAndUnreflectedWidths()
        {
            // CRC-32 with its usual init and final xor, and CRC-16/CCITT-FALSE (not reflected).
            Assert.Equal(0xCBF43926L, new CRC(new Parameters(32, 0x04C11DB7L, 0xFFFFFFFFL, true, true, 0xFFFFFFFFL)).CalculateCRC(Check));
            Assert.Equal(0x29B1L, new CRC(new Parameters(16, 0x1021L, 0xFFFFL, false, false, 0L)).CalculateCRC(Check));
        }

        [Fact]
        public void UpdatingInChunksGivesTheSameCrcAsOnePass()
        {
            var crc = new CRC(Parameters.CRC32);
            // The running value from Init passes through both Update calls, first over bytes 0–3,
            // then over bytes 4–8, and FinalCRC turns it into the one-pass result.
            long value = crc.Update(crc.Update(crc.Init(), Check, 0, 4), Check, 4, 5);
            Assert.Equal(crc.CalculateCRC(Check), crc.FinalCRC(value));
        }
    }

    public class RingBufferTests
    {
        static MemoryStream Bytes(params int[] values) => new MemoryStream(values.Select(v => (byte)v).ToArray());

        [Fact]
        public void DataThatWrapsAroundTheEndIsReadBackInOrder()
        {
            var ring = new RingBuffer(8);
            // read returns the count now buffered. That is 6 here, then 1 left after get(5) plus 2
            // gives 3, and 3 more gives 6.
            Assert.Equal(6, ring.read(Bytes(1, 2, 3, 4, 5, 6), 0));
            Assert.Equal(new sbyte[] { 1, 2, 3, 4, 5 }, ring.get(5));
            // Two more bytes fill the tail, the next three land at the start of the array.
            Assert.Equal(3, ring.read(Bytes(7, 8), 0));
            Assert.Equal(6, ring.read(Bytes(9, 10, 11), 0));
            // Offsets count from the oldest unread byte (6), so offset 1 pairs 7 and 8, high byte
            // first.
            Assert.Equal(0x0708, ring.peek16(1));
            var rest = new sbyte[6];
            // Asking for 10 bytes copies only the 6 buffered ones and returns that count.
            Assert.Equal(6, ring.get(10, rest));
            Assert.Equal(new sbyte[] { 6, 7, 8, 9, 10, 11 }, rest);
            Assert.Equal(0, ring.length());
        }

        [Fact]
        public void PeekOutsideTheBufferedDataGivesZero()
        {
            var ring = new RingBuffer(4);
            ring.read(Bytes(0x81, 0x7F), 0);
            Assert.Equal(unchecked((sbyte)0x81), ring.peek(0));
            // Offsets past the buffered bytes and negative offsets give 0 instead of throwing.
            Assert.Equal(0, ring.peek(2));
            Assert.Equal(0, ring.peek(-1));
        }
    }
}
