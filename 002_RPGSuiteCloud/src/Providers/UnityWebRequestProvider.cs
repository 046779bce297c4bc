/*
 * Runs HTTP calls to the cloud API through Unity's UnityWebRequest and hands the results back
 * through callbacks. Each public provider method queues a closure for the main thread; that
 * closure builds a request and passes it to a throttled request queue. A persistent MonoBehaviour
 * drains both queues from FixedUpdate, running at most one queued action and starting at most one
 * request per tick, with no more than five requests active at once. Finished responses are copied
 * and passed to the caller's callback on a thread-pool thread, so callbacks must route any Unity
 * work back through InvokeOnMainThread.
 */
using Newtonsoft.Json;
using RPGSuiteCloud.Abstraction;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Net;
using UnityEngine;
using UnityEngine.Networking;
using System.Threading;

namespace RPGSuiteCloud.Providers
{
    class UnityWebRequestProviderInstance : MonoBehaviour
    {
        /// <summary>
        /// Limits how many coroutines in activeRequests may run at once; further requests stay in
        /// queuedRequests until one finishes.
        /// </summary>
        const int maxConcurrentRequests = 5;
        static UnityWebRequestProviderInstance mInstance;

        /// <summary>
        /// Runs after the first scene loads. Reading Instance here forces the singleton GameObject
        /// to exist before any provider call needs it.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Init()
        {
            Debug.LogFormat("UnityWebRequestProvider Instance Created {0}", Instance != null);
        }

        public static UnityWebRequestProviderInstance Instance
        {
            get
            {
                // Creation happens lazily on first access, so the first access must come from the
                // main thread, as AddComponent requires.
                if (mInstance == null)
                {
                    mInstance = new GameObject("UnityWebRequestProvider").AddComponent<UnityWebRequestProviderInstance>();
                    // Keeps the dispatcher alive across scene changes; otherwise pending actions
                    // and in-flight coroutines would be lost with the old scene.
                    DontDestroyOnLoad(mInstance.gameObject);
                }
                return mInstance;
            }
        }

        /// <summary>
        /// Shared by every thread that queues work, including thread-pool callbacks, so every
        /// access is done under a lock on the queue itself.
        /// </summary>
        static Queue<Action> mainThreadInvokation = new Queue<Action>();

        /// <summary>
        /// Bundles a request with the completion callback and the provider that receives progress
        /// events, so they can wait together until a slot is free.
        /// </summary>
        struct QueuedRequest
        {
            public UnityWebRequest request;
            public Action<bool, byte[]> callback;
            public UnityWebRequestProvider provider;

            public QueuedRequest(UnityWebRequest request, Action<bool, byte[]> callback, UnityWebRequestProvider provider)
            {
                this.request = request;
                this.callback = callback;
                this.provider = provider;
            }
        }

        /// <summary>
        /// Unlike mainThreadInvokation these sets are not locked. In the shown code, DoRequest is
        /// only called from actions queued with InvokeOnMainThread, so both sets are used only on
        /// the main thread.
        /// </summary>
        static Queue<QueuedRequest> queuedRequests = new Queue<QueuedRequest>();
        static HashSet<UnityWebRequest> activeRequests = new HashSet<UnityWebRequest>();

        public void InvokeOnMainThread(Action action)
        {
            lock (mainThreadInvokation)
            {
                mainThreadInvokation.Enqueue(action);
            }
        }

        /// <summary>
        /// The request is only queued here; FixedUpdate starts it once fewer than five are active.
        /// </summary>
        public void DoRequest(UnityWebRequest request, Action<bool, byte[]> callback, UnityWebRequestProvider provider)
        {
            queuedRequests.Enqueue(new QueuedRequest(request, callback, provider));
        }

        /// <summary>
        /// Handles one queued action per fixed step. For example, twelve queued actions need twelve
        /// fixed steps to drain, and at most one new request starts per step.
        /// </summary>
        private void FixedUpdate()
        {
            // The action is taken out under the lock but run outside it, so an action that queues
            // more work cannot deadlock.
            Action action = null;
            lock (mainThreadInvokation)
            {
                if (mainThreadInvokation.Count > 0)
                    action = mainThreadInvokation.Dequeue();
            }
            if (action != null)
            {
                    // An exception from one action is logged and swallowed so the remaining queued
                    // actions still run on later ticks.
                    try
                    {
                        action();
                    }
                    catch (Exception e) {
                        Debug.Log("FixedUpdate Exception:");
                        Debug.LogException(e);
                    }
            }

            if (queuedRequests.Count > 0 && activeRequests.Count < maxConcurrentRequests)
            {
                QueuedRequest q = queuedRequests.Dequeue();
                StartCoroutine(InternalRoutine(q.request, q.callback, q.provider));
            }
        }

