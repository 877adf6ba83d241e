// The typed input: one command a line (wait, call, touch, drag, pinch, key, screen, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public class Commands
{
    readonly TextWriter output;

    public Commands(TextWriter output) { this.output = output; }

    /// <summary>Runs one command line; false ends the run.</summary>
    public bool Execute(string line) {
        // Split keeps quoted text as one word, so a path with a space such as "UI Root/Popups"
        // must be quoted to reach Call as a single argument.
        string[] words = Split(line);
        // Blank lines and lines whose first word starts with # are skipped, and the run goes on.
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        switch (words[0]) {
            case "quit":
                return false;
            case "wait":
                // Number gives 0 for a missing argument, so a bare "wait" passes 0 to
                // PlayerLoop.Run.
                PlayerLoop.Run(Number(words, 1));
                return true;
            case "call":
                Call(words);
                return true;
            case "touch":
                Touch(Number(words, 1), Number(words, 2));
                return true;
            case "drag":
                Drag(Number(words, 1), Number(words, 2), Number(words, 3), Number(words, 4));
                return true;
            case "pinch":
                Pinch(Number(words, 1));
                return true;
            case "key":
                KeyCode key;
                // The key name is matched against KeyCode ignoring case, so "escape" gives
                // KeyCode.Escape. One frame then runs, so the press is handled before the next
                // command.
                if (words.Length > 1 && Enum.TryParse(words[1], true, out key)) { Input.PressKey(key); PlayerLoop.Frame(); }
                else output.WriteLine("unknown key: " + line);
                return true;
            case "screen":
                output.Write(Screen());
                return true;
            default:
                // Unknown commands are only reported; quit is the one command that returns false.
                output.WriteLine("unknown command: " + line);
                return true;
        }
    }

    /// <summary>
    /// A double quote toggles quoting and is dropped, and whitespace outside quotes ends a word.
    /// `call Label "Hello world"` gives call, Label and Hello world. A quote opens a word even when
    /// nothing follows it, so `""` gives one empty word. An unclosed quote runs to the end of the
    /// line.
    /// </summary>
    static string[] Split(string line) {
        List<string> words = new List<string>();
        StringBuilder word = null;
        bool quoted = false;
        foreach (char c in line.Trim()) {
            if (c == '"') { quoted = !quoted; if (word == null) word = new StringBuilder(); continue; }
            if (char.IsWhiteSpace(c) && !quoted) { if (word != null) words.Add(word.ToString()); word = null; continue; }
            if (word == null) word = new StringBuilder();
            word.Append(c);
        }
        if (word != null) words.Add(word.ToString());
        return words.ToArray();
    }

    static float Number(string[] words, int i) {
        // The invariant culture makes "1.5" read the same on every locale. float.Parse throws for
        // a word that is not a number.
        return i < words.Length ? float.Parse(words[i], CultureInfo.InvariantCulture) : 0f;
    }

    // call Type[#n] Method [args...] [from PATH]
    void Call(string[] words) {
        if (words.Length < 3) { output.WriteLine("usage: call Type[#n] Method [args...] [from PATH]"); return; }
        string typeName = words[1];
        int index = 1;
        int hash = typeName.IndexOf('#');
        // "Pointer#2" becomes type Pointer with index 2, the second instance found. Without # the
        // first instance is used. int.Parse throws if the text after # is not a number.
        if (hash >= 0) { index = int.Parse(typeName.Substring(hash + 1)); typeName = typeName.Substring(0, hash); }
        List<string> args = words.Skip(3).ToList();
        string from = null;
        int fromAt = args.IndexOf("from");
        // Everything from "from" on is cut from the arguments, and the word after it is the button
        // path. A "from" with nothing after it stays an argument.
        if (fromAt >= 0 && fromAt + 1 < args.Count) { from = args[fromAt + 1]; args = args.Take(fromAt).ToList(); }

        Type type = FindType(typeName);
        if (type == null) { output.WriteLine("no such type: " + typeName); return; }
        // A button may call a script on a hidden popup, so a hidden one serves when none is active.
        Component target = UnityEngine.Object.FindObjectsOfType(type).Cast<Component>().Skip(index - 1).FirstOrDefault()
            ?? PlayerLoop.InTree<Component>(null, true).Where(c => type.IsInstanceOfType(c)).Skip(index - 1).FirstOrDefault();
        if (target == null) { output.WriteLine("no " + typeName + (index > 1 ? " #" + index : "")); return; }
        // Only the name and the argument count are matched, not the parameter types.
        MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == words[2] && m.GetParameters().Length == args.Count);
        if (method == null) { output.WriteLine("no public method " + typeName + "." + words[2] + " with " + args.Count + " arguments"); return; }
        object[] values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();

        UIButton button = null;
        if (from != null) {
            GameObject go = Find(from);
            button = go == null ? null : go.GetComponent<UIButton>();
            if (button == null) { output.WriteLine("no button at " + from); return; }
            // With from, the call happens only when the button could take a real tap. Otherwise
            // the reason TapMissesBecause returns is printed and nothing is invoked.
            string missed = button.TapMissesBecause();
            if (missed != null) { output.WriteLine("the button at " + from + " takes no tap: " + missed); return; }
        }
        UIButton before = UIButton.current;
        // The method sees the named button as UIButton.current, as on a real click, and the
        // previous value is put back afterwards.
        if (button != null) UIButton.current = button;
        PlayerLoop.Guard(() => method.Invoke(target, values));
        if (button != null) UIButton.current = before;
        PlayerLoop.Frame();
    }

    static object Convert(string value, Type type) {
        // Enums parse by name ignoring case. Every other type goes through ChangeType with the
        // invariant culture, e.g. "3" for an int or "true" for a bool.
        if (type.IsEnum) return Enum.Parse(type, value, true);
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    static Type FindType(string name) {
        foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
            // The simple name is matched without its namespace, and only Component types count.
            // The first match across the loaded assemblies wins.
            Type t = a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
            if (t != null) return t;
        }
        return null;
    }

    /// <summary>An object by its path from a root, inactive ones included: "Root/Child/Button".</summary>
    public static GameObject Find(string path) {
        // The path splits into at most two parts: "UI Root/Popups/SliderPopup/Next" gives "UI
        // Root" and "Popups/SliderPopup/Next". Outer slashes are trimmed first.
        string[] parts = path.Trim('/').Split(new char[] { '/' }, 2);
        foreach (GameObject root in PlayerLoop.Roots()) {
            // Several roots may share a name, and each one is tried until one holds the rest of
            // the path.
            if (root.name != parts[0]) continue;
            if (parts.Length == 1) return root;
            // Transform.Find follows the slash path below the root and also reaches inactive
            // children.
            Transform t = root.transform.Find(parts[1]);
            if (t != null) return t.gameObject;
        }
        return null;
    }

    void Touch(float x, float y) {
        Input.SetMouse(new Vector3(x, y, 0), true);
        PlayerLoop.Frame();
        Input.SetMouse(new Vector3(x, y, 0), false);
        PlayerLoop.Frame();
    }

    void Drag(float x1, float y1, float x2, float y2) {
        // The press lands at the start and moves in six even steps, each held for its own frame,
        // then releases at the end. From (0,0) to (60,0) the held x values are 10, 20 … 60, eight
        // frames in all.
        const int steps = 6;
        Input.SetMouse(new Vector3(x1, y1, 0), true);
        PlayerLoop.Frame();
        for (int i = 1; i <= steps; i++) {
            float t = (float)i / steps;
            Input.SetMouse(new Vector3(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t, 0), true);
            PlayerLoop.Frame();
        }
        Input.SetMouse(new Vector3(x2, y2, 0), false);
        PlayerLoop.Frame();
    }

    // Two fingers land across the middle of the screen, move apart by d pixels (together when
    // negative) in the next frame, then lift.
    void Pinch(float d) {
        Vector2 middle = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        // The fingers start at middle ∓ 200 and end at middle ∓ (200 + d/2). With d = 100 they go
        // from 400 to 500 pixels apart; with d = -100 they close to 300 apart.
        Vector2 half = new Vector2(200f + d / 2f, 0f), move = new Vector2(d / 2f, 0f);
        Input.SetTouches(Finger(0, middle - half + move, Vector2.zero, TouchPhase.Began), Finger(1, middle + half - move, Vector2.zero, TouchPhase.Began));
        PlayerLoop.Frame();
        Input.SetTouches(Finger(0, middle - half, -move, TouchPhase.Moved), Finger(1, middle + half, move, TouchPhase.Moved));
        PlayerLoop.Frame();
        Input.SetTouches(Finger(0, middle - half, Vector2.zero, TouchPhase.Ended), Finger(1, middle + half, Vector2.zero, TouchPhase.Ended));
        PlayerLoop.Frame();
        // Calling SetTouches with no fingers after the last frame clears the touches.
        Input.SetTouches();
    }

    static UnityEngine.Touch Finger(int id, Vector2 at, Vector2 moved, TouchPhase phase) {
        // UnityEngine.Touch is named in full because Touch is also a method of this class.
        return new UnityEngine.Touch { fingerId = id, position = at, deltaPosition = moved, phase = phase };
    }

    /// <summary>The active objects as an indented tree, with each label's text and each sprite's name.</summary>
    public static string Screen() {
        StringBuilder b = new StringBuilder();
        b.Append("[scene ").Append(PlayerLoop.ActiveScene).Append("]\n");
        foreach (GameObject root in PlayerLoop.Roots()) Write(b, root.transform, 0);
        return b.ToString();
    }

    static void Write(StringBuilder b, Transform t, int depth) {
        GameObject go = t.gameObject;
        // An inactive object ends its whole branch, as does a name starting with ~ or a zero x or
        // y scale. The map's hero popup, closed by a zero scale, is left out this way.
        if (!go.activeSelf || go.name.StartsWith("~") || t.localScale.x == 0f || t.localScale.y == 0f) return;
        // Each level adds two spaces before the name, then any label text or sprite name, e.g. `
        // Cash [label "120"]`.
        b.Append(' ', depth * 2).Append(go.name);
        foreach (Component c in go.GetComponents<Component>()) {
            if (c is UILabel) b.Append(" [label \"").Append(((UILabel)c).text).Append("\"]");
            else if (c is UISprite) b.Append(" [sprite ").Append(((UISprite)c).spriteName).Append(']');
        }
        b.Append('\n');
        foreach (Transform child in t) Write(b, child, depth + 1);
    }
}
