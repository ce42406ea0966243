/*
 * Builds the whole multipart body in a memory stream before anything is sent, so the request
 * length is known up front. Create one instance per request, add fields and files in the order
 * they should appear, then call Finish once. Finish writes the closing boundary, sends the
 * buffered bytes and reads the reply as text.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace TachoGraphApp.API.RESTAPI
{
    /// <summary>
    /// Posts a multipart/form-data request: form fields and files are added in order, Finish
    /// sends the request and returns the reply body; an HTTP error throws.
    /// </summary>
    public class MultipartUtility
    {
        /// <summary>
        /// The boundary is the clock's tick count in hex after four dashes. It separates every
        /// part, and the closing line uses it too.
        /// </summary>
        readonly string boundary = "----" + DateTime.Now.Ticks.ToString("x");
        readonly HttpWebRequest request;
        readonly Encoding encoding;
        readonly MemoryStream body = new MemoryStream();

        public MultipartUtility(string requestURL, string charset)
        {
            // Encodes every header and form value written through Write. An unknown charset name
            // makes GetEncoding throw here, before any request is created.
            encoding = Encoding.GetEncoding(charset);
            request = (HttpWebRequest)WebRequest.Create(requestURL);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
        }

        public void AddFormField(string name, object value)
        {
            // Each field is a part: delimiter line, headers, an empty line, the value, then CRLF.
            // The value is formatted through string interpolation, so a null value is sent as an
            // empty string.
            Write($"--{boundary}\r\nContent-Disposition: form-data; name=\"{name}\"\r\n" +
                  $"Content-Type: text/plain; charset={encoding.WebName}\r\n\r\n{value}\r\n");
        }

        public void AddFilePart(string fieldName, string filePath)
        {
            var fileName = Path.GetFileName(filePath);
            // Only the last segment of the path goes into filename, so the folder names are not
            // sent.
            Write($"--{boundary}\r\nContent-Disposition: form-data; name=\"{fieldName}\"; filename=\"{fileName}\"\r\n" +
                  "Content-Type: application/octet-stream\r\nContent-Transfer-Encoding: binary\r\n\r\n");
            // The whole file is read into memory. Its bytes go into the body unencoded, unlike the
            // text parts.
            var bytes = File.ReadAllBytes(filePath);
            body.Write(bytes, 0, bytes.Length);
            // The CRLF ends the file data so that the next delimiter starts on its own line.
            Write("\r\n");
        }

        public string Finish()
        {
            // The trailing "--" marks the end of the body. Parts added after Finish would be sent
            // after it.
            Write($"--{boundary}--\r\n");
            // The length must be set before GetRequestStream. It counts every byte buffered so
            // far.
            request.ContentLength = body.Length;
            using (var stream = request.GetRequestStream())
            {
                body.WriteTo(stream);
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                // Error statuses already throw inside GetResponse. This check also rejects other
                // success codes, such as 201 or 204.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new WebException("Server returned status: " + response.StatusCode);
                }
                return reader.ReadToEnd();
            }
        }

        void Write(string text)
        {
            var bytes = encoding.GetBytes(text);
            body.Write(bytes, 0, bytes.Length);
        }
    }
}
