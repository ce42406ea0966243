using System;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Utilities
{
    /// <summary>
    /// AES-256 in CBC mode with PKCS7 padding, using the constant key and IV. Equal inputs always
    /// give equal outputs.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class EncryptionUtility
    {
        //Validation parameter for AES 256 algorithm
        private const string AesIV256 = @"IV_PLACEHOLDER16";
        /// <summary>
        /// The UTF-8 byte lengths must be exactly 32 for the key and 16 for the IV. Otherwise
        /// setting them throws, and the method returns its input unchanged.
        /// </summary>
        private const string AesKey256 = @"KEY_PLACEHOLDER_32_BYTES_LONG_XX";

        /// <summary>
        /// Encrpyt function to encrpyt the given text
        /// </summary>
        /// <param name="text">A string value needed to be encrpyted using AES 256 bit algorithm</param>
        /// <returns>Returns a string value in base64 format encrpyted using AES 256 bit algorithm</returns>
        public static string Encrypt(string text)
        {
            // Null and empty strings are passed through unchanged.
            if (string.IsNullOrEmpty(text))
                return text;

            try
            {
                AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
                aes.BlockSize = 128;
                aes.KeySize = 256;
                aes.IV = Encoding.UTF8.GetBytes(AesIV256);
                aes.Key = Encoding.UTF8.GetBytes(AesKey256);
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                // Encoding.Unicode is UTF-16, and Decrypt must decode with the same encoding.
                var asciiEncoding = Encoding.Unicode.GetBytes(text);

                using (var transform = aes.CreateEncryptor())
                {
                    return Convert.ToBase64String(transform.TransformFinalBlock(asciiEncoding, 0, asciiEncoding.Length));
                }

            }
            catch (Exception ex)
            {
                // Any failure returns the input as given rather than throwing.
                ConsoleManager.WriteLine($"{ex}");
                return text;
            }
        }

        /// <summary>
        /// Function to decrpyt text
        /// </summary>
        /// <param name="text">A string value encrpyted using AES 256 algorithm for deccrpytion</param>
        /// <returns>Returns a string value decrpyted using AES 256 algorithm</returns>
        public static string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            try
            {
                AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
                aes.BlockSize = 128;
                aes.KeySize = 256;
                aes.IV = Encoding.UTF8.GetBytes(AesIV256);
                aes.Key = Encoding.UTF8.GetBytes(AesKey256);
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                // Invalid base64 or bad padding throws here and ends in the catch, which returns
                // the input unchanged.
                var encryptedBytes = Convert.FromBase64String(text);

                using (var transform = aes.CreateDecryptor())
                {
                    byte[] result = transform.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
                    return Encoding.Unicode.GetString(result);
                }

            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                return text;
            }

        }
    }
}
