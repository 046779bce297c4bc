using System.IO;

namespace RPGSuiteCloud.Compression
{
	/// <summary>
	/// GZip over a stream, in this library's CompressionMode; the work is System.IO.Compression's.
	/// </summary>
	public class GZipStream : System.IO.Compression.GZipStream
	{
		public GZipStream(Stream stream, CompressionMode mode, bool leaveOpen)
			: base(stream, mode == CompressionMode.Compress ? System.IO.Compression.CompressionMode.Compress : System.IO.Compression.CompressionMode.Decompress, leaveOpen)
		{
		}
	}
}
