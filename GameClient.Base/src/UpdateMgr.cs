/*
 * Runs the client's startup update as a chain of callbacks on one shared instance. Check reads the
 * bundled language lines and the local config, sets the Lua and editor mode flags and the remote
 * cfg URL, and on iOS first resolves that URL over HTTP. It then reconciles the bundled and
 * on-disk version files and loads the pkg index. After that it fetches, in order, the server cfg,
 * the common file, the server language text and, on mobile when newer, a loader archive, and a
 * failed download offers retry or exit through ConfirmBox. Fields such as cfgUrl, apkVer,
 * curLoadFailUrl and langList carry state between steps, and the final callback runs through
 * CallbackHandler.
 */
using System;
using System.IO;
using UnityEngine;
using GameLoader;
using GameClient.Base.Utils;
using GameLoader.FileSystem;
using GameLoader.FileSystem.Utils;
using GameClient.PlatformSdk;
using LuaInterface;
using LuaFramework;
using LitJson;

namespace GameClient.Base
{
    /// <summary>
    /// 更新
    /// </summary>
    public class UpdateMgr
    {
		/// <summary>
		/// StreamingAssets目录名称
		/// </summary>
		private const string suffix_streamingassets = "StreamingAssets";
		/// <summary>
		/// 文件保存目录 结尾必须有/
		/// </summary>
		private const string suffix_config_folder = "/RunResource/Config/";
		/// <summary>
		/// 本实例单例
		/// </summary>
        public static UpdateMgr instance = new UpdateMgr();

		/// <summary>
		/// 耗时检测2
		/// </summary>
		int beginTime = 0;
		/// <summary>
		/// 总耗时检测
		/// </summary>
		private int totalBeginTime = 0;

		/// <summary>
		/// 本地自增游戏加载器版本号
		/// </summary>
		private int localLoaderVer;
		/// <summary>
		/// 服务器自增游戏加载器版本号
		/// </summary>
		private string serverLoaderVer;
		/// <summary>
		/// 服务器上自增游戏加载器地址
		/// </summary>
		private string loaderUrl;
		/// <summary>
		/// ios配置文件的地址,该文件读取失效后的默认地址
		/// </summary>
		private string iosCheckUrl;
		/// <summary>
		/// 游戏默认语言配置
		/// </summary>
        private string lang;
		/// <summary>
		/// 本次加载远程配置文件的URL
		/// </summary>
		private string cfgUrl;
		/// <summary>
		///IPA 游戏版本号
		/// </summary>
		private string apkVer;    
		/// <summary>
		/// 更新之后的回调
		/// </summary>
        private Action callback;

		/// <summary>
		/// 本地版本号文件路径
		/// </summary>
		private string localVerPath;
		/// <summary>
		/// 本次加载失败的地址
		/// </summary>
		private string curLoadFailUrl;

		/// <summary>
		/// APK是否更新了
		/// </summary>
		private bool isApkUpdate = false;

		/// <summary>
		/// 服务器上cfg文件的XML对象
		/// </summary>
		private XMLNode serverCfgXML;

		/// <summary>
		/// 是否使用sdk
		/// </summary>
		internal bool isUsePlatformSdk = false;
		/// <summary>
		/// 当前语言列表
		/// </summary>
		internal string[] langList;
		/// <summary>
		/// 配置文件保存目录全路径名
		/// </summary>
		internal string configSavePath;
		/// <summary>
		/// 本地配置文件内容
		/// </summary>
		internal string localCfgFileStr;
		/// <summary>
		/// 本次IOS平台的全局配置文件
		/// </summary>
		internal string lcoalGlobalFileStr;
		/// <summary>
		/// 服务器cfg文件内容
		/// </summary>
		internal string serverCfgFileStr;
		/// <summary>
		/// 服务器common文件内容
		/// </summary>
		internal string serverCommonFileStr;
		/// <summary>
		/// 资源前缀
		/// </summary>
		internal string resPrefix;
		/// <summary>
		/// 云前缀
		/// </summary>
		internal string cloundPrefix;
		/// <summary>
		/// 当前IOS是否为审核状态
		/// </summary>
		internal bool isIosCheckState = false;
		/// <summary>
		/// 外部储存器的版本号对象
		/// </summary>
		internal XMLNode sdcardLocalVerXML;

		/// <summary>
		/// 是否回调过
		/// </summary>
		bool isCallback = false;
	    /// <summary>
	    /// 全局配置是否使用本地
	    /// </summary>
	    private bool isLocalCfgFile = false;

		/// <summary>
		/// 检测版本
		/// </summary>
		/// <param name="callback">回调</param>
        public void Check(Action callback)
        {
			// Only exceptions raised while this method itself runs are logged here; steps that
			// resume from SDK, HTTP or dialog callbacks after Check returns are not covered by
			// this block.
			try
			{
			// beginTime is reset before each timed stage and logged as that stage's cost, while
			// totalBeginTime stays fixed so CallbackHandler can log the cost of the whole run.
			beginTime = Environment.TickCount;
			totalBeginTime = beginTime;
			this.callback = callback;

			// Must run first: langList supplies the tip and dialog texts, such as index 13 for
			// progress tips, used by every step until the server language text replaces it.
			LoadLocalLangText();
            // Both UI singletons are created here, and every later step uses ProgressBar.instance
            // and ConfirmBox.instance without creating them.
            ConfirmBox.instance = new ConfirmBox();
            ProgressBar.instance = new ProgressBar();
            ProgressBar.instance.UpdateProgressType(2);
            ProgressBar.instance.UpdateTip(string.Empty);

			// configSavePath must be set before LoadLocalCfgFile, which first looks for an on-disk
			// config file under it.
			SetConfigSavePath();                            
			LoadLocalCfgFile();
			}catch(Exception e)
			{
				GameLog.instance.Except(e);
			}
        }
		/// <summary>
		/// 从SDK中加载图片
		/// </summary>
	    private void LoadLogoBgFromSDK()
	    {
			// On mobile, Check2 does not run here; the flow continues only when
			// OnLoadLogoBgFromSDK is called. Desktop and editor go straight to Check2.
			if (Application.isMobilePlatform)
			{
				string logopath = Application.persistentDataPath + "/RunResource";
				string value = "{\"logoPath\":\"" + logopath + "\"}";
				GameLog.instance.Info(string.Format("[LoadLogoBgFromSDK] code={0},jsonString={1}", 64, value));
				// SDK code 5 is sent with the Driver object and InitCallback names before code 64
				// carries the JSON with logoPath set to persistentDataPath + "/RunResource".
				PlatformSdkMgr.instance.InvokeSDK2(5, "{\"gameObjectName\":\"Driver\",\"callbackName\":\"InitCallback\"}");
			    PlatformSdkMgr.instance.InvokeSDK2(64, value);
			}
			else {
				Check2();
			}
	    }

