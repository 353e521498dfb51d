using System;
using System.Collections.Concurrent;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CrosswordHost
{
    /// <summary>
    /// The loop: frames in real time, typed commands from a reader thread, and after each command
    /// frames until no request has been in flight for a few frames.
    /// </summary>
    public static class HostApp
    {
        const string Usage = "commands: screen | click NAME [N] | key escape | tap | wait SECONDS | rotate portrait|landscape | pause | resume | push TEXT | quit";
        const int QuietFrames = 10;
        const float SettleTimeout = 30f;

        public static int Run(TextReader input, TextWriter output)
        {
            var commands = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                commands.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            EngineHost.RegisterScene(SplashScene.Name, SplashScene.Build);
            EngineHost.RegisterScene(MainScene.Name, MainScene.Build);
            EngineHost.LoadScene(SplashScene.Name);
            // A first command typed while the splash plays: `tap` skips the movie, any other waits.
            string first = null;
            EngineHost.RunUntil(() =>
            {
                if (first == null && commands.TryTake(out first) && first.Trim() == "tap")
                {
                    EngineHost.Tap();
                    first = "";
                }
                return UnityEngine.Object.FindObjectOfType<UIManagerScript>() != null;
            }, 10f);
            Settle();

            while (true)
            {
                EngineHost.Frame();
                string line = first;
                first = null;
                if (line == null && !commands.TryTake(out line, 16))
                {
                    if (commands.IsCompleted)
                    {
                        break;
                    }
                    continue;
                }
                string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                if (words[0] == "quit")
                {
                    break;
                }
                try
                {
                    Execute(words, output);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                output.Flush();
            }
            return 0;
        }

        static void Execute(string[] words, TextWriter output)
        {
            string command = words[0];
            string rest = string.Join(" ", words.Skip(1));
            switch (command)
            {
                case "screen":
                    output.Write(ScreenPrinter.Print());
                    return;
                case "click":
                    Click(words.Skip(1).ToArray(), output);
                    break;
                case "key" when rest == "escape":
                    EngineHost.PressKey(KeyCode.Escape);
                    break;
                case "tap" when rest == "":
                    EngineHost.Tap();
                    break;
                case "wait" when float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                    EngineHost.RunFor(seconds);
                    break;
                case "rotate" when rest == "portrait" || rest == "landscape":
                    EngineHost.DeviceOrientation = rest == "portrait" ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;
                    break;
                case "pause" when rest == "":
                    EngineHost.SetPaused(true);
                    break;
                case "resume" when rest == "":
                    EngineHost.SetPaused(false);
                    break;
                case "push" when rest != "":
                    OneSignal.Deliver(rest, false);
                    OneSignal.Deliver(rest, true);
                    break;
                default:
                    output.WriteLine(Usage);
                    return;
            }
            Settle();
        }

        /// <summary>
        /// click NAME [N]: the Nth active clickable object of that name in screen order (from 1);
        /// without N the topmost one, i.e. the last in hierarchy order.
        /// </summary>
        static void Click(string[] args, TextWriter output)
        {
            int index = 0;
            if (args.Length > 1 && int.TryParse(args[^1], out index))
            {
                args = args[..^1];
            }
            string name = string.Join(" ", args);
            var matches = ScreenPrinter.Clickables().Where(g => g.name == name || ScreenPrinter.NameOf(g) == name).ToList();
            if (name == "" || matches.Count == 0 || index < 0 || index > matches.Count)
            {
                output.WriteLine(matches.Count == 0 ? "click: nothing clickable named '" + name + "' on screen" : "click: only " + matches.Count + " named '" + name + "'");
                return;
            }
            GameObject target = index == 0 ? matches[^1] : matches[index - 1];
            var selectable = target.GetComponent<Selectable>();
            if (selectable != null && !selectable.interactable)
            {
                output.WriteLine("click: '" + name + "' is not interactable");
                return;
            }
            foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>().Where(h => !(h is Behaviour b) || b.enabled))
            {
                handler.OnPointerClick(new PointerEventData(null) { clickTime = Time.unscaledTime });
            }
        }

        /// <summary>Frames until no request has been in flight for QuietFrames frames (or the timeout).</summary>
        static void Settle()
        {
            var clock = Stopwatch.StartNew();
            int quiet = 0;
            while (quiet < QuietFrames && clock.Elapsed.TotalSeconds < SettleTimeout)
            {
                EngineHost.Frame();
                Thread.Sleep(16);
                var requests = UnityEngine.Object.FindObjectOfType<RequestManager>();
                bool busy = EngineHost.RequestsInFlight > 0 || (requests != null && requests.HasActiveRequests);
                quiet = busy ? 0 : quiet + 1;
            }
        }
    }
}
