/*
 * Encrypts and decrypts strings with AES using one key and IV fixed for the process, turning UTF-8
 * text into Base64 ciphertext and back; DecryptSecret only reverses output made with this same key
 * and IV.
 */
using System.Security.Cryptography;
using System.Text;

namespace MiraDex.Core.Utils
{
    public class SecretManager
    {
        #region Static Private Variables

        /// <summary>
        /// Both arrays come from UTF-8 text; the AES Key and IV setters throw
        /// CryptographicException for lengths AES does not accept.
        /// </summary>
        private static readonly byte[] EncryptionKey = Encoding.UTF8.GetBytes("ENCRYPTION_KEY_PLACEHOLDER_32BYT");
        private static readonly byte[] InitializationVector = Encoding.UTF8.GetBytes("IV_PLACEHOLDER16");

        #endregion

        #region Public Static Methods

        public static string EncryptSecret(string secret)
        {
            using var aes = Aes.Create();

            aes.Key = EncryptionKey;
            aes.IV = InitializationVector;

            using var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
            var plainTextBytes = Encoding.UTF8.GetBytes(secret);
            // Aes.Create defaults to CBC with PKCS7 padding, so output is padded to whole 16-byte
            // blocks; with the IV fixed, equal inputs give equal outputs.
            var encryptedBytes = encryptor.TransformFinalBlock(plainTextBytes, 0, plainTextBytes.Length);

            return Convert.ToBase64String(encryptedBytes);
        }

        public static string DecryptSecret(string encryptedSecret)
        {
            using var aes = Aes.Create();

            aes.Key = EncryptionKey;
            aes.IV = InitializationVector;

            using var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
            var encryptedBytes = Convert.FromBase64String(encryptedSecret);
            // Non-Base64 input throws FormatException; ciphertext made with another key usually
            // fails the padding check and throws CryptographicException.
            var plainTextBytes = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);

            return Encoding.UTF8.GetString(plainTextBytes);
        }

        #endregion
    }
}
