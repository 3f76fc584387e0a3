// Stands in for Unity's Application, Screen, SystemInfo, PlayerPrefs, Debug, Resources, attributes and enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine;

/// <summary>
/// Gives fixed or environment-driven values for the Unity settings the game reads, keeps
/// PlayerPrefs in a JSON file, and serves Resources from files. Prefab templates are built from
/// line-based .prefab descriptions whose commands add components, tags, list sizes, children,
/// hidden children, field links and buttons.
/// </summary>
public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }
public enum SystemLanguage
{
    Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
    French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
    Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
    Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
}
public enum KeyCode { Escape = 27 }

[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

public static class Application
{
    static string szEnv, szPath;
    /// <summary>
    /// Always Android, and isPlaying is always true, whatever the real platform; Unity reports the
    /// platform it runs on.
    /// </summary>
    public static RuntimePlatform platform => RuntimePlatform.Android;
    /// <summary>
    /// Read from the WHALE_LANGUAGE environment variable instead of the operating system, falling
    /// back to English when the variable is unset or is not a language name.
    /// </summary>
    public static SystemLanguage systemLanguage =>
        Enum.TryParse(Environment.GetEnvironmentVariable("WHALE_LANGUAGE"), true, out SystemLanguage l) ? l : SystemLanguage.English;
    public static bool isPlaying => true;
    public static int targetFrameRate { get; set; } = -1;
    public static string identifier => "com.example.whaleshooter";
    public static string productName => "Whale Shooter";
    public static string version => "1.0.0";
    /// <summary>
    /// Taken from WHALE_DATA_PATH, or else a save folder under the working directory, and created
    /// on first read. The variable is checked again on every read, so changing it moves the save
    /// folder, and PlayerPrefs then reloads from the new place.
    /// </summary>
    public static string persistentDataPath
    {
        get
        {
            string s = Environment.GetEnvironmentVariable("WHALE_DATA_PATH");
            if (szPath == null || s != szEnv)
            {
                szEnv = s;
                szPath = Path.GetFullPath(string.IsNullOrEmpty(s) ? "save" : s);
                Directory.CreateDirectory(szPath);
            }
            return szPath;
        }
    }
    /// <summary>
    /// OpenURL opens nothing and Quit exits nothing: both are only recorded in Engine.Calls, and
    /// Quit also makes Engine.Run stop stepping.
    /// </summary>
    public static void OpenURL(string s) => Engine.Calls.Add("Application.OpenURL " + s);
    public static void Quit() { Engine.bQuit = true; Engine.Calls.Add("Application.Quit"); }
}

public static class Screen
{
    public static int width => 720;
    public static int height => 1280;
    public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
}
public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }
public static class SystemInfo
{
    public static string deviceModel => "WhaleHost";
    public static string operatingSystem => "Android OS 10 / API-29 (stand-in)";
}

public static class Debug
{
    public static void LogError(object o) => Console.Error.WriteLine("Error: " + o);
}

// A JSON file playerprefs.json under Application.persistentDataPath, read at first use, written on every Set.
public static class PlayerPrefs
{
    internal class Store
    {
        public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
        public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
    }
    internal static string szPath;
    static Store st;
    static Store Current
    {
        get
        {
            string p = Path.Combine(Application.persistentDataPath, "playerprefs.json");
            if (p != szPath) { szPath = p; st = File.Exists(p) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(p)) : new Store(); }
            return st;
        }
    }
    static void Put<T>(Dictionary<string, T> d, string k, T v)
    {
        var s = Current;
        s.ints.Remove(k); s.floats.Remove(k); s.strings.Remove(k);
        d[k] = v;
        Save();
    }
    public static int GetInt(string k, int d = 0) => Current.ints.TryGetValue(k, out var v) ? v : d;
    public static string GetString(string k, string d = "") => Current.strings.TryGetValue(k, out var v) ? v : d;
    public static void SetInt(string k, int v) => Put(Current.ints, k, v);
    public static void SetString(string k, string v) => Put(Current.strings, k, v ?? "");
    public static void Save() { var s = Current; File.WriteAllText(szPath, JsonSerializer.Serialize(s, new JsonSerializerOptions { WriteIndented = true })); }
}

// Loads from Engine.ResourcesRoot: <path>.prefab descriptions as prefab templates, text files as TextAssets,
// blank assets for asset types, and blank placeholder objects for art with no file.
public static class Resources
{
    internal static Dictionary<string, Object> dCache = new();
    static Dictionary<string, Type> dTypes = new();
    static readonly string[] aExt = { "", ".txt", ".csv", ".xml", ".json", ".bytes" };

