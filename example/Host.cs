// The example host: the engine's part for the game's scripts, on the stand-in in stubs/Unity. It loads
// the scenes (Scenes.cs), runs the frames and passes on the player's typed input, one command a line.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Each line of standard input runs as one command until input ends; a command that throws only
    /// prints an error line, so a bad line never stops the run.
    /// </summary>
    static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                Do(line);
            }
            catch (Exception e)
            {
                // Methods reached through Call come back wrapped in a TargetInvocationException,
                // so the inner exception's message is the one printed when there is one.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
    }

    public static void Start()
    {
        // Invariant culture makes float.Parse and the "0.##" formats in Look use a '.' decimal
        // point on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        Scenes.Register();
        // Engine.Load builds the scene and runs its Awake methods at once; Start and Update wait
        // for the first frame a command runs.
        Engine.Load("Intro");
    }

    public static void Do(string line)
    {
        // A quoted run becomes one word without its quotes: type Chat "hello  there" gives type,
        // Chat and hello  there, keeping both spaces.
        var words = Regex.Matches(line.Trim(), "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
        // Blank lines and lines whose first word starts with '#' do nothing.
        if (words.Length == 0 || words[0].StartsWith('#')) return;
        switch (words[0])
        {
            case "frames":
                // A count of zero or less runs no frame; a missing count throws, and Main prints
                // the error.
                for (int i = int.Parse(words[1]); i > 0; i--) Engine.Frame();
                break;
            case "key":
                var key = Enum.Parse<KeyCode>(words[1]);
                // The key is down, and GetKeyDown is true, for exactly this one frame;
                // Input.EndFrame clears the down set before the release.
                Input.SetKey(key, true);
                Engine.Frame();
                Input.SetKey(key, false);
                break;
            case "mouse":
                // No frame runs here, so the move is seen, as the Mouse X and Y axes, by the next
                // command that runs a frame.
                Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
                break;
            case "down":
            case "up":
                // The button state changes before the frame, so GetMouseButtonDown or
                // GetMouseButtonUp is true during that frame only.
                Input.SetMouseButton(int.Parse(words[1]), words[0] == "down");
                Engine.Frame();
                break;
            case "click":
                // A click is two frames: one with the button going down, then one with it coming
                // up.
                Do("down " + words[1]);
                Do("up " + words[1]);
                break;
            case "scroll":
                // The scroll value lasts one frame: Input.EndFrame sets it back to 0.
                Input.scroll = float.Parse(words[1]);
                Engine.Frame();
                break;
            case "type":
                // Words after the path are joined by single spaces, so extra spaces survive only
                // inside quotes; no frame runs.
                Find(words[1]).GetComponent<TMP_InputField>().text = string.Join(" ", words.Skip(2));
                break;
            case "call":
                Call(Find(words[1]), words[2], words.Skip(3).ToArray());
                break;
            case "join":
                NetworkManager.Singleton.ConnectClient();
                break;
            case "look":
                Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
                // Roots is copied first so that Look walks a fixed list.
                if (words.Length > 1) Look(Find(words[1]).transform, words[1]);
                else foreach (var root in Engine.Roots.ToList()) Look(root.transform, Label(root.transform));
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    // a path from a scene root, names joined by '/'; name[i] picks the i-th of siblings that share a name
    public static GameObject Find(string path)
    {
        var level = Engine.Roots.Select(r => r.transform).ToList();
        Transform found = null;
        foreach (var part in path.Split('/'))
        {
            var m = Regex.Match(part, @"^(.*)\[(\d+)\]$");
            var name = m.Success ? m.Groups[1].Value : part;
            // An index past the last match gives null and throws. Prefabs were taken out of Roots,
            // so they can never be found.
            found = level.Where(t => t.name == name).ElementAtOrDefault(m.Success ? int.Parse(m.Groups[2].Value) : 0)
                ?? throw new ArgumentException("no object at " + path);
            // Enumerating a Transform yields its children, which become the level the next part
            // searches.
            level = found.Cast<Transform>().ToList();
        }
        return found.gameObject;
    }

    static string Label(Transform t)
    {
        // The index counts siblings of the same name, as Find does, so any path Look prints can be
        // passed back to Find.
        var twins = (t.parent is null ? Engine.Roots.Select(r => r.transform) : t.parent.Cast<Transform>()).Where(s => s.name == t.name).ToList();
        return twins.Count > 1 ? $"{t.name}[{twins.IndexOf(t)}]" : t.name;
    }

    // what a button, pointer or drag event, or an RPC from the other machine does
    static void Call(GameObject target, string method, string[] args)
    {
        foreach (var component in target.GetComponents<Component>())
        {
            // The first component in order with a method of this name and argument count wins,
            // private methods included.
            var m = component.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            if (m == null) continue;
            m.Invoke(component, m.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray());
            return;
        }
        throw new ArgumentException($"no {method} with {args.Length} arguments on {target.name}");
    }

    static object Parse(string text, Type type)
    {
        if (type == typeof(Vector2))
        {
            // "1.5,-2" becomes (1.5, -2).
            var xy = text.Split(',').Select(float.Parse).ToArray();
            return new Vector2(xy[0], xy[1]);
        }
        // Other non-array types go through Convert.ChangeType.
        if (!type.IsArray) return Convert.ChangeType(text, type);
        var items = text.Split(',');
        var array = Array.CreateInstance(type.GetElementType(), items.Length);
        // Each comma-separated item is parsed as the element type, so "1,2,3" for an int[] gives
        // {1, 2, 3}; because arrays split on commas first, an array of Vector2 can't be written.
        for (int i = 0; i < items.Length; i++) array.SetValue(Parse(items[i], type.GetElementType()), i);
        return array;
    }

    // one line an object: its path, whether it is inactive, position, turn, scale, text and colour
    static void Look(Transform t, string path)
    {
        var p = t.position;
        // "0.##" prints at most two decimals and drops trailing zeros: 1.50 prints as 1.5, and 2
        // as 2.
        var line = $"{path}{(t.gameObject.activeSelf ? "" : " (inactive)")} at {p.x:0.##},{p.y:0.##} turn {t.eulerAngles.z:0.#} scale {t.localScale.x:0.##},{t.localScale.y:0.##}";
        var text = t.GetComponent<TextMeshProUGUI>()?.text ?? t.GetComponent<TMP_InputField>()?.text;
        if (text != null) line += $" text \"{text}\"";
        var colour = t.GetComponent<SpriteRenderer>()?.color ?? t.GetComponent<Image>()?.color;
        // The pattern matches only when a SpriteRenderer or an Image was found, since a missing
        // one leaves the Color? null.
        if (colour is Color c) line += $" colour {c.r:0.##},{c.g:0.##},{c.b:0.##},{c.a:0.##}";
        Console.WriteLine(line);
        // Children are printed whether or not they are active, each with an index when it has
        // same-named siblings.
        foreach (Transform child in t) Look(child, path + "/" + Label(child));
    }
}