		/// <summary>
		/// 从SDK中加载图片后回调
		/// </summary>
		internal void OnLoadLogoBgFromSDK(string code)
		{
			// Only code 10053 is logged as a successful copy, but the flow reaches Check2 whatever
			// the code is.
			GameLog.instance.Info(string.Format("[OnLoadLogoBgFromSDK] code={0},result={1}",code
			                                    ,code == "10053"?"拷贝文件成功":"拷贝文件失败"));
           // isCallback lets only the first call per instance continue, so a repeated reply cannot
           // start version and pkg loading twice.
           if (!isCallback)
			{
				isCallback = true;
				Check2();
			}
		}

		private void Check2()
	    {
            // On Android the progress content stays hidden until OnLoadServerCfgFile or
            // OnInitSDKCallback shows it and loads its background; other platforms load the
            // background now.
            if (Application.platform == RuntimePlatform.Android)
            {
                ProgressBar.instance.VisableContent(false);
            }
            else if (ProgressBar.instance != null)
            {
                ProgressBar.instance.LoadProgressBarBg();
            }
			GameLog.instance.Info(string.Format("ConfirmBox and ProgressBar instance cost={0}ms", Environment.TickCount - beginTime));
			// AppConst.IsEditor is true only when the editor config sets releaseMode to "2". In
			// that case the pkg loader receives the final callback directly, and the version file,
			// server config, common file, language and loader steps are all skipped.
			if (AppConst.IsEditor) 
			{
				PkgFileMgr.instance.LoadPkgFile(callback, resPrefix);
			}else {
				// isIosCheckState comes from the iOS lookup in OnLoadedIosCfgUrl. In that state
				// the cloud panel is shown, and CheckServerLoaderFile later skips the loader
				// download.
				if (isIosCheckState)
				{
					LoadCloudPanel();
				}
				beginTime = Environment.TickCount;
				// The version file is reconciled before the pkg load because it may delete the old
				// pkg file and Resources folder, and it sets apkVer and isApkUpdate for later
				// steps. LoadLocalGlobalFile sets resPrefix on iOS before resPrefix is passed to
				// LoadPkgFile.
				LoadLocalVerFile();
				LoadLocalGlobalFile();
				ProgressBar.instance.UpdateTip(langList[13]);
			    PkgFileMgr.instance.LoadPkgFile(OnLoadedPkg, resPrefix);
				GameLog.instance.Info(string.Format("LoadLocalVerFile and LoadLocalLangText cost={0}ms", Environment.TickCount - beginTime));
			}
	    }
		/// <summary>
		/// 加载完pkg文件之后
		/// </summary>
		private void OnLoadedPkg()
		{
			GameLog.instance.Info("[A-3] Load pkg [OK]");
			GameLog.instance.Info("fullFileName=" + GameFileSys.Instance.fullFileName);
			GameLog.instance.Info("runResourcePath=" + FileAccessMgr.runResourcePath);
			ProgressBar.instance.UpdateProgress(0.05f);
			GameFileSys.Instance.CleanBackUpIndex();

			// random is true, so a CDN request gets a timestamp query. A retry after a failure
			// goes through OnConfirmLoadServerCfgFile with random false.
			LoadServerCfgFile(cfgUrl, true);
		}

