/*
 * Drives the engine from standard input: Main calls Start once, then passes each line to Execute
 * and prints whatever text it returns. Commands change the held keys, the UI components or the
 * network service's peers. Frames advance only on the frames and press commands, so held keys and
 * UI changes are seen at the next of those. The show command reports the screens, texts and
 * buttons that are present, or reads the state of named objects through reflection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using FrigateFramework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the game as the engine would: starts at scene 0 and advances frames, with typed commands, one a
/// line, as the player's input.
/// </summary>
public static class Host
{
    public static void Main()
    {
        Start();
        string line;
        // The loop ends at the end of input, or after any command, including a run of frames,
        // leaves QuitRequested set.
        while ((line = Console.ReadLine()) != null)
        {
            var output = Execute(line);
            if (output.Length > 0) Console.Write(output);
            if (Engine.QuitRequested) break;
        }
    }

    /// <summary>A fresh start: an empty service and scene 0, with the game's static state cleared as a new
    /// run of the engine would.</summary>
    public static void Start()
    {
        Scenes.Register();
        PhotonServer.Reset();
        CharacterBrain.Brains.Clear();
        Engine.Start(0);
    }

    public static string Execute(string line)
    {
        var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        // name keeps every word after the command, so names with spaces work; rest drops two
        // words, so "type RoomName my room" puts "my room" into the field RoomName.
        var name = string.Join(" ", words.Skip(1));
        var rest = string.Join(" ", words.Skip(2));
        switch (words[0])
        {
            case "frames":
                // The count comes from words[1], and the run stops early once a frame requests
                // quitting: with "frames 10", at most ten frames run.
                for (var i = int.Parse(words[1]); i > 0 && !Engine.QuitRequested; i--) Engine.RunFrame();
                return "";
            case "hold":
                foreach (var key in Keys(words)) Engine.Keys.Add(key);
                return "";
            case "release":
                foreach (var key in Keys(words)) Engine.Keys.Remove(key);
                return "";
            // The keys are in Engine.Keys for one RunFrame and out of it for the next, so a press
            // spans exactly two frames.
            case "press":
                foreach (var key in Keys(words)) Engine.Keys.Add(key);
                Engine.RunFrame();
                foreach (var key in Keys(words)) Engine.Keys.Remove(key);
                Engine.RunFrame();
                return "";
            case "click":
                // The button is the first active object with the full name that carries a Button
                // component.
                var button = Find<Button>(name);
                if (button == null) return "no active button " + name + "\n";
                if (!button.interactable) return name + " is not interactable\n";
                button.onClick.Invoke();
                return "";
            case "type":
                var field = Find<InputField>(words[1]);
                if (field == null) return "no active input field " + words[1] + "\n";
                field.text = rest;
                return "";
            case "set":
                // The toggle is tried first, so an object that has both gets only its isOn set;
                // bool.Parse accepts "true" or "false" in any letter case.
                var toggle = Find<Toggle>(words[1]);
                var slider = Find<Slider>(words[1]);
                if (toggle != null) toggle.isOn = bool.Parse(words[2]);
                else if (slider != null) slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
                else return "no active toggle or slider " + words[1] + "\n";
                return "";
            // The when clause sends a peer command with any word count other than four to the
            // default case, which reports it as unknown.
            case "peer" when words.Length == 4:
                // A room opened by a peer takes GameData.Hash in hexadecimal as its version.
                // GetRoomList and JoinOrCreateRoom match it only to a client whose gameVersion is
                // that same string. A sub-command other than room, join or leave gives false
                // through the &&.
                var done = words[1] == "room" ? PhotonServer.PeerOpen(words[2], words[3], GameData.Hash.ToString("X"))
                    : words[1] == "join" ? PhotonServer.PeerJoin(words[2], words[3])
                    : words[1] == "leave" && PhotonServer.PeerLeave(words[2], words[3]);
                return done ? "" : "peer " + words[1] + " failed\n";
            case "show":
                // "show" alone lists screens and buttons; "show X" describes every active object
                // named X.
                return words.Length > 1 ? ShowObjects(name) : ShowScreens();
            case "quit":
                Engine.QuitRequested = true;
                return "";
            default:
                return "unknown command: " + words[0] + "\n";
        }
    }

    /// <summary>
    /// ToList parses every name before the caller adds or removes any key. An unknown key name
    /// therefore throws with the key set unchanged.
    /// </summary>
    private static IEnumerable<KeyCode> Keys(string[] words) => words.Skip(1).Select(w => (KeyCode)Enum.Parse(typeof(KeyCode), w)).ToList();

    /// <summary>
    /// FirstOrDefault skips objects of that name that lack the component and returns null when none
    /// has it.
    /// </summary>
    private static T Find<T>(string name) where T : Component =>
        Active().Where(o => o.name == name).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);

    /// <summary>
    /// The list is a snapshot taken at call time, so later changes to Engine.Objects don't affect a
    /// walk over it.
    /// </summary>
    private static IEnumerable<GameObject> Active() => Engine.Objects.Where(o => o.activeInHierarchy).ToList();

    private static string ShowScreens()
    {
        // A screen is listed when GameObject.Find returns an object of that name.
        var text = "Screens: " + string.Join(", ", Scenes.Screens.Where(s => GameObject.Find(s) != null)) + "\n";
        foreach (var obj in Active())
        {
            var texts = obj.GetComponents<Text>().Select(t => t.text).Concat(obj.GetComponents<InputField>().Select(f => f.text));
            // Trailing newlines are trimmed first, then each inner line break is followed by two
            // spaces, so text over several lines stays indented under the object's name.
            foreach (var value in texts) text += obj.name + ": " + value.TrimEnd('\n').Replace("\n", "\n  ") + "\n";
        }
        var buttons = Active().Where(o => o.GetComponent<Button>() != null)
            .Select(o => o.name + (o.GetComponent<Button>().interactable ? "" : " (not interactable)"));
        return text + "Buttons: " + string.Join(", ", buttons) + "\n";
    }

    private static string ShowObjects(string name)
    {
        var text = "";
        foreach (var obj in Active().Where(o => o.name == name))
        {
            var t = obj.transform;
            text += $"{obj.name}: position {t.position}, rotation {t.rotation.zAngle:F1}, scale {t.localScale}, tag {obj.tag}, layer {obj.layer}\n";
            // The Transform is skipped because the line above already prints its position,
            // rotation and scale.
            foreach (var component in obj.GetComponents<Component>().Where(c => !(c is Transform))) text += "  " + State(component) + "\n";
            for (var i = 0; i < t.childCount; i++) text += $"  child {t.GetChild(i).name} at {t.GetChild(i).localPosition}\n";
        }
        return text.Length > 0 ? text : "no active object " + name + "\n";
    }

    /// <summary>The component's type and its own public fields and properties of plain types.</summary>
    private static string State(Component component)
    {
        var type = component.GetType();
        // DeclaredOnly limits the members to those the component's own class declares, leaving out
        // anything inherited from its base classes.
        var members = type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .Select(f => (f.Name, f.FieldType, (Func<object>)(() => f.GetValue(component))))
            .Concat(type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(p => p.GetIndexParameters().Length == 0)
                .Select(p => (p.Name, p.PropertyType, (Func<object>)(() => p.GetValue(component)))));
        var parts = new List<string>();
        foreach (var (memberName, memberType, get) in members)
        {
            // Only primitives, enums, strings, Vector3, bool arrays and Unity objects are printed;
            // members of any other type are skipped.
            if (!(memberType.IsPrimitive || memberType.IsEnum || memberType == typeof(string) || memberType == typeof(Vector3)
                  || memberType == typeof(bool[]) || typeof(UnityEngine.Object).IsAssignableFrom(memberType))) continue;
            object value;
            // A getter that throws is skipped rather than ending the listing.
            try { value = get(); }
            catch (Exception) { continue; }
            // With the format 0.##, 2.5f prints as 2.5, 3f prints as 3 and 1f/3 prints as 0.33,
            // always with a dot as the decimal sign.
            if (value is float f) value = f.ToString("0.##", CultureInfo.InvariantCulture);
            if (value is bool[] flags) value = "[" + string.Join(",", flags) + "]";
            // A Unity object prints by its name, or as none when == null holds for it.
            if (value is UnityEngine.Object obj) value = obj == null ? "none" : obj.name;
            parts.Add(memberName + "=" + (value ?? "none"));
        }
        // For a disabled behaviour the marker comes right after the type name, as in "CannonBrain
        // (disabled) CannonGroup=1".
        if (component is Behaviour behaviour && !behaviour.enabled) parts.Insert(0, "(disabled)");
        return type.Name + (parts.Count > 0 ? " " + string.Join(" ", parts) : "");
    }
}
