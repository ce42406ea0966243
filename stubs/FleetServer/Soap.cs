// Stand-in for the back office's SOAP upload service (techo.asmx, API/TachoGraphWebServiceManager.cs
// and the proxies API/Techo.cs, API/AT/Techo.cs): setReadInwith, AuthenticateAppUser, TransferOpen,
// TransferFile, TransferClose. Reads SOAP 1.1 document/literal wrapped requests and answers
// <Op>Response in the request's namespace; a closed upload is written to the data folder's cards/.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;

namespace FleetServer
{
    public static class Soap
    {
        static readonly XNamespace Env = "http://schemas.xmlsoap.org/soap/envelope/";
        // Status codes the app reads (DriverCardDownloadViewModel, ZensavioConstants.POSITIVE_RESPONSE_SERVER = 0).
        const int AUTH_OK = 1011, ACCOUNT_NOT_FOUND = 1006, WRONG_LOGIN = 1007, NO_UPLOAD_RIGHT = 1009, CARD_NOT_ALLOWED = 1015;
        const int POSITIVE = 0, NEGATIVE = 1;

        class Client { public string Account, User, Card; public int ReadInWith; }
        class Transfer { public string Client, FileName; public byte[] Data; public bool[] Got; }

        static readonly ConcurrentDictionary<string, int> sessions = new ConcurrentDictionary<string, int>();
        static readonly ConcurrentDictionary<string, Client> clients = new ConcurrentDictionary<string, Client>();
        static readonly ConcurrentDictionary<int, Transfer> transfers = new ConcurrentDictionary<int, Transfer>();
        static int lastHandle;

        /// <summary>Returns the response envelope; the operation comes from SOAPAction, else from the body element.</summary>
        public static string Handle(Store store, HttpListenerRequest request, byte[] body, HttpListenerResponse response, out string summary)
        {
            var call = XDocument.Load(new MemoryStream(body)).Root.Element(Env + "Body").Elements().First();
            string action = (request.Headers["SOAPAction"] ?? "").Trim('"', ' ');
            string op = action.Length > 0 ? action.Substring(action.LastIndexOf('/') + 1) : call.Name.LocalName;
            XNamespace ns = call.Name.Namespace;
            string P(string name) => call.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value ?? "";
            int N(string name) => int.TryParse(P(name), out int v) ? v : 0;
            string session = request.Cookies["ASP.NET_SessionId"]?.Value;
            var s = store.Settings;
            object[] result;

            switch (op)
            {
                case "setReadInwith":
                    if (session == null)
                    {
                        session = Guid.NewGuid().ToString("N");
                        response.Headers.Add("Set-Cookie", "ASP.NET_SessionId=" + session + "; path=/; HttpOnly");
                    }
                    sessions[session] = N("iReadInWith");
                    result = new object[0];
                    break;
                case "AuthenticateAppUser":
                    string card = P("DriverCardNo").Trim(), reference = "";
                    int status = !s.Account.Equals(P("AccountName"), StringComparison.OrdinalIgnoreCase) ? ACCOUNT_NOT_FOUND
                        : !s.User.Equals(P("UserName"), StringComparison.OrdinalIgnoreCase) || s.Password != P("Password") ? WRONG_LOGIN
                        : !s.Has("DriverCardDownload") ? NO_UPLOAD_RIGHT
                        : s.DriverCards.Count > 0 && !s.DriverCards.Any(c => c.Trim().Equals(card, StringComparison.OrdinalIgnoreCase)) ? CARD_NOT_ALLOWED
                        : AUTH_OK;
                    if (status == AUTH_OK)
                    {
                        reference = Guid.NewGuid().ToString("N");
                        clients[reference] = new Client { Account = s.Account, User = s.User, Card = card, ReadInWith = session != null && sessions.TryGetValue(session, out int r) ? r : 0 };
                    }
                    result = new object[] { "AuthenticateAppUserResult", status, "ClientReference", reference };
                    break;
                case "TransferOpen":
                    int size = N("iFileSize"), handle = 0;
                    bool open = clients.ContainsKey(P("sClientReference")) && size > 0 && P("sFileName").Trim().Length > 0;
                    if (open)
                    {
                        handle = Interlocked.Increment(ref lastHandle);
                        transfers[handle] = new Transfer { Client = P("sClientReference"), FileName = Path.GetFileName(P("sFileName").Trim()), Data = new byte[size], Got = new bool[size] };
                    }
                    result = new object[] { "TransferOpenResult", open ? POSITIVE : NEGATIVE, "iImportHandle", handle };
                    break;
                case "TransferFile":
                    result = new object[] { "TransferFileResult", WriteBlock(P("sClientReference"), N("iImportHandle"), P("DataBlock"), N("iDataBlockSize"), N("iDataBlockStart")) };
                    break;
                case "TransferClose":
                    string ticket = "";
                    int closed = Close(store, P("sClientReference"), N("iImportHandle"), P("bAbort") == "true", ref ticket);
                    result = new object[] { "TransferCloseResult", closed, "sFileTicket", ticket };
                    break;
                default:
                    response.StatusCode = 500;
                    summary = "unknown operation " + op;
                    return new XDocument(new XElement(Env + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Env), new XElement(Env + "Body",
                        new XElement(Env + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", "Unknown operation " + op))))).ToString();
            }

            var answer = new XElement(ns + (op + "Response"));
            for (int i = 0; i < result.Length; i += 2) answer.Add(new XElement(ns + (string)result[i], result[i + 1]));
            summary = op + " " + string.Join(" ", answer.Elements().Select(e => e.Name.LocalName + "=" + e.Value));
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + new XElement(Env + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", Env),
                new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
                new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"),
                new XElement(Env + "Body", answer)).ToString(SaveOptions.DisableFormatting);
        }

        static int WriteBlock(string client, int handle, string base64, int blockSize, int start)
        {
            if (!transfers.TryGetValue(handle, out var t) || t.Client != client) return NEGATIVE;
            byte[] block;
            try { block = Convert.FromBase64String(base64); } catch (FormatException) { return NEGATIVE; }
            int n = Math.Min(block.Length, blockSize);
            if (start < 0 || n <= 0 || start + n > t.Data.Length) return NEGATIVE;
            Array.Copy(block, 0, t.Data, start, n);
            for (int i = start; i < start + n; i++) t.Got[i] = true;
            return POSITIVE;
        }

        /// <summary>Keeps a complete upload: the file as sent, a record in state.json, and the card's download date.</summary>
        static int Close(Store store, string client, int handle, bool abort, ref string ticket)
        {
            if (!transfers.TryGetValue(handle, out var t) || t.Client != client || !clients.TryGetValue(client, out var c)) return NEGATIVE;
            if (abort) { transfers.TryRemove(handle, out _); return POSITIVE; }
            if (t.Got.Any(g => !g)) return NEGATIVE;
            transfers.TryRemove(handle, out _);
            File.WriteAllBytes(store.DataPath("cards", t.FileName), t.Data);
            ticket = handle + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            store.State.Uploads.Add(new CardUpload { Ticket = ticket, FileName = t.FileName, Size = t.Data.Length, Account = c.Account, User = c.User, DriverCard = c.Card, ReadInWith = c.ReadInWith, Time = now });
            store.State.LastCardDownload = now;
            store.Save();
            return POSITIVE;
        }
    }
}