		/// <summary>
		/// -----------------------------以下开始读取xml文件--------------------------------------
		/// 设置配置文件保存地址
		/// </summary>
		private void SetConfigSavePath()
		{
			// Standalone Windows builds keep config beside the data folder, so
			// <Game>_Data/StreamingAssets becomes <Game>_Data/RunResource/Config/.
			if(Application.platform == RuntimePlatform.WindowsPlayer)
			{
				this.configSavePath = Application.streamingAssetsPath.Replace("/StreamingAssets", string.Empty) + suffix_config_folder;
			}
			else 
			{
				//如果是编辑器运行
				if(Application.isEditor)
				{
				    // Traced with C:/Work/Proj/Client/Assets/StreamingAssets: the replace leaves
				    // C:/Work/Proj/Client, suffix_config becomes "/Client" and suffix_project
				    // "/Proj". The result is persistentDataPath +
				    // "/Proj//Client/RunResource/Config/", so different project folders get
				    // different config paths.
				    string filePath = Application.streamingAssetsPath.Replace("/Assets/StreamingAssets",string.Empty);
					int index = filePath.LastIndexOf("/");
					string suffix_config = filePath.Substring(index);
					filePath = filePath.Substring(0, index);
					index = filePath.LastIndexOf("/");
					string suffix_project = "Default";
					// If no '/' is left before the project folder, suffix_project keeps "Default".
					if(index > -1)
					{
						suffix_project = filePath.Substring(index);
					}
					this.configSavePath = Application.persistentDataPath + suffix_project +"/"+ suffix_config + suffix_config_folder;
				}
				else 
				{
				    this.configSavePath = Application.persistentDataPath + suffix_config_folder;
				}

			}
			GameLog.instance.Info(string.Format("[A-1] SetConfigSavePath={0} [OK]", configSavePath));
		}
		/// <summary>
		/// 加载版本文件
		/// </summary>
		private void LoadLocalVerFile()
		{
            // Two copies are compared below: the bundled one (SDK-supplied text, else the
            // Resources asset local_ver), called cache, and the writable file at localVerPath,
            // called sdcard.
            localVerPath = this.configSavePath + "local_ver.xml";
		
			string localVerFileText = null;
		    string fileStr = null;
		    if (PlatformSdkMgr.instance != null) fileStr = PlatformSdkMgr.instance.GetFileContent("local_ver.xml");
		    if (!string.IsNullOrEmpty(fileStr))
		    {
		        localVerFileText = fileStr;
                GameLog.instance.Info("Load local_ver From SDK}");
		    }
		    else
		    {
		        var local_ver_res = Resources.Load("local_ver", typeof (TextAsset));
		        localVerFileText = local_ver_res.ToString();
		        Resources.UnloadAsset(local_ver_res);
                GameLog.instance.Info(string.Format("Load From Resouces ={0}", fileStr));
            }
			//如果是Windows平台
			if(Application.platform == RuntimePlatform.WindowsPlayer)
			{
				// The Windows path is rebuilt with the same expression as SetConfigSavePath's
				// Windows branch, so it equals configSavePath + "local_ver.xml".
				this.localVerPath = Application.streamingAssetsPath.Replace("/StreamingAssets",string.Empty)
					+suffix_config_folder+"local_ver.xml";
			}
			// On the first run the bundled text seeds the writable copy, so both parse to equal
			// versions and neither update branch below fires.
			if(!File.Exists(localVerPath))
			{
				FileUtils.WriterFile(localVerPath, localVerFileText);
			}
			this.sdcardLocalVerXML = XMLLoader.Parse(File.ReadAllText(this.localVerPath));
			var cacheLocalVerXML = XMLLoader.Parse(localVerFileText);
			//检测词加载器
			var sdcardlocalLoaderVerXML = sdcardLocalVerXML.GetNode("config>0>loaderVer>0");
			//取出最小包版本号
			var cacheMinPackVerXML = cacheLocalVerXML.GetNode("config>0>minPackVer>0");
			// minPackVer is optional in both copies and becomes an empty string when absent.
			// pkgVer, apkVer and externalVer are read without null checks and must exist in both
			// copies.
			var sdcardMinPackVerXML = sdcardLocalVerXML.GetNode("config>0>minPackVer>0");
			//拿到外部包版本号
			var cacheExternalVerXML = cacheLocalVerXML.GetNode("config>0>externalVer>0");
			var sdcardExternalVerXML = sdcardLocalVerXML.GetNode("config>0>externalVer>0");
			string cachePkgVer = (string)cacheLocalVerXML.GetNode("config>0>pkgVer>0")["_text"];
			string cacheApkVer = (string)cacheLocalVerXML.GetNode("config>0>apkVer>0")["_text"];
			string sdcardPkgVer = (string)sdcardLocalVerXML.GetNode("config>0>pkgVer>0")["_text"];
			string sdcardApkVer = (string)sdcardLocalVerXML.GetNode("config>0>apkVer>0")["_text"];
			//词加载器是否存在
			string sdcardLocalLoaderVer = sdcardlocalLoaderVerXML == null?"0":(string)sdcardlocalLoaderVerXML["_text"];
			string cacheMinPackVer = cacheMinPackVerXML == null?string.Empty:(string)cacheMinPackVerXML["_text"];
			string sdcardMinPackVer=sdcardMinPackVerXML == null? string.Empty:(string)sdcardMinPackVerXML["_text"];
			//安装包外部载荷版本号
			string cacheExternalVer = (string)cacheExternalVerXML["_text"];
			//外部储存器的版本号
			string sdcardExternalVer = (string)sdcardExternalVerXML["_text"];
			GameLog.instance.Info(string.Format("installPackApkVer ={0}", cacheApkVer));
			GameLog.instance.Info(string.Format("installPackPkgVer ={0}", cachePkgVer));
			GameLog.instance.Info(string.Format("sdcardApkVer      ={0}", sdcardApkVer));
			GameLog.instance.Info(string.Format("sdcardPkgVer      ={0}", sdcardPkgVer));
			GameLog.instance.Info(string.Format("sdcardLoaderVer   ={0}", sdcardLocalLoaderVer));
			GameLog.instance.Info(string.Format("installExternalVer={0}", cacheExternalVer));
			GameLog.instance.Info(string.Format("sdcardExternalVer ={0}", sdcardExternalVer));
			GameLog.instance.Info(string.Format("installMinPackVer ={0}", cacheMinPackVer));
			GameLog.instance.Info(string.Format("sdcardMinPackVer  ={0}", sdcardMinPackVer));
			// System.Version compares each part as a number, so "1.2.10" is greater than "1.2.9".
			// Each string needs at least two dot-separated numbers, or the constructor throws.
			Version _cachePkgVer = new Version(cachePkgVer);
			Version _cacheApkVer = new Version(cacheApkVer);
			Version _sdcardPkgVer= new Version(sdcardPkgVer);
			Version _sdcardApkVer= new Version(sdcardApkVer);
			// The dots are stripped and the rest is read as one integer, so "1.0.5" becomes 105.
			// This is compared later with the server loaderVer, which is parsed as a plain
			// integer.
			localLoaderVer= int.Parse(sdcardLocalLoaderVer.Replace(".",string.Empty));
			// apkVer starts as the writable copy's value and later selects the v<apkVer> node in
			// ParseServerCommonFile.
			apkVer = sdcardApkVer;

		    bool isWriteLocalVerFile = false;

		    // A newer bundled pkgVer, for example 1.3.0 against 1.2.7 on disk, deletes the
		    // downloaded pkg file and Resources folder under persistentDataPath. It also raises
		    // the writable pkgVer, so files from the older base are not kept.
		    if (_cachePkgVer > _sdcardPkgVer)
		    {
		        var pkgPath = Application.persistentDataPath + "/RunResource/pkg";
		        var resourcesPath = Application.persistentDataPath + "/RunResource/Resources";
		        if(File.Exists(pkgPath)){
		            File.Delete(pkgPath);
		        }
		        if (Directory.Exists(resourcesPath))
		        {
		            Directory.Delete(resourcesPath, true);
		        }

		        GameLog.instance.Info(string.Format("Delete pkg path={0}", pkgPath));
		        GameLog.instance.Info(string.Format("Delete Resources path={0}", resourcesPath));
		        //设置SD写入的版本
		        sdcardLocalVerXML.GetNode("config>0>pkgVer>0")["_text"] = cachePkgVer;
		        isWriteLocalVerFile = true;
		    }

		    // A newer bundled apkVer marks an app update. apkVer switches to the bundled value,
		    // and externalVer and minPackVer are copied only where both copies have the node.
		    // isApkUpdate then lets ParseServerCommonFile delete the leftover apk on Android.
		    if (_cacheApkVer > _sdcardApkVer)
		    {
		        //设置当前apkVer
		        apkVer = cacheApkVer;
		        sdcardLocalVerXML.GetNode("config>0>apkVer>0")["_text"] = cacheApkVer;
		        if (cacheExternalVerXML != null && sdcardExternalVerXML != null)
		        {
		            sdcardExternalVerXML["_text"] = cacheExternalVer;
		        }
		        if (cacheMinPackVerXML != null && sdcardMinPackVerXML != null)
		        {
		            sdcardMinPackVerXML["_text"] = cacheMinPackVer;
		        }
		        isApkUpdate = true;
		        isWriteLocalVerFile = true;
		    }

		    // The writable copy is rewritten at most once, after both checks, by deleting the file
		    // and writing the whole XML.
		    if (isWriteLocalVerFile)
		    {
                if (File.Exists(localVerPath)) File.Delete(this.localVerPath);
		        FileUtils.WriterFile(localVerPath, sdcardLocalVerXML.GetXml());
		        GameLog.instance.Info(string.Format("[A-2] local_ver={0} write[OK]", localVerPath));
		    }
		    GameLog.instance.Info(string.Format("[A-2] LoadLocalVerFile [OK]"));
		}

