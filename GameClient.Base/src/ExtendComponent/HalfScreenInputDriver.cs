/*
 * Turns messages from native code into CSEventDispatcher events. Each method takes its string
 * payload and triggers a named event: the input events are the ones HalfScreenInputAgent listens
 * for, and the voice events go out under their own names. None of these methods has a C# caller
 * here, since they are reached by name, so renaming one breaks the message that targets it.
 */
using UnityEngine;

namespace GameClient.Base.ExtendComponent
{
    //半屏输入组件的驱动器,主要用于接收Android的事件回调
    public class HalfScreenInputDriver : MonoBehaviour
    {
        private void InputMessage(string str)
        {
            GameLoader.Event.CSEventDispatcher.instance.TriggerEvent<string>("InputEvent_sdk_input_message", str);
        }

        private void CommitInput(string str)
        {
            GameLoader.Event.CSEventDispatcher.instance.TriggerEvent<string>("InputEvent_sdk_commit_message", str);
        }

        private void OnInputClick(string xy)
        {
            GameLoader.Event.CSEventDispatcher.instance.TriggerEvent<string>("InputEvent_sdk_on_input_click", xy);
        }

        private void CanelInput()
        {
            // Cancel takes no payload, so an empty string is sent to fit the event's string
            // signature. StartTalk does the same.
            GameLoader.Event.CSEventDispatcher.instance.TriggerEvent<string>("InputEvent_sdk_cancel_input", string.Empty);
        }

        private void StartTalk()
        {
            GameLoader.Event.CSEventDispatcher.instance.TriggerEvent<string>("VoiceEvent_start_talk", string.Empty);
        }

        private void VoiceMessage(string str)
        {
            GameLoader.Event.CSEventDispatcher.instance.TriggerEvent<string>("VoiceEvent_message", str);
        }

        private void VoiceVolume(string strVoiceVolume)
        {
            GameLoader.Event.CSEventDispatcher.instance.TriggerEvent<string>("VoiceEvent_volume", strVoiceVolume);
        }

        private void EndTalk(string str)
        {
            GameLoader.Event.CSEventDispatcher.instance.TriggerEvent<string>("VoiceEvent_end_talk", str);
        }

        private void PlayVoice(string path)
        {
            GameLoader.Event.CSEventDispatcher.instance.TriggerEvent<string>("VoiceEvent_play", path);
        }

        private void TalkError(string errorId)
        {
            GameLoader.Event.CSEventDispatcher.instance.TriggerEvent<string>("VoiceEvent_error", errorId);
        }
    }
}
