// The start: plays Unity's part. It builds what the Splash and Lobby scenes hold, runs the frame loop and turns
// typed lines into touches, key presses and button presses (see README.md, "Playing").
using System;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new GameHost(Console.Out);
            host.Boot();
            host.PrintScreen();

            string line;
            while (!host.Quit && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                    continue;
                Console.WriteLine("> " + line.Trim());
                host.Execute(line);
            }
            return 0;
        }
    }
}
