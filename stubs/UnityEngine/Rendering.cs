// Stand-in for the Unity engine's downloads, textures, rendering, text generation, physics
// colliders and Android bridge. The renderer is plain: sizes and values are kept, nothing is
// drawn. The Android bridge works only on the Android platform, where it records each call made
// on the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Texture sizes come from constructors or a PNG header, and materials hold named values in a
    /// dictionary. TextGenerator measures text for layout, giving no room to the tags its rich-text
    /// pattern matches.
    /// </summary>
    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    /// <summary>
    /// An http(s) download through HttpClient, or a file:// read from disk; yielding it in a
    /// coroutine waits until it is done.
    /// </summary>
    public class WWW
    {
        private static readonly HttpClient _client = new HttpClient();

        private readonly Task _task;

        public WWW(string url)
        {
            this.url = url;
            _task = Fetch();
        }

        public string url { get; private set; }

        public byte[] bytes { get; private set; }

        public string error { get; private set; }

        public bool isDone { get { return _task.IsCompleted; } }

        public string text { get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(bytes);
                return texture;
            }
        }

        private async Task Fetch()
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    bytes = File.ReadAllBytes(url.Substring("file://".Length));
                    return;
                }
                var response = await _client.GetAsync(url);
                if (!response.IsSuccessStatusCode)
                {
                    error = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                    return;
                }
                bytes = await response.Content.ReadAsByteArrayAsync();
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        /// <summary>
        /// Only drops the bytes. Unity's Dispose also stops a running download, while here Fetch
        /// keeps going and may set bytes again.
        /// </summary>
        public void Dispose()
        {
            bytes = null;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }

        public FilterMode filterMode { get; set; }

        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Takes the size from a PNG's header; false for anything else.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            // Reads only the width and height of a PNG, checks only three signature bytes, and
            // returns false for JPG data, unlike Unity, which decodes PNG and JPG pixels into the
            // texture.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
            {
                return false;
            }
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }

        /// <summary>
        /// Copies nothing, unlike Unity, which reads pixels from the active render target into the
        /// texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Always allocates a new texture, unlike Unity, which reuses temporaries from a pool that
        /// ReleaseTemporary returns them to; here release does nothing.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }

        public void DiscardContents()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; private set; }

        public void SetColor(string name, Color value) { _values[name] = value; }
        public void SetVector(string name, Vector4 value) { _values[name] = value; }
        public void SetTexture(string name, Texture value) { _values[name] = value; }
        public Color GetColor(string name) { return (Color)_values[name]; }
        public Vector4 GetVector(string name) { return (Vector4)_values[name]; }
        public Texture GetTexture(string name) { return (Texture)_values[name]; }
    }

    /// <summary>
    /// Its pixel size is its target texture's, else the screen's.
    /// </summary>
    public class Camera : Component
    {
        public RenderTexture targetTexture { get; set; }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }

        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public void Render()
        {
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public class Font : Object
    {
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public FontStyle fontStyle;
        public TextAnchor textAnchor;
    }

    public struct UICharInfo
    {
        public float charWidth;
    }

    public struct UIVertex
    {
        public Vector3 position;
    }

    /// <summary>
    /// A fixed-pitch font: every character is half the font size wide and a line is the font size
    /// times the line spacing tall. With rich text the tags take no room.
    /// </summary>
    public class TextGenerator
    {
        private static readonly Regex _tagPattern = new Regex("</?(b|i|color|size)>|<color=#[0-9a-fA-F]{6}>|<size=\\d+>");

        public IList<UICharInfo> characters { get; private set; } = new List<UICharInfo>();

        public IList<UIVertex> verts { get; private set; } = new List<UIVertex>();

        public bool Populate(string str, TextGenerationSettings settings)
        {
            characters.Clear();
            verts.Clear();
            var hidden = HiddenChars(str, settings);
            float width = settings.fontSize / 2f;
            float height = settings.fontSize * settings.lineSpacing;
            float x = 0;
            for (int i = 0; i < str.Length; i++)
            {
                float advance = hidden[i] ? 0 : width;
                float quad = str[i] == ' ' ? 0 : advance;
                characters.Add(new UICharInfo { charWidth = advance });
                verts.Add(new UIVertex { position = new Vector3(x, 0, 0) });
                verts.Add(new UIVertex { position = new Vector3(x + quad, 0, 0) });
                verts.Add(new UIVertex { position = new Vector3(x + quad, -height, 0) });
                verts.Add(new UIVertex { position = new Vector3(x, -height, 0) });
                x += advance;
            }
            return true;
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            var hidden = HiddenChars(str, settings);
            float widest = 0;
            float line = 0;
            for (int i = 0; i < str.Length; i++)
            {
                line = str[i] == '\n' ? 0 : line + (hidden[i] ? 0 : settings.fontSize / 2f);
                widest = Math.Max(widest, line);
            }
            return widest;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            return str.Split('\n').Length * settings.fontSize * settings.lineSpacing;
        }

        private static bool[] HiddenChars(string str, TextGenerationSettings settings)
        {
            var hidden = new bool[str.Length];
            for (int i = 0; i < str.Length; i++)
            {
                hidden[i] = str[i] == '\n';
            }
            if (settings.richText)
            {
                foreach (Match match in _tagPattern.Matches(str))
                {
                    for (int i = match.Index; i < match.Index + match.Length; i++)
                    {
                        hidden[i] = true;
                    }
                }
            }
            return hidden;
        }
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public class AndroidJavaObject
    {
        /// <summary>
        /// The calls made on the device, in order: method name and arguments.
        /// </summary>
        public static readonly List<KeyValuePair<string, object[]>> calls = new List<KeyValuePair<string, object[]>>();

        public AndroidJavaObject(string className)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                throw new Exception(string.Format("No Java VM for {0} on {1}", className, Application.platform));
            }
        }

        public void Call(string methodName, params object[] args)
        {
            calls.Add(new KeyValuePair<string, object[]>(methodName, args));
        }

        public T GetStatic<T>(string fieldName)
        {
            // Returns a new object named by the field rather than reading a static Java field as
            // Unity does, so only AndroidJavaObject types work for T, and any other type fails the
            // cast.
            return (T)(object)new AndroidJavaObject(fieldName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
