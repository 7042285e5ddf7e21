// The stand-in device's console: `dotnet run --project stubs/Device [--data DIR] [--extra NAME=VALUE ...]`, one command
// a line on standard input (end of input or `quit` ends), the screen printed after each. While it waits for a line the
// UI thread runs on, as a phone's does (a timer's ticks posted to it run when they come). Each --extra goes on the
// launcher Intent, as the data of a tapped push notification does.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.OS;

namespace QuadaTra.Device
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var data = "device-data";
            var extras = new List<string>();
            for (var i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--data")
                {
                    data = args[i + 1];
                }
                else if (args[i] == "--extra")
                {
                    extras.Add(args[i + 1]);
                }
            }
            var device = new Device(data, extras.ToArray());
            Console.WriteLine(device.Screen());
            string line;
            while ((line = ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length > 0)
                {
                    Console.WriteLine("> " + line.Trim());
                    Console.WriteLine(device.Execute(line));
                }
            }
        }

        private static string ReadLine()
        {
            var read = Task.Run(Console.ReadLine);
            while (!read.IsCompleted)
            {
                Looper.MainLooper.RunFor(TimeSpan.FromMilliseconds(50));
            }
            return read.Result;
        }
    }
}
