using System.IO.Compression;
using UnityEngine;

namespace GameLoader.FileSystem
{
    public class FileAccessMgr
    {
        /// <summary>
        /// Where the downloaded resources live; ends with /.
        /// </summary>
        public static string runResourcePath
        {
            get { return Application.persistentDataPath + "/RunResource/"; }
        }

        /// <summary>
        /// Unzips the archive into outPath, or into runResourcePath when outPath is null.
        /// </summary>
        public static void DecompressFile(string filePath, string outPath)
        {
            ZipFile.ExtractToDirectory(filePath, outPath ?? runResourcePath, true);
        }
    }
}
