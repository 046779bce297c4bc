/*
 * Defines the contract an HTTP backend must meet for Api. Calls are fire-and-forget and report
 * results through callbacks. They receive fully built Uris with the token and query already
 * included. Asset uploads and deletions report the asset GUID with a success flag, and
 * progressUpdated reports a URL with a progress value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace RPGSuiteCloud.Abstraction
{
    public interface IApiProvider
    {
        String apiKey { get; set; }
        int maxRetryCount { get; }
        bool loggingEnabled { get; set; }

        event Action<String,float> progressUpdated;

        void Login(Uri uri, Func<String, UserAccessRecord> deserializationMethod, Action<Boolean, UserAccessRecord> callback);
        void Download(String url, Action<Byte[]> callback, int retryCount = 0);
        void GetAssetEnumerable(Uri uri, String assetListApiPath, bool includeDownloadURLs, Action<IEnumerable<S3AssetMetadata>> callback);
        void DeleteUserAsset(Uri uri, Guid asset_id, Action<Guid, Boolean> callback = null);
        void UploadUserAsset(Uri uri, Guid asset_id, String hash, Byte[] serializedAsset, Action<Guid, Boolean> callback = null);
        void DownloadAsset(Uri uri, Guid asset_id, Action<Guid, Byte[]> callback);
        void Log(String format, params object[] args);
        void EnableLogging(bool enabled);
    }
}
