/*
 * Runs the game without a screen. Main takes the prefs folder and the ad fill switch from
 * environment variables, Start builds the two scenes and loads scene 1, and each stdin line that
 * is not blank and does not start with # is echoed and passed to Run. Run dispatches on the first
 * word. scene, touch, release, click and focus each end with one Frame, frames advances N, and
 * show or an unknown word advances none. The finger position and touching flag are shared between
 * touch, release and Click, which hands the finger to pointer-event handlers. A failing command
 * only prints an error.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

// The host's part of Tap Guns: what Unity does around the game's scripts. It registers the two
// scenes, loads the menu, then reads one command a line from standard input.
public static class Program {
    /// <summary>
    /// The last touch position, kept between commands, so "touch" without coordinates and
    /// pointer-event clicks reuse it; this default holds until a touch gives coordinates.
    /// </summary>
    static Vector2 finger = new Vector2(540, 960);
    /// <summary>
    /// True from a touch until release, so a second "touch" moves the held finger instead of
    /// pressing again.
    /// </summary>
    static bool touching;

    public static void Main(string[] args) {
        // TAPGUNS_PREFS wins when set; otherwise the prefs go to .tapguns under the current
        // directory.
        string folder = Environment.GetEnvironmentVariable("TAPGUNS_PREFS") ?? Path.Combine(Directory.GetCurrentDirectory(), ".tapguns");
        // Ads fill unless TAPGUNS_NO_FILL exists at all; any value, even empty, turns fill off.
        AdFill.Available = Environment.GetEnvironmentVariable("TAPGUNS_NO_FILL") == null;
        Start(folder);
        Console.WriteLine("Tap Guns: scene N | frames N | touch [x y] | release | click Type.Method [arg] | focus on|off | show");
        string line;
        // ReadLine returns null at end of input, which ends the program.
        while ((line = Console.ReadLine()) != null) {
            line = line.Trim();
            // Blank and # lines are skipped before the echo, so they leave no trace in the output.
            if (line.Length == 0 || line.StartsWith("#")) {
                continue;
            }
            Console.WriteLine("> " + line);
            try {
                Run(line);
            } catch (Exception e) {
                // Methods called through reflection in Click wrap their exception in
                // TargetInvocationException; printing the inner one shows the real error.
                Console.WriteLine("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
            }
        }
    }

    /// <summary>
    /// Can be called again to restart: the host is reset and touching cleared, so a stale press
    /// cannot turn the next touch into a move.
    /// </summary>
    public static void Start(string prefsFolder) {
        EngineHost.Reset(prefsFolder);
        touching = false;
        // The scenes must be registered before LoadScene(1), and the Frame afterwards lets the
        // loaded scene run its first update.
        EngineHost.RegisterScene(1, "start", MenuScene.Build);
        EngineHost.RegisterScene(2, "game", GameScene.Build);
        SceneManager.LoadScene(1);
        EngineHost.Frame();
    }

    public static void Run(string line) {
        // Main has trimmed the line and skipped empty ones, so w[0] always exists. A missing
        // argument such as a bare "scene" throws IndexOutOfRangeException, which Main prints.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w[0]) {
            case "scene":
                SceneManager.LoadScene(int.Parse(w[1]));
                EngineHost.Frame();
                break;
            case "frames":
                EngineHost.Frames(int.Parse(w[1]));
                break;
            case "touch":
                if (w.Length > 2) {
                    // InvariantCulture makes "540.5" parse with a dot in any locale. "touch 100"
                    // with a single number is not enough to change the finger, so the old position
                    // is used.
                    finger = new Vector2(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture));
                }
                // Example: "touch 100 200" calls Touch at (100, 200), then "touch 150 200" calls
                // MoveTouch to (150, 200) until "release".
                if (touching) {
                    EngineHost.MoveTouch(finger);
                } else {
                    EngineHost.Touch(finger);
                }
                touching = true;
                EngineHost.Frame();
                break;
            case "release":
                EngineHost.Release();
                touching = false;
                EngineHost.Frame();
                break;
            case "click":
                // The argument is every word after the target, rejoined with single spaces, so
                // "click T.M a  b" passes "a b"; with no words it is null.
                object result = Click(w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null);
                if (result != null) {
                    // Void methods return null through Invoke, so they print nothing.
                    Console.WriteLine("= " + result);
                }
                EngineHost.Frame();
                break;
            case "focus":
                // Any word other than "on" counts as off.
                EngineHost.Focus(w[1] == "on");
                EngineHost.Frame();
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("unknown command: " + w[0]);
                break;
        }
    }

    // A UI button: calls that public method on the active component of that type; a static method needs no component.
    public static object Click(string target, string arg) {
        // The split is at the last dot, so "N.Type.Method" gives type "N.Type" and method
        // "Method". A target without a dot throws here, and Main prints it.
        string typeName = target.Substring(0, target.LastIndexOf('.'));
        string methodName = target.Substring(typeName.Length + 1);
        // Types are searched in DataManager's assembly by simple or full name; if two types share
        // a simple name, the first one GetTypes returns is used.
        Type type = typeof(DataManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
        if (type == null) {
            throw new ArgumentException("no type " + typeName);
        }
        // Takes the first public method with the name whose parameter count is 1 with an argument
        // and 0 without, or any one-parameter method taking BaseEventData, with or without an
        // argument. First throws if none matches.
        MethodInfo m = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public).First(x => x.Name == methodName && x.GetParameters().Length == (arg == null ? 0 : 1) || x.Name == methodName && x.GetParameters().Length == 1 && typeof(BaseEventData).IsAssignableFrom(x.GetParameters()[0].ParameterType));
        object first = null;
        if (!m.IsStatic) {
            // FindAll<T> is generic and the type is only known at run time, so it is called
            // through MakeGenericMethod; the first component it returns is the target.
            object components = typeof(EngineHost).GetMethod("FindAll").MakeGenericMethod(type).Invoke(null, null);
            first = ((System.Collections.IEnumerable)components).Cast<object>().FirstOrDefault();
            if (first == null) {
                throw new ArgumentException("no active " + typeName);
            }
        }
        object[] values = new object[m.GetParameters().Length];
        if (values.Length == 1) {
            Type p = m.GetParameters()[0].ParameterType;
            if (typeof(BaseEventData).IsAssignableFrom(p)) {
                // Event handlers get a PointerEventData at the current finger position, as a real
                // press at that spot would.
                values[0] = new PointerEventData(EventSystem.current) { position = finger };
            } else if (p.IsEnum) {
                // Enum arguments are parsed by member name or by a number written as a string.
                values[0] = Enum.Parse(p, arg);
            } else {
                // arg is not null here, because without one only a BaseEventData method can have a
                // parameter. Invariant conversion turns "2.5" into 2.5f for float and "3" into 3
                // for int.
                values[0] = Convert.ChangeType(arg, p, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        // first stays null for a static method, which Invoke allows.
        return m.Invoke(first, values);
    }

    // The active UI texts and the stored prefs.
    static void Show() {
        foreach (UnityEngine.UI.Text t in EngineHost.FindAll<UnityEngine.UI.Text>()) {
            Console.WriteLine("text " + t.name + ": " + t.text);
        }
        DataManager dm = DataManager.instance;
        // The four mute flags are negated, so sound=True means sound is not muted.
        Console.WriteLine("prefs: coins=" + dm.curCoins + " level=" + dm.curLevel + " gun=" + dm.curGun + " skin=" + dm.curSkin
            + " giftFree=" + dm.giftFree + " showTutor=" + dm.showTutor + " firstTutorCompleted=" + dm.firstTutorCompleted
            + " sound=" + !dm.soundMute + " music=" + !dm.musicMute + " notify=" + !dm.notifyMute + " vibro=" + !dm.vibroMute
            + " levelCoins=" + dm.levelCoins + " levelStars=" + dm.levelStars + " runCount=" + dm.runCount);
    }
}
