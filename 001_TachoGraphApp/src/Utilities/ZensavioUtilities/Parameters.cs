/*
 * Holds the settings that drive a CRC computation: register width, polynomial, start value, input
 * and output reflection, and final XOR. The copy constructor duplicates every field, and CRC
 * relies on it to keep a private copy.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Utilities.ZensavioUtilities
{
    [Preserve(AllMembers = true)]
    public class Parameters {
        /// <summary>
        /// Preset with width 32, polynomial 0x04C11DB7, start 0, both reflections on and final XOR
        /// 0. The field and its members are writable, so a change here is seen by every later user.
        /// </summary>
        public static Parameters CRC32 = new Parameters(32, 0x04c11db7L, 0L, true, true, 0L);

        public int width;
        public long polynomial;
        public bool reflectIn;
        public bool reflectOut;
        public long init;
        public long finalXor;

        /// <summary>
        /// Arguments come in the order width, polynomial, init, reflectIn, reflectOut, finalXor,
        /// which differs from the field order.
        /// </summary>
        public Parameters(int width, long polynomial, long init, bool reflectIn, bool reflectOut, long finalXor) {
            this.width = width;
            this.polynomial = polynomial;
            this.reflectIn = reflectIn;
            this.reflectOut = reflectOut;
            this.init = init;
            this.finalXor = finalXor;
        }

        public Parameters(Parameters orig) {
            this.width = orig.width;
            this.polynomial = orig.polynomial;
            this.reflectIn = orig.reflectIn;
            this.reflectOut = orig.reflectOut;
            this.init = orig.init;
            this.finalXor = orig.finalXor;
        }

        public int GetWidth() { return width; }

        public long GetInit() { return init; }
    }
}
