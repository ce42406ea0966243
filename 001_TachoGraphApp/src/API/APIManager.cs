/*
 * Wraps each server call of the app in a static async method that returns a Dictionary holding an
 * "ERROR" entry on every path and, on success, a "MODEL" entry with the parsed reply. Most methods
 * take the same route: check connectivity through ConnectionHelper, reject a missing parameter,
 * serialize it with Json.NET, get an HttpWebRequest from CreateWebRequest, read the whole body as
 * text and deserialize it into a model type. The image upload instead goes through
 * RESTAPI.MultipartUtility, and the image download through a RestSharp RestClient. Any exception
 * raised inside a method's try block becomes an error object from APIError.GetError under "ERROR",
 * so callers inspect that entry rather than catching exceptions.
 */
namespace TachoGraphApp.API
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Cache;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using RestSharp;
    using System.Text;
    using System.Threading.Tasks;
    using TachoGraphApp.OfflineDatabase;
    using OperationLayerModel = TachoGraphApp.Models.OperationLayerModel;
    using TachoGraphApp.Localisation.LocalisedFiles;
    using TachoGraphApp.Models;
    using TachoGraphApp.Utilities;

    /// <summary>
    /// This class containes all the methods to send user request to the TachoGraph server using RESTFul Calls
    /// </summary>
    public class APIManager
    {
        /// <summary>
        /// The charset
        /// </summary>
        private const string CHARSET = "UTF-8";
        /// <summary>
        /// Creates the web request.
        /// </summary>
        /// <param name="req_code">The req code.</param>
        /// <param name="req_method">The req method.</param>
        /// <param name="json_parameter">The json parameter.</param>
        /// <returns></returns>
        private static HttpWebRequest CreateWebRequest(REQUESTCODE req_code, REQUEST_TYPE req_method = REQUEST_TYPE.POST, string json_parameter = "")
        {   
            // The switch only chooses the endpoint; the caller chooses the verb through
            // req_method. For a POST, json_parameter is used only in the log line below and is
            // never sent, so POST callers must write the body themselves through GetRequestStream
            // before asking for the response.
            string url = "";
            HttpWebRequest webRequest = null;            
            try
            {
                // FIRMWARE_UPGRADE takes its endpoint from the AppResources.versioncheck resource
                // string, while every other case uses a literal. The query-style endpoints end in
                // '=' because GET callers append the serialized JSON directly after them.
                switch(req_code)
                {
                    case REQUESTCODE.LOGIN:
                        url = "https://www.fleetportal.example/fleetservices/mobility/account/LoginFleetApp";
                        break;
                    case REQUESTCODE.FIRMWARE_UPGRADE:
                        url = AppResources.versioncheck;
                        break;
                    case REQUESTCODE.SEARCH_ADD_VRN:
                        url = "https://www.fleetportal.example/fleetservices/mobility/account?VehicleADD=";
                        break;
                    case REQUESTCODE.VC_SEARCHVRN:
                        url = "https://www.fleetportal.example/fleetservices/mobility/account?CheckVRN=";
                        break;
                    case REQUESTCODE.VC_GET_LATEST_CHECKLIST:
                        url = "https://www.fleetportal.example/fleetservices/mobility/account?GetLatestVehicleCheckList=";
                        break;
                    case REQUESTCODE.VC_GET_COMPLETE_CHECKLIST:
                        url = "https://www.fleetportal.example/fleetservices/mobility/account?GetCompleteVehicleCheckList=";
                        break;
                    case REQUESTCODE.VC_DOWNLOAD_CHECKLIST:
                        url = "https://www.fleetportal.example/fleetservices/mobility/account?GetVehicleCheckList=";
                        break;
                    case REQUESTCODE.VC_UPDATE_CHECKLIST:
                        url = "https://www.fleetportal.example/fleetservices/mobility/account/UpdateCheckPointDataNew";
                        break;
                    case REQUESTCODE.VC_IMAGE_UPLOAD:
                        url = "https://www.fleetportal.example/fleetservices/mobility/account/UploadVehicleCheckImageNew";
                        break;
                    case REQUESTCODE.VC_IMAGE_DOWNLOAD:
                        url = "https://www.fleetportal.example/fleetservices/mobility/account/GetVehicleImages=";
                        break;
                    case REQUESTCODE.CHECK_APP_VERSION:
                        url = "https://www.fleetportal.example/fleetservices/mobility/account?CheckTachographAppVersion=";
                        break;
                }

                // Logged before the GET branch appends the parameter, so the URL and the parameter
                // appear separately. LoginAPI passes no parameter, so its log line shows an empty
                // parameter and never the login JSON.
                ConsoleManager.WriteLine(req_method.ToString() + " API REQUEST URL : " + url + " API PARAM: " + json_parameter);
                
                if(req_method == REQUEST_TYPE.GET)
                {
                    // The serialized JSON is appended to the URL as it is, with no encoding step
                    // in this code. For example, CheckTachoGraphAppVersionAPI with version "A1"
                    // requests the version endpoint followed by {"Version":"A1"}. The
                    // browser-style User-Agent, the form content type and the default credentials
                    // are set only on GET requests.
                    url += json_parameter;   
                    webRequest = (HttpWebRequest)WebRequest.Create(url);
                    webRequest.ContentType = "application/x-www-form-urlencoded";
                    webRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/56.0.2924.87 Safari/537.36 Firefox/25.0";
                    webRequest.UseDefaultCredentials = true;
                }
                else 
                {
                    // Only the JSON content type is set for POST. The body is written by the
                    // caller, and it has to be written before GetResponseAsync is called.
                    webRequest = (HttpWebRequest)WebRequest.Create(url); 
                    webRequest.ContentType = "application/json";
                }   

                // Five minutes is 5 × 60 × 1000 = 300000 ms. The cast is needed because
                // HttpWebRequest.Timeout is an int number of milliseconds.
                webRequest.Timeout = (int)TimeSpan.FromMinutes(5).TotalMilliseconds;
                // The verb is the enum member's name, so REQUEST_TYPE.GET becomes "GET". Every
                // REQUEST_TYPE member name used here must spell a valid HTTP method.
                webRequest.Method = req_method.ToString();
            }
            catch(Exception)
            {
                
            }   

            return webRequest;
        }  

        /// <summary>
        /// Logins the API.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns> 
        public static async Task<Dictionary<string, object>> LoginAPI(object parameter)
        {
            // Posts the credentials object as a JSON body to the LOGIN endpoint. MODEL is returned
            // only when the parsed reply's flag equals LOGIN_STATUS_CODE.SUCCESS. webRequest is
            // declared outside the try so that the finally block can reach it.
            HttpWebRequest webRequest = null;
            Dictionary<string, object> returnObject = new Dictionary<string, object>();
            // Connectivity is checked before the parameter, so an offline device reports
            // NO_INTERNET even when parameter is null. ConfigureAwait(false) means the rest of the
            // method is not posted back to the caller's synchronization context. This await sits
            // outside the try, so an exception from IsConnected reaches the caller instead of
            // becoming an ERROR entry.
            if (await ConnectionHelper.IsConnected().ConfigureAwait(continueOnCapturedContext: false) == false)
            {
                var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            // Only null is rejected; any non-null object, including one with empty fields, is
            // serialized and sent.
            if (parameter == null)
            {
                var errorModel = APIError.GetError(ErrorCode.EMPTY_PARAMETER);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            try
            {
                webRequest = CreateWebRequest(REQUESTCODE.LOGIN, REQUEST_TYPE.POST);
                // Serialization happens after CreateWebRequest, so the credentials never reach the
                // request log line written there. The byte array's length is what the stream write
                // uses.
                var json = JsonConvert.SerializeObject(parameter);
                var data = Encoding.UTF8.GetBytes(json);
                // The request stream must be written and disposed before GetResponseAsync is
                // called; disposing it ends the body.
                using (var stream = webRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                
                using (var response = await webRequest.GetResponseAsync().ConfigureAwait(false))
                {
                    ConsoleManager.WriteLine("API Response code : " + ((HttpWebResponse)response).StatusCode.ToString());
                    // HttpWebRequest throws a WebException for error statuses such as 404 or 500,
                    // and that exception goes to the catch block below. This check handles the
                    // remaining non-200 codes, such as 204, which come back as a normal response.
                    if (((HttpWebResponse)response).StatusCode != HttpStatusCode.OK)
                    {
                        var errorModel = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                        if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                        returnObject.Add("ERROR", errorModel);
                        return returnObject;
                    }

                    using (var stream = response.GetResponseStream())
                    {
                        // The whole body is read as text before any parsing so it can be logged
                        // and checked. A body that is empty or only whitespace counts as
                        // INVALID_RESPONSE.
                        var responseString = new StreamReader(stream).ReadToEnd();
                        ConsoleManager.WriteLine("API Response  : " + responseString);
  
                        if (string.IsNullOrWhiteSpace(responseString))
                        {
                            var errorModel = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                            if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                            returnObject.Add("ERROR", errorModel);
                            return returnObject;
                        }
                        // A blank TGError is stored as the success marker before parsing. Every
                        // later failure branch removes it first, because Dictionary.Add throws
                        // ArgumentException on a key that already exists.
                        returnObject.Add("ERROR", new TGError(string.Empty, 0));

                        // The Error handler marks every Json.NET error as handled, so a malformed
                        // member is skipped instead of throwing, and the result may be only partly
                        // filled. This is the only method here that deserializes this leniently;
                        // the others let parse errors throw.
                        JsonSerializerSettings ms_error = new JsonSerializerSettings
                        {
                            Error = delegate (object se, Newtonsoft.Json.Serialization.ErrorEventArgs ev)
                            {
                                ev.ErrorContext.Handled = true;
                            }
                        };

                        var result = JsonConvert.DeserializeObject<OnlineUserInfo>(responseString, ms_error);
                        // Null comes back, for example, when the body is the JSON literal null. It
                        // is reported as INVALID_RESPONSE and no MODEL is added.
                        if (result == null)
                        {
                            var errorModel = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                            if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                            returnObject.Add("ERROR", errorModel);
                            return returnObject;
                        }

                        // A parsed reply still counts as a failure unless flag equals
                        // LOGIN_STATUS_CODE.SUCCESS. UpdateUserDetail runs before MODEL is added,
                        // so if it throws, the catch replaces ERROR and the caller gets no MODEL.
                        if(result.flag == LOGIN_STATUS_CODE.SUCCESS)
                        { 
                            result.UpdateUserDetail();
                            returnObject.Add("MODEL", result);
                            return returnObject; 
                        }
                        else
                        {
                            var errorModel = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                            if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                            // The server's Message replaces the generic text of the
                            // INVALID_RESPONSE error, so the caller receives the server's own
                            // wording for the refusal.
                            errorModel.message = result.Message;
                            returnObject.Add("ERROR", errorModel);
                            return returnObject;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                // A TimeoutException is reported as NO_INTERNET. Every other exception, including
                // the WebException for HTTP error statuses, becomes ERROR carrying ex.Message. The
                // Remove matters when the failure happens after the blank success marker was
                // added.
                if (ex is TimeoutException)
                {
                    var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
                else
                {
                    var errorModel = APIError.GetError(ErrorCode.ERROR);
                    errorModel.message = ex.Message;
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
            }
            finally
            {
                if (webRequest != null) webRequest = null;
            }

            // This line is reached only after the catch block runs, because every path inside the
            // try returns directly.
            return returnObject;
        } 

        /// <summary>
        /// Sends the parameter as JSON in the query string of the endpoint taken from
        /// AppResources.versioncheck, and returns the parsed FirmwareUpgradeResponse under MODEL.
        /// There is no null check on the result, so a body of literal null yields a MODEL entry
        /// that holds null next to the blank success marker.
        /// </summary>
        public static async Task<Dictionary<string, object>> GetFirmwareVersionUpgradeAPI(object parameter)
        {  
            Dictionary<string, object> returnObject = new Dictionary<string, object>();
            if (await ConnectionHelper.IsConnected().ConfigureAwait(continueOnCapturedContext: false) == false)
            {
                var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            if (parameter == null)
            {
                var errorModel = APIError.GetError(ErrorCode.EMPTY_PARAMETER);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            try
            {
                var json = JsonConvert.SerializeObject(parameter);
                // The JSON goes into the URL rather than a body, because CreateWebRequest appends
                // json_parameter for GET requests.
                var webRequest = CreateWebRequest(REQUESTCODE.FIRMWARE_UPGRADE, REQUEST_TYPE.GET, json); 
                using (var response = await webRequest.GetResponseAsync().ConfigureAwait(false))
                {
                    ConsoleManager.WriteLine("API Response code : " + ((HttpWebResponse)response).StatusCode.ToString());
                    if (((HttpWebResponse)response).StatusCode != HttpStatusCode.OK)
                    {
                        var errorModel = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                        if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                        returnObject.Add("ERROR", errorModel);
                        return returnObject;
                    }

                    using (var stream = response.GetResponseStream())
                    { 
                        var responseString = new StreamReader(stream).ReadToEnd();
                        ConsoleManager.WriteLine("API Response  : " + responseString);
  
                        // For this call a blank body is an INVALID_RESPONSE error, as in LoginAPI;
                        // the vehicle-check calls below treat a blank body differently.
                        if (string.IsNullOrWhiteSpace(responseString))
                        {
                            var errorModel = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                            if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                            returnObject.Add("ERROR", errorModel);
                            return returnObject;
                        }
                        returnObject.Add("ERROR", new TGError(string.Empty, 0));
                        // Default Json.NET settings apply, so malformed JSON throws here after the
                        // blank TGError was added. The catch then swaps that entry for an ERROR
                        // error that carries the parser's message.
                        var result = JsonConvert.DeserializeObject<FirmwareUpgradeResponse>(responseString);
                        returnObject.Add("MODEL", result);
                        return returnObject;
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                if (ex is TimeoutException)
                {
                    var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
                else
                {
                    var errorModel = APIError.GetError(ErrorCode.ERROR);
                    errorModel.message = ex.Message;
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
            }

            return returnObject;
        } 

        /// <summary>
        /// Sends version to the CHECK_APP_VERSION endpoint and returns the server's reply, parsed
        /// as a bool, under MODEL. A null, empty or whitespace-only version is rejected with
        /// EMPTY_PARAMETER before any request is made.
        /// </summary>
        public static async Task<Dictionary<string, object>> CheckTachoGraphAppVersionAPI(string version)
        {
            Dictionary<string, object> returnObject = new Dictionary<string, object>();
            if (await ConnectionHelper.IsConnected().ConfigureAwait(continueOnCapturedContext: false) == false)
            {
                var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            if (string.IsNullOrWhiteSpace(version))
            {
                var errorModel = APIError.GetError(ErrorCode.EMPTY_PARAMETER);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            try
            {
                // The string is wrapped in an anonymous object, so the query carries
                // {"Version":"..."} rather than the bare version text.
                var param = new { Version = version };
                var json = JsonConvert.SerializeObject(param);
                var webRequest = CreateWebRequest(REQUESTCODE.CHECK_APP_VERSION, REQUEST_TYPE.GET, json);
                using (var response = await webRequest.GetResponseAsync().ConfigureAwait(false))
                {
                    ConsoleManager.WriteLine("API Response code : " + ((HttpWebResponse)response).StatusCode.ToString());
                    if (((HttpWebResponse)response).StatusCode != HttpStatusCode.OK)
                    {
                        var errorModel = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                        if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                        returnObject.Add("ERROR", errorModel);
                        return returnObject;
                    }

                    using (var stream = response.GetResponseStream())
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            var responseString = reader.ReadToEnd();
                            ConsoleManager.WriteLine("API Response  : " + responseString);

                            if (string.IsNullOrWhiteSpace(responseString))
                            {
                                var errorModel = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                                returnObject.Add("ERROR", errorModel);
                                return returnObject;
                            }
                            returnObject.Add("ERROR", new TGError(string.Empty, 0));
                            var result = false;
                            // bool.TryParse accepts only true or false, ignoring case and
                            // surrounding whitespace. Any other body, such as a JSON-quoted "true"
                            // or the digit 1, leaves result false, so MODEL holds false rather
                            // than an error.
                            bool.TryParse(responseString, out result);
                            returnObject.Add("MODEL", result);
                            return returnObject;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                if (ex is TimeoutException)
                {
                    var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
                else
                {
                    var errorModel = APIError.GetError(ErrorCode.ERROR);
                    errorModel.message = ex.Message;
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
            }

            return returnObject;
        }

        /// <summary>
        /// Calls the SEARCH_ADD_VRN GET endpoint with the serialized parameter and returns the
        /// reply as OperationLayerModel.VRNParameter.
        /// </summary>
        public static async Task<Dictionary<string, object>> AddSearchVRNAPI(object parameter)
        {
            Dictionary<string, object> returnObject = new Dictionary<string, object>();
            if (await ConnectionHelper.IsConnected().ConfigureAwait(continueOnCapturedContext: false) == false)
            {
                var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            if (parameter == null)
            {
                var errorModel = APIError.GetError(ErrorCode.EMPTY_PARAMETER);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            try
            {
                var json = JsonConvert.SerializeObject(parameter);
                var webRequest = CreateWebRequest(REQUESTCODE.SEARCH_ADD_VRN, REQUEST_TYPE.GET, json);
                using (var response = await webRequest.GetResponseAsync().ConfigureAwait(false))
                {
                    ConsoleManager.WriteLine("API Response code : " + ((HttpWebResponse)response).StatusCode.ToString());
                    if (((HttpWebResponse)response).StatusCode != HttpStatusCode.OK)
                    {
                        var errorModel = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                        if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                        returnObject.Add("ERROR", errorModel);
                        return returnObject;
                    }

                    using (var stream = response.GetResponseStream())
                    {
                        var responseString = new StreamReader(stream).ReadToEnd();
                        ConsoleManager.WriteLine("API Response  : " + responseString);

                        // Unlike the login, firmware and version calls, a blank body here is
                        // reported through ErrorCode.SUCCESS with no MODEL entry. Callers
                        // therefore have to check whether MODEL is present, not only what ERROR
                        // holds. The vehicle-check methods below follow the same rule.
                        if (string.IsNullOrWhiteSpace(responseString))
                        {
                            var errorModel = APIError.GetError(ErrorCode.SUCCESS);
                            if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                            returnObject.Add("ERROR", errorModel);
                            return returnObject;
                        }
                        returnObject.Add("ERROR", new TGError(string.Empty, 0));
                        // Default Json.NET settings apply; a body that is not valid JSON for
                        // VRNParameter throws, and the catch turns it into an ERROR entry carrying
                        // the parser message.
                        var result = JsonConvert.DeserializeObject<OperationLayerModel.VRNParameter>(responseString);
                        returnObject.Add("MODEL", result);
                        return returnObject;
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                
                if (ex is TimeoutException)
                {
                    var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
                else
                {
                    var errorModel = APIError.GetError(ErrorCode.ERROR);
                    errorModel.message = ex.Message;
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
            } 

            return returnObject;
        }

        /// <summary>
        /// Same sequence as AddSearchVRNAPI, but calls the VC_SEARCHVRN endpoint and parses
        /// OperationLayerModel.VehicleCheckRequestResponse, the same type that the check-point
        /// update and the image upload return.
        /// </summary>
        public static async Task<Dictionary<string, object>> VCSearchVRNAPI(object parameter)
        { 
            Dictionary<string, object> returnObject = new Dictionary<string, object>();
            if (await ConnectionHelper.IsConnected().ConfigureAwait(continueOnCapturedContext: false) == false)
            {
                var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            if (parameter == null)
            {
                var errorModel = APIError.GetError(ErrorCode.EMPTY_PARAMETER);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            try
            {
                // The parameter object is serialized as is, so its property names become the JSON
                // keys that the server receives in the query string.
                var json = JsonConvert.SerializeObject(parameter);
                var webRequest = CreateWebRequest(REQUESTCODE.VC_SEARCHVRN, REQUEST_TYPE.GET, json); 
                using (var response = await webRequest.GetResponseAsync().ConfigureAwait(false))
                {
                    ConsoleManager.WriteLine("API Response code : " + ((HttpWebResponse)response).StatusCode.ToString());
                    if (((HttpWebResponse)response).StatusCode != HttpStatusCode.OK)
                    {
                        var errorModel = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                        if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                        returnObject.Add("ERROR", errorModel);
                        return returnObject;
                    }

                    using (var stream = response.GetResponseStream())
                    {
                        var responseString = new StreamReader(stream).ReadToEnd();
                        ConsoleManager.WriteLine("API Response  : " + responseString);

                        if (string.IsNullOrWhiteSpace(responseString))
                        {
                            var errorModel = APIError.GetError(ErrorCode.SUCCESS);
                            if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                            returnObject.Add("ERROR", errorModel);
                            return returnObject;
                        }
                        returnObject.Add("ERROR", new TGError(string.Empty, 0));
                        var result = JsonConvert.DeserializeObject<OperationLayerModel.VehicleCheckRequestResponse>(responseString);
                        returnObject.Add("MODEL", result);
                        return returnObject;
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                
                if (ex is TimeoutException)
                {
                    var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
                else
                {
                    var errorModel = APIError.GetError(ErrorCode.ERROR);
                    errorModel.message = ex.Message;
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
            }  

            return returnObject;
        }

        /// <summary>
        /// Calls the VC_GET_LATEST_CHECKLIST endpoint and parses the reply into
        /// OperationLayerModel.VCHistoryList. The request code, not the method name, decides which
        /// endpoint is called.
        /// </summary>
        public static async Task<Dictionary<string, object>> GetVehicleCheckHistoricalListAPI(object parameter)
        { 
            Dictionary<string, object> returnObject = new Dictionary<string, object>();
            if (await ConnectionHelper.IsConnected().ConfigureAwait(continueOnCapturedContext: false) == false)
            {
                var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            if (parameter == null)
            {
                var errorModel = APIError.GetError(ErrorCode.EMPTY_PARAMETER);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            try
            {
                var json = JsonConvert.SerializeObject(parameter);
                var webRequest = CreateWebRequest(REQUESTCODE.VC_GET_LATEST_CHECKLIST, REQUEST_TYPE.GET, json);
                using (var response = await webRequest.GetResponseAsync().ConfigureAwait(false))
                {
                    ConsoleManager.WriteLine("API Response code : " + ((HttpWebResponse)response).StatusCode.ToString());
                    if (((HttpWebResponse)response).StatusCode != HttpStatusCode.OK)
                    {
                        var errorModel = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                        if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                        returnObject.Add("ERROR", errorModel);
                        return returnObject;
                    }

                    using (var stream = response.GetResponseStream())
                    {
                        var responseString = new StreamReader(stream).ReadToEnd();
                        ConsoleManager.WriteLine("API Response  : " + responseString);

                        // A blank body yields ERROR from ErrorCode.SUCCESS and no MODEL, so an
                        // empty history is not reported as a failure code.
                        if (string.IsNullOrWhiteSpace(responseString))
                        {
                            var errorModel = APIError.GetError(ErrorCode.SUCCESS);
                            if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                            returnObject.Add("ERROR", errorModel);
                            return returnObject;
                        }
                        returnObject.Add("ERROR", new TGError(string.Empty, 0)); 
                        var result = JsonConvert.DeserializeObject<OperationLayerModel.VCHistoryList>(responseString);
                        returnObject.Add("MODEL", result);
                        return returnObject;
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                
                if (ex is TimeoutException)
                {
                    var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
                else
                {
                    var errorModel = APIError.GetError(ErrorCode.ERROR);
                    errorModel.message = ex.Message;
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
            }  

            return returnObject;
        }

        /// <summary>
        /// Calls the VC_GET_COMPLETE_CHECKLIST endpoint and parses the reply into
        /// OfflineDatabase.VehicleCheckData. That is the same type VehicleCheckDownloadAPI returns
        /// from VC_DOWNLOAD_CHECKLIST, so both results can be handled by the same code.
        /// </summary>
        public static async Task<Dictionary<string, object>> GetVehicleCheckHistoricalDataAPI(object parameter)
        { 
            Dictionary<string, object> returnObject = new Dictionary<string, object>();
            if (await ConnectionHelper.IsConnected().ConfigureAwait(continueOnCapturedContext: false) == false)
            {
                var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            if (parameter == null)
            {
                var errorModel = APIError.GetError(ErrorCode.EMPTY_PARAMETER);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            try
            {
                var json = JsonConvert.SerializeObject(parameter);
                var webRequest = CreateWebRequest(REQUESTCODE.VC_GET_COMPLETE_CHECKLIST, REQUEST_TYPE.GET, json);
                using (var response = await webRequest.GetResponseAsync().ConfigureAwait(false))
                {
                    ConsoleManager.WriteLine("API Response code : " + ((HttpWebResponse)response).StatusCode.ToString());
                    if (((HttpWebResponse)response).StatusCode != HttpStatusCode.OK)
                    {
                        var errorModel = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                        if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                        returnObject.Add("ERROR", errorModel);
                        return returnObject;
                    }

                    using (var stream = response.GetResponseStream())
                    {
                        var responseString = new StreamReader(stream).ReadToEnd();
                        ConsoleManager.WriteLine("API Response  : " + responseString);

                        if (string.IsNullOrWhiteSpace(responseString))
                        {
                            var errorModel = APIError.GetError(ErrorCode.SUCCESS);
                            if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                            returnObject.Add("ERROR", errorModel);
                            return returnObject;
                        }
                        returnObject.Add("ERROR", new TGError(string.Empty, 0));
                        // The reply is parsed straight into the offline-database type, so a change
                        // to the JSON member names on either side changes what gets filled in.
                        var result = JsonConvert.DeserializeObject<OfflineDatabase.VehicleCheckData>(responseString);
                        returnObject.Add("MODEL", result);
                        return returnObject;
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                
                if (ex is TimeoutException)
                {
                    var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
                else
                {
                    var errorModel = APIError.GetError(ErrorCode.ERROR);
                    errorModel.message = ex.Message;
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
            } 

            return returnObject;
        }

        /// <summary>
        /// Calls the VC_DOWNLOAD_CHECKLIST endpoint with the serialized parameter and returns
        /// OfflineDatabase.VehicleCheckData under MODEL. A blank body gives ErrorCode.SUCCESS with
        /// no MODEL.
        /// </summary>
        public static async Task<Dictionary<string, object>> VehicleCheckDownloadAPI(object parameter)
        {
            Dictionary<string, object> returnObject = new Dictionary<string, object>();
            if (await ConnectionHelper.IsConnected().ConfigureAwait(continueOnCapturedContext: false) == false)
            {
                var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            if (parameter == null)
            {
                var errorModel = APIError.GetError(ErrorCode.EMPTY_PARAMETER);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            try
            {
                var json = JsonConvert.SerializeObject(parameter);
                var webRequest = CreateWebRequest(REQUESTCODE.VC_DOWNLOAD_CHECKLIST, REQUEST_TYPE.GET, json);
                using (var response = await webRequest.GetResponseAsync().ConfigureAwait(false))
                {
                    ConsoleManager.WriteLine("API Response code : " + ((HttpWebResponse)response).StatusCode.ToString());
                    if (((HttpWebResponse)response).StatusCode != HttpStatusCode.OK)
                    {
                        var errorModel = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                        if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                        returnObject.Add("ERROR", errorModel);
                        return returnObject;
                    }

                    using (var stream = response.GetResponseStream())
                    {
                        var responseString = new StreamReader(stream).ReadToEnd();
                        ConsoleManager.WriteLine("API Response  : " + responseString);

                        if (string.IsNullOrWhiteSpace(responseString))
                        {
                            var errorModel = APIError.GetError(ErrorCode.SUCCESS);
                            if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                            returnObject.Add("ERROR", errorModel);
                            return returnObject;
                        }
                        returnObject.Add("ERROR", new TGError(string.Empty, 0)); 
                        var result = JsonConvert.DeserializeObject<OfflineDatabase.VehicleCheckData>(responseString);
                        returnObject.Add("MODEL", result);
                        return returnObject;
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
               
                if (ex is TimeoutException)
                {
                    var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
                else
                {
                    var errorModel = APIError.GetError(ErrorCode.ERROR);
                    errorModel.message = ex.Message;
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
            }  

            return returnObject;
        }

        /// <summary>
        /// The one JSON call besides LoginAPI that POSTs a body: the serialized parameter goes to
        /// VC_UPDATE_CHECKLIST. json is also passed to CreateWebRequest, but there it only appears
        /// in the log line, because POST does not append it to the URL.
        /// </summary>
        public static async Task<Dictionary<string, object>> VCUpdateCheckPointDataAPI(object parameter)
        { 
            Dictionary<string, object> returnObject = new Dictionary<string, object>();
            if (await ConnectionHelper.IsConnected().ConfigureAwait(continueOnCapturedContext: false) == false)
            {
                var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            if (parameter == null)
            {
                var errorModel = APIError.GetError(ErrorCode.EMPTY_PARAMETER);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            try
            {
                var json = JsonConvert.SerializeObject(parameter);
                var webRequest = CreateWebRequest(REQUESTCODE.VC_UPDATE_CHECKLIST, REQUEST_TYPE.POST, json);
                var data = Encoding.UTF8.GetBytes(json);
                // The body is written synchronously and disposed before the awaited
                // GetResponseAsync, the order HttpWebRequest needs for a POST.
                using (var stream = webRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }

                using (var response = await webRequest.GetResponseAsync().ConfigureAwait(false))
                {
                    ConsoleManager.WriteLine("API Response code : " + ((HttpWebResponse)response).StatusCode.ToString());
                    if (((HttpWebResponse)response).StatusCode != HttpStatusCode.OK)
                    {
                        var errorModel = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                        if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                        returnObject.Add("ERROR", errorModel);
                        return returnObject;
                    }

                    using (var stream = response.GetResponseStream())
                    {
                        var responseString = new StreamReader(stream).ReadToEnd();
                        ConsoleManager.WriteLine("API Response  : " + responseString);

                        if (string.IsNullOrWhiteSpace(responseString))
                        {
                            var errorModel = APIError.GetError(ErrorCode.SUCCESS);
                            if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                            returnObject.Add("ERROR", errorModel);
                            return returnObject;
                        }
                        returnObject.Add("ERROR", new TGError(string.Empty, 0)); 
                        // The reply is parsed into
                        // OperationLayerModel.VehicleCheckRequestResponse, the same type the VRN
                        // search returns.
                        var result = JsonConvert.DeserializeObject<OperationLayerModel.VehicleCheckRequestResponse>(responseString);
                        returnObject.Add("MODEL", result);
                        return returnObject;
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                
                if (ex is TimeoutException)
                {
                    var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
                else
                {
                    var errorModel = APIError.GetError(ErrorCode.ERROR);
                    errorModel.message = ex.Message;
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
            } 

            return returnObject; 
        }

        /// <summary>
        /// Uploads one image as multipart form data. Three text fields and the file at ImagePath
        /// are handed to RESTAPI.MultipartUtility with the UTF-8 CHARSET, and the string that
        /// Finish returns is treated as the response body. This request does not use
        /// CreateWebRequest, so the verb, timeout and status check of the other calls are not
        /// applied here.
        /// </summary>
        public static async Task<Dictionary<string, object>> VehicleCheckUploadImageAPI(OperationLayerModel.VCImageUpload parameter)
        { 
            Dictionary<string, object> returnObject = new Dictionary<string, object>();
            if (await ConnectionHelper.IsConnected().ConfigureAwait(continueOnCapturedContext: false) == false)
            {
                var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            if (parameter == null)
            {
                var errorModel = APIError.GetError(ErrorCode.EMPTY_PARAMETER);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            try
            {
                // The field names key, VehicleCheckID, ImageName and Image are the names under
                // which the values are sent, so renaming any of them changes the request the
                // server receives. No await follows the connectivity check, so the thread running
                // this method waits until Finish returns.
                var multipart = new RESTAPI.MultipartUtility("https://www.fleetportal.example/fleetservices/mobility/account/UploadVehicleCheckImageNew", CHARSET);
                multipart.AddFormField("key", parameter.key);
                multipart.AddFormField("VehicleCheckID", parameter.VehicleCheckID);
                multipart.AddFormField("ImageName", parameter.ImageName);
                multipart.AddFilePart("Image", parameter.ImagePath); 
                var responseString = multipart.Finish();

                // Only the returned text can be checked here, not an HTTP status. A blank reply
                // gives ErrorCode.SUCCESS with no MODEL.
                if (string.IsNullOrWhiteSpace(responseString))
                {
                    var errorModel = APIError.GetError(ErrorCode.SUCCESS);
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                    return returnObject;
                }
                returnObject.Add("ERROR", new TGError(string.Empty, 0));
                // Parsed with default settings, so a non-JSON reply throws and the catch replaces
                // the blank success marker with an ERROR entry.
                var result = JsonConvert.DeserializeObject<OperationLayerModel.VehicleCheckRequestResponse>(responseString);
                returnObject.Add("MODEL", result);
                return returnObject; 
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
               
                if (ex is TimeoutException)
                {
                    var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
                else
                {
                    var errorModel = APIError.GetError(ErrorCode.ERROR);
                    errorModel.message = ex.Message;
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
            } 

            return returnObject; 
        }

        /// <summary>
        /// Fetches image records with RestSharp instead of HttpWebRequest. The JSON parameter is
        /// appended to the query as in the GET branch of CreateWebRequest, and the reply is parsed
        /// into OperationLayerModel.VCImageDownload, of which only VehicleImages is returned.
        /// </summary>
        public static async Task<Dictionary<string, object>> VehicleCheckDownloadImageAPI(object parameter)
        { 
            Dictionary<string, object> returnObject = new Dictionary<string, object>();
            if (await ConnectionHelper.IsConnected().ConfigureAwait(continueOnCapturedContext: false) == false)
            {
                var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            if (parameter == null)
            {
                var errorModel = APIError.GetError(ErrorCode.EMPTY_PARAMETER);
                if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                returnObject.Add("ERROR", errorModel);
                return returnObject;
            }

            try
            { 
                var json = JsonConvert.SerializeObject(parameter);
                var client = new RestClient("https://www.fleetportal.example/fleetservices/mobility/account?GetVehicleImages=" + json); 
                // The request is logged here by hand, because CreateWebRequest, which logs the
                // other calls, is not used.
                ConsoleManager.WriteLine("Method.GET API REQUEST URL : https://www.fleetportal.example/fleetservices/mobility/account?GetVehicleImages= API PARAM : " + json);
                // Timeout is set to -1 rather than the five-minute value the other calls get from
                // CreateWebRequest.
                client.Timeout = -1;
                var request = new RestRequest(Method.GET);
                // Execute is synchronous, so the thread running this method waits for the reply.
                // RestSharp reports transport failures through the response rather than by
                // throwing, so such failures usually show up as a non-OK status in the check
                // below.
                IRestResponse response = client.Execute(request);
                ConsoleManager.WriteLine("API Response code : " + response.StatusCode.ToString());
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var errorModel = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                    return returnObject;
                }
                ConsoleManager.WriteLine("API Response  : " + response.Content);
                 
                        var result = JsonConvert.DeserializeObject<OperationLayerModel.VCImageDownload>(response.Content);
                        // An empty VehicleImages list is reported as ErrorCode.SUCCESS with no
                        // MODEL, which matches the blank-body case of the other vehicle-check
                        // calls. When images exist, MODEL holds the list itself, not the
                        // VCImageDownload wrapper.
                        if (result.VehicleImages.Count <= 0)
                        {
                            var errorModel = APIError.GetError(ErrorCode.SUCCESS);
                            if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                            returnObject.Add("ERROR", errorModel);
                            return returnObject;
                        }
                        returnObject.Add("ERROR", new TGError(string.Empty, 0));
                        returnObject.Add("MODEL", result.VehicleImages);
                        return returnObject; 
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
               
                // Mapped the same way as the other calls: a TimeoutException becomes NO_INTERNET,
                // and anything else becomes ERROR carrying the exception's message.
                if (ex is TimeoutException)
                {
                    var errorModel = APIError.GetError(ErrorCode.NO_INTERNET);
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
                else
                {
                    var errorModel = APIError.GetError(ErrorCode.ERROR);
                    errorModel.message = ex.Message;
                    if (returnObject.ContainsKey("ERROR")) returnObject.Remove("ERROR");
                    returnObject.Add("ERROR", errorModel);
                }
            } 

            return returnObject; 
        }
    }
}
