/*
 * Implements IApiProvider over RestSharp. Each call builds a fresh RestClient for the given
 * address, sends one asynchronous request, and reports only through the caller's callback, passing
 * null or false on failure. All calls except Download send the stored API key in an x-api-key
 * header. DownloadAsset and UploadUserAsset take two steps: a first request returns JSON holding a
 * second address, which is then read through Download or written with WebClient. Diagnostics go
 * through Log, which loggingEnabled switches on or off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using RestSharp;
using RPGSuiteCloud.Abstraction;
using System.Linq;

namespace RPGSuiteCloud.Providers
{
    class RestSharpProvider : IApiProvider
    {
        #region Public properties
        /// <summary>
        /// Download does not send this, because it fetches addresses that the API has already
        /// returned.
        /// </summary>
        public String apiKey { get; set; }
        /// <summary>
        /// Download retries while retryCount is below this value. A URL that keeps failing is
        /// therefore requested four times (counts 0 to 3) before the callback gets null.
        /// </summary>
        public int maxRetryCount =>  3;
        public bool loggingEnabled { get; set; }

        /// <summary>
        /// Starts as an empty delegate, so raising it needs no null check even when nothing has
        /// subscribed.
        /// </summary>
        public event Action<string,float> progressUpdated = delegate{};

        #endregion

        #region Public methods
        /// <summary>
        /// Logging starts enabled, so the creation message is written before a caller can switch it
        /// off.
        /// </summary>
        public RestSharpProvider(String apiKey)
        {
            loggingEnabled = true;
            
            this.apiKey = apiKey;
            
            Log("Created RestSharpProvider");
        }

        /// <summary>
        /// Sends a PUT to uri. The callback gets true and the record only for an HTTP 200 reply
        /// whose JSON passes the checks below. Every other outcome gives false and null.
        /// </summary>
        public void Login(Uri uri, Func<String,UserAccessRecord> deserializationMethod, Action<Boolean, UserAccessRecord> callback)
        {
            var client = new RestSharp.RestClient(uri);

            var request = new RestRequest() { RequestFormat = DataFormat.Json };
            // API key goes on the header, even for login
            request.AddHeader("x-api-key", apiKey);

            Log("Login: Sending request to AWS");
            // Taken before sending, so the log can report the round-trip time rounded to whole
            // milliseconds.
            var startTime = System.DateTime.Now;
            client.PutAsync<UserAccessRecord>(request, (response, handle) =>
            {
                // A failed request may have no x-amzn-RequestId header and null RawBytes, so both
                // are read with a fallback and the status check below still decides.
                Log("Login: Elapsed time: {0} ms\n AWS RequestId: {1}\n Response from AWS: {2}",
                    Math.Round((System.DateTime.Now - startTime).TotalMilliseconds),
                    response.Headers.FirstOrDefault(x => x.Name == "x-amzn-RequestId")?.Value,
                    Encoding.UTF8.GetString(response.RawBytes ?? Array.Empty<byte>())
                );

                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    callback.Invoke(false, null);
                    return;
                }

                // Convert the raw bytes into the UTF8 string encoded JSON that S3 returned.
                string content = Encoding.UTF8.GetString(response.RawBytes);

                UserAccessRecord userAccessRecord = Newtonsoft.Json.JsonConvert.DeserializeObject<UserAccessRecord>(content);
                // A 200 reply is not enough. A body that parses to null, or lacks either token or
                // a non-zero lifetime, counts as a failed login.
                if (userAccessRecord == null ||
                    String.IsNullOrEmpty(userAccessRecord.access_token) ||
                    String.IsNullOrEmpty(userAccessRecord.refresh_token) ||
                    userAccessRecord.expires_in == 0)
                {
                    callback.Invoke(false, null);
                    return;
                }

                callback.Invoke(true, userAccessRecord);
            });
        }

        /// <summary>
        /// Does a GET with no API key header. On any non-200 status it calls itself again at once,
        /// with no delay. Example: statuses 500, 500, 200 pass the third response's bytes to the
        /// callback.
        /// </summary>
        public void Download(String url, Action<Byte[]> callback, int retryCount = 0)
        {
            var client = new RestSharp.RestClient(url);

            var request = new RestRequest(string.Empty);

            client.GetAsync(request, (response, handle) =>
            {
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    Log("Invalid HTTP status code: {0}", response.StatusCode);
                    if (retryCount < maxRetryCount)
                    {
                        // The pre-increment passes the raised count, so each retry moves one step
                        // closer to maxRetryCount.
                        Download(url, callback, ++retryCount);
                    }
                    else
                    {
                        callback.Invoke(null);
                    }

                    return;
                }

                callback.Invoke(response.RawBytes);
            });
        }

        /// <summary>
        /// A GET to uri returns S3AssetMetadata JSON. Its DownloadURL is fetched through Download,
        /// with the same retries, only if ErrorMessage is empty and AssetGuid is not empty. Each
        /// callback carries the asset_id the caller passed, not the guid in the reply.
        /// </summary>
        public void DownloadAsset(Uri uri, Guid asset_id, Action<Guid, Byte[]> callback)
        {
            var client = new RestSharp.RestClient(uri);

            var request = new RestRequest();
            request.AddHeader("x-api-key", apiKey);
            client.GetAsync(request, (response, handle) =>
            {
                if (response.StatusCode!= System.Net.HttpStatusCode.OK)
                {
                    callback.Invoke(asset_id, null);
                    return;
                }

                var s3Response = JsonConvert.DeserializeObject<S3AssetMetadata>(response.Content);
                if (!String.IsNullOrEmpty(s3Response.ErrorMessage) || s3Response.AssetGuid == Guid.Empty)
                    callback.Invoke(asset_id, null);
                else
                    Download(s3Response.DownloadURL, bytes => callback.Invoke(asset_id, bytes));
            });
        }

        /// <summary>
        /// Expects a JSON array in the reply. On a non-200 status, every response header is logged
        /// as one name:value line to help trace the request, and the callback gets null.
        /// </summary>
        public void GetAssetEnumerable(Uri uri, String assetListApiPath, bool includeDownloadURLs, Action<IEnumerable<S3AssetMetadata>> callback)
        {
            var client = new RestSharp.RestClient(uri);

            var request = new RestRequest();
            request.AddHeader("x-api-key", apiKey);
            client.GetAsync(request, (response, handle) =>
            {
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    var headers = new StringBuilder();
                    foreach (var header in response.Headers)
                    {
                        headers.AppendFormat("{0}:{1}\n", header.Name, header.Value);
                    }
                    Log("getAssetEnumerable: HTTP Request returned failure code: {0}, Response headers:\n{1}", response.StatusCode, headers);
                    callback.Invoke(null);
                    return;
                }

                // The callback sits inside the try too: an exception it throws is caught here, so
                // the callback is then called a second time with null.
                try
                {
                    IEnumerable<S3AssetMetadata> enumerable= JsonConvert.DeserializeObject<IEnumerable<S3AssetMetadata>>(response.Content);
                    callback.Invoke(enumerable);
                }
                catch (Exception exception)
                {
                    Log("Error deserializing response from GetAssetEnumerable: AWS RequestID: {0}\n{1}", response.Headers.FirstOrDefault(x => x.Name == "x-amzn-RequestId")?.Value, exception);
                    callback.Invoke(null);
                }
            });
        }

        /// <summary>
        /// Asks uri for an upload address with a PUT. It then writes serializedAsset there with a
        /// blocking WebClient PUT inside the response handler. True is reported only after that
        /// upload returns.
        /// </summary>
        public void UploadUserAsset(Uri uri, Guid asset_id, String hash, Byte[] serializedAsset, Action<Guid, Boolean> callback = null)
        {
            Console.WriteLine("In RESTSharpProvider UploadUserAsset");
            var client = new RestSharp.RestClient(uri);

            var request = new RestRequest();
            request.AddHeader("x-api-key", apiKey);
            client.PutAsync(request, (response, handle) =>
            {
                Console.WriteLine(request);
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    callback?.Invoke(asset_id, false);
                    return;
                }
                Console.WriteLine(response);

                var s3UploadURL = JsonConvert.DeserializeObject<S3UploadURL>(response.Content);
                Console.WriteLine(s3UploadURL);

                // The URL is passed as the format string with no arguments, so Log writes it
                // unchanged and never parses any braces in it.
                Log(s3UploadURL.UploadURL);

                var webClient = new System.Net.WebClient();
                // No exception here is caught: RestSharp catches it and calls this handler again
                // with an error response, whose status is not OK, so the callback gets false.
                webClient.UploadData(s3UploadURL.UploadURL, "PUT", serializedAsset);
                callback?.Invoke(asset_id, true);
            });
        }

        /// <summary>
        /// Reports true only for status 200. Any other status, such as 204, is reported as false.
        /// </summary>
        public void DeleteUserAsset(Uri uri, Guid asset_id, Action<Guid, Boolean> callback = null)
        {
            var client = new RestSharp.RestClient(uri);

            var request = new RestRequest(string.Empty);
            request.AddHeader("x-api-key", apiKey);
            client.DeleteAsync(request, (response, handle) =>
            {
                // If the callback itself throws, the message is logged and the callback is called
                // a second time, now with false.
                try
                {
                    callback?.Invoke(asset_id, response.StatusCode == System.Net.HttpStatusCode.OK);
                }
                catch (Exception ex)
                {
                    Log(ex.Message);
                    callback?.Invoke(asset_id, false);
                }
            });
        }

        /// <summary>
        /// Prefixes each message with the provider name and writes it through Debug.WriteLine,
        /// which only outputs in builds with DEBUG defined. string.Format runs only when arguments
        /// are given, so a message with braces and no arguments is written as is instead of
        /// throwing.
        /// </summary>
        public void Log(String format, params object[] args)
        {
            if (!loggingEnabled) return;
            
            if(args != null && args.Length > 0)
                Debug.WriteLine("[RestSharpProvider] " + string.Format(format, args));
            else
                Debug.WriteLine("[RestSharpProvider] " + format);
        }

        public void EnableLogging(bool enabled)
        {
            loggingEnabled = enabled;
        }
        #endregion



    }
}
