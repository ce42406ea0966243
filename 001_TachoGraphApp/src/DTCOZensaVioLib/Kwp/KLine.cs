/*
 * Builds request messages for a client's K-line channel and classifies replies by their leading
 * bytes. Request helpers either pass a finished byte array to KlineRequest or get a sized message
 * from it and fill it with PutData at fixed offsets. Each classifier demands interface 0 and a
 * first byte equal to the request's service byte plus 0x40 (0x22 to 0x62, 0x31 to 0x71, 0x35 to
 * 0x75, 0x36 to 0x76, 0x10 to 0x50), or 0x7F for a refusal. Accessors then pull fields out at
 * fixed offsets. All members are static and the class keeps no state.
 */
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.Kwp
{
    [Preserve(AllMembers = true)]
    public class KLine
    {
        public static ZensaVioMessage ReadVrn(ZensaVioClient client)
        {
            // Service byte 0x22 then two identifier bytes. The unchecked cast is needed because
            // 0xF9 is above sbyte's range and is stored as -7.
            return client.KlineRequest(new sbyte[] { 0x22, unchecked((sbyte)0xF9), 0x7e });
        }

        public static bool IsReadVrn(ZensaVioMessage msg)
        {
            // Matches reply byte 0x62 and the 16-bit value at offset 1 equal to 0xF97E, the same
            // two bytes F9 7E the request sent.
            return msg.Interface == 0 && msg.GetData(0) == (0x62) && msg.GetDataInt16(1) == 0xF97E;
        }

        public static ZensaVioMessage readVin(ZensaVioClient client)
        {
            // Same three-byte layout with identifier bytes F1 90; IsReadVin expects 0xF190 back.
            return client.KlineRequest(new sbyte[] { 0x22, unchecked((sbyte)0xF1), unchecked((sbyte)0x90) });
        }

        public static bool IsReadVin(ZensaVioMessage msg)
        {
            return msg.Interface == 0 && msg.GetData(0) == (0x62) && msg.GetDataInt16(1) == 0xF190;
        }

        public static ZensaVioMessage readDriverCard(ZensaVioClient client)
        {
            // Identifier bytes F9 16, checked as 0xF916; the co-driver request differs only in its
            // last byte, 0x17.
            return client.KlineRequest(new sbyte[] { 0x22, unchecked((sbyte)0xF9), 0x16 });
        }

        public static bool IsReadDriverCard(ZensaVioMessage msg)
        {
            return msg.Interface == 0 && msg.GetData(0) == (0x62) && msg.GetDataInt16(1) == 0xF916;
        }

        public static bool IsReadSystemSupplierIdentifier(ZensaVioMessage msg)
        {
            return msg.Interface == 0 && msg.GetData(0) == (0x62) && msg.GetDataInt16(1) == 0xF18A;
        }

        public static ZensaVioMessage readSystemSupplierIdentifier(ZensaVioClient client)
        {
            return client.KlineRequest(new sbyte[] { 0x22, unchecked((sbyte)0xF1), unchecked((sbyte)0x8a) });
        }

        public static bool IsReadSystemSupplierVersion(ZensaVioMessage msg)
        {
            return msg.Interface == 0 && msg.GetData(0) == (0x62) && msg.GetDataInt16(1) == 0xF195;
        }

        public static ZensaVioMessage readSystemSupplierVersion(ZensaVioClient client)
        {
            return client.KlineRequest(new sbyte[] { 0x22, unchecked((sbyte)0xF1), unchecked((sbyte)0x95) });
        }

        public static bool IsReadSystemSupplierSWNumber(ZensaVioMessage msg)
        {
            return msg.Interface == 0 && msg.GetData(0) == (0x62) && msg.GetDataInt16(1) == 0xF194;
        }

        public static ZensaVioMessage readSystemSupplierSWNumber(ZensaVioClient client)
        {
            return client.KlineRequest(new sbyte[] { 0x22, unchecked((sbyte)0xF1), unchecked((sbyte)0x94) });
        }

        public static ZensaVioMessage readCoDriverCard(ZensaVioClient client)
        {
            return client.KlineRequest(new sbyte[] { 0x22, unchecked((sbyte)0xF9), 0x17 });
        }

        public static bool IsReadCoDriverCard(ZensaVioMessage msg)
        {
            return msg.Interface == 0 && msg.GetData(0) == (0x62) && msg.GetDataInt16(1) == 0xF917;
        }

        /// <summary>
        /// Routine replies share one layout: 0x71, then at offset 2 the 16-bit value 384 (0x0180),
        /// echoing request bytes 0x01 0x80, then a code at offset 4. Offset 1 is not checked. Code
        /// 2 answers the code 1 that remoteCompanyCardReady sends.
        /// </summary>
        public static bool IsVuReady(ZensaVioMessage msg)
        {
            return msg.Interface == 0 && msg.GetData(0) == (0x71) && msg.GetDataInt16(2) == 384 && msg.GetData(4) == 2;
        }

        /// <summary>
        /// Code 4, one above the 3 that companyCardToVuData sends.
        /// </summary>
        public static bool IsVuToCompanyCardData(ZensaVioMessage msg)
        {
            return msg.Interface == 0 && msg.GetData(0) == (0x71) && msg.GetDataInt16(2) == 384 && msg.GetData(4) == 4;
        }
        /// <summary>
        /// Skips the 5-byte routine header; the length is Length - 5, so a bare header gives zero.
        /// </summary>
        public static sbyte[] GetRoutineControlPayload(ZensaVioMessage msg)
        {
            return msg.GetData(5, msg.Length - 5);
        }

        public static bool IsRemoteAuthenticationSucceeded(ZensaVioMessage msg)
        {
            return msg.Interface == 0 && msg.GetData(0) == (0x71) && msg.GetDataInt16(2) == 384 && msg.GetData(4) == 6;
        }

        /// <summary>
        /// Code 8, one above the 7 that remoteDownloadDataRequest sends; code 10 follows the 9 of
        /// closeRemoteAuthentication.
        /// </summary>
        public static bool IsRemoteDownloadAccessGranted(ZensaVioMessage msg)
        {
            return msg.Interface == 0 && msg.GetData(0) == (0x71) && msg.GetDataInt16(2) == 384 && msg.GetData(4) == 8;
        }

        public static bool IsRemoteAuthenticationClosed(ZensaVioMessage msg)
        {
            return msg.Interface == 0 && msg.GetData(0) == (0x71) && msg.GetDataInt16(2) == 384 && msg.GetData(4) == 10;
        }

        public static bool IsApduError(ZensaVioMessage msg)
        {
            return msg.Interface == 0 && msg.GetData(0) == (0x71) && msg.GetDataInt16(2) == 384 && msg.GetData(4) == 12;
        }

        public static bool IsAuthenticationError(ZensaVioMessage msg)
        {
            return msg.Interface == 0 && msg.GetData(0) == (0x71) && msg.GetDataInt16(2) == 384 && msg.GetData(4) == 14;
        }

        public static bool IsRequestUploadPositive(ZensaVioMessage msg)
        {
            // Requires 0x10 and 0xFF after 0x75; unchecked turns 0xFF into -1 so it compares as a
            // signed byte.
            return msg.Interface == 0 && msg.GetData(0) == (0x75) && msg.GetData(1) == 0x10 && msg.GetData(2) == unchecked((sbyte)0xFF);
        }

        public static bool IsTransferDataResponse(ZensaVioMessage msg)
        {
            // Any 0x76 on interface 0 matches. The accessors below read the block index at offset
            // 1 and the payload from offset 4, skipping byte 3.
            return msg.Interface == 0 && msg.GetData(0) == (0x76);
        }

        public static int GetTransferDataIndex(ZensaVioMessage msg)
        {
            return msg.GetDataInt16(1);
        }

        public static sbyte[] GetTransferData(ZensaVioMessage msg)
        {
            return msg.GetData(4, msg.Length - 4);
        }

        public static bool IsTooManyAuthenticationErrors(ZensaVioMessage msg)
        {
            return msg.Interface == 0 && msg.GetData(0) == (0x71) && msg.GetDataInt16(2) == 384 && msg.GetData(4) == 16;
        }

        public static bool IsStartDiagnosticSession(ZensaVioMessage msg, int type)
        {
            // The cast keeps only the low 8 bits of type, so 0x81 compares as -127, the same byte.
            return msg.Interface == 0 && msg.GetData(0) == (0x50) && msg.GetData(1) == (sbyte)type;
        }

        public static bool IsError(ZensaVioMessage msg)
        {
            // Matches every refusal, including the pending one that IsResponsePending picks out.
            return msg.Interface == 0 && msg.GetData(0) == (0x7f);
        }

        public static int getError(ZensaVioMessage msg)
        {
            // Reads offset 2 without checking that the message is a refusal.
            return msg.GetData(2);
        }

        public static bool IsResponsePending(ZensaVioMessage msg)
        {
            // Every message this accepts also passes IsError, so a caller that waits out pending
            // replies must test this first.
            return msg.Interface == 0 && msg.GetData(0) == (0x7f) && msg.GetData(2) == 0x78;
        }

        public static ZensaVioMessage remoteCompanyCardReady(ZensaVioClient client, sbyte[] atr)
        {
            // Sized atr.Length + 5: header 0x31 0x01 0x01 0x80, code 1 at offset 4, atr from
            // offset 5. For example, a 10-byte atr gives 15 bytes.
            var msg = client.KlineRequest(atr.Length + 5);
            msg.PutData(0, (0x31));
            msg.PutData(1, 0x01);
            msg.PutData(2, 0x01);
            msg.PutData(3, unchecked((sbyte)0x80));
            msg.PutData(4, 0x01);
            msg.PutData(5, atr);
            return msg;
        }

        public static ZensaVioMessage companyCardToVuData(ZensaVioClient client, sbyte[] apdu)
        {
            // Same header with code 3, apdu copied from offset 5.
            var msg = client.KlineRequest(apdu.Length + 5);
            msg.PutData(0, (0x31));
            msg.PutData(1, 0x01);
            msg.PutData(2, 0x01);
            msg.PutData(3, unchecked((sbyte)0x80));
            msg.PutData(4, 0x03);
            msg.PutData(5, apdu);
            return msg;
        }

        public static ZensaVioMessage remoteDownloadDataRequest(ZensaVioClient client, sbyte[] rqlist)
        {
            // Same header with code 7, request list from offset 5.
            var msg = client.KlineRequest(rqlist.Length + 5);
            msg.PutData(0, (0x31));
            msg.PutData(1, 0x01);
            msg.PutData(2, 0x01);
            msg.PutData(3, unchecked((sbyte)0x80));
            msg.PutData(4, 0x07);
            msg.PutData(5, rqlist);
            return msg;
        }

        public static ZensaVioMessage closeRemoteAuthentication(ZensaVioClient client)
        {
            // Header alone, five bytes, with code 9.
            var msg = client.KlineRequest(5);
            msg.PutData(0, (0x31));
            msg.PutData(1, 0x01);
            msg.PutData(2, 0x01);
            msg.PutData(3, unchecked((sbyte)0x80));
            msg.PutData(4, 0x09);
            return msg;
        }

        public static ZensaVioMessage requestUpload(ZensaVioClient client, int address, int size)
        {
            // Eleven bytes: 0x35, 0x00, the method byte, address in bytes 3 to 6 and size in bytes
            // 7 to 10.
            var msg = client.KlineRequest(11);
            msg.PutData(0, (0x35));
            msg.PutData(1, 0x00);
            msg.PutData(2, /*compressionMethod*/0x44);
            msg.PutDataInt32(3, address);
            msg.PutDataInt32(7, size);
            return msg;
        }

        public static ZensaVioMessage transferData(ZensaVioClient client, int counter, int trep, int date)
        {
            // Eight bytes: 0x36, counter in bytes 1 and 2 via PutDataIntLe16, trep at 3 and date
            // in bytes 4 to 7. The sbyte cast sends only trep's low 8 bits.
            var msg = client.KlineRequest(8);
            msg.PutData(0, (0x36));
            msg.PutDataIntLe16(1, counter);
            msg.PutData(3, (sbyte)trep);
            msg.PutDataInt32(4, date);
            return msg;
        }
        public static ZensaVioMessage transferDataCard(ZensaVioClient client, int counter, int trep, int type)
        {
            // Five-byte form with a type byte at offset 4 in place of the date.
            var msg = client.KlineRequest(5);
            msg.PutData(0, (0x36));
            msg.PutDataIntLe16(1, counter);
            msg.PutData(3, (sbyte)trep);
            msg.PutData(4, (sbyte)type);
            return msg;
        }

        public static ZensaVioMessage transferData(ZensaVioClient client, int counter, int trep)
        {
            // Shortest form, four bytes, with no field after trep.
            var msg = client.KlineRequest(4);
            msg.PutData(0, (0x36));
            msg.PutDataIntLe16(1, counter);
            msg.PutData(3, (sbyte)trep);
            return msg;
        }

        public static ZensaVioMessage startDiagnosticSession(ZensaVioClient client, int sessionType)
        {
            // Two bytes: 0x10 and the low 8 bits of sessionType; the reply check compares the same
            // byte.
            return client.KlineRequest(new sbyte[] { 0x10, (sbyte)sessionType });
        }
    }
}
