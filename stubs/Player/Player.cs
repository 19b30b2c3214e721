// The player's commands: each stands in for what a person does with the mouse, the keyboard or
// the screen, then runs a few frames so that the game answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Player
{
    public const string Version = "4.3.0";
    /// <summary>A notch of the mouse wheel: the wheel delta that the Input System reports.</summary>
    const float Notch = 120f;
    static readonly CultureInfo inv = CultureInfo.InvariantCulture;
    /// <summary>The object under the pointer since the last hover.</summary>
    static GameObject hovered;

    /// <summary>Registers the scene table and loads the scene, as the engine does at its start.</summary>
    public static void Boot(int scene)
    {
        Application.version = Version;
        SceneTable.Register();
        SceneManager.LoadScene(scene);
        SceneManager.LoadPending();
        Engine.RunFrame();
    }

    public static bool Execute(string line)
    {
        try
        {
            return Run(line);
        }
        catch (Exception e)
        {
            Engine.errors++;
            Debug.LogException(e);
            return !Engine.quitRequested;
        }
    }

    static bool Run(string line)
    {
        string[] parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
        string rest = parts.Length > 1 ? line.Trim().Substring(parts[0].Length).Trim() : "";
        switch (parts[0])
        {
            case "quit":
                return false;
            case "click":
                string held = Modifier(parts);
                Holding(held, () => Click(held == null ? rest : rest.Substring(0, rest.Length - held.Length).TrimEnd()));
                break;
            case "type":
                Type(parts[1], rest.Substring(parts[1].Length).Trim());
                break;
            case "choose":
                With<TMP_Dropdown>(parts[1], d => d.value = int.Parse(parts[2]));
                break;
            case "slide":
                With<Slider>(parts[1], s => s.value = float.Parse(parts[2], inv));
                break;
            case "call":
                CallMethod(parts[1], parts.Skip(2).ToArray());
                break;
            case "key":
                Key(parts[1], parts.Length > 2 ? float.Parse(parts[2], inv) : 0f);
                break;
            case "tap":
                Holding(Modifier(parts), () => Tap(int.Parse(parts[1]), int.Parse(parts[2]), parts.Contains("right")));
                return !Engine.quitRequested;
            case "drag":
                Drag(parts.Skip(1).Take(4).Select(int.Parse).ToArray(), parts.Contains("middle") ? MouseButton.Middle : MouseButton.Left);
                return !Engine.quitRequested;
            case "scroll":
                Mouse.current.Scroll(Notch * float.Parse(parts[1], inv));
                break;
            case "hover":
                Hover(rest);
                break;
            case "press":
                Press(parts[1], parts.Skip(2).ToArray());
                break;
            case "wait":
                Engine.RunSeconds(float.Parse(parts[1], inv));
                return !Engine.quitRequested;
            case "show":
                Show(rest);
                break;
            case "list":
                List(rest);
                break;
            default:
                Console.WriteLine("? unknown command " + parts[0]);
                break;
        }
        Settle();
        return !Engine.quitRequested;
    }

    static void Settle()
    {
        for (int i = 0; i < 3 && !Engine.quitRequested; i++) Engine.RunFrame();
    }

    /// <summary>The active object called NAME (NAME#k: the k-th of several, from 1); a name that ends
    /// in spaces is found without them.</summary>
    public static GameObject Find(string name)
    {
        int k = 1;
        int hash = name.LastIndexOf('#');
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out k)) name = name.Substring(0, hash);
        GameObject found = Object.FindObjectsByType<Transform>(FindObjectsSortMode.None)
            .Select(t => t.gameObject).Where(g => g.name.TrimEnd() == name).Skip(k - 1).FirstOrDefault();
        if (found == null) Console.WriteLine("? no active object " + name);
        return found;
    }

    static T Get<T>(GameObject g) where T : Component => g != null && g.TryGetComponent(out T c) ? c : null;

    static void With<T>(string name, Action<T> act) where T : Component
    {
        GameObject g = Find(name);
        T c = Get<T>(g);
        if (c != null) act(c);
        else if (g != null) Console.WriteLine("? " + name + " has no " + typeof(T).Name);
    }

    static void Click(string name)
    {
        GameObject g = Find(name);
        if (g == null) return;
        // The button's onClick is invoked directly. A real click through Unity's EventSystem would
        // also send pointer down, up and click to the handlers on it or its parents, and none of
        // those run here.
        if (Get<Button>(g) is Button b)
        {
            if (b.interactable) b.onClick.Invoke();
            else Console.WriteLine("? " + name + " is not interactable");
        }
        else if (Get<Toggle>(g) is Toggle t)
        {
            if (!t.interactable) Console.WriteLine("? " + name + " is not interactable");
            else if (!(t.isOn && t.group != null && !t.group.allowSwitchOff)) t.isOn = !t.isOn;
        }
        else if (g.GetComponents<IPointerDownHandler>().FirstOrDefault() is IPointerDownHandler p)
            p.OnPointerDown(new PointerEventData(EventSystem.current));
        else Console.WriteLine("? " + name + " can't be clicked");
    }

    static void Type(string name, string text)
    {
        With<TMP_InputField>(name, f =>
        {
            f.text = "";
            f.Type(text);
            f.Submit();
        });
    }

    static void CallMethod(string target, string[] args)
    {
        int dot = target.LastIndexOf('.');
        System.Type type = typeof(Session).Assembly.GetType(target.Substring(0, dot));
        if (type == null)
        {
            Console.WriteLine("? no type " + target.Substring(0, dot));
            return;
        }
        MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .FirstOrDefault(x => x.Name == target.Substring(dot + 1) && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length);
        if (m == null)
        {
            Console.WriteLine("? no method " + target);
            return;
        }
        object instance = m.IsStatic ? null : Object.FindObjectsByType(type, FindObjectsInactive.Include, FindObjectsSortMode.None).FirstOrDefault();
        if (!m.IsStatic && instance == null)
        {
            Console.WriteLine("? no live " + type.Name);
            return;
        }
        ParameterInfo[] ps = m.GetParameters();
        object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        try
        {
            object result = m.Invoke(instance, values);
            if (result != null) Console.WriteLine(result);
        }
        catch (TargetInvocationException e)
        {
            Engine.errors++;
            Debug.LogException(e.InnerException);
        }
    }

    static object Convert(string s, System.Type t)
    {
        if (t == typeof(string)) return s;
        if (t.IsEnum) return Enum.Parse(t, s, true);
        return System.Convert.ChangeType(s, t, inv);
    }

    /// <summary>Presses a key, holds it for that many seconds (a frame when none) and releases it;
    /// NAME+NAME (ctrl+z) presses them together, in that order.</summary>
    static void Key(string name, float seconds)
    {
        var keys = new List<Key>();
        foreach (string part in name.Split('+'))
        {
            if (!Keyboard.TryParseKey(part, out Key key))
            {
                Console.WriteLine("? no key " + part);
                return;
            }
            keys.Add(key);
        }
        foreach (Key key in keys) Keyboard.current.Press(key);
        Engine.RunSeconds(seconds);
        foreach (Key key in keys) Keyboard.current.Release(key);
    }

    /// <summary>The modifier key (shift, alt, ctrl) named by the command's last word, if any.</summary>
    static string Modifier(string[] parts)
    {
        string last = parts[parts.Length - 1].ToLowerInvariant();
        return parts.Length > 2 && (last == "shift" || last == "alt" || last == "ctrl") ? last : null;
    }

    /// <summary>Does the action with the key held down, when one is named.</summary>
    static void Holding(string key, Action act)
    {
        if (key == null || !Keyboard.TryParseKey(key, out Key k))
        {
            act();
            return;
        }
        Keyboard.current.Press(k);
        Engine.RunFrame();
        act();
        Keyboard.current.Release(k);
    }

    /// <summary>Tile X,Y's place on the screen.</summary>
    static Vector2 OnScreen(int x, int y)
    {
        Vector3 world = Map.Instance != null && Map.grid != null
            ? Map.grid.GetWorldPosition(x, y, true)
            : TerrainEditor.grid.GetWorldPosition(x, y, true);
        return Camera.main.WorldToScreenPoint(world);
    }

    /// <summary>The mouse goes to a place on the screen.</summary>
    static void Point(Vector2 screen)
    {
        Mouse.current.SetPosition(screen);
        Engine.RunFrame();
    }

    /// <summary>Clicks the map at tile X,Y.</summary>
    static void Tap(int x, int y, bool right)
    {
        Point(OnScreen(x, y));
        MouseButton button = right ? MouseButton.Right : MouseButton.Left;
        Mouse.current.Press(button);
        Engine.RunFrame();
        Engine.RunFrame();
        Mouse.current.Release(button);
        Settle();
    }

    /// <summary>Holds a button down from tile X1,Y1 to X2,Y2, a tile a frame, along the places the
    /// tiles had on the screen when the drag began.</summary>
    static void Drag(int[] p, MouseButton button)
    {
        int steps = Math.Max(Math.Abs(p[2] - p[0]), Math.Abs(p[3] - p[1]));
        Vector2[] path = Enumerable.Range(0, steps + 1)
            .Select(i => steps == 0 ? OnScreen(p[0], p[1]) : OnScreen(p[0] + (p[2] - p[0]) * i / steps, p[1] + (p[3] - p[1]) * i / steps)).ToArray();
        Point(path[0]);
        Mouse.current.Press(button);
        Engine.RunFrame();
        foreach (Vector2 place in path.Skip(1)) Point(place);
        Mouse.current.Release(button);
        Settle();
    }

    /// <summary>The pointer moves onto NAME: the objects it leaves get pointer exit, those it
    /// enters (NAME and the parents it was not on yet) pointer enter.</summary>
    static void Hover(string name)
    {
        GameObject g = Find(name);
        if (g == null) return;
        var data = new PointerEventData(EventSystem.current) { pointerEnter = g };
        var before = Chain(hovered);
        var now = Chain(g);
        foreach (GameObject left in before.Except(now)) foreach (var h in left.GetComponents<IPointerExitHandler>()) h.OnPointerExit(data);
        foreach (GameObject entered in now.Except(before)) foreach (var h in entered.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(data);
        hovered = g;
    }

    static List<GameObject> Chain(GameObject g)
    {
        var chain = new List<GameObject>();
        for (Transform t = g != null ? g.transform : null; t != null; t = t.parent) chain.Add(t.gameObject);
        return chain;
    }

    /// <summary>Presses the pointer on UI object NAME at X,Y from its position, drags it through any
    /// further points and lets go there; a last word `right` presses the right button, a key name
    /// (shift, alt) holds that key throughout.</summary>
    static void Press(string name, string[] p)
    {
        GameObject g = Find(name);
        if (g == null) return;
        int n = p.Length - p.Length % 2;
        var data = new PointerEventData(EventSystem.current)
        {
            button = n < p.Length && p[n] == "right" ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left,
        };
        Holding(n < p.Length && p[n] != "right" ? p[n] : null, () =>
        {
            for (int i = 0; i < n; i += 2)
            {
                data.position = (Vector2)g.transform.position + new Vector2(int.Parse(p[i]), int.Parse(p[i + 1]));
                // Handlers are called only on the object itself, with no drag threshold and no
                // begin-drag or end-drag. Unity's EventSystem passes pointer down and drag to the
                // nearest parent that handles them and sends begin-drag before the first drag.
                if (i == 0) foreach (var h in g.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
                else foreach (var h in g.GetComponents<IDragHandler>()) h.OnDrag(data);
            }
            foreach (var h in g.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
        });
    }

    static void Show(string name)
    {
        GameObject g = Find(name);
        if (g == null) return;
        Console.WriteLine(name + ": " + Describe(g));
    }

    static string Describe(GameObject g)
    {
        if (Get<TMP_InputField>(g) is TMP_InputField f) return f.text;
        if (Get<TMP_Dropdown>(g) is TMP_Dropdown d) return d.value + (d.options.Count > d.value && d.value >= 0 ? " " + d.options[d.value].text : "");
        if (Get<Toggle>(g) is Toggle t) return t.isOn ? "on" : "off";
        if (Get<Slider>(g) is Slider s) return s.value.ToString(inv);
        TMP_Text text = g.GetComponentsInChildren<TMP_Text>().FirstOrDefault(t => t.enabled);
        return text != null ? text.text : "";
    }

    static void List(string word)
    {
        foreach (Transform t in Object.FindObjectsByType<Transform>(FindObjectsSortMode.None))
        {
            GameObject g = t.gameObject;
            if (word != "" && !g.name.Contains(word, StringComparison.OrdinalIgnoreCase)) continue;
            string kind = Get<Button>(g) != null ? "button" : Get<Toggle>(g) != null ? "toggle" : Get<TMP_InputField>(g) != null ? "input"
                : Get<TMP_Dropdown>(g) != null ? "dropdown" : Get<Slider>(g) != null ? "slider" : Get<TMP_Text>(g) is TMP_Text { enabled: true } ? "text" : null;
            if (kind != null) Console.WriteLine(kind + " " + g.name + ": " + Describe(g));
        }
    }
}
