using Newtonsoft.Json;

namespace ZenleRix
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using UnityEngine;

    /// <summary>
    /// Encrypted store of values. A value goes to the container given when it is set: Prefs keeps
    /// it encrypted in PlayerPrefs, File and FileEncrypted write it to its own file under the data
    /// folder (FileEncrypted encrypted). Reads find the value in whichever container holds the key.
    /// The index of file values and their write times is kept in PlayerPrefs and written by Save
    /// and SaveFileTimestamps.
    /// </summary>
    public static class GalmetecPrefs
    {
        private const string prefsKeyPrefix = "GP_";
        private const string fileIndexKey = "GP__FileIndex";
        private const string folderName = "GalmetecPrefs";
        private const string passphrase = "GalmetecPrefs";

        private class FileEntry
        {
            public ContainerType container;
            public long writeTimeTicks;
        }

        private static Dictionary<string, FileEntry> fileIndex;
        private static byte[] cipherKey;

        #region Values

        public static string GetString(string key, string defaultValue = "")
        {
            byte[] bytes = Read(key);
            return bytes != null ? Encoding.UTF8.GetString(bytes) : defaultValue;
        }

        public static void SetString(string key, string value, ContainerType container = ContainerType.Prefs)
        {
            Write(key, Encoding.UTF8.GetBytes(value ?? string.Empty), container);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            byte[] bytes = Read(key);
            int value;
            if (bytes != null && int.TryParse(Encoding.UTF8.GetString(bytes), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public static void SetInt(string key, int value, ContainerType container = ContainerType.Prefs)
        {
            Write(key, Encoding.UTF8.GetBytes(value.ToString(CultureInfo.InvariantCulture)), container);
        }

        /// <summary>
        /// Null when the key holds nothing.
        /// </summary>
        public static byte[] GetBytes(string key)
        {
            return Read(key);
        }

        public static void SetBytes(string key, byte[] value, ContainerType container = ContainerType.Prefs)
        {
            Write(key, value ?? new byte[0], container);
        }

        /// <summary>
        /// With checkFileOnDisk a value kept in a file counts only if its file is still there.
        /// </summary>
        public static bool HasKey(string key, bool checkFileOnDisk = false)
        {
            FileEntry entry;
            if (FileIndex.TryGetValue(key, out entry))
            {
                return !checkFileOnDisk || File.Exists(GetFilePath(key));
            }

            return PlayerPrefs.HasKey(prefsKeyPrefix + key);
        }

        public static void DeleteKey(string key)
        {
            if (FileIndex.Remove(key))
            {
                string path = GetFilePath(key);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }

            PlayerPrefs.DeleteKey(prefsKeyPrefix + key);
        }

        public static void Save()
        {
            SaveFileTimestamps();
        }

        /// <summary>
        /// Writes the index of file values with their write times, then saves PlayerPrefs.
        /// </summary>
        public static void SaveFileTimestamps()
        {
            PlayerPrefs.SetString(fileIndexKey, JsonConvert.SerializeObject(FileIndex));
            PlayerPrefs.Save();
        }

        #endregion

        #region Encryption

        /// <summary>
        /// Base64 of encrypted bytes (as Encrypt makes them) back to plain text.
        /// </summary>
        public static string DecryptStringFromString(string encrypted)
        {
            return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(encrypted)));
        }

        /// <summary>
        /// AES in CBC mode; the random initialization vector goes in front of the result.
        /// </summary>
        private static byte[] Encrypt(byte[] data)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = CipherKey;
                aes.GenerateIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                    byte[] result = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                    return result;
                }
            }
        }

        private static byte[] Decrypt(byte[] data)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = CipherKey;
                byte[] iv = new byte[aes.BlockSize / 8];
                Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                }
            }
        }

        private static byte[] CipherKey
        {
            get
            {
                if (cipherKey == null)
                {
                    using (SHA256 sha = SHA256.Create())
                    {
                        byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(passphrase));
                        cipherKey = new byte[16];
                        Buffer.BlockCopy(hash, 0, cipherKey, 0, cipherKey.Length);
                    }
                }
                return cipherKey;
            }
        }

        #endregion

        #region Storage

        private static Dictionary<string, FileEntry> FileIndex
        {
            get
            {
                if (fileIndex == null)
                {
                    string json = PlayerPrefs.GetString(fileIndexKey, string.Empty);
                    fileIndex = string.IsNullOrEmpty(json)
                        ? null
                        : JsonConvert.DeserializeObject<Dictionary<string, FileEntry>>(json);
                    if (fileIndex == null)
                    {
                        fileIndex = new Dictionary<string, FileEntry>();
                    }
                }
                return fileIndex;
            }
        }

        private static byte[] Read(string key)
        {
            FileEntry entry;
            if (FileIndex.TryGetValue(key, out entry))
            {
                string path = GetFilePath(key);
                if (!File.Exists(path))
                {
                    return null;
                }

                byte[] bytes = File.ReadAllBytes(path);
                return entry.container == ContainerType.FileEncrypted ? Decrypt(bytes) : bytes;
            }

            if (!PlayerPrefs.HasKey(prefsKeyPrefix + key))
            {
                return null;
            }

            return Decrypt(Convert.FromBase64String(PlayerPrefs.GetString(prefsKeyPrefix + key)));
        }

        /// <summary>
        /// A key lives in one container only: writing it to another one removes the old copy.
        /// </summary>
        private static void Write(string key, byte[] bytes, ContainerType container)
        {
            if (container == ContainerType.Prefs)
            {
                if (FileIndex.ContainsKey(key))
                {
                    DeleteKey(key);
                }

                PlayerPrefs.SetString(prefsKeyPrefix + key, Convert.ToBase64String(Encrypt(bytes)));
                return;
            }

            PlayerPrefs.DeleteKey(prefsKeyPrefix + key);

            string path = GetFilePath(key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, container == ContainerType.FileEncrypted ? Encrypt(bytes) : bytes);

            FileIndex[key] = new FileEntry { container = container, writeTimeTicks = DateTime.UtcNow.Ticks };
        }

        /// <summary>
        /// The file name is the key with every character a file name cannot hold replaced by '_'.
        /// </summary>
        private static string GetFilePath(string key)
        {
            StringBuilder name = new StringBuilder(key.Length);
            char[] invalid = Path.GetInvalidFileNameChars();
            foreach (char c in key)
            {
                name.Append(Array.IndexOf(invalid, c) >= 0 ? '_' : c);
            }

            return Path.Combine(Path.Combine(Application.persistentDataPath, folderName), name.ToString());
        }

        #endregion
    }
}
