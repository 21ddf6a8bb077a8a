using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// The host's part, and no more: loads the game through the engine stand-in, runs its frames (60 a
/// second of game time unless the game sets another rate) and turns commands read from standard
/// input, one a line, into input:
///   wait S | tap NAME | hold NAME S | drag NAME NAME | swipe NAME DX | key escape | pick NAME N |
///   show | shot FILE | quit
/// NAME#k picks the k-th object of that name. Lines starting with # are comments.
/// The argument is the save folder (default ./save).
/// </summary>
public static class Program
{
    private static readonly FieldInfo s_GeneratorField = typeof(PuzzleManager).GetField("m_AsyncPuzzleGenerator", BindingFlags.NonPublic | BindingFlags.Instance);

    public static int Main(string[] args)
    {
        string saveFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
        Directory.CreateDirectory(saveFolder);

        Host.Reset();
        Host.SetPersistentDataPath(saveFolder);
        Host.Load(typeof(MainScene).Assembly);
        Host.RunFrame();

        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }

            Console.WriteLine("> " + line);
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (!Run(words))
                {
                    break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e);
            }
        }

        if (Host.QuitRequested)
        {
            Console.WriteLine("the game quit");
        }
        return 0;
    }

    /// <summary>
    /// Runs one command; false once the player should stop.
    /// </summary>
    private static bool Run(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                for (int frames = Host.Frames(Number(words[1])); frames > 0; frames--)
                {
                    WaitForPuzzle();
                    Host.RunFrame();
                }
                WaitForPuzzle();
                break;
            case "tap":
                Host.Tap(words[1]);
                break;
            case "hold":
                Host.Hold(words[1], Number(words[2]));
                break;
            case "drag":
                Host.Drag(words[1], words[2]);
                break;
            case "swipe":
                Host.Swipe(words[1], Number(words[2]));
                break;
            case "key":
                if (words[1] != "escape")
                {
                    throw new ArgumentException("only the escape key is known: " + words[1]);
                }
                Host.PressKey(KeyCode.Escape);
                break;
            case "pick":
                Host.Pick(words[1], int.Parse(words[2], CultureInfo.InvariantCulture));
                break;
            case "show":
                foreach (string text in Host.VisibleTexts())
                {
                    Console.WriteLine("  " + text.Replace("\n", " / "));
                }
                break;
            case "shot":
                Host.Screenshot(words[1]);
                Console.WriteLine("  wrote " + words[1]);
                break;
            case "quit":
                return false;
            default:
                throw new ArgumentException("unknown command: " + words[0]);
        }
        return true;
    }

    /// <summary>
    /// A generated puzzle is made on its own thread in real time, while the frames here run at once:
    /// while one is pending, waits for it before the next frame, so that the game has it at the same
    /// frame on every run.
    /// </summary>
    private static void WaitForPuzzle()
    {
        PuzzleManager manager = CanvasManager.Instance.GamePanel.GetPuzzleManager();
        while (manager != null && manager.GetPuzzleInfo() == null && s_GeneratorField.GetValue(manager) != null)
        {
            Thread.Sleep(1);
        }
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }
}
