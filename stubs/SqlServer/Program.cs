// Part of a stand-in for SQL Server (for tests and local runs, not the real product): the console program.
// Usage: dotnet run --project stubs/SqlServer -- [--port 14330] script.sql ...
// Loads the scripts in the given order into a fresh database and listens on 127.0.0.1 until stopped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 14330;
            var scripts = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
                else scripts.Add(args[i]);
            }

            var engine = new Engine();
            foreach (string path in scripts)
            {
                if (!File.Exists(path))
                {
                    Console.Error.WriteLine("skipped missing file " + path);
                    continue;
                }
                try
                {
                    engine.LoadScript(File.ReadAllText(path));
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(path + ": " + e.Message);
                    return 1;
                }
            }

            using (var server = new TdsServer(engine.OpenSession, port))
            using (var stop = new ManualResetEventSlim())
            {
                Action<PosixSignalContext> handler = context => { context.Cancel = true; stop.Set(); };
                using (PosixSignalRegistration.Create(PosixSignal.SIGINT, handler))
                using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, handler))
                {
                    server.Start();
                    Console.WriteLine("listening on 127.0.0.1:" + server.Port);
                    stop.Wait();
                }
            }
            return 0;
        }
    }
}
