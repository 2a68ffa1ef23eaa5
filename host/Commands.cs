// The host's commands (taps, keys, swipes, scrolls, waits, a look at the screen), one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Commands
{
    // Reads commands until the input ends, "quit", or the game quits.
    public static void Loop(TextReader input)
    {
        string line;
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null && line.Trim() != "quit")
        {
            string output = Run(line);
            if (!string.IsNullOrEmpty(output))
            {
                Console.WriteLine(output);
            }
        }
    }

    // Runs one command and the frame after it; returns what it has to say (show, or what went wrong).
    public static string Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        try
        {
            switch (words.Length == 0 ? "" : words[0])
            {
                case "":
                case "quit":
                    return null;
                case "show":
                    return arg == "" ? Show() : Show(arg);
                case "wait":
                    if (!Number(arg, out float seconds))
                    {
                        return "not a number: " + arg;
                    }
                    Engine.Run(seconds);
                    return null;
                case "click":
                    // The tap lands in a later frame than the one that showed the button, after its Start.
                    Engine.Frame();
                    return Then(Click(arg));
                case "key":
                    if (!Enum.TryParse(arg, out KeyCode key))
                    {
                        return "unknown key: " + arg;
                    }
                    Input.Press(key);
                    return Then(null);
                case "drag":
                    PlayerTeamController team = Live<PlayerTeamController>().LastOrDefault();
                    if (team == null || !Number(arg, out float dx))
                    {
                        return team == null ? "no team to drag" : "not a number: " + arg;
                    }
                    team.Drag(dx);
                    return Then(null);
                case "scroll":
                    Engine.Frame();
                    return Then(Scroll(arg));
                default:
                    return "unknown command: " + line.Trim();
            }
        }
        catch (Exception e)
        {
            // Like Unity, an exception in a handler is logged and the game goes on.
            Engine.Errors.Add(e);
            Debug.LogException(e);
            return Then(null);
        }
    }

    // One frame, so a pending load happens; after a load, one more so the new scene has started.
    static string Then(string output)
    {
        int loads = Scenes.Loads;
        Engine.Frame();
        if (loads != Scenes.Loads)
        {
            Engine.Frame();
        }
        return output;
    }

    static bool Number(string text, out float value) =>
        float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

    // Components of active objects, oldest first.
    static IEnumerable<T> Live<T>(string name = null) where T : Behaviour =>
        Engine.Objects.Where(go => go.activeInHierarchy && (name == null || go.name == name)).Select(go => go.GetComponent<T>())
            .Where(c => c != null);

    static bool IsPanel(GameObject go) =>
        go.name.EndsWith("Panel") || go.name.EndsWith("panel") || go.name.EndsWith("Page") || go.name.EndsWith("PopUp");

    // Active objects as drawn: roots in order, each followed by its children depth-first (later ones on top).
    static List<GameObject> Drawn() =>
        Engine.Objects.Where(go => go.transform.parent == null).SelectMany(Tree).Where(go => go.activeInHierarchy).ToList();

    static IEnumerable<GameObject> Tree(GameObject go) => go.transform.Cast<Transform>().SelectMany(t => Tree(t.gameObject)).Prepend(go);

    // The buttons a tap reaches: an open panel or pop-up covers what is drawn before it, so only the last one and what
    // is drawn after it (its own buttons, later ones) can be pressed.
    static IEnumerable<Button> Buttons()
    {
        List<GameObject> drawn = Drawn();
        return drawn.Skip(drawn.FindLastIndex(IsPanel)).Select(go => go.GetComponent<Button>()).Where(b => b != null && b.enabled && b.interactable);
    }

    static string Click(string name)
    {
        Button button = Buttons().LastOrDefault(b => b.name == name);
        if (button == null)
        {
            return "no active button named " + name;
        }
        var data = new PointerEventData();
        foreach (IPointerDownHandler handler in button.GetComponents<IPointerDownHandler>())
        {
            handler.OnPointerDown(data);
        }
        foreach (IPointerUpHandler handler in button.GetComponents<IPointerUpHandler>())
        {
            handler.OnPointerUp(data);
        }
        button.onClick.Invoke();
        return null;
    }

    static string Scroll(string arg)
    {
        string[] parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        ScrollRect scroll = Live<ScrollRect>(parts.Length > 0 ? parts[0] : "").LastOrDefault();
        if (scroll == null || parts.Length != 2 || !Number(parts[1], out float x))
        {
            return scroll == null ? "no active scroll named " + (parts.Length > 0 ? parts[0] : "") : "usage: scroll NAME X";
        }
        scroll.horizontalNormalizedPosition = x;
        foreach (IEndDragHandler handler in scroll.GetComponents<IEndDragHandler>())
        {
            handler.OnEndDrag(new PointerEventData());
        }
        return null;
    }

    // One object: shown or not, its scale and x, its image (sprite, alpha) and its text (alpha).
    static string Show(string name)
    {
        GameObject go = Engine.Objects.LastOrDefault(o => o.name == name);
        if (go == null)
        {
            return "no object named " + name;
        }
        var image = go.GetComponent<Image>();
        var text = go.GetComponentInChildren<TextMeshProUGUI>(true);
        return name + ": " + (go.activeInHierarchy ? "shown" : "hidden") + ", scale " + F(go.transform.localScale.x) + ", x " + F(go.transform.localPosition.x)
            + (image == null ? "" : ", sprite " + (image.sprite == null ? "none" : image.sprite.name) + " alpha " + F(image.color.a))
            + (text == null ? "" : ", text '" + text.text + "' alpha " + F(text.color.a));
    }

    static string F(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);

    // The scene, its open panels, the buttons that can be pressed, the texts shown, in a match the field and the camera,
    // the coins and the time scale.
    public static string Show()
    {
        var panels = Engine.Objects.Where(go => go.activeInHierarchy && IsPanel(go)).Select(go => go.name);
        var buttons = Buttons().Select(b => b.name);
        var texts = Live<TextMeshProUGUI>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text))
            .Select(t => (t.name == "Text" ? t.transform.parent.name : t.name) + ": " + t.text);
        string coins = MainRoot.Instance != null ? MainRoot.Instance.userConfig.softCurrency.ToString() : "-";
        var field = Engine.Objects.Where(go => go.activeInHierarchy && (go.CompareTag("Ball") || go.CompareTag("Player") || go.CompareTag("Zombie")
            || go.GetComponent<GoalkeeperBot>() != null || go.GetComponent<Bomb>() != null || go.GetComponent<FreezeBuff>() != null
            || go.GetComponent<SpeedUpBuff>() != null || go.GetComponent<PeopleIdle>() != null))
            .Select(go => go.name + " " + Xy(go.transform.position) + (go.GetComponent<Rigidbody2D>() is Rigidbody2D rb ? " v" + Xy(rb.velocity) : "")
                + (go.GetComponent<SkeletonAnimation>()?.state.GetCurrent(0) is Spine.TrackEntry t ? " " + t.AnimationName : ""));
        return "scene: " + SceneManager.GetActiveScene().name
            + "\npanels: " + string.Join(", ", panels)
            + "\nbuttons: " + string.Join(", ", buttons)
            + "\ntexts: " + string.Join(" | ", texts)
            + (field.Any() ? "\nfield: " + string.Join(" | ", field) : "")
            + (Camera.main is Camera camera ? "\ncamera: " + Xy(camera.transform.position) + " size " + F(camera.orthographicSize) : "")
            + "\ncoins: " + coins + "  timeScale: " + Time.timeScale.ToString(CultureInfo.InvariantCulture);
    }

    static string Xy(Vector2 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0})", v.x, v.y);
}
