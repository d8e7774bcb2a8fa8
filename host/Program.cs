// The engine host's part: registers the scenes, loads the first one, runs about 30 frames a second in
// real time and passes typed commands to the scene, until Application.Quit or the end of input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine.Host;
using UnityEngine.SceneManagement;

/// <summary>
/// Reading happens on its own thread because Console.ReadLine blocks, so frames keep ticking while
/// no input arrives. The queue is the only channel from that thread to the loop.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("Loading");

        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        bool inputEnded = false;
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Enqueue(line);
            }
            // This runs only after ReadLine returns null at the end of input. Every line has been
            // enqueued by then, so the loop stops once the queue is drained.
            inputEnded = true;
        });
        // As a background thread, a reader still blocked in ReadLine does not keep the process
        // alive after Main returns.
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        while (!Engine.QuitRequested)
        {
            string command;
            // Every command queued since the last frame runs before the next tick. A "quit" among
            // them returns at once, skipping the rest and the tick.
            while (lines.TryDequeue(out command))
            {
                if (!Run(command.Trim()))
                {
                    return;
                }
            }
            if (inputEnded && lines.IsEmpty)
            {
                return;
            }
            // The delta passed to Tick is measured, not assumed, so it includes command handling
            // as well as this sleep. The first tick counts from the moment the clock started.
            Thread.Sleep(33);
            double now = clock.Elapsed.TotalSeconds;
            Engine.Tick((float)(now - last));
            last = now;
        }
    }

    private static bool Run(string command)
    {
        // The verb is the text before the first space, and rest is everything after it, trimmed.
        // Example: "click  Play" gives verb "click" and rest "Play".
        string verb = command.Split(' ')[0];
        string rest = command.Substring(verb.Length).Trim();
        // found stays true for commands that name no object, so the "nothing active named" line
        // follows only a failed click, tap or drag.
        bool found = true;
        switch (verb)
        {
            case "look":
                Console.WriteLine(Engine.Describe());
                break;
            case "click":
                found = Engine.Click(rest);
                break;
            case "tap":
                found = Engine.Tap(rest);
                break;
            case "drag":
                string[] parts = rest.Split(' ');
                if (parts.Length < 3)
                {
                    Console.WriteLine("usage: drag NAME X Y");
                    break;
                }
                // The last two words are the coordinates, and all words before them, joined by
                // single spaces, form the name. Example: "drag Big Card 1.5 -2" gives name "Big
                // Card", x 1.5 and y -2.
                string name = string.Join(" ", parts, 0, parts.Length - 2);
                // InvariantCulture makes a period the decimal separator whatever the machine's
                // locale.
                found = Engine.Drag(name, float.Parse(parts[parts.Length - 2], CultureInfo.InvariantCulture),
                    float.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture));
                break;
            case "quit":
                return false;
            // A blank line trims to the empty verb and is ignored without printing help.
            case "":
                break;
            default:
                Console.WriteLine("commands: look, click NAME, tap NAME, drag NAME X Y, quit");
                break;
        }
        if (!found)
        {
            Console.WriteLine("nothing active named " + rest);
        }
        return true;
    }
}
