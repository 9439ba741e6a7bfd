using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace GameClient.Base.Utils
{
    /// <summary>
    /// Downloads through WWW in coroutines of a hidden "HttpUtils" object.
    /// </summary>
    public class HttpUtils
    {
        private static Loader _loader;

        /// <summary>
        /// Calls back (url, text); the text is null when the download fails.
        /// </summary>
        public static void LoadWwwText(string url, Action<string, string> callback)
        {
            GetLoader().StartCoroutine(Load(url, www => callback(url, string.IsNullOrEmpty(www.error) ? www.text : null)));
        }

        /// <summary>
        /// Saves the download at absPath and calls back (url, absPath, whether it was saved).
        /// </summary>
        public static void LoadToSaveAbsPath2(string url, string absPath, Action<string, string, bool> callback)
        {
            GetLoader().StartCoroutine(Load(url, www =>
            {
                bool isSaved = string.IsNullOrEmpty(www.error);
                if (isSaved)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(absPath));
                    File.WriteAllBytes(absPath, www.bytes);
                }
                callback(url, absPath, isSaved);
            }));
        }

        private static IEnumerator Load(string url, Action<WWW> onLoaded)
        {
            WWW www = new WWW(url);
            yield return www;
            onLoaded(www);
            www.Dispose();
        }

        private static Loader GetLoader()
        {
            if (_loader == null)
            {
                var go = new GameObject("HttpUtils");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _loader = go.AddComponent<Loader>();
            }
            return _loader;
        }

        private class Loader : MonoBehaviour
        {
        }
    }
}
