// Replacement for the Lua framework's settings (not served): the fields the client reads and
// writes.
namespace LuaFramework
{
    public class AppConst
    {
        public static bool IsEditor = false;
        public static bool DebugMode = false;
        public static bool LuaByteMode = false;
        public static bool LuaBundleMode = true;
        public static string isReleaseMode;
        public static string editorLuaOutputDir;
        public static string luaCodePath;
    }
}

namespace LuaInterface
{
    public class LuaConst
    {
        public static bool openZbsDebugger = false;
    }
}
