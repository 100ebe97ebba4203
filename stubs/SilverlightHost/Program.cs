// Stand-in for the Silverlight browser plug-in and the out-of-browser launcher: starts the app's App class
// as the plug-in would, prints its screen as text, then plays one typed user action a line from standard
// input and prints what changed.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Silverlight;

namespace SilverlightHost
{
    public static class Program
    {
        private const string Usage = "usage: SilverlightHost [--oob] [--source URL] [--update none|available|platform|security]";

        public static int Main(string[] args)
        {
            var outOfBrowser = false;
            var source = "http://radio-mirror.example/radiko/radikobutton.xap";
            var update = UpdateCheck.None;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--oob")
                {
                    outOfBrowser = true;
                }
                else if (args[i] == "--source" && i + 1 < args.Length)
                {
                    source = args[++i];
                }
                else if (args[i] == "--update" && i + 1 < args.Length && Enum.TryParse(args[++i], true, out update))
                {
                }
                else
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
            }

            var host = new Host(outOfBrowser, new Uri(source), update);
            host.Told += line => Console.WriteLine("! " + line);
            // The app class is always loaded by this fixed name from the local RadikoButton2
            // assembly, whatever --source says, whereas the Silverlight plug-in downloads the .xap
            // from its source and starts the entry type named in that package's manifest.
            host.Start(Type.GetType("Zenvovan.RadikoButton.App, RadikoButton2", true));
            var screen = host.Screen();
            Console.WriteLine(screen);

            var input = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    input.Add(line);
                }
                input.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (!host.Ended)
            {
                string line;
                if (!input.TryTake(out line))
                {
                    if (input.IsCompleted)
                    {
                        break;
                    }
                    host.Wait(0.1);
                    continue;
                }
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + line.Trim());
                var said = host.Do(line);
                if (said.Length > 0)
                {
                    Console.WriteLine(said);
                }
                if (!line.Trim().StartsWith("show", StringComparison.Ordinal) && !host.Ended)
                {
                    var next = host.Screen();
                    PrintChanges(screen, next);
                    screen = next;
                }
            }
            if (host.Ended && host.Failure == null)
            {
                Console.WriteLine("(the application has ended)");
            }
            return host.Failure == null ? 0 : 1;
        }

        /// <summary>Prints the lines that left the screen (-) and those that came (+), in screen order.</summary>
        private static void PrintChanges(string before, string after)
        {
            var a = before.Split(Environment.NewLine);
            var b = after.Split(Environment.NewLine);
            var common = new int[a.Length + 1, b.Length + 1];
            for (int i = a.Length - 1; i >= 0; i--)
            {
                for (int j = b.Length - 1; j >= 0; j--)
                {
                    common[i, j] = a[i] == b[j] ? common[i + 1, j + 1] + 1 : Math.Max(common[i + 1, j], common[i, j + 1]);
                }
            }
            var changes = new List<string>();
            int x = 0, y = 0;
            while (x < a.Length || y < b.Length)
            {
                if (x < a.Length && y < b.Length && a[x] == b[y])
                {
                    x++;
                    y++;
                }
                else if (y < b.Length && (x == a.Length || common[x, y + 1] >= common[x + 1, y]))
                {
                    changes.Add("+ " + b[y++]);
                }
                else
                {
                    changes.Add("- " + a[x++]);
                }
            }
            Console.WriteLine(changes.Count == 0 ? "(no change)" : string.Join(Environment.NewLine, changes));
        }
    }
}
