// Tests of the cloud library's jobs (RPGSuiteCloud.Api through WordPressApi and the RestSharp provider) against the
// stand-in CloudServer, started once per test run on a free port with a temp copy of its data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using RPGSuiteCloud;
using StandInServers;
using UnityEngine;
using Xunit;

namespace RPGSuite.Tests
{
    /// <summary>One stand-in server for the whole run; Api reads RPGSUITE_CLOUD_URL once, so touch this before Api.</summary>
    public static class TestCloud
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode runs this factory once per process, on the
        /// first read of Server, so every test reuses one server and one data folder; the folder
        /// name carries a fresh GUID so separate runs get separate folders.
        /// </summary>
        static readonly Lazy<CloudServer> _server = new Lazy<CloudServer>(() =>
        {
            var data = Path.Combine(Path.GetTempPath(), "rpgsuite-cloud-" + Guid.NewGuid().ToString("N"));
            var source = CloudServer.DefaultDataFolder();
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var rel = Path.GetRelativePath(source, file);
                // The source's top-level assets folder is left out, so the stored user assets on
                // this server are only those the run's tests write or upload.
                if (rel.StartsWith("assets" + Path.DirectorySeparatorChar)) continue;
                // File.Copy creates no missing folders, so each file's parent folder is made
                // first; CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(data, rel)));
                File.Copy(file, Path.Combine(data, rel));
            }
            // Port 0 lets the system pick a free port, and server.Url is what the rest of the run
            // uses to reach it.
            var server = CloudServer.Start(0, data);
            // The variable has to be set before Api first reads it, which is why the test
            // constructor reads Server before it chooses a provider.
            Environment.SetEnvironmentVariable("RPGSUITE_CLOUD_URL", server.Url);
            // At process exit the server is disposed and then the folder is removed; an
            // IOException from the delete is swallowed so the exit goes on.
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                server.Dispose();
                try { Directory.Delete(data, true); } catch (IOException) { }
            };
            return server;
        });

        public static CloudServer Server => _server.Value;
        /// <summary>
        /// These must match the account in the copied data folder: the login tests compare the
        /// returned record with them, and the combat tests look for saved characters under
        /// assets/UserId.
        /// </summary>
        public const string User = "traveller", Password = "jumpspace", UserId = "1001";

        /// <summary>Starts a job and waits (with a timeout) for the value its callback reports, on whatever thread;
        /// with frames, the stand-in player's frame loop runs meanwhile.</summary>
        public static T Await<T>(Action<Action<T>> start, int seconds = 30, bool frames = false)
        {
            // RunContinuationsAsynchronously stops TrySetResult from running continuations on the
            // callback's thread; this thread blocks in the wait below instead.
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            // TrySetResult keeps only the first value when a job reports more than once.
            start(v => tcs.TrySetResult(v));
            var until = DateTime.UtcNow.AddSeconds(seconds);
            // Each pass waits 2 ms with frames, so the frame loop ticks often, or 100 ms without;
            // the loop ends when the task completes or the deadline passes, so the default 30 s
            // with no frames is about 300 waits.
            while (!tcs.Task.Wait(frames ? 2 : 100) && DateTime.UtcNow < until)
                if (frames) HeadlessPlayer.Frame();
            // A job that never reports fails here with a message instead of blocking forever on
            // Result.
            Assert.True(tcs.Task.IsCompleted, "callback not called within " + seconds + " s");
            return tcs.Task.Result;
        }
    }

    [CollectionDefinition("Cloud", DisableParallelization = true)]
    public class CloudCollection { }

    [Collection("Cloud")]
    public class CloudJobTests
    {
        public CloudJobTests()
        {
            // Reading Server forces the Lazy, so the server is running and RPGSUITE_CLOUD_URL is
            // set before this test touches Api.
            _ = TestCloud.Server;
            // The provider is chosen through a static call on Api, so each test sets RestSharp
            // again; the UnityWebRequest test also restores it in its finally block.
            Api.SetProvider(ApiProviderType.RestSharp);
        }

        static (bool ok, UserAccessRecord record, WordPressApi api) Login(string password = TestCloud.Password)
        {
            var api = new WordPressApi(TestCloud.User, password);
            // The job's two callback arguments are packed into one tuple, because Await's callback
            // takes a single value.
            var (ok, record) = TestCloud.Await<(bool, UserAccessRecord)>(done => api.Login((o, r) => done((o, r))));
            return (ok, record, api);
        }

        static WordPressApi LoggedIn()
        {
            var (ok, _, api) = Login();
            Assert.True(ok);
            return api;
        }

        /// <summary>
        /// A null list from the job stays null instead of throwing in ToList.
        /// </summary>
        static List<S3AssetMetadata> List(Api api, bool urls) =>
            TestCloud.Await<IEnumerable<S3AssetMetadata>>(done => api.ListUserAssets(urls, done))?.ToList();

        /// <summary>
        /// This helper and the next two keep only the result, dropping the Guid that the job
        /// reports back.
        /// </summary>
        static bool Upload(Api api, Guid id, byte[] bytes) =>
            TestCloud.Await<(Guid, bool)>(done => api.UploadUserAsset(id, bytes, (g, ok) => done((g, ok)))).Item2;

        static byte[] DownloadUserAsset(Api api, Guid id) =>
            TestCloud.Await<(Guid, byte[])>(done => api.DownloadUserAsset(id, (g, b) => done((g, b)))).Item2;

        static bool Delete(Api api, Guid id) =>
            TestCloud.Await<(Guid, bool)>(done => api.DeleteUserAsset(id, (g, ok) => done((g, ok)))).Item2;

        [Fact]
        public void Login_GoodPassword_GivesRecordAndToken()
        {
            var (ok, record, api) = Login();
            Assert.True(ok);
            Assert.Equal(TestCloud.UserId, record.UserRecord.ID);
            Assert.Equal(TestCloud.User, record.UserRecord.Username);
            Assert.Equal(3.0f, record.minimum_game_version_supported);
            // The token kept on the api object is the one from the login record.
            Assert.Equal(record.access_token, api.UserAccessToken.access_token);
        }

        [Fact]
        public void Login_WrongPassword_GivesFalseAndNull()
        {
            var (ok, record, api) = Login("wrong");
            Assert.False(ok);
            Assert.Null(record);
            // A failed login leaves the api without a token.
            Assert.Null(api.UserAccessToken);
        }

        /// <summary>The cloud API as its login sees a server that is down: nothing listens on the address.</summary>
        class UnreachableApi : Api
        {
            /// <summary>
            /// Only the address differs from a normal login; the call goes through the inherited
            /// _provider.
            /// </summary>
            public override void Login(Action<bool, UserAccessRecord> callback) =>
                _provider.Login(new Uri("http://127.0.0.1:1/apiv1/users"), null, callback);
        }

        [Fact]
        public void Login_ServerUnreachable_GivesFalseAndNull()
        {
            // The limit is 10 s instead of 30, because a refused connection is expected to report
            // quickly.
            var (ok, record) = TestCloud.Await<(bool, UserAccessRecord)>(done => new UnreachableApi().Login((o, r) => done((o, r))), 10);
            Assert.False(ok);
            Assert.Null(record);
        }

        [Fact]
        public void ListUserAssets_ShowsStoredAssets_WithUrlsOnlyWhenAsked()
        {
            var id = Guid.NewGuid();
            var bytes = Encoding.UTF8.GetBytes("{\"character\":\"listed\"}");
            // The asset is written straight into the server's folder as assets/<user id>/<guid>,
            // bypassing upload, so the listing is checked against a file the server never received
            // through its API.
            var dir = Path.Combine(TestCloud.Server.DataFolder, "assets", TestCloud.UserId);
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, id.ToString()), bytes);
            var api = LoggedIn();

            var plain = List(api, false).Single(a => a.AssetGuid == id);
            Assert.Equal(bytes.Length, plain.Size);
            // SHA1Hash gives lower-case hex, as CloudOfflineTests checks, so the listed SHA1 has
            // to be in the same form.
            Assert.Equal(bytes.SHA1Hash(), plain.SHA1);
            // Without URLs DownloadURL stays null; when URLs are asked for, it is a link on this
            // server.
            Assert.Null(plain.DownloadURL);
            Assert.StartsWith(TestCloud.Server.Url, List(api, true).Single(a => a.AssetGuid == id).DownloadURL);
        }

        [Fact]
        public void Upload_ThenList_ThenDownload()
        {
            var api = LoggedIn();
            var id = Guid.NewGuid();
            var bytes = Encoding.UTF8.GetBytes("{\"character\":\"uploaded\"}");
            Assert.True(Upload(api, id, bytes));

            var meta = List(api, true).Single(a => a.AssetGuid == id);
            Assert.Equal(bytes.SHA1Hash(), meta.SHA1);
            Assert.Equal(bytes, DownloadUserAsset(api, id));
            // The same bytes must come back both by asset id and by the listed URL.
            Assert.Equal(bytes, TestCloud.Await<byte[]>(done => api.Download(meta.DownloadURL, done)));
        }

        [Fact]
        public void Download_FailingUrl_GivesNullAfterRetries()
        {
            var api = LoggedIn();
            // A file URL with an unknown asset and a bad token, and then an unknown asset id, must
            // both end in null rather than an exception.
            Assert.Null(TestCloud.Await<byte[]>(done => api.Download(TestCloud.Server.Url + "/files/" + TestCloud.UserId + "/" + Guid.NewGuid() + "?token=none", done)));
            Assert.Null(DownloadUserAsset(api, Guid.NewGuid()));
        }

        [Fact]
        public void Delete_RemovesAsset_AndUnknownAssetFails()
        {
            var api = LoggedIn();
            var id = Guid.NewGuid();
            Assert.True(Upload(api, id, new byte[] { 1, 2, 3 }));
            Assert.True(Delete(api, id));
            Assert.DoesNotContain(List(api, false), a => a.AssetGuid == id);
            // Deleting the same asset a second time reports false.
            Assert.False(Delete(api, id));
        }

        [Fact]
        public void UnityWebRequestProvider_LogsInAndKeepsAssetsOnTheFrameLoop()
        {
            HeadlessPlayer.Reset();
            HeadlessPlayer.Quiet = true;
            // Jobs on this provider are waited on with frames: true, so the player's frame loop
            // runs while each job is pending, and the limit is raised to 60 s.
            Api.SetProvider(ApiProviderType.UnityWebRequest);
            try
            {
                T Run<T>(Action<Action<T>> start) => TestCloud.Await(start, 60, frames: true);
                var wrong = new WordPressApi(TestCloud.User, "wrong");
                Assert.False(Run<(bool, UserAccessRecord)>(done => wrong.Login((o, r) => done((o, r)))).Item1);

                var api = new WordPressApi(TestCloud.User, TestCloud.Password);
                Assert.True(Run<(bool, UserAccessRecord)>(done => api.Login((o, r) => done((o, r)))).Item1);
                var id = Guid.NewGuid();
                var bytes = Encoding.UTF8.GetBytes("{\"character\":\"on the frame loop\"}");
                Assert.True(Run<(Guid, bool)>(done => api.UploadUserAsset(id, bytes, (g, ok) => done((g, ok)))).Item2);
                Assert.Contains(Run<IEnumerable<S3AssetMetadata>>(done => api.ListUserAssets(true, done)), a => a.AssetGuid == id);
                Assert.Equal(bytes, Run<(Guid, byte[])>(done => api.DownloadUserAsset(id, (g, b) => done((g, b)))).Item2);
                Assert.True(Run<(Guid, bool)>(done => api.DeleteUserAsset(id, (g, ok) => done((g, ok)))).Item2);
                // The test user has no licensed assets on this server.
                Assert.Empty(Run<IEnumerable<S3AssetMetadata>>(done => api.ListLicensedAssets(true, done)));
            }
            finally
            {
                // These run in finally, so later tests get RestSharp and a fresh player even when
                // an assertion above fails.
                Api.SetProvider(ApiProviderType.RestSharp);
                HeadlessPlayer.Reset();
            }
        }
    }
}
