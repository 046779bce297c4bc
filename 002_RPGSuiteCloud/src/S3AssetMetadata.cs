/*
 * Holds metadata for one stored asset. Json.NET builds it through the JsonConstructor, matching
 * JSON keys to parameter names, while the two-argument constructor sets only the GUID and SHA-1.
 * ErrorMessage alone stays settable after construction.
 */
using System;
using Newtonsoft.Json;

namespace RPGSuiteCloud {
	public class S3AssetMetadata {

		[JsonConstructor]
		public S3AssetMetadata(Guid assetGuid, DateTime lastModified, long size, string downloadUrl, string sha1) : this(assetGuid, sha1)
		{
			LastModified 	= lastModified;
			Size 			= size;
			DownloadURL 	= downloadUrl;
		}

		public S3AssetMetadata(Guid id, string sha1)
		{
			AssetGuid = id;
			SHA1 = sha1;
		}

		public override string ToString()
		{
			return string.Format("Id: {0}, LastModified: {1}, Size: {2}", AssetGuid, LastModified, Size);
		}

		public Guid AssetGuid { get; private set; }
		public DateTime LastModified { get; private set; }
		public long Size { get; private set; }
		public string DownloadURL { get; private set; }
		public string SHA1 { get; private set; }
		public string ErrorMessage { get; set; }
	}
}
