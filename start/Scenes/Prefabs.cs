using System;
using System.Collections.Generic;
using System.Linq;
using Torretix.UI;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// The prefabs of the Unity project that the code reaches: view prefabs by name (PrefabDatabase,
    /// FxDatabase, Resources) and item prefabs held in window fields. Each is a prefab template
    /// (Kit.Prefab, EngineLoop.NewPrefab), made once and kept across scenes.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>A prefab template holding component T (widget fields filled).</summary>
        public static T Make<T>(string name) where T : Component
        {
            GameObject go = Kit.Prefab(name);
            T c = go.GetComponent<T>();
            if (c == null)
            {
                c = go.AddComponent<T>();
                Kit.FillWidgets(c);
            }
            return c;
        }

        /// <summary>A prefab template with engine components on its root first (the item reads them with GetComponent), then T.</summary>
        public static T Item<T>(string name, params Type[] components) where T : Component
        {
            if (!Kit.HasPrefab(name))
            {
                GameObject go = Kit.Prefab(name);
                foreach (Type t in components) go.AddComponent(t);
            }
            return Make<T>(name);
        }

        /// <summary>A prefab template with engine components only.</summary>
        public static GameObject Plain(string name, params Type[] components)
        {
            bool made = Kit.HasPrefab(name);
            GameObject go = Kit.Prefab(name);
            if (!made)
            {
                foreach (Type t in components) go.AddComponent(t);
            }
            return go;
        }

        // ------------------------------------------------------------ PrefabDatabase

        /// <summary>Every view prefab the code looks up in Database&lt;NamedGameObject&gt; by name.</summary>
        public static List<GameObject> Views()
        {
            var list = new List<GameObject>();

            list.Add(Make<BuildingView>("BuildingView").gameObject);
            list.Add(CharacterView());
            list.Add(TruckView());
            list.Add(Plain("storagableCellView", typeof(SpriteRenderer)));

            GameObject background = Kit.Prefab("BackgroundView");
            if (background.GetComponent<LocationBackground>() == null)
            {
                background.AddComponent<LocationBackground>();
                CloudsGenerator clouds = background.AddComponent<CloudsGenerator>();
                clouds.cloudPrefabs = new[] { Cloud() };
                clouds.baseGenerateInterval = 20f;
                clouds.generateIntervalRandomize = 10f;
                clouds.baseMoveSpeed = 0.05f;
                clouds.speedRandomize = 0.05f;
                clouds.baseAppearSpeed = 2f;
                clouds.appearSpeedRandomize = 1f;
                clouds.minXDistance = 1f;
                clouds.minYDistance = 0.2f;
                clouds.topLeft = new Vector3(-6f, 3f, 0f);
                clouds.bottomRight = new Vector3(6f, 1.5f, 0f);
                clouds.parentObject = background.transform;
                clouds.generatedCloudList = new List<Cloud>();
            }
            list.Add(background);
            if (!Kit.HasPrefab("BackgroundLayer")) Kit.Prefab("BackgroundLayer").AddComponent<ParallaxEffect>();
            list.Add(Make<BackgroundLayerComposer>("BackgroundLayer").gameObject);

            list.Add(Make<GroundCellView>("groundCell").gameObject);
            list.Add(Make<RoomViewController>("roomView").gameObject);
            list.Add(ProgressBar());
            list.Add(Make<CellProgressView>("buildingProgress").gameObject);
            list.Add(Make<EntranceDoor>("entranceDoor").gameObject);
            list.Add(Make<RoomElectricityConsumptionView>("roomElectricityConsumptionView").gameObject);
            list.Add(Plain("digTileView", typeof(SpriteRenderer)));
            list.Add(Plain("fogView", typeof(SpriteRenderer)));
            list.Add(Plain("visibleCell", typeof(SpriteRenderer)));
            list.Add(Plain("slideDoorView", typeof(SpriteRenderer)));
            list.Add(Plain("roomSelection", typeof(SpriteRenderer)));
            list.Add(Plain("roomSelectionForCharacter", typeof(SpriteRenderer)));
            list.Add(Plain("charSelection", typeof(SpriteRenderer)));
            list.Add(Plain("roomDeviceView", typeof(SpriteRenderer), typeof(Animator)));
            for (int size = 1; size <= 6; size++)
            {
                list.Add(Plain("roomShadow" + size, typeof(SpriteRenderer)));
                list.Add(Plain("roomLamp" + size, typeof(SpriteRenderer), typeof(Animator)));
            }
            // One per product (StoragableType 1..4, as Junkie names them).
            for (int type = 1; type <= 4; type++)
            {
                list.Add(Plain("Fx_bubbles_" + type, typeof(ParticleSystem), typeof(ParticleSystemRenderer)));
            }
            // The weathers the background editor offers, and any other the data names.
            foreach (string weather in DataNames.Of("weatherEffect").Union(new[] { "Fx_Rain", "Fx_Snow" }))
            {
                list.Add(Plain(weather, typeof(ParticleSystem)));
            }

            list.Add(WorldEditorBuildingView());
            list.Add(Plain("WorldEditorEdge", typeof(SpriteRenderer)));
            list.Add(Make<StorageEditorPreview>("StorageEditorPreview").gameObject);
            list.Add(Make<MoneyStorageEditorPreview>("MoneyStorageEditorPreview").gameObject);
            return list;
        }

        /// <summary>The person: body animator, state machine, HUD (enabled by Character.Setup), fighter.</summary>
        public static GameObject CharacterView()
        {
            if (Kit.HasPrefab("CharacterView")) return Kit.Prefab("CharacterView");
            GameObject go = Kit.Prefab("CharacterView");
            go.AddComponent<BoxCollider>();
            Kit.AddW<Character2dAnimator>(go);
            go.AddComponent<CharacterStateMachine>();
            go.AddComponent<Character>();
            go.AddComponent<Fighter>();
            go.AddComponent<ThoughtController>();
            CharacterHUD hud = Kit.AddW<CharacterHUD>(go);
            hud.enabled = false;
            return go;
        }

        public static GameObject TruckView()
        {
            if (Kit.HasPrefab("TruckView")) return Kit.Prefab("TruckView");
            GameObject go = Kit.Prefab("TruckView");
            go.AddComponent<BoxCollider>();
            Kit.AddW<TruckView>(go);
            return go;
        }

        public static Cloud Cloud()
        {
            return Make<Cloud>("Cloud");
        }

        /// <summary>"progressBar": the bar sits on a child (callers use GetComponentInChildren).</summary>
        public static GameObject ProgressBar()
        {
            if (Kit.HasPrefab("progressBar")) return Kit.Prefab("progressBar");
            GameObject go = Kit.Prefab("progressBar");
            Kit.Child<SlicedProgressBar>(go, "bar");
            return go;
        }

        public static GameObject WorldEditorBuildingView()
        {
            if (Kit.HasPrefab("WorldEditorBuildingView")) return Kit.Prefab("WorldEditorBuildingView");
            WorldEditorBuildingView view = Make<WorldEditorBuildingView>("WorldEditorBuildingView");
            Kit.Wire(view, "characterViewPrefab", Make<WorldEditorCharacterView>("WorldEditorCharacterView").gameObject);
            // The fraction picker: one option per fraction id (0 neutral, 1 player, 2..4 AI).
            CustomDropdown fraction = (CustomDropdown)Kit.Read(view, "fraction");
            GameObject options = Kit.Child(fraction.gameObject, "optionsGO");
            options.SetActive(false);
            Kit.Wire(fraction, "optionsGO", options);
            Kit.Wire(fraction, "itemGO", Make<CustomDropdownItem>("CustomDropdownItem").gameObject);
            Kit.Wire(fraction, "options", new[] { "Neutral", "Player", "AI 1", "AI 2", "AI 3" }
                .Select(t => new Dropdown.OptionData(t)).ToArray());

            // Expand(0..7): grow up, right, down, left, then shrink the same sides.
            var expand = new List<GameObject>();
            for (int i = 0; i < 8; i++) expand.Add(Kit.Child(view.gameObject, "expandButton" + i));
            Kit.Wire(view, "expandButtons", expand);
            return view.gameObject;
        }

        // ------------------------------------------------------------ FxDatabase

        /// <summary>Effects by name (AttachFx): the ones the code names and the ones the data names.</summary>
        public static List<GameObject> Fx()
        {
            var list = new List<GameObject>();
            foreach (string name in new[] { "Fx_empty_click", "Fx_room_assign", "Fx_buildDust", "Fx_explosion" })
            {
                list.Add(Plain(name, typeof(SpriteRenderer)));
            }
            if (!Kit.HasPrefab("Fx_move_triangle"))
            {
                GameObject tri = Kit.Prefab("Fx_move_triangle");
                Kit.Child<SpriteRenderer>(tri, "arrow");
            }
            list.Add(Kit.Prefab("Fx_move_triangle"));
            foreach (string name in DataNames.Of("shootFxName", "shootedFxName"))
            {
                list.Add(Plain(name, typeof(SpriteRenderer)));
            }
            return list;
        }

        // ------------------------------------------------------------ UI items

        /// <summary>A plain UI row with a label (empty-list messages and the like).</summary>
        public static GameObject Label(string name)
        {
            GameObject go = Plain(name, typeof(RectTransform));
            if (go.transform.Find("Text") == null) Kit.Child<Text>(go, "Text");
            return go;
        }

        /// <summary>The level list's row: a Toggle on the row itself (the window selects it).</summary>
        public static GameObject LevelSelectionItem()
        {
            if (Kit.HasPrefab("LevelSelectionItem")) return Kit.Prefab("LevelSelectionItem");
            GameObject go = Kit.Prefab("LevelSelectionItem");
            Toggle toggle = go.AddComponent<Toggle>();
            LevelSelectionItem item = go.AddComponent<LevelSelectionItem>();
            Kit.Wire(item, "toggleComponent", toggle);
            // A click flips the row's toggle; the prefab wires that to OnClick (two quick ones start the level).
            UnityEventTools.AddVoidPersistentListener(toggle.onValueChanged, item.OnClick);
            return go;
        }

        /// <summary>
        /// A notice: its interactionObject button calls OnInteraction (ButtonNotification's own
        /// button, OnButtonInteraction), wired as the prefab holds it, so every copy keeps it.
        /// </summary>
        public static T Notification<T>(string name) where T : BasicNotification
        {
            if (Kit.HasPrefab(name)) return Make<T>(name);
            T notice = Make<T>(name);
            Button interaction = Kit.Child<Button>(notice.gameObject, "interactionObject");
            Kit.Wire(notice, "interactionObject", interaction);
            UnityEventTools.AddPersistentListener(interaction.onClick, notice.OnInteraction);
            ButtonNotification withButton = notice as ButtonNotification;
            if (withButton != null) UnityEventTools.AddPersistentListener(Kit.Child<Button>(notice.gameObject, "button").onClick, withButton.OnButtonInteraction);
            return notice;
        }

        public static CategoryItemGrid CategoryItemGrid(string name = "CategoryItemGrid")
        {
            return Make<CategoryItemGrid>(name);
        }

        public static ChatMessage ChatMessage(string name)
        {
            return Make<ChatMessage>(name);
        }

        /// <summary>
        /// A row of an employee list (hire, staff, attack, move): each label sits on an Image
        /// backing (the row highlights the sorted column through the label's parent), the status
        /// label two levels down, and one effect icon per character effect, named by its key.
        /// </summary>
        public static GameObject CharacterRow<T>(string name) where T : BaseCharacterManagementWindowItem
        {
            if (Kit.HasPrefab(name)) return Kit.Prefab(name);
            GameObject go = Kit.Prefab(name);
            go.AddComponent<Image>();
            // Selectable like a list row in Unity: a click (`call ROW Select`) selects it (OnSelect).
            go.AddComponent<Selectable>();
            T row = go.AddComponent<T>();
            Kit.Wire(row, "charAvatar", Kit.Child(Kit.Child<Image>(go, "charAvatarBack").gameObject, "charAvatar").transform);
            foreach (string label in new[] { "nameLabel", "salaryLabel", "healthLabel", "damageLabel", "productivityLabel", "staminaLabel" })
            {
                Kit.Wire(row, label, Kit.Child<Text>(Kit.Child<Image>(go, label + "Back").gameObject, label));
            }
            GameObject statusBack = Kit.Child<Image>(go, "statusBack").gameObject;
            Kit.Wire(row, "statusBack", statusBack.GetComponent<Image>());
            Kit.Wire(row, "statusLabel", Kit.Child<Text>(Kit.Child(statusBack, "statusPanel"), "statusLabel"));
            var effects = new List<Image>();
            GameObject effectBack = Kit.Child<Image>(go, "effectBack").gameObject;
            Kit.Wire(row, "effectBack", effectBack.GetComponent<Image>());
            foreach (string effect in EffectKeys())
            {
                Image icon = Kit.Child<Image>(effectBack, effect);
                icon.gameObject.SetActive(false);
                effects.Add(icon);
            }
            Kit.Wire(row, "effects", effects);
            Kit.FillWidgets(row);
            return go;
        }

        /// <summary>
        /// A truck list row: selectable like CharacterRow (`call ROW Select`); each label sits on
        /// its own backing Image (the row highlights the sorted column's backing).
        /// </summary>
        public static GameObject TruckRow<T>(string name, params string[] labels) where T : Component
        {
            if (Kit.HasPrefab(name)) return Kit.Prefab(name);
            GameObject go = Kit.Prefab(name);
            go.AddComponent<Image>();
            go.AddComponent<Selectable>();
            T row = go.AddComponent<T>();
            foreach (string label in labels)
            {
                Kit.Wire(row, label, Kit.Child<Text>(Kit.Child<Image>(go, label + "Back").gameObject, label));
            }
            Kit.FillWidgets(row);
            return go;
        }

        /// <summary>The character effects of the data (Data/CharacterEffect file names are their keys).</summary>
        public static List<string> EffectKeys()
        {
            string dir = System.IO.Path.Combine(Application.streamingAssetsPath, "Data", "CharacterEffect");
            if (!System.IO.Directory.Exists(dir)) return new List<string>();
            return System.IO.Directory.GetFiles(dir, "*.json", System.IO.SearchOption.AllDirectories)
                .Select(f => System.IO.Path.GetFileNameWithoutExtension(f)).OrderBy(k => k).ToList();
        }

        public static PanelStats PanelStats()
        {
            bool made = Kit.HasPrefab("PanelStats");
            PanelStats stats = Make<PanelStats>("PanelStats");
            if (!made) Kit.Wire(stats, "entryPrefab", Make<PanelStatsEntry>("PanelStatsEntry"));
            return stats;
        }

        public static CharacterAvatar CharacterAvatar()
        {
            return Item<CharacterAvatar>("CharacterAvatar", typeof(Image));
        }
    }
}
