// The stand-in Android phone (stubs/Device), for running the app on Linux: reads commands from
// standard input and prints each screen, followed by a line "----".
using System;

namespace Selvenor.Smartscan.Device
{
    public static class Program
    {
        public static int Main()
        {
            var data = System.Environment.GetEnvironmentVariable("SMARTSCAN_DATA");
            using (var phone = new Phone(string.IsNullOrEmpty(data) ? "device-data" : data))
            {
                Show(phone.Start());
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
                    {
                        break;
                    }

                    Show(phone.Run(line));
                }
            }

            return 0;
        }

        static void Show(string screen)
        {
            Console.WriteLine(screen);
            Console.WriteLine("----");
            Console.Out.Flush();
        }
    }
}
