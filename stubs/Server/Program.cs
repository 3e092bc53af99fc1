// Stands in for the company's back-end server when run on its own: `dotnet run --project stubs/Server [port]` (default 5080).
using System;
using System.Runtime.InteropServices;
using System.Threading;
using FenleNor.Server;

var server = StandInServer.Start(args.Length > 0 && int.TryParse(args[0], out var port) ? port : 5080);
Console.WriteLine($"Stand-in server running at {server.BaseUrl}; press Ctrl+C to stop.");
var stopped = new ManualResetEventSlim();
Action<PosixSignalContext> stop = context =>
{
    context.Cancel = true;
    stopped.Set();
};
using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, stop);
using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, stop);
stopped.Wait();
server.Stop();
