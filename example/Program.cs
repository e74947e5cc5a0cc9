// The example host: loads the first scene of the build settings, as Unity's player does, then
// runs the commands given as arguments in turn; with none, it plays a default round.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TouchControlsKit;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Used when no arguments are given: it seeds the random generator, starts a round with a game
    /// time of 20, and prints the screen after each input.
    /// </summary>
    private static readonly string[] DefaultRound =
    {
        "seed 1", "screen", "play 20", "key Up 1", "screen", "stick 0 0.2 6", "screen", "wait 14", "screen"
    };

    public static void Main(string[] args)
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        var queue = new Queue<string>(args.Length > 0 ? args : DefaultRound);
        while (queue.Count > 0)
        {
            // A command and its arguments may come as one argument ("key Up 1") or as several.
            var command = queue.Dequeue();
            // Entries are joined until the command has more words than its arity. For example,
            // args key, Up, 1 give key (1 ≤ 2), then key Up (2 ≤ 2), then key Up 1 (3 > 2), which
            // runs. A click name split over several entries keeps only its first word.
            while (queue.Count > 0 && command.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length <= Arity(command.Split(' ')[0]))
            {
                command += " " + queue.Dequeue();
            }
            Run(command);
        }
    }

    /// <summary>
    /// Words not listed take one argument; these include play, wait, click and seed.
    /// </summary>
    private static int Arity(string command)
    {
        switch (command)
        {
            case "menu":
            case "screen":
                return 0;
            case "key":
                return 2;
            case "stick":
                return 3;
            default:
                return 1;
        }
    }

    /// <summary>
    /// A missing argument throws IndexOutOfRangeException, and an unknown command word throws
    /// ArgumentException.
    /// </summary>
    public static void Run(string command)
    {
        Console.WriteLine("> " + command);
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The invariant culture makes 0.2 read the same under any locale; text that is not a
        // number throws FormatException.
        Func<int, float> number = i => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "menu":
                SceneManager.LoadScene(0);
                break;
            case "play":
                GameParams.GameTime = number(1);
                SceneManager.LoadScene(1);
                break;
            case "wait":
                Host.Run(number(1));
                break;
            case "key":
                // Arrow is appended and the match is case-sensitive, so Up gives KeyCode.UpArrow
                // while up throws.
                var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1] + "Arrow");
                Host.Keys.Add(key);
                Host.Run(number(2));
                Host.Keys.Remove(key);
                break;
            case "stick":
                // The axis and mouse button 0 are held for the run and then reset, so later
                // commands start with the stick at rest; stick 0 0.2 6 holds (0, 0.2) for a run of
                // 6.
                TCKInput.SetAxis("Joystick", new Vector2(number(1), number(2)));
                Host.MouseButtons.Add(0);
                Host.Run(number(3));
                Host.MouseButtons.Remove(0);
                TCKInput.SetAxis("Joystick", Vector2.zero);
                break;
            case "click":
                Click(string.Join(" ", words.Skip(1)));
                break;
            case "screen":
                Console.WriteLine(Screen());
                break;
            case "seed":
                UnityEngine.Random.InitState(int.Parse(words[1]));
                break;
            default:
                throw new ArgumentException("unknown command: " + command);
        }
    }

    /// <summary>
    /// Clicks the active Button of that name, else the IMGUI button of that label, on the next
    /// frame.
    /// </summary>
    public static void Click(string name)
    {
        // FindObjectsOfType sees only active objects, so a button on a hidden panel falls through
        // to the IMGUI path; Invoke calls the listeners without checking interactable.
        var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
        if (button != null)
        {
            button.onClick.Invoke();
        }
        else
        {
            Host.GuiClick = name;
        }
        Host.Frame();
    }

    /// <summary>
    /// What the screen shows: the panels of the canvas and its active texts and pictures, and
    /// the player's hole with its own.
    /// </summary>
    public static string Screen()
    {
        var lines = new List<string> { "scene " + SceneManager.GetActiveScene().name };
        foreach (var canvas in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "Canvas"))
        {
            var panels = Enumerable.Range(0, canvas.childCount).Select(canvas.GetChild);
            // activeSelf reads each panel's own flag, so hidden panels are listed too.
            lines.Add("panels: " + string.Join(", ", panels.Select(p => p.name + (p.gameObject.activeSelf ? " shown" : " hidden"))));
            lines.AddRange(Texts(canvas));
        }
        // The player's hole is the one that carries HoleJoystickMover; without one, the player
        // lines are left out.
        var player = UnityEngine.Object.FindObjectsOfType<HoleJoystickMover>().Select(m => m.GetComponent<Hole>()).FirstOrDefault();
        if (player != null)
        {
            lines.Add(string.Format(CultureInfo.InvariantCulture, "player's hole at {0}, size {1:F2}, score {2}",
                player.transform.position, player.CurrentSize, player.CurrentScore));
            lines.AddRange(Texts(player.transform));
        }
        return string.Join(Environment.NewLine, lines);
    }

    private static IEnumerable<string> Texts(Transform root)
    {
        // Inactive children are skipped by default, so hidden panels add no texts; empty texts,
        // such as unset labels, are dropped as well.
        var texts = root.gameObject.GetComponentsInChildren<Text>().Where(t => t.text != string.Empty)
            .Select(t => "  " + t.transform.parent.name + "/" + t.name + ": " + t.text);
        // A sprite with no name is described by its frame and its texture size; a fill below 1 is
        // added, so 0.5 shows as filled 0.50.
        var images = root.gameObject.GetComponentsInChildren<Image>().Where(i => i.sprite != null)
            .Select(i => "  " + i.transform.parent.name + "/" + i.name + ": " + (i.sprite.name ?? string.Format(
                "frame at ({0}, {1}) of a {2}x{3} image", i.sprite.rect.x, i.sprite.rect.y, i.sprite.texture.width, i.sprite.texture.height))
                + (i.fillAmount < 1 ? string.Format(CultureInfo.InvariantCulture, ", filled {0:F2}", i.fillAmount) : string.Empty));
        return texts.Concat(images);
    }
}
