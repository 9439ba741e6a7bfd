/*
 * Splits one text element's content into width-limited fragments, each a child GameObject carrying
 * a UI Text component, so a line can keep requesting pieces until IsFinished. PopulateContent must
 * run first: it fills a TextGenerator with the content under the shared generation settings, and
 * DigestContent reads per-character widths and vertices from it. Each GetFragment call consumes
 * characters from _lastCharIndex onward, stopping at the available width or a newline, and with
 * rich text on wraps the piece in the tags left open by earlier fragments.
 */
namespace GameUI.TextEngine
{
    public class JTextElement : JContentElement
    {
        /// <summary>
        /// Shared by all instances so each element gets a distinct number for its fragment names.
        /// </summary>
        private static int _index;

        private int _elementIndex;

        /// <summary>
        /// Start of the next unconsumed character; equals Content.Length once everything is
        /// consumed.
        /// </summary>
        private int _lastCharIndex;

        protected string _fragmentContent;

        /// <summary>
        /// Measured width of the current fragment plus 2, or the full available width plus 2 when a
        /// newline ended it.
        /// </summary>
        protected float _fragmentWidth;

        private int _fragmentIndex;

        private bool _isLineBreak;

        /// <summary>
        /// Counts the newline that ended the fragment plus any newlines directly after it, and
        /// multiplies the fragment height.
        /// </summary>
        private int _lineBreakSignCount;

        /// <summary>
        /// Both preferred-size helpers return fixed values and ignore content.
        /// </summary>
        public static float GetTextPreferredWidth(string content)
        {
            return 20f;
        }

        public static float GetTextPreferredHeight(string content)
        {
            return 31f;
        }

        private UnityEngine.TextGenerator _textGenerator = new UnityEngine.TextGenerator();

        public JTextElement(string elementContent, JTextBlock textBlock) : base(elementContent, textBlock)
        {
            _elementIndex = _index++;
            _lastCharIndex = 0;
        }

        /// <summary>
        /// Throws if the generator rejects the content; GetFragment indexes the generator's
        /// characters and verts, so this has to come first.
        /// </summary>
        public override void PopulateContent()
        {
            if (!_textGenerator.Populate(Content, JTextBlock.textGenerationSettings))
            {
                throw new System.Exception(string.Format("Populate content {0} error!!", Content));
            }
        }

        /// <summary>
        /// Returns null when nothing printable was taken: content exhausted, availableWidth below
        /// the next character's width, or a fragment that is only a newline, which is still
        /// consumed.
        /// </summary>
        public override UnityEngine.GameObject GetFragment(UnityEngine.GameObject parent, float availableWidth)
        {
            DigestContent(availableWidth);
            if (string.IsNullOrEmpty(_fragmentContent))
            {
                return null;
            }

            var fragment = new UnityEngine.GameObject(GetFragmentName());

            JGameObjectHelper.AddToParent(fragment, parent);
            JGameObjectHelper.AddTopLeftRectTransform(fragment,
                                                      UnityEngine.Vector2.zero,
                                                      UnityEngine.Vector2.zero);
            AddFragmentComponent(fragment);
            JGameObjectHelper.ResizeRectTransform(fragment, GetFragmentSize());
            JGameObjectHelper.MoveRectTransform(fragment, GetFragmentPostion());
            return fragment;
        }

        /// <summary>
        /// The post-increment gives each call a new suffix, so calling it changes state.
        /// </summary>
        protected override string GetFragmentName()
        {
            return string.Format("textFragment_{0}_{1}",
                                 _elementIndex.ToString(),
                                 _fragmentIndex++);
        }

        protected override UnityEngine.Vector2 GetFragmentPostion()
        {
            return UnityEngine.Vector2.zero;
        }

        /// <summary>
        /// A newline-ended fragment takes the full width so the line counts as filled; with three
        /// consecutive newlines a measured height h becomes 3h.
        /// </summary>
        protected override UnityEngine.Vector2 GetFragmentSize()
        {
            if (!_isLineBreak)
            {
                return JTextBlock.GetTextContentSize(_fragmentContent);
            }
            UnityEngine.Vector2 size = JTextBlock.GetTextContentSize(_fragmentContent);
            size.x = _fragmentWidth;
            if (_lineBreakSignCount > 1)
            {
                size.y = _lineBreakSignCount*size.y;
            }
            return size;
        }

