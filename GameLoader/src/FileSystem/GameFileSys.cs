using System.IO;

namespace GameLoader.FileSystem
{
    /// <summary>
    /// The pkg file that holds the game's resources.
    /// </summary>
    public class GameFileSys
    {
        public static GameFileSys Instance = new GameFileSys();

        public string fullFileName { get; internal set; }

        /// <summary>
        /// Deletes the pkg's backup index, left by an update that did not finish.
        /// </summary>
        public void CleanBackUpIndex()
        {
            var backUpIndex = fullFileName + ".bak";
            if (File.Exists(backUpIndex))
            {
                File.Delete(backUpIndex);
            }
        }
    }
}
