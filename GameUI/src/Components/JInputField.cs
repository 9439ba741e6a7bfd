namespace GameUI.Components
{
    /// <summary>
    /// An input field that can hand its input to a half-screen editor in place of the built-in
    /// keyboard.
    /// </summary>
    public class JInputField : UnityEngine.UI.InputField
    {
        private System.Action<string[]> _openHalfScreen;

        public bool isEnableHalfScreenInput { get; set; }

        public void RegisterOpenHalfScreen(System.Action<string[]> openHalfScreen)
        {
            _openHalfScreen = openHalfScreen;
        }

        public override void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
        {
            if (isEnableHalfScreenInput && _openHalfScreen != null)
            {
                _openHalfScreen(new string[] { text });
                return;
            }
            base.OnSelect(eventData);
        }
    }
}
