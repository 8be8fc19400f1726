// The host's part: registers the content, loads the title screen, steps frames at a fixed step,
// prints the log and turns typed commands into input. The tests drive the game through it too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Components;
using Assets.Scripts.Content;
using Assets.Scripts.Service;
using Assets.Scripts.Service.DateTime;
using Assets.Scripts.Service.Persistence;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Runs the game from text commands. Each command sets simulated keys or mouse state, or calls
    /// into the game directly, then steps frames so the game sees the change. Messages the game
    /// logs are echoed to the same output, with identical runs folded into a count. Call Start
    /// before any command and Dispose at the end; Dispose removes the log handler the constructor
    /// added.
    /// </summary>
    public class GameDriver : IDisposable
    {
        /// <summary>
        /// Printed by the help command; each verb listed here has a case in Execute's switch, and
        /// the two must be kept in step.
        /// </summary>
        public const string Help =
            "Commands:\n" +
            "  wait <seconds> | frames <n>        advance time\n" +
            "  point <object name> | point <x> <z> move the mouse to an object (world or UI; name#2: the second of that name) or a world spot\n" +
            "  click | rclick | dclick            left, right or double click where the mouse is\n" +
            "  drag <x1> <z1> <x2> <z2>           drag a selection box between two world spots\n" +
            "  hold <key> | release <key> | press <key>   keys: Shift, Tab, Escape...\n" +
            "  menu <object name> <menu item>     call a [ContextMenu] item (scene object, prefab asset or component name)\n" +
            "  screen                             UI texts, selected characters, world objects\n" +
            "  saves | load <n> | delete <n>      list, load or delete save games\n" +
            "  help | quit";

        /// <summary>
        /// Receives the echoed commands, the log lines, the screen dumps and the save lists, in the
        /// order they happen.
        /// </summary>
        private readonly TextWriter mOutput;
        /// <summary>
        /// The UI object the pointer is over. Point sends exit and enter events when it changes,
        /// Click delivers left clicks to it, and Step clears it once the object is hidden or
        /// destroyed.
        /// </summary>
        private GameObject mPointedUI;
        /// <summary>
        /// mLastLog and mRepeats fold runs of identical log lines; FlushRepeats prints the pending
        /// count and resets both.
        /// </summary>
        private string mLastLog;
        private int mRepeats;

        /// <summary>Seconds per frame.</summary>
        public float FrameTime = 1f / 50f;

        /// <summary>The errors and exceptions logged so far.</summary>
        public readonly List<string> Errors = new List<string>();

        /// <summary>
        /// Subscribing here means every message logged from now on reaches OnLog, and through it
        /// the output and Errors, until Dispose unsubscribes.
        /// </summary>
        public GameDriver(TextWriter output)
        {
            mOutput = output;
            Application.logMessageReceived += OnLog;
        }

        /// <summary>Ends the game: every object is destroyed, as when the player closes it.</summary>
        public void Dispose()
        {
            // The handler is removed last, so anything logged while the game is torn down is still
            // printed and counted, and a pending repeat count is flushed before the output is
            // left.
            Host.Reset();
            FlushRepeats();
            Application.logMessageReceived -= OnLog;
        }

        /// <summary>Resets the engine, registers the content and runs the first frame of the title screen.</summary>
        public void Start()
        {
            // Reset comes before registration so the content is registered into a fresh engine
            // state, not on top of a previous run's objects.
            Host.Reset();
            Services.IsShuttingDown = false; // a fresh start of the game (an earlier game in this process may have quit)
            GameContent.Register();
            SceneManager.LoadScene("TitleScreen");
            // One frame lets the title screen's objects start before the first command arrives.
            Step(1);
        }

        /// <summary>
        /// Advances up to frames frames of FrameTime each and stops early once a quit was
        /// requested; zero or a negative count runs nothing.
        /// </summary>
        public void Step(int frames)
        {
            for (int i = 0; i < frames && !Host.QuitRequested; i++)
            {
                Host.Step(FrameTime);
                // A UI object that was hidden or destroyed is no longer under the pointer.
                if (mPointedUI is GameObject pointed && (pointed == null || !pointed.activeInHierarchy))
                {
                    mPointedUI = null;
                    if (EventSystem.current != null)
                    {
                        // Kept in step with mPointedUI, so the game stops treating the pointer as
                        // over that UI object.
                        EventSystem.current.pointerOverObject = null;
                    }
                }
            }
        }

        public void Wait(float seconds)
        {
            // Rounds up to whole frames, with at least one frame. At 0.02 s a frame, "wait 1" runs
            // 50 frames and "wait 0" still runs 1. The 0.001 keeps a float quotient a hair above a
            // whole number, such as 50.000004, from rounding up to an extra frame.
            Step(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 0.001f)));
        }

        /// <summary>Runs one command line; false once the game should end.</summary>
        public bool Execute(string line)
        {
            // Words are separated by spaces or tabs, and runs of them count as one separator.
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines beginning with # are skipped without being echoed, and the
            // game goes on.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return true;
            }
            // Pending repeats are flushed first, so their count prints above this command and a
            // message logged during the command is never folded into one from before it.
            FlushRepeats();
            mOutput.WriteLine("> " + line.Trim());
            // The words after the verb, joined with single spaces; it is the object name for
            // point, so extra spaces inside a name are collapsed.
            string rest = string.Join(" ", words.Skip(1));
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "wait": Wait(Number(words[1])); break;
                    case "frames": Step(int.Parse(words[1])); break;
                    case "point":
                        // Only exactly two numbers count as a world spot: "point 2 -5" points at
                        // (2, 0, -5). Anything else is taken as a name, as in "point Tree#2".
                        bool spot = words.Length == 3 && IsNumber(words[1]) && IsNumber(words[2]);
                        Point(spot ? null : rest, spot ? new Vector3(Number(words[1]), 0f, Number(words[2])) : Vector3.zero);
                        break;
                    case "click": Click(0, 1); break;
                    case "rclick": Click(1, 1); break;
                    case "dclick": Click(0, 2); break;
                    case "drag": Drag(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4])); break;
                    // hold and release each take one frame so the game sees the key change. press
                    // takes two frames, key down and then key up.
                    case "hold": Input.SetKey(Key(words[1]), true); Step(1); break;
                    case "release": Input.SetKey(Key(words[1]), false); Step(1); break;
                    case "press": Input.SetKey(Key(words[1]), true); Step(1); Input.SetKey(Key(words[1]), false); Step(1); break;
                    case "menu": Menu(words); break;
                    case "screen": PrintScreen(); break;
                    case "saves": Saves(); break;
                    case "load": Load(int.Parse(words[1])); break;
                    // The number is resolved against the same sorted list that saves prints; the
                    // list is printed again after the deletion.
                    case "delete": GlobalGameData.Instance.DeleteSaveFile(Save(int.Parse(words[1])).FolderName); Saves(); break;
                    case "help": mOutput.WriteLine(Help); break;
                    case "quit": Application.Quit(); break;
                    default: mOutput.WriteLine("Unknown command; type 'help'."); break;
                }
            }
            catch (Exception exception) when (exception is IndexOutOfRangeException || exception is FormatException || exception is ArgumentException)
            {
                mOutput.WriteLine("Cannot do that: " + exception.Message);
            }
            // Checked after every command, whichever one requested the quit.
            if (Host.QuitRequested)
            {
                // The frame the game quit in ends as in Unity: with OnApplicationQuit, before anything is destroyed.
                Host.Step(FrameTime);
                mOutput.WriteLine("The game has quit.");
            }
            // False tells the caller to stop reading commands.
            return !Host.QuitRequested;
        }

        /// <summary>
        /// An active scene object by name (or, for characters, full name): world objects unless ui.
        /// "name#n" is the n-th of the objects that share the name (pooled buttons, menu items).
        /// </summary>
        public static GameObject Find(string name, bool ui = false)
        {
            // LastIndexOf lets a name contain an earlier #, and mark > 0 keeps a name that starts
            // with # whole. The suffix must be a positive integer: "Button#3" skips two matches
            // and searches for "Button", while "Button#0" is searched for as written.
            int mark = name.LastIndexOf('#');
            int skip = 0;
            if (mark > 0 && int.TryParse(name.Substring(mark + 1), out int n) && n > 0)
            {
                skip = n - 1;
                name = name.Substring(0, mark);
            }
            // UI objects are told apart by their RectTransform. Matches come in the order
            // FindObjectsOfType returns them, and the result is null when there are fewer matches
            // than the number asked for.
            return UnityEngine.Object.FindObjectsOfType<Transform>()
                .Where(t => (t is RectTransform) == ui && (t.name == name || DisplayName(t.gameObject) == name))
                .Select(t => t.gameObject).Skip(skip).FirstOrDefault();
        }

        /// <summary>The name of the loaded scene (objects kept across loads aside).</summary>
        public static string SceneName()
        {
            // Takes the last scene name among the active objects, ignoring objects kept across
            // loads; the result is null when there are none.
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject.scene.name).LastOrDefault(name => name != "DontDestroyOnLoad");
        }

        public static string DisplayName(GameObject go)
        {
            // The full name is used only when the component's private mCharacterDef is set;
            // otherwise the object's own name is used.
            var character = go.GetComponent<CharacterDescriptionComponent>();
            // A character template (a prefab asset) has no description yet.
            return character != null && sCharacterDescription.GetValue(character) != null ? character.FullName : go.name;
        }

        /// <summary>
        /// The field is non-public, so it is read through reflection, and the lookup is done once.
        /// </summary>
        private static readonly FieldInfo sCharacterDescription = typeof(CharacterDescriptionComponent).GetField("mCharacterDef", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// The invariant culture makes "1.5" parse the same whatever the machine's locale.
        /// </summary>
        private static bool IsNumber(string word) => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out _);

        private static float Number(string word) => float.Parse(word, NumberStyles.Float, CultureInfo.InvariantCulture);

        private static KeyCode Key(string name)
        {
            // "shift" means the left Shift key. Other names parse case-insensitively as KeyCode
            // names, and an unknown name throws an ArgumentException that Execute reports.
            return name.Equals("shift", StringComparison.OrdinalIgnoreCase) ? KeyCode.LeftShift : Enum.Parse<KeyCode>(name, true);
        }

        /// <summary>
        /// The depth is dropped so the result can serve as a mouse position. Without a main camera
        /// it throws an ArgumentException, which Execute reports.
        /// </summary>
        private static Vector3 ScreenPoint(Vector3 world)
        {
            if (Camera.main == null)
            {
                throw new ArgumentException("there is no main camera in this scene");
            }
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            return new Vector3(screen.x, screen.y, 0f);
        }

        /// <summary>Points at the UI or world object of that name, or, without a name, at the world spot.</summary>
        private void Point(string name, Vector3 spot)
        {
            // UI objects win over world objects. A world object is searched for only when no UI
            // object matches, and a name that matches neither throws before any pointer state
            // changes.
            GameObject ui = name == null ? null : Find(name, true);
            // An unknown name leaves the mouse where it is.
            GameObject target = ui != null || name == null ? null : Find(name) ?? throw new ArgumentException("no active object named " + name);
            // Exit and enter are sent only when the UI target changes; pointing at a world object
            // or spot sends exit to the UI that was pointed at before.
            if (ui != mPointedUI)
            {
                Deliver(mPointedUI, ExecuteEvents.pointerExitHandler);
                mPointedUI = ui;
                Deliver(ui, ExecuteEvents.pointerEnterHandler);
                if (EventSystem.current != null)
                {
                    EventSystem.current.pointerOverObject = ui;
                }
            }
            // Pointing at UI leaves the mouse position alone. A world object is aimed at through
            // its enabled collider's centre, or else its transform position.
            if (ui == null)
            {
                if (target != null)
                {
                    Collider collider = target.GetComponent<Collider>();
                    spot = collider != null && collider.enabled ? collider.bounds.center : target.transform.position;
                }
                Input.SetMousePosition(ScreenPoint(spot));
            }
            // One frame lets the game see the new position and the enter and exit events.
            Step(1);
        }

        // Up from the object to the first one that handles the event, as Unity's event bubbling does.
        private static void Deliver<T>(GameObject target, ExecuteEvents.EventFunction<T> function) where T : IEventSystemHandler
        {
            // Walks from the object up through its parents and stops at the first one whose
            // handler reports the event handled, or whose handler threw.
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
            {
                if (Call(() => ExecuteEvents.Execute(t.gameObject, new PointerEventData(EventSystem.current), function)))
                {
                    return;
                }
            }
        }

        // Calls into the game as the engine does: an exception is logged and the game goes on.
        private static bool Call(Func<object> call)
        {
            try
            {
                // Only a boolean true counts as handled. A thrown exception is logged, so it
                // reaches OnLog and Errors, and counts as handled so the event goes no further.
                return call() is bool done && done;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                return true;
            }
        }

        private void Click(int button, int count)
        {
            // Each click holds the button for one frame, releases it, delivers a UI click for the
            // left button only, then runs one more frame. A double click is two of these, four
            // frames in all.
            for (int i = 0; i < count; i++)
            {
                Input.SetMouseButton(button, true);
                Step(1);
                Input.SetMouseButton(button, false);
                if (mPointedUI != null && button == 0)
                {
                    Deliver(mPointedUI, ExecuteEvents.pointerClickHandler);
                }
                Step(1);
            }
        }

        private void Drag(float x1, float z1, float x2, float z2)
        {
            // Presses at the start spot, then moves the mouse a fifth of the way on each of five
            // frames. "drag 0 0 10 0" passes x = 2, 4, 6, 8, 10, and the button is released one
            // frame after the last move.
            const int moves = 5;
            Point(null, new Vector3(x1, 0f, z1));
            Input.SetMouseButton(0, true);
            for (int i = 1; i <= moves; i++)
            {
                Step(1);
                Input.SetMousePosition(ScreenPoint(new Vector3(Mathf.Lerp(x1, x2, i / (float)moves), 0f, Mathf.Lerp(z1, z2, i / (float)moves))));
            }
            Input.SetMouseButton(0, false);
            Step(1);
        }

        private void Menu(string[] words)
        {
            // The object's name and the item may both hold spaces: try each split.
            for (int split = 2; split < words.Length; split++)
            {
                // For "menu Big Tree Chop down" the splits try the name "Big" with item "Tree Chop
                // down", then "Big Tree" with "Chop down", then "Big Tree Chop" with "down". The
                // first split that matches wins, so the shorter name is tried first.
                string name = string.Join(" ", words, 1, split - 1);
                string item = string.Join(" ", words, split, words.Length - split);
                // Scene objects first, then the prefab assets (as the editor offers both).
                foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>().Concat(Host.PrefabAssets.Select(prefab => prefab.transform)))
                {
                    foreach (MonoBehaviour component in t.GetComponents<MonoBehaviour>())
                    {
                        // A match on the component's type name selects just that component; a
                        // match on the object's name or display name lets each of its components
                        // be tried.
                        if (t.name != name && DisplayName(t.gameObject) != name && component.GetType().Name != name)
                        {
                            continue;
                        }
                        MethodInfo method = component.GetType()
                            .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                            .FirstOrDefault(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == item);
                        if (method != null)
                        {
                            // DoNotWrapExceptions makes the game's own exception reach Call and
                            // the log, not a TargetInvocationException wrapped around it.
                            Call(() => method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null));
                            Step(1);
                            return;
                        }
                    }
                }
            }
            // Reached only after every split has failed to find a match.
            mOutput.WriteLine("No such object with that menu item.");
        }

        private void PrintScreen()
        {
            string time = "";
            // The game time is shown only when the date service exists, such as in a level rather
            // than on the title screen.
            if (Services.DateTime != null)
            {
                FormattedDate date = Services.DateTime.GetFormattedDate();
                time = string.Format(", day {0} {1:00}:{2:00}", date.Days, date.Hours, date.Minutes);
            }
            mOutput.WriteLine("Scene " + SceneName() + time);
            foreach (Graphic text in UnityEngine.Object.FindObjectsOfType<Graphic>())
            {
                // Only Text and TextMeshProUGUI carry text; other graphics, empty texts, inactive
                // ones and those outside a Canvas are skipped. A line is labelled with its
                // enclosing Selectable, such as a button, when there is one.
                string value = text is Text plain ? plain.text : text is TextMeshProUGUI pro ? pro.text : null;
                if (!string.IsNullOrEmpty(value) && text.isActiveAndEnabled && text.GetComponentInParent<Canvas>() != null)
                {
                    Selectable owner = text.GetComponentInParent<Selectable>();
                    mOutput.WriteLine("  [" + (owner != null ? owner.name : text.name) + "] " + value.Replace("\n", " / "));
                }
            }
            if (Services.CharacterManager != null)
            {
                mOutput.WriteLine("Selected: " + string.Join(", ", Services.CharacterManager.GetSelectedCharactersList().Select(DisplayName)));
            }
            if (Camera.main != null)
            {
                mOutput.WriteLine("Camera over " + Position(Camera.main.transform.position));
            }
            // The world objects listed are those with an ObjectIdComponent, each with the
            // interaction it is showing, if any.
            foreach (ObjectIdComponent obj in UnityEngine.Object.FindObjectsOfType<ObjectIdComponent>())
            {
                var queue = obj.GetComponent<InteractionQueueComponent>();
                string doing = queue != null && queue.CurrentVisibleInteraction != null ? ": " + queue.CurrentVisibleInteraction.GetLocalizedName() : "";
                mOutput.WriteLine("  " + DisplayName(obj.gameObject) + " at " + Position(obj.transform.position) + doing);
            }
        }

        private static string Position(Vector3 position)
        {
            // Shows only x and z, with at most one decimal, in the invariant culture: (2, 0, -7.5)
            // prints as "(2, -7.5)".
            return string.Format(CultureInfo.InvariantCulture, "({0:0.#}, {1:0.#})", position.x, position.z);
        }

        private List<SaveFileMetaData> SaveFiles()
        {
            List<SaveFileMetaData> saves = GlobalGameData.Instance.GetAllSaveFiles();
            // Sorted with SaveFileMetaData's own ordering, so the numbers that saves prints are
            // the ones Save and delete resolve.
            saves.Sort();
            return saves;
        }

        private SaveFileMetaData Save(int number)
        {
            List<SaveFileMetaData> saves = SaveFiles();
            // Numbers are 1-based; 0 or a number past the end throws an ArgumentException.
            return number >= 1 && number <= saves.Count ? saves[number - 1] : throw new ArgumentException("no save " + number);
        }

        private void Saves()
        {
            List<SaveFileMetaData> saves = SaveFiles();
            mOutput.WriteLine(saves.Count == 0 ? "No saves." : "Saves (newest first):");
            for (int i = 0; i < saves.Count; i++)
            {
                // TimeStamp is read as ticks by the DateTime(long) constructor.
                mOutput.WriteLine("  " + (i + 1) + ": " + saves[i].FolderName + ", level " + saves[i].CurrentlyActiveLevelName + ", " + new DateTime(saves[i].TimeStamp).ToString("yyyy-MM-dd HH:mm:ss"));
            }
        }

        // The game has no load menu: load the save, then go to the title screen, which resumes its level.
        private void Load(int number)
        {
            // The title screen is reloaded only when LoadSaveFile reports success; the two frames
            // let it start and act on the loaded data.
            if (GlobalGameData.Instance.LoadSaveFile(Save(number).FolderName))
            {
                SceneManager.LoadScene("TitleScreen");
                Step(2);
            }
        }

        // A message repeated at once is printed once, with its count.
        private void OnLog(string condition, string stackTrace, LogType type)
        {
            // Errors, exceptions and failed asserts are added to Errors even when their printed
            // line is folded as a repeat.
            bool error = type == LogType.Error || type == LogType.Exception || type == LogType.Assert;
            string line = (error ? "ERROR: " : type == LogType.Warning ? "WARNING: " : "log: ") + condition;
            if (error)
            {
                Errors.Add(condition);
            }
            // Identical means the same type prefix and the same text; only the count grows.
            if (line == mLastLog)
            {
                mRepeats++;
                return;
            }
            FlushRepeats();
            mLastLog = line;
            mOutput.WriteLine(line);
            if (type == LogType.Exception)
            {
                // Exceptions also print the first three lines of their stack trace.
                mOutput.WriteLine(string.Join("\n", stackTrace.Split('\n').Take(3)));
            }
        }

        private void FlushRepeats()
        {
            // Clearing mLastLog as well makes the next message print even if it matches the one
            // before the flush.
            if (mRepeats > 0)
            {
                mOutput.WriteLine("  (the same " + mRepeats + " more times)");
            }
            mRepeats = 0;
            mLastLog = null;
        }
    }
}
