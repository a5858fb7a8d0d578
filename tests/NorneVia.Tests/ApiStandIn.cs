using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorneVia.Tests
{
    /// <summary>
    /// The API stand-in on loopback, serving a temporary copy of the sample data (or an empty
    /// folder); the data folder can be changed by a test.
    /// </summary>
    public sealed class ApiStandIn : IDisposable
    {
        readonly WebApplication _app;
        public string DataFolder { get; }
        public string Url { get; }

        public ApiStandIn(bool withSampleData = true)
        {
            DataFolder = Directory.CreateTempSubdirectory("nornevia-api").FullName;
            if (withSampleData)
            {
                CopySampleData();
            }
            _app = ApiServer.ApiServer.Create(new[] { "--urls", "http://127.0.0.1:0", "--data", DataFolder });
            _app.StartAsync().GetAwaiter().GetResult();
            Url = _app.Urls.First() + "/";
        }

        public static string SampleData => Path.Combine(AppContext.BaseDirectory, "sample-data");

        /// <summary>
        /// Serves the sample data from now on.
        /// </summary>
        public void CopySampleData()
        {
            foreach (var file in Directory.GetFiles(SampleData))
            {
                File.Copy(file, Path.Combine(DataFolder, Path.GetFileName(file)));
            }
        }

        public string Read(string file) => File.Exists(Path.Combine(DataFolder, file)) ? File.ReadAllText(Path.Combine(DataFolder, file)) : "";

        /// <summary>
        /// The file once it holds the text, or as it is after five seconds.
        /// </summary>
        public string ReadWhen(string file, string text)
        {
            for (int i = 0; i < 100 && !Read(file).Contains(text); i++)
            {
                System.Threading.Thread.Sleep(50);
            }
            return Read(file);
        }

        public void Write(string file, string text) => File.WriteAllText(Path.Combine(DataFolder, file), text);

        /// <summary>
        /// Changes the rows served under an endpoint name.
        /// </summary>
        public void Edit(string name, Action<JsonArray> edit)
        {
            var rows = JsonNode.Parse(Read(name + ".json")).AsArray();
            edit(rows);
            Write(name + ".json", rows.ToJsonString());
        }

        public static JsonObject Row(JsonArray rows, string key, int id) => rows.Select(r => r.AsObject()).First(r => (int)r[key] == id);

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(DataFolder, true);
        }
    }
}
