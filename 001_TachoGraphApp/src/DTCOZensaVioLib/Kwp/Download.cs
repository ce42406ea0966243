/*
 * Builds outgoing download-protocol messages and classifies incoming replies. Each request method
 * asks the client for a message with a fixed data length. It writes the byte 0x36 at offset 0 and
 * a data-type selector at offset 1; RequestActivities also adds a 4-byte timestamp.
 * AcknowledgeSubMessage confirms a received transfer by its counter, and the two predicates check
 * a reply's interface and data bytes.
 */
using System;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.Kwp
{
    [Preserve(AllMembers = true)]
    public class Download
    {
        public static ZensaVioMessage RequestOverview(ZensaVioClient client)
        {
            // A length of 2 holds exactly the two bytes written below, so index 1 is the last
            // slot.
            ZensaVioMessage req = client.DownloadRequest(2);

            req.PutData(0, (sbyte)0x36);

            //0x01 = Übersichtsdaten
            req.PutData(1, 0x01);

            return req;
        }

        public static ZensaVioMessage RequestActivities(ZensaVioClient client, long date)
        {
            // Six bytes hold the command byte, the selector, and the 4-byte timestamp at offsets 2
            // to 5.
            ZensaVioMessage req = client.DownloadRequest(6);

            req.PutData(0, (sbyte)0x36);

            //0x02 = Aktivitäten
            req.PutData(1, 0x02);

            //Zeitstempel = 4 Byte (Daten seit diesem Zeitpunkt anfordern)
            req.PutDataInt32(2, (int)date);

            return req;
        }

        public static ZensaVioMessage RequestEventFaults(ZensaVioClient client)
        {
            ZensaVioMessage req = client.DownloadRequest(2);

            req.PutData(0, (sbyte)0x36);

            //0x03 = Ereignisse und Störungen
            req.PutData(1, 0x03);

            return req;
        }

        public static ZensaVioMessage RequestDetailedSpeed(ZensaVioClient client)
        {
            ZensaVioMessage req = client.DownloadRequest(2);

            req.PutData(0, (sbyte)0x36);

            //0x04 = Detaillierte Geschwindigkeit
            req.PutData(1, 0x04);

            return req;
        }

        public static ZensaVioMessage RequestTechnicalData(ZensaVioClient client)
        {
            ZensaVioMessage req = client.DownloadRequest(2);

            req.PutData(0, (sbyte)0x36);

            //0x05 = Technische Daten
            req.PutData(1, 0x05);

            return req;
        }

        public static ZensaVioMessage RequestCard(ZensaVioClient client)
        {
            ZensaVioMessage req = client.DownloadRequest(2);

            req.PutData(0, (sbyte)0x36);

            //0x06 = Card
            req.PutData(1, 0x06);

            return req;
        }

        /// <summary>
        /// DOWNLOAD-Protokoll: Übertragung quittieren
        /// </summary>
        /// <param name="client"></param>
        /// <param name="msgC">Übertragungszähler</param>
        public static ZensaVioMessage AcknowledgeSubMessage(ZensaVioClient client, int msgC)
        {
            // Four bytes hold 0x83 at offset 0, 0x76 at offset 1, and the counter in the 2-byte
            // field at offsets 2 and 3.
            ZensaVioMessage req = client.DownloadRequest(4);

            // 0x83 (131) is above sbyte's maximum of 127, so the unchecked cast wraps it to -125.
            req.PutData(0, unchecked((sbyte)0x83));

            //DATEN_EMPFANGEN = 0x76
            req.PutData(1, 0x76);

            //Zähler (2byte)
            req.PutDataInt16(2, msgC);

            return req;
        }

        public static bool IsPositiveResponseTransferData(ZensaVioMessage msg)
        {
            // A reply counts as positive only on interface 1 with 0x76 as its first data byte;
            // other interfaces are rejected whatever their data.
            return msg.Interface == 1 && msg.GetData(0) == 0x76;
        }

        public static bool IsResponsePending(ZensaVioMessage msg)
        {
            // Byte 0 must be 0x7F and byte 2 must be 0x78 on interface 1; byte 1 is not examined.
            return msg.Interface == 1 && msg.GetData(0) == 0x7F && msg.GetData(2) == 0x78;
        }
    }
}
