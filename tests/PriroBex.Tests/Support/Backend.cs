/*
 * Starts the backend stub as a child dotnet process on a loopback port the system picks, reads its
 * standard output until the listening address appears, keeps that address for sessions, and kills
 * the process tree on Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace PriroBex.Tests
{
    /// <summary>The backend stand-in, started as its own process on a free loopback port.</summary>
    public sealed class Backend : IDisposable
    {
        public static readonly string Root = FindRoot();

        readonly Process _Process;

        public string Address { get; }

        public Backend()
        {
            // Port 0 lets the system choose a free port, so the real one is only learned from the
            // stub's output.
            _Process = Process.Start(new ProcessStartInfo("dotnet",
                Path.Combine(Root, "stubs/Backend/bin/Debug/net10.0/PriroBex.Stubs.Backend.dll") + " --urls http://127.0.0.1:0")
            { RedirectStandardOutput = true, RedirectStandardInput = true, WorkingDirectory = Path.Combine(Root, "stubs/Backend") });
            string line;
            while ((line = _Process.StandardOutput.ReadLine()) != null)
            {
                var match = Regex.Match(line, @"http://127\.0\.0\.1:\d+");
                if (match.Success)
                {
                    // If output ends without a match, Address stays null.
                    Address = match.Value;
                    break;
                }
            }
            // Draining further output keeps the child from blocking on a full pipe.
            _Process.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
        }

        static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            // Walks up from the test binaries' folder to the solution folder.
            while (!File.Exists(Path.Combine(dir, "PriroBex.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public void Dispose()
        {
            _Process.Kill(true);
        }
    }
}
