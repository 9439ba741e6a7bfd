/*
 * Captures what a camera currently shows, blurs it and displays it on a RawImage added to this
 * object, with a rim-color material applied to it. Awake builds both materials from shaders
 * returned by the static GetShader hook, which must be set before any instance wakes. Each Execute
 * renders the camera at quarter size and runs a horizontal and then a vertical blur pass. It then
 * replaces the shown texture and destroys the previous one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameClient.Base.ExtendComponent
{
    public class BlurColorRimComponent : MonoBehaviour
    {
        public static Camera uiCamera;

        private const string BLUR_SHADER_PATH = "Shader$GaussBlur7.u";
        private const string COLOR_RIM_PATH = "Shader$ColorRim.u";

        public static Func<string, UnityEngine.Object> GetShader;


        private const string RIM_COLOR = "_RimColor";
        private const string RIM_VARY = "_RimVary";
        private const string MAIN_TEX = "_MainTex";
        private const string OFFSET = "_Offset";

        private Material _BlurMaterial;
        private RawImage _image;

        public float _BlurRange = 0.025f;
        public Color _RimColor = new Color(0.058f, 0.054f, 0.05f, 1);
        public float _Shape = 6.09f;
        public float _CenterCtrl = 0.16f;
        public float _RimCtrl = 0.02f;
        public float _DarkAdd = 0.02f;

        protected void Awake()
        {
            _image = base.gameObject.AddComponent<RawImage>();
            // DontSave keeps the blur material out of saved scenes and out of
            // Resources.UnloadUnusedAssets.
            Shader blurShader = GetShader(BLUR_SHADER_PATH) as Shader;
            _BlurMaterial = new Material(blurShader);
            _BlurMaterial.hideFlags = HideFlags.DontSave;

            Shader colorRimShader = GetShader(COLOR_RIM_PATH) as Shader;
            _image.material = new Material(colorRimShader);
            _image.material.SetColor(RIM_COLOR, _RimColor);
            // With the default field values, this vector is (0.14, 0.02, 6.09, 0.02).
            _image.material.SetVector(RIM_VARY, new Vector4(_CenterCtrl - _RimCtrl, _RimCtrl, _Shape, _DarkAdd));//(GaussianCenterInterval, GaussianInterval(即rimCtrl), Shape, Color)
        }

        public void Execute(string panelName)
        {
            Camera camera = null;
            // A camera object named MainCamera is preferred, with uiCamera as the fallback. With
            // neither camera available, the shown image stays unchanged.
            GameObject mainCameraGameObject = GameObject.Find("MainCamera");
            camera = (mainCameraGameObject != null) ? mainCameraGameObject.GetComponent<UnityEngine.Camera>() : null;
            if (camera == null)
            {
                camera = uiCamera;
            }
            if (camera == null)
                return;

            Texture scene = GenerateBlurScene(camera);
            if (_image.texture != null)
            {
                Destroy(_image.texture);
            }
            _image.texture = scene;
            _image.material.SetTexture(MAIN_TEX,scene);

            // The rim values are pushed on every call, so changes to the public fields take effect
            // on the next Execute.
            _image.material.SetColor(RIM_COLOR, _RimColor);
            _image.material.SetVector(RIM_VARY, new Vector4(_CenterCtrl - _RimCtrl, _RimCtrl, _Shape, _DarkAdd));
        }

        private Texture GenerateBlurScene(Camera camera)
        {
            // Quarter size leaves one sixteenth of the pixels. For example, a 1920x1080 camera
            // renders into 480x270.
            RenderTexture tempTexture = RenderTexture.GetTemporary(camera.pixelWidth / 4, camera.pixelHeight / 4, 8);
            tempTexture.DiscardContents();
            RenderTexture tempTarget = camera.targetTexture;
            // The camera's own target is restored right after Render, so its normal output is left
            // as it was.
            camera.targetTexture = tempTexture;
            camera.Render();
            camera.targetTexture = tempTarget;
            tempTexture.filterMode = FilterMode.Bilinear;
            tempTexture.wrapMode = TextureWrapMode.Clamp;

            RenderTexture tempRenderTexture = RenderTexture.GetTemporary(tempTexture.width, tempTexture.height, 0);
            tempRenderTexture.DiscardContents();

            // The horizontal offset is scaled by height over width. With the defaults on a
            // 1920x1080 camera, 0.025 / 7 ≈ 0.00357 becomes ≈ 0.00201, while the vertical pass
            // uses 0.00357.
            _BlurMaterial.SetVector(OFFSET, new Vector2(_BlurRange / 7 / camera.pixelWidth * camera.pixelHeight, 0));//(Blur, 0)
            Graphics.Blit(tempTexture, tempRenderTexture, _BlurMaterial);
            tempRenderTexture.filterMode = FilterMode.Bilinear;
            tempRenderTexture.wrapMode = TextureWrapMode.Clamp;

            // This texture is created with new instead of GetTemporary because it outlives the
            // call as the displayed image; Execute destroys it when the next image replaces it.
            RenderTexture tempRtwo = new RenderTexture(tempRenderTexture.width, tempRenderTexture.height, 0);
            tempRtwo.DiscardContents();
            _BlurMaterial.SetVector(OFFSET, new Vector2(0, _BlurRange / 7)); //(0, Blur)
            Graphics.Blit(tempRenderTexture, tempRtwo, _BlurMaterial);

            RenderTexture.ReleaseTemporary(tempTexture);
            RenderTexture.ReleaseTemporary(tempRenderTexture);

            // On the Windows player the result is copied into a Texture2D, the previous active
            // render texture is restored and the copied one destroyed.
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                RenderTexture temp = RenderTexture.active;
                // ReadPixels copies from RenderTexture.active, so the blurred texture is made
                // active for the read.
                RenderTexture.active = tempRtwo;
                Texture2D png = new Texture2D(tempRtwo.width, tempRtwo.height);
                png.ReadPixels(new Rect(0, 0, tempRtwo.width, tempRtwo.height), 0, 0);
                png.Apply();
                RenderTexture.active = temp;
                Destroy(tempRtwo);
                png.filterMode = FilterMode.Bilinear;
                png.wrapMode = TextureWrapMode.Clamp;
                return png;
            }
            tempRtwo.filterMode = FilterMode.Bilinear;
            tempRtwo.wrapMode = TextureWrapMode.Clamp;
            return tempRtwo;
        }
    }
}
