/*
 * Encrypts and decrypts strings with a Rijndael cipher. Its 32-byte key and 16-byte IV come from
 * PasswordDeriveBytes over a fixed key string and a fixed salt, so text produced by Encrypt can be
 * reversed by Decrypt. Text is handled as UTF-16 bytes and carried as Base64.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MISSyncCore
{
    public class Encryption
    {
        /// <summary>
        /// Both methods use this same value, so changing it stops earlier ciphertext from
        /// decrypting.
        /// </summary>
        private const string exKey = "ENCRYPTION_KEY_PLACEHOLDER";
        /// <summary>
        /// Encrypts a string using 256 bit AES symmetric encryption.
        /// </summary>
        /// <param name="clearText"></param>
        /// <returns></returns>
        public static string Encrypt(string clearText)
        {
            byte[] clearTextData = Encoding.Unicode.GetBytes(clearText);
            
            PasswordDeriveBytes pd = new PasswordDeriveBytes(exKey,
                Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));

            MemoryStream ms = new MemoryStream();
            
            Rijndael alg = Rijndael.Create();
            // The key is read before the IV from the same derivation stream. Decrypt reads the
            // same sizes in the same order; swapping either would give different bytes and break
            // decryption.
            alg.Key = pd.GetBytes(32);
            alg.IV = pd.GetBytes(16);
            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            
            cs.Write(clearTextData, 0, clearTextData.Length);
            // Closing flushes the final padded block into the memory stream, so reading ms before
            // this would lose the last block.
            cs.Close();
            return Convert.ToBase64String(ms.ToArray());
        }
        /// <summary>
        /// Decrypts a string using 256 bit AES symmetric encryption
        /// </summary>
        /// <param name="cipherText"></param>
        /// <returns></returns>
        public static string Decrypt(string cipherText)
        {
            // Null or empty input returns an empty string before reaching FromBase64String.
            if (cipherText == null || cipherText.Length == 0)
            {
                return "";
            }
            byte[] cipherTextData = Convert.FromBase64String(cipherText);

            PasswordDeriveBytes pd = new PasswordDeriveBytes(exKey,
                Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));

            MemoryStream ms = new MemoryStream();

            Rijndael alg = Rijndael.Create();
            alg.Key = pd.GetBytes(32);
            alg.IV = pd.GetBytes(16);
            
            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherTextData, 0, cipherTextData.Length);
            cs.Close();
            byte[] decryptedData = ms.ToArray();            
            return Encoding.Unicode.GetString(decryptedData);
        }
    }
}
