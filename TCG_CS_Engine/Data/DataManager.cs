using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using RPGSuiteCloud;

namespace com.torbelio.Traveller
{
    public enum AssetType { Licensed, NonLicensed }

    public class DownloadProgressEventArgs : EventArgs
    {
        public string LastDownloadName { get; set; }
        public long BytesDownloaded { get; set; }
        public long TotalBytes { get; set; }
    }

    public class DownloadCompleteEventArgs : EventArgs
    {
        public DownloadCompleteEventArgs(AssetType type) { AssetType = type; }
        public AssetType AssetType { get; }
    }

    /// <summary>Thrown when a DataManager is still open (in this app or another one on the same data folder).</summary>
    public class MultipleDataManagerException : Exception
    {
        public MultipleDataManagerException(string message) : base(message) { }
    }

    public class ClientSettings
    {
        public LogonType LogonType { get; set; }
        public string WordPressUsername { get; set; }
        public string WordPressPassword { get; set; }
    }

    /// <summary>
    /// The signed-in user's data: the core content, licensed assets (from the licence server) and
    /// the user's own assets (characters), kept as JSON files under
    /// CustomPath/TorbeLio/DigitalCharacterSheet/users/&lt;UserID&gt; and mirrored to the cloud.
    /// </summary>
    public class DataManager
    {
        public enum LogonStatus { Offline, Online }

        public static string UserID { get; private set; }
        public static string CustomPath { get; set; }
        /// <summary>Raised (sender: the DataManager) when sign-in and downloads are done.</summary>
        public static event EventHandler Ready;

        private static readonly object StaticLock = new object();
        internal static DataManager Current { get; private set; }
        private static readonly TimeSpan CloudTimeout = TimeSpan.FromSeconds(60);

        public LogonStatus OnlineStatus { get; private set; }
        public event EventHandler<DownloadProgressEventArgs> DownloadProgress;
        public event EventHandler<DownloadCompleteEventArgs> DownloadComplete;

        private readonly Api _api;
        private readonly string _folder;
        private readonly FileStream _appLock;
        private readonly object _lock = new object();
        private readonly List<IAsset> _licensed = new List<IAsset>();
        private readonly List<IAsset> _user = new List<IAsset>();
        private int _pending;
        private Task _cloud = Task.CompletedTask;
        private bool _closed;

        public static string DataRoot => Path.Combine(string.IsNullOrEmpty(CustomPath) ? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) : CustomPath,
            "TorbeLio", "DigitalCharacterSheet");