		/// <summary>
		/// 加载本地配置文件
		/// </summary>
		public void LoadLocalCfgFile()
	    {
	        // Reset on each call, so SetCfgUrl applies the SDK file name only when the config came
	        // from Resources and not from an on-disk file.
	        isLocalCfgFile = false;
            var cfgName = "local_cfg";
			// The platform picks the name local_cfg_android, local_cfg_ios or local_cfg. It is
			// tried first as configSavePath + name + ".xml", then as a Resources asset.
			if(Application.platform == RuntimePlatform.Android)
			{
				cfgName = "local_cfg_android";
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				cfgName =  "local_cfg_ios";
			}
            var local_cfg_path = configSavePath + cfgName + ".xml";
            if (File.Exists(local_cfg_path))
            {
                if (GameLog.instance != null) GameLog.instance.Info(string.Format("LoadLocalCfgFile={0} Local[Start]", local_cfg_path));
                localCfgFileStr = File.ReadAllText(local_cfg_path);
			    isLocalCfgFile = true;
            }
            else
            {
                if (GameLog.instance != null) GameLog.instance.Info(string.Format("LoadLocalCfgFile={0} Resouces[Start]", cfgName));
                var local_cfg_res = Resources.Load(cfgName, typeof(TextAsset));
                localCfgFileStr = local_cfg_res.ToString();
                Resources.UnloadAsset(local_cfg_res);
            }
            
			var localCfgXML = XMLLoader.Parse(localCfgFileStr);
			//开发环境下启动单机模式
        	if(!Application.isEditor)
	        {
	            // Outside the editor these modes are fixed, whatever the config says.
	            AppConst.IsEditor = false;
				AppConst.DebugMode = false;
				AppConst.LuaByteMode = false;
				AppConst.LuaBundleMode = true;
				LuaConst.openZbsDebugger = false;
	        }
	        else
	        {
				// In the editor the mode node must exist, because its attributes are read without
				// a null check. Its releaseMode attribute chooses the Lua setup below.
				var modeXML = localCfgXML.GetNode("config>0>mode>0");
				var editorSettingXML = localCfgXML.GetNode("config>0>editorSetting>0");
				AppConst.isReleaseMode = (string)modeXML["@releaseMode"];
				AppConst.editorLuaOutputDir = (string)modeXML["@editorOutputDir"];
				//编辑器下，单机模式 uniym 加载
				if (editorSettingXML != null)
				{
					AppConst.luaCodePath = (string)editorSettingXML["@resPath"];
					// Example with resPath "Game/": releaseMode "-1" gives dataPath +
					// "/Game/Resources/lua", and any other value gives dataPath + "/Game/Lua". A
					// non-empty luaCodePath attribute on mode then overrides either.
					AppConst.luaCodePath = (AppConst.isReleaseMode == "-1")?Application.dataPath + "/" + AppConst.luaCodePath + "Resources/lua":Application.dataPath + "/" + AppConst.luaCodePath + "Lua"; 
				}
				//设置Lua加载路径
				var luaCodePath = (string)modeXML["@luaCodePath"];
				if (!string.IsNullOrEmpty(luaCodePath)){
					AppConst.luaCodePath = luaCodePath;
				}
				if (AppConst.isReleaseMode == null)
				{
					AppConst.isReleaseMode = "0";
				}
				// Traces: "1" turns bundle mode on and editor and debug off. "2" turns editor and
				// bundle on and debug off. "0", "-1" or a missing attribute turns bundle and
				// editor off and debug on, together with the ZBS debugger flag.
				AppConst.LuaBundleMode = AppConst.isReleaseMode == "1";
				AppConst.IsEditor = (AppConst.isReleaseMode == "2");
	            if (AppConst.IsEditor)
	            {
					AppConst.LuaBundleMode =  AppConst.IsEditor;
	            }
				AppConst.DebugMode = !AppConst.LuaBundleMode;
				LuaConst.openZbsDebugger = AppConst.DebugMode;
				AppConst.LuaByteMode = false;
				if(GameLog.instance != null) GameLog.instance.Info(string.Format("[开发环境下] isReleaseMode={0}",AppConst.isReleaseMode));
	        }
	        // Both nodes are optional; a missing cfg node leaves cfgUrl empty and a missing lang
	        // node leaves lang empty.
	        var cfgXML = localCfgXML.GetNode("config>0>cfg>0");
	        var langXML = localCfgXML.GetNode("config>0>lang>0");
	        cfgUrl = cfgXML == null? string.Empty:(string)cfgXML["@url"];
	        lang = langXML == null ? string.Empty : (string) langXML["_text"];
			localCfgXML.Clear();

	        // iOS must first resolve the cfg URL over HTTP and continues in OnLoadedIosCfgUrl.
	        // Other platforms adjust the URL locally and move on to the logo step.
	        if (Application.platform == RuntimePlatform.IPhonePlayer)
	        {                
	            GetIOSCfgUrl(true);
	        }
	        else
	        {
	            SetCfgUrl();
                LoadLogoBgFromSDK();
	        }
		}
		private void GetIOSCfgUrl(bool result)
        {
            // Serves as both the first call (true) and the ConfirmBox result. true rebuilds the
            // URL from the current cfgUrl and requests it again, and false exits through the SDK.
            if (result)
            {
                // SDK code 1 must return JSON with a string field "value", which is appended to
                // cfgUrl as ?ver=.
                var strVer = PlatformSdkMgr.instance.InvokeSDK2(1, null);
            	var jsonObj = LitJson.JsonMapper.ToObject(strVer);
            	strVer = (string)jsonObj["value"];
                curLoadFailUrl = cfgUrl + "?ver=" + strVer;
                GameLog.instance.Info("[GetIOSCfgUrl()] IOS cfgUrl=" + curLoadFailUrl);
                HttpUtils.LoadWwwText(curLoadFailUrl, OnLoadedIosCfgUrl);
            }
            else
            {
                PlatformSdkMgr.instance.Exit();
            }
        }
        private void OnLoadedIosCfgUrl(string url, string jsonText)
        {
            GameLog.instance.Info("[OnLoadedIosCfgUrl()] IOS Get cfgUrl url=" + url + " jsonText=" + jsonText + " [Finished]");
            if (!string.IsNullOrEmpty(jsonText))
            {
                // All backslashes are removed before parsing, so an escaped slash such as \/ in
                // the reply becomes a plain /.
                jsonText = jsonText.Replace("\\", string.Empty);
                JsonData jsonData = LitJson.JsonMapper.ToObject(jsonText);
                    if (jsonData != null)
                    {                    
                        // status "1" turns on iOS check state. domain replaces cfgUrl completely,
                        // and SetCfgUrl may then swap its file name for the SDK-specific one.
                        isIosCheckState =  ((string) jsonData["status"]) == "1";
                        cfgUrl = (string)jsonData["domain"];
                        GameLog.instance.Info("[OnLoadedIosCfgUrl()] isIosCheckState=" + isIosCheckState + ",cfgUrl=" + cfgUrl);
                        SetCfgUrl();
                        LoadLogoBgFromSDK();
                        return;
                    }
                }
                    // An empty reply, or one that parses to null, falls through to the retry
                    // dialog, whose result goes back to GetIOSCfgUrl.
                    ConfirmBox.instance.Show(string.Format(langList[6], Path.GetFileName(url)), GetIOSCfgUrl, langList[4],
                                             langList[1], true);            
        }
		/// <summary>
		/// 加载一张云朵漂浮在天空的图片
		/// </summary>
		private void LoadCloudPanel()
		{
			// Does nothing when the progress bar has no cloud panel transform; otherwise it adds a
			// CloudPanel component and shows the panel.
			var parentPanel = ProgressBar.instance.tranCloudPanel;
			if (parentPanel != null)
			{
				CloudPanel panel = parentPanel.gameObject.AddComponent<CloudPanel>();
				parentPanel.gameObject.SetActive(true);
				panel.LoadImageBg();
			}
		}
		/// <summary>
		/// 设置cfgUrl
		/// </summary>
		private void SetCfgUrl()
		{
			if (!isLocalCfgFile && PlatformSdkMgr.instance != null)
			{
				string sdkId = PlatformSdkMgr.instance.GetSDKID();
				if(GameLog.instance != null) GameLog.instance.Info("[A-3] sdkId=" + sdkId);
				if (!string.IsNullOrEmpty(sdkId))
				{
					cfgUrl = cfgUrl.Substring(0, cfgUrl.LastIndexOf("/") + 1);
					cfgUrl  = cfgUrl+ "cfg_" + sdkId + ".xml"; 
				}

			}
            if (GameLog.instance != null) GameLog.instance.Info(string.Format("[A-3] LoadLocalCfgFile cfgUrl={0} [OK]", cfgUrl));
		}