        protected virtual void AddFragmentComponent(UnityEngine.GameObject go)
        {
            var text = AddTextComponent(go);
            text.alignment = JTextBlock.textGenerationSettings.textAnchor;
            text.color = JTextBlock.textGenerationSettings.color;
            text.font = JTextBlock.textGenerationSettings.font;
            text.fontSize = JTextBlock.textGenerationSettings.fontSize;
            text.fontStyle = JTextBlock.textGenerationSettings.fontStyle;
            text.lineSpacing = JTextBlock.textGenerationSettings.lineSpacing;
            text.supportRichText = JTextBlock.textGenerationSettings.richText;
            string leftHtmlTag = string.Empty;
            string rightHtmlTag = string.Empty;
            // The prefix is read before the fragment updates the stack and the suffix after; with
            // <b> open, "x</b>y<i>z" becomes "<b>x</b>y<i>z</i>".
            if (JTextBlock.textGenerationSettings.richText)
            {
                leftHtmlTag = TextBlock.HtmlHelper.GetLeftTag();
                TextBlock.HtmlHelper.UpdateTagMatchStack(_fragmentContent);
                rightHtmlTag = TextBlock.HtmlHelper.GetRightTag();
            }
            // Overwrites _fragmentContent with the tagged text, which GetFragmentSize measures
            // next.
            _fragmentContent = string.Format("{0}{1}{2}", leftHtmlTag, _fragmentContent, rightHtmlTag);
            text.text = _fragmentContent;
        }

        protected virtual UnityEngine.UI.Text AddTextComponent(UnityEngine.GameObject go)
        {
            return go.AddComponent<UnityEngine.UI.Text>();
        }

        /// <summary>
        /// Adds each drawn glyph's charWidth until the next would pass availableWidth; widths 10,
        /// 10, 10 with 25 available consume two characters, width 20, then 22 after padding.
        /// </summary>
        protected void DigestContent(float availableWidth)
        {
            _fragmentContent = string.Empty;
            _fragmentWidth = 0;
            _isLineBreak = false;
            _lineBreakSignCount = 0;
            var i = _lastCharIndex;
            while (i < Content.Length && _fragmentWidth < availableWidth)
            {
                if (IsLineBreak(i))
                {
                    _fragmentWidth = availableWidth;
                    i++;
                    _isLineBreak = true;
                    break;
                }
                // Zero-width glyphs other than spaces are consumed without adding width.
                if (!IsValidateChar(i))
                {
                    i++;
                    continue;
                }
                // Generator arrays are indexed by content position, so they must come from
                // populating this same Content.
                var cw = _textGenerator.characters[i].charWidth;
                if (_fragmentWidth + cw > availableWidth)
                {
                    break;
                }
                _fragmentWidth += cw;
                i++;
            }
            if (i != _lastCharIndex)
            {
                var endCharIndex = i;
                // The consumed newline is left out of the substring.
                if (IsLineBreak(i - 1))
                {
                    endCharIndex = i - 1;
                }
                _fragmentContent = Content.Substring(_lastCharIndex, endCharIndex - _lastCharIndex);
                _lastCharIndex = i;
            }
            _fragmentWidth += 2f;

            if (_isLineBreak)
            {
                _lineBreakSignCount++;
                // Following newlines are counted but not consumed, so each of them ends a later
                // call at once with an empty fragment.
                for (var charIndex = _lastCharIndex; charIndex < Content.Length && IsLineBreak(charIndex); charIndex++)
                {
                    _lineBreakSignCount++;
                }
            }
        }

        /// <summary>
        /// verts hold four vertices per character; a quad whose top-left and top-right share an x
        /// is treated as not drawn.
        /// </summary>
        private bool IsValidateChar(int index)
        {
            if (IsBlank(index))
            {
                return true;
            }
            var topLeft = _textGenerator.verts[index*4];
            var topRight = _textGenerator.verts[index*4 + 1];
            if ((topRight.position - topLeft.position).x == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Spaces skip the quad check so their advance still counts toward the width.
        /// </summary>
        private bool IsBlank(int index)
        {
            if (Content.Substring(index, 1) == " ")
            {
                return true;
            }
            return false;
        }

        private bool IsLineBreak(int index)
        {
            if (Content.Substring(index, 1) == "\n")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True once every character, including trailing newlines, has been consumed.
        /// </summary>
        public override bool IsFinished
        {
            get { return _lastCharIndex == Content.Length; }
        }
    }
}
