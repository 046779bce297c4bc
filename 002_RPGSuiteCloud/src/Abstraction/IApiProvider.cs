using System;

namespace RPGSuiteCloud.Abstraction
{
    public interface IApiProvider
    {
        event Action<string, float> progressUpdated;

        /// <summary>
        /// API key to go along with each requests to the cloud API. Must match what's in the server.
        /// </summary>
        string apiKey { get; set; }

        void EnableLogging(bool enabled);
            
        void Log(string format, params object[] args);

        void Download(string url, Action<byte[]> callback, int i);
        void DeleteUserAsset(Uri address, Guid asset_id, Action<Guid, bool> callback = null);

        void UploadUserAsset(Uri address, Guid asset_id, string hash, byte[] serializedAsset, Action<Guid, bool> callback = null);

        void DownloadAsset(Uri address, Guid asset_id, Action<Guid, byte[]> callback);

        void GetAssetEnumerable(Uri address, string url, bool includeDownloadURLs, Action<System.Collections.Generic.IEnumerable<S3AssetMetadata>> callback);
    }
}