		/// <summary>
		/// 加载语言文件 本地文件优先
		/// </summary>
		private void LoadLocalLangText(string lang = null)
		{
            //首选SDK中文本
		    string fileStr = null;
		    // SDK-supplied text is preferred; an empty or missing result falls back to the
		    // Resources asset local_lang.
		    if (PlatformSdkMgr.instance != null) fileStr = PlatformSdkMgr.instance.GetFileContent("local_lang.txt");
		    if (string.IsNullOrEmpty(fileStr))
		    {
		        var local_lang_res = Resources.Load("local_lang", typeof (TextAsset));
		        fileStr = local_lang_res.ToString();
		        Resources.UnloadAsset(local_lang_res);
                GameLog.instance.Info("[A-3] LoadLocalLangText from Resources");
		    }
		    // Each line is one message and its index is its line number, so local and server
		    // language files must keep the same line order. With \r\n endings, each entry keeps a
		    // trailing \r.
		    langList = fileStr.Split('\n');
            GameLog.instance.Info("[A-3] LoadLocalLangText [OK]");
		}
		/// <summary>
		/// IOS下的全局配置文件
		/// </summary>
		private void LoadLocalGlobalFile()
		{
			// Only iOS reads local_global.xml. On other platforms resPrefix keeps its current
			// value, which is null on the first run when it is passed to LoadPkgFile.
			if(Application.platform == RuntimePlatform.IPhonePlayer )
			{
                lcoalGlobalFileStr = null;
                if (PlatformSdkMgr.instance != null) lcoalGlobalFileStr = PlatformSdkMgr.instance.GetFileContent("local_global.xml");
                if (!string.IsNullOrEmpty(lcoalGlobalFileStr))
                {
                    GameLog.instance.Info(string.Format("[A-2] LoadLoaclGlobalFile " + lcoalGlobalFileStr));
                    var localSettingXML = XMLLoader.Parse(lcoalGlobalFileStr);
                    // The resPrefix node is required whenever the file has content; cloundPrefix
                    // is optional and null when absent.
                    resPrefix = (string)localSettingXML.GetNode("config>0>resPrefix>0")["_text"];
                    var cloundPrefixXML = localSettingXML.GetNode("config>0>cloundPrefix>0");
                    cloundPrefix = cloundPrefixXML == null?null:(string)cloundPrefixXML["_text"];
                    GameLog.instance.Info(string.Format("[A-2] resPrefix={0},cloundPrefix={1}", resPrefix, cloundPrefix));
                }
                else
                {
                    GameLog.instance.Info(string.Format("[A-2] LoadLoaclGlobalFile content is empty"));
                }
                
			}
		}

