/*
 * Runs two cloud images back and forth across the panel with DOTween. Awake sets both clouds to
 * center anchors, records their start positions and sizes, and scales the panel to the canvas.
 * Every enable calls Show, which sets the first sweep direction, stops old tweens, resets scale
 * and position and starts a new tween pair. When the left tween completes, DoLeftCallback flips
 * the direction and starts the next pair, so the left cloud's timing drives both clouds. Disabling
 * or destroying the panel kills the tweens.
 */
using System.Collections;
using System.IO;
using DG.Tweening;
using GameLoader;
using UnityEngine;
using UnityEngine.UI;

namespace GameClient.Base
{
    public class CloudPanel : MonoBehaviour
    {
        private RectTransform _leftRect;
        private RectTransform _rightRect;
        private Vector2 _originLeftPosition;
        private Vector2 _originRightPosition;
        private Vector2 _originLeftSize;
        private Vector2 _originRightSize;
        private Vector2 _canvasSizeDelta;
        private Vector2 _panelSizeDelta;
        private Vector2 tempV2 = Vector2.zero;
        private bool isLeftToRight = false;  //左到右
        private float leftMoveTargetX = 0;
        private float rightMoveTargetX = 0;
        private object leftKillId = null;
        private object rightKillId = null;
        private int PANEL_WIDTH = 1280;
        private int PANEL_HEIGHT = 720;

        protected void Awake()
        {
            // Both child names must exist, or Find returns null and Awake throws. The parent must
            // also carry a RectTransform, because the canvas size is read from it.
            _leftRect = base.transform.Find("Container_cloudleft").GetComponent<RectTransform>();
            _rightRect = base.transform.Find("Container_cloudright").GetComponent<RectTransform>();
            _canvasSizeDelta = base.transform.parent.GetComponent<RectTransform>().sizeDelta;
            _panelSizeDelta = base.transform.GetComponent<RectTransform>().sizeDelta;

            Vector2 centerAnchor = new Vector2(0.5f, 0.5f);

            _leftRect.transform.Rotate(new Vector3(0, 0, 180));
            _leftRect.anchorMax = centerAnchor;
            _leftRect.anchorMin = centerAnchor;
            _leftRect.pivot = centerAnchor;

            _rightRect.anchorMax = centerAnchor;
            _rightRect.anchorMin = centerAnchor;
            _rightRect.pivot = centerAnchor;

            // Origins are recorded after the anchors and pivot are set to the center, so they are
            // measured from the panel center.
            _originRightPosition = _rightRect.anchoredPosition;
            _originLeftPosition = _leftRect.anchoredPosition;
            _originLeftSize = _leftRect.sizeDelta;
            _originRightSize = _rightRect.sizeDelta;
            ScaleBackGround(base.transform);
        }

        internal void LoadImageBg()
        {
            // The optional background is read from persistentDataPath. When the file is absent,
            // nothing is loaded.
            string filePath = Application.persistentDataPath + "/RunResource/cloudBg.png";
            bool isExists = File.Exists(filePath);
            GameLog.instance.Info("filePath=" + filePath + ",Exists=" + isExists);
            if (isExists)
            {
                StartCoroutine(LoadCloudBg(("file://" + filePath)));
            }
        }

        IEnumerator LoadCloudBg(string filePath)
        {
            WWW www = new WWW(filePath);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                Texture2D texture2d = www.texture;
                Vector2 pivot = new Vector2(0, 0.0f);
                Rect spriteRect = new Rect(0, 0, texture2d.width, texture2d.height);
                // Each cloud gets a new Image that shows the same texture through its own sprite,
                // with a bottom-left pivot.
                Image leftImage = _leftRect.gameObject.AddComponent<Image>();
                Image rightImage = _rightRect.gameObject.AddComponent<Image>();
                leftImage.sprite = Sprite.Create(texture2d, spriteRect, pivot);
                rightImage.sprite = Sprite.Create(texture2d, spriteRect, pivot);
            }
            else
            {
                GameLog.instance.Info("[LoadCloudBg()] load=" + filePath + " fail=" + www.error);
            }
            www.Dispose();
            www = null;
        }

        private void OnEnable()
        {
            Show();
        }

        private void OnDisable()
        {
            StopAnimation();
            ResetCloudState();
        }

        public void Show()
        {
            // Every Show starts in the left-to-right phase, from the reset position.
            SetMethodWay(true);
            StopAnimation();
            ResetCloudState();
            PlayAnimation();
        }
        public void Close()
        {
            gameObject.SetActive(false);
        }