        private DataManager(Api api, string userId)
        {
            _api = api;
            Directory.CreateDirectory(DataRoot);
            try
            {
                _appLock = new FileStream(Path.Combine(DataRoot, ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                throw new MultipleDataManagerException("Another application is using " + DataRoot);
            }
            _folder = Path.Combine(DataRoot, "users", Safe(userId));
            Directory.CreateDirectory(_folder);
            OnlineStatus = api != null ? LogonStatus.Online : LogonStatus.Offline;
        }

        private static string Safe(string s) => string.Concat((s ?? "local").Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));

        /// <summary>
        /// Signs in through the cloud API (blocking; run it off the main thread). On success the
        /// callback gets the new DataManager, the access record and a greeting, then the licensed and
        /// user assets are downloaded (DownloadProgress/DownloadComplete) and Ready is raised. On
        /// failure it gets no DataManager, no record and a feedback text.
        /// </summary>
        public static void LogIn(ClientSettings settings, Action<DataManager, UserAccessRecord, string> callback)
        {
            lock (StaticLock)
                if (Current != null) throw new MultipleDataManagerException("A DataManager is already open; close it first.");
            var api = new WordPressApi(settings?.WordPressUsername, settings?.WordPressPassword);
            UserAccessRecord record = null;
            bool ok = Wait<bool>(done => api.Login((success, r) => { record = r; done(success); }));
            if (!ok || record == null)
            {
                callback?.Invoke(null, null, "Login failed. Please check your username and password.");
                return;
            }
            DataManager dm;
            lock (StaticLock)
            {
                if (Current != null) throw new MultipleDataManagerException("A DataManager is already open; close it first.");
                string id = record.UserRecord != null ? record.UserRecord.ID : null;
                dm = new DataManager(api, id);
                UserID = id;
                Current = dm;
            }
            string who = record.UserRecord != null && !string.IsNullOrEmpty(record.UserRecord.Username) ? record.UserRecord.Username : settings.WordPressUsername;
            callback?.Invoke(dm, record, "Welcome, " + who + "!");
            dm.DownloadLicensed();
            dm.SynchronizeUserAssets();
            Ready?.Invoke(dm, EventArgs.Empty);
        }

        /// <summary>Runs a callback-style call and waits for its answer (default on timeout).</summary>
        private static T Wait<T>(Action<Action<T>> call)
        {
            T result = default(T);
            using (var done = new ManualResetEventSlim())
            {
                call(r => { result = r; try { done.Set(); } catch (ObjectDisposedException) { } });
                done.Wait(CloudTimeout);
            }
            return result;
        }

        private void Progress(string name, long done, long total) =>
            DownloadProgress?.Invoke(this, new DownloadProgressEventArgs { LastDownloadName = name, BytesDownloaded = done, TotalBytes = total });

        private void DownloadLicensed()
        {
            var list = Wait<IEnumerable<S3AssetMetadata>>(cb => _api.ListLicensedAssets(true, cb))?.ToList() ?? new List<S3AssetMetadata>();
            long total = list.Sum(m => m.Size), done = 0;
            foreach (var meta in list)
            {
                var bytes = Wait<byte[]>(cb => _api.DownloadLicensedAsset(meta.AssetGuid, (g, b) => cb(b)));
                done += meta.Size;
                var asset = Parse(bytes);
                if (asset != null) lock (_lock) _licensed.Add(asset);
                Progress(asset != null ? asset.Name : meta.AssetGuid.ToString(), done, total);
            }
            DownloadComplete?.Invoke(this, new DownloadCompleteEventArgs(AssetType.Licensed));
        }

        private string FileOf(Guid id) => Path.Combine(_folder, id.ToString().ToLowerInvariant() + ".json");
        private string DeletedList => Path.Combine(_folder, "deleted.txt");

        /// <summary>
        /// Downloads the cloud copies that differ from the local files, uploads the local ones written
        /// later, retries pending cloud deletes, uploads local-only assets, then loads every local asset.
        /// </summary>
        private void SynchronizeUserAssets()
        {
            var deleted = new HashSet<string>(File.Exists(DeletedList) ? File.ReadAllLines(DeletedList) : new string[0]);
            var list = Wait<IEnumerable<S3AssetMetadata>>(cb => _api.ListUserAssets(true, cb))?.ToList();
            if (list != null)
            {
                var changed = list.Where(m => !deleted.Contains(m.AssetGuid.ToString())
                                             && (!File.Exists(FileOf(m.AssetGuid)) || File.ReadAllBytes(FileOf(m.AssetGuid)).SHA1Hash() != m.SHA1)).ToList();
                // A local copy written after the cloud's (a save whose upload never arrived) goes up; otherwise the cloud's comes down.
                var newerHere = changed.Where(m => File.Exists(FileOf(m.AssetGuid)) && File.GetLastWriteTimeUtc(FileOf(m.AssetGuid)) > m.LastModified.ToUniversalTime()).ToList();
                foreach (var meta in newerHere) Upload(meta.AssetGuid, File.ReadAllBytes(FileOf(meta.AssetGuid)));
                var wanted = changed.Except(newerHere).ToList();
                long total = wanted.Sum(m => m.Size), done = 0;
                foreach (var meta in wanted)
                {
                    var bytes = Wait<byte[]>(cb => _api.DownloadUserAsset(meta.AssetGuid, (g, b) => cb(b)));
                    done += meta.Size;
                    var asset = Parse(bytes);
                    if (asset != null) WriteFile(meta.AssetGuid, bytes);
                    Progress(asset != null ? asset.Name : meta.AssetGuid.ToString(), done, total);
                }
                foreach (var meta in list.Where(m => deleted.Contains(m.AssetGuid.ToString()))) DeleteInCloud(meta.AssetGuid);
                var inCloud = new HashSet<Guid>(list.Select(m => m.AssetGuid));
                foreach (var file in Directory.GetFiles(_folder, "*.json"))
                    if (Guid.TryParse(Path.GetFileNameWithoutExtension(file), out var id) && !inCloud.Contains(id)) Upload(id, File.ReadAllBytes(file));
            }
            foreach (var file in Directory.GetFiles(_folder, "*.json").OrderBy(File.GetCreationTimeUtc))
            {
                var asset = Parse(File.ReadAllBytes(file));
                if (asset != null) lock (_lock) _user.Add(asset);
            }
            DownloadComplete?.Invoke(this, new DownloadCompleteEventArgs(AssetType.NonLicensed));
        }

        private static IAsset Parse(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return null;
            try { return EngineJson.Deserialize<IAsset>(Encoding.UTF8.GetString(bytes)); }
            catch (Exception e) { EngineLog.Warning("Skipped an asset that could not be read: " + e.Message); return null; }
        }

        private void WriteFile(Guid id, byte[] bytes)
        {
            lock (_lock)
            {
                var tmp = FileOf(id) + ".tmp";
                File.WriteAllBytes(tmp, bytes);
                File.Move(tmp, FileOf(id), true);
            }
        }

        private void Upload(Guid id, byte[] bytes)
        {
            if (_api == null) return;
            InOrder(() =>
            {
                if (!Wait<bool>(done => _api.UploadUserAsset(id, bytes, (g, ok) => done(ok))))
                    EngineLog.Warning("Upload failed for " + id + "; it is retried at the next login.");
            });
        }

        private void DeleteInCloud(Guid id)
        {
            if (_api == null) return;
            InOrder(() =>
            {
                if (Wait<bool>(done => _api.DeleteUserAsset(id, (g, ok) => done(ok))))
                    lock (_lock) if (File.Exists(DeletedList)) File.WriteAllLines(DeletedList, File.ReadAllLines(DeletedList).Where(l => l != id.ToString()));
            });
        }

        /// <summary>Runs the cloud calls one after another in the order asked, so a delete never overtakes an earlier upload.</summary>
        private void InOrder(Action call)
        {
            Interlocked.Increment(ref _pending);
            lock (_lock)
                _cloud = _cloud.ContinueWith(_ =>
                {
                    try { call(); }
                    catch (Exception e) { EngineLog.Warning("Cloud call failed: " + e.Message); }
                    finally { Interlocked.Decrement(ref _pending); }
                });
        }

        // Asset access

        private List<IAsset> UserAssets { get { lock (_lock) return new List<IAsset>(_user); } }
        private List<IAsset> LicensedAssets { get { lock (_lock) return new List<IAsset>(_licensed); } }
        private IEnumerable<IAsset> AllAssets => Pool(false);

        // A token counts only among the licensed assets (the licence server's); one in the content, a user's file or
        // an imported character opens nothing.
        private IEnumerable<IAsset> Pool(bool children)
        {
            var licensed = LicensedAssets;
            return new[] { CoreContent.All, licensed, UserAssets }.SelectMany(p =>
                (children ? WithChildren(p) : p).Where(a => p == licensed || !(a is ProductLicenseToken)));
        }

        private static IEnumerable<IAsset> WithChildren(IEnumerable<IAsset> assets) =>
            assets.SelectMany(a => new[] { a }.Concat(WithChildren(a.Children ?? new List<IAsset>())));

        public List<Character> Characters => UserAssets.OfType<Character>().ToList();
        public IEnumerable<Race> Races => CoreContent.Races.Concat(LicensedAssets.OfType<Race>()).ToList();
        public IEnumerable<ISkill> Skills => CoreContent.Skills.Concat(CoreContent.Flatten(LicensedAssets.OfType<ISkill>())).ToList();
        public IEnumerable<Talent> Talents => CoreContent.Talents.Concat(LicensedAssets.OfType<Talent>()).ToList();
        public IEnumerable<World> Worlds => CoreContent.Worlds.Concat(LicensedAssets.OfType<Sector>().SelectMany(s => s.Worlds)).Concat(LicensedAssets.OfType<World>()).ToList();
        public IEnumerable<IEquipment> Equipment => CoreContent.Equipment.Concat(LicensedAssets.OfType<IEquipment>()).ToList();

        /// <summary>Every asset of type T (content, licensed and the user's).</summary>
        public IEnumerable<T> GetAsset<T>() => AllAssets.OfType<T>().ToList();

        /// <summary>The asset with that id, or null; searchChildren also looks among child assets.</summary>
        public T GetAsset<T>(Guid id, bool searchChildren = true) where T : class
        {
            var pool = Pool(searchChildren);
            return pool.Where(a => a.Id == id).OfType<T>().FirstOrDefault();
        }

        /// <summary>The first asset of type T with that name (ignoring case), or null.</summary>
        public T GetAsset<T>(string name) where T : class =>
            AllAssets.Where(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase)).OfType<T>().FirstOrDefault();

