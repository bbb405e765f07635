/*
 * Turns one typed line into an action on the running scene and returns any text to print. Run
 * splits the line into a verb, a target word and the rest. tap and set locate a component through
 * Target, using reflection over the listed assemblies. tap, set and key then call Engine.Step.
 * show walks every active component and prints screens and visible controls. Fail, FormatException
 * and ArgumentException come back as "error: ..." strings; other exceptions propagate.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The player's side of the screen: touches, typing and keys sent to the running scene, and what it shows.
public static class Commands
{
    static readonly Assembly[] Assemblies = { typeof(GamePanel).Assembly, typeof(GameObject).Assembly, typeof(EnhancedUI.EnhancedScroller.EnhancedScroller).Assembly };

    class Fail : Exception { public Fail(string message) : base(message) { } }

    public static string Run(string line)
    {
        // Example: "tap GamePanel.OnBtnAuto true" gives verb "tap", what "GamePanel.OnBtnAuto",
        // rest "true". A blank line fails the match and returns "".
        var m = Regex.Match(line.Trim(), @"^(\w+)(?:\s+(\S+))?(?:\s+(.*))?$");
        if (!m.Success || line.Trim().StartsWith("#")) return "";
        string verb = m.Groups[1].Value, what = m.Groups[2].Value, rest = m.Groups[3].Value;
        try
        {
            switch (verb)
            {
                case "tap": return Frame(Tap(what, rest));
                case "set": return Frame(Set(what, rest));
                // The key name is matched case-insensitively, so "space" and "Space" both work; an
                // unknown name throws ArgumentException and becomes an error line.
                case "key": Engine.PressKey(Enum.Parse<KeyCode>(what, true)); return Frame("");
                // Uses the invariant culture, so "wait 1.5" needs a dot whatever the machine's
                // locale.
                case "wait": Engine.Run(float.Parse(what, CultureInfo.InvariantCulture)); return "";
                case "show": return Show();
                default: return "error: unknown command '" + verb + "' (tap, set, key, wait, show)";
            }
        }
        catch (Exception e) when (e is Fail || e is FormatException || e is ArgumentException) { return "error: " + e.Message; }
    }

    static string Frame(string output)
    {
        Engine.Step();
        return output;
    }

    // "Type[#n].Member": the n-th active component of that type in hierarchy order (the n-th hidden one when none is
    // active: a button may call a hidden popup's Show), and the member's name.
    static (Component, string) Target(string what)
    {
        // "PVPPanel#1.OnBtnDice" gives type PVPPanel, index 1, member OnBtnDice; without "#n" the
        // index is 0.
        var m = Regex.Match(what, @"^(\w+)(?:#(\d+))?\.(\w+)$");
        if (!m.Success) throw new Fail("expected Type[#n].Member, got '" + what + "'");
        string name = m.Groups[1].Value;
        int n = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
        // Matches by simple name only, and the type must derive from Component; the first match
        // across the assemblies wins.
        var type = Assemblies.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t))
            ?? throw new Fail("unknown type " + name);
        // Hidden instances are used only when no active one exists at all. With two active
        // instances and "#2", the result is null and Fail is thrown, even if hidden ones exist.
        var c = Find(type, false).ElementAtOrDefault(n) ?? (Find(type, false).Any() ? null : Find(type, true).ElementAtOrDefault(n))
            ?? throw new Fail("no " + name + "#" + n);
        return (c, m.Groups[3].Value);
    }

    /// <summary>
    /// Searches roots in order, depth-first. IsInstanceOfType also counts subclasses of the type.
    /// </summary>
    static Component[] Find(Type type, bool inactive) =>
        Engine.Roots().SelectMany(r => r.GetComponentsInChildren<Component>(inactive)).Where(type.IsInstanceOfType).ToArray();

    static string Tap(string what, string rest)
    {
        var (c, name) = Target(what);
        var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Every public overload with this name is tried in turn; the first whose arguments convert
        // is used.
        var methods = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(x => x.Name == name).ToList();
        if (methods.Count == 0) throw new Fail(c.GetType().Name + " has no public method " + name);
        foreach (var method in methods)
        {
            var ps = method.GetParameters();
            // Parameters of BaseEventData types are not filled from the words; they get a fresh
            // event from Event.
            var given = ps.Where(p => !typeof(BaseEventData).IsAssignableFrom(p.ParameterType)).ToList();
            // A trailing string parameter takes all extra words. For (int, string) with words "2
            // hello there", w becomes ["2", "hello there"].
            var w = given.Count > 0 && given[^1].ParameterType == typeof(string) && words.Length > given.Count
                ? words.Take(given.Count - 1).Append(string.Join(" ", words.Skip(given.Count - 1))).ToArray() : words;
            // A word count that does not match skips this overload.
            if (w.Length != given.Count) continue;
            object[] args;
            try { args = ps.Select(p => given.Contains(p) ? Convert(w[given.IndexOf(p)], p.ParameterType) : Event(p.ParameterType)).ToArray(); }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidCastException) { continue; }
            // For one argument, a toggle wired to this handler is set instead of calling the
            // method, so the toggle's own state changes as a touch would change it. The value is
            // the bool argument, otherwise true.
            var toggle = args.Length == 1 ? Wired(c, name, args[0]) : null;
            if (toggle != null) { toggle.isOn = args[0] as bool? ?? true; return ""; }
            try
            {
                var result = method.Invoke(c, args);
                // Void methods print nothing; a null result prints "null".
                return method.ReturnType == typeof(void) ? "" : result?.ToString() ?? "null";
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown by the method ends the command; later overloads are not
                // tried.
                Debug.LogException(e.InnerException);
                return "error: " + c.GetType().Name + "." + name + " threw " + e.InnerException.GetType().Name + ": " + e.InnerException.Message;
            }
        }
        throw new Fail("no " + c.GetType().Name + "." + name + " takes (" + string.Join(", ", words) + ")");
    }

    // The toggle whose onValueChanged calls this handler (directly, or a tab's call with this index): a tap is a touch on it.
    static Toggle Wired(Component c, string name, object arg) =>
        Find(typeof(Toggle), true).Cast<Toggle>().FirstOrDefault(t => t.onValueChanged.Listeners.Any(d =>
            ReferenceEquals(d.Target, c) && d.Method.Name == name || Holds(d.Target, c) && Holds(d.Target, arg)));

    /// <summary>
    /// Searches compiler-generated closure fields recursively. A tab listener capturing a
    /// RankingPanel and the index 2 matches "tap RankingPanel.OnBtnTab 2", because the boxed ints
    /// compare equal.
    /// </summary>
    static bool Holds(object closure, object value) =>
        closure != null && closure.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute)) &&
        closure.GetType().GetFields().Any(f => Equals(f.GetValue(closure), value) || Holds(f.GetValue(closure), value));

    /// <summary>
    /// For bools, "1" is true and "0" is false; anything else goes through bool.Parse. Enums ignore
    /// case.
    /// </summary>
    static object Convert(string s, Type t) =>
        t == typeof(string) ? s :
        t.IsEnum ? Enum.Parse(t, s, true) :
        t == typeof(bool) ? s == "1" || s != "0" && bool.Parse(s) :
        System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);

    // A fresh event of the parameter's type, as a touch would bring it.
    static object Event(Type t)
    {
        // Uses the constructor with the fewest parameters and passes null for each of them.
        var ctor = t.GetConstructors().OrderBy(x => x.GetParameters().Length).First();
        return ctor.Invoke(new object[ctor.GetParameters().Length]);
    }

    static string Set(string what, string text)
    {
        var (c, name) = Target(what);
        // An InputField is the target itself; otherwise the named public field is read, and a
        // missing field gives null, which reaches the Fail case.
        var target = c is InputField ? c : c.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance)?.GetValue(c);
        switch (target)
        {
            // onEndEdit is raised as well, so submit listeners such as the chat's run.
            case InputField field: field.text = text; field.onEndEdit.Invoke(text); break;
            case Text label: label.text = text; break;
            case Toggle toggle: toggle.isOn = (bool)Convert(text, typeof(bool)); break;
            case Slider slider: slider.value = float.Parse(text, CultureInfo.InvariantCulture); break;
            default: throw new Fail(c.GetType().Name + "." + name + " is not an InputField, Text, Toggle or Slider");
        }
        return "";
    }

    // The visible panels and popups, then every shown text and control state in hierarchy order.
    static string Show()
    {
        // Without includeInactive, only active objects are listed.
        var all = Engine.Roots().SelectMany(r => r.GetComponentsInChildren<Component>()).ToList();
        // Screen names are deduplicated by object name.
        var sb = new StringBuilder("screens: " + string.Join(", ", all.OfType<MonoBehaviour>().Where(b => IsScreen(b.GetType())).Select(b => b.name).Distinct()));
        foreach (var c in all)
        {
            var value = c switch
            {
                Text t when t.text.Length > 0 && !t.GetComponentsInParent<CanvasGroup>().Any(g => g.alpha == 0) => Regex.Replace(t.text, "<[^>]*>", "").Replace("\n", " | "),
                Toggle t => t.isOn ? "[x]" : "[ ]",
                Slider s => s.value.ToString("0.##", CultureInfo.InvariantCulture) + "/" + s.maxValue.ToString("0.##", CultureInfo.InvariantCulture),
                Button => "[button]",
                InputField f => "\"" + f.text + "\"",
                _ => null,
            };
            if (value != null) sb.Append('\n').Append(Path(c)).Append(": ").Append(value).Append(c is Selectable { interactable: false } ? " (disabled)" : "");
        }
        return sb.ToString();
    }

    /// <summary>
    /// Walks up the base types until one is a BasePopup&lt;&gt; or has a name ending in Panel or
    /// Popup.
    /// </summary>
    static bool IsScreen(Type t) =>
        t != null && (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(BasePopup<>) || t.Name.EndsWith("Panel") || t.Name.EndsWith("Popup") || IsScreen(t.BaseType));

    // The nearest ancestor carrying a game script (a clone as "Type#n", as tap finds it), then the object's name.
    static string Path(Component c)
    {
        for (var t = c.transform.parent; t != null; t = t.parent)
        {
            // Only scripts from the game's own assembly mark an ancestor.
            var b = t.GetComponents<MonoBehaviour>().FirstOrDefault(x => x.GetType().Assembly == Assemblies[0]);
            // The index comes from the active instances only, so it lines up with Target's "#n";
            // an inactive clone gets -1.
            if (b != null) return (t.name.EndsWith("(Clone)") ? b.GetType().Name + "#" + Array.IndexOf(Find(b.GetType(), false), b) : t.name) + "/" + c.name;
        }
        return c.name;
    }
}
