/*
 * Runs the client's update check end to end against a CdnServer serving files from a folder under
 * the test root, on desktop, Android, iOS and editor platforms. A test may first plant an old
 * install in RunResource. It then starts a Driver and pumps frames until the Driver's isUpdated
 * flag is set or a ConfirmBox dialog appears. Results are read from the files left in RunResource,
 * the captured log, and the dialog's text and buttons; exits are seen through
 * Application.quitting.
 */
using System.IO;
using System.Linq;
using GameClient.Base;
using LuaFramework;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class UpdateCheckTests : EngineTest
    {
        private const string OLD_VER = "<config><apkVer>0.9.10</apkVer><pkgVer>0.9.10</pkgVer><externalVer>0</externalVer><loaderVer>0</loaderVer></config>";

        private readonly CdnServer _cdn;

        private readonly string _runResource;

        /// <summary>
        /// Set by OnQuit when the client calls Application.Quit.
        /// </summary>
        private bool _isQuit;

        public UpdateCheckTests()
        {
            _cdn = new CdnServer(root + "/cdn");
            _runResource = Application.persistentDataPath + "/RunResource/";
            Application.quitting += OnQuit;
        }

        private void OnQuit()
        {
            _isQuit = true;
        }

        public override void Dispose()
        {
            // Application.quitting is static, so the handler must come off here; otherwise later
            // tests would still reach this instance and flip its flag.
            Application.quitting -= OnQuit;
            _cdn.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Older versions in the data folder than the installed ones (though with more digits), beside
        /// a file of the old install.
        /// </summary>
        private void WriteOldInstall(string oldFile)
        {
            Directory.CreateDirectory(_runResource + "Config");
            File.WriteAllText(_runResource + "Config/local_ver.xml", OLD_VER);
            File.WriteAllText(_runResource + oldFile, "old");
        }

        /// <summary>
        /// The platform is set first, so the UpdateMgr and Driver see it from their creation. The
        /// new UpdateMgr replaces any left from an earlier start in the same test. On the new
        /// active object, the Driver gets Awake and OnEnable at once and Start on the next frame.
        /// </summary>
        private static Driver StartDriver(RuntimePlatform platform)
        {
            Application.platform = platform;
            UpdateMgr.instance = new UpdateMgr();
            return new GameObject("Driver").AddComponent<Driver>();
        }

        private static Transform WaitForDialog()
        {
            // Find matches only active objects, so this waits until the dialog is shown.
            RunUntil(() => GameObject.Find("ConfirmBox") != null);
            return GameObject.Find("ConfirmBox").transform.Find("Canvas/Container_ComfirmTipPanel");
        }

        private static string Message(Transform dialog)
        {
            return dialog.Find("Label_txtContent").GetComponent<Text>().text;
        }

        private static void Click(Transform dialog, string button)
        {
            // Calls the listeners directly, so their effect is complete when this returns, with no
            // frame run.
            dialog.Find(button).GetComponent<Button>().onClick.Invoke();
        }

        [Fact]
        public void DesktopCheckReachesTheCallbackAndWritesTheNewerInstalledVersions()
        {
            WriteOldInstall("pkg");

            var driver = StartDriver(RuntimePlatform.LinuxPlayer);
            RunUntil(() => driver.isUpdated);

            var localVer = File.ReadAllText(_runResource + "Config/local_ver.xml");
            Assert.Contains("<apkVer>1.0.1</apkVer><pkgVer>1.0.1</pkgVer><externalVer>1</externalVer>", localVer);
            // The old install's file is gone after the check.
            Assert.False(File.Exists(_runResource + "pkg"));
            Assert.Contains("[A-6] OnLoadServerLangText", Log);
            Assert.Contains("[A-8] CheckServerLoaderFile Loader not update", Log);
        }

        [Fact]
        public void FailedDownloadOrParseShowsTheDialogThatRetriesOrExits()
        {
            var common = File.ReadAllText(_cdn.Folder + "/common.xml");
            // Each press of Button_queding retries loading common.xml. The test repairs the file
            // in steps: first missing, then invalid XML, then the original text.
            File.Delete(_cdn.Folder + "/common.xml");
            var driver = StartDriver(RuntimePlatform.LinuxPlayer);

            var dialog = WaitForDialog();
            Assert.Equal("Failed to load common.xml", Message(dialog));
            File.WriteAllText(_cdn.Folder + "/common.xml", "not xml");
            Click(dialog, "Button_queding");
            dialog = WaitForDialog();
            Assert.Equal("Failed to parse common.xml", Message(dialog));
            File.WriteAllText(_cdn.Folder + "/common.xml", common);
            Click(dialog, "Button_queding");
            RunUntil(() => driver.isUpdated);
            Assert.False(_isQuit);

            // Removes the first Driver and its coroutines, so the second check starts from
            // scratch.
            Engine.Reset();
            File.Delete(_cdn.Folder + "/cfg.xml");
            StartDriver(RuntimePlatform.LinuxPlayer);
            dialog = WaitForDialog();
            Assert.Equal("Failed to load cfg", Message(dialog));
            // For a missing cfg.xml, the second button reads Exit, and clicking it quits.
            Assert.Equal("Exit", dialog.Find("Button_quxiao/label").GetComponent<Text>().text);
            Click(dialog, "Button_quxiao");
            Assert.True(_isQuit);
        }

        [Fact]
        public void AndroidCheckDownloadsVerifiesAndUnzipsTheLoader()
        {
            WriteOldInstall("game.apk");

            var driver = StartDriver(RuntimePlatform.Android);
            RunUntil(() => driver.isUpdated);

            Assert.Contains("[OnLoadLogoBgFromSDK] code=0", Log);
            Assert.Equal("2\n", File.ReadAllText(_runResource + "loader/version.txt"));
            Assert.Contains("<loaderVer>2</loaderVer>", File.ReadAllText(_runResource + "Config/local_ver.xml"));
            Assert.False(File.Exists(_runResource + "game.apk"));
            // The downloaded loader_ archive is not left in RunResource after unzipping.
            Assert.Empty(Directory.GetFiles(_runResource, "loader_*"));
        }

        [Fact]
        public void AndroidLoaderThatFailsItsCheckOrDoesNotUnzipShowsTheDialog()
        {
            var loader = Path.GetFileName(Directory.GetFiles(_cdn.Folder, "loader_*")[0]);
            // The new content no longer matches the MD5 carried in the file's name.
            File.WriteAllText(_cdn.Folder + "/" + loader, "changed");
            StartDriver(RuntimePlatform.Android);
            Assert.Equal(string.Format("Failed to verify {0}", loader), Message(WaitForDialog()));

            Engine.Reset();
            // The MD5 of "not a zip" is in the name, so it passes the check and fails to unzip.
            const string notZip = "loader_f2b55fcb7060df240790710e3d088798";
            File.WriteAllText(_cdn.Folder + "/" + notZip, "not a zip");
            var common = _cdn.Folder + "/common.xml";
            // Points common.xml at the new file in place of the original loader.
            File.WriteAllText(common, File.ReadAllText(common).Replace(loader, notZip));
            var driver = StartDriver(RuntimePlatform.Android);
            Assert.Equal("Failed to decompress " + notZip, Message(WaitForDialog()));
            Assert.False(driver.isUpdated);
        }

        [Fact]
        public void IosCheckStateShowsTheCloudPanelAndSkipsTheLoader()
        {
            var driver = StartDriver(RuntimePlatform.IPhonePlayer);
            RunUntil(() => driver.isUpdated);

            var cloud = ProgressBar.instance.tranCloudPanel;
            Assert.True(cloud.gameObject.activeInHierarchy);
            Assert.NotNull(cloud.GetComponent<CloudPanel>());
            Assert.Contains("isIosCheckState=True,cfgUrl=http://127.0.0.1:8000/cfg.xml", Log);
            // Split gives the log after the first occurrence of the marker; no loader check may
            // appear after it.
            Assert.DoesNotContain("CheckServerLoaderFile", Log.Split("[A-6] OnLoadServerLangText CheckServerLoaderFile Start")[1]);
        }

        [Fact]
        public void EditorReleaseModeTwoCallsBackWithoutUpdating()
        {
            var driver = StartDriver(RuntimePlatform.LinuxEditor);
            RunUntil(() => driver.isUpdated);

            Assert.Equal("2", AppConst.isReleaseMode);
            Assert.True(AppConst.IsEditor);
            Assert.True(AppConst.LuaBundleMode);
            Assert.False(AppConst.DebugMode);
            Assert.False(LuaConst.openZbsDebugger);
            // In editor release mode "2", the callback arrives without the [A-4] step ever being
            // logged.
            Assert.DoesNotContain("[A-4]", Log);
        }
    }
}
