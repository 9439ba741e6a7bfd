using System;
using System.IO;

namespace GameLoader.FileSystem
{
    public class PkgFileMgr
    {
        public static PkgFileMgr instance = new PkgFileMgr();

        /// <summary>
        /// Sets up the pkg file's place in RunResource, then calls back.
        /// </summary>
        public void LoadPkgFile(Action callback, string resPrefix)
        {
            Directory.CreateDirectory(FileAccessMgr.runResourcePath);
            GameFileSys.Instance.fullFileName = FileAccessMgr.runResourcePath + "pkg";
            callback();
        }
    }
}
