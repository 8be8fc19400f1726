// Player controls, panels and menus: hovering, selection, right-click and the radial menu, the
// panels, portraits, camera, tooltips, the Escape menu, debug tools and the build number.
using System.IO;
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Components.Tuning;
using Assets.Scripts.Interactions;
using Assets.Scripts.Service;
using Assets.Scripts.UI.Widgets;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestGame;

namespace Game.Tests
{
    /// <summary>
    /// Runs a level through the driver's text commands (point, click, drag, hold, wait, frames,
    /// menu), then checks services, components and UI text to test hovering, selection, orders,
    /// panels, portraits, camera, the Escape menu and debug tools. Each test starts a fresh level
    /// with Play, which fixes the frame time before any command runs. The static helpers find
    /// characters and read labels and the current interaction. Handle builds the indexed name the
    /// driver uses for UI objects. Near and CameraOver compare positions on the ground plane only.
    /// Every test disposes its driver through using, and most end by asserting that game.Errors is
    /// empty.
    /// </summary>
    public class ControlsTests
    {
        // Short frames keep the characters under the mouse between press and release.
        static GameDriver Play(params string[] commands)
        {
            // Level comes from the statically imported TestGame; the frame time is set before the
            // commands so every one of them plays at 0.02 s per frame.
            GameDriver game = Level();
            game.FrameTime = 0.02f;
            Do(game, commands);
            return game;
        }

        /// <summary>
        /// Runs the commands in the given order and drops Execute's result; the Escape test calls
        /// Execute itself where that result matters.
        /// </summary>
        static void Do(GameDriver game, params string[] commands)
        {
            foreach (string command in commands)
            {
                game.Execute(command);
            }
        }

        // A click well apart from the one before (two within 0.3 s make a double click).
        static void Select(GameDriver game, GameObject character) => Do(game, "wait 0.4", "point " + Name(character), "click");

        /// <summary>
        /// Several tests rely on the level holding a character shown as "Ada"; the info panel test
        /// expects that character to be an Architect.
        /// </summary>
        static GameObject Ada() => GameDriver.Find("Ada");

        /// <summary>
        /// Returns null once the selection is cleared, which the info panel test checks.
        /// </summary>
        static GameObject Focus() => Services.CharacterManager.GetFocusedSelectedCharacter();

        /// <summary>
        /// A null profession keeps every PLAYER-faction character. The result follows FindAll's
        /// order, so tests that need a stable order sort it by Name first.
        /// </summary>
        static GameObject[] Townsfolk(ProfessionType? profession = null) => FindAll<CharacterDescriptionComponent>()
            .Where(c => c.Faction == FactionManager.FactionType.PLAYER && (profession == null || c.GetComponent<ProfessionComponent>().CurrentProfessionType == profession))
            .Select(c => c.gameObject).ToArray();

        static string Name(GameObject go) => GameDriver.DisplayName(go);

        static string[] Selected() => Services.CharacterManager.GetSelectedCharactersList().Select(Name).ToArray();

        /// <summary>
        /// Returns null when the driver finds no such object, or when its graphic is neither a
        /// legacy Text nor a TextMeshProUGUI. Several asserts rely on that null to show that a
        /// label is absent.
        /// </summary>
        static string Text(string name) => GameDriver.Find(name, true)?.GetComponent<Graphic>() switch { Text t => t.text, TextMeshProUGUI t => t.text, _ => null };

        /// <summary>
        /// Uses the localized name and gives null when nothing visible is running; the info panel
        /// test shows such a null as "idle".
        /// </summary>
        static string Doing(GameObject go) => go.GetComponent<InteractionQueueComponent>().CurrentVisibleInteraction?.GetLocalizedName();

        /// <summary>
        /// Single throws unless the target offers exactly one interaction definition with that
        /// name, so a misspelt definition fails the test rather than returning false.
        /// </summary>
        static bool Has(GameObject actor, GameObject target, string definition) => actor.GetComponent<InteractionQueueComponent>()
            .HasInteraction(target.GetComponent<InteractionProviderComponent>().Interactions.Single(d => d.name == definition));

