/*
 * Computes CRCs with a configurable width, polynomial, start value, reflection and final XOR. The
 * static CalculateCRC runs the plain bit-by-bit algorithm. The constructor runs it on each of the
 * 256 single-byte inputs to fill a lookup table, and the instance methods then process data one
 * byte at a time through that table. Instance use goes Init, then Update over one or more chunks,
 * then FinalCRC, which is exactly what the one-shot instance CalculateCRC does. Each constructor
 * call also overwrites the static ParametersInstance with its own copy of the parameters.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Utilities.ZensavioUtilities
{
    [Preserve(AllMembers = true)]
    public class CRC {
        private Parameters crcParams;
        private long initValue;

        private long[] crctable;
        private long mask;
        public static Parameters ParametersInstance { get; set; }

        /// <summary>
        /// Reverses the lowest count bits and leaves higher bits as they are: Reflect(0x01, 8)
        /// gives 0x80, and Reflect(0x03, 4) gives 0x0C.
        /// </summary>
        private static long Reflect(long input, int count) {
            long output = input;
            for (int i = 0; i < count; i++) {
                long bit = (long)(1L << i);
                long shift = (long)(1L << (count - i - 1));
                if ((input & bit) != 0) {
                    output |= shift;
                }
                else {
                    output &= (long)~shift;
                }
            }
            return (long)output;
        }

        /// <summary>
        /// Works MSB first. Each byte, reflected when reflectIn is set, is XORed into the top 8
        /// bits of the width window and then shifted out one bit at a time, XORing in the
        /// polynomial whenever the top bit was set. Bits above the width pile up during the loop
        /// and are cut by the mask at the end. finalXor is not read here.
        /// </summary>
        public static long CalculateCRC(Parameters crcParams, byte[] data) {
            long init = crcParams.init;
            long poly = crcParams.polynomial;
            long msb = (long)(1L << (crcParams.width - 1));
            // For width 32 this gives 0xFFFFFFFF. For width 64, msb << 1 wraps to 0 and the mask
            // becomes all ones.
            long mask = (long)((msb << 1) - 1);
            for (int i = 0; i < data.Length; i++) {
                long b = data[i] & 0xFF;
                if (crcParams.reflectIn) {
                    b = Reflect(b, 8);
                }

                init = (init ^ (b << crcParams.width - 8));
                for (int j = 0; j < 8; j++) {
                    if ((init & msb) != 0) {
                        init = (init << 1) ^ poly;
                    }
                    else {
                        init <<= 1;
                    }
                }
            }

            if (crcParams.reflectOut) {
                init = Reflect(init, crcParams.width);
            }
            return (long)(init & mask);
        }

        /// <summary>
        /// When reflectIn is set, the start value is already reflected by the constructor, matching
        /// how Update holds the register.
        /// </summary>
        public long Init() { return initValue; }

        public long Update(long curValue, sbyte[] chunk, int offset, int length) {
            if (crcParams.reflectIn) {
                for (int i = 0; i < length; i++) {
                    sbyte b = chunk[offset + i];
                    // Reflected form: the low byte of the register picks the table entry and the
                    // register moves right. The sbyte cast followed by & 255 keeps the index in
                    // 0..255, so byte 0xFF (sbyte -1) still maps to 255.
                    curValue = crctable[((sbyte)curValue ^ b) & 255] ^ (long)((ulong)curValue >> 8);
                }
            }
            else {
                for (int i = 0; i < length; i++) {
                    sbyte b = chunk[offset + i];
                    // Unreflected form: the top byte of the width window picks the entry and the
                    // register moves left. Bits above the width are left in place for FinalCRC to
                    // mask off.
                    curValue = crctable[((sbyte)(curValue >> (crcParams.width - 8)) ^ b) & 255] ^ (curValue << 8);
                }
            }
            return curValue;
        }
        public long Update(long curValue, sbyte[] chunk) { return Update(curValue, chunk, 0, chunk.Length); }

        public long FinalCRC(long curValue) {
            long tmp = curValue;
            // With reflectIn set, the register is already held reflected, so it needs flipping
            // only when the output orientation differs.
            if (crcParams.reflectOut != crcParams.reflectIn) {
                tmp = Reflect(tmp, crcParams.width);
            }
            return (long)((tmp ^ crcParams.finalXor) & mask);
        }

        public long CalculateCRC(sbyte[] data) {
            long crc = Init();
            crc = Update(crc, data);
            return FinalCRC(crc);
        }
        public CRC(Parameters crcParams) {
            // Copies the parameters, so later changes to the caller's object do not affect this
            // instance.
            this.crcParams = new Parameters(crcParams);
            ParametersInstance = this.crcParams;
            if (crcParams.reflectIn) {
                this.initValue = Reflect(crcParams.init, crcParams.width);
            }
            else {
                this.initValue = crcParams.init;
            }
            // A width of 64 or more makes the mask 0 - 1 = -1, which keeps all bits. Width 32
            // gives 0xFFFFFFFF.
            this.mask = ((crcParams.width >= 64) ? 0 : (1L << crcParams.width)) - 1;
            this.crctable = new long[256];

            byte[] dataByteArray = new byte[1];

            Parameters tmpParams = new Parameters(crcParams);
            tmpParams.init = 0;
            // Setting reflectOut to reflectIn makes each table entry come out in the same
            // orientation in which Update keeps the register. Zero init and finalXor make the
            // entries pure polynomial remainders.
            tmpParams.reflectOut = tmpParams.reflectIn;
            tmpParams.finalXor = 0;

            for (int i = 0; i < 256; i++) {
                dataByteArray[0] = (byte)i;
                this.crctable[i] = CalculateCRC(tmpParams, dataByteArray);
            }
        }
    }
}
