/*
 * Turns strings into Base64 ciphertext and back with RijndaelManaged, using its default mode and
 * padding and the same static Key and IV in both directions. MSF.Parse relies on Decrypt to read
 * package text.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Driver
{
    public static class RijndealHelper
    {
        /// <summary>
        /// A 32-byte array gives a 256-bit key, and the 16-byte IV matches the default 128-bit
        /// block.
        /// </summary>
        private static readonly byte[] Key = new byte[32];

        private static readonly byte[] IV = new byte[16];

        public static string Encrypt(string data)
        {
            byte[] results;
            // 创建AES对象
            using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
            {
                rijndaelManaged.Key = Key;
                rijndaelManaged.IV = IV;

                ICryptoTransform encryptor = rijndaelManaged.CreateEncryptor(rijndaelManaged.Key, rijndaelManaged.IV);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                        {
                            // StreamWriter encodes the text as UTF-8 by default before it passes
                            // through the encryptor.
                            streamWriter.Write(data);
                        }

                        // Read only after the writer is disposed, because disposing it closes the
                        // CryptoStream, which writes the final padded block. ToArray still works
                        // on the closed MemoryStream.
                        results = memoryStream.ToArray();
                    }
                }
            }

            return Convert.ToBase64String(results);
        }

        public static string Decrypt(string data)
        {
            string plaintext = null;

            using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
            {
                rijndaelManaged.Key = Key;
                rijndaelManaged.IV = IV;

                ICryptoTransform decryptor = rijndaelManaged.CreateDecryptor(rijndaelManaged.Key, rijndaelManaged.IV);
                // Input that is not Base64 throws FormatException here. Ciphertext that does not
                // decrypt with this key or padding throws CryptographicException while it is read.
                using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(data)))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader streamReader = new StreamReader(cryptoStream))
                        {
                            // Reads the whole plaintext, decoded as UTF-8 by default, which
                            // matches Encrypt.
                            plaintext = streamReader.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }
    }
}
