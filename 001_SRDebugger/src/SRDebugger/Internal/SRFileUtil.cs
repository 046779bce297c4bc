/*
 * File helpers: a recursive directory delete that retries once, and a formatter that turns a byte
 * count into a short string with a binary unit suffix.
 */
using System.IO;
using System.Threading;

namespace SRDebugger.Internal
{
    public static class SRFileUtil
    {
        public static void DeleteDirectory(string path)
        {
            try
            {
                Directory.Delete(path, true);
            }
            catch (IOException)
            {
                // Sleep(0) gives up the rest of the time slice before the single retry; an
                // IOException on the retry passes to the caller.
                Thread.Sleep(0);
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// Returns a string containing the number of bytes in a human readable format, e.g. 65kb
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static string GetBytesReadable(long i)
        {
            string sign = (i < 0 ? "-" : "");
            i = (i < 0 ? -i : i);
            double readable = i;
            string suffix;
            // Each tier shifts off ten bits fewer than its unit needs, and the final division by
            // 1024 supplies the rest with a fraction: 1536 becomes "1.5 KB" and 3,145,728 becomes
            // "3 MB".
            if (i >= 0x1000000000000000) // Exabyte
            {
                suffix = "EB";
                readable = (i >> 50);
            }
            else if (i >= 0x4000000000000) // Petabyte
            {
                suffix = "PB";
                readable = (i >> 40);
            }
            else if (i >= 0x10000000000) // Terabyte
            {
                suffix = "TB";
                readable = (i >> 30);
            }
            else if (i >= 0x40000000) // Gigabyte
            {
                suffix = "GB";
                readable = (i >> 20);
            }
            else if (i >= 0x100000) // Megabyte
            {
                suffix = "MB";
                readable = (i >> 10);
            }
            else if (i >= 0x400) // Kilobyte
            {
                suffix = "KB";
                readable = i;
            }
            else
            {
                // Below 1024 the count prints whole, such as "500 B".
                return i.ToString(sign + "0 B"); // Byte
            }
            readable = (readable/1024);

            return sign + readable.ToString("0.### ") + suffix;
        }
    }
}
