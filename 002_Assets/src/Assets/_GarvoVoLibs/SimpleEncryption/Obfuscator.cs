/*
 * Offers two reversible string transforms: a per-character Caesar shift over the full UTF-16
 * range, and a pair of string extension methods that DES-encrypt to Base64 and back. Crypt and
 * Decrypt share one fixed key and IV, so only text produced by Crypt decodes with Decrypt.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Assets._GarvoVoLibs.SimpleEncryption
{
    public static class Obfuscator
    {
        public static string Caesar(string source, int shift)
        {
            var max = Convert.ToInt32(char.MaxValue);
            var min = Convert.ToInt32(char.MinValue);

            var buffer = source.ToCharArray();

            for (var i = 0; i < buffer.Length; i++)
            {
                var shifted = Convert.ToInt32(buffer[i]) + shift;

                // Only one wrap is applied: char 65535 shifted by 1 gives 65536, and subtracting
                // 65535 gives 1. If the value is still outside 0..65535 after that, Convert.ToChar
                // throws.
                if (shifted > max)
                {
                    shifted -= max;
                }
                else if (shifted < min)
                {
                    shifted += max;
                }

                buffer[i] = Convert.ToChar(shifted);
            }

            return new string(buffer);
        }

        private static byte[] key = { 1, 2, 3, 4, 5, 6, 7, 8 };
        private static byte[] iv = { 1, 2, 3, 4, 5, 6, 7, 8 };

        public static String Crypt(this String text)
        {
            SymmetricAlgorithm algorithm = DES.Create();
            ICryptoTransform transform = algorithm.CreateEncryptor(key, iv);
            // Text becomes UTF-16 little-endian bytes. DES.Create defaults to CBC with PKCS7
            // padding, so the output is padded to a multiple of 8 bytes before Base64 encoding.
            byte[] inputbuffer = Encoding.Unicode.GetBytes(text);
            byte[] outputBuffer = transform.TransformFinalBlock(inputbuffer, 0, inputbuffer.Length);
            return Convert.ToBase64String(outputBuffer);
        }

        public static String Decrypt(this String text)
        {
            SymmetricAlgorithm algorithm = DES.Create();
            ICryptoTransform transform = algorithm.CreateDecryptor(key, iv);
            byte[] inputbuffer = Convert.FromBase64String(text);
            byte[] outputBuffer = transform.TransformFinalBlock(inputbuffer, 0, inputbuffer.Length);
            return Encoding.Unicode.GetString(outputBuffer);
        }
    }
}
