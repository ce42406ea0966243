using System.Text;

namespace TachoGraphApp.DTCOZensaVioLib.SLUtil
{
    using StringHelper = TachoGraphApp.Utilities.StringHelper;

    /// <summary>
    /// A message to and from a DTCO ZensaVio device
    /// <p>
    /// This class is the basic message for the communication with a DTCO ZensaVio
    /// device. The message consists of a byte array, and an attached client.
    /// <p>
    /// For the most used messages there are convenience methods to create the
    /// corresponding message objects directly. All additional messages can be
    /// created by filling the message object with values.
    /// <p>
    /// There are some additional variables attached to each message. These
    /// variables are used internally by the ZensaVio command queue to handle the
    /// scheduling and retransmission automatically.
    /// </summary>
    public class ZensaVioMessage
    {
        /// <summary>
        /// Interface numbers go in header byte 0 of every frame.
        /// </summary>
        public const int IFACE_KLINE       = 0;
        public const int IFACE_DOWNLOAD    = 1;
        public const int IFACE_CONFIGURATION = 2;
        public const int IFACE_UPGRADE    = 3;
        public const int IFACE_SESSION_HANDLING = 4;
        public const int IFACE_ERROR      = 5;

        public const sbyte SESSION_GET_TOKEN  = 0;
        public const sbyte SESSION_CLOSE      = 1;
        public const sbyte SESSION_FORCE_CLOSE = 2;

        /// <summary>
        /// Device error codes are negative. Each matches the Code of the ZensaVioError subclass
        /// with the same meaning.
        /// </summary>
        public const sbyte ERROR_TIMEOUT = -1;
        public const sbyte ERROR_BUSY    = -2; // The SM103 is already communicating with someone else
        public const sbyte ERROR_NO_DATA = -3; // No data in the SM103 buffer for a read request
        public const sbyte ERROR_BUFFER_OVERFLOW = -4; // A buffer overflow occurs if the SM103 receives more bytes than defined for the specific interface
        public const sbyte ERROR_TRANSMISSION_ERROR = -5;
        public const sbyte ERROR_INVALID_TOKEN = -6; // The SM103 is in our out of session mode. A wrong TOKEN value was used in the Header of the ZensaVio message Send Block [1..254] to exchange ZensaVio messages.
        public const sbyte ERROR_TOKEN_ERROR = -7;
        public const sbyte ERROR_OTHER_SESSION = -8; // Another ZensaVio session is already active.
        public const sbyte ERROR_RESEND_BLOCK = -9; // Identification error. A ZensaVio message has been resend (ACK has not been received by LP) and the message itself contains a wrong ID value.
        public const sbyte ERROR_WRONG_ID = -10;
        public const sbyte ERROR_NAK = -11; // The host has sent a message and did not receive an ACK or NAK by the SM103 within 500 msec.
        public const sbyte ERROR_UPDATE_MODE = -12; // The SM103 is in FW update mode.
        public const sbyte ERROR_WRONG_PIN = -13; // Wrong PIN

        public const sbyte CONFIG_SERIAL_NUMBER = 0;
        public const sbyte CONFIG_FIRMARE_VERSION = 1;
        public const sbyte CONFIG_FIRMARE_DATE = 2;
        public const sbyte CONFIG_DATE_OF_LAST_UPDATE = 3;
        public const sbyte CONFIG_HW_VERSION = 4;
        public const sbyte CONFIG_APPLE_CHIP_INFO = 5;
        public const sbyte CONFIG_PRODUCTION_DATE = 6;
        public const sbyte CONFIG_BLUETOOTH_PIN = 7;
        public const sbyte CONFIG_DEBUG_INFO = 8;

        public const sbyte UPDATE_START = 0;
        public const sbyte UPDATE_TRANSFER = 1;
        public const sbyte UPDATE_RESET = 2;

        /// <summary>
        /// Both states have the value 0, so they cannot be told apart by value.
        /// </summary>
        public const sbyte STATE_QUEUED = 0;
        public const sbyte STATE_SENT = 0;

        public const int PRIORITY_LOW = 0;
        public const int PRIORITY_NORMAL = 1;
        public const int PRIORITY_HIGH = 2;

        private sbyte[] mData;
        private bool mMessageSent = false;
        private ZensaVioClient mClient = null;
        private int mAge = 0;

        /// <summary>
        /// The priority of the message is set by the sender to modify the order for
        /// messages in the transmit queue. The available priorities are
        /// <seealso cref="PRIORITY_LOW"/>, <seealso cref="PRIORITY_NORMAL"/> (default) and
        /// <seealso cref="PRIORITY_HIGH"/>
        /// </summary>
        private int mPriority = PRIORITY_NORMAL;

