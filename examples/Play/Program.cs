// The host's part: starts the first scene through the game's start and runs frames on typed commands.
using System;
using System.Globalization;
using System.IO;
using Talmeria.Pizza;
using UnityEngine;

static class Program
{
    /// <summary>
    /// One frame step of 1/60 s; Frames adds this step until it reaches the requested seconds, so
    /// "wait 0.2" runs about 12 frames.
    /// </summary>
    const float Dt = 1f / 60f;

    static int Main(string[] args)
    {
        // Optional arguments are width, height and save folder, parsed outside the command loop's
        // catch.
        int width = args.Length > 0 ? int.Parse(args[0]) : 540;
        int height = args.Length > 1 ? int.Parse(args[1]) : 960;
        StandIn.DataFolder = args.Length > 2 ? Path.GetFullPath(args[2]) : Path.Combine(Directory.GetCurrentDirectory(), "save");
        Directory.CreateDirectory(StandIn.DataFolder);
        StandIn.SetScreen(width, height);

        GameStart.Register();
        StandIn.LoadScene(GameStart.FirstScene);
        // One frame runs before the first command is read.
        StandIn.Frame(Dt);
        Console.WriteLine($"started {width}x{height}, saves in {StandIn.DataFolder}");

        string line;
        // The loop ends when the game asks to quit, when input ends (ReadLine gives null), or on
        // the "quit" command.
        while (!StandIn.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped, so a command script can hold its
            // own comments.
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            try
            {
                if (!Run(w)) break;
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                // Missing arguments, unparsable numbers, unknown key names and unknown commands
                // print this usage line, and the loop goes on.
                Console.WriteLine("? " + line + "   (tap X Y | drag X1 Y1 X2 Y2 | key NAME | size W H | wait SECONDS | screen | quit)");
            }
        }
        if (StandIn.QuitRequested) Console.WriteLine("the game quit");
        return 0;
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same under any locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static bool Run(string[] w)
    {
        switch (w[0])
        {
            case "tap":
                var p = new Vector2(F(w[1]), F(w[2]));
                // The press lasts one frame, then 0.2 s of frames run before the next command.
                StandIn.PointerDown(p); StandIn.Frame(Dt);
                StandIn.PointerUp(p); Frames(0.2f);
                break;
            case "drag":
                var a = new Vector2(F(w[1]), F(w[2]));
                var b = new Vector2(F(w[3]), F(w[4]));
                StandIn.PointerDown(a); StandIn.Frame(Dt);
                // Six evenly spaced moves, each followed by a frame: "drag 0 0 60 0" moves to x
                // 10, 20, ... 60, ending exactly on b.
                for (int i = 1; i <= 6; i++) { StandIn.PointerMove(Vector2.Lerp(a, b, i / 6f)); StandIn.Frame(Dt); }
                StandIn.PointerUp(b); Frames(0.2f);
                break;
            case "key":
                // Matching ignores case, so "space" finds KeyCode.Space.
                var k = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
                StandIn.KeyDown(k); StandIn.Frame(Dt);
                StandIn.KeyUp(k); Frames(0.2f);
                break;
            case "size":
                StandIn.SetScreen(int.Parse(w[1]), int.Parse(w[2])); Frames(0.2f);
                break;
            case "wait":
                Frames(F(w[1]));
                break;
            case "screen":
                Screen();
                break;
            case "quit":
                return false;
            default:
                throw new FormatException();
        }
        return true;
    }

    static void Frames(float seconds)
    {
        // Stops early if the game asks to quit; a wait of 0 or less runs no frames.
        for (float t = 0; t < seconds && !StandIn.QuitRequested; t += Dt) StandIn.Frame(Dt);
    }

    static void Screen()
    {
        foreach (var d in StandIn.LastGUI)
        {
            // Labels print their text in quotes; every other kind prints its texture in brackets.
            string what = d.Kind == "label" ? "\"" + d.text + "\"" : "[" + d.texture + "]";
            Console.WriteLine($"{d.Kind,-7} {d.rect.x,6:0} {d.rect.y,6:0} {d.rect.width,5:0}x{d.rect.height,-5:0} {what}");
        }
        foreach (var l in StandIn.TakeLog()) Console.WriteLine("log     " + l);
    }
}
