/*
 * Lays content elements into lines of one width under a GameObject named "textBlock". Layout keeps
 * asking the current line for fragments until each element is finished, and opens a new line when
 * a fragment fails on a line that already holds something. It then sizes the block to the line
 * width and the lines' total height. Lines stack downward with negative y, and the text settings
 * and generator are static, shared by every block.
 */
namespace GameUI.TextEngine
{
    /// <summary>
    /// Lays its elements out in lines of a given width, each line under the one before.
    /// </summary>
    public class JTextBlock
    {
        /// <summary>
        /// Changing these settings changes how text is measured for every block.
        /// </summary>
        public static UnityEngine.TextGenerationSettings textGenerationSettings = new UnityEngine.TextGenerationSettings
        {
            color = UnityEngine.Color.white,
            fontSize = 20,
            lineSpacing = 1,
            richText = true,
            textAnchor = UnityEngine.TextAnchor.UpperLeft
        };

        private static UnityEngine.TextGenerator _textGenerator = new UnityEngine.TextGenerator();

        private float _lineWidth;

        public JTextBlock(float lineWidth)
        {
            _lineWidth = lineWidth;
            HtmlHelper = new JHtmlHelper();
            GameObject = new UnityEngine.GameObject("textBlock");
            JGameObjectHelper.AddTopLeftRectTransform(GameObject, UnityEngine.Vector2.zero, UnityEngine.Vector2.zero);
            Lines = new System.Collections.Generic.List<JTextLine>();
        }

        public UnityEngine.GameObject GameObject { get; private set; }

        public JHtmlHelper HtmlHelper { get; private set; }

        public System.Collections.Generic.List<JTextLine> Lines { get; private set; }

        /// <summary>
        /// Measures the content's preferred width and height under the shared settings.
        /// </summary>
        public static UnityEngine.Vector2 GetTextContentSize(string content)
        {
            return new UnityEngine.Vector2(_textGenerator.GetPreferredWidth(content, textGenerationSettings),
                                           _textGenerator.GetPreferredHeight(content, textGenerationSettings));
        }

        public void Layout(params JContentElement[] elements)
        {
            HtmlHelper.Reset();
            var line = AddLine();
            foreach (var element in elements)
            {
                element.PopulateContent();
                while (!element.IsFinished)
                {
                    // No room left on a line that holds something: go on in a new line.
                    if (line.CreateFragment(element) == null && line.Width > 0)
                    {
                        line = AddLine();
                    }
                }
            }
            JGameObjectHelper.ResizeRectTransform(GameObject, new UnityEngine.Vector2(_lineWidth, -line.Position.y + line.Height));
        }

        private JTextLine AddLine()
        {
            float y = 0;
            if (Lines.Count > 0)
            {
                var last = Lines[Lines.Count - 1];
                // Each line starts where the one above ends: the first at 0 and 24 high puts the
                // next at -24.
                y = last.Position.y - last.Height;
            }
            var line = new JTextLine(this, _lineWidth);
            JGameObjectHelper.AddToParent(line.GameObject, GameObject);
            line.Position = new UnityEngine.Vector2(0, y);
            Lines.Add(line);
            return line;
        }
    }
}