        /// <summary>Assets of type T matching the predicate (all when it is null).</summary>
        public IEnumerable<T> GetAsset<T>(Func<T, bool> predicate, bool searchChildren = true)
        {
            var pool = Pool(searchChildren).OfType<T>();
            return (predicate == null ? pool : pool.Where(predicate)).ToList();
        }

        /// <summary>Stores the character (adding it when new) and uploads it.</summary>
        public void Save(Character character)
        {
            if (character == null) return;
            lock (_lock)
            {
                if (!_user.Contains(character)) _user.Add(character);
                if (character.UserID == null) character.UserID = UserID;
            }
            byte[] bytes = null;
            for (int attempt = 0; bytes == null; attempt++)
            {
                // Another thread may be editing the character; a failed pass is simply repeated.
                try { bytes = Encoding.UTF8.GetBytes(EngineJson.Serialize<IAsset>(character)); }
                catch (InvalidOperationException) when (attempt < 5) { Thread.Sleep(10); }
            }
            WriteFile(character.Id, bytes);
            Upload(character.Id, bytes);
            // A save that comes after closing (the quit's last save, on its own thread) waits for its upload itself.
            if (_closed) _cloud.Wait(CloudTimeout);
        }

        /// <summary>Removes the character here and, with fromCloud, in the cloud too.</summary>
        public void Delete(Character character, bool fromCloud = true)
        {
            if (character == null) return;
            lock (_lock)
            {
                _user.Remove(character);
                if (File.Exists(FileOf(character.Id))) File.Delete(FileOf(character.Id));
                if (fromCloud) File.AppendAllLines(DeletedList, new[] { character.Id.ToString() });
            }
            if (fromCloud) DeleteInCloud(character.Id);
        }

        /// <summary>Waits (up to a minute) for uploads and deletes in flight, then closes this DataManager.</summary>
        public void OnClosing()
        {
            var until = DateTime.UtcNow + CloudTimeout;
            while (Volatile.Read(ref _pending) > 0 && DateTime.UtcNow < until) Thread.Sleep(20);
            lock (StaticLock)
            {
                if (_closed) return;
                _closed = true;
                _appLock?.Dispose();
                if (Current == this) Current = null;
            }
        }
    }
}
