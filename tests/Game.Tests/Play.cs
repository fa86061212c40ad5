using System;
using System.IO;
using Start;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Boots the start once per test run, in a save folder of its own; each test then loads the
    /// scene it needs through the start's own builders and drives it with typed commands.
    /// </summary>
    public static class Play
    {
        public static readonly string SaveDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        public static StringWriter Output = new StringWriter();
        private static bool booted;

        /// <summary>A fresh boot (every object gone, no save on disk), then the scene loaded.</summary>
        public static void Scene(int buildIndex)
        {
            if (!booted)
            {
                Boot.Init(SaveDir);
                booted = true;
            }
            Boot.Reset();
            ClearSave();
            Output = new StringWriter();
            Commands.Out = Output;
            EngineLoop.LoadFirstScene(buildIndex);
            Commands.RunFrames(2);
        }

        /// <summary>Deletes save.json and drops StreamedSaves' cached copy and folder state.</summary>
        public static void ClearSave()
        {
            string saves = Path.Combine(SaveDir, "Saves");
            if (Directory.Exists(saves)) Directory.Delete(saves, true);
            Start.Scenes.Kit.SetStatic(typeof(StreamedSaves), "directoryInfo", new DirectoryInfo(saves));
            Start.Scenes.Kit.SetStatic(typeof(StreamedSaves), "internalSave", null);
        }

        /// <summary>Runs typed commands, one a line; fails the test on an "error:" line.</summary>
        public static string Run(params string[] lines)
        {
            var before = Output.ToString().Length;
            int errors = Commands.Errors;
            foreach (string line in lines) Commands.Run(line);
            string said = Output.ToString().Substring(before);
            Assert.True(Commands.Errors == errors, said);
            return said;
        }

        public static T Get<T>(string path) where T : Component
        {
            GameObject go = Commands.Find(path);
            Assert.True(go != null, "no object at " + path);
            return go.GetComponent<T>();
        }

        public static string Text(string path)
        {
            return Get<UnityEngine.UI.Text>(path).text;
        }
    }

    /// <summary>
    /// Fails each test in which a frame threw: the engine only logs such an exception, as Unity does.
    /// </summary>
    public abstract class FailsOnThrow : IDisposable
    {
        private readonly System.Collections.Generic.List<string> thrown = new System.Collections.Generic.List<string>();

        protected FailsOnThrow()
        {
            EngineLoop.UnhandledException += OnThrown;
        }

        private void OnThrown(string message, string stack)
        {
            thrown.Add(message + "\n" + stack);
        }

        public virtual void Dispose()
        {
            EngineLoop.UnhandledException -= OnThrown;
            Assert.True(thrown.Count == 0, string.Join("\n", thrown));
        }
    }
}
