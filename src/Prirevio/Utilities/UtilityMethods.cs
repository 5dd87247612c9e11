using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Prirevio.Utilities
{
    /// <summary>
    /// GZip and Base64 helpers; each returns an empty result instead of throwing on bad input.
    /// </summary>
    public static class UtilityMethods
    {
        public static byte[] CompressString(string text)
        {
            try
            {
                using (MemoryStream output = new MemoryStream())
                {
                    // The gzip stream is disposed before ToArray so its final bytes are written to
                    // output.
                    using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(text);
                        gzip.Write(bytes, 0, bytes.Length);
                    }
                    return output.ToArray();
                }
            }
            catch (Exception)
            {
                // Null text throws in GetBytes and ends here.
                return new byte[0];
            }
        }

        public static string Decompress(byte[] bytes)
        {
            try
            {
                using (GZipStream gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
                using (StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
                {
                    // Invalid gzip data or null bytes give an empty string, the same result as
                    // decompressing empty text.
                    return reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string EncodeBase64(byte[] bytes)
        {
            try
            {
                // Null bytes throw and give an empty string.
                return Convert.ToBase64String(bytes);
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static byte[] DecodeBase64(string text)
        {
            try
            {
                // Malformed or null text gives an empty array, the same result as valid empty
                // input.
                return Convert.FromBase64String(text);
            }
            catch (Exception)
            {
                return new byte[0];
            }
        }
    }
}
