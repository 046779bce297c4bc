/*
 * Extension helpers for gzip compression, SHA-1 hex digests of byte arrays, files and streams, and
 * TripleDES encryption of cloud assets. The crypto path needs InitializeCrypto first, which stores
 * four Base64 strings. Key and Vector are derived from them on every access by decrypting the
 * second pair under the first pair. Those two values then drive EncryptCloudAsset and
 * DecryptCloudAsset, all through one shared static TripleDES provider.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RPGSuiteCloud.Compression;

namespace RPGSuiteCloud {

	public static class ExtensionMethods {

		#region ByteArrayExtensions

		public static byte[] Compress(this byte[] uncompressedBytes)
		{
			using (var memoryStream = new MemoryStream()) {
				// The GZipStream must be disposed before ToArray so its final block and trailer
				// reach the memory stream; reading earlier would give truncated output.
				using (var stream = new GZipStream(memoryStream, CompressionMode.Compress, false)) {
					stream.Write(uncompressedBytes, 0, uncompressedBytes.Length);
				}
				return memoryStream.ToArray();
			}
		}

		public static byte[] Decompress(this byte[] compressedBytes)
		{
			var outputBytes = new List<byte>();
			using (var memoryStream = new MemoryStream(compressedBytes)) {
				using (var dstream = new GZipStream(memoryStream, CompressionMode.Decompress, false)) {
					var thisByte = 0;
					// Reads one byte at a time until ReadByte returns -1 at end of stream, so the
					// output size need not be known in advance.
					do {
						thisByte = dstream.ReadByte();
						if (thisByte >= 0)
							outputBytes.Add((byte) thisByte);
					} while (thisByte >= 0);
				}
				return outputBytes.ToArray();
			}
		}

		public static string SHA1Hash(this byte[] bytes)
		{
			using (var SHA1Hasher = new SHA1Managed()) {
				var stringBuilder = new StringBuilder();
				foreach (var b in SHA1Hasher.ComputeHash(bytes)) {
					// Each of the 20 digest bytes becomes two lowercase hex digits, giving a
					// 40-character string; a byte of 10 is written as 0a.
					stringBuilder.Append(b.ToString("x2"));
				}
				return stringBuilder.ToString().ToLowerInvariant();
			}
		}

		#endregion

		#region FileExtensions

		public static string SHA1Hash(this string fileName)
		{
			using (var SHA1Hasher = new SHA1Managed()) {
				var stringBuilder = new StringBuilder();
				// Opens the file read-only with shared read, so other readers are not blocked; a
				// missing file throws FileNotFoundException.
				using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read)) {
					foreach (var b in SHA1Hasher.ComputeHash(stream)) {
						stringBuilder.Append(b.ToString("x2"));
					}
				}
				return stringBuilder.ToString().ToLowerInvariant();
			}
		}

		#endregion

		#region StreamExtensions

		public static string SHA1Hash(this Stream stream)
		{
			using (var SHA1Hasher = new SHA1Managed()) {
				var stringBuilder = new StringBuilder();
				// Rewinds to the start so the whole stream is hashed whatever its current
				// position; this requires a seekable stream.
				stream.Seek(0, SeekOrigin.Begin);
				foreach (var b in SHA1Hasher.ComputeHash(stream)) {
					stringBuilder.Append(b.ToString("x2"));
				}
				return stringBuilder.ToString().ToLowerInvariant();
			}
		}

		#endregion

		#region CloudAssetEncryption

		private static readonly TripleDESCryptoServiceProvider _tripleDES = new TripleDESCryptoServiceProvider();

		private static string _k1;
		private static string _v1;
		private static string _k2;
		private static string _v2;

		private static bool _cryptoInitialized;

		public static void InitializeCrypto(string k1, string v1, string k2, string v2)
		{
			// A second call throws, so the four values are fixed for the life of the process.
			if (_cryptoInitialized)
				throw new ApplicationException("Already initialized");
			_cryptoInitialized = true;
			_k1 = k1;
			_v1 = v1;
			_k2 = k2;
			_v2 = v2;
		}

		private static byte[] Key {
			get {
				// Before InitializeCrypto runs, _k2 is null and Convert.FromBase64String throws
				// ArgumentNullException.
				var cipherBytes = Convert.FromBase64String(_k2);
                using (MemoryStream ms = new MemoryStream())
				{
					using (ICryptoTransform cryptoTransform = _tripleDES.CreateDecryptor(Convert.FromBase64String(_k1), Convert.FromBase64String(_v1)))
					{
						using (CryptoStream cryptoStream = new CryptoStream(ms, cryptoTransform, CryptoStreamMode.Write))
						{
							cryptoStream.Write(cipherBytes, 0, cipherBytes.Length);
						}
						return ms.ToArray();
					}
				}
			}
		}

		private static byte[] Vector {
			get { 
				var cipherBytesv = Convert.FromBase64String(_v2);
                using (MemoryStream ms = new MemoryStream())
				{
					using (ICryptoTransform cryptoTransform = _tripleDES.CreateDecryptor(Convert.FromBase64String(_k1), Convert.FromBase64String(_v1)))
					{
						using (CryptoStream cryptoStream = new CryptoStream(ms, cryptoTransform, CryptoStreamMode.Write))
						{
							cryptoStream.Write(cipherBytesv, 0, cipherBytesv.Length);
						}
						return ms.ToArray();
					}
				}
			}
		}

		public static byte[] DecryptCloudAsset(this byte[] bytes)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (ICryptoTransform cryptoTransform = _tripleDES.CreateDecryptor(Key, Vector))
				{
					using (CryptoStream cryptoStream = new CryptoStream(ms, cryptoTransform, CryptoStreamMode.Write))
					{
						// Disposing the CryptoStream flushes the final padded block, which is why
						// ToArray is read only after the inner using ends.
						cryptoStream.Write(bytes, 0, bytes.Length);
					}
					return ms.ToArray();
				}
			}
		}

		public static byte[] EncryptCloudAsset(this byte[] bytes)
		{
            using (MemoryStream ms = new MemoryStream())
			{
				using (ICryptoTransform cryptoTransform = _tripleDES.CreateEncryptor(Key, Vector))
				{
					using (CryptoStream cryptoStream = new CryptoStream(ms, cryptoTransform, CryptoStreamMode.Write))
					{
						cryptoStream.Write(bytes, 0, bytes.Length);
					}
					return ms.ToArray();
				}
			}
		}

		#endregion

	}

}