		/// <summary>
		/// 下载服务器配置
		/// </summary>
		/// <param name="cfgUrl">下载地址</param>
		/// <param name="random">是否加载带时间戳的地址</param>
		private void LoadServerCfgFile(string cfgUrl, bool random)
		{
            GameLog.instance.Info("=====  cfg=" + cfgUrl);
				beginTime = Environment.TickCount;
				// A cfg.xml under configSavePath replaces the server copy. Its text goes to the
				// same callback as a download would, with "localcfg" as the url.
				var cfgPath = configSavePath + "cfg.xml";
			if(File.Exists(cfgPath))
			{
				GameLog.instance.Info(string.Format("[A-4] LoadServerCfgFile={0} Local [Start]", cfgPath));
				OnLoadServerCfgFile("localcfg", File.ReadAllText(cfgPath));
			}
			else 
			{
				var realCfgUrl = random ? GetRandomUrl(cfgUrl) : cfgUrl;
				ProgressBar.instance.UpdateTip(langList[13]);
				GameLog.instance.Info(string.Format("[A-4] LoadServerCfgFile={0} CDN [Start]", realCfgUrl));
				HttpUtils.LoadWwwText(realCfgUrl, OnLoadServerCfgFile);
			}
		}
		/// <summary>
		/// 加载回调
		/// </summary>
		/// <param name="url">下载地址</param>
		/// <param name="content">下载内容</param>
		private void OnLoadServerCfgFile(string url, string content)
		{
			// Empty content, from a failed download or an empty cached file, stores the url and
			// asks the player to retry or exit.
			if (string.IsNullOrEmpty(content))
			{
                curLoadFailUrl = url;
                ConfirmBox.instance.Show(string.Format(langList[6], Path.GetFileNameWithoutExtension(url)),
                    OnConfirmLoadServerCfgFile, langList[4], langList[1], true);
                GameLog.instance.Info("[A-4] OnLoadServerCfgFile [Fail]");
                return;
			}else {
					var cost = Environment.TickCount - beginTime;
					GameLog.instance.Info(string.Format("[A-4] OnLoadServerCfgFile cost={0}ms [OK]", cost));
                ProgressBar.instance.UpdateProgress(0.2f);
                serverCfgFileStr = content;
                serverCfgXML = XMLLoader.Parse(serverCfgFileStr);
				// isUsePlatformSdk is on only when root/isUsePlatformSdk has the text "1". A
				// missing node or any other value takes the non-SDK branch.
				var useSdkXML = serverCfgXML.GetNode("root>0>isUsePlatformSdk>0");
				string useSdkStr = (useSdkXML == null) ? null :(string)useSdkXML["_text"];
				isUsePlatformSdk = useSdkStr == "1";
				GameLog.instance.Info(string.Format("isUsePlatformSdk ={0},str={1}", isUsePlatformSdk, useSdkStr));


				// With the SDK, LoadServerCommonFile waits for OnInitSDKCallback. Without it, SDK
				// codes 44 and 5 are sent and the common file is requested at once.
				if (isUsePlatformSdk && PlatformSdkMgr.instance != null)
				{
					beginTime = Environment.TickCount;
					GameLog.instance.Info("InitSDK Start");
					PlatformSdkMgr.instance.InitSDK(OnInitSDKCallback);
				}
				else 
                {
					PlatformSdkMgr.instance.InvokeSDK2(44,string.Empty);
					PlatformSdkMgr.instance.InvokeSDK2(5,"{\"gameObjectName\":\"Driver\",\"callbackName\":\"SdkCallback\"}");
					GameLog.instance.Info("InitSDK GM_SetCallback=" + 5);
					if (Application.platform == RuntimePlatform.Android)
					{
						ProgressBar.instance.VisableContent(true);
						ProgressBar.instance.LoadProgressBarBg();
					}
					LoadServerCommonFile();
				}
			}

		}
		/// <summary>
		/// 初始化SDK回调
		/// </summary>
		/// <param name="result"></param>
		private void OnInitSDKCallback(bool result)
		{
			// The init result is only logged; the flow continues to the common file even when
			// result is false.
			GameLog.instance.Info(string.Format("[A-4_1] OnInitSDKCallback result={0}", result));

			ProgressBar.instance.VisableContent(true);
			ProgressBar.instance.LoadProgressBarBg();
			ProgressBar.instance.UpdateProgress(0.15f);
			LoadServerCommonFile();
		}
 
		/// <summary>
		/// 下载配置文件确认回调
		/// </summary>
		/// <param name="result"></param>
		private void OnConfirmLoadServerCfgFile(bool result)
		{
			if (result)
			{
				// The retry reuses the stored url without a new timestamp.
				LoadServerCfgFile(curLoadFailUrl, false);
			}else {

                PlatformSdkMgr.instance.Exit();
			}
		}
		/// <summary>
		/// -----------------------------以下是处理服务器上的common.xml项目--------------------------------------
		/// 下载服务器上的common.xml配置
		/// </summary>
		private void LoadServerCommonFile()
		{
			// A common.xml under configSavePath replaces the server copy. Otherwise root/commonUrl
			// from the server cfg is fetched, so serverCfgXML must already be parsed.
			beginTime = Environment.TickCount;
			var localSavePath = configSavePath + "common.xml";
			if(File.Exists(localSavePath))
			{
				GameLog.instance.Info(string.Format("[A-5] LoadServerCommonFile={0} Local [Start]", localSavePath));
				serverCommonFileStr = File.ReadAllText(localSavePath);
				// The local path is passed as the url, and the error dialog shows its file name if
				// parsing fails.
				ParseServerCommonFile(localSavePath);
			}
			else 
			{
				var url = (string)serverCfgXML.GetNode("root>0>commonUrl>0")["_text"];
				ProgressBar.instance.UpdateTip(langList[13]);
				GameLog.instance.Info(string.Format("[A-5] LoadServerCommonFile={0} CDN [Start]", url));
				HttpUtils.LoadWwwText(url, OnLoadServerCommonFile);
			}
		}
		/// <summary>
		/// 加载服务器上的common.xml回调
		/// </summary>
		/// <param name="content">返回字符串</param>
		private void OnLoadServerCommonFile(string url,string content)
		{
			// An empty result keeps the url for the log and shows the load-failure dialog; its
			// answer goes to OnConfirmLoadServerCommonFile.
			if(string.IsNullOrEmpty(content))
			{
                curLoadFailUrl = url;
                ConfirmBox.instance.Show(string.Format(langList[6], Path.GetFileName(url)), OnConfirmLoadServerCommonFile, langList[4], langList[1], true);
                GameLog.instance.Info(string.Format("[A-5] OnLoadServerCommonFile url={0} [Fail]", url));
                return;
			}
			else 
			{
				GameLog.instance.Info(string.Format("[A-5] OnLoadServerCommonFile url={0},cost={1}ms [OK]", 
				                                    url,Environment.TickCount-beginTime));	
                serverCommonFileStr = content;
				ParseServerCommonFile(url);
			}

		}

