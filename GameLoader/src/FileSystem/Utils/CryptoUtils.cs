/*
 * Streams a file's bytes through MD5 and returns the hash as 32 lower-case hex characters, closing
 * the file even when reading throws.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace GameLoader.FileSystem.Utils
{
    public class CryptoUtils
    {
        /// <summary>
        /// The file's MD5 in lower-case hex.
        /// </summary>
        public static string BuildFileMd5(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return Convert.ToHexString(MD5.Create().ComputeHash(stream)).ToLower();
            }
        }
    }
}
