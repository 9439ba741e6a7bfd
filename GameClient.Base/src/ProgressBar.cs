/*
 * Builds the update check's loading view from the "ProgressBar" resource and keeps it across scene
 * loads. The constructor finds each part once, by fixed child names under Canvas, and hides the
 * cloud container; the setters below then change only those stored parts. The prefab must hold
 * every named child, since each lookup's result is used at once.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace GameClient.Base
{
    /// <summary>
    /// The loading view of the update check, built from its prefab: a tip, the progress with its
    /// percentage, an optional background from RunResource, and the inactive container that
    /// takes the cloud panel.
    /// </summary>
    class ProgressBar
    {
        /// <summary>
        /// Appended to persistentDataPath, so it starts with a slash.
        /// </summary>
        const string BG_FILE = "/RunResource/progressBg.png";

        Text txtTip;
        Text txtPercent;
        Image imgProgress;
        Image imgBg;
        GameObject goContent;

        internal static ProgressBar instance = null;

        public GameObject prefab { get; private set; }

        internal Transform tranCloudPanel { get; private set; }

        public ProgressBar()
        {
            UnityEngine.Object obj = Resources.Load("ProgressBar", typeof(GameObject));
            prefab = UnityEngine.Object.Instantiate(obj) as GameObject;
            prefab.name = "ProgressBar";
            UnityEngine.Object.DontDestroyOnLoad(prefab);

            // Each name here must match the prefab's children exactly; the results are kept in
            // fields so the setters never search again.
            Transform tranBase = prefab.transform.FindChild("Canvas");
            imgBg = tranBase.FindChild("Image_bg").GetComponent<Image>();
            goContent = tranBase.FindChild("Container_content").gameObject;
            txtTip = goContent.transform.FindChild("Label_tip").GetComponent<Text>();
            txtPercent = goContent.transform.FindChild("Label_percent").GetComponent<Text>();
            imgProgress = goContent.transform.FindChild("Image_progress").GetComponent<Image>();
            tranCloudPanel = tranBase.FindChild("Container_cloud");
            // Hidden here, so the cloud panel stays out of view until something turns it on.
            tranCloudPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Type 0 shows the percentage; the other types show the bar alone.
        /// </summary>
        public void UpdateProgressType(int type)
        {
            txtPercent.gameObject.SetActive(type == 0);
        }

        public void UpdateTip(string tip)
        {
            txtTip.text = tip;
        }

        public void VisableContent(bool visable)
        {
            goContent.SetActive(visable);
        }

        public void UpdateProgress(float progress)
        {
            imgProgress.fillAmount = progress;
            // The cast truncates, and the value is not clamped: 0.456 gives "45%", and 1.2 gives
            // "120%".
            txtPercent.text = string.Format("{0}%", (int)(progress * 100));
        }

        public void LoadProgressBarBg()
        {
            string filePath = Application.persistentDataPath + BG_FILE;
            // Without the file nothing changes and the prefab's own background stays.
            if (!File.Exists(filePath))
            {
                return;
            }
            // The 2 by 2 size is only a start, because LoadImage resizes the texture to the image
            // it reads.
            Texture2D texture2d = new Texture2D(2, 2);
            texture2d.LoadImage(File.ReadAllBytes(filePath));
            // The sprite covers the whole texture, with its pivot at the bottom-left corner.
            imgBg.sprite = Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), Vector2.zero);
        }
    }
}
