/*
 * Builds a hex session id by XOR-ing a token with two stored binary strings, and assembles
 * checksummed commands that are passed to a callback through CommandCreator. The binary strings
 * are static, set by whichever constructor ran last. An instance must therefore be constructed
 * before the static GetSessionId is called, and every caller shares those values.
 */
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.Utilities.ZensavioUtilities;

namespace TachoGraphApp.Utilities
{
    public class HMIUtility
    {
        static string ts74bin,ts30bin;
        static string RHMISessionId7430hex;
        readonly  SessionMetaData metaData;
        public HMIUtility()
        {
            metaData = SessionMetaData.GetInstance();
            ts74bin = ts30bin = string.Empty;
        }

        public HMIUtility(string TS74BIN, string TS30BIN)
        {
            metaData = SessionMetaData.GetInstance();
            ts74bin = TS74BIN;
            ts30bin = TS30BIN;
        }

        public static string GetSessionId(string token)
        {
            // The token is converted with Util.HexToBin; the XOR below expects each of its
            // characters to be '0' or '1'.
            token = Util.HexToBin(token);
            // Left-padding with zeros to 32 characters keeps each value's number while lining the
            // three strings up bit for bit.
            if(ts74bin.Length < 32)
            {
                int zeroLength = 32 - ts74bin.Length;
                for (int i = 0; i < zeroLength; i++)
                {
                    ts74bin = "0" + ts74bin;
                }
            }

            if (ts30bin.Length < 32)
            {
                int zeroLength = 32 - ts30bin.Length;
                for (int i = 0; i < zeroLength; i++)
                {
                    ts30bin = "0" + ts30bin;
                }
            }

            if (token.Length < 32)
            {
                int zeroLength = 32 - token.Length;
                for (int i = 0; i < zeroLength; i++)
                {
                    token = "0" + token;
                }
            }


            System.Text.StringBuilder RHMISessionId74 = new System.Text.StringBuilder();
            System.Text.StringBuilder RHMISessionId30 = new System.Text.StringBuilder();
            for (int i = 0; i < ts74bin.Length; i++)
            {
                // XOR of two chars yields an int: '0' ^ '1' is 1 and equal chars give 0, so the
                // builder collects the digits 0 and 1. For example, 0011 with token 0101 gives
                // 0110.
                RHMISessionId74.Append(ts74bin[i] ^ token[i]);
            }

            long decimal74 = 0;

            // Reads the bit string from the right and adds 2 to the power of each '1' position, so
            // 0110 becomes 6.
            for (int i = RHMISessionId74.Length - 1; i > -1; i--)
            {
                if (RHMISessionId74[i] == '1')
                {
                    decimal74 += 1L << (RHMISessionId74.Length - i - 1);
                }
            }

            // x8 pads to at least eight lowercase hex digits, so 6 becomes 00000006 and 32-bit
            // inputs give a 16-digit id.
            string hex74 = decimal74.ToString("x8");
            if ((hex74.Length % 2) != 0)
            {
                hex74 = "0" + hex74;
            }

            for (int i = 0; i < ts30bin.Length; i++)
            {
                RHMISessionId30.Append(ts30bin[i] ^ token[i]);
            }

            long decimal30 = 0;
            for (int i = RHMISessionId30.Length - 1; i > -1; i--)
            {
                if (RHMISessionId30[i] == '1')
                {
                    decimal30 += 1L << (RHMISessionId30.Length - i - 1);
                }
            }

            string hex30 = decimal30.ToString("x8");
            if (hex30.Length % 2 != 0)
            {
                hex30 = "0" + hex30;
            }

            RHMISessionId7430hex = hex74 + hex30;
            return RHMISessionId7430hex;
        }

        public static void FormCommand(CommandCreator.DeliverCommand creator, string command, string replyData)
        {
            string dtcoString = command + DTCOHelper.GetDTCOTimeStamp(replyData);

            string checksum = Utility.GetChecksum(dtcoString + SessionMetaData.GetInstance().SessionId);

            // Only a seven-character checksum is padded to eight; other lengths pass through
            // unchanged.
            if (checksum.Length == 7)
                checksum = "0" + checksum;


            string FinalCommand = dtcoString + checksum;

            CommandCreator.Instance.NotifyCommandCreated(creator, FinalCommand);
        }
    }
}
