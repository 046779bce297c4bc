using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using RPGSuiteCloud;
using Xunit;

namespace RPGSuite.Tests
{
    public class CloudOfflineTests
    {
        static readonly byte[] Sample = Encoding.UTF8.GetBytes("Jump-2 to Regina, 1105-042. " + new string('x', 500));

        [Fact]
        public void CompressThenDecompressGivesTheBytesBack()
        {
            var packed = Sample.Compress();
            Assert.True(packed.Length < Sample.Length);
            Assert.Equal(Sample, packed.Decompress());
        }

        [Fact]
        public void Sha1HashIsTheSameForBytesStreamAndFile()
        {
            var expected = Convert.ToHexString(SHA1.HashData(Sample)).ToLowerInvariant();
            Assert.Equal(expected, Sample.SHA1Hash());
            using (var stream = new MemoryStream(Sample))
            {
                stream.Position = 7;
                Assert.Equal(expected, stream.SHA1Hash());
            }
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, Sample);
            Assert.Equal(expected, file.SHA1Hash());
            File.Delete(file);
        }

        [Fact]
        public void CloudAssetEncryptionRoundTripsWithTheKeysGivenOnce()
        {
            using var des = TripleDES.Create();
            var outerKey = des.Key;
            var outerIv = des.IV;
            byte[] Wrap(byte[] secret) => des.CreateEncryptor(outerKey, outerIv).TransformFinalBlock(secret, 0, secret.Length);
            var innerKey = TripleDES.Create().Key;
            var innerIv = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };

            ExtensionMethods.InitializeCrypto(Convert.ToBase64String(outerKey), Convert.ToBase64String(outerIv),
                Convert.ToBase64String(Wrap(innerKey)), Convert.ToBase64String(Wrap(innerIv)));

            var sealedBytes = Sample.EncryptCloudAsset();
            Assert.Equal(des.CreateEncryptor(innerKey, innerIv).TransformFinalBlock(Sample, 0, Sample.Length), sealedBytes);
            Assert.Equal(Sample, sealedBytes.DecryptCloudAsset());
            Assert.Throws<ApplicationException>(() => ExtensionMethods.InitializeCrypto("a", "b", "c", "d"));
        }

        [Fact]
        public void AssetMetadataIsReadFromTheServersJson()
        {
            var id = Guid.NewGuid();
            var json = "{\"assetGuid\":\"" + id + "\",\"lastModified\":\"2021-12-14T22:35:46Z\",\"size\":512,"
                       + "\"downloadUrl\":\"http://127.0.0.1/files/1\",\"sha1\":\"abc\"}";
            var meta = JsonConvert.DeserializeObject<S3AssetMetadata>(json);
            Assert.Equal(id, meta.AssetGuid);
            Assert.Equal(512, meta.Size);
            Assert.Equal("http://127.0.0.1/files/1", meta.DownloadURL);
            Assert.Equal("abc", meta.SHA1);
            Assert.Equal(new DateTime(2021, 12, 14, 22, 35, 46, DateTimeKind.Utc), meta.LastModified.ToUniversalTime());
            Assert.Null(meta.ErrorMessage);
        }
    }
}