		/// <summary>
		/// 解析
		/// </summary>
		/// <param name="url"></param>
		private void ParseServerCommonFile(string url)
		{
            // Any exception while parsing, including a missing required node, is logged and
            // offered as a retry through OnConfirmLoadServerCommonFile.
            try{
            ProgressBar.instance.UpdateProgress(0.3f);
            var parserObj = XMLLoader.Parse(serverCommonFileStr);			
            // A node named v plus apkVer, for example v1.2.3 when apkVer is "1.2.3", redirects to
            // a version-specific common file. That file returns through OnLoadServerCommonFile and
            // is parsed here again.
            var checkUrlXML = parserObj.GetNode(string.Format("root>0>v{0}>0",apkVer));		
			if(checkUrlXML != null && !string.IsNullOrEmpty((string)checkUrlXML["_text"]))
			{
				var serverCommonUrl = (string)checkUrlXML["_text"];
				GameLog.instance.Info(string.Format("[A-5] ParseServerCommonFile={0} [ReLoad]", serverCommonUrl));
				HttpUtils.LoadWwwText(serverCommonUrl,OnLoadServerCommonFile);
			}
			else 
			{
				// Without a redirect, the loaderVer, loaderUrl and langUrl nodes are required.
				serverLoaderVer = (string)parserObj.GetNode("root>0>loaderVer>0")["_text"];
				loaderUrl = (string)parserObj.GetNode("root>0>loaderUrl>0")["_text"];
				//判断如果是APK版本，并且已经更新了，则清理之前遗留的APK文件
				if(Application.platform == RuntimePlatform.Android && isApkUpdate == true)
				{
					// Runs only after an app update on Android. It removes the file named after
					// apkUrl's last segment from the RunResource folder, that is, configSavePath
					// without "Config/".
					beginTime = Environment.TickCount;
					string apkUrl = (string)parserObj.GetNode("root>0>apkUrl>0")["_text"];
					var apkPath = configSavePath.Replace("Config/",string.Empty)+ Path.GetFileName(apkUrl);
					if(File.Exists(apkPath))
					{
                        File.Delete(apkPath);
					}
					GameLog.instance.Info(string.Format("Delete apk={0},cost={1}ms",apkPath,Environment.TickCount-beginTime));
				}

                GameLog.instance.Info(string.Format("serverLoaderVer={0}", serverLoaderVer));
				var langUrl = (string)parserObj.GetNode("root>0>langUrl>0")["_text"];
				GameLog.instance.Info(string.Format("LoadServerLangText url={0} Start", langUrl));
				LoadServerLangText(langUrl);
			}
				

}catch(System.Exception e)
{
	                    GameLog.instance.Info(string.Format("[ParseServerCommonFile] Parse Error {0}", url));
	                    GameLog.instance.Except(e);
	                    ConfirmBox.instance.Show(string.Format(langList[10], Path.GetFileName(url)), OnConfirmLoadServerCommonFile, langList[4], langList[1], true);
                
                }
		}


		/// <summary>
		/// 下载确认回调
		/// </summary>
		/// <param name="result"></param>
		private void OnConfirmLoadServerCommonFile(bool result)
		{
			// The retry restarts from LoadServerCommonFile, so the local common.xml or
			// root/commonUrl is used again instead of a redirect url.
			if (result)
			{
				LoadServerCommonFile();
			}
			else {

                PlatformSdkMgr.instance.Exit();
			}
		}

		/// <summary>
		/// --------------------------以下加载语言文件---------------------
		/// </summary>
		/// <param name="url"></param>
		private void LoadServerLangText(string url)
		{
			// Unlike the cfg and common files, the language text has no on-disk override and is
			// always downloaded from the given url.
			beginTime = Environment.TickCount;
			ProgressBar.instance.UpdateTip(langList[13]);
			GameLog.instance.Info(string.Format("[A-6] LoadServerLangText={0} [Start]", url));
			HttpUtils.LoadWwwText(url, OnLoadServerLangText);
		}

		/// <summary>
		/// 服务器连接加载语言文本文件回调
		/// </summary>
		/// <param name="text"></param>
		private void OnLoadServerLangText(string url, string content)
		{
				
			if(string.IsNullOrEmpty(content))	
			{
                curLoadFailUrl = url;
                ConfirmBox.instance.Show(string.Format(langList[6], Path.GetFileName(url)), OnConfirmLoadServerLangText, langList[4], langList[1], true);
                GameLog.instance.Info("[A-6] OnLoadServerLangText [Fail]");
                return;
			}
			else 
			{
                GameLog.instance.Info(string.Format("[A-6] OnLoadServerLangText url={0},cost={1}ms [Ok]", url, Environment.TickCount - beginTime));
                // From here on the server text replaces the local lines, so later tips and dialogs
                // read the server's indices.
                langList = content.Split('\n');
                ProgressBar.instance.UpdateProgress(0.4f);
                GameLog.instance.Info("[A-6] OnLoadServerLangText CheckServerLoaderFile Start");
				//当前进度条变为正常模式
				ProgressBar.instance.UpdateProgressType(0);
			    CheckServerLoaderFile();
			}

		}
		/// <summary>
		/// 加载语言文本回调确认
		/// </summary>
		/// <param name="result"></param>
		private void OnConfirmLoadServerLangText(bool result)
		{
			if (result)
			{
				LoadServerLangText(curLoadFailUrl);
			}else {

                PlatformSdkMgr.instance.Exit();				
			}

		}
		/// <summary>
		/// -------------------------以下判断服务器上的loader.XXpkg文件------------------
		/// 检测服务器终加载器是否需要更新
		/// </summary>
		private void CheckServerLoaderFile()
		{
            // In iOS check state the loader step is skipped and the final callback runs at once.
            if (isIosCheckState)
            {
                CallbackHandler();
            }
            else
            {
                ProgressBar.instance.UpdateProgressType(0);
                ProgressBar.instance.UpdateProgress(0.5f);
                // serverLoaderVer must be a plain integer. For example, server 106 against local
                // "1.0.5", which is 105, starts a download. An equal or lower version, or a
                // non-mobile platform, skips it.
                var _serverLoaderVer = int.Parse(serverLoaderVer);
                if (Application.isMobilePlatform && _serverLoaderVer > localLoaderVer)
                {
                    GameLog.instance.Info(string.Format("[A-8] CheckServerLoaderFile loaderUrl={0} Loader [Start]", loaderUrl));
                    LoadServerLoaderFile(loaderUrl);
                }
                else
                {
                    GameLog.instance.Info(string.Format("[A-8] CheckServerLoaderFile Loader not update"));
                    CallbackHandler();
                }
            }
		}

