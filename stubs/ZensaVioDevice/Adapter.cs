// ZensaVio device stand-in: the adapter side of one connection. Frame = interface, session
// token, 0xFF, payload length (2 bytes big-endian), payload, XOR of all bytes before. Session
// frames open a session with the PIN (reply: code 0 and the new token 1..254 in the header) and
// close it (the request is echoed); a wrong PIN gets the error frame with code -13. Config,
// K-line, download and upgrade frames need the session token. Every request gets at most one
// reply frame, written in one call; a config type the data file has no value for (the app's
// keep-alive) gets none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ZensaVioDevice
{
    public class Adapter
    {
        const int KLINE = 0, DOWNLOAD = 1, CONFIGURATION = 2, UPGRADE = 3, SESSION = 4, ERROR = 5;
        const int ERROR_TRANSMISSION = -5, ERROR_INVALID_TOKEN = -6, ERROR_WRONG_ID = -10, ERROR_WRONG_PIN = -13;

        /// <summary>Config types (ZensaVioMessage.CONFIG_*) and the data keys that answer them.</summary>
        static readonly string[] ConfigKeys = { "serial", "firmware", "firmware_date", "last_update", "hw_version", "chip_info", "production_date", "pin", "debug_info" };

        static int lastToken;
        readonly Dtco dtco;
        int token;

        public Adapter(Dtco dtco)
        {
            this.dtco = dtco;
        }

        public void Serve(Stream stream)
        {
            dtco.Connected();
            var buffer = new List<byte>();
            var chunk = new byte[4096];
            int n;
            while ((n = stream.Read(chunk, 0, chunk.Length)) > 0)
            {
                buffer.AddRange(chunk.Take(n));
                while (buffer.Count >= 5)
                {
                    if (buffer[2] != 0xFF)
                    {
                        buffer.RemoveAt(0);
                        continue;
                    }
                    int length = buffer[3] << 8 | buffer[4];
                    if (buffer.Count < length + 6)
                    {
                        break;
                    }
                    var frame = buffer.GetRange(0, length + 6).ToArray();
                    buffer.RemoveRange(0, length + 6);
                    Program.Log("RX", frame);
                    var reply = Handle(frame);
                    if (reply != null)
                    {
                        Program.Log("TX", reply);
                        stream.Write(reply, 0, reply.Length);
                        stream.Flush();
                    }
                }
            }
        }

        byte[] Handle(byte[] f)
        {
            int iface = f[0], tok = f[1];
            var payload = f.Skip(5).Take(f.Length - 6).ToArray();
            if (Xor(f, f.Length - 1) != f[f.Length - 1])
            {
                return Error(tok, ERROR_TRANSMISSION);
            }
            if (iface == SESSION)
            {
                return Session(tok, payload);
            }
            if (iface >= ERROR || payload.Length == 0)
            {
                return Error(tok, ERROR_WRONG_ID);
            }
            if (token == 0 || tok != token)
            {
                return Error(tok, ERROR_INVALID_TOKEN);
            }
            switch (iface)
            {
                case CONFIGURATION:
                    string key = payload[0] < ConfigKeys.Length ? ConfigKeys[payload[0]] : null;
                    string value = key == null ? "" : dtco.Data.Str(key);
                    if (payload[0] == 0)
                    {
                        value = value.PadRight(8).Substring(0, 8);
                    }
                    return value.Length == 0 ? null : Frame(CONFIGURATION, token, Encoding.ASCII.GetBytes(value));
                case UPGRADE:
                    return Frame(UPGRADE, token, new byte[] { 0 });
                default:
                    try
                    {
                        return Frame(iface, token, dtco.Request(payload));
                    }
                    catch (Exception e)
                    {
                        Program.Log("request failed: " + e.Message);
                        return Frame(iface, token, new byte[] { 0x7F, payload[0], 0x10 });
                    }
            }
        }

        byte[] Session(int tok, byte[] p)
        {
            switch (p.Length > 0 ? p[0] : -1)
            {
                case 0:
                    // The app's frame holds as many PIN bytes as its length says (a 6-digit PIN
                    // fills 6), compared with the PIN padded with '0' to 7 characters.
                    var pin = Encoding.ASCII.GetBytes(dtco.Data.Str("pin").PadRight(7, '0')).Take(p.Length - 1);
                    if (p.Length < 7 || !p.Skip(1).SequenceEqual(pin))
                    {
                        Program.Log("wrong PIN");
                        return Error(tok, ERROR_WRONG_PIN);
                    }
                    lastToken = lastToken % 254 + 1;
                    token = lastToken;
                    Program.Log($"session {token:X2} opened");
                    return Frame(SESSION, token, new byte[] { 0 });
                case 1:
                    if (token == 0 || tok != token)
                    {
                        return Error(tok, ERROR_INVALID_TOKEN);
                    }
                    token = 0;
                    return Frame(SESSION, tok, p);
                case 2:
                    token = 0;
                    return Frame(SESSION, tok, p);
                default:
                    return Error(tok, ERROR_WRONG_ID);
            }
        }

        static byte[] Error(int id, int code) => Frame(ERROR, 0xFF, new[] { (byte)id, (byte)(sbyte)code });

        public static byte[] Frame(int iface, int tok, byte[] payload)
        {
            var f = new byte[payload.Length + 6];
            f[0] = (byte)iface;
            f[1] = (byte)tok;
            f[2] = 0xFF;
            f[3] = (byte)(payload.Length >> 8);
            f[4] = (byte)payload.Length;
            Array.Copy(payload, 0, f, 5, payload.Length);
            f[f.Length - 1] = Xor(f, f.Length - 1);
            return f;
        }

        static byte Xor(byte[] b, int count)
        {
            byte x = 0;
            for (int i = 0; i < count; i++)
            {
                x ^= b[i];
            }
            return x;
        }
    }
}
