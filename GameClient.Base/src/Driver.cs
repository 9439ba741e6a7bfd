using GameClient.Base.ExtendComponent;
using GameLoader;
using UnityEngine;

namespace GameClient.Base
{
    /// <summary>
    /// The game's start, on the GameObject named Driver: the update check, the platform SDK's
    /// callbacks and the native input messages arrive here.
    /// </summary>
    public class Driver : MonoBehaviour
    {
        public bool isUpdated { get; private set; }

        protected void Awake()
        {
            base.gameObject.AddComponent<HalfScreenInputDriver>();
        }

        protected void Start()
        {
            UpdateMgr.instance.Check(OnUpdated);
        }

        private void InitCallback(string code)
        {
            UpdateMgr.instance.OnLoadLogoBgFromSDK(code);
        }

        private void OnUpdated()
        {
            isUpdated = true;
            // The game past the update check is not part of this client's code.
            GameLog.instance.Info("[Driver] update check done, starting the game");
        }
    }
}
