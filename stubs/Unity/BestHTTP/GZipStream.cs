// Stand-in for BestHTTP's zlib GZipStream helper: CompressString gzips the UTF-8 text with System.IO.Compression.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace BestHTTP.Decompression.Zlib
{
    public static class GZipStream
    {
        public static byte[] CompressString(string text)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new System.IO.Compression.GZipStream(output, CompressionLevel.Optimal))
                {
                    // Null compresses as empty here; BestHTTP's zlib version throws
                    // ArgumentNullException.
                    var bytes = Encoding.UTF8.GetBytes(text ?? "");
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return output.ToArray();
            }
        }
    }
}
