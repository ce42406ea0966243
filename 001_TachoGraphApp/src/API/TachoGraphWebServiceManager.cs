/*
 * Wraps a SOAP web service for tachograph file uploads in a process-wide singleton that builds
 * each call's envelope, posts it over HTTP and reduces the reply to a dictionary. Every public
 * call follows the same path. Its parameters go into a dictionary, CreateSoapBody turns them into
 * an envelope, and CreateSOAPWebRequest prepares the POST. The reply must then be HTTP 200 with a
 * non-blank body before named result elements are read from it. The only shared state is r_header,
 * a cookie captured by SetReadInwith and replayed by the other calls, so SetReadInwith has to run
 * first for that cookie to be sent. Every result carries an "ERROR" key holding a TGError, and
 * TransferOpen yields the import handle that TransferFile and TransferClose take.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using TachoGraphApp.Models;

namespace TachoGraphApp.API
{
    /// <summary>
    /// Sealed with a private constructor, so the only instance is the one handed out by Instance.
    /// </summary>
    public sealed class TachoGraphWebServiceManager
    {
        /// <summary>
        /// SOAP 1.1 envelope namespace; the Envelope and Body elements are created in it.
        /// </summary>
        static XNamespace NS = "http://schemas.xmlsoap.org/soap/envelope/";
        /// <summary>
        /// Namespace of the service's operation and parameter elements; every root node and
        /// parameter name is placed in it.
        /// </summary>
        static XNamespace MYNS = "http://tachoservice.example/Tachopoint";
        /// <summary>
        /// Only declared as an xmlns prefix on the envelope, together with XSD below; no element is
        /// built in either namespace.
        /// </summary>
        static XNamespace XSI = "http://www.w3.org/2001/XMLSchema-instance";
        static XNamespace XSD = "http://www.w3.org/2001/XMLSchema";

        /// <summary>
        /// Guards creation of the instance. Because instance is volatile, the unlocked first read
        /// in Instance sees a fully constructed object.
        /// </summary>
        static readonly object locker = new object();
        static volatile TachoGraphWebServiceManager instance = null;
        /// <summary>
        /// Cookie value taken from the Set-Cookie header of a SetReadInwith reply. It starts empty,
        /// which the other calls treat as "send no Cookie header". As a field of the singleton it
        /// is shared by every caller and replaced whenever a SetReadInwith reply carries the
        /// header.
        /// </summary>
        string r_header = string.Empty;

        TachoGraphWebServiceManager()
        {
        }

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the object exists, and the
        /// inner test stops a thread that waited on the lock from creating a second one.
        /// </summary>
        public static TachoGraphWebServiceManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new TachoGraphWebServiceManager();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Returns null for a blank action, otherwise a fresh POST to the service endpoint. Callers
        /// must add any Cookie header before GetRequestStream, because HttpWebRequest rejects
        /// header changes once the request has started.
        /// </summary>
        HttpWebRequest CreateSOAPWebRequest(string action)
        {
            if (string.IsNullOrWhiteSpace(action))
            {
                return null;
            }

            // Every operation posts to this one URL; the operation is selected by the SOAPAction
            // header, not by the address.
            HttpWebRequest _wReq = (HttpWebRequest)WebRequest.Create("https://tachoservice.example/fleetservices/webservices/techopoint/techo.asmx?wsdl");
            _wReq.Host = "tachoservice.example";
            // The action must match the root node given to CreateSoapBody, e.g. ".../TransferOpen"
            // goes with a TransferOpen root element.
            _wReq.Headers.Add("SOAPAction", action);
            _wReq.ContentType = "text/xml;charset=\"utf-8\"";
            _wReq.Accept = "text/xml";
            _wReq.KeepAlive = true;
            _wReq.Method = "POST";
            // A value of -1 means no timeout, so GetRequestStream and GetResponse wait until the
            // server answers or the connection fails.
            _wReq.Timeout = -1;
            return _wReq;
        }

        /// <summary>
        /// Builds the request text as Envelope, then Body, then one root element named after the
        /// operation, with one child per parameter in the dictionary's enumeration order. A blank
        /// root node returns null, and a null parameters dictionary throws in the loop.
        /// </summary>
        string CreateSoapBody(string root_node, Dictionary<string, object> parameters)
        {
            if (string.IsNullOrWhiteSpace(root_node))
            {
                return null;
            }

            // The xmlns attributes bind the xsi, xsd and soap prefixes on the envelope, so the
            // serialized root reads soap:Envelope.
            XElement soapEnvelopeXml = new XElement(NS + "Envelope",
                new XAttribute(XNamespace.Xmlns + "xsi", XSI),
                new XAttribute(XNamespace.Xmlns + "xsd", XSD),
                new XAttribute(XNamespace.Xmlns + "soap", NS));

            XDocument _xDoc = new XDocument();
            _xDoc.Declaration = new XDeclaration("1.0", "utf-8", "true");
            _xDoc.Add(soapEnvelopeXml);
            XElement soapBody = new XElement(NS + "Body");
            soapEnvelopeXml.Add(soapBody);

            // Example: root_node "TransferClose" yields a TransferClose element in the service
            // namespace inside Body.
            XElement root = new XElement(MYNS + root_node);
            soapBody.Add(root);

            foreach (KeyValuePair<string, object> item in parameters)
            {
                // Each value becomes the element's text. An int 1024 gives
                // <iFileSize>1024</iFileSize>, a bool true gives "true" in lower case, and a null
                // value leaves the element empty. Keys must be valid XML names or this constructor
                // throws.
                XElement xml_node = new XElement(MYNS + item.Key, item.Value);
                root.Add(xml_node);
            }
            return _xDoc.ToString();
        }

        /// <summary>
        /// Converts any exception from a call into the usual result shape. The result holds a
        /// single "ERROR" entry whose TGError is the generic ERROR code, with its message replaced
        /// by the exception message. No STATUS or RESULT key is added.
        /// </summary>
        Dictionary<string, object> HandleException(Exception ex)
        {
            Dictionary<string, object> _wres = new Dictionary<string, object>();
            TGError _tempTG = APIError.GetError(ErrorCode.ERROR);
            _tempTG.message = ex.Message;
            _wres.Add("ERROR", _tempTG);
            return _wres;
        }

        #region TACHOGRAPH_APP_USER
        /// <summary>
        /// Sends the read-in setting and, on success, returns only an empty ERROR entry. Its other
        /// effect is to store the session cookie from the reply in r_header for the later calls.
        /// The reply body is checked for content but not parsed.
        /// </summary>
        public Dictionary<string, object> SetReadInwith(int iReadInWith)
        {
            XmlDocument soapEnvelopeXml = null;
            Stream _reqStream = null;
            Stream _resStream = null;

            Dictionary<string, object> _wRes = null;
            try
            {
                Dictionary<string, object> _wParams = new Dictionary<string, object>();
                _wParams.Add("iReadInWith", iReadInWith);
                string _body = CreateSoapBody("setReadInwith", _wParams);

                // The string is loaded into an XmlDocument so it can be written straight to the
                // request stream; malformed XML throws here and ends in the catch block.
                soapEnvelopeXml = new XmlDocument();
                soapEnvelopeXml.LoadXml(_body);

                HttpWebRequest _wReq = CreateSOAPWebRequest("http://tachoservice.example/Tachopoint/setReadInwith");
                // Opening the request stream starts the request. This call adds no Cookie header,
                // so it does not depend on any earlier call.
                _reqStream = _wReq.GetRequestStream();

                // post it
                soapEnvelopeXml.Save(_reqStream);

                // For protocol errors such as 500, GetResponse throws WebException, so those end
                // in the catch block; the status test below handles any other reply that is not
                // 200.
                WebResponse _wResp = _wReq.GetResponse();

                //Status Code Check
                if (((HttpWebResponse)_wResp).StatusCode != HttpStatusCode.OK)
                {
                    _wRes = new Dictionary<string, object>();
                    _wRes.Add("ERROR", APIError.GetError(ErrorCode.INVALID_RESPONSE));
                    return _wRes;
                }

                //Header Check
                if (_wResp.Headers != null)
                {
                    // Only the Set-Cookie header is kept. When present, its whole value string
                    // replaces r_header; when absent, the previous value stays.
                    foreach (var key in _wResp.Headers.Keys)
                    {
                        if (key.Equals("Set-Cookie"))
                        {
                            r_header = _wResp.Headers[key.ToString()];
                        }
                    }
                }

                //Body checking
                _resStream = _wResp.GetResponseStream();
                StreamReader _rdr = new StreamReader(_resStream);
                string _wSRes = _rdr.ReadToEnd();

                // An empty or whitespace-only body is reported as INVALID_RESPONSE even after HTTP
                // 200.
                if (string.IsNullOrWhiteSpace(_wSRes))
                {
                    _wRes = new Dictionary<string, object>();
                    _wRes.Add("ERROR", APIError.GetError(ErrorCode.INVALID_RESPONSE));
                    return _wRes;
                }

                // A TGError with an empty message and code 0 is the success marker that callers
                // read under "ERROR".
                _wRes = new Dictionary<string, object>();
                _wRes.Add("ERROR", new TGError(string.Empty, 0));
                return _wRes;
            }
            catch (Exception ex)
            {
                // The full exception text is logged before it is reduced to its message in the
                // result.
                ConsoleManager.WriteLine($"{ex}");
                _wRes = HandleException(ex);
            }
            finally
            {
                if (soapEnvelopeXml != null)
                {
                    soapEnvelopeXml = null;
                }

                // The streams are closed in finally, so they are released on every path, including
                // the early returns inside try. A return value already chosen in try is still
                // delivered, because finally does not replace it.
                if (_reqStream != null)
                {
                    _reqStream.Close();
                    _reqStream.Dispose();
                    _reqStream = null;
                }

                if (_resStream != null)
                {
                    _resStream.Close();
                    _resStream.Dispose();
                    _resStream = null;
                }
            }

            // Reached only after the catch block, so it returns the exception-shaped result.
            return _wRes;
        }

        /// <summary>
        /// Authenticates with account, user, password and driver card number. On success "STATUS"
        /// holds the integer from AuthenticateAppUserResult, and "RESULT" holds the ClientReference
        /// string that the transfer calls take as their client reference.
        /// </summary>
        public Dictionary<string, object> AuthenticateAppUser(string AccountName, 
            string UserName, 
            string Password, 
            string DriverCardNumber)
        {
            XmlDocument soapEnvelopeXml = null;
            Stream _reqStream = null;
            Stream _resStream = null;

            Dictionary<string, object> _wRes = null;
            try
            {
                Dictionary<string, object> _wParams = new Dictionary<string, object>();
                _wParams.Add("AccountName", AccountName);
                _wParams.Add("UserName", UserName);
                _wParams.Add("Password", Password);
                // The driver card number is sent under the element name DriverCardNo, which
                // differs from the parameter name.
                _wParams.Add("DriverCardNo", DriverCardNumber);
                string _body = CreateSoapBody("AuthenticateAppUser", _wParams);

                soapEnvelopeXml = new XmlDocument();
                soapEnvelopeXml.LoadXml(_body);

                HttpWebRequest _wReq = CreateSOAPWebRequest("http://tachoservice.example/Tachopoint/AuthenticateAppUser");

                // Replays the cookie captured by SetReadInwith; it has to be added before
                // GetRequestStream below.
                if (!string.IsNullOrWhiteSpace(r_header))
                {
                    _wReq.Headers.Add("Cookie", r_header);
                }

                _reqStream = _wReq.GetRequestStream();

                // post it
                soapEnvelopeXml.Save(_reqStream);

                WebResponse _wResp = _wReq.GetResponse();

                //Status Code Check
                if (((HttpWebResponse)_wResp).StatusCode != HttpStatusCode.OK)
                {
                    _wRes = new Dictionary<string, object>();
                    _wRes.Add("ERROR", APIError.GetError(ErrorCode.INVALID_RESPONSE));
                    return _wRes;
                }

                //Body checking
                _resStream = _wResp.GetResponseStream();
                StreamReader _rdr = new StreamReader(_resStream);

                string _wResult = _rdr.ReadToEnd();

                if (string.IsNullOrWhiteSpace(_wResult))
                {
                    _wRes = new Dictionary<string, object>();
                    _wRes.Add("ERROR", APIError.GetError(ErrorCode.INVALID_RESPONSE));
                    return _wRes;
                }

                XDocument _xDoc = XDocument.Parse(_wResult);

                // Elements are found by local name anywhere in the reply, whatever their
                // namespace. If the element is missing, FirstOrDefault yields null and reading
                // Value throws. If its text is not an integer, int.Parse throws. Either way the
                // catch block returns an ERROR result.
                int _authenticateAppUserResult = int.Parse(_xDoc.Descendants().Where(d => d.Name.LocalName == "AuthenticateAppUserResult").FirstOrDefault().Value);
                string _clientRef = _xDoc.Descendants().Where(d => d.Name.LocalName == "ClientReference").FirstOrDefault().Value;

                _wRes = new Dictionary<string, object>();
                _wRes.Add("ERROR", new TGError(string.Empty, 0));
                _wRes.Add("STATUS", _authenticateAppUserResult);
                _wRes.Add("RESULT", _clientRef);
                return _wRes;
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                _wRes = HandleException(ex);
            }
            finally
            {
                if (soapEnvelopeXml != null)
                {
                    soapEnvelopeXml = null;
                }

                if (_reqStream != null)
                {
                    _reqStream.Close();
                    _reqStream.Dispose();
                    _reqStream = null;
                }

                if (_resStream != null)
                {
                    _resStream.Close();
                    _resStream.Dispose();
                    _resStream = null;
                }
            }
            return _wRes;
        }

        /// <summary>
        /// Starts an upload by sending the client reference with the file size, name and account.
        /// It returns the service status in "STATUS" and the integer iImportHandle in "RESULT";
        /// TransferFile and TransferClose identify the upload by that handle.
        /// </summary>
        public Dictionary<string, object> TransferOpen(string ClientRef, int FileSize, string FileName, string AccountName)
        {
            XmlDocument soapEnvelopeXml = null;
            Stream _reqStream = null;
            Stream _resStream = null;

            Dictionary<string, object> _wRes = null;
            try
            {
                Dictionary<string, object> _wParams = new Dictionary<string, object>();
                _wParams.Add("sClientReference", ClientRef);
                // iFileSize is sent as an int, so the size passed must fit in 32 bits.
                _wParams.Add("iFileSize", FileSize);
                _wParams.Add("sFileName", FileName);
                _wParams.Add("sAccountName", AccountName);

                string _body = CreateSoapBody("TransferOpen", _wParams);

                soapEnvelopeXml = new XmlDocument();
                soapEnvelopeXml.LoadXml(_body);

                HttpWebRequest _wReq = CreateSOAPWebRequest("http://tachoservice.example/Tachopoint/TransferOpen");

                if (!string.IsNullOrWhiteSpace(r_header))
                {
                    _wReq.Headers.Add("Cookie", r_header);
                }

                _reqStream = _wReq.GetRequestStream();
                soapEnvelopeXml.Save(_reqStream);
                WebResponse _wResp = _wReq.GetResponse();

                //Status Code Check
                if (((HttpWebResponse)_wResp).StatusCode != HttpStatusCode.OK)
                {
                    _wRes = new Dictionary<string, object>();
                    _wRes.Add("ERROR", APIError.GetError(ErrorCode.INVALID_RESPONSE));
                    return _wRes;
                }

                //Body checking
                _resStream = _wResp.GetResponseStream();
                StreamReader _rdr = new StreamReader(_resStream);

                string _wResult = _rdr.ReadToEnd();

                if (string.IsNullOrWhiteSpace(_wResult))
                {
                    _wRes = new Dictionary<string, object>();
                    _wRes.Add("ERROR", APIError.GetError(ErrorCode.INVALID_RESPONSE));
                    return _wRes;
                }

                XDocument _xDoc = XDocument.Parse(_wResult);

                int _transferOpenResult = int.Parse(_xDoc.Descendants().Where(d => d.Name.LocalName == "TransferOpenResult").FirstOrDefault().Value);
                // Read by local name like the result element; a missing or non-numeric handle
                // throws and gives the exception result even when the status parsed.
                int _importHandle = int.Parse(_xDoc.Descendants().Where(d => d.Name.LocalName == "iImportHandle").FirstOrDefault().Value);

                _wRes = new Dictionary<string, object>();
                _wRes.Add("ERROR", new TGError(string.Empty, 0));
                _wRes.Add("STATUS", _transferOpenResult);
                _wRes.Add("RESULT", _importHandle);
                return _wRes;
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                _wRes = HandleException(ex);
            }
            finally
            {
                if (soapEnvelopeXml != null)
                {
                    soapEnvelopeXml = null;
                }

                if (_reqStream != null)
                {
                    _reqStream.Close();
                    _reqStream.Dispose();
                    _reqStream = null;
                }

                if (_resStream != null)
                {
                    _resStream.Close();
                    _resStream.Dispose();
                    _resStream = null;
                }
            }
            return _wRes;
        }

        /// <summary>
        /// Sends one block of the file as Base64 text together with its size and start value. Only
        /// "STATUS", from TransferFileResult, is returned.
        /// </summary>
        public Dictionary<string, object> TransferFile(string ClientRef, 
            int ImportHandle, 
            string Base64DataBlock,
            int DataBlockSize,
            int DataBlockStart)
        {
            XmlDocument soapEnvelopeXml = null;
            Stream _reqStream = null;
            Stream _resStream = null;

            Dictionary<string, object> _wRes = null;
            try
            {
                Dictionary<string, object> _wParams = new Dictionary<string, object>();
                _wParams.Add("sClientReference", ClientRef);
                _wParams.Add("iImportHandle", ImportHandle);
                // The Base64 string arrives already encoded and becomes element text unchanged,
                // since Base64 uses no characters that XML must escape. The size and start values
                // are passed through exactly as given.
                _wParams.Add("DataBlock", Base64DataBlock);
                _wParams.Add("iDataBlockSize", DataBlockSize);
                _wParams.Add("iDataBlockStart", DataBlockStart);

                string _body = CreateSoapBody("TransferFile", _wParams);

                soapEnvelopeXml = new XmlDocument();
                soapEnvelopeXml.LoadXml(_body);

                HttpWebRequest _wReq = CreateSOAPWebRequest("http://tachoservice.example/Tachopoint/TransferFile");

                if (!string.IsNullOrWhiteSpace(r_header))
                {
                    _wReq.Headers.Add("Cookie", r_header);
                }

                _reqStream = _wReq.GetRequestStream();
                soapEnvelopeXml.Save(_reqStream);
                WebResponse _wResp = _wReq.GetResponse();

                //Status Code Check
                if (((HttpWebResponse)_wResp).StatusCode != HttpStatusCode.OK)
                {
                    _wRes = new Dictionary<string, object>();
                    _wRes.Add("ERROR", APIError.GetError(ErrorCode.INVALID_RESPONSE));
                    return _wRes;
                }

                //Body checking
                _resStream = _wResp.GetResponseStream();
                StreamReader _rdr = new StreamReader(_resStream);

                string _wResult = _rdr.ReadToEnd();

                if (string.IsNullOrWhiteSpace(_wResult))
                {
                    _wRes = new Dictionary<string, object>();
                    _wRes.Add("ERROR", APIError.GetError(ErrorCode.INVALID_RESPONSE));
                    return _wRes;
                }

                XDocument _xDoc = XDocument.Parse(_wResult);

                // Unlike TransferOpen, no RESULT key is added, so callers read only STATUS and
                // ERROR from this call.
                int _transferFileResult = int.Parse(_xDoc.Descendants().Where(d => d.Name.LocalName == "TransferFileResult").FirstOrDefault().Value);


                _wRes = new Dictionary<string, object>();
                _wRes.Add("ERROR", new TGError(string.Empty, 0));
                _wRes.Add("STATUS", _transferFileResult);
                return _wRes;
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                _wRes = HandleException(ex);
            }
            finally
            {
                if (soapEnvelopeXml != null)
                {
                    soapEnvelopeXml = null;
                }

                if (_reqStream != null)
                {
                    _reqStream.Close();
                    _reqStream.Dispose();
                    _reqStream = null;
                }

                if (_resStream != null)
                {
                    _resStream.Close();
                    _resStream.Dispose();
                    _resStream = null;
                }
            }
            return _wRes;
        }

        /// <summary>
        /// Finishes or aborts the upload named by the handle. It returns "STATUS" and the
        /// sFileTicket string in "RESULT".
        /// </summary>
        public Dictionary<string, object> TransferClose(string ClientRef, int ImportHandle, bool IsAbort)
        {
            XmlDocument soapEnvelopeXml = null;
            Stream _reqStream = null;
            Stream _resStream = null;

            Dictionary<string, object> _wRes = null;
            try
            {
                Dictionary<string, object> _wParams = new Dictionary<string, object>();
                _wParams.Add("sClientReference", ClientRef);
                _wParams.Add("iImportHandle", ImportHandle);
                // The bool is serialized as "true" or "false".
                _wParams.Add("bAbort", IsAbort);

                string _body = CreateSoapBody("TransferClose", _wParams);

                soapEnvelopeXml = new XmlDocument();
                soapEnvelopeXml.LoadXml(_body);

                HttpWebRequest _wReq = CreateSOAPWebRequest("http://tachoservice.example/Tachopoint/TransferClose");

                if (!string.IsNullOrWhiteSpace(r_header))
                {
                    _wReq.Headers.Add("Cookie", r_header);
                }

                _reqStream = _wReq.GetRequestStream();
                soapEnvelopeXml.Save(_reqStream);
                WebResponse _wResp = _wReq.GetResponse();

                //Status Code Check
                if (((HttpWebResponse)_wResp).StatusCode != HttpStatusCode.OK)
                {
                    _wRes = new Dictionary<string, object>();
                    _wRes.Add("ERROR", APIError.GetError(ErrorCode.INVALID_RESPONSE));
                    return _wRes;
                }

                //Body checking
                _resStream = _wResp.GetResponseStream();
                StreamReader _rdr = new StreamReader(_resStream);

                string _wResult = _rdr.ReadToEnd();

                if (string.IsNullOrWhiteSpace(_wResult))
                {
                    _wRes = new Dictionary<string, object>();
                    _wRes.Add("ERROR", APIError.GetError(ErrorCode.INVALID_RESPONSE));
                    return _wRes;
                }

                XDocument _xDoc = XDocument.Parse(_wResult);

                // If the result text is not an integer, TryParse leaves the status at 0 instead of
                // throwing. A missing element still throws on Value and ends in the catch block.
                var _resultElement = _xDoc.Descendants().Where(d => d.Name.LocalName == "TransferCloseResult").FirstOrDefault();
                int _transferCloseResult = 0;
                int.TryParse(_resultElement.Value, out _transferCloseResult);

                // sFileTicket must be present. When it is missing, Value on null throws, and the
                // whole call returns the exception result even though the status parsed.
                string _fileTicket = _xDoc.Descendants().Where(d => d.Name.LocalName == "sFileTicket").FirstOrDefault().Value;

                _wRes = new Dictionary<string, object>();
                _wRes.Add("ERROR", new TGError(string.Empty, 0));
                _wRes.Add("STATUS", _transferCloseResult);
                _wRes.Add("RESULT", _fileTicket);
                return _wRes;
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                _wRes = HandleException(ex);
            }
            finally
            {
                if (soapEnvelopeXml != null)
                {
                    soapEnvelopeXml = null;
                }

                if (_reqStream != null)
                {
                    _reqStream.Close();
                    _reqStream.Dispose();
                    _reqStream = null;
                }

                if (_resStream != null)
                {
                    _resStream.Close();
                    _resStream.Dispose();
                    _resStream = null;
                }
            }
            return _wRes;
        }
        #endregion
    }
}