    public static Object Load(string path) => Load(path, null);
    public static Object Load(string path, Type t)
    {
        string key = path + "|" + t;
        if (!dCache.TryGetValue(key, out var o) || !o)
        {
            o = Make(path, t);
            if (o == null) return null;
            dCache[key] = o;
        }
        return t != null && typeof(Component).IsAssignableFrom(t) ? ((GameObject)o).GetComponent(t) : o;
    }
    static Object Make(string path, Type t)
    {
        bool bGo = t == null || t == typeof(Object) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
        string f;
        if (bGo && (f = FindFile(path + ".prefab")) != null) return Prefab(path, f);
        if ((t == null || t == typeof(Object) || t == typeof(TextAsset)) && (f = aExt.Select(e => FindFile(path + e)).FirstOrDefault(x => x != null)) != null)
            return new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) };
        // Where Unity's Resources.Load gives null for a missing path, a request for a GameObject
        // or component gets an empty template object here, and other concrete asset types get a
        // blank instance.
        if (bGo) return new GameObject(Name(path), false) { bTemplate = true, bHolder = true };
        if (t != typeof(TextAsset) && typeof(Object).IsAssignableFrom(t) && !t.IsAbstract) return Engine.Blank(t, Name(path));
        return null;
    }
    public static void UnloadAsset(Object o) { foreach (var k in dCache.Where(kv => ReferenceEquals(kv.Value, o)).Select(kv => kv.Key).ToList()) dCache.Remove(k); }
    /// <summary>
    /// Frees nothing and is done at once.
    /// </summary>
    public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }

    static string Name(string path) => path.Substring(path.LastIndexOf('/') + 1);
    static string FindFile(string rel)
    {
        string p = Path.Combine(Engine.ResourcesRoot, rel);
        if (File.Exists(p)) return p;
        string cur = Engine.ResourcesRoot;
        foreach (var s in rel.Split('/'))
        {
            if (!Directory.Exists(cur)) return null;
            cur = Directory.EnumerateFileSystemEntries(cur).FirstOrDefault(e => string.Equals(Path.GetFileName(e), s, StringComparison.OrdinalIgnoreCase));
            if (cur == null) return null;
        }
        return File.Exists(cur) ? cur : null;
    }
    static GameObject Prefab(string path, string file)
    {
        var go = new GameObject(Name(path), false) { bTemplate = true };
        var aSizes = new List<(string, int)>();
        var aFields = new List<(string, Transform, Type[])>();
        foreach (var raw in File.ReadAllLines(file))
        {
            string s = raw.Split('#')[0].Trim();
            if (s == "") continue;
            string[] a = s.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            string arg = a.Length > 1 ? a[1].Trim() : "";
            switch (a[0])
            {
                case "component":
                    var t = FindType(arg);
                    if (t == null) Debug.LogError(file + ": no component type " + arg); else go.AddComponent(t);
                    break;
                case "tag": go.tag = arg; break;
                case "size":
                    var b = arg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    aSizes.Add((b[0], int.Parse(b[1])));
                    break;
                case "child":
                case "hide": // hide <childpath>: a child that the prefab holds inactive until the game shows it
                case "field": // field <name> <childpath>|@<prefab> [components]: the field gets that child (carrying the components) or prefab
                case "button": // button <handler> <childpath>: that child is the button wired to the handler of the component above it
                    var w = arg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    string szPath = w[a[0] == "field" || a[0] == "button" ? 1 : 0];
                    Transform tr = go.transform;
                    if (szPath[0] == '@') tr = ((GameObject)Load(szPath.Substring(1))).transform;
                    else foreach (var n in szPath.Split('/')) tr = tr.Find(n) ?? Engine.NewChild(n, tr, false);
                    if (a[0] == "field") aFields.Add((w[0], tr, w.Skip(2).Select(FindType).ToArray()));
                    if (a[0] == "hide") tr.gameObject.SetActive(false);
                    if (a[0] == "button") tr.gameObject.AddComponent<UI.Button>().szOnClick = w[0];
                    break;
                default: Debug.LogError(file + ": unknown line " + s); break;
            }
        }
        foreach (var (f, tr, ct) in aFields)
        {
            foreach (var t in ct) tr.gameObject.AddComponent(t);
            foreach (var c in go.GetComponentsInChildren<Component>(true))
                foreach (var fi in Engine.Fields(c.GetType()).Where(x => x.Name == f))
                    fi.SetValue(c, fi.FieldType == typeof(GameObject) ? tr.gameObject : tr.gameObject.GetComponent(fi.FieldType) ?? tr.gameObject.AddComponent(fi.FieldType));
        }
        foreach (var (f, n) in aSizes)
        {
            string[] p = f.Split('.'); // list.field: the field of each element of a list of [Serializable] objects
            var l = go.GetComponentsInChildren<Component>(true).Where(c => Engine.Fields(c.GetType()).Any(x => x.Name == p[0])).ToList();
            if (l.Count == 0) Debug.LogError(file + ": no field " + f);
            foreach (var c in l)
            {
                if (p.Length == 1) { Engine.AddSizes(c, (f, n)); continue; }
                var li = (System.Collections.IList)Engine.Fields(c.GetType()).First(x => x.Name == p[0]).GetValue(c);
                for (int i = 0; i < li.Count; i++)
                {
                    li[i] ??= Activator.CreateInstance(Engine.Elem(li.GetType()));
                    var fi = li[i].GetType().GetField(p[1]);
                    fi.SetValue(li[i], Array.CreateInstance(fi.FieldType.GetElementType(), n));
                }
            }
        }
        return go;
    }
    internal static Type FindType(string s)
    {
        if (dTypes.TryGetValue(s, out var t)) return t;
        string szStubs = typeof(Object).Assembly.GetName().Name;
        foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
        {
            if (asm != typeof(Object).Assembly && !asm.GetReferencedAssemblies().Any(n => n.Name == szStubs)) continue;
            Type[] a;
            try { a = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { a = e.Types.Where(x => x != null).ToArray(); }
            t = a.FirstOrDefault(x => (x.FullName == s || x.Name == s) && typeof(Component).IsAssignableFrom(x));
            if (t != null) return dTypes[s] = t;
        }
        return null;
    }
}

public class TextAsset : Object
{
    public string text { get; }
    public TextAsset(string s) => text = s;
    public override string ToString() => text;
}
public class Sprite : Object
{
    public Rect rect => new Rect(0, 0, 100, 100);
}
public class Font : Object
{
    public static Font CreateDynamicFontFromOSFont(string s, int n) => new Font { name = s };
    public static string[] GetOSInstalledFontNames() => new[] { "Arial", "Noto Sans" };
}