        protected void OnDestroy()
        {
            StopAnimation();
            _leftRect = null;
            _rightRect = null;
        }

        private void SetMethodWay(bool isLeftToRight)
        {
            if (isLeftToRight)
            {
                // Both targets use the left cloud's size. For example, a 640x360 left cloud gives
                // tempV2 = (320, -180), so the left target is origin x - 30 and the right target
                // is origin x + 670. The other phase sends both clouds back to their recorded x
                // without this shift.
                tempV2.Set((PANEL_WIDTH - _originLeftSize.x) / 2, -(PANEL_HEIGHT - _originLeftSize.y) / 2);
                leftMoveTargetX = _originLeftPosition.x - 350 + tempV2.x;
                rightMoveTargetX = _originRightPosition.x + 350 + tempV2.x;
                this.isLeftToRight = true;
            }
            else
            {
                leftMoveTargetX = _originLeftPosition.x;
                rightMoveTargetX = _originRightPosition.x;
                this.isLeftToRight = false;
            }
        }

        private void PlayAnimation()
        {
            float pingpongTime = GetOnePingpongTime();
            // Only the left tween has OnComplete. Both tweens share the same duration and snap to
            // whole units, and the left callback starts both next legs.
            leftKillId = _leftRect.DOAnchorPosX(leftMoveTargetX, pingpongTime, true).OnComplete(DoLeftCallback);
            rightKillId = _rightRect.DOAnchorPosX(rightMoveTargetX, pingpongTime, true);
        }

        private void StopAnimation()
        {
            if (null != leftKillId)
            {
                // The left tween is not completed: completing it would call DoLeftCallback, which
                // starts the next sweep.
                DOTween.Kill(leftKillId, false);
                leftKillId = null;
            }
            if (null != rightKillId)
            {
                // The right tween is killed with complete set to true, which jumps it to its end
                // x. It has no callback, so nothing restarts.
                DOTween.Kill(rightKillId, true);
                rightKillId = null;
            }
        }

        private void DoLeftCallback()
        {
            // Stopping first clears the finished handles before the new tweens are stored over
            // them.
            StopAnimation();
            SetMethodWay(!isLeftToRight);
            PlayAnimation();
        }

        /// <summary>
        /// This is the duration in seconds of one leg of the sweep, so a full round trip takes 14.
        /// </summary>
        private float GetOnePingpongTime()
        {
            return 7;
        }

        private void ResetCloudState()
        {
            // Each cloud is scaled to fill the 1280x720 design size. For example, a 640x360 cloud
            // gets scale (2, 2), and then both clouds are shifted by the left cloud's half-size
            // gap, which is (320, -180) in that example.
            tempV2.Set((PANEL_WIDTH / _originLeftSize.x), (PANEL_HEIGHT / _originLeftSize.y));
            _leftRect.transform.localScale = tempV2;

            tempV2.Set((PANEL_WIDTH / _originRightSize.x), (PANEL_HEIGHT / _originRightSize.y));
            _rightRect.transform.localScale = tempV2;

            tempV2.Set((PANEL_WIDTH - _originLeftSize.x) / 2, -(PANEL_HEIGHT - _originLeftSize.y) / 2);
            _leftRect.anchoredPosition = _originLeftPosition + tempV2;
            _rightRect.anchoredPosition = _originRightPosition + tempV2;
        }

        private void ScaleBackGround(Transform transform)
        {
            // Fits the whole panel to a canvas of a different size than 1280x720. For example, a
            // 1600x720 canvas with a 1280x720 panel gives incX 320 and incY 0. The panel then
            // moves 160 left and scales by max(1920/1280, 720/720) = 1.5. A smaller canvas gives
            // negative increments and shrinks the panel.
            float incX = _canvasSizeDelta.x - PANEL_WIDTH;
            float incY = _canvasSizeDelta.y - PANEL_HEIGHT;
            Vector3 localPos = transform.localPosition;
            localPos.Set(localPos.x - incX / 2, localPos.y + incY / 2, 0);
            transform.localPosition = localPos;
            float scale = Mathf.Max((_panelSizeDelta.x + 2 * incX) / _panelSizeDelta.x, (_panelSizeDelta.y + 2 * incY) / _panelSizeDelta.y);
            tempV2.Set(scale, scale);
            transform.localScale = tempV2;
        }
    }
}