        /// <summary>
        /// Drives one request from start to finish and registers it in activeRequests for that
        /// time, which is what the concurrency limit counts.
        /// </summary>
        IEnumerator InternalRoutine(UnityWebRequest request, Action<bool, byte[]> callback, UnityWebRequestProvider provider)
        {
            string url = request.url;
            Debug.Log("Entered Internal Routine UnityWebRequestProvider");
            activeRequests.Add(request);
            var asyncOp = request.Send();
            // Progress is polled once per second and reported only when it changes. Download and
            // upload progress are added, so the reported value can range from 0 to 2.
            float last = 0;
            while (request.isDone == false)
            {
                float progress = request.downloadProgress + request.uploadProgress;
                if (progress != last)
                {
                    Debug.Log("[" + progress + "]");
                    last = progress;
                    provider.OnProgressUpdated(url, progress);
                }
                yield return new WaitForSeconds(1);
            }
            // Waiting on the async operation after isDone makes sure the operation has fully
            // completed before the result is read.
            yield return asyncOp;
            Debug.Log("AfterRequest UnityWebRequestProvider");
            // Removing the request here frees a slot, so FixedUpdate can start the next queued
            // request.
            activeRequests.Remove(request);
            // A final progress of 1 is always reported, whether the request succeeded or failed.
            provider.OnProgressUpdated(url, 1f);
            if (request.isHttpError || request.isNetworkError)
            {
                Debug.Log(request.responseCode);
                Debug.LogErrorFormat("[UnityWebRequestProvider] THERE WAS AN ERROR: {0}", request.error);
                // On failure the callback runs directly on the main thread with false and null
                // data.
                if (callback == null)
                    Debug.LogError("Null callback when requesting assets");
                else
                    callback(false, null);
                request.Dispose();
            }
            else
            {
                try
                {
                    // Only a non-empty body takes the copy-and-thread-pool path. An empty or
                    // missing body calls back with true and null directly on the main thread.
                    if (request.downloadHandler?.data != null && request.downloadHandler?.data.Length > 0)
                    {
                        // The bytes are copied before the request is disposed, so the callback
                        // never depends on the disposed request's buffer.
                        byte[] result = request.downloadHandler.data;
                        byte[] clone = new byte[result.Length];
                        Array.Copy(result, clone, result.Length);
                        request.Dispose();
                        // The success callback runs on a thread-pool thread, so any exception it
                        // throws is logged there rather than reaching this coroutine.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(
                            delegate (object obj) {
                                try
                                {
                                    callback(true, clone);
                                }
                                catch (Exception exc)
                                { 
                                    Debug.LogException(exc);
                                }
                            })
                            );
                    }
                    else
                    {
                        callback(true, null);
                    }
                }
                catch (Exception exc)
                { 
                    // Any exception in the success branch is logged and reported as failure. This
                    // includes an exception thrown by the callback in the empty-body case, which
                    // then means the same callback is called a second time.
                    Debug.LogException(exc);
                    callback(false, null);
                }
            }
        }
    }

    /// <summary>
    /// Implements the API provider contract. Every call sends the api key in the x-api-key header
    /// and uses the shared dispatcher instance.
    /// </summary>
    class UnityWebRequestProvider : IApiProvider
    {
        public string apiKey { get; set; }
        /// <summary>
        /// Used only by Download: an attempt count starting at 0 retries while it is below 3, so a
        /// failing URL gets four attempts before callback(null).
        /// </summary>
        public int maxRetryCount { get { return 3; } }

        public bool loggingEnabled { get; set; }

        public UnityWebRequestProvider(string apiKey)
        {
            loggingEnabled = true;
            this.apiKey = apiKey;
            // Logging is turned on before the first Log call, so this creation message is always
            // sent when the constructor runs.
            UnityWebRequestProviderInstance.Instance.InvokeOnMainThread(() => Log("Created UnityWebRequestProvider"));
        }

        /// <summary>
        /// Succeeds only if the response parses into a record whose access_token is non-empty. Any
        /// other result reports false with a null record.
        /// </summary>
        public void Login(Uri uri, Func<string, UserAccessRecord> deserializationMethod, Action<bool, UserAccessRecord> callback)
        {
            UnityWebRequestProviderInstance.Instance.InvokeOnMainThread(() =>
            {
                UnityWebRequest req = UnityWebRequest.Get(uri.AbsoluteUri);
                req.SetRequestHeader("x-api-key", apiKey);
                UnityWebRequestProviderInstance.Instance.DoRequest(req, (result, data) =>
                {
                    Log("Got result {0}", result);
                    if (!result)
                    {
                        callback(false, null);
                        return;
                    }

                    // The callback can run on a thread-pool thread, so Log is used here because it
                    // marshals its output back to the main thread.
                    string temp = System.Text.Encoding.UTF8.GetString(data);
                    var item = JsonConvert.DeserializeObject<UserAccessRecord>(temp);
                    if (item != null && !string.IsNullOrEmpty(item.access_token))
                        callback(true, item);
                    else
                        callback(false, null);
                }, this);
            });
        }

        /// <summary>
        /// Each retry goes back through InvokeOnMainThread and the request queue, so it waits for a
        /// free slot like any new request.
        /// </summary>
        public void Download(string url, Action<byte[]> callback, int retryCount = 0)
        {
            UnityWebRequestProviderInstance.Instance.InvokeOnMainThread(() =>
            {
                UnityWebRequest req = UnityWebRequest.Get(url);
                req.SetRequestHeader("x-api-key", apiKey);
                UnityWebRequestProviderInstance.Instance.DoRequest(req, (result, data) =>
                {
                    if (!result)
                    {
                        // For example, a failure at retryCount 2 starts attempt 3, and a failure
                        // at retryCount 3 gives up with null.
                        if (retryCount < maxRetryCount)
                            Download(url, callback, retryCount + 1);
                        else
                            callback(null);
                        return;
                    }
                    callback(data);
                }, this);
            });
        }

        /// <summary>
        /// Works in two steps. First it fetches JSON metadata for the asset, without retries; then
        /// it downloads the file from the DownloadURL in that metadata through Download, with
        /// retries. The asset id is passed back in every outcome.
        /// </summary>
        public void DownloadAsset(Uri uri, Guid asset_id, Action<Guid, byte[]> callback)
        {
            UnityWebRequestProviderInstance.Instance.InvokeOnMainThread(() =>
            {
                UnityWebRequest req = UnityWebRequest.Get(uri.AbsoluteUri);
                req.SetRequestHeader("x-api-key", apiKey);
                UnityWebRequestProviderInstance.Instance.DoRequest(req, (result, data) =>
                {
                    if (!result)
                    {
                        callback(asset_id, null);
                        return;
                    }

                    string temp = System.Text.Encoding.UTF8.GetString(data);
                    var item = JsonConvert.DeserializeObject<S3AssetMetadata>(temp);
                    // Metadata with an error message or an empty AssetGuid counts as failure, and
                    // the callback gets null bytes.
                    if (!string.IsNullOrEmpty(item.ErrorMessage) || item.AssetGuid == Guid.Empty)
                        callback(asset_id, null);
                    else
                        Download(item.DownloadURL, (bytes) => callback(asset_id, bytes), 0);
                }, this);
            });
        }

        /// <summary>
        /// A failed request returns an empty array, while a body that cannot be decoded or parsed
        /// returns null, so callers can tell the two cases apart.
        /// </summary>
        public void GetAssetEnumerable(Uri uri, string assetListApiPath, bool includeDownloadURLs, Action<IEnumerable<S3AssetMetadata>> callback)
        {
            UnityWebRequestProviderInstance.Instance.InvokeOnMainThread(() =>
            {
                UnityWebRequest req = UnityWebRequest.Get(uri.AbsoluteUri);
                req.SetRequestHeader("x-api-key", apiKey);
                UnityWebRequestProviderInstance.Instance.DoRequest(req, (result, data) =>
                {
                    if (!result)
                    {
                        callback(new S3AssetMetadata[0]);
                        return;
                    }

                    string temp = string.Empty;
                    try
                    {
                        temp = System.Text.Encoding.UTF8.GetString(data);
                        S3AssetMetadata[] assets = JsonConvert.DeserializeObject<S3AssetMetadata[]>(temp);
                        // The callback has its own try block, so an exception it throws is logged
                        // and does not trigger the parse-failure path, which would call it again
                        // with null.
                        try
                        {
                            callback(assets);
                        }
                        catch (Exception e)
                        { Debug.LogException(e); }
                    }
                    catch (Exception e)
                    {
                        Log(e.ToString());
                        Log("Error deserializing response from GetAssetEnumerable");
                        Log(string.Format("Content = {0}", temp));
                        callback(null);
                    }
                }, this);
            });
        }

        /// <summary>
        /// Works in two steps. First it makes a PUT with no body to the API to get an upload URL;
        /// then it PUTs the serialized bytes to that URL with WebClient instead of UnityWebRequest.
        /// Because of that, the second step is not counted against the concurrency limit.
        /// </summary>
        public void UploadUserAsset(Uri uri, Guid asset_id, string hash, byte[] serializedAsset, Action<Guid, bool> callback = null)
        {
            Log("In UnityWebRequestProvider.UploadUserAsset");
            UnityWebRequestProviderInstance.Instance.InvokeOnMainThread(() =>
            {
                UnityWebRequest req = UnityWebRequest.Put(uri.AbsoluteUri, (byte[])null);
                req.SetRequestHeader("x-api-key", apiKey);
                UnityWebRequestProviderInstance.Instance.DoRequest(req, (result, data) =>
                {
                    if (!result)
                    {
                        Log("--------NO RESULT-------");
                        if (callback != null)
                            callback(asset_id, false);
                    }
                    else
                    {
                        string temp = System.Text.Encoding.UTF8.GetString(data);
                        Log(temp);
                        S3UploadURL uploadUrl = JsonConvert.DeserializeObject<S3UploadURL>(temp);
                        Log(uploadUrl.UploadURL);
                        if (!string.IsNullOrEmpty(uploadUrl.errorMessage))
                        {
                            // An error message in the response ends the upload before any data is
                            // sent, and the callback gets false.
                            Debug.LogErrorFormat("AWS Error at URL: {0}\nERROR: {1}", uri.AbsoluteUri, uploadUrl.errorMessage);
                            if (callback != null)
                                callback(asset_id, false);
                        }
                        else
                        {
                            // Sets the certificate check for the whole process through
                            // ServicePointManager, so it affects every WebClient and
                            // HttpWebRequest call, not just this one. A certificate is accepted
                            // only when the SSL policy check reports no errors.
                            System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback((a, b, c, d) => {
                                return d == System.Net.Security.SslPolicyErrors.None;
                            });
                            Log("Uploading to S3URL: {0}", uploadUrl.UploadURL);
                            try { 
                                WebClient webClient = new WebClient();
                                // The client is disposed in its completion handler, because the
                                // upload is still running when this method returns.
                                webClient.UploadDataCompleted += (sender, e) =>
                                {
                                    if (e.Error != null)
                                    {
                                        Debug.LogException(e.Error);
                                        callback?.Invoke(asset_id, false);
                                    }
                                    else
                                    {
                                        callback?.Invoke(asset_id, true);
                                    }
                                    webClient.Dispose();
                                };
                                // WebClient reports whole percentages, so 45 becomes 0.45, in the
                                // same 0 to 1 range as the final value the coroutine reports.
                                webClient.UploadProgressChanged += (sender, e) => { OnProgressUpdated(uploadUrl.UploadURL, e.ProgressPercentage / 100f); };
                                webClient.UploadDataAsync(new Uri(uploadUrl.UploadURL), "PUT", serializedAsset);
                            }
                            catch (Exception e)
                            {
                                Debug.LogException(e);
                                callback?.Invoke(asset_id, false);
                            }
                        }
                    }
                }, this);
            });
        }

        public void DeleteUserAsset(Uri uri, Guid asset_id, Action<Guid, bool> callback = null)
        {
            UnityWebRequestProviderInstance.Instance.InvokeOnMainThread(() =>
            {
                UnityWebRequest req = UnityWebRequest.Delete(uri.AbsoluteUri);
                req.SetRequestHeader("x-api-key", apiKey);
                UnityWebRequestProviderInstance.Instance.DoRequest(req, (result, data) =>
                {
                    // The request's success flag is passed straight through. No response body is
                    // read.
                    if (callback != null)
                        callback(asset_id, result);
                }, this);

            });
        }

        /// <summary>
        /// Formatting is deferred to the main thread, while the loggingEnabled check happens at
        /// call time. Disabling logging therefore does not cancel messages that are already queued.
        /// </summary>
        public void Log(string format, params object[] args)
        {
            if (loggingEnabled == false)
                return;

            UnityWebRequestProviderInstance.Instance.InvokeOnMainThread(() =>
            {
                if(args != null && args.Length > 0)
                    Debug.LogFormat("[UnityWebRequestProvider] " + string.Format(format, args));
                else
                    Debug.Log("[UnityWebRequestProvider] " + format);
            });
        }

        public void EnableLogging(bool enabled)
        {
            loggingEnabled = enabled;
        }

        /// <summary>
        /// Called by the dispatcher coroutine and by the WebClient upload progress handler, so
        /// subscribers receive progress from both request paths.
        /// </summary>
        internal void OnProgressUpdated(string url, float progress)
        {
            progressUpdated(url, progress);
        }

        /// <summary>
        /// Starts with an empty handler so that raising the event with no subscribers never hits a
        /// null delegate.
        /// </summary>
        public event Action<string, float> progressUpdated = (a, b) => { };
    }
}
