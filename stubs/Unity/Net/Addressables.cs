// Stand-in for Unity's Addressables and ResourceManagement: catalogs and bundles are fetched over real HTTP from the
// URLs given; the catalog is plain JSON {"locations":[{"key":..,"labels":[..],"bundle":"path relative to catalog"}]};
// bundles are kept in memory and a loaded asset is a blank GameObject named after its key.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    /// <summary>
    /// Each async call returns a handle around one StandInOperation, which is finished through
    /// HeadlessPlayer.RunOnMainThread. Catalog and bundle fetches run as tasks, and catalogs add
    /// their locators under a shared lock. Location queries work on a copy of those locators.
    /// Bundle downloads are cached per URL, so dependency and asset loads of the same bundle share
    /// one request, while a faulted or cancelled download is fetched again on the next request.
    /// </summary>
    public interface IResourceLocation
    {
        string PrimaryKey { get; }
        string InternalId { get; }
    }

    sealed class CatalogLocation : IResourceLocation
    {
        public string PrimaryKey { get; set; }
        public string InternalId { get; set; }
        public string[] Labels { get; set; }
        public override string ToString() => PrimaryKey;
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        string LocatorId { get; }
        IEnumerable<object> Keys { get; }
        bool Locate(object key, Type type, out IList<IResourceLocation> locations);
    }

    sealed class JsonCatalogLocator : IResourceLocator
    {
        readonly List<CatalogLocation> _locations;
        public JsonCatalogLocator(string id, List<CatalogLocation> locations) { LocatorId = id; _locations = locations; }
        public string LocatorId { get; }
        public IEnumerable<object> Keys =>
            _locations.Select(l => l.PrimaryKey).Concat(_locations.SelectMany(l => l.Labels)).Distinct();

        /// <summary>
        /// The type argument is ignored and only string keys match; Unity's locators also filter by
        /// the requested type and accept other key kinds.
        /// </summary>
        public bool Locate(object key, Type type, out IList<IResourceLocation> locations)
        {
            string k = key as string;
            locations = _locations.Where(l => k != null && (l.PrimaryKey == k || l.Labels.Contains(k)))
                .Cast<IResourceLocation>().ToList();
            if (locations.Count > 0) return true;
            locations = null;
            return false;
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct DownloadStatus
    {
        public long TotalBytes;
        public long DownloadedBytes;
        public bool IsDone;
        public float Percent => TotalBytes > 0 ? (float)DownloadedBytes / TotalBytes : (IsDone ? 1f : 0f);
    }

    // One operation behind its handles; finished on the frame loop's thread.
    sealed class StandInOperation
    {
        public AsyncOperationStatus Status;
        public object Result;
        public Exception Error;
        public volatile bool Done;
        public Func<DownloadStatus> Download;
        readonly List<Action> _completed = new List<Action>();

        public void OnCompleted(Action a)
        {
            lock (_completed)
                if (!Done) { _completed.Add(a); return; }
            a();
        }

        public void Finish(object result, Exception error) => HeadlessPlayer.RunOnMainThread(() => FinishNow(result, error));

        public void FinishNow(object result, Exception error)
        {
            if (Done) return;
            Result = error == null ? result : null;
            Error = error;
            Status = error == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            if (error != null) Debug.LogError("OperationException : " + error.Message);
            Action[] todo;
            lock (_completed) { Done = true; todo = _completed.ToArray(); _completed.Clear(); }
            foreach (var a in todo)
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        public DownloadStatus GetDownloadStatus() =>
            Download != null ? Download() : new DownloadStatus { IsDone = Done };
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        readonly StandInOperation _op;
        internal AsyncOperationHandle(StandInOperation op) { _op = op; }

        public bool IsDone => _op != null && _op.Done;
        public AsyncOperationStatus Status => _op == null ? AsyncOperationStatus.None : _op.Status;
        public object Result => _op?.Result;
        public Exception OperationException => _op?.Error;
        public float PercentComplete => IsDone ? 1f : _op == null ? 0f : _op.GetDownloadStatus().Percent;
        public DownloadStatus GetDownloadStatus() => _op == null ? default : _op.GetDownloadStatus();

        public event Action<AsyncOperationHandle> Completed
        {
            add { var self = this; var a = value; _op?.OnCompleted(() => a(self)); }
            // Removing a handler does nothing in this stub, here and on the typed handle, unlike
            // Unity, where the handler is detached.
            remove { }
        }

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        readonly StandInOperation _op;
        internal AsyncOperationHandle(StandInOperation op) { _op = op; }

        public bool IsDone => _op != null && _op.Done;
        public AsyncOperationStatus Status => _op == null ? AsyncOperationStatus.None : _op.Status;
        public TObject Result => _op != null && _op.Result is TObject r ? r : default;
        public Exception OperationException => _op?.Error;
        public float PercentComplete => IsDone ? 1f : _op == null ? 0f : _op.GetDownloadStatus().Percent;
        public DownloadStatus GetDownloadStatus() => _op == null ? default : _op.GetDownloadStatus();

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { var self = this; var a = value; _op?.OnCompleted(() => a(self)); }
            remove { }
        }

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public enum MergeMode { None = 0, UseFirst = 0, Union, Intersection }

        sealed class Bundle { public UnityWebRequest Request; public Task<byte[]> Bytes; }

        static readonly object Gate = new object();
        static readonly List<JsonCatalogLocator> Locators = new List<JsonCatalogLocator>();
        static readonly Dictionary<string, Bundle> Bundles = new Dictionary<string, Bundle>();
        static readonly Dictionary<string, GameObject> Assets = new Dictionary<string, GameObject>();

        static Addressables()
        {
            HeadlessPlayer.OnReset += () =>
            {
                lock (Gate) { Locators.Clear(); Bundles.Clear(); Assets.Clear(); }
            };
        }

        public static AsyncOperationHandle<IResourceLocator> LoadContentCatalogAsync(string catalogPath)
        {
            var op = new StandInOperation();
            Task.Run(async () =>
            {
                try
                {
                    var bytes = await Fetch(catalogPath, null);
                    var json = JObject.Parse(System.Text.Encoding.UTF8.GetString(bytes));
                    var baseUri = new Uri(catalogPath, UriKind.Absolute);
                    var list = new List<CatalogLocation>();
                    foreach (var e in (JArray)json["locations"] ?? new JArray())
                    {
                        string key = (string)e["key"], bundle = (string)e["bundle"];
                        if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(bundle))
                            throw new FormatException("Catalog entry without key or bundle in " + catalogPath);
                        list.Add(new CatalogLocation
                        {
                            PrimaryKey = key,
                            InternalId = new Uri(baseUri, bundle).AbsoluteUri,
                            Labels = (e["labels"] as JArray)?.Select(l => (string)l).ToArray() ?? new string[0]
                        });
                    }
                    var locator = new JsonCatalogLocator(catalogPath, list);
                    lock (Gate)
                    {
                        Locators.RemoveAll(l => l.LocatorId == catalogPath);
                        Locators.Add(locator);
                    }
                    op.Finish(locator, null);
                }
                catch (Exception e)
                {
                    op.Finish(null, new Exception("Unable to load content catalog " + catalogPath + ": " + e.Message, e));
                }
            });
            return new AsyncOperationHandle<IResourceLocator>(op);
        }

        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(IEnumerable keys, MergeMode mode)
        {
            var op = new StandInOperation();
            IList<IResourceLocation> result = new List<IResourceLocation>();
            List<JsonCatalogLocator> locators;
            lock (Gate) locators = Locators.ToList();
            var perKey = new List<List<IResourceLocation>>();
            foreach (var key in keys ?? new object[0])
            {
                var found = new List<IResourceLocation>();
                foreach (var loc in locators)
                    if (loc.Locate(key, null, out var l))
                        found.AddRange(l);
                perKey.Add(found);
            }
            IEnumerable<IResourceLocation> merged;
            if (perKey.Count == 0) merged = Enumerable.Empty<IResourceLocation>();
            else if (mode == MergeMode.Union) merged = perKey.SelectMany(x => x);
            else if (mode == MergeMode.Intersection)
                merged = perKey[0].Where(a => perKey.All(k => k.Any(b => Same(a, b))));
            else merged = perKey.FirstOrDefault(k => k.Count > 0) ?? new List<IResourceLocation>();
            foreach (var loc in merged)
                if (!result.Any(r => Same(r, loc))) result.Add(loc);
            op.Finish(result, null);
            return new AsyncOperationHandle<IList<IResourceLocation>>(op);
        }

        static bool Same(IResourceLocation a, IResourceLocation b) => a.PrimaryKey == b.PrimaryKey && a.InternalId == b.InternalId;

        /// <summary>
        /// Only the URLs of the given locations themselves are fetched; Unity downloads the bundles
        /// those locations depend on.
        /// </summary>
        public static AsyncOperationHandle DownloadDependenciesAsync(IList<IResourceLocation> locations)
        {
            var op = new StandInOperation();
            if (locations == null)
            {
                op.Finish(null, new ArgumentNullException(nameof(locations)));
                return new AsyncOperationHandle(op);
            }
            var urls = locations.Where(l => l != null).Select(l => l.InternalId).Distinct().ToList();
            var bundles = urls.Select(GetBundle).ToList();
            op.Download = () => Status(bundles, op.Done);
            Task.WhenAll(bundles.Select(b => b.Bytes)).ContinueWith(t =>
                op.Finish(null, t.IsFaulted ? t.Exception.GetBaseException() : null));
            return new AsyncOperationHandle(op);
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(IResourceLocation location)
        {
            var op = new StandInOperation();
            if (location == null)
            {
                op.Finish(null, new ArgumentNullException(nameof(location), "Invalid location: null"));
                return new AsyncOperationHandle<TObject>(op);
            }
            if (!typeof(TObject).IsAssignableFrom(typeof(GameObject)))
            {
                op.Finish(null, new InvalidOperationException("Only GameObject assets can be loaded: " + location.PrimaryKey));
                return new AsyncOperationHandle<TObject>(op);
            }
            var bundle = GetBundle(location.InternalId);
            op.Download = () => Status(new List<Bundle> { bundle }, op.Done);
            bundle.Bytes.ContinueWith(t =>
            {
                if (t.IsFaulted) { op.Finish(null, t.Exception.GetBaseException()); return; }
                HeadlessPlayer.RunOnMainThread(() => op.FinishNow(AssetFor(location), null));
            });
            return new AsyncOperationHandle<TObject>(op);
        }

        static GameObject AssetFor(IResourceLocation location)
        {
            string id = location.InternalId + "#" + location.PrimaryKey;
            lock (Gate)
            {
                if (Assets.TryGetValue(id, out var go) && go) return go;
                go = new GameObject(location.PrimaryKey, true);   // an asset: not in the scene, Instantiate clones it
                Assets[id] = go;
                return go;
            }
        }

        static Bundle GetBundle(string url)
        {
            lock (Gate)
            {
                if (Bundles.TryGetValue(url, out var b) && !b.Bytes.IsFaulted && !b.Bytes.IsCanceled) return b;
                b = new Bundle { Request = UnityWebRequest.Get(url) };
                b.Bytes = Fetch(url, b.Request);
                Bundles[url] = b;
                return b;
            }
        }

        static DownloadStatus Status(List<Bundle> bundles, bool done)
        {
            var s = new DownloadStatus { IsDone = done };
            foreach (var b in bundles)
            {
                if (b.Bytes.IsCompletedSuccessfully)
                {
                    s.TotalBytes += b.Bytes.Result.Length;
                    s.DownloadedBytes += b.Bytes.Result.Length;
                }
                else
                {
                    s.TotalBytes += Math.Max(0, b.Request.ExpectedBytes);
                    s.DownloadedBytes += b.Request.ReceivedBytes;
                }
            }
            return s;
        }

        static async Task<byte[]> Fetch(string url, UnityWebRequest req)
        {
            req ??= UnityWebRequest.Get(url);
            req.SendWebRequest();
            await req.Running;
            if (req.isNetworkError || req.isHttpError)
                throw new Exception("Download of " + url + " failed: " + req.error);
            return req.downloadHandler.data ?? new byte[0];
        }
    }
}
