using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace PriroBex.Tests
{
    /// <summary>
    /// The program as a user has it: the Android host stand-in started against the backend, with a data folder of
    /// its own, driven by commands on its standard input; each command gives back the screen printed after it.
    /// </summary>
    public sealed class HostSession : IDisposable
    {
        readonly Process _Process;
        readonly StringBuilder _Output = new StringBuilder();

        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "prirobex-test-" + Guid.NewGuid().ToString("N"));

        public string Screen { get; private set; }

        public HostSession(Backend backend, string dataFolder = null)
        {
            DataFolder = dataFolder ?? DataFolder;
            var start = new ProcessStartInfo("dotnet", Path.Combine(Backend.Root, "stubs/AndroidHost/bin/Debug/net10.0/PriroBex.AndroidHost.dll"))
            { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Backend.Root };
            start.Environment["PRIROBEX_SERVER"] = backend.Address;
            start.Environment["PRIROBEX_DATA"] = DataFolder;
            _Process = Process.Start(start);
            _Process.OutputDataReceived += (s, e) => { lock (_Output) _Output.Append(e.Data).Append('\n'); };
            _Process.ErrorDataReceived += (s, e) => { };
            _Process.BeginOutputReadLine();
            _Process.BeginErrorReadLine();
            Screen = WaitForScreen(0);
        }

        /// <summary>Sends a command and returns the screen the host prints once the app has settled.</summary>
        public string Do(string command)
        {
            int from;
            lock (_Output) from = _Output.Length;
            _Process.StandardInput.WriteLine(command);
            return Screen = WaitForScreen(from);
        }

        /// <summary>Taps the usable element whose text holds the given words.</summary>
        public string Tap(string text)
        {
            return Do("tap " + Number(text));
        }

        /// <summary>The number the screen gives the usable element whose text holds the given words.</summary>
        public int Number(string text)
        {
            var blocks = Regex.Matches(Screen, @"\[(\d+)\]((?!\s+\[\d+\])[^\n])*(\n {4,}[^\n]*)*");
            var block = blocks.LastOrDefault(m => m.Value.Contains(text))
                ?? throw new InvalidOperationException("nothing usable says '" + text + "' on\n" + Screen);
            return int.Parse(block.Groups[1].Value);
        }

        string WaitForScreen(int from)
        {
            var deadline = DateTime.UtcNow.AddSeconds(90);
            while (DateTime.UtcNow < deadline)
            {
                Thread.Sleep(300);
                lock (_Output)
                {
                    var text = _Output.ToString(from, _Output.Length - from);
                    var header = text.IndexOf(new string('=', 72));
                    // The screen, after what the phone showed outside the app (browser, mail) meanwhile.
                    if (header >= 0 && _LastLength == _Output.Length)
                        return text;
                    _LastLength = _Output.Length;
                }
            }
            throw new TimeoutException("no screen came");
        }

        int _LastLength = -1;

        public void Dispose()
        {
            if (!_Process.HasExited)
                _Process.Kill(true);
            Directory.Delete(DataFolder, true);
        }
    }
}
