/*
 * Builds a modal confirm dialog from a prefab and routes its buttons to one callback. The
 * constructor instantiates the default prefab, which is kept across scene loads. SetSkin then
 * caches its text and button parts, positions the panel, hides it and wires the listeners.
 * UpdateSkin swaps in another object with the same child paths. Show fills in the texts and stores
 * the callback. Confirm reports true, while Cancel and Close report false, each after hiding the
 * box.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace GameClient.Base
{
    class ConfirmBox
    {
        const string DEFAULT_OK = "OK";
        const string DEFAULT_CANCEL = "Cancel";

        Text txtTip;
        Text txtCancel;
        Text txtConfirm;
        Button btnCancel;
        Button btnConfirm;
        Button btnClose;

        GameObject goCancel;
        GameObject goConfirm;
        GameObject goClose;

        Action<bool> callback = null;

        Transform maskTran;

        RectTransform canvasTran;
        RectTransform contentTran;

        public GameObject prefab { get; private set; }

        internal static ConfirmBox instance = null;
        Vector2 tempV2 = Vector2.zero;

        public ConfirmBox()
        {
            LoadDefaultSkin();
        }

        private void LoadDefaultSkin()
        {
            UnityEngine.Object obj = Resources.Load("Dialog/ConfirmBox", typeof(GameObject));

            prefab = UnityEngine.Object.Instantiate(obj) as GameObject;
            prefab.name = "ConfirmBox";
            UnityEngine.Object.DontDestroyOnLoad(prefab);

            obj = null;
            SetSkin();
        }
        private void SetSkin()
        {
            // Every child path below must exist in the skin. If one is missing, FindChild returns
            // null and the next call throws.
            Transform tranBase = prefab.transform.FindChild("Canvas/Container_ComfirmTipPanel");
            contentTran = tranBase.GetComponent<RectTransform>();
            txtTip = tranBase.FindChild("Label_txtContent").GetComponent<Text>();
            txtTip.alignment = TextAnchor.MiddleCenter;
            goConfirm = tranBase.FindChild("Button_queding").gameObject;
            txtConfirm = goConfirm.transform.FindChild("label").GetComponent<Text>();
            btnConfirm = goConfirm.GetComponent<Button>();
            // A button object with no Button component gets one added, so clicks still reach the
            // listeners.
            if (btnConfirm == null)
            {
                btnConfirm = goConfirm.AddComponent<Button>();
            }

            goCancel = tranBase.FindChild("Button_quxiao").gameObject;
            txtCancel = goCancel.transform.FindChild("label").GetComponent<Text>();
            btnCancel = goCancel.GetComponent<Button>();
            if (btnCancel == null)
            {
                btnCancel = goCancel.AddComponent<Button>();
            }

            goClose = tranBase.FindChild("Button_guanbi").gameObject;
            btnClose = goClose.GetComponent<Button>();
            if (btnClose == null)
            {
                btnClose = goClose.AddComponent<Button>();
            }

            canvasTran = prefab.transform.FindChild("Canvas").GetComponent<Canvas>().GetComponent<RectTransform>();

            maskTran = tranBase.FindChild("ScaleImage_sharedmask");
            AdjustPosition(contentTran, canvasTran.sizeDelta);
            // The box starts hidden and appears only through Show.
            prefab.SetActive(false);

            AddEvents();
        }

        private void AdjustPosition(RectTransform tran, Vector2 canvasSize)
        {
            // A zero canvas size falls back to 1280x720. For example, a 1280x720 canvas with a
            // 600x400 panel gives an anchored position of (340, -160).
            if (canvasSize == Vector2.zero)
            {
                canvasSize.x = 1280;
                canvasSize.y = 720;
            }

            tempV2.Set(canvasSize.x * 0.5f - tran.sizeDelta.x * 0.5f, tran.sizeDelta.y * 0.5f - canvasSize.y * 0.5f);
            tran.anchoredPosition = tempV2;
        }

        public void UpdateSkin(GameObject skin)
        {
            if (skin == null)
            {
                Debug.LogError("[ConfirmBox]皮肤为空，无法更换！");
                return;
            }

            // Dispose removes the listeners from the current buttons while those fields are still
            // set, so the old skin's buttons stop calling back before the references are replaced.
            Dispose();
            prefab = skin;
            SetSkin();
        }

        public void Show(string msg, Action<bool> callback = null, string okText = null, string cancelText = null, bool isCancel = true)
        {
            // A second Show replaces any callback still pending from the first, and that earlier
            // callback is then never called.
            this.callback = callback;
            txtConfirm.text = !string.IsNullOrEmpty(okText) ? okText : DEFAULT_OK;
            txtCancel.text = !string.IsNullOrEmpty(cancelText) ? cancelText : DEFAULT_CANCEL;
            txtTip.text = !string.IsNullOrEmpty(msg) ? msg : string.Empty;

            Vector3 v = goConfirm.transform.localPosition;
            // With Cancel hidden, the confirm button moves to x 570 in its parent's local space;
            // otherwise it sits at 670.
            v.x = isCancel == false ? 570 : 670;
            goConfirm.transform.localPosition = v;

            goCancel.SetActive(isCancel);
            ResizeMask();
            prefab.SetActive(true);
        }

        private void ResizeMask()
        {
            RectTransform rect = maskTran.GetComponent<RectTransform>();
            // The mask is at least 1280x720, or the screen size when that is larger, plus 5 units
            // each way. For example, a 1920x1080 screen gives 1925x1085.
            int x = Screen.width <= 1280 ? 1280 : Screen.width;
            int y = Screen.height <= 720 ? 720 : Screen.height;
            tempV2.Set(x + 5, y + 5);
            rect.sizeDelta = tempV2;
        }

        public void Close()
        {
            prefab.SetActive(false);
        }

        public void Dispose()
        {
            RemoveEvents();
            txtTip = null;
            txtConfirm = null;
            txtCancel = null;
            btnConfirm = null;
            btnCancel = null;
            goCancel = null;
            goConfirm = null;
            callback = null;
            goCancel = null;
            btnClose = null;
            maskTran = null;
        }

        private void AddEvents()
        {
            btnConfirm.onClick.AddListener(OnConfirm);
            btnCancel.onClick.AddListener(OnCancel);
            btnClose.onClick.AddListener(OnCancel);
        }
        private void RemoveEvents()
        {
            btnConfirm.onClick.RemoveListener(OnConfirm);
            btnCancel.onClick.RemoveListener(OnCancel);
            btnClose.onClick.RemoveListener(OnCancel);
        }
        private void OnConfirm()
        {
            // Hiding before the callback lets the callback call Show again without the box being
            // hidden straight after.
            Close();
            if (callback != null) callback(true);
        }

        private void OnCancel()
        {
            Close();
            if (callback != null) callback(false);
        }
    }
}
