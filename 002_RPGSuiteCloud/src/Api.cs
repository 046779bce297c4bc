/*
 * Wraps a cloud asset web API behind static, process-wide state: one IApiProvider and one route
 * table shared by every instance. Public methods fill a route template with the logged-in user's
 * ID and a lowercased asset GUID, append it to the root URL with the access token as a query
 * parameter, and hand the finished Uri to the provider, which reports back through callbacks.
 * Login, left to subclasses, must fill the user record and UserAccessToken before any asset call.
 * Provider progress events are re-raised through the static downloadProgressUpdated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RPGSuiteCloud.Providers;
using RPGSuiteCloud.Abstraction;

namespace RPGSuiteCloud
{
    /// <summary>
    /// Abstract base class for the web API
    /// </summary>
    public abstract class Api
    {
        /// <summary>
        /// Starts with an empty handler so raising it never meets null, even with no outside
        /// subscribers.
        /// </summary>
        public static event Action<string, float> downloadProgressUpdated = delegate { };

        private void DownloadPrivate(string url, Action<byte[]> callback, int retryCount = 0)
        {
            _provider.Download(url, callback, 0);
        }

        protected static IApiProvider _provider;
        /// <summary>
        /// The root URL comes from the RPGSUITE_CLOUD_URL environment variable, read once when the
        /// class is initialized, with a built-in fallback when it is unset.
        /// </summary>
        protected static readonly string _awsLambdaRootUrl = Environment.GetEnvironmentVariable("RPGSUITE_CLOUD_URL") ?? "https://cloud-api.example";
        protected static Dictionary<ApiTableIndices, string> _api;

        /// <summary>
        /// In these route templates {0} is the user ID, and {1} on user access routes (or {0} on
        /// licensed routes) is the asset GUID; the ApiKey entry is handed to the provider rather
        /// than used as a path.
        /// </summary>
        protected static Dictionary<ApiTableIndices, string> _awsProductionAPI = new Dictionary<ApiTableIndices, string>
        {
            {ApiTableIndices.ApiKey, "YOUR_PRODUCTION_API_KEY"},
            {ApiTableIndices.UserLogin, "/apiv1/users"},
            {ApiTableIndices.UserInfo, "/apiv1/users/{0}"},
            {ApiTableIndices.UserAssetList, "/apiv1/users/{0}/assets"},
            {ApiTableIndices.UserAssetAccess, "/apiv1/users/{0}/assets/{1}"},
			{ApiTableIndices.LicensedAssetList, "/apiv1/assets"},
			{ApiTableIndices.LicensedAssetAccess, "/apiv1/assets/{0}"},
		};

        protected static Dictionary<ApiTableIndices, string> _awsTestAPI = new Dictionary<ApiTableIndices, string>
        {
            {ApiTableIndices.ApiKey, "YOUR_TEST_API_KEY"},
            {ApiTableIndices.UserLogin, "/test/users"},
            {ApiTableIndices.UserInfo, "/test/users/{0}"},
            {ApiTableIndices.UserAssetList, "/test/users/{0}/assets"},
            {ApiTableIndices.UserAssetAccess, "/test/users/{0}/assets/{1}"},
			{ApiTableIndices.LicensedAssetList, "/test/assets"},
			{ApiTableIndices.LicensedAssetAccess, "/test/assets/{0}"},
		};

        protected UserAccessRecord _wordPressUserInformation;

        public abstract void Login(Action<bool, UserAccessRecord> callback);

        public UserAccessToken UserAccessToken { get; protected set; }

        /// <summary>
        /// Every new instance points the shared table back at production. The provider is built
        /// only when none exists yet, so later instances reuse it.
        /// </summary>
        protected Api()
        {
            _api = _awsProductionAPI;

            if (_provider == null)
            {
                SetProvider(ApiProviderType.RestSharp);
            }
        }

        /// <summary>
        /// The provider is built with the table's ApiKey entry, so the table is filled first if
        /// empty. Each call replaces the shared provider and subscribes the new one's progress to
        /// downloadProgressUpdated.
        /// </summary>
        public static void SetProvider(ApiProviderType type)
        {
            if (_api == null)
            {
                _api = _awsProductionAPI;
            }
            switch (type)
            {
                case ApiProviderType.BestHTTP:
                    throw new System.Exception("BestHTTP Provider No Longer Supported");
                case ApiProviderType.WordPress: // the shop-account sign-in calls through RestSharp, which also works off the main thread
                case ApiProviderType.RestSharp:
                    _provider = new RestSharpProvider(_api[ApiTableIndices.ApiKey]);
                    break;
                case ApiProviderType.UnityWebRequest:
                    _provider = new UnityWebRequestProvider(_api[ApiTableIndices.ApiKey]);
                    break;
            }

            _provider.progressUpdated += (url, progress) => downloadProgressUpdated(url, progress);
        }

        public static void SetLogging(bool enabled)
        {
            _provider.EnableLogging(enabled);
        }

        public virtual void Log(string format, params object[] args)
        {
            _provider.Log(format, args);
        }

        public void Download(string url, Action<byte[]> callback)
        {
            DownloadPrivate(url, callback);
        }

        /// <summary>
        /// Switching servers changes both the route table and the key the provider sends, so the
        /// two stay matched.
        /// </summary>
        public void UseProductionServer()
        {
            _api = _awsProductionAPI;
            _provider.apiKey = _api[ApiTableIndices.ApiKey];
        }

        public void UseTestServer()
        {
            _api = _awsTestAPI;
            _provider.apiKey = _api[ApiTableIndices.ApiKey];
        }

        public void ListUserAssets(bool includeDownloadURLs, Action<IEnumerable<S3AssetMetadata>> callback)
        {
            Log("trying to list user assets: callback is {0}", callback == null ? "null" : "not null");
            // This dereferences the user record, so it throws NullReferenceException before login
            // has filled it. With user ID 42 the path becomes /apiv1/users/42/assets on
            // production.
            GetAssetEnumerable(string.Format(_api[ApiTableIndices.UserAssetList], _wordPressUserInformation.UserRecord.ID), includeDownloadURLs, callback);
        }

        public void ListLicensedAssets(bool includeDownloadURLs, Action<IEnumerable<S3AssetMetadata>> callback)
        {
            Log("trying to list Licensed assets: callback is {0}", callback == null ? "null" : "not null");
            GetAssetEnumerable(_api[ApiTableIndices.LicensedAssetList], includeDownloadURLs, callback);
        }

        public void DeleteUserAsset(Guid asset_id, Action<Guid, bool> callback = null)
        {
            var assetApiPath = string.Format(_api[ApiTableIndices.UserAssetAccess], _wordPressUserInformation.UserRecord.ID,
                asset_id.ToString().ToLower());

            // With root R, user 42 and token T this yields R/apiv1/users/42/assets/<lowercased
            // guid>?token=T on production.
            var address = new Uri(string.Format("{0}{1}?token={2}", _awsLambdaRootUrl, assetApiPath, UserAccessToken.access_token));

            _provider.DeleteUserAsset(address, asset_id, callback);
        }

        public void UploadUserAsset(Guid asset_id, byte[] serializedAsset, Action<Guid, bool> callback = null)
        {
            // Hashes the bytes exactly as given, so the SHA-1 sent describes the same bytes that
            // are uploaded.
            UploadUserAsset(asset_id, serializedAsset.SHA1Hash(), serializedAsset, callback);
        }

        public void UploadUserAsset(Guid asset_id, string hash, byte[] serializedAsset, Action<Guid, bool> callback = null)
        {
            var assetApiPath = string.Format(_api[ApiTableIndices.UserAssetAccess], _wordPressUserInformation.UserRecord.ID,
                asset_id.ToString().ToLower());

            // The hash sits after a colon on the asset path, before the query:
            // R/apiv1/users/42/assets/<guid>:<sha1>?token=T.
            var address = new Uri(_awsLambdaRootUrl + assetApiPath + ":" + hash + "?token=" + UserAccessToken.access_token);

            _provider.UploadUserAsset(address, asset_id, hash, serializedAsset, callback);
        }

        public void DownloadUserAsset(Guid asset_id, Action<Guid, byte[]> callback)
        {
            var assetApiPath = string.Format(_api[ApiTableIndices.UserAssetAccess], _wordPressUserInformation.UserRecord.ID,
                asset_id.ToString().ToLower());

            DownloadAsset(assetApiPath, asset_id, callback);
        }

		public void DownloadLicensedAsset(Guid asset_id, Action<Guid, byte[]> callback)
		{
			var assetApiPath = string.Format(_api[ApiTableIndices.LicensedAssetAccess], asset_id.ToString().ToLower());

			DownloadAsset(assetApiPath, asset_id, callback);
		}

        private void DownloadAsset(string assetApiPath, Guid asset_id, Action<Guid, byte[]> callback)
        {
            // User and licensed downloads differ only in the path passed in; both get the token
            // appended here.
            var address = new Uri(_awsLambdaRootUrl + assetApiPath + "?token=" + UserAccessToken.access_token);

            _provider.DownloadAsset(address, asset_id, callback);
        }

        private void GetAssetEnumerable(string assetListApiPath, bool includeDownloadURLs, Action<IEnumerable<S3AssetMetadata>> callback)
        {
            // The boolean is written with bool.ToString, so the query ends with
            // &include-download-urls=True or =False.
            var address = new Uri(string.Format("{0}{1}?token={2}&include-download-urls={3}", _awsLambdaRootUrl, assetListApiPath, UserAccessToken.access_token, includeDownloadURLs));

            _provider.GetAssetEnumerable(address, assetListApiPath, includeDownloadURLs, callback);
        }
    }
}
