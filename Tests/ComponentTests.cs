/*
 * Drives client components through their public members and engine messages, then checks the
 * transforms, images, texts and calls that come back. Frames are advanced with Engine.RunFrame,
 * and the test reads log output through Log. Each test builds its own objects.
 */
using System.Collections.Generic;
using System.IO;
using GameClient.Base;
using GameClient.Base.AniSystem;
using GameClient.Base.Component;
using GameClient.Base.ExtendComponent;
using GameLoader.Event;
using GameUI.Components;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ComponentTests : EngineTest
    {
        /// <summary>
        /// Passes when the squared distance is under 1e-6, so the vectors lie within 0.001 of each
        /// other.
        /// </summary>
        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).x * (expected - actual).x + (expected - actual).y * (expected - actual).y
                        + (expected - actual).z * (expected - actual).z < 1e-6, expected + " != " + actual);
        }

        /// <summary>
        /// Makes a child RectTransform of the given size under parent.
        /// </summary>
        private static RectTransform AddRect(string name, Transform parent, float width, float height)
        {
            var rect = new GameObject(name).AddComponent<RectTransform>();
            rect.SetParent(parent);
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }

        /// <summary>
        /// Each flag of SetTRS decides whether position, Y rotation or uniform scale is applied.
        /// The first call sets world position (1,2,3), which under a parent at x 10 is local
        /// (-9,2,3); a 90 degree Y turn points local forward along +x. The second call clears both
        /// flags, so only the scale changes, to 3.
        /// </summary>
        [Fact]
        public void AniActorSetsOnlyTheFlaggedParts()
        {
            var parent = new GameObject("Parent").transform;
            parent.localPosition = new Vector3(10, 0, 0);
            var actor = new GameObject("Actor").AddComponent<AniActor>();
            actor.transform.SetParent(parent);

            actor.SetTRS(true, 1, 2, 3, true, 90, true, 2);
            AssertNear(new Vector3(1, 2, 3), actor.transform.position);
            AssertNear(new Vector3(-9, 2, 3), actor.transform.localPosition);
            AssertNear(new Vector3(0, 90, 0), actor.transform.localEulerAngles);
            AssertNear(new Vector3(1, 0, 0), actor.transform.localRotation * new Vector3(0, 0, 1));
            AssertNear(new Vector3(2, 2, 2), actor.transform.localScale);

            actor.SetTRS(false, 5, 5, 5, false, 0, true, 3);
            AssertNear(new Vector3(1, 2, 3), actor.transform.position);
            AssertNear(new Vector3(0, 90, 0), actor.transform.localEulerAngles);
            AssertNear(new Vector3(3, 3, 3), actor.transform.localScale);
        }

        /// <summary>
        /// The offset (1,0,0), turned 90 degrees about Y, becomes (0,0,-1) and is doubled by the
        /// scale to (0,0,-2); added to the target at (1,2,3) it gives (1,2,1). UpdateFollow reports
        /// true only when it moved the effect, so it is false while the target stays put and after
        /// Release.
        /// </summary>
        [Fact]
        public void AniFxFollowsWithAnOffsetTurnedAndScaledByItself()
        {
            var target = new GameObject("Target").transform;
            target.localPosition = new Vector3(1, 2, 3);
            var fx = new GameObject("Fx").AddComponent<AniFx>();
            fx.transform.localRotation = Quaternion.Euler(0, 90, 0);
            fx.transform.localScale = new Vector3(2, 2, 2);

            fx.SetFollow(target, 1, 0, 0);
            Assert.True(fx.UpdateFollow());
            AssertNear(new Vector3(1, 2, 1), fx.transform.localPosition);
            Assert.False(fx.UpdateFollow());

            target.localPosition = new Vector3(0, 0, 0);
            Assert.True(fx.UpdateFollow());
            AssertNear(new Vector3(0, 0, -2), fx.transform.localPosition);

            fx.Release();
            target.localPosition = new Vector3(7, 7, 7);
            Assert.False(fx.UpdateFollow());
        }

        /// <summary>
        /// Activating the panel fits it to the canvas; the expected -100 and 50 match half the size
        /// differences (1280-1480)/2 and (820-720)/2. Each leg is 14 frames of 0.5 s, that is 7 s,
        /// with the left half at x -210, 0 and -210 while the right half is at 490, 0 and 490.
        /// </summary>
        [Fact]
        public void CloudPanelScalesToTheCanvasSweepsBackAndForthAndShowsItsBackground()
        {
            var canvas = new GameObject("Canvas").AddComponent<RectTransform>();
            canvas.sizeDelta = new Vector2(1480, 820);
            var panel = AddRect("Container_cloud", canvas, 1280, 720);
            var left = AddRect("Container_cloudleft", panel, 1000, 600);
            var right = AddRect("Container_cloudright", panel, 1000, 600);
            panel.gameObject.SetActive(false);
            var cloud = panel.gameObject.AddComponent<CloudPanel>();

            panel.gameObject.SetActive(true);
            AssertNear(new Vector3(-100, 50, 0), panel.localPosition);
            AssertNear(new Vector3(1.3125f, 1.3125f, 0), panel.localScale);
            Assert.Equal(new Vector2(140, -60), left.anchoredPosition);
            foreach (var expected in new[] { -210f, 0f, -210f })
            {
                for (int i = 0; i < 14; i++)
                {
                    Engine.RunFrame(0.5f);
                }
                Assert.Equal(expected, left.anchoredPosition.x);
                Assert.Equal(expected == 0 ? 0 : 490, right.anchoredPosition.x);
            }

            // After it is turned off and a 7 s frame passes, the left half is back at its start,
            // scaled 1.28 by 1.2, which is 1280/1000 by 720/600.
            panel.gameObject.SetActive(false);
            Engine.RunFrame(7);
            Assert.Equal(new Vector2(140, -60), left.anchoredPosition);
            AssertNear(new Vector3(1.28f, 1.2f, 0), left.localScale);

            panel.gameObject.SetActive(true);
            // With no file the load logs that cloudBg.png does not exist.
            cloud.LoadImageBg();
            Assert.Contains("cloudBg.png,Exists=False", Log);
            // The written bytes are enough for the loader to yield a 64 by 32 texture, which both
            // halves must show once a frame has run.
            var png = new byte[24];
            png[1] = (byte)'P';
            png[2] = (byte)'N';
            png[3] = (byte)'G';
            png[19] = 64;
            png[23] = 32;
            Directory.CreateDirectory(Application.persistentDataPath + "/RunResource");
            File.WriteAllBytes(Application.persistentDataPath + "/RunResource/cloudBg.png", png);
            cloud.LoadImageBg();
            Engine.RunFrame(0.1f);
            foreach (var image in new[] { left.GetComponent<Image>(), right.GetComponent<Image>() })
            {
                Assert.Equal(64, image.sprite.texture.width);
                Assert.Equal(32, image.sprite.texture.height);
            }
        }

        /// <summary>
        /// Trigger messages sent to the GameObject reach the matching delegate with the other
        /// collider; entering leaves the exit delegate uncalled.
        /// </summary>
        [Fact]
        public void BoxColliderTriggerPassesEnterAndExitOn()
        {
            var box = new GameObject("Box");
            box.AddComponent<BoxCollider>();
            var trigger = box.AddComponent<BoxColliderTrigger>();
            Collider entered = null;
            Collider exited = null;
            trigger.onTriggerEnter = collider => entered = collider;
            trigger.onTriggerExit = collider => exited = collider;
            var other = new GameObject("Other").AddComponent<BoxCollider>();

            box.SendMessage("OnTriggerEnter", other);
            Assert.Same(other, entered);
            Assert.Null(exited);
            box.SendMessage("OnTriggerExit", other);
            Assert.Same(other, exited);
        }

        /// <summary>
        /// GetShader is set to hand back a new Shader for any path. Execute then shows a 320 by 180
        /// RenderTexture through a material that carries the texture, the rim color and the vary
        /// vector, and the camera's target is reset to null afterwards.
        /// </summary>
        [Fact]
        public void BlurColorRimShowsAQuarterSizeCaptureThroughTheRimMaterial()
        {
            BlurColorRimComponent.GetShader = path => new Shader();
            var camera = new GameObject("MainCamera").AddComponent<Camera>();
            var rim = new GameObject("Panel").AddComponent<BlurColorRimComponent>();
            var image = rim.GetComponent<RawImage>();

            rim.Execute("panel");
            Assert.IsType<RenderTexture>(image.texture);
            Assert.Equal(320, image.texture.width);
            Assert.Equal(180, image.texture.height);
            Assert.Null(camera.targetTexture);
            Assert.Same(image.texture, image.material.GetTexture("_MainTex"));
            Assert.Equal(rim._RimColor, image.material.GetColor("_RimColor"));
            var vary = image.material.GetVector("_RimVary");
            Assert.Equal(new[] { 0.14f, 0.02f, 6.09f, 0.02f }, new[] { vary.x, vary.y, vary.z, vary.w });

            var captured = image.texture;
            // On the Windows player the image gets a Texture2D, and the earlier RenderTexture is
            // destroyed, so it compares equal to null.
            Application.platform = RuntimePlatform.WindowsPlayer;
            rim.Execute("panel");
            Assert.IsType<Texture2D>(image.texture);
            Assert.True(captured == null);

            // With no camera left, Execute keeps the texture already shown.
            Object.Destroy(camera.gameObject);
            var shown = image.texture;
            rim.Execute("panel");
            Assert.Same(shown, image.texture);
        }

        /// <summary>
        /// Before the platform is Android, selecting the field logs an OpenInputKeyboard exception;
        /// on Android it calls showEditBox with the current text and skips the base select, so the
        /// field is not focused. Messages sent to Driver then reach only the field that opened the
        /// editor, and stop once its agent is disabled.
        /// </summary>
        [Fact]
        public void HalfScreenInputOpensTheNativeEditBoxAndTakesItsMessages()
        {
            var driver = new GameObject("Driver").AddComponent<Driver>().gameObject;
            var input = new GameObject("Input");
            var field = input.AddComponent<JInputField>();
            var agent = input.AddComponent<HalfScreenInputAgent>();
            field.text = "hi";
            var other = new GameObject("Other").AddComponent<JInputField>();
            other.gameObject.AddComponent<HalfScreenInputAgent>();

            field.OnSelect(null);
            Assert.Contains("OpenInputKeyboard exception", Log);
            Application.platform = RuntimePlatform.Android;
            AndroidJavaObject.calls.Clear();
            field.OnSelect(null);
            Assert.Equal("showEditBox", AndroidJavaObject.calls[0].Key);
            Assert.Equal(new object[] { "hi" }, AndroidJavaObject.calls[0].Value);
            Assert.False(field.isFocused);

            driver.SendMessage("InputMessage", "abc");
            Assert.Equal("abc", field.text);
            Assert.Empty(other.text);
            driver.SendMessage("CommitInput", "done");
            Assert.Equal("done", field.text);
            agent.enabled = false;
            driver.SendMessage("InputMessage", "late");
            Assert.Equal("done", field.text);

            var voice = new Dictionary<string, string>
            {
                { "StartTalk", "VoiceEvent_start_talk" }, { "VoiceMessage", "VoiceEvent_message" },
                { "VoiceVolume", "VoiceEvent_volume" }, { "EndTalk", "VoiceEvent_end_talk" },
                { "PlayVoice", "VoiceEvent_play" }, { "TalkError", "VoiceEvent_error" }
            };
            // Each voice message is checked against its own event; StartTalk passes an empty
            // string in place of its argument.
            foreach (var pair in voice)
            {
                string received = null;
                CSEventDispatcher.instance.AddEventListener<string>(pair.Value, value => received = value);
                driver.SendMessage(pair.Key, "v");
                Assert.Equal(pair.Key == "StartTalk" ? string.Empty : "v", received);
            }
        }

        /// <summary>
        /// The prefab stays hidden until Show, which fills the label and the two default button
        /// labels. When the second button is hidden, the first moves from x 670 to 570. The first
        /// button calls back true, while the close and second buttons call back false; Close only
        /// hides the box.
        /// </summary>
        [Fact]
        public void ConfirmBoxShowsItsTextsAndCallsBackForEachButton()
        {
            var box = new ConfirmBox();
            var panel = box.prefab.transform.Find("Canvas/Container_ComfirmTipPanel");
            var results = new List<bool>();
            Assert.False(box.prefab.activeSelf);

            box.Show("Sure?", results.Add);
            Assert.True(box.prefab.activeSelf);
            Assert.Equal("Sure?", panel.Find("Label_txtContent").GetComponent<Text>().text);
            Assert.Equal("OK", panel.Find("Button_queding/label").GetComponent<Text>().text);
            Assert.Equal("Cancel", panel.Find("Button_quxiao/label").GetComponent<Text>().text);
            Assert.Equal(670, panel.Find("Button_queding").localPosition.x);
            Assert.Equal(new Vector2(440, -260), ((RectTransform)panel).anchoredPosition);
            panel.Find("Button_queding").GetComponent<Button>().onClick.Invoke();
            Assert.False(box.prefab.activeSelf);

            box.Show("Only OK", results.Add, "Yes", null, false);
            Assert.Equal("Yes", panel.Find("Button_queding/label").GetComponent<Text>().text);
            Assert.Equal(570, panel.Find("Button_queding").localPosition.x);
            Assert.False(panel.Find("Button_quxiao").gameObject.activeSelf);
            panel.Find("Button_guanbi").GetComponent<Button>().onClick.Invoke();

            box.Show("Again", results.Add);
            panel.Find("Button_quxiao").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(new[] { true, false, false }, results);

            box.Show("Closed", results.Add);
            box.Close();
            Assert.False(box.prefab.activeSelf);
        }
    }
}
