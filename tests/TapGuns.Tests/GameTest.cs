using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as a fresh program on an empty prefs folder, as a player's first start,
// and drives it through the host's own commands (examples/Play).
public abstract class GameTest : IDisposable {
    /// <summary>
    /// A new folder per test, so no saved state is shared between tests.
    /// </summary>
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "tapguns-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> log = new List<string>();

    protected GameTest() {
        Directory.CreateDirectory(folder);
        Restart();
    }

    // A new process on the same prefs folder: the game's statics are as a new process has them.
    protected void Restart() {
        // The game's statics outlive Program.Start, so they are cleared here by reflection.
        foreach (Type t in typeof(DataManager).Assembly.GetTypes()) {
            // && binds before ||, so types with no namespace are kept. Open generic types are
            // skipped because their statics cannot be set.
            if (t.Namespace != null && !t.Namespace.StartsWith("ELBELIA") || t.ContainsGenericParameters) {
                continue;
            }
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
                // Only writable delegate fields are cleared. Otherwise handlers added by an
                // earlier start would stay attached and fire a second time.
                if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsLiteral && !f.IsInitOnly) {
                    f.SetValue(null, null);
                }
            }
        }
        SdkStandIns.Reset();
        AdFill.Available = true;
        AndroidDevices.KaCalls.Clear();
        log.Clear();
        // The log is hooked before the start so that start-up lines are captured.
        EngineHost.Log = log.Add;
        Program.Start(folder);
    }

    protected void Run(params string[] lines) {
        foreach (string line in lines) {
            Program.Run(line);
        }
    }

    protected DataManager dm => DataManager.instance;

    protected static T Find<T>() {
        return EngineHost.FindAll<T>().FirstOrDefault();
    }

    // The text an active UI label shows.
    protected static string Label(string name) {
        return EngineHost.FindAll<UnityEngine.UI.Text>().FirstOrDefault(t => t.name == name)?.text;
    }

    protected bool Logged(string text) {
        return log.Any(l => l.Contains(text));
    }

    public void Dispose() {
        EngineHost.Log = Console.WriteLine;
        // A file still held open can make the delete fail. The folder is then left behind rather
        // than failing the test.
        try {
            Directory.Delete(folder, true);
        } catch (IOException) {
        }
    }
}
