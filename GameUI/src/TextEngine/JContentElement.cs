namespace GameUI.TextEngine
{
    /// <summary>
    /// One piece of a text block's content, laid out across lines as fragments.
    /// </summary>
    public abstract class JContentElement
    {
        protected JContentElement(string content, JTextBlock textBlock)
        {
            Content = content;
            TextBlock = textBlock;
        }

        public string Content { get; private set; }

        public JTextBlock TextBlock { get; private set; }

        public abstract void PopulateContent();

        /// <summary>
        /// The next fragment under parent, no wider than availableWidth; null when none fits.
        /// </summary>
        public abstract UnityEngine.GameObject GetFragment(UnityEngine.GameObject parent, float availableWidth);

        protected abstract string GetFragmentName();

        protected abstract UnityEngine.Vector2 GetFragmentPostion();

        protected abstract UnityEngine.Vector2 GetFragmentSize();

        public abstract bool IsFinished { get; }
    }
}
