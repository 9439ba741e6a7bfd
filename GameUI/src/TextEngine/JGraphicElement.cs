/*
 * A fixed-size graphic goes onto a line whole or not at all. GetFragment returns null when the
 * width exceeds the space left, so the text block can open a new line; when the graphic fits,
 * GetFragment adds an Image child and marks the element placed. IsFinished turns true once it is
 * placed or after Abort, which can end a graphic that no line can hold.
 */
namespace GameUI.TextEngine
{
    /// <summary>
    /// An inline graphic of a fixed size, placed whole as one Image fragment.
    /// </summary>
    public class JGraphicElement : JContentElement
    {
        /// <summary>
        /// Shared by every graphic element, so names run graphicFragment_0, graphicFragment_1 and
        /// so on across blocks.
        /// </summary>
        private static int _index;

        private UnityEngine.Vector2 _size;

        private bool _isPlaced;

        private bool _isAborted;

        public JGraphicElement(UnityEngine.Vector2 size, JTextBlock textBlock) : base(string.Empty, textBlock)
        {
            _size = size;
        }

        public override void PopulateContent()
        {
            // Clears the placement so the same element can be laid out again; an abort is kept.
            _isPlaced = false;
        }

        public bool CheckIsOutOfLineWidth(float lineWidth)
        {
            // A 120-wide graphic on a 100-wide line gives true, since it could never fit even on
            // an empty line.
            return _size.x > lineWidth;
        }

        public void Abort()
        {
            _isAborted = true;
        }

        public override UnityEngine.GameObject GetFragment(UnityEngine.GameObject parent, float availableWidth)
        {
            if (_size.x > availableWidth)
            {
                return null;
            }
            var fragment = new UnityEngine.GameObject(GetFragmentName());
            JGameObjectHelper.AddToParent(fragment, parent);
            JGameObjectHelper.AddTopLeftRectTransform(fragment, GetFragmentPostion(), GetFragmentSize());
            fragment.AddComponent<UnityEngine.UI.Image>();
            _isPlaced = true;
            return fragment;
        }

        protected override string GetFragmentName()
        {
            return string.Format("graphicFragment_{0}", _index++);
        }

        protected override UnityEngine.Vector2 GetFragmentPostion()
        {
            return UnityEngine.Vector2.zero;
        }

        protected override UnityEngine.Vector2 GetFragmentSize()
        {
            return _size;
        }

        public override bool IsFinished
        {
            get { return _isPlaced || _isAborted; }
        }
    }
}
