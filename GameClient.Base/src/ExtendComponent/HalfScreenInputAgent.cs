/*
 * Connects a JInputField to a native half-screen edit box. When the field asks to open one, this
 * agent marks itself as the open agent and asks the current Android activity to show the box.
 * Native text then arrives as dispatcher events, which every enabled agent hears, but only the
 * marked agent writes into its field. Listening starts on enable and stops on disable.
 */
using System;
using GameUI.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameClient.Base.ExtendComponent
{
    //半屏输入组件的代理,主要用于接收原生发过来的事件
    public class HalfScreenInputAgent : MonoBehaviour
    {
        /// <summary>
        /// The agent relies on a JInputField on the same object; without one it logs an error and
        /// never opens the half screen, so it takes no native text.
        /// </summary>
        private JInputField inputField;

        /// <summary>
        /// The agent whose field opened the half screen last; only it takes the native text.
        /// </summary>
        private static HalfScreenInputAgent _openedAgent;

        protected void Awake()
        {
            inputField = base.transform.GetComponent<JInputField>();
            if (inputField == null)
            {
                GameLoader.GameLog.instance.Error("Can not find KInputField Component in this game object !!!");
                return;
            }
            // OpenHalfScreen is handed to the field as its opening callback, and half-screen input
            // is switched on for it.
            inputField.RegisterOpenHalfScreen(OpenHalfScreen);
            inputField.isEnableHalfScreenInput = true;
        }

        protected void OnEnable()
        {
            AddEventListener();
        }

        protected void OnDisable()
        {
            RemoveEventListener();
        }

        private void AddEventListener()
        {
            GameLoader.Event.CSEventDispatcher.instance.AddEventListener<string>("InputEvent_sdk_input_message", OnInputMessage);
            GameLoader.Event.CSEventDispatcher.instance.AddEventListener<string>("InputEvent_sdk_commit_message", OnCommitInput);
            GameLoader.Event.CSEventDispatcher.instance.AddEventListener<string>("InputEvent_sdk_on_input_click", OnClickInput);
            GameLoader.Event.CSEventDispatcher.instance.AddEventListener<string>("InputEvent_sdk_cancel_input", OnCancelInput);
        }

        private void RemoveEventListener()
        {
            GameLoader.Event.CSEventDispatcher.instance.RemoveEventListener<string>("InputEvent_sdk_input_message", OnInputMessage);
            GameLoader.Event.CSEventDispatcher.instance.RemoveEventListener<string>("InputEvent_sdk_commit_message", OnCommitInput);
            GameLoader.Event.CSEventDispatcher.instance.RemoveEventListener<string>("InputEvent_sdk_on_input_click", OnClickInput);
            GameLoader.Event.CSEventDispatcher.instance.RemoveEventListener<string>("InputEvent_sdk_cancel_input", OnCancelInput);
        }

        /*当输入框内容改变时,Android会发送过来一个onInputMessage*/
        private void OnInputMessage(string str)
        {
            // Live edits and the final commit both overwrite the whole field text with the native
            // string. A disabled agent receives neither, because it has removed its listeners.
            if (_openedAgent == this)
            {
                inputField.text = str;
            }
        }

        /*点击Send时会发送这个str,这个str就是EditText中的内容*/
        private void OnCommitInput(string str)
        {
            if (_openedAgent == this)
            {
                inputField.text = str;
            }
        }

        /*当点击EditText,Android会发送一个OnInputClick，将EditText左上角的坐标发送过来*/
        private void OnClickInput(string xy)
        {
        }

        private void OnCancelInput(string str)
        {
           
        }

        protected void OnDestroy()
        {
            if (inputField != null)
            {
                inputField = null;
            }
        }
        private void OpenHalfScreen(string[] initValues)
        {
            // The open mark is set before the native call, so text events that arrive right after
            // already reach this agent. The mark stays set until another agent opens.
            _openedAgent = this;
            try
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                // showEditBox receives the field's initial values as a string array. Any failure
                // is logged with its stack trace and is not rethrown.
                jo.Call("showEditBox", initValues);
            }
            catch (Exception e)
            {
                Debug.LogError("OpenInputKeyboard exception = " + e.StackTrace);
            }
        }
    }
}