        /// <summary>
        /// Creates a new message out of the data block in <code>data</code>
        /// </summary>
        /// <param name="data"> </param>
        public ZensaVioMessage(sbyte[] data)
        {
            // A null input gives an empty frame. Any header accessor on such a frame throws an
            // index exception.
            if (data == null)
            {
                mData = new sbyte[0];
            }
            else
            {
                mData = new sbyte[data.Length];
                System.Array.Copy(data, 0, mData, 0, data.Length);
            }
        }

        /// <summary>
        /// Creates a new message for the specified task
        /// </summary>
        /// <param name="iface">
        ///            the requested task </param>
        /// <param name="token">
        ///            the session token </param>
        /// <param name="length">
        ///            the length of following data, without header </param>
        public ZensaVioMessage(int iface, int token, int length)
        {
            // The frame layout is: interface, token, a byte set to -1, a big-endian 16-bit length,
            // the payload, and a checksum byte. That is 5 header bytes plus 1 checksum, hence 6 +
            // length. For example, length 7 gives 13 bytes, and 0x0102 is stored as 01 02.
            mData = new sbyte[6 + length];
            mData[0] = (sbyte) iface;
            mData[1] = (sbyte) token;
            mData[2] = -1;
            mData[3] = (sbyte)((length >> 8) & 0xff);
            mData[4] = (sbyte)(length & 0xff);
        }

        public virtual int Interface => mData[0] & 0xff;

        public int GetInterface()
        {
            return mData[0] & 0xff;
        }

        public virtual int Token
        {
            get => mData[1] & 0xff;
            set => mData[1] = (sbyte)value;
        }


        /// <summary>
        /// The length is rebuilt big-endian from bytes 3 and 4 and masked, so it is unsigned. Bytes
        /// 01 02 give 258.
        /// </summary>
        public virtual int Length => ((mData[3] & 0xff) << 8) | (mData[4] & 0xff);

        public virtual sbyte[] Data => mData;

        public virtual sbyte[] GetData(int pos, int len)
        {
            // The length is clamped so the read stops before the checksum byte. A position at or
            // past the payload end gives null, not an empty array.
            if (len > (mData.Length - 6) - pos)
            {
                len = (mData.Length - 6) - pos;
            }

            if (len <= 0)
            {
                return null;
            }

            var data = new sbyte[len];
            System.Array.Copy(mData, (pos + 5), data, 0, len);
            return data;
        }

        public virtual sbyte GetData(int i)
        {
            return mData[i + 5];
        }

        public virtual int GetDataInt32(int offset)
        {
            // Reads big-endian from payload offset to offset+3. Payload bytes 00 00 01 00 give
            // 256.
            return (int)(((mData[offset + 5] & 0xff) << 24) | ((mData[offset + 6] & 0xff) << 16) | ((mData[offset + 7] & 0xff) << 8) | ((mData[offset + 8] & 0xff)));
        }

        public virtual int GetDataInt16(int offset)
        {
            return (int)(((mData[offset + 5] & 0xff) << 8) | ((mData[offset + 6] & 0xff)));
        }

        public virtual string GetDataString(int offset)
        {
            // The string takes everything from offset to the end of the payload and excludes the
            // checksum byte.
            return StringHelper.NewString(mData, offset + 5, (mData.Length - 6) - offset);
        }

        public virtual void PutData(int i, sbyte data)
        {
            mData[i + 5] = data;
        }

        public virtual void PutData(int i, sbyte[] data)
        {
            for (var j = 0; j < data.Length; j++)
            {
                mData[i + 5 + j] = data[j];
            }
        }

        public virtual void PutDataInt32(int i, int data)
        {
            PutData(i, (sbyte)((data >> 24) & 0xff));
            PutData(i + 1, (sbyte)((data >> 16) & 0xff));
            PutData(i + 2, (sbyte)((data >> 8) & 0xff));
            PutData(i + 3, (sbyte)((data) & 0xff));
        }

        public virtual void PutDataInt16(int i, int data)
        {
            PutData(i, (sbyte)((data >> 8) & 0xff));
            PutData(i + 1, (sbyte)((data) & 0xff));
        }

        /// <summary>
        /// Writes little-endian, unlike PutDataInt16. The value 0x1234 is stored as 34 12.
        /// </summary>
        public virtual void PutDataIntLe16(int i, int data)
        {
            PutData(i + 1, (sbyte)((data >> 8) & 0xff));
            PutData(i, (sbyte)((data) & 0xff));
        }

        /// <summary>
        /// Calculate checksum and insert at end, should be used after all mData is
        /// filled in
        /// </summary>
        public virtual void Finish()
        {
            // XOR of every byte except the last one. Header bytes 01 02 give checksum 03. This
            // must run after the last PutData, or the check stored in the frame goes stale.
            var chksum = 0;
            for (var i = 0; i < mData.Length - 1; i++)
            {
                chksum = chksum ^ (mData[i] & 0xff);
            }
            mData[mData.Length - 1] = (sbyte)chksum;
        }

