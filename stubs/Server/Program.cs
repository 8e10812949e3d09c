// Starts the replacement of the company's server: dotnet run --project stubs/Server [port] [data.json]
using System;
using System.IO;
using System.Threading;

var server = new CompanyServer(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data.json"));
server.Start(args.Length > 0 ? int.Parse(args[0]) : 5080);
Console.WriteLine("company server on " + server.Url);
Thread.Sleep(Timeout.Infinite);
