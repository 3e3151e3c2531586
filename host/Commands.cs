/*
 * Parses one typed line into a command word and the rest, then acts on the live scene through
 * Engine. Key presses, taps, clicks and drags each end with one Engine.Step, and wait runs
 * Engine.Run, so the game reacts before the next line is read. Click finds the screen that holds a
 * button by walking up the transform tree with Up, so it only presses what a player could reach.
 * Show prints the open screens' visible texts and toggler states, then the boss arrows, the toast
 * and the souls. Bad arguments are printed and the command is skipped.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's typed input: one command a line, each run against the live scene.
/// </summary>
public static class Commands
{
    public static void Execute(string line)
    {
        // The split gives at most two parts, the command word and the whole remainder, so "tap 10
        // 20" yields "tap" and "10 20" for Numbers to split again; a blank line yields no words.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        string arg = words.Length > 1 ? words[1] : string.Empty;
        // Command words are matched exactly and case-sensitively, unlike key names.
        switch (words[0])
        {
            case "wait":
                // One number of seconds, handed to Engine.Run in place of a single Step.
                if (Numbers(arg, 1) is float[] seconds)
                {
                    Engine.Run(seconds[0]);
                }
                break;
            case "left":
                Key("LeftArrow");
                break;
            case "right":
                Key("RightArrow");
                break;
            case "key":
                Key(arg);
                break;
            case "tap":
                // Two numbers, x then y, are passed to Engine.TouchAt before one Step.
                if (Numbers(arg, 2) is float[] xy)
                {
                    Engine.TouchAt(xy[0], xy[1]);
                    Engine.Step();
                }
                break;
            case "click":
                Click(arg);
                break;
            case "drag":
                // MouseHeld is true only across the drag and its one Step, so that frame sees a
                // held pointer; the drag goes to the first live ScrollRect.
                if (Numbers(arg, 1) is float[] dx)
                {
                    Engine.MouseHeld = true;
                    Engine.Live<ScrollRect>().First().Drag(dx[0]);
                    Engine.Step();
                    Engine.MouseHeld = false;
                }
                break;
            case "show":
                Show();
                break;
            default:
                Engine.Print("unknown command: " + words[0]);
                break;
        }
    }

    static void Key(string name)
    {
        KeyCode key;
        // The parse ignores case, so "key leftarrow" and "left" press the same KeyCode.
        if (!Enum.TryParse(name, true, out key))
        {
            Engine.Print("no key " + name);
            return;
        }
        Engine.KeyDown(key);
        Engine.Step();
    }

    /// <summary>The count numbers in arg, or null after saying what was wrong.</summary>
    static float[] Numbers(string arg, int count)
    {
        string[] words = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float[] values = new float[count];
        for (int i = 0; i < count; i++)
        {
            // The word count is checked inside the loop, so "wait 1 2" fails on the first pass,
            // prints and returns null. Invariant culture makes "0.5" parse the same whatever the
            // machine's locale.
            if (words.Length != count || !float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
            {
                Engine.Print("expected " + count + " number(s), not: " + arg);
                return null;
            }
        }
        return values;
    }

    /// <summary>
    /// Presses the named button if a player could: it is active and interactable, and the screen
    /// it sits on, if any, is open. An open popup covers everything else: then only a button on an
    /// open popup can be pressed.
    /// </summary>
    public static bool Click(string name)
    {
        // Worked case: with a popup open, a button on the open MainScreen is skipped. A button
        // under no screen can only be pressed while no popup is open.
        bool popupOpen = Engine.Live<UIScreen>().Any(s => s.isPopup && s.isOpen);
        // When several live buttons share the name, the first one that passes every test is
        // pressed.
        Button button = Engine.Live<Button>().FirstOrDefault(b => b.name == name && b.enabled && b.interactable && (ScreenOf(b.transform) == null ? !popupOpen : ScreenOf(b.transform).isOpen && (ScreenOf(b.transform).isPopup || !popupOpen)));
        if (button == null)
        {
            Engine.Print("no button " + name + " to click");
            return false;
        }
        button.onClick.Invoke();
        Engine.Step();
        return true;
    }

    static UIScreen ScreenOf(Transform t)
    {
        return Up<UIScreen>(t);
    }

    /// <summary>
    /// Checks t itself before its parents, so the nearest T wins; null when no ancestor has one.
    /// </summary>
    static T Up<T>(Transform t) where T : Component
    {
        for (; t != null; t = t.parent)
        {
            T c = t.GetComponent<T>();
            if (c != null)
            {
                return c;
            }
        }
        return null;
    }

    static void Show()
    {
        UIManager ui = UIManager.instance;
        // Prints "-" when UIManager has no current screen.
        Engine.Print("screen: " + (ui.currentScreen == null ? "-" : ui.currentScreen.name));
        foreach (UIScreen s in Engine.Live<UIScreen>().Where(s => s.isOpen))
        {
            // A floating text shows only while its animation plays.
            foreach (Text t in Engine.Live<Text>().Where(t => ScreenOf(t.transform) == s && t.text != string.Empty && (Up<FloatingText>(t.transform) == null || Up<FloatingText>(t.transform).animator.currentState != null && Up<FloatingText>(t.transform).animator.stateTime < 1f)))
            {
                // A text is listed only under its nearest screen and only when non-empty, so a
                // popup's label appears under the popup, not under a screen above it.
                Engine.Print("  " + t.name + ": " + t.text);
            }
            foreach (Toggler t in Engine.Live<Toggler>().Where(t => ScreenOf(t.transform) == s))
            {
                // Prints the knob animator's current state, which the toggler controller names
                // "on" or "off".
                Engine.Print("  " + t.name + ": " + t.animator.currentState);
            }
        }
        if (Boss.instance != null && Boss.instance.tapDirectionSprites.Exists(a => a != null))
        {
            // An arrow counts as right when its name starts with "ArrowRight" and as left
            // otherwise, in list order.
            Engine.Print("arrows: " + string.Join(" ", Boss.instance.tapDirectionSprites.Where(a => a != null).Select(a => a.name.StartsWith("ArrowRight") ? "right" : "left")));
        }
        if (ToastManager.instance.isOpen)
        {
            Engine.Print("toast: " + ToastManager.instance.text.text);
        }
        Engine.Print("souls: " + EconomyManager.instance.souls);
    }
}
