// The player's part: typed commands become touches, taps, contacts and time (see the README).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Turns one typed command at a time into calls on Engine and on the scene's components, and writes
/// every reply, usage line and listing to one writer.
/// </summary>
public class Commands
{
    readonly TextWriter output;

    public Commands(TextWriter output = null)
    {
        this.output = output ?? Console.Out;
    }

    /// <summary>Runs one command line; false once the player has quit.</summary>
    public bool Run(string line)
    {
        // Runs of spaces and tabs separate words, so "  wait   2" gives ["wait", "2"]; a blank or
        // whitespace-only line has no words and is ignored.
        var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        var args = words.Skip(1).ToArray();
        switch (words[0])
        {
            // This is the only case that returns false, which tells the caller to stop reading
            // commands.
            case "quit":
                Engine.Quit();
                return false;
            case "show":
                Show();
                return true;
            case "wait":
                // The seconds go through Number, so text that is not a number waits 0 seconds
                // instead of failing.
                if (args.Length == 1) Engine.Run(Number(args[0]));
                else output.WriteLine("Usage: wait SECONDS");
                return true;
            case "drive":
                if (args.Length == 1) Drive(Number(args[0]));
                else output.WriteLine("Usage: drive SECONDS");
                return true;
            case "enter":
            case "exit":
            case "hit":
            case "click":
            case "slide":
            case "drag":
            case "send":
                // Every command in this group needs a target name first. A missing or unknown name
                // prints a message and skips both Act and the frame below.
                var target = args.Length > 0 ? Find(args[0]) : null;
                if (target == null)
                {
                    output.WriteLine(args.Length > 0 ? "No object named " + args[0] : "Usage: " + words[0] + " NAME ...");
                    return true;
                }
                Act(words[0], target, args.Skip(1).ToArray());
                // One frame is run after each targeted command, even one that Act answered with a
                // usage message.
                Engine.Frame();
                return true;
            default:
                output.WriteLine("Unknown command: " + words[0]);
                return true;
        }
    }

    void Act(string command, GameObject target, string[] args)
    {
        // Only enter, exit, hit and click read their first extra word as a second object name. For
        // send that word is a method, for slide a value and for drag a coordinate.
        var other = args.Length > 0 && command != "send" && command != "slide" && command != "drag" ? Find(args[0]) : null;
        // enter and exit may leave out the second name, and then the player's car moves. A name
        // that is given must exist.
        if (args.Length > 0 && other == null && (command == "enter" || command == "exit" || command == "hit"))
        {
            output.WriteLine("No object named " + args[0]);
            return;
        }
        switch (command)
        {
            case "enter":
                foreach (var mover in Movers(other))
                {
                    Engine.Leave(mover, target);
                    // The mover is placed on the target between the Leave and Touch calls.
                    mover.transform.position = target.transform.position;
                    Engine.Touch(target, mover);
                }
                break;
            case "exit":
                foreach (var mover in Movers(other)) Engine.Part(target, mover);
                break;
            case "hit":
                if (other != null) Engine.Hit(target, other);
                else output.WriteLine("Usage: hit A B");
                break;
            case "click":
                var button = target.GetComponent<Button>();
                // A tap is only delivered when the Button exists, its object and all its parents
                // are active, and it is interactable.
                if (button != null && target.activeInHierarchy && button.interactable) Engine.Catch(button.onClick.Invoke, target.name + " onClick");
                else output.WriteLine(target.name + " cannot be tapped");
                break;
            case "slide":
                var slider = target.GetComponent<Slider>();
                // The value is assigned through the Slider, whose onValueChanged listeners run
                // inside Catch. Text that is not a number sets 0.
                if (slider != null && args.Length == 1) Engine.Catch(() => slider.value = Number(args[0]), target.name + " onValueChanged");
                else output.WriteLine("Usage: slide SLIDER VALUE");
                break;
            case "drag":
                if (target.activeInHierarchy) Drag(target, args);
                else output.WriteLine(target.name + " cannot be dragged");
                break;
            case "send":
                if (args.Length == 0) output.WriteLine("Usage: send NAME METHOD [ARG]");
                else target.SendMessage(args[0], args.Length > 1 ? Argument(args[1]) : null);
                break;
        }
    }

    /// <summary>What moves: the named object, or the player's car and the instrument hitched to it.</summary>
    static GameObject[] Movers(GameObject named)
    {
        if (named != null) return new[] { named };
        var car = GameManager.instance.playerTransform;
        var instrument = GameManager.instance.fieldsController.currentInstrument;
        // An instrument parented under the car, as GameScene parents the harvester's Reel under
        // the Harvester, already follows it. So only a separate hitched instrument is moved as
        // well.
        return instrument != null && !instrument.transform.IsChildOf(car)
            ? new[] { car.gameObject, instrument.gameObject }
            : new[] { car.gameObject };
    }

