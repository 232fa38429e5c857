// The example host: it plays the part that Unity plays for the game. It builds the scenes and prefabs
// as the editor would (each script's public fields and each control's event wired), runs the frames,
// feeds input from the commands on standard input and prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    /// <summary>
    /// Commands run until the game quits or standard input ends; if input ends first,
    /// Application.Quit is called here.
    /// </summary>
    static void Main()
    {
        Start();
        string line;
        while (!Engine.Quitting && (line = Console.ReadLine()) != null) Run(line);
        if (!Engine.Quitting) Application.Quit();
    }

    /// <summary>
    /// The builders are registered before Engine.Start, whose first frame loads LobbyScene by
    /// looking its name up among them; a scene asked for by a name not registered here would fail
    /// that lookup.
    /// </summary>
    public static void Start()
    {
        Engine.RegisterScene("LobbyScene", Lobby);
        Engine.RegisterScene("RegisterScene", Register);
        Engine.RegisterScene("WorldScene", World);
        Engine.Start("LobbyScene");
    }

    // Runs one of the commands in the README; each runs at least one frame.
    public static void Run(string line)
    {
        // At most three words, so the third keeps its spaces: "type ifUsername a b c" gives the
        // text "a b c", while repeated spaces before it are dropped.
        var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // Reads word i as a number in the invariant culture, so a dot is the decimal point under
        // any locale; a missing word gives the fallback, while a word that is not a number throws
        // from float.Parse.
        float Num(int i, float otherwise = 0) => words.Length > i ? float.Parse(words[i], CultureInfo.InvariantCulture) : otherwise;
        int frames = 1;
        // key and mouse take a duration in seconds as their third word, wait as its second, turned
        // into whole frames of Time.deltaTime and never fewer than one: with a frame of 0.02 s,
        // "wait 0.5" gives 25 frames, and "key Space" with no duration gives 0, raised to 1.
        if (words[0] == "key" || words[0] == "mouse" || words[0] == "wait") frames = Math.Max(1, (int)Math.Round(Num(words[0] == "wait" ? 1 : 2) / Time.deltaTime));
        switch (words[0])
        {
            // A when clause that fails, here when no usable field has that name, falls through to
            // default and prints the not-understood line; text left out clears the field.
            case "type" when Named<TMP_InputField>(words[1]) is TMP_InputField field:
                field.text = words.Length > 2 ? words[2] : "";
                break;
            case "click" when Named<Button>(words[1]) is Button button:
                button.onClick.Invoke();
                break;
            // The value is read by the control's type: a dropdown takes the whole part, so "2.7"
            // selects 2, and a toggle needs true or false; any other Behaviour is found but left
            // as it is.
            case "set" when words.Length > 2 && Named<Behaviour>(words[1]) is Behaviour control:
                if (control is Slider slider) slider.value = Num(2);
                else if (control is TMP_Dropdown dropdown) dropdown.value = (int)Num(2);
                else if (control is Toggle toggle) toggle.isOn = bool.Parse(words[2]);
                break;
            case "key" when Enum.TryParse<KeyCode>(words[1], out var key):
                // An unknown key name fails the guard and goes to default.
                Engine.Press(key, frames);
                break;
            case "mouse":
                // The button number counts on from Mouse0, so "mouse 1 0.2" holds the KeyCode
                // after Mouse0 for 0.2 seconds.
                Engine.Press(KeyCode.Mouse0 + (int)Num(1), frames);
                break;
            case "look":
                Engine.Look(Num(1), Num(2));
                break;
            case "wait":
                break;
            case "show":
                Console.WriteLine("Scene: " + Engine.ActiveScene);
                // Only active objects are listed, each readable component on its own line under
                // the object's name; text colours are compared by their printed form and shown
                // only when not white, and a dropdown value past its options prints as the number.
                foreach (var go in Engine.SceneObjects.Where(o => o.activeInHierarchy))
                    foreach (var c in go.GetComponents<Component>())
                        if (c is TMP_Text t && t.enabled) Console.WriteLine($"{go.name}: {t.text.Replace('\n', ' ')}" + (t.color.ToString() == Color.white.ToString() ? "" : $" ({t.color})"));
                        else if (c is Slider s) Console.WriteLine($"{go.name}: {s.value}");
                        else if (c is TMP_Dropdown d) Console.WriteLine($"{go.name}: {(d.value < d.options.Count ? d.options[d.value].text : d.value)}");
                        else if (c is Toggle g) Console.WriteLine($"{go.name}: {g.isOn}");
                break;
            // Unlike Named, this finds inactive objects too, so it can show that an object is
            // hidden; the velocity part appears only when a Rigidbody is there.
            case "where" when Engine.SceneObjects.FirstOrDefault(o => o.name == words[1]) is GameObject found:
                var rb = found.GetComponent<Rigidbody>();
                Console.WriteLine($"{words[1]}: active {found.activeInHierarchy}, position {found.transform.position}" + (rb ? $", velocity {rb.velocity}" : ""));
                break;
            case "quit":
                Application.Quit();
                // Returns before the frame loop, so quit runs no frame.
                return;
            default:
                Console.WriteLine("Not understood or not on screen: " + line);
                break;
        }
        // Frames run after the command has taken effect and stop early once the game quits.
        for (int i = 0; i < frames && !Engine.Quitting; i++) Engine.Frame();
    }

    // The control of that name on screen, if it is there and can be used.
    static T Named<T>(string name) where T : Behaviour =>
        Engine.SceneObjects.Where(o => o.name == name && o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c && c.enabled);

    // Building blocks for the scenes, as the editor makes them.
    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        // SetParent with false keeps x, y and z as local coordinates under the parent; a null
        // parent makes the object a scene root.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }
    static T Add<T>(string name, Transform parent) where T : Component, new() => Obj(name, parent).AddComponent<T>();
    static TMP_Text Text(string name, Transform parent, string text = "")
    {
        var t = Add<TMP_Text>(name, parent);
        t.text = text;
        return t;
    }
    static Button Btn(string name, Transform parent, UnityEngine.Object target, string method)
    {
        var b = Add<Button>(name, parent);
        // Wired by method name as the editor stores it, so when this button belongs to a prefab,
        // Engine.Clone's listener copy can point it at the copied script.
        b.onClick.AddPersistentListener(target, method);
        return b;
    }
    static TMP_InputField Field(string name, Transform parent, UnityEngine.Object target, string method)
    {
        var f = Add<TMP_InputField>(name, parent);
        f.onValueChanged.AddPersistentListener(target, method);
        return f;
    }
    static Slider Slide(string name, Transform parent, float min, float max, float value, UnityEngine.Object target, string method)
    {
        var s = Add<Slider>(name, parent);
        (s.minValue, s.maxValue, s.value) = (min, max, value);
        s.onValueChanged.AddPersistentListener(target, method);
        return s;
    }
    static TMP_Dropdown Dropdown(string name, Transform parent, UnityEngine.Object target, string method, params string[] options)
    {
        var d = Add<TMP_Dropdown>(name, parent);
        d.AddOptions(options.ToList());
        d.onValueChanged.AddPersistentListener(target, method);
        return d;
    }
}
