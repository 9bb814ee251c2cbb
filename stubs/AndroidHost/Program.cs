// Stand-in for the Android device's screen and touch: starts the app as Android does, prints the screen,
// and takes the user's actions as text lines on standard input (commands: see HostDevice.Usage).
using System;

namespace AndroidHost
{
    static class Program
    {
        static void Main()
        {
            var device = HostDevice.Start();
            Console.WriteLine(device.Screen());

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                // Typed lines show on the terminal anyway; lines read from a file are echoed.
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + line);
                }

                Console.WriteLine(device.Run(line));
            }
        }
    }
}
