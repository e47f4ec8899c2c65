/*
 * Encrypts and decrypts byte arrays with AES under one key and IV fixed for the whole process, and
 * hashes strings to MD5 hex. One static provider holds the key material, and each encrypt or
 * decrypt call builds a fresh transform from it. Output of EncryptString therefore only decrypts
 * through DecryptBytes under the same key and IV.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace eDummy.Common
{
    /// <summary>
    /// AesHelper to Encrypt/Decrypt
    /// </summary>
    public static class AesHelper
    {
        private static byte[] KEY = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private static byte[] IV = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private static AesCryptoServiceProvider aesCSP = new AesCryptoServiceProvider();

        /// <summary>
        /// Runs once before the class is first used, so every transform created later carries this
        /// Key and IV.
        /// </summary>
        static AesHelper()
        {
            aesCSP.Key = KEY;
            aesCSP.IV = IV;
        }

        /// <summary>
        /// Encrypt string in Aes
        /// </summary>
        /// <param name="inBlock"></param>
        /// <returns></returns>
        public static byte[] EncryptString(byte[] inBlock)
        {
            // A new encryptor per call keeps calls independent. With the default CBC mode and
            // PKCS7 padding, output is rounded up to the next 16-byte block, so 20 input bytes
            // give 32, and 16 bytes also give 32.
            return aesCSP.CreateEncryptor().TransformFinalBlock(inBlock, 0, inBlock.Length);
        }

        public static byte[] DecryptBytes(byte[] inBytes)
        {
            return aesCSP.CreateDecryptor().TransformFinalBlock(inBytes, 0, inBytes.Length);
        }

        /// <summary>
        /// Hashing string
        /// </summary>
        /// <param name="clearText"></param>
        /// <returns></returns>
        public static string MD5(string clearText)
        {
            using MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // Hashes the bytes of the system default encoding and returns 32 uppercase hex
            // characters, because the dashes BitConverter inserts are removed.
            return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.Default.GetBytes(clearText))).Replace("-", "");
        }
    }
}