    void Drag(GameObject target, string[] args)
    {
        if (args.Length != 2)
        {
            output.WriteLine("Usage: drag NAME X Y");
            return;
        }
        var data = new PointerEventData { position = new Vector2(Number(args[0]), Number(args[1])) };
        // The begin event starts at the target's own position, with z dropped by the
        // Vector3-to-Vector2 conversion. The drag and pointer-up events get the typed point.
        var start = new PointerEventData { position = target.transform.position };
        // Handlers are called in the order of a real gesture: all begin-drag handlers, then all
        // drag handlers, then all pointer-up handlers.
        foreach (var handler in target.GetComponents<IBeginDragHandler>()) Engine.Catch(() => handler.OnBeginDrag(start), "OnBeginDrag");
        foreach (var handler in target.GetComponents<IDragHandler>()) Engine.Catch(() => handler.OnDrag(data), "OnDrag");
        foreach (var handler in target.GetComponents<IPointerUpHandler>()) Engine.Catch(() => handler.OnPointerUp(data), "OnPointerUp");
    }

    void Drive(float seconds)
    {
        var car = GameManager.instance.playerTransform.GetComponent<RCCCarControllerV2>();
        // The car only gets speed 30 while its engine runs. Speed is put back to 0 afterwards, so
        // later waits do not keep it moving.
        car.speed = car.engineRunning ? 30f : 0f;
        Engine.Run(seconds);
        car.speed = 0f;
    }

    void Show()
    {
        // Only objects active in the hierarchy are listed, so hidden panels and their contents do
        // not appear.
        var objects = Engine.AllObjects.Where(o => o.activeInHierarchy).ToList();
        foreach (var text in objects.SelectMany(o => o.GetComponents<Text>()).Where(t => t.enabled))
            output.WriteLine(PathOf(text.transform) + ": " + text.text.Replace("\n", " "));
        // A TextMesh counts as visible only with an enabled Renderer on the same object.
        foreach (var text in objects.SelectMany(o => o.GetComponents<TextMesh>()).Where(t => t.GetComponent<Renderer>() != null && t.GetComponent<Renderer>().enabled))
            output.WriteLine(PathOf(text.transform) + ": " + text.text.Replace("\n", " "));
        foreach (var button in objects.SelectMany(o => o.GetComponents<Button>()))
            output.WriteLine("[" + PathOf(button.transform) + "] " + (button.interactable ? "can be tapped" : "cannot be tapped") + SpriteOf(button.image, ", shows "));
        // The icons are images showing a sprite that are not a button's own image, such as the
        // light icons.
        foreach (var icon in objects.SelectMany(o => o.GetComponents<Image>()).Where(i => i.enabled && SpriteOf(i, "") != "" && i.GetComponent<Button>() == null))
            output.WriteLine("(" + PathOf(icon.transform) + ") icon " + SpriteOf(icon, ""));
        output.WriteLine("Gold: " + PlayerData.Gold);
        output.WriteLine("Fuel: " + Percent(PlayerData.Fuel, PlayerData.MaxFuel));
        output.WriteLine("Durability: " + Percent(PlayerData.Durability, PlayerData.MaxDurability));
        output.WriteLine("Time scale: " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
        output.WriteLine("Scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    /// <summary>The name of the sprite that the image shows, after the prefix; "" when it shows none.</summary>
    static string SpriteOf(Image image, string prefix)
    {
        // overrideSprite, when set, wins over sprite.
        var sprite = image == null ? null : image.overrideSprite ?? image.sprite;
        return sprite == null ? "" : prefix + sprite.name;
    }

    static string Percent(float value, float max)
    {
        // A zero maximum reads as 0%. Otherwise the ratio is rounded: value 45 of 60 gives
        // 45/60*100 = 75, printed "75%".
        return (max == 0 ? 0 : Mathf.RoundToInt(value / max * 100)) + "%";
    }

    static string PathOf(Transform t)
    {
        // Builds the path from the root down, e.g. "Canvas/CommonGUI/Fuel".
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    /// <summary>A GameObject by name (active ones first) or by path.</summary>
    public static GameObject Find(string name)
    {
        // An active object with exactly this name comes first, so repeated names such as "OK"
        // resolve to the one on screen. Next comes any object, active or not, whose path equals
        // the text or ends with "/" plus it, so "RescuePanel/Call" reaches a button in a hidden
        // panel. Returns null when nothing matches.
        var all = Engine.AllObjects.ToList();
        return all.FirstOrDefault(o => o.activeInHierarchy && o.name == name)
            ?? all.FirstOrDefault(o => PathOf(o.transform) == name || PathOf(o.transform).EndsWith("/" + name))
            ?? all.FirstOrDefault(o => o.name == name);
    }

    static float Number(string text)
    {
        float value;
        // The invariant culture reads "1.5" the same under any system locale. Text that cannot be
        // parsed gives 0.
        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
    }

    static object Argument(string text)
    {
        int i;
        float f;
        bool b;
        // Tried from narrowest to widest: "3" becomes int 3, "3.5" float 3.5, "true" bool true,
        // and "abc" stays a string.
        if (int.TryParse(text, out i)) return i;
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
        if (bool.TryParse(text, out b)) return b;
        return text;
    }
}
