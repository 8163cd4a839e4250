/*
 * Gzip-compresses a string's UTF-8 bytes into an array and reverses it, both directions copying
 * through the same 4096-byte buffer loop.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace BetterLists
{
    public static class Compression
    {
        private static void CopyTo(Stream src, Stream dest)
        {
            byte[] bytes = new byte[4096];

            int cnt;

            // Stops when Read returns 0 at the end of the source; each pass writes only the cnt
            // bytes actually read.
            while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0)
            {
                dest.Write(bytes, 0, cnt);
            }
        }
        public static byte[] Zip(string str)
        {
            using (var msi = new MemoryStream(Encoding.UTF8.GetBytes(str)))
            using (var mso = new MemoryStream())
            {
                using (var gs = new GZipStream(mso, CompressionMode.Compress))
                {
                    CopyTo(msi, gs);
                }

                // Read only after the GZipStream's using ends, because disposing it writes the
                // remaining compressed data and the gzip trailer into mso.
                return mso.ToArray();
            }
        }

        public static string Unzip(byte[] bytes)
        {
            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream())
            {
                using (var gs = new GZipStream(msi, CompressionMode.Decompress))
                {
                    CopyTo(gs, mso);
                }

                return Encoding.UTF8.GetString(mso.ToArray());
            }
        }
    }
}
