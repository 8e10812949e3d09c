// The phone: dotnet run --project stubs/Device [data folder]; then one command a line (see README).
using System;
using System.IO;

var dataFolder = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".obralio-phone");
Phone.Start(typeof(ObraLio.Droid.MainActivity).Assembly, dataFolder);
Phone.Settle();
Console.WriteLine("phone started (app data in " + dataFolder + "); commands: screen, tap, type, back, home, open, gps, country, wait, quit");
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
{
	var output = Phone.Command(line);
	Console.Write(output.Length == 0 || output.EndsWith("\n") ? output : output + "\n");
}
Phone.Quit();