        // The driver's name for a UI object: "name#n" when several share its name.
        static string Handle(Component ui) => ui.name + "#" + (FindAll<RectTransform>().Where(t => t.name == ui.name).Cast<Transform>().ToList().IndexOf(ui.transform) + 1);

        /// <summary>
        /// Dropping y lets a high camera count as being over a character standing on the ground.
        /// </summary>
        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

        /// <summary>
        /// Measures distance in the XZ plane only, and the failure message carries both vectors.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual, float tolerance) => Assert.True(Vector3.Distance(Flat(expected), Flat(actual)) <= tolerance, expected + " vs " + actual);

        /// <summary>
        /// The camera must sit within half a unit of the character on the ground plane, whatever
        /// its height.
        /// </summary>
        static void CameraOver(GameObject character) => Near(character.transform.position, Camera.main.transform.position, 0.5f);

        [Fact]
        public void Hover_OutlinesNamesAndTellsWhatTheSelectionCanDo()
        {
            using GameDriver game = Play("point Tree1");
            // With nothing selected yet, pointing at the tree highlights nothing and gives no
            // tooltip.
            Assert.Null(Services.HighlightService.HighlightedObject);
            Assert.Null(Text("TooltipText"));

            game.Execute("point Ada");
            cakeslice.Outline outline = Ada().GetComponentInChildren<cakeslice.Outline>();
            Assert.True(outline.enabled);
            // The outline colour is the faction reaction's enum value plus one, so friendly and
            // neutral targets get different colours.
            Assert.Equal((int)FactionManager.FactionReaction.FRIENDLY + 1, outline.color);
            Assert.Equal("Ada", Text("HoverNameText"));
            Assert.Equal("Left Click to Select Character", Text("TooltipText"));

            // The click selects Ada. Moving the mouse to the tree then turns Ada's outline off and
            // outlines the tree in the neutral colour.
            Do(game, "click", "point Tree1");
            GameObject tree = GameDriver.Find("Tree1");
            Assert.False(outline.enabled);
            Assert.Same(tree, Services.HighlightService.HighlightedObject);
            Assert.Equal((int)FactionManager.FactionReaction.NEUTRAL + 1, tree.GetComponentInChildren<cakeslice.Outline>().color);
            Assert.Equal(Services.Catalog.GetCatalog(tree).LocalizedName, Text("HoverNameText"));
            // StartsWith leaves room for any text that follows the harvest order.
            Assert.StartsWith("Right Click: Harvest", Text("TooltipText"));

            // With Ada selected, pointing at another of the player's characters offers a menu
            // instead of a single action.
            game.Execute("point " + Name(Townsfolk(ProfessionType.Villager)[0]));
            Assert.Equal("Right Click For Available Actions", Text("TooltipText"));

            // "point x z" aims at bare ground; away from every object the hover name clears and
            // the tooltip offers a move.
            game.Execute("point 20 -20");
            Assert.Null(Services.HighlightService.HighlightedObject);
            Assert.Null(Text("HoverNameText"));
            Assert.Equal("Right Click: Go here", Text("TooltipText"));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Selection_ClickShiftClickAndDoubleClick()
        {
            using GameDriver game = Play();
            GameObject[] villagers = Townsfolk(ProfessionType.Villager);
            Select(game, Ada());
            Assert.Equal(new[] { "Ada" }, Selected());
            Assert.Same(Ada(), Focus());

            // Shift turns the click into an addition; the focus stays on the first character
            // chosen.
            game.Execute("hold Shift");
            Select(game, villagers[0]);
            game.Execute("release Shift");
            Assert.Equal(new[] { "Ada", Name(villagers[0]) }, Selected());
            Assert.Same(Ada(), Focus());

            // A plain click replaces the whole selection and moves the focus to the new character.
            Select(game, villagers[1]);
            Assert.Equal(new[] { Name(villagers[1]) }, Selected());
            Assert.Same(villagers[1], Focus());

            // A double click adds every character on screen of the same profession.
            Do(game, "wait 0.4", "point " + Name(villagers[1]), "dclick");
            // Both sides are sorted because the selection order after a double click is not what
            // is being tested.
            Assert.Equal(villagers.Select(Name).OrderBy(n => n), Selected().OrderBy(n => n));
            Assert.Same(villagers[1], Focus());
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Selection_DragBoxAndTabCycling_WithTheCameraFollowing()
        {
            using GameDriver game = Play("drag -8 -8 6 4");
            GameObject[] selected = Services.CharacterManager.GetSelectedCharactersList().ToArray();
            Assert.True(selected.Length > 1);
            Assert.All(selected, c => Assert.InRange(c.transform.position.x, -9f, 7f));
            Assert.All(selected, c => Assert.InRange(c.transform.position.z, -9f, 5f));

            // Held Tab selects the selectable characters in turn, once a second, and the camera goes to each.
            Do(game, "wait 1", "hold Tab");
            var visited = new System.Collections.Generic.List<long>();
            // Each pass waits 1.05 s, a little over the one-second Tab step, so every pass should
            // see exactly one new character selected.
            for (int i = 0; i < 3; i++)
            {
                Assert.Single(Selected());
                visited.Add(Focus().GetObjectId());
                CameraOver(Focus());
                game.Execute("wait 1.05");
            }
            game.Execute("release Tab");
            // The characters visited must be the first three selectable ids, in that order.
            Assert.Equal(Services.CharacterManager.GetSelectableCharacterIds().Take(3), visited);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void SelectionBox_OnlyARealDragDrawsOrSelects()
        {
            using GameDriver game = Play();
            // The box's SpriteRenderer being enabled is how the test tells that a selection box is
            // drawn.
            SpriteRenderer box = Services.UI.SelectionRectangle.GetComponent<SpriteRenderer>();
            Select(game, Ada());

            // A quick click on the ground is no drag: no box follows the mouse afterwards.
            Do(game, "point 20 -20", "click", "point 30 -30", "frames 5");
            Assert.False(box.enabled);

            // A box over empty ground, or one smaller than a unit, keeps the selection.
            Do(game, "drag 20 -20 30 -30", "drag -3 -3 -2.5 -2.5");
            Assert.Equal(new[] { "Ada" }, Selected());
            Assert.False(box.enabled);

            // With Shift held, a box adds to the selection.
            GameObject villager = Townsfolk(ProfessionType.Villager)[0];
            Vector3 p = villager.transform.position;
            // Invariant formatting keeps the decimal point a '.' in any culture. The box is three
            // units across and centred on the villager.
            Do(game, "hold Shift", System.FormattableString.Invariant($"drag {p.x - 1.5f} {p.z - 1.5f} {p.x + 1.5f} {p.z + 1.5f}"), "release Shift");
            Assert.Contains("Ada", Selected());
            Assert.Contains(Name(villager), Selected());
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void RightClick_QueuesTheOnlyInteraction_OrOpensTheRadialMenu()
        {
            using GameDriver game = Play();
            Select(game, Ada());
            Do(game, "point Tree1", "rclick");
            Assert.True(Has(Ada(), GameDriver.Find("Tree1"), "Harvest"));
            // With a single possible action the order is queued at once and no radial menu items
            // are created.
            Assert.Empty(FindAll<InteractionMenuItem>());
            // The outline pulses thicker for a moment.
            Assert.True(Services.HighlightService.mOutLineEffectCamera.lineThickness > 3f);
            game.Execute("wait 0.2");
            Assert.Equal(3f, Services.HighlightService.mOutLineEffectCamera.lineThickness);

            // Several interactions open the menu; a click on the ground hides it.
            GameObject villager = Townsfolk(ProfessionType.Villager)[0];
            Do(game, "point " + Name(villager), "rclick");
            InteractionMenuItem[] items = FindAll<InteractionMenuItem>();
            Assert.True(items.Length > 1);
            Do(game, "point 20 -20", "click");
            Assert.Empty(FindAll<InteractionMenuItem>());

            // Each item tells its interaction in a tooltip; a click queues that one and hides the menu.
            Do(game, "point " + Name(villager), "rclick");
            items = FindAll<InteractionMenuItem>();
            // Points at each item in turn and reads its tooltip, so names[i] belongs to items[i].
            string[] names = items.Select(item => { game.Execute("point " + Handle(item)); return Text("TooltipText"); }).ToArray();
            // IndexOf gives -1 when no item reads "Chat with" plus the villager's name; items[-1]
            // would then throw and fail the test.
            int chat = System.Array.IndexOf(names, "Chat with " + Name(villager));
            Do(game, "point " + Handle(items[chat]), "click");
            Assert.Empty(FindAll<InteractionMenuItem>());
            Assert.True(Has(Ada(), villager, "Chat"));

            // A right button released away from where it went down orders nothing.
            Select(game, villager);
            game.Execute("point 20 -20");
            // Raw Input calls are used here so that the press and the release happen at different
            // mouse positions, one frame apart.
            Input.SetMouseButton(1, true);
            game.Step(1);
            game.Execute("point 25 -20");
            Input.SetMouseButton(1, false);
            game.Step(1);
            // The move order would appear on the terrain's GoHere interaction, so its absence
            // shows the drag ordered nothing.
            Assert.False(Has(villager, GameDriver.Find("Terrain"), "GoHere"));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void GoHere_SpreadsTheGroupAroundTheClick_AndShowsTheRouteArrow()
        {
            // One character goes to the very spot; a group spreads on a ring around it.
            foreach (bool single in new[] { true, false })
            {
                using GameDriver game = Play();
                if (single)
                {
                    Select(game, Ada());
                }
                else
                {
                    game.Execute("drag -8 -8 6 4");
                }
                GameObject[] group = Services.CharacterManager.GetSelectedCharactersList().ToArray();
                // The single case must select exactly one character and the group case more than
                // one; otherwise the distance check below means nothing.
                Assert.Equal(single, group.Length == 1);
                Do(game, "point 20 -20", "rclick");
                // Each ends what it was doing first.
                for (int i = 0; i < 100 && !group.All(c => Doing(c) == "Go here"); i++)
                {
                    game.Step(1);
                }
                game.Step(1);
                Vector3[] spots = group.Select(c => ((IDisplayRouteDestination)c.GetComponent<InteractionQueueComponent>().CurrentVisibleInteraction).GetRouteDestination()).ToArray();
                // A single character aims at (20, 0, -20) itself. In a group each spot must lie
                // 1.414 away, to two decimals; for example (21, 0, -19) is such a spot.
                Assert.All(spots, d => Assert.Equal(single ? 0f : 1.414f, Vector3.Distance(Flat(d), new Vector3(20, 0, -20)), 2));
                // Spots are compared as strings of their flattened vectors, so no two characters
                // may share a destination.
                Assert.Equal(group.Length, spots.Select(d => Flat(d).ToString()).Distinct().Count());
                    Assert.True(Services.UI.RouteDestinationArrow.activeSelf);
                // The route arrow stands on the first character's destination.
                Near(spots[0], Services.UI.RouteDestinationArrow.transform.position, 0.001f);

                float[] before = group.Select((c, i) => Vector3.Distance(Flat(c.transform.position), Flat(spots[i]))).ToArray();
                game.Execute("wait 0.5");
                // In half a second every character must close at least half a unit on its own
                // spot.
                Assert.All(group.Select((c, i) => Vector3.Distance(Flat(c.transform.position), Flat(spots[i])) - before[i]), change => Assert.True(change < -0.5f));
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void SelectedCharactersPanel_ShowsTheSelection_AndAClickMovesTheFocus()
        {
            using GameDriver game = Play("drag -8 -8 6 4", "frames 1");
            GameObject[] selected = Services.CharacterManager.GetSelectedCharactersList().ToArray();
            SelectedCharactersPanel panel = Find<SelectedCharactersPanel>();
            Button[] buttons = panel.ButtonParent.GetComponentsInChildren<Button>();
            // One button per selected character. Thumbnails are compared in order, so the buttons
            // follow the selection order.
            Assert.Equal(selected.Length, buttons.Length);
            Assert.Equal(selected.Select(c => c.GetComponent<CharacterDescriptionComponent>().Thumbnail), buttons.Select(b => b.GetComponentInChildren<RawImage>().texture));
            // The first button carries the selected colour because the first character of a box
            // selection holds the focus.
            Assert.Equal(panel.SelectedCharacterColor, buttons[0].GetComponent<Image>().color);
            Assert.Equal(panel.NotSelectedCharacterColor, buttons[1].GetComponent<Image>().color);

            Do(game, "point " + Handle(buttons[1]), "click");
            Assert.Same(selected[1], Focus());
            // Clicking a panel button only moves the focus; the selection itself is unchanged.
            Assert.Equal(selected.Select(Name), Selected());
            Assert.Equal(panel.SelectedCharacterColor, buttons[1].GetComponent<Image>().color);
            Assert.Equal(panel.NotSelectedCharacterColor, buttons[0].GetComponent<Image>().color);
            CameraOver(selected[1]);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void MainCharactersPanel_ListsTheTownsfolkByName_AndAClickSelectsOne()
        {
            using GameDriver game = Play("drag -8 -8 6 4", "frames 1");
            MainCharactersFlagsPanel panel = Find<MainCharactersFlagsPanel>();
            Button[] buttons = panel.GetComponentsInChildren<Button>();
            // The flags panel lists every townsperson sorted by display name, so townsfolk[2] goes
            // with buttons[2].
            GameObject[] townsfolk = Townsfolk().OrderBy(Name).ToArray();
            Assert.Equal(townsfolk.Select(c => c.GetComponent<CharacterDescriptionComponent>().Thumbnail), buttons.Select(b => b.GetComponentInChildren<RawImage>().texture));
            // Each button has a child named "ProfessionIcon" whose sprite must be the icon of that
            // character's current profession.
            Assert.Equal(townsfolk.Select(c => c.GetComponent<ProfessionComponent>().CurrentProfession.Tuning.Icon), buttons.Select(b => b.transform.Find("ProfessionIcon").GetComponent<Image>().sprite));

            // Unlike the selected-characters panel, a click here replaces the selection with that
            // one character.
            Do(game, "point " + Handle(buttons[2]), "click");
            Assert.Equal(new[] { Name(townsfolk[2]) }, Selected());
            Assert.Equal(panel.SelectedCharacterColor, buttons[2].GetComponent<Image>().color);
            CameraOver(townsfolk[2]);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void InfoPanel_ShowsTheFocusedCharacter_AndSpendsStatPoints()
        {
            using GameDriver game = Play();
            GameObject ada = Ada();
            ProfessionComponent profession = ada.GetComponent<ProfessionComponent>();
            StatisticComponent stats = ada.GetComponent<StatisticComponent>();
            SelectedObjectInfo info = Find<SelectedObjectInfo>();
            // The info panel's root stays inactive while nothing is selected.
            Assert.False(info.Root.activeSelf);

            Select(game, ada);
            Assert.Equal("Ada", Text("CharacterNameText"));
            // The label is "Lvl", the level, and the profession name.
            Assert.Equal("Lvl " + profession.CurrentProfession.Level + " Architect", Text("ProfessionText"));
            Assert.Equal("0/" + profession.GetExperienceTillNextLevel(), Text("ExperienceText"));
            Assert.Equal(Doing(ada) ?? "idle", Text("InteractionNameText"));
            Assert.Same(ada.GetComponent<CharacterDescriptionComponent>().Thumbnail, GameDriver.Find("Thumbnail", true).GetComponent<RawImage>().texture);
            Transform row = info.GetComponentsInChildren<Transform>().First(t => t.name == "STRENGTH_Row");
            float strength = stats.GetStatValue(StatisticComponent.StatType.STRENGTH);
            Assert.Equal(strength.ToString(), row.Find("ValueLabel").GetComponent<Text>().text);

            // "+" spends a stat point on its row's stat; the buttons go with the last point.
            int points = profession.StatPointsAvailable;
            Assert.True(points > 0);
            Button plus = row.Find("IncreaseStatButton").GetComponent<Button>();
            for (int i = 0; i < points; i++)
            {
                Do(game, "point " + Handle(plus), "click");
            }
            Assert.Equal(strength + points, stats.GetStatValue(StatisticComponent.StatType.STRENGTH));
            Assert.Equal((strength + points).ToString(), row.Find("ValueLabel").GetComponent<Text>().text);
            Assert.Equal(0, profession.StatPointsAvailable);
            // With no points left the "+" button is hidden.
            Assert.False(plus.gameObject.activeSelf);

            // The build panel's buttons tell what a building costs while pointed at.
            game.Execute("point BuildableItemButton(Clone)");
            string cost = Text("TooltipText");
            Assert.StartsWith("<b>Storage</b>", cost);
            game.Execute("point 20 -20");
            // Moving off the button replaces its cost text.
            Assert.NotEqual(cost, Text("TooltipText"));

            // Clearing the selection clears the focus, and the panel goes.
            Services.CharacterManager.ClearSelectedList();
            game.Step(1);
            Assert.Null(Focus());
            Assert.False(info.Root.activeSelf);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void SelectableCharacter_DisabledAndEnabledAgain_CanBeSelectedAgain()
        {
            using GameDriver game = Play();
            GameObject ada = Ada();
            Select(game, ada);
            ada.SetActive(false);
            // An inactive character cannot be selected and drops out of the selection;
            // reactivating it lets it be selected again.
            Assert.False(Services.CharacterManager.CanBeSelected(ada.GetObjectId()));
            Assert.Empty(Selected());
            ada.SetActive(true);
            Select(game, ada);
            Assert.Equal(new[] { "Ada" }, Selected());
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Portraits_AreRenderedFromACopyOfTheModel_AndRefreshedOnRequest()
        {
            using GameDriver game = Play("frames 20");
            Transform container = Services.ThumbnailService.ThumbnailContainer;
            Assert.All(Townsfolk(), c => Assert.NotNull(c.GetComponent<CharacterDescriptionComponent>().Thumbnail));
            Assert.Equal(0, container.childCount);

            // The refresh menu command puts one copy of a model at a time under the container, on
            // the Thumbnail layer, with its Animator.
            game.Execute("menu ThumbnailService Refresh Thumbnails");
            Assert.Equal(1, container.childCount);
            Assert.Equal(Utils.Layers.Thumbnail, container.GetChild(0).gameObject.layer);
            Assert.NotNull(container.GetChild(0).GetComponentInChildren<Animator>());
            // Allows two frames per townsperson plus two spare; after that the container must be
            // empty again.
            game.Step(2 * Townsfolk().Length + 2);
            Assert.Equal(0, container.childCount);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Camera_ZoomsToAPanelClick()
        {
            using GameDriver game = Play("point CharacterButton_1", "click");
            Assert.NotEqual(Vector3.zero, Flat(Camera.main.transform.position));
            CameraOver(Townsfolk().OrderBy(Name).ElementAt(1));
        }

        [Fact]
        public void Escape_ClosesTheTopDialog_ElsePausesWithTheMenu()
        {
            using GameDriver game = Play("press Escape");
            EscapeMenu menu = Find<EscapeMenu>();
            // Pausing sets timeScale to 0, and the game clock does not move during a whole waited
            // second.
            Assert.Equal(0f, Time.timeScale);
            long ticks = Services.DateTime.ReadTimeTicksElapsed;
            game.Execute("wait 1");
            Assert.Equal(ticks, Services.DateTime.ReadTimeTicksElapsed);

            Do(game, "point ResumeButton", "click");
            Assert.False(menu.gameObject.activeSelf);
            // Resume hides the menu and restores timeScale to 1, so the clock runs again.
            Assert.Equal(1f, Time.timeScale);
            game.Execute("wait 0.2");
            Assert.True(Services.DateTime.ReadTimeTicksElapsed > ticks);

            // An open dialog takes the first Escape.
            Select(game, Ada());
            Do(game, "point Shop", "rclick");
            // With 0.1 s frames, the 10-second wait before checking the shop dialog takes fewer
            // steps.
            game.FrameTime = 0.1f;
            Do(game, "wait 10");
            Assert.Equal("Shop", Text("DialogTitle"));
            // The first Escape only closes the dialog. The second, with no dialog open, brings up
            // the pause menu.
            game.Execute("press Escape");
            Assert.Null(Text("DialogTitle"));
            Assert.False(menu.gameObject.activeSelf);
            game.Execute("press Escape");
            Assert.True(menu.gameObject.activeSelf);

            game.Execute("point QuitButton");
            // The click on Quit makes Execute return false, and the services report that they are
            // shutting down.
            Assert.False(game.Execute("click"));
            Assert.True(Services.IsShuttingDown);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void DebugTools_ContextMenusOverlayAndBuildNumber()
        {
            using GameDriver game = Play();
            Assert.Equal("Build " + Utils.BuildInfo.Version, Text("BuildNumber"));

            // The overlay shows the channel chosen in the inspector, once its text box is shown; every
            // channel, shown or not, holds the text of one frame.
            Do(game, "point Tree1", "frames 20");
            // The debug channel is chosen and its text object is activated by hand, as a developer
            // would in the inspector.
            Services.UI.CurrentlyDisplayedDebuggerMessage = UIService.DebuggerMessageType.MOUSE_OVER_OBJECT;
            FindAll<Canvas>().Single(c => c.name == "DebugCanvas(Clone)").transform.Find("MousePointDebugger").gameObject.SetActive(true);
            game.Execute("frames 1");
            // Splitting on the prefix leaves an empty head and the tree's collider followed by
            // "<br>".
            Assert.Equal(new[] { "", "Tree1 (UnityEngine.BoxCollider)<br>" }, Text("MousePointDebugger").Split("Mouse Raycast hit "));

            ProfessionComponent profession = Ada().GetComponent<ProfessionComponent>();
            int level = profession.CurrentProfession.Level, points = profession.StatPointsAvailable;
            // The Level Up context command raises the level by one and grants exactly one stat
            // point.
            game.Execute("menu Ada Level Up");
            Assert.Equal(level + 1, profession.CurrentProfession.Level);
            Assert.Equal(points + 1, profession.StatPointsAvailable);

            GameObject squire = Townsfolk(ProfessionType.Squire).Single();
            SkinnedMeshRenderer outfit = squire.GetComponent<EquipmentHolderComponent>().OutfitRenderer;
            Material tunic = outfit.sharedMaterial;
            // Swaps in a throwaway material so the next step visibly changes something; the outfit
            // command must restore the same tunic object.
            outfit.sharedMaterial = new Material((Shader)null);
            game.Execute("menu " + Name(squire) + " Apply Profession Outfit");
            Assert.Same(tunic, outfit.sharedMaterial);

            // With an object to follow (none in the content), Move Camera puts the camera at its offset from it.
            Services.UI.CameraMovementScript.objectToFollow = squire;
            Services.UI.InitialCameraPosition = new Vector3(0, 30, -10);
            game.Execute("menu Services Move Camera");
            Services.UI.CameraMovementScript.objectToFollow = null;
            // The camera takes its height from InitialCameraPosition, 30, and stands over the
            // followed squire.
            Assert.Equal(30f, Camera.main.transform.position.y);
            CameraOver(squire);

            game.Execute("menu Villager Reset Name");
            // Reset Name clears ResourceName on the Villager prefab asset, not on a level
            // instance.
            Assert.Null(Host.PrefabAssets.First(p => p.name == "Villager").GetComponent<ResourceDBNameComponent>().ResourceName);

            // The Change Motive command leaves Ada running "Die" within two frames.
            Do(game, "menu Ada Change Motive", "frames 2");
            Assert.Equal("Die", Doing(Ada()));
            Assert.Empty(game.Errors);
        }
    }
}
