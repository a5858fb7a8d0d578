// Stand-in for the NorneVia web API, which can't be had here: serves the JSON files of a data
// folder under the endpoint names of WelrorelApiSettings and records posted ad-click logs.
//   dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:5080 --data stubs/ApiServer/sample-data
using System.Text.Json.Nodes;

NorneVia.ApiServer.ApiServer.Create(args).Run();

namespace NorneVia.ApiServer
{
    public static class ApiServer
    {
        /// <summary>
        /// Builds the server from the command line (--urls, --data DIR).
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            var app = builder.Build();
            string data = app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "sample-data");

            // GET /api/{name}?customerId=N[&dateTimeModified=yyyy-MM-ddTHH:mm:ss]: the array in
            // {name}.json, only rows changed after dateTimeModified and, for rows that carry a
            // customer id, only those of customer N.
            app.MapGet("/api/{name}", (string name, int? customerId, DateTime? dateTimeModified) =>
            {
                string file = Path.Combine(data, name + ".json");
                if (!File.Exists(file))
                {
                    return Results.NotFound();
                }
                var rows = JsonNode.Parse(File.ReadAllText(file)).AsArray()
                    .Where(row => dateTimeModified == null || (DateTime)Field(row, "LastModifiedDT") > dateTimeModified)
                    .Where(row => customerId == null || Field(row, "CustomerId") == null || (int)Field(row, "CustomerId") == customerId)
                    .Select(row => row.DeepClone());
                return Results.Text(new JsonArray(rows.ToArray()).ToJsonString(), "application/json");
            });

            // POST /api/welrorelAdLog: appends the posted log to welrorelAdLog.log and prints it.
            app.MapPost("/api/welrorelAdLog", async (HttpRequest request) =>
            {
                string log = await new StreamReader(request.Body).ReadToEndAsync();
                File.AppendAllText(Path.Combine(data, "welrorelAdLog.log"), log + Environment.NewLine);
                Console.WriteLine("welrorelAdLog: " + log);
                return Results.Ok();
            });
            return app;
        }

        /// <summary>
        /// A row's property by name, whatever its case (CustomerId, CustomerID).
        /// </summary>
        static JsonNode Field(JsonNode row, string name)
        {
            return row.AsObject().FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }
    }
}
