using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace NorneVia.Tests
{
    /// <summary>
    /// The app started as the README starts it: the phone stand-in's program with a temporary
    /// HOME and the API stand-in's address; commands are typed and the screen it prints is read.
    /// </summary>
    public sealed class PhoneHost : IDisposable
    {
        readonly Process _process;
        readonly string _home = Directory.CreateTempSubdirectory("nornevia-phone").FullName;

        public PhoneHost(ApiStandIn api, params (string Name, string Value)[] settings)
        {
            // The host is built beside the tests, in the same configuration.
            var configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)));
            var host = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "AndroidHost", "bin", configuration, "net10.0", "AndroidHost.dll"));
            var start = new ProcessStartInfo("dotnet", host)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = _home,
            };
            start.Environment["NORNEVIA_HOME"] = _home;
            start.Environment["NORNEVIA_API_URL"] = api.Url;
            foreach (var (name, value) in settings)
            {
                start.Environment[name] = value;
            }
            _process = Process.Start(start);
            Screen = ReadScreen();
        }

        /// <summary>
        /// The last screen printed.
        /// </summary>
        public string Screen { get; private set; }

        public string Type(string command)
        {
            _process.StandardInput.WriteLine(command);
            return Screen = ReadScreen();
        }

        /// <summary>
        /// Taps the first numbered thing on the screen whose line, or the unnumbered line under it,
        /// contains the text (ends with it, for a text ending in '$').
        /// </summary>
        public string Tap(string text)
        {
            if (text.EndsWith("$"))
            {
                return Type("tap " + System.Text.RegularExpressions.Regex.Match(Screen, @"\[(\d+)[^\n]*" + System.Text.RegularExpressions.Regex.Escape(text.TrimEnd('$')) + "\n").Groups[1].Value);
            }
            var lines = Screen.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                int end = line.IndexOf("] ");
                bool next = i + 1 < lines.Length && !lines[i + 1].TrimStart().StartsWith("[") && lines[i + 1].Contains(text);
                if (line.TrimStart().StartsWith("[") && end > 0 && (line.Contains(text) || next))
                {
                    return Type("tap " + line.Substring(line.IndexOf('[') + 1, end - line.IndexOf('[') - 1));
                }
            }
            throw new Xunit.Sdk.XunitException($"nothing to tap with '{text}' on:\n{Screen}");
        }

        string ReadScreen()
        {
            var text = new StringBuilder();
            var read = Task.Run(() =>
            {
                int c;
                while ((c = _process.StandardOutput.Read()) >= 0)
                {
                    text.Append((char)c);
                    if (text.Length >= 2 && text[text.Length - 2] == '>' && text[text.Length - 1] == ' ' && (text.Length == 2 || text[text.Length - 3] == '\n'))
                    {
                        return;
                    }
                }
            });
            Assert.True(read.Wait(TimeSpan.FromSeconds(90)), "the phone printed no screen:\n" + text);
            return text.ToString(0, Math.Max(0, text.Length - 2));
        }

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                _process.StandardInput.WriteLine("quit");
                if (!_process.WaitForExit(5000))
                {
                    _process.Kill();
                }
            }
            Directory.Delete(_home, true);
        }
    }
}
