using System.IO;

namespace GameLoader.FileSystem.Utils
{
    public class FileUtils
    {
        /// <summary>
        /// Writes the text, making the folder first where it is missing.
        /// </summary>
        public static void WriterFile(string path, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }
    }
}
