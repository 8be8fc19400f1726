// Content: the UI canvases, dialogs and the title screen's UI, with the children and inspector
// references that src/UI and UIService find by name or type. Art is left blank.
using System;
using System.Collections.Generic;
using Assets.Scripts.Components;
using Assets.Scripts.Service;
using Assets.Scripts.UI.Helpers;
using Assets.Scripts.UI.Widgets;
using Assets.Scripts.UI.Widgets.Building;
using Assets.Scripts.UI.Widgets.Dialog;
using Assets.Scripts.UI.Widgets.Inventory;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Content
{
    /// <summary>
    /// Builds every UI object in code. Each helper creates a named child under a parent and adds
    /// components, so the child names and hierarchy here are what scripts that search by name will
    /// see. Prefab assets go through UIPrefab and scene objects through ContentUtil.UIObject.
    /// </summary>
    public static class UIContent
    {
        /// <summary>The game canvas prefab asset (UIService.CanvasPrefab).</summary>
        public static Canvas CreateCanvasPrefab()
        {
            // The canvas root is a prefab asset, and every object below is created under it, so
            // the whole game UI is one prefab.
            Canvas canvas = NewCanvas("GameCanvas", true);
            Transform root = canvas.transform;

            // The tooltip label exists only as a child named TooltipText; nothing here assigns it
            // to the TooltipDrawer.
            Tmp("TooltipText", Add<TooltipDrawer>("Tooltip", root).transform);
            NameDisplayWidget nameDisplay = Add<NameDisplayWidget>("NameDisplay", root);
            nameDisplay.NameOverlayText = Add<Text>("HoverNameText", nameDisplay.transform);
            // The menu item prefab is built fresh here and is referenced only through the menu's
            // ButtonPrefab.
            Add<InteractionMenuWidget>("InteractionMenu", root).ButtonPrefab = CreateInteractionMenuItemPrefab();

            AddSelectedObjectInfo(root);
            // Built once and handed to both character panels below, so both use the same prefab.
            // Only the selected-characters panel is given a ButtonParent.
            GameObject characterButton = CreateCharacterButtonPrefab();
            SelectedCharactersPanel selected = Add<SelectedCharactersPanel>("SelectedCharactersPanel", root);
            selected.ButtonPrefab = characterButton;
            selected.ButtonParent = ContentUtil.UIObject("Buttons", selected.transform).transform;
            selected.SelectedCharacterColor = Color.yellow;
            selected.NotSelectedCharacterColor = Color.white;
            MainCharactersFlagsPanel flags = Add<MainCharactersFlagsPanel>("MainCharactersFlagsPanel", root);
            flags.ButtonPrefab = characterButton;
            flags.SelectedCharacterColor = Color.yellow;
            flags.NotSelectedCharacterColor = Color.white;

            InventoryPanel inventory = Add<InventoryPanel>("InventoryPanel", root);
            // A new list replaces whatever the component held, then gets one cell per type, in
            // cellTypes order.
            inventory.GatherableCells = new List<InventoryPanel.CellData>();
            InventoryItemType[] cellTypes =
            {
                InventoryItemType.WOOD, InventoryItemType.STONE, InventoryItemType.METAL, InventoryItemType.FOOD, InventoryItemType.GOLD,
            };
            foreach (InventoryItemType type in cellTypes)
            {
                // Enum ToString gives the child name, so WOOD becomes "WOOD_Count". Item types
                // missing from cellTypes get no cell.
                TextMeshProUGUI cell = Tmp(type + "_Count", inventory.transform);
                inventory.GatherableCells.Add(new InventoryPanel.CellData { ItemType = type, Cell = cell });
            }
            // Population is a separate label, not a CellData entry.
            inventory.PopulationCellCountText = Tmp("PopulationCount", inventory.transform);

            ObjectivesPanel objectives = Add<ObjectivesPanel>("ObjectivesPanel", root);
            // Set takes each member as a string, so renaming one of these members in
            // ObjectivesPanel is not caught by the compiler and must be matched here.
            objectives.Set("m_TimeRemainingText", Tmp("TimeRemainingText", objectives.transform))
                .Set("m_ObjectiveListParent", ContentUtil.UIObject("ObjectiveList", objectives.transform).transform)
                .Set("m_ListItemPrefab", CreateObjectiveListItemPrefab());

            TextMeshProUGUI dateTimeText = Tmp("DateTime", root);
            // The widget sits on its own label's object and is pointed at that label.
            dateTimeText.gameObject.AddComponent<DateTimeWidget>().Set("m_DateTimeText", dateTimeText);
            // No field is set, and the label starts with empty text.
            Tmp("BuildNumber", root).gameObject.AddComponent<BuildNumberDisplay>();

            BottomControlPanel bottom = Add<BottomControlPanel>("BottomControlPanel", root);
            bottom.ToggleWallsUpButton = Add<Toggle>("WallsUpToggle", bottom.transform);
            bottom.ToggleWallsUpButton.isOn = true;
            Tmp("Label", bottom.ToggleWallsUpButton.transform, "Walls Up");
            // Its click is wired further down, once the applicants dialog it targets exists.
            Button showApplicants = NewButton("ShowApplicantsButton", bottom.transform, "Applicants");

            // Starts active: its Awake makes the panels, its Start hides it.
            AddNewCharacterDialog applicants = Add<AddNewCharacterDialog>("AddNewCharacterDialog", root);
            applicants.SmallCharacterInfoPrefab = CreateApplicantPanelPrefab();
            applicants.CharacterInfoParent = ContentUtil.UIObject("Applicants", applicants.transform).transform;
            // nameof keeps these method names checked at compile time, unlike the string names
            // given to Set.
            OnClickCall(showApplicants, applicants, nameof(AddNewCharacterDialog.Show));
            OnClickCall(NewButton("CloseApplicantsButton", applicants.transform, "Close"), applicants, nameof(AddNewCharacterDialog.Close));

            // Both start hidden: EscapeMenu pauses the game while active.
            EscapeMenu escapeMenu = Add<EscapeMenu>("EscapeMenu", root);
            escapeMenu.SaveGameButton = NewButton("SaveGameButton", escapeMenu.transform, "Save Game");
            escapeMenu.ResumeButton = NewButton("ResumeButton", escapeMenu.transform, "Resume");
            escapeMenu.QuitButton = NewButton("QuitButton", escapeMenu.transform, "Quit");
            // Hidden only after its buttons are made; the children stay inactive along with it.
            escapeMenu.gameObject.SetActive(false);
            GameOverScreen gameOver = Add<GameOverScreen>("GameOverScreen", root);
            // The title label is not assigned to any field; only ReasonText is.
            Tmp("GameOverTitle", gameOver.transform, "Game Over");
            gameOver.ReasonText = Tmp("ReasonText", gameOver.transform);
            gameOver.gameObject.SetActive(false);
            return canvas;
        }

        /// <summary>The debug canvas prefab asset (UIService.DebugCanvasPrefab).</summary>
        public static Canvas CreateDebugCanvasPrefab()
        {
            Canvas canvas = NewCanvas("DebugCanvas", true);
            // Only a named label; no component reads it here.
            Tmp("MousePointDebugger", canvas.transform);
            return canvas;
        }

        /// <summary>The shop and storage dialog prefab asset (UIService.SelectItemDialogPrefab).</summary>
        public static GameObject CreateSelectItemDialogPrefab()
        {
            // The dialog is a prefab of its own, not part of the game canvas.
            GameObject go = UIPrefab("SelectItemDialog");
            SelectItemDialog dialog = go.AddComponent<SelectItemDialog>();
            dialog.Title = Tmp("DialogTitle", go.transform);
            dialog.ItemColumnTitleLabel = Tmp("ItemColumnTitle", go.transform);
            dialog.CountColumnTitleLabel = Tmp("CountColumnTitle", go.transform);
            dialog.ScrollViewContentPanel = ContentUtil.UIObject("Items", go.transform);
            // Each Option value is paired with its button, and ACCEPT and CLOSE are the only
            // pairs.
            dialog.OptionButtons = new[]
            {
                new SelectItemDialog.ButtonOptionPair { OptionType = SelectItemDialog.Option.ACCEPT, LinkedButton = NewButton("AcceptButton", go.transform, "Accept") },
                new SelectItemDialog.ButtonOptionPair { OptionType = SelectItemDialog.Option.CLOSE, LinkedButton = NewButton("CloseDialogButton", go.transform, "Close") },
            };

            // The row template is a separate prefab asset, not a child of the dialog. The dialog
            // keeps the row's ItemDialogRow component as ItemRowPrefab.
            GameObject row = UIPrefab("ItemRow");
            row.AddComponent<Image>();
            ItemDialogRow itemRow = row.AddComponent<ItemDialogRow>();
            // The row's own Button makes the whole row clickable, on the same object as the Image
            // added above.
            itemRow.Button = row.AddComponent<Button>();
            itemRow.Icon = Add<Image>("Icon", row.transform);
            itemRow.NameText = Tmp("NameText", row.transform);
            itemRow.DescriptionText = Tmp("DescriptionText", row.transform);
            itemRow.CountText = Tmp("CountText", row.transform);
            // Yellow marks the selected row and white the others, matching the character panels.
            itemRow.SelectedColor = Color.yellow;
            itemRow.UnSelectedColor = Color.white;
            dialog.ItemRowPrefab = itemRow;
            return go;
        }

        /// <summary>A scene object with the EventSystem.</summary>
        public static GameObject CreateEventSystem()
        {
            // Passing the type to the GameObject constructor adds the EventSystem at creation. The
            // object is a scene object with no parent.
            return new GameObject("EventSystem", typeof(EventSystem));
        }

        /// <summary>The title scene's UI: the level select screen with one level, and an EventSystem.</summary>
        public static void BuildTitleScreen(string levelSceneName)
        {
            // Passing false makes the canvas a scene object rather than a prefab asset.
            Transform root = NewCanvas("TitleCanvas", false).transform;
            LevelSelectScreen screen = Add<LevelSelectScreen>("LevelSelectScreen", root);
            screen.LevelInfoPanel = ContentUtil.UIObject("LevelInfoPanel", screen.transform);
            screen.LevelTitleText = Tmp("LevelTitleText", screen.LevelInfoPanel.transform);
            screen.LevelDescriptionText = Tmp("LevelDescriptionText", screen.LevelInfoPanel.transform);
            screen.LoadingScreen = ContentUtil.UIObject("LoadingScreen", root);
            Tmp("LoadingText", screen.LoadingScreen.transform, "Loading...");
            // The loading screen is a sibling of the level screen under the canvas, and it starts
            // hidden.
            screen.LoadingScreen.SetActive(false);

            // The name and the label both come from the scene name: "Level1" gives a button named
            // StartLevel1Button labelled Level1.
            Button button = NewButton("Start" + levelSceneName + "Button", screen.transform, levelSceneName);
            button.gameObject.AddComponent<Outline>();
            // The LevelDefinition sits on the button itself. Its display name and the scene to
            // load are both the raw scene name.
            LevelDefinition level = button.gameObject.AddComponent<LevelDefinition>();
            level.LocalizedName = levelSceneName;
            level.SceneNameToLoad = levelSceneName;
            level.GlowSpeedMultiplier = 1f;
            // UI clicks need an EventSystem in the scene; the returned object is not kept.
            CreateEventSystem();
        }

        /// <summary>
        /// The buff list and build panel are built first, because both are handed to Set further
        /// down along with the plain labels.
        /// </summary>
        private static void AddSelectedObjectInfo(Transform parent)
        {
            SelectedObjectInfo info = Add<SelectedObjectInfo>("SelectedObjectInfo", parent);
            // Root is a child: hiding the component's own object would stop its Update.
            Transform root = ContentUtil.UIObject("InfoRoot", info.transform).transform;
            info.Root = root.gameObject;

            BuffListWidget buffList = Add<BuffListWidget>("BuffList", root);
            buffList.BuffButtonPrefab = CreateBuffButtonPrefab();
            BuildPanel buildPanel = Add<BuildPanel>("BuildPanel", root);
            buildPanel.ButtonPrefab = CreateBuildableItemButtonPrefab();
            // The members are named by string, so a rename in SelectedObjectInfo is not caught by
            // the compiler. The text widgets mix legacy Text (name, profession, interaction) and
            // TextMeshPro (experience, health).
            info.Set("m_SelectedObjectNameText", Add<Text>("CharacterNameText", root))
                .Set("m_SelectedObjectDescriptionText", Add<Text>("ProfessionText", root))
                .Set("m_ChangeProfessionButton", NewButton("ChangeProfessionButton", root, "Change Profession"))
                .Set("m_InteractionNameText", Add<Text>("InteractionNameText", root))
                .Set("m_BuffListWidget", buffList)
                .Set("m_ThumbnailImage", Add<RawImage>("Thumbnail", root))
                .Set("m_ProfessionIcon", Add<Image>("CharacterProfessionIcon", root))
                .Set("m_ExperienceText", Tmp("ExperienceText", root))
                .Set("m_HealthText", Tmp("HealthText", root))
                .Set("m_StatsPanel", StatsPanel(root, true))
                .Set("m_BuildPanel", buildPanel)
                .Set("m_MoodSlider", Add<Slider>("MoodSlider", root));
        }

        // One row "<STAT>_Row" per stat, with "ValueLabel" and (for the info panel) "IncreaseStatButton".
        private static GameObject StatsPanel(Transform parent, bool withIncreaseButtons)
        {
            // Rows come in the enum's value order, as Enum.GetValues returns them, and every stat
            // except UNDEFINED gets one. A stat added to the enum gets a row with no change here.
            GameObject panel = ContentUtil.UIObject("StatsPanel", parent);
            foreach (StatisticComponent.StatType stat in Enum.GetValues(typeof(StatisticComponent.StatType)))
            {
                if (stat != StatisticComponent.StatType.UNDEFINED)
                {
                    Transform row = ContentUtil.UIObject(stat + "_Row", panel.transform).transform;
                    // The name label is TextMeshPro and shows the enum name, while ValueLabel is
                    // legacy Text and is left empty.
                    Tmp("NameLabel", row, stat.ToString());
                    Add<Text>("ValueLabel", row);
                    if (withIncreaseButtons)
                    {
                        // The + buttons are not wired here; only the selected-object panel asks
                        // for them.
                        NewButton("IncreaseStatButton", row, "+");
                    }
                }
            }
            return panel;
        }

        /// <summary>
        /// Icon and Overlay are only children; no field of InteractionMenuItem is set here.
        /// </summary>
        private static GameObject CreateInteractionMenuItemPrefab()
        {
            GameObject go = UIPrefab("InteractionMenuItem");
            go.AddComponent<Image>();
            go.AddComponent<InteractionMenuItem>();
            Add<Image>("Icon", go.transform);
            Add<Image>("Overlay", go.transform);
            return go;
        }

        // Shared by the selected-characters and main-characters panels.
        private static GameObject CreateCharacterButtonPrefab()
        {
            // Portrait and ProfessionIcon are only named children, and the Button has no click
            // target here.
            GameObject go = UIPrefab("CharacterButton");
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            Add<RawImage>("Portrait", go.transform);
            Add<Image>("ProfessionIcon", go.transform);
            return go;
        }

        private static BuffButton CreateBuffButtonPrefab()
        {
            GameObject go = UIPrefab("BuffButton");
            BuffButton buff = go.AddComponent<BuffButton>();
            buff.BackgroundImage = go.AddComponent<Image>();
            // A click calls OnBuffClicked on this same buff component through a persistent
            // listener.
            OnClickCall(go.AddComponent<Button>(), buff, nameof(BuffButton.OnBuffClicked));
            go.AddComponent<TooltipedUIElement>();
            buff.Icon = Add<Image>("Icon", go.transform);
            buff.TimeRemainingText = Add<Text>("TimeRemainingText", go.transform);
            return buff;
        }

        /// <summary>
        /// The button is kept as ButtonComponent but gets no click target here. TooltipedUIElement
        /// is added with nothing set.
        /// </summary>
        private static BuildableItemButton CreateBuildableItemButtonPrefab()
        {
            GameObject go = UIPrefab("BuildableItemButton");
            go.AddComponent<Image>();
            go.AddComponent<TooltipedUIElement>();
            BuildableItemButton item = go.AddComponent<BuildableItemButton>();
            item.ButtonComponent = go.AddComponent<Button>();
            item.Icon = Add<Image>("Icon", go.transform);
            item.Overlay = Add<Image>("Overlay", go.transform);
            return item;
        }

        private static ObjectiveListItem CreateObjectiveListItemPrefab()
        {
            GameObject go = UIPrefab("ObjectiveListItem");
            ObjectiveListItem item = go.AddComponent<ObjectiveListItem>();
            // The Toggle is on the prefab root itself, not on a child.
            item.ToggleObject = go.AddComponent<Toggle>();
            item.Label = Tmp("Label", go.transform);
            return item;
        }

        private static SimpleCharacterDefinitionPanel CreateApplicantPanelPrefab()
        {
            GameObject go = UIPrefab("ApplicantPanel");
            // The accept button gets a tooltip component and is handed over as m_SelectButton; its
            // click is not wired here.
            Button select = NewButton("AcceptApplicantButton", go.transform, "Accept");
            select.gameObject.AddComponent<TooltipedUIElement>();
            // The stats panel here has no + buttons, unlike the one in the selected-object panel.
            return go.AddComponent<SimpleCharacterDefinitionPanel>()
                .Set("m_SelectedObjectNameText", Add<Text>("ApplicantNameText", go.transform))
                .Set("m_SelectedObjectDescriptionText", Add<Text>("ApplicantDescriptionText", go.transform))
                .Set("m_ThumbnailImage", Add<RawImage>("Thumbnail", go.transform))
                .Set("m_StatsPanel", StatsPanel(go.transform, false))
                .Set("m_SelectButton", select);
        }

        private static Canvas NewCanvas(string name, bool prefab)
        {
            // The cast below needs a RectTransform on either branch, which UIPrefab asks for
            // explicitly. The rect is fixed at 1920 by 1080.
            GameObject go = prefab ? UIPrefab(name) : ContentUtil.UIObject(name, null);
            ((RectTransform)go.transform).rect = new Rect(0f, 0f, 1920f, 1080f);
            return go.AddComponent<Canvas>();
        }

        private static GameObject UIPrefab(string name)
        {
            // No parent is given, so each prefab asset is its own root, created with a
            // RectTransform.
            return Host.CreatePrefab(name, null, typeof(RectTransform));
        }

        private static T Add<T>(string name, Transform parent) where T : Component
        {
            // Every call makes a new object, so two Add calls never share a GameObject.
            return ContentUtil.UIObject(name, parent).AddComponent<T>();
        }

        private static TextMeshProUGUI Tmp(string name, Transform parent, string text = "")
        {
            TextMeshProUGUI label = Add<TextMeshProUGUI>(name, parent);
            label.text = text;
            return label;
        }

        // A button with a child "Label" that tells what it does.
        private static Button NewButton(string name, Transform parent, string label)
        {
            // The Image is added first and the Button joins it on the same object. The label is a
            // TextMeshPro child that is always named Label.
            Button button = Add<Image>(name, parent).gameObject.AddComponent<Button>();
            Tmp("Label", button.transform, label);
            return button;
        }

        private static void OnClickCall(Button button, MonoBehaviour target, string methodName)
        {
            // Each call adds a new listener component, so wiring one button twice leaves two
            // listeners on it.
            UIPersistentListener listener = button.gameObject.AddComponent<UIPersistentListener>();
            listener.Target = target;
            listener.MethodName = methodName;
        }
    }
}
