using System;
using System.IO;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// Sets the engine up for the game: Application's paths, the Rewired actions, the random seed,
    /// and one builder per scene (what Unity's build settings and scene files would hold).
    /// </summary>
    public static class Boot
    {
        public const int BootScene = 0;
        public const int MainScene = 1;
        public const int GameScene = 2;
        public const int EditorScene = 3;
        public const int LoginScene = 4;

        /// <summary>The settings in use (start.settings.json unless Init was given others).</summary>
        public static StartSettings Settings { get; private set; }

        private static bool actionsDefined;

        /// <summary>
        /// Sets streamingAssetsPath (the StreamingAssets folder beside the program),
        /// persistentDataPath (the given folder, or the settings' one when null), the Rewired
        /// actions, the random seed, and registers the scene builders. Does not load a scene.
        /// </summary>
        public static void Init(string persistentPath, StartSettings settings = null)
        {
            Settings = settings ?? StartSettings.Load();
            if (persistentPath == null) persistentPath = Settings.FullPersistentDataPath;
            persistentPath = Path.GetFullPath(persistentPath);
            Directory.CreateDirectory(persistentPath);

            Application.streamingAssetsPath = Path.Combine(StartSettings.ProgramDir, "StreamingAssets");
            Application.persistentDataPath = persistentPath;
            // StreamedSaves keeps its folder and the loaded save in statics: a new boot in the same
            // process (tests) starts from this folder, as a new process would.
            Scenes.Kit.SetStatic(typeof(StreamedSaves), "directoryInfo", new DirectoryInfo(Path.Combine(persistentPath, "Saves")));
            Scenes.Kit.SetStatic(typeof(StreamedSaves), "internalSave", null);

            if (!actionsDefined)
            {
                Rewired.ReInput.DefineActions(typeof(RewiredConsts.Action));
                actionsDefined = true;
            }

            UnityEngine.Random.InitState(Settings.randomSeed);

            EngineLoop.RegisterScene(BootScene, "Boot", Scenes.BootScene.Build);
            EngineLoop.RegisterScene(MainScene, "Main", Scenes.MainMenuScene.Build);
            EngineLoop.RegisterScene(GameScene, "Game", Scenes.GameScene.Build);
            EngineLoop.RegisterScene(EditorScene, "Editor", Scenes.EditorScene.Build);
            EngineLoop.RegisterScene(LoginScene, "Login", Scenes.LoginScene.Build);
        }

        /// <summary>
        /// For a new boot in the same process (tests): EngineLoop.Reset (every object goes, the
        /// prefab templates too), the loaders' load-once flags and the engine-asset databases they
        /// filled are cleared, so the next scene loads them again. The game data stays loaded.
        /// </summary>
        public static void Reset()
        {
            EngineLoop.Reset();
            foreach (Type loader in new[] { typeof(PrefabDatabase), typeof(ColorDatabase), typeof(FxDatabase),
                typeof(AnimationManager), typeof(SpriteBase) })
            {
                Scenes.Kit.SetStatic(loader, "loaded", false);
            }
            Database<NamedGameObject>.GetInstance().Clear();
            Database<NamedFxGameObject>.GetInstance().Clear();
            Database<NamedAnimationOverrideController>.GetInstance().Clear();
            Database<KeyColorPair>.GetInstance().Clear();
            Database<KeyGradientPair>.GetInstance().Clear();
            Database<KeyMaterialPair>.GetInstance().Clear();
            // Plain statics of the level that outlive its objects.
            Location.Instance = null;
            TimeManager.Instance = null;
            // What a new process would not have: input delegates of windows destroyed after the
            // InputManager, and error handlers of gone menus.
            ((System.Collections.IList)Scenes.Kit.Read(Rewired.ReInput.players.GetPlayer(0), "listeners")).Clear();
            Scenes.Kit.SetStatic(typeof(ExceptionHandler), "OnError", null);
            Commands.Reset();
        }

        /// <summary>Loads the first scene: Login when the settings show it, else the boot scene.</summary>
        public static void LoadFirstScene()
        {
            EngineLoop.LoadFirstScene(Settings != null && Settings.showLogin ? LoginScene : BootScene);
        }
    }
}
