/*
 * Strings and bools kept in PlayerPrefs under their own keys, each value AES-encrypted with a key
 * derived from a passphrase held here and stored as Base64 of a random IV followed by the
 * ciphertext. An absent string reads as string.Empty and an absent bool as false;
 * bools are stored as the encrypted strings "1" and "0".
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace SecPlayerPrefs
{
    public static class SecurePlayerPrefs
    {
        private const string Passphrase = "SecPlayerPrefs: values kept from casual reading";

        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static string GetString(string key)
        {
            string stored = PlayerPrefs.GetString(key);
            if (stored == string.Empty) return string.Empty;
            byte[] data = Convert.FromBase64String(stored);
            using (Aes aes = CreateAes())
            {
                byte[] iv = new byte[16];
                Array.Copy(data, iv, 16);
                return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, data.Length - 16), iv));
            }
        }

        public static void SetString(string key, string value)
        {
            using (Aes aes = CreateAes())
            {
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), aes.IV);
                byte[] data = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(data, 0);
                cipher.CopyTo(data, aes.IV.Length);
                PlayerPrefs.SetString(key, Convert.ToBase64String(data));
            }
        }

        public static bool GetBool(string key)
        {
            return GetString(key) == "1";
        }

        public static void SetBool(string key, bool value)
        {
            SetString(key, value ? "1" : "0");
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Aes.Create gives a fresh random IV each time; the key is the SHA256 of the passphrase.
        /// </summary>
        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(Passphrase));
            return aes;
        }
    }
}