        public virtual bool Valid
        {
            get
            {
                var chksum = 0;
                for (var i = 0; i < mData.Length - 1; i++)
                {
                    chksum = chksum ^ (mData[i] & 0xff);
                }
                // Reuses the same XOR as Finish. An empty frame throws here.
                return (mData[mData.Length - 1] & 0xff) == chksum;
            }
        }

        //*****************************************************************
        // Message creation and access methods
        //*****************************************************************

        //
        // Methods for session handling
        //

        public static ZensaVioMessage SessionGetToken(string pin)
        {
            // Token 255 is used while no session token exists yet. The payload is the command byte
            // plus 7 PIN bytes.
            var msg = new ZensaVioMessage(IFACE_SESSION_HANDLING, 255, 8);
            var c = StringHelper.GetBytes(pin);

            msg.PutData(0, SESSION_GET_TOKEN);
            // A PIN shorter than 7 bytes is padded with 0x30 bytes. Bytes past the seventh are
            // dropped.
            for (var i = 0; i < 7; i++)
            {
                if (i < c.Length)
                {
                    msg.PutData(i + 1, c[i]);
                }
                else
                {
                    msg.PutData(i + 1, (sbyte)(0x30));
                }
            }
            return msg;
        }

        public static ZensaVioMessage SessionClose(bool force)
        {
            var msg = new ZensaVioMessage(IFACE_SESSION_HANDLING, 255, 1);

            msg.PutData(0, force ? SESSION_FORCE_CLOSE : SESSION_CLOSE);
            return msg;
        }

        //
        // Methods for error, configuration and KLine requests
        //

        public static ZensaVioMessage Error(int id, int error)
        {
            var msg = new ZensaVioMessage(IFACE_ERROR, 255, 2);

            msg.PutData(0, (sbyte)id);
            msg.PutData(1, (sbyte)error);
            return msg;
        }

        public static ZensaVioMessage ConfigRequest(int session, int type)
        {
            Resends.CommandResend.configRequestType = type;
            var msg = new ZensaVioMessage(IFACE_CONFIGURATION, session, 1);

            msg.PutData(0, (sbyte)type);
            return msg;
        }

        public static ZensaVioMessage KlineRequest(int session, int length)
        {
            return new ZensaVioMessage(IFACE_KLINE, session, length);
        }

        public static ZensaVioMessage KlineRequest(int session, sbyte[] data)
        {
            var msg = KlineRequest(session, data.Length);
            msg.PutData(0, data);
            return msg;
        }

        public static ZensaVioMessage DownloadRequest(int session, int length)
        {
            return new ZensaVioMessage(IFACE_DOWNLOAD, session, length);
        }

        public static ZensaVioMessage DownloadRequest(int session, sbyte[] data)
        {
            var msg = DownloadRequest(session, data.Length);
            msg.PutData(0, data);
            return msg;
        }

        /// <summary>
        /// Prepares an upgrade request Message to the attached ZensaVio device
        /// </summary>
        /// <param name="session"></param>
        /// <param name="length"> length of the upgrade file </param>
        /// <returns> ZensaVioMessage </returns>
        public static ZensaVioMessage UpgradeRequest(int session, int length)
        {
          return new ZensaVioMessage(IFACE_UPGRADE, session, length);
        }

        /// <summary>
        /// Prepares an upgrade request Message File to the attached
        /// ZensaVio device
        /// </summary>
        /// <param name="session"></param>
        /// <param name="data"> a part of the upgrade mData </param>
        /// <returns> ZensaVioMessage </returns>
        public static ZensaVioMessage UpgradeRequest(int session, sbyte[] data)
        {
            var msg = UpgradeRequest(session, data.Length);
            msg.PutData(0, data);
            return msg;
        }

        /// <summary>
        /// True if the message has been sent </summary>
        public virtual bool MessageSent
        {
            get => mMessageSent;
            set => mMessageSent = value;
        }

        /// <summary>
        /// The client this message belongs to
        /// </summary>
        public virtual ZensaVioClient Client
        {
            get => mClient;
            set => mClient = value;
        }


        public int Priority
        {
            get => mPriority;
            set => mPriority = value;
        }

        public virtual string ToHexString()
        {
            var s = new StringBuilder();
            for (var i = 0; i < mData.Length; i++)
            {
                // Negative sbyte values format as their full two's-complement hex rather than two
                // digits, so -1 comes out as FF.
                s.Append(string.Format("{0:X2}", mData[i]));
            }
            return s.ToString();
        }

        public virtual void IncreaseAge()
        {
            mAge++;
        }

        public virtual int Age
        {
            get => mAge;
            set => mAge = value;
        }
    }
}
