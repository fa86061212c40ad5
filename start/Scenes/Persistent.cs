using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Start.Scenes
{
    /// <summary>
    /// The objects the main menu scene holds that live on across scenes (DontDestroyOnLoad): the
    /// InputManager with the EventSystem, and the data loaders (PrefabDatabase, ColorDatabase,
    /// FxDatabase, AnimationManager, SpriteBase). The main menu makes them; the level and editor
    /// scenes make them too when they are loaded first (a test or `scene Game`), as the loaders
    /// load once and keep the first.
    /// </summary>
    public static class Persistent
    {
        /// <summary>Creates what is missing; returns the roots to activate (in order).</summary>
        public static List<GameObject> Ensure()
        {
            var roots = new List<GameObject>();

            // Resources/GamepadIcons: the pictures of the gamepad prompts' buttons (blank art).
            if (Resources.Load<GamepadIcons>("GamepadIcons") == null) Resources.Register("GamepadIcons", new GamepadIcons());

            if (!StreamingAssetManager.DoesInstanceExist() && Kit.FindRoot("StreamingAssetManager") == null)
            {
                GameObject data = Kit.Root("StreamingAssetManager");
                data.AddComponent<StreamingAssetManager>();
                roots.Add(data);
            }

            if (!InputManager.DoesInstanceExist() && Kit.FindRoot("InputManager") == null)
            {
                GameObject input = Kit.Root("InputManager");
                input.AddComponent<EventSystem>();
                input.AddComponent<InputManager>();
                roots.Add(input);
            }

            if (Kit.FindRoot("Databases") == null)
            {
                GameObject db = Kit.Root("Databases");

                PrefabDatabase prefabs = db.AddComponent<PrefabDatabase>();
                prefabs.prefabs = Prefabs.Views();

                ColorDatabase colors = db.AddComponent<ColorDatabase>();
                ColorsFile file = ReadColors();
                colors.colors = file.colors ?? new KeyColorPair[0];
                colors.gradients = file.gradients ?? new KeyGradientPair[0];
                colors.materials = file.materials ?? new KeyMaterialPair[0];

                FxDatabase fx = db.AddComponent<FxDatabase>();
                Kit.Wire(fx, "fxBase", Prefabs.Fx());

                AnimationManager animations = db.AddComponent<AnimationManager>();
                Kit.Wire(animations, "animationOverridesBase", AnimatorControllers());

                SpriteBase sprites = db.AddComponent<SpriteBase>();
                Kit.Wire(sprites, "sprites", SpriteNames().Select(n => new Sprite { name = n }).ToList());

                roots.Add(db);
            }
            return roots;
        }

        /// <summary>StreamingAssets/Colors.json: { "colors": [...], "gradients": [...], "materials": [...] }.</summary>
        private class ColorsFile
        {
            public KeyColorPair[] colors;
            public KeyGradientPair[] gradients;
            public KeyMaterialPair[] materials;
        }

        private static ColorsFile ReadColors()
        {
            string path = Path.Combine(Application.streamingAssetsPath, "Colors.json");
            if (!File.Exists(path))
            {
                Debug.LogWarning("[Start] no " + path);
                return new ColorsFile();
            }
            return JsonConvert.DeserializeObject<ColorsFile>(File.ReadAllText(path)) ?? new ColorsFile();
        }

        /// <summary>
        /// One (blank) override controller per name the data asks for: character skins, weapon and
        /// truck animators, room devices ("&lt;room baseSpriteName&gt;_0").
        /// </summary>
        private static List<AnimatorOverrideController> AnimatorControllers()
        {
            var names = DataNames.Of("characterSkin", "animatorName", "spriteName", "truckSkins");
            foreach (string room in DataNames.Of("baseSpriteName"))
            {
                names.Add(room + "_0");
            }
            // A room's upgrade devices: "<baseSpriteName>_<n>" for its n-th available upgrade.
            foreach (string file in Directory.GetFiles(Path.Combine(Application.streamingAssetsPath, "Data", "RoomData"), "*.json"))
            {
                var room = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file));
                int upgrades = room["availabaleUpgrades"] is Newtonsoft.Json.Linq.JArray list ? list.Count : 0;
                for (int i = 1; i <= upgrades; i++) names.Add(room["baseSpriteName"] + "_" + i);
            }
            return names.Distinct().Select(n => new AnimatorOverrideController { name = n }).ToList();
        }

        /// <summary>
        /// SpriteBase's sprites (blank, by name): the room and cell sprites the data names with
        /// the variants the code derives from them, item and product images, and the few names
        /// the code holds.
        /// </summary>
        private static List<string> SpriteNames()
        {
            var names = new List<string> { "calm", "depressed", "frame", "checkbox", "green", "purple", "brown", "white" };
            foreach (string b in DataNames.Of("baseSpriteName"))
            {
                names.Add(b);
                names.Add(b.Replace("_hall", "_hall-upper"));
                names.Add(b + "_preview_0");
                names.Add(b + "_foreground_0");
                names.Add(b + "_locked_0");
                for (int i = 0; i < 4; i++) names.Add(b + "_background_" + i);
                names.Add("brush_" + (b.Contains("_") ? b.Substring(0, b.IndexOf('_')) : b));
            }
            foreach (string g in DataNames.Of("groupSpriteName")) names.Add("brush_" + g);
            // Notifications of the event chains show their text id as their icon.
            names.AddRange(DataNames.Of("iconName", "imageName", "viewName", "Preview", "text"));
            foreach (string skin in DataNames.Of("characterSkin")) names.Add(skin + "_idle_0");
            foreach (string t in DataNames.Of("spriteName", "truckSkins"))
            {
                names.Add(t + "_move_0");
                names.Add(t + "_move_00");
            }
            return names.Distinct().ToList();
        }

        /// <summary>The cursor manager of a scene, with the "default" cursor.</summary>
        public static CursorManager Cursor(GameObject go)
        {
            CursorManager cursor = go.AddComponent<CursorManager>();
            cursor.cursors = new[] { new KeyCursorPair { key = "default", texture = new Texture2D(1, 1) } };
            return cursor;
        }
    }
}