		/// <summary>
		/// 加载游戏服务器上的loader.XXpkg文件 
		/// </summary>
		private void LoadServerLoaderFile(string loaderUrl)
		{
				beginTime = Environment.TickCount;
				var fileName = Path.GetFileName(loaderUrl);
				// The archive is saved in the RunResource folder under its URL file name. An
				// existing file with that name is deleted first, so a retry never appends to an
				// old partial file.
				var localAbsPath = configSavePath.Replace("Config/",string.Empty) + fileName;

				ProgressBar.instance.UpdateTip(langList[13]);

				GameLog.instance.Info(string.Format("[A-7] LoadServerLoaderFile localAbsPath={0},fileName={1} [Start]",localAbsPath,fileName));
				if(File.Exists(localAbsPath))
				{
					File.Delete(localAbsPath);
				}
				HttpUtils.LoadToSaveAbsPath2(loaderUrl, localAbsPath, OnLoadServerLoaderFile);
		}


		/// <summary>
		/// 加载服务器loader文件回调
		/// </summary>
		/// <param name="localAbsPath">文件地址</param>
		private void OnLoadServerLoaderFile(string url ,string localAbsPath, bool result)
		{
		
			if(result)
			{
				GameLog.instance.Info(string.Format("OnLoadServerLoaderFile url={0},cost={1}ms Load [OK]",url,Environment.TickCount-beginTime));	
			ProgressBar.instance.UpdateProgress(0.5f);
			var fileName = Path.GetFileName(localAbsPath);
			// The expected MD5 is the file name's second '_'-separated piece, so
			// loader_<md5>_x.pkg yields <md5>. It is compared with the computed hash ignoring
			// case, and the name must contain a '_'.
			var fileMd5 = fileName.Split('_')[1];
			var createMd5 = CryptoUtils.BuildFileMd5(localAbsPath);
			if(createMd5.ToLower() == fileMd5.ToLower())
			{
				try
				{
					// Order matters: extract, record the new loaderVer, delete the archive, then
					// rewrite local_ver.xml. The stored version advances only if extraction did
					// not throw.
					FileAccessMgr.DecompressFile(localAbsPath, null);
						sdcardLocalVerXML.GetNode("config>0>loaderVer>0")["_text"] = serverLoaderVer;
						if (File.Exists(localAbsPath))
						{
                            File.Delete(localAbsPath); //提升可用空间
						}
					//删除
					if (File.Exists(localVerPath))
					{
						File.Delete(localVerPath);
					}
                        FileUtils.WriterFile(localVerPath, sdcardLocalVerXML.GetXml());
					GameLog.instance.Info(string.Format("[A-7] OnLoadServerLoaderFile={0}[OK]",localAbsPath));
				}catch(Exception e)
	                            {
						GameLog.instance.Info(string.Format(	"{0} Decompress Error",url));
		                        GameLog.instance.Except(e);
	                        curLoadFailUrl = url;
	                        ConfirmBox.instance.Show(string.Format(langList[8], Path.GetFileName(url)),
	                            OnConfirmLoadServerLoaderFile, langList[4], langList[1], true);                    
	                        return;
	                    }
	                    // CallbackHandler runs only on this success path. Each failure shows a
	                    // dialog whose choice goes to OnConfirmLoadServerLoaderFile.
	                    CallbackHandler();
	                }
	                else
	                {
	                    // On a hash mismatch the file is left on disk; a retry deletes it before
	                    // downloading again.
	                    curLoadFailUrl = url;
	                    ConfirmBox.instance.Show(string.Format(langList[9], Path.GetFileName(url)),
	                        OnConfirmLoadServerLoaderFile, langList[4], langList[1], true);                    
						GameLog.instance.Info(string.Format("[A-7] OnLoadServerLoaderFile={0},fileMd5={1},createMd5={2} [CheckFail]",localAbsPath,fileMd5,createMd5));
				}
			}
			else 
			{
				// A failed download shows the generic load-failure text (langList 6), while hash
				// mismatch and extraction errors use langList 9 and 8.
				curLoadFailUrl = url;
                ConfirmBox.instance.Show(string.Format(langList[6], Path.GetFileName(url)), OnConfirmLoadServerLoaderFile, langList[4],
                                         langList[1], true);
			}
		}
		/// <summary>
		/// 下载loader文件确认回调
		/// </summary>
		/// <param name="result"></param>
		private void OnConfirmLoadServerLoaderFile(bool result)
		{
			if (result)
			{
				// The retry downloads the same url again through LoadServerLoaderFile.
				LoadServerLoaderFile(curLoadFailUrl);
			}else {
				
                PlatformSdkMgr.instance.Exit();				
			}
		}
		/// <summary>
		/// -------------------------以下回调给服务器------------------------
		/// 成功回调
		/// </summary>
		private void CallbackHandler()
		{
		  try{

			// The cost covers the whole run from Check, including time spent waiting in dialogs
			// and SDK callbacks.
			GameLog.instance.Info(string.Format("[A-8] UpdateMgr cost={0}ms",Environment.TickCount-totalBeginTime));
            ProgressBar.instance.UpdateProgress(0.6f);
            ProgressBar.instance.UpdateTip(langList[13]);
			// In editor mode this step is never reached, because Check2 hands the callback to
			// PkgFileMgr instead.
			if (callback != null)
			{
				callback();
			}
			GameLog.instance.Info("[A-8] CallbackHandler [OK]");
			// Cleared after the call, so later calls do nothing. If the callback throws, the catch
			// logs the exception and the callback stays set.
			callback = null;
		  }catch(System.Exception e)
		  {
			GameLog.instance.Except(e);
		  }
		}

		/// <summary>
		/// 请求的URL带上当前时间得到一个全新的URL
		/// </summary>
		/// <param name="url">远程地址</param>
		/// <returns></returns>
		private string GetRandomUrl(string url)
		{
			// Appends ?date= and a 12-digit local yyMMddHHmmss stamp, so the URL changes every
			// second and does not match an earlier request.
			return string.Format("{0}?date={1}", url, DateTime.Now.ToString("yyMMddHHmmss"));
		}
    }
}
