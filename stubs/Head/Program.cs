// Stand-in for the phone's platform head: starts the real App and lets a person use it as text,
// one command a line (type TARGET = TEXT, tap TARGET, pick TARGET, toggle TARGET, back, quit).
using System;
using System.IO;

namespace App.Escola.Head
{
    static class Program
    {
        static int Main(string[] args)
        {
            var data = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("APPESCOLA_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".appescola");
            var phone = Phone.Start(data);
            while (!phone.Quitting)
            {
                phone.Settle();
                var alert = phone.Alert;
                Console.WriteLine(alert != null ? $"!! {alert}" : phone.Screen());
                Console.Write("> ");
                var line = Console.ReadLine();
                if (line == null) break;
                Console.WriteLine(line);
                try
                {
                    if (alert != null) phone.Answer(line);
                    else if (line.Trim().Length > 0) phone.Run(line);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"?? {ex.Message}");
                }
            }
            return 0;
        }
    }
}
