// Plain stand-in for the native platform SDK (a sign-in and device service that is not rebuilt):
// it holds no files and no SDK id, calls back at once, and answers the codes the client sends.
using System;
using UnityEngine;

namespace GameClient.PlatformSdk
{
    public class PlatformSdkMgr
    {
        public static PlatformSdkMgr instance = new PlatformSdkMgr();

        // The stand-in has no logo to copy into the game's folder, so the copy reports failure.
        private const string LOGO_COPY_FAILED = "0";

        private string _callbackObject;

        private string _callbackMethod;

        public string GetFileContent(string fileName)
        {
            return null;
        }

        public string GetSDKID()
        {
            return null;
        }

        public void InitSDK(Action<bool> callback)
        {
            callback(true);
        }

        /// <summary>
        /// Code 5 names the object and method for results, 64 copies the logo and sends the
        /// result there, 1 gives the app version; other codes have no answer.
        /// </summary>
        public string InvokeSDK2(int code, string jsonParam)
        {
            switch (code)
            {
                case 1:
                    return "{\"value\":\"" + Application.version + "\"}";
                case 5:
                    var param = LitJson.JsonMapper.ToObject(jsonParam);
                    _callbackObject = (string)param["gameObjectName"];
                    _callbackMethod = (string)param["callbackName"];
                    return null;
                case 64:
                    GameObject.Find(_callbackObject).SendMessage(_callbackMethod, LOGO_COPY_FAILED);
                    return null;
            }
            return null;
        }

        public void Exit()
        {
            Application.Quit();
        }
    }
}
