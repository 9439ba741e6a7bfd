// The host program. "check" does the engine's part for the client: the platform, the data
// paths, the Driver object and the frames, with the dialog answered from the console.
// "text" lays out a rich text with the GameUI text engine and prints its lines.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using GameClient.Base;
using GameUI.TextEngine;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Order matches the console choices, so choice n clicks index n - 1.
        /// </summary>
        private static readonly string[] _buttons = { "Button_queding", "Button_quxiao", "Button_guanbi" };

        public static int Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "text")
            {
                // The width is parsed with the invariant culture, so "12.5" works everywhere. Bad
                // input throws.
                PrintLayout(float.Parse(args[1], CultureInfo.InvariantCulture), args[2]);
                return 0;
            }
            if (args.Length >= 1 && args[0] == "check")
            {
                // The platform must be a RuntimePlatform name with matching case, and it also
                // names the data/<platform> folder.
                return RunCheck(args.Length > 1 ? args[1] : "LinuxPlayer");
            }
            Console.WriteLine("usage: Example text <width> <rich text> | Example check [platform]");
            return 2;
        }

        private static void PrintLayout(float width, string content)
        {
            var block = new JTextBlock(width);
            block.Layout(new JTextElement(content, block));
            foreach (var line in block.Lines)
            {
                Console.WriteLine("{0} at {1} size ({2}, {3})", line.GameObject.name, line.Position, line.Width, line.Height);
                var lineTransform = line.GameObject.transform;
                for (int i = 0; i < lineTransform.childCount; i++)
                {
                    var fragment = (RectTransform)lineTransform.GetChild(i);
                    Console.WriteLine("  {0} at {1} size {2}: {3}", fragment.name, fragment.anchoredPosition,
                                      fragment.sizeDelta, fragment.GetComponent<Text>().text);
                }
            }
        }

        private static int RunCheck(string platform)
        {
            Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform);
            var root = Path.Combine(AppContext.BaseDirectory, "data", platform);
            Application.persistentDataPath = root + "/persistent";
            Application.dataPath = root + "/Game/Assets";
            // Built from dataPath, so dataPath must be set first. All paths are set before the
            // Driver is created.
            Application.streamingAssetsPath = Application.dataPath + "/StreamingAssets";
            bool isQuit = false;
            Application.quitting += () => isQuit = true;

            var driver = new GameObject("Driver").AddComponent<Driver>();
            while (!isQuit && !driver.isUpdated)
            {
                // A fixed 1/60 step with a 16 ms sleep, whatever time really passes.
                Engine.RunFrame(1 / 60f);
                Thread.Sleep(16);
                var box = GameObject.Find("ConfirmBox");
                if (box != null)
                {
                    Answer(box.transform.Find("Canvas/Container_ComfirmTipPanel"));
                }
            }
            Console.WriteLine(driver.isUpdated ? "Update check done." : "Quit.");
            // Exit codes: 0 means the update check is done, 1 means quit, 2 means usage.
            return driver.isUpdated ? 0 : 1;
        }

        private static void Answer(Transform panel)
        {
            Console.WriteLine("[ConfirmBox] " + panel.Find("Label_txtContent").GetComponent<Text>().text);
            Console.Write("1: {0}", panel.Find("Button_queding/label").GetComponent<Text>().text);
            // Choice 2 is listed only when Button_quxiao is active.
            if (panel.Find("Button_quxiao").gameObject.activeSelf)
            {
                Console.Write("  2: {0}", panel.Find("Button_quxiao/label").GetComponent<Text>().text);
            }
            Console.Write("  3: Close > ");
            var answer = Console.ReadLine();
            int choice;
            // End of input counts as Close, so piped input cannot block the loop forever.
            if (answer == null)
            {
                choice = 3;
            }
            else if (!int.TryParse(answer, out choice) || choice < 1 || choice > 3)
            {
                // An invalid answer clicks nothing. The box is found again next frame and asked
                // again.
                return;
            }
            panel.Find(_buttons[choice - 1]).GetComponent<Button>().onClick.Invoke();
        }
    }
}
