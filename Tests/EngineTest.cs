using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts on an empty scene, a desktop player and data paths of its own, with the
    /// log captured.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        private readonly TextWriter _console = Console.Out;

        private readonly StringWriter _log = new StringWriter();

        protected readonly string root = Path.Combine(Path.GetTempPath(), "GameClientTests", Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Engine.Reset();
            Application.platform = RuntimePlatform.LinuxPlayer;
            Application.persistentDataPath = root + "/persistent";
            Application.dataPath = root + "/Game/Assets";
            Application.streamingAssetsPath = Application.dataPath + "/StreamingAssets";
            Console.SetOut(_log);
        }

        protected string Log { get { return _log.ToString(); } }

        protected static void RunUntil(Func<bool> isDone)
        {
            // The wait is capped at 20 seconds of wall-clock time. Each pass runs one 0.1 second
            // frame, then sleeps 5 ms so work on other threads can advance.
            var end = DateTime.Now.AddSeconds(20);
            while (!isDone())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Engine.RunFrame(0.1f);
                Thread.Sleep(5);
            }
        }

        public virtual void Dispose()
        {
            Console.SetOut(_console);
            Engine.Reset();
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }
    }
}
