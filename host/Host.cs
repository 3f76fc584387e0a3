/*
 * Runs a text command loop that drives the game inside this process. Program reads lines from
 * standard input or a file. HostSession.Run turns each line into a button press, touch, typed
 * text, key, wait or show, runs the engine a few frames and returns the collected output. Start
 * and every Run clear the one StringBuilder, which then gathers command output, error reports and
 * game callbacks; setErrors makes each distinct error print only once per session. Stamp records
 * when each active component was first seen, so a plain press picks the one that appeared last.
 * Press finds the type and handler by reflection, checks with Untappable that a player could reach
 * its button, converts the arguments and invokes it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The engine's part of a run: scenes, frames and typed input. Tests drive it in-process or as the exe.
public class HostSession
{
    /// <summary>
    /// Printed verbatim by the help command; its command list matches the cases in Run's switch.
    /// </summary>
    public const string HELP =
        "press <Type>[#i].<Method> [args]  call a button handler on the newest (or i-th in tree order) active component\n" +
        "                                   (not where a player could not tap: button hidden, switched off or under a popup)\n" +
        "touch x y | drag x y | release x y  press, move, release at a screen point (720x1280)\n" +
        "type <text>                        fill the newest active input field\n" +
        "back                               the back key\n" +
        "wait <seconds> | frames <n>        run the game\n" +
        "show                               active objects, texts, gold/score/shots, calls since the last show\n" +
        "help | quit\n";

    /// <summary>
    /// Frames run after each input command (press, type, touch, drag, release, back) so the game
    /// reacts before output returns; wait and frames do not use it.
    /// </summary>
    public int nFramesAfter = 5;
    /// <summary>
    /// Set by quit, or once Engine.bQuit turns true; Program's read loop stops on it.
    /// </summary>
    public bool bDone;
    /// <summary>
    /// Cleared at the start of Start and Run, so callbacks the game fires during that command's
    /// frames land in that command's output.
    /// </summary>
    readonly StringBuilder sb = new StringBuilder();
    /// <summary>
    /// Key is the exception type name plus message plus trimmed stack, so an error thrown again on
    /// every frame prints only the first time.
    /// </summary>
    readonly HashSet<string> setErrors = new HashSet<string>();
    /// <summary>
    /// Epoch at which each component was first seen active; destroyed components are pruned in
    /// Stamp.
    /// </summary>
    readonly Dictionary<MonoBehaviour, int> dSeen = new Dictionary<MonoBehaviour, int>();
    /// <summary>
    /// nEpoch counts Stamp calls; nCallsShown is how many Engine.Calls entries show has already
    /// printed.
    /// </summary>
    int nEpoch, nCallsShown;

    /// <summary>
    /// Registers scenes, loads AppStart and runs 10 frames; a load error is reported in the output
    /// by Guard instead of escaping to Program.
    /// </summary>
    public string Start()
    {
        sb.Clear();
        Scenes.Register();
        Guard(() => SceneManager.LoadScene("AppStart"));
        Frames(10);
        Stamp();
        return sb.ToString();
    }

    public string Run(string szLine)
    {
        sb.Clear();
        // Blank lines and lines starting with # return nothing and skip Stamp, so scripts can
        // carry comments.
        string[] arr = szLine.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (arr.Length == 0 || arr[0].StartsWith("#"))
            return string.Empty;
        try
        {
            switch (arr[0])
            {
                case "press": Press(arr); Frames(nFramesAfter); break;
                // The text is all of the trimmed line after "type", so inner spaces survive: "type
                // a b" fills "a b". With no active input field, Last throws and the generic catch
                // prints it with "?".
                case "type": Active().OfType<InputField>().Last().text = szLine.Trim().Substring(4).Trim(); Frames(nFramesAfter); break;
                // A missing or non-numeric coordinate throws in Num and is reported by the generic
                // catch.
                case "touch": Input.Press(Point(arr)); Frames(nFramesAfter); break;
                case "drag": Input.Move(Point(arr)); Frames(nFramesAfter); break;
                case "release": Input.Release(Point(arr)); Frames(nFramesAfter); break;
                case "back": Input.PressKey(KeyCode.Escape); Frames(nFramesAfter); break;
                // Seconds become frames by Engine.FRAME, and the 0.001 keeps float error from
                // adding a frame: with a 0.02 s frame, wait 0.1 gives about 5.0000001, minus 0.001
                // is just under 5, ceiling 5 instead of 6.
                case "wait": Frames((int)Math.Ceiling(Num(arr, 1) / Engine.FRAME - 0.001)); break;
                // The count is truncated: "frames 2.7" runs 2.
                case "frames": Frames((int)Num(arr, 1)); break;
                case "show": Show(); break;
                case "help": sb.Append(HELP); break;
                case "quit": bDone = true; break;
                default: sb.AppendLine("? unknown command '" + arr[0] + "' (help lists them)"); break;
            }
        }
        catch (TargetInvocationException e)
        {
            Error(e);
        }
        catch (Exception e)
        {
            sb.AppendLine("? " + e.Message);
        }
        // Runs after every command, failed or not, so components created by this command get the
        // current epoch.
        Stamp();
        if (Engine.bQuit)
        {
            bDone = true;
            sb.AppendLine("(application quit)");
        }
        return sb.ToString();
    }

    void Frames(int n)
    {
        // Stops early once the game quits; each frame is guarded, so one throwing frame is
        // reported and later frames still run.
        for (int i = 0; i < n && !Engine.bQuit; i++)
            Guard(Engine.Step);
    }

    // First-seen order of components, so that "newest" means the one that appeared last.
    void Stamp()
    {
        // Components already in dSeen keep their first epoch and only new ones get this one: panel
        // A seen at epoch 2 and panel B of the same type at epoch 5 makes B the one a plain press
        // picks.
        nEpoch++;
        foreach (MonoBehaviour c in Active())
            if (!dSeen.ContainsKey(c)) dSeen[c] = nEpoch;
        // Unity's == treats destroyed objects as null, so this drops them; ToList is needed
        // because removing while enumerating Keys throws.
        foreach (MonoBehaviour c in dSeen.Keys.Where(k => k == null).ToList())
            dSeen.Remove(c);
    }

    void Guard(Action a)
    {
        try { a(); }
        catch (Exception e) { Error(e); }
    }

    void Error(Exception e)
    {
        // Strips nested reflection wrappers to reach the innermost cause.
        while (e is TargetInvocationException && e.InnerException != null)
            e = e.InnerException;
        // Keeps at most 8 stack lines, drops reflection frames and indents each by three spaces.
        string szStack = string.Join("\n", (e.StackTrace ?? "").Split('\n').Where(s => !s.Contains(" System.Reflection.")).Take(8).Select(s => "   " + s.Trim()));
        // HashSet.Add returns false for a repeat, which suppresses the print.
        if (setErrors.Add(e.GetType().Name + e.Message + szStack))
            sb.AppendLine("! " + e.GetType().FullName + ": " + e.Message + "\n" + szStack);
    }

    static float Num(string[] arr, int i)
    {
        // Invariant culture makes "0.5" parse the same under any machine locale.
        return float.Parse(arr[i], CultureInfo.InvariantCulture);
    }

    static Vector2 Point(string[] arr)
    {
        return new Vector2(Num(arr, 1), Num(arr, 2));
    }

    // press Type.Method args / press Type#i.Method args
    void Press(string[] arr)
    {
        string szTarget = arr[1];
        // The last dot splits type from method, so "NS.Panel.Close" keeps "NS.Panel" as the type;
        // a target without a dot throws in Substring and prints as "?".
        int nDot = szTarget.LastIndexOf('.');
        string szType = szTarget.Substring(0, nDot), szMethod = szTarget.Substring(nDot + 1);
        int nIndex = -1;
        // "Panel#1.Close" gives type "Panel" and index 1 into the candidates in tree order.
        int nHash = szType.IndexOf('#');
        if (nHash >= 0)
        {
            nIndex = int.Parse(szType.Substring(nHash + 1));
            szType = szType.Substring(0, nHash);
        }
        Type type = FindType(szType);
        if (type == null)
            throw new ArgumentException("no component type " + szType);
        // Every active component assignable to the type, in the tree order Active yields.
        List<MonoBehaviour> list = Active().Where(c => type.IsInstanceOfType(c)).ToList();
        if (list.Count == 0 && type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) is MonoBehaviour inst
            && inst && inst.gameObject.activeInHierarchy)
            list.Add(inst); // a Singleton is made on first use; a destroyed scene's instance is not active
        if (list.Count == 0)
            throw new InvalidOperationException("no active " + type.Name);
        // Stamps again so every candidate, including one taken from Instance, has an epoch before
        // dSeen is indexed.
        Stamp();
        // An index picks by tree order and throws when out of range; otherwise the highest epoch
        // wins, and on a tie OrderBy keeps tree order so Last takes the later one.
        MonoBehaviour target = nIndex < 0 ? list.OrderBy(c => dSeen[c]).Last() : list[nIndex];

        string[] args = arr.Skip(2).ToArray();
        // The first public method with this name whose non-callback parameters can take the given
        // arguments: Buy(int id, int n = 1, Action done) matches "Buy 3" and "Buy 3 2" but not a
        // bare "Buy".
        MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(mi =>
            mi.Name == szMethod && mi.GetParameters().Count(p => !IsCallback(p)) >= args.Length &&
            mi.GetParameters().Count(p => !p.HasDefaultValue && !IsCallback(p)) <= args.Length);
        if (m == null)
            throw new MissingMethodException(type.Name, szMethod);
        // Checked after the method lookup, so a misspelled method is reported before reachability.
        string szWhy = Untappable(target, szMethod);
        if (szWhy != null)
            throw new InvalidOperationException(type.Name + "." + szMethod + " not called: " + szWhy);
        ParameterInfo[] ps = m.GetParameters();
        object[] values = new object[ps.Length];
        // i walks the parameters and j the typed arguments: callbacks get a recording delegate,
        // the next argument is converted for each other parameter, and the rest take their
        // defaults.
        for (int i = 0, j = 0; i < ps.Length; i++)
            values[i] = IsCallback(ps[i]) ? Callback(ps[i]) : j < args.Length ? Arg(args[j++], ps[i].ParameterType) : ps[i].DefaultValue;
        m.Invoke(target, values);
    }

    // Why a player could not tap the handler's button: the button that a scene or prefab wires to it is hidden or switched off,
    // or it (or, where none is wired, the component) lies beneath a popup shown later on the same canvas. Null where it can be tapped.
    static string Untappable(MonoBehaviour target, string szMethod)
    {
        // Every button under the roots, inactive ones included, whose szOnClick names the handler
        // and whose target, or when unset the nearest owner above it, is this component.
        List<Button> list = Engine.Roots().SelectMany(go => go.GetComponentsInChildren<Button>(true))
            .Where(b => b.szOnClick == szMethod && (b.target ?? Owner(b.transform, szMethod)) == target).ToList();
        GameObject obj = target.gameObject;
        if (list.Count > 0)
        {
            // One visible, enabled button is enough; otherwise the reason names the first wired
            // one.
            Button button = list.FirstOrDefault(b => b.gameObject.activeInHierarchy && b.enabled);
            if (button == null)
                return "its button " + list[0].name + (list[0].gameObject.activeInHierarchy ? " is switched off" : " is hidden");
            obj = button.gameObject;
        }
        // For each active popup with a parent, climbs from the button (or component) to its
        // ancestor that shares the popup's parent.
        foreach (SOLVITIX.Popup popup in Active().OfType<SOLVITIX.Popup>().Where(p => p.transform.parent != null))
        {
            Transform t = obj.transform;
            while (t != null && t.parent != popup.transform.parent)
                t = t.parent;
            // A sibling earlier in child order is drawn before the popup and so lies under it;
            // content inside the popup (t is the popup itself) and objects under another parent (t
            // ends null) are not blocked.
            if (t != null && t != popup.transform && Index(t) < Index(popup.transform))
                return "it lies beneath " + popup.name;
        }
        return null;
    }

    // The nearest component at or above t that has the handler: the one a prefab's button is wired to.
    static Component Owner(Transform t, string szMethod)
    {
        // For each ancestor, only the components on that transform itself are checked, inactive
        // ones included.
        for (; t != null; t = t.parent)
            foreach (MonoBehaviour c in t.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.transform == t))
                if (c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Any(mi => mi.Name == szMethod))
                    return c;
        return null;
    }

    /// <summary>
    /// Position of t among its parent's children; callers pass only transforms that have a parent.
    /// </summary>
    static int Index(Transform t)
    {
        int i = 0;
        while (t.parent.GetChild(i) != t) i++;
        return i;
    }

    // A callback parameter (Action, Action<string>) gets one that prints "callback <name> [text]" when the game calls it.
    static bool IsCallback(ParameterInfo p) => p.ParameterType == typeof(Action) || p.ParameterType == typeof(Action<string>);

    /// <summary>
    /// The delegates capture sb, so a call the game makes in a later frame of the same command
    /// appends to that command's output.
    /// </summary>
    object Callback(ParameterInfo p)
    {
        if (p.ParameterType == typeof(Action)) return (Action)(() => sb.AppendLine("callback " + p.Name));
        return (Action<string>)(s => sb.AppendLine("callback " + p.Name + " " + s));
    }

    /// <summary>
    /// Enums parse case-insensitively; bool is true only for "1" or any-case "true", anything else
    /// false; other types go through Convert with invariant culture, so "2.5" becomes a float.
    /// </summary>
    static object Arg(string s, Type t)
    {
        if (t == typeof(string)) return s;
        if (t.IsEnum) return Enum.Parse(t, s, true);
        if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
        return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Returns the first Component type, across loaded assemblies in their order, whose full or
    /// short name matches; an assembly that only partly loads still offers the types that loaded.
    /// </summary>
    static Type FindType(string szName)
    {
        foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
        {
            Type[] types;
            try { types = asm.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            Type found = types.FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && (t.FullName == szName || t.Name == szName));
            if (found != null) return found;
        }
        return null;
    }

    static IEnumerable<MonoBehaviour> Active()
    {
        // Only roots that exist and are active, and only components on active objects, root by
        // root in tree order.
        return Engine.Roots().Where(go => go != null && go.activeInHierarchy).SelectMany(go => go.GetComponentsInChildren<MonoBehaviour>());
    }

    // The active objects as a tree, with the game's components and the texts they show.
    void Show()
    {
        // First gathers each object's text and its non-UnityEngine components, then prints that
        // root's tree.
        Dictionary<GameObject, string> texts = new Dictionary<GameObject, string>();
        Dictionary<GameObject, List<string>> comps = new Dictionary<GameObject, List<string>>();
        foreach (GameObject root in Engine.Roots().Where(go => go != null && go.activeInHierarchy))
        {
            foreach (Text t in root.GetComponentsInChildren<Text>())
                texts[t.gameObject] = t.text;
            foreach (MonoBehaviour c in root.GetComponentsInChildren<MonoBehaviour>())
            {
                string szNs = c.GetType().Namespace ?? "";
                // Types in UnityEngine namespaces are left out so each line lists only the game's
                // own components.
                if (szNs.StartsWith("UnityEngine")) continue;
                if (!comps.TryGetValue(c.gameObject, out List<string> l)) comps[c.gameObject] = l = new List<string>();
                l.Add(c.GetType().Name);
            }
            Tree(root.transform, 0, texts, comps);
        }

        sb.Append("gold " + SOLVITIX.User.SAVE_DATA.gold);
        if (ScoreManager.Instance != null)
            sb.Append("  score " + ScoreManager.Instance.GetCurrentScore());
        if (PlayerManager.Instance != null)
            sb.Append("  shots " + PlayerManager.Instance.GetShootCount() + "  rescue " + PlayerManager.Instance.GetRescueCount() + "/" + PlayerManager.Instance.GetRescueMaxCount());
        sb.AppendLine();
        // Prints the calls made since the last show, but at most the last 10: with 25 calls and 3
        // shown before, Skip(max(3, 15)) prints calls 16 to 25.
        foreach (string sz in Engine.Calls.Skip(Math.Max(nCallsShown, Engine.Calls.Count - 10)))
            sb.AppendLine("call " + sz);
        nCallsShown = Engine.Calls.Count;
    }

    void Tree(Transform t, int nDepth, Dictionary<GameObject, string> texts, Dictionary<GameObject, List<string>> comps)
    {
        // An inactive object hides its whole subtree.
        if (!t.gameObject.activeSelf) return;
        sb.Append(' ', nDepth * 2).Append(t.gameObject.name);
        if (comps.TryGetValue(t.gameObject, out List<string> l))
            sb.Append(" [").Append(string.Join(",", l)).Append(']');
        if (texts.TryGetValue(t.gameObject, out string szText) && !string.IsNullOrEmpty(szText))
        {
            szText = szText.Replace('\n', ' ').Replace('\r', ' ');
            // Line breaks become spaces and text over 60 characters is cut with "...".
            sb.Append(" \"").Append(szText.Length > 60 ? szText.Substring(0, 60) + "..." : szText).Append('"');
        }
        sb.AppendLine();
        for (int i = 0; i < t.childCount; i++)
            Tree(t.GetChild(i), nDepth + 1, texts, comps);
    }
}

public static class Program
{
    /// <summary>
    /// Input is echoed with "&gt; " when it comes from a redirect or a --file, so a transcript
    /// shows each command before its output.
    /// </summary>
    public static int Main(string[] args)
    {
        TextReader reader = Console.In;
        bool bEcho = Console.IsInputRedirected;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--file" && i + 1 < args.Length)
            {
                reader = File.OpenText(args[++i]);
                bEcho = true;
            }
        }
        // WHALE_SHEETS=<folder>: serve its CSV files as the spreadsheet export server (docs.google.com)
        string szSheets = Environment.GetEnvironmentVariable("WHALE_SHEETS");
        // An existing WHALE_HOSTS value takes precedence; the sheet server's host is mapped only
        // when it is unset.
        if (!string.IsNullOrEmpty(szSheets) && Environment.GetEnvironmentVariable("WHALE_HOSTS") == null)
            Environment.SetEnvironmentVariable("WHALE_HOSTS", "docs.google.com=" + new SheetServer(szSheets).Host);
        HostSession session = new HostSession();
        Console.Write(session.Start());
        string szLine;
        // Ends on quit, on the game quitting or at end of input; the exit code is 0 in every case.
        while (!session.bDone && !Engine.bQuit && (szLine = reader.ReadLine()) != null)
        {
            if (bEcho && szLine.Trim().Length > 0) Console.WriteLine("> " + szLine.Trim());
            Console.Write(session.Run(szLine));
        }
        return 0;
    }
}
