// The stand-in device's console: `dotnet run --project stubs/Device [--data DIR]`, one command a line on standard
// input (end of input or `quit` ends), the screen printed after each.
using System;

namespace QuadaTra.Device
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var data = "device-data";
            for (var i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--data")
                {
                    data = args[i + 1];
                }
            }
            var device = new Device(data);
            Console.WriteLine(device.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length > 0)
                {
                    Console.WriteLine("> " + line.Trim());
                    Console.WriteLine(device.Execute(line));
                }
            }
        }
    }
}
