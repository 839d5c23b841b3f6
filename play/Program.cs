/*
 * Runs the game as a text console. Main starts scene "init", then handles each non-blank input
 * line in turn: it echoes the line, hands it to Command and prints Screen. Command turns one line
 * into a click, a key press, a drag, axis values, a mouse position or a block choice, and then
 * advances frames through Host. Screen reads the scene back as a few lines of text. Keys and axes
 * are set only for the frames that should see them and are cleared afterwards, while the mouse
 * position stays until the next mouse command.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part: loads scene "init", plays frames and reads commands, one a line, until quit.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Start();
        Console.WriteLine(Screen());
        string line;
        // The loop ends at end of input as well as on quit, and in both cases Host.Quit still runs
        // after it.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim() == "") continue;
            Console.WriteLine("> " + line.Trim());
            // Bad numbers, missing words and unknown key names (Enum.Parse throws
            // ArgumentException) all end in the usage line, and the loop goes on.
            try
            {
                string answer = Command(line);
                if (answer != null) Console.WriteLine(answer);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("usage: click NAME | key KEYCODE | drag DX DY | walk V H SECONDS | mouse X Y | block N | wait SECONDS | quit");
            }
            Console.WriteLine(Screen());
        }
        Host.Quit();
    }

    /// <summary>Starts the game: scene "init", which counts the launch and loads scene "game".</summary>
    public static void Start()
    {
        Scenes.Register();
        SceneManager.LoadScene("init");
        // At the default frame time of 0.02 s this runs 5 frames, and the pending load of "init"
        // happens at the end of the first one.
        Host.Run(0.1f);
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same whatever the machine's locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Plays one command; returns what the game answers beside the screen, or null.</summary>
    public static string Command(string line)
    {
        // Runs of spaces give no empty words, so "walk  1 0 2" still reads as four words.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            case "click":
                Button button = GameObject.Find(w[1])?.GetComponent<Button>();
                if (button == null) return w[1] + " is not shown: nothing happens";
                if (!button.interactable) return w[1] + " is not interactable: nothing happens";
                // As Unity's event system does, an exception in a handler is logged and play goes on.
                try { button.onClick.Invoke(); } catch (Exception e) { Debug.Log(e); }
                // The frame runs after the handlers, so a scene load or coroutine they start takes
                // effect before the next screen.
                Host.Frame();
                break;
            case "key":
                // The key stays in keysDown for exactly one frame, so code checking that frame
                // sees one press.
                Input.keysDown.Add(Enum.Parse<KeyCode>(w[1]));
                Host.Frame();
                Input.keysDown.Clear();
                break;
            case "drag":
                // The pointer goes down and drags before the first frame, so that frame sees the
                // delta. It is released before a second frame.
                var data = new PointerEventData { delta = new Vector2(F(w[1]), F(w[2])) };
                TouchArea.instance.OnPointerDown(data);
                TouchArea.instance.OnDrag(data);
                Host.Frame();
                TouchArea.instance.OnPointerUp(data);
                Host.Frame();
                break;
            case "walk":
                float vertical = F(w[1]), horizontal = F(w[2]), seconds = F(w[3]);
                Input.axes["Vertical"] = vertical;
                Input.axes["Horizontal"] = horizontal;
                // Host.Run rounds to whole frames: "walk 1 0 1" at 0.02 s a frame walks 50 frames,
                // and 0.005 seconds gives none.
                Host.Run(seconds);
                Input.axes.Clear();
                break;
            case "mouse":
                Input.mousePosition = new Vector3(F(w[1]), F(w[2]), 0);
                Host.Frame();
                break;
            case "block":
                AddDelCubes.instance.current_block = int.Parse(w[1]);
                Host.Frame();
                break;
            case "wait":
                Host.Run(F(w[1]));
                break;
            default:
                throw new FormatException();
        }
        // Only a click that does nothing answers with text. Every other command answers through
        // the screen printed after it.
        return null;
    }

    /// <summary>What the screen would show.</summary>
    public static string Screen()
    {
        var shown = new List<string>();
        // FindObjectsOfType sees only objects active in the hierarchy, so buttons on hidden panels
        // are not listed.
        foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            Text label = b.GetComponentInChildren<Text>();
            Sprite sprite = b.GetComponent<Image>().sprite;
            // Each button shows its child Text in quotes, or else its sprite name in brackets, or
            // else only its name.
            shown.Add(b.gameObject.name + (label != null ? " \"" + label.text + "\"" : sprite != null ? " [" + sprite.name + "]" : "") +
                (b.interactable ? "" : " (not interactable)"));
        }
        GameObject panel = Array.Find(UnityEngine.Object.FindObjectOfType<ManageUI>().panels, p => p.activeSelf);
        Transform player = GameCore.instance.player.transform;
        Vector3 aim = UnityEngine.Object.FindObjectOfType<AimCursor>().aim_object.position;
        float pitch = player.GetComponent<FPController>().camera_transform.localRotation.eulerAngles.x;
        // eulerAngles gives 0 to 360. Values above 180 are shown as negative, so 350 prints as
        // -10.
        return "panel: " + (panel != null ? panel.name : "none") + "\n" +
            "buttons: " + string.Join(", ", shown) + "\n" +
            "message: " + GameCore.instance.message_text.text + "\n" +
            "player: " + player.position + " yaw " + player.eulerAngles.y.ToString("F0") +
            " pitch " + (pitch > 180 ? pitch - 360 : pitch).ToString("F0") + ", block " + AddDelCubes.instance.current_block + "\n" +
            "aim: " + (aim == Vector3.zero ? "nothing" : aim.ToString()) + ", chunks: " + GameObject.FindGameObjectsWithTag("Chunk").Length;
    }
}
