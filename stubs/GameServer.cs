// Stand-in for the game's server: login, sessions, game tokens, the jackpot pool and bundle downloads, answered from GameServer.json.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class GameServer
{
    static readonly JsonNode data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameServer.json")));
    static readonly ConcurrentDictionary<string, JsonNode> sessions = new ConcurrentDictionary<string, JsonNode>();
    static readonly ConcurrentDictionary<string, bool> tokens = new ConcurrentDictionary<string, bool>();
    static long pool = (long)data["jackpot"];

    public static string Start(string url)
    {
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        WebApplication app = builder.Build();

        app.MapPost("/login", async (HttpRequest request) =>
        {
            IFormCollection form = await request.ReadFormAsync();
            JsonNode player = data["players"].AsArray().FirstOrDefault(p => (string)p["user"] == form["user"] && (string)p["pass"] == form["pass"]);
            if (player == null)
                return Refuse("Wrong user name or password");
            string session = Guid.NewGuid().ToString("N");
            sessions[session] = player;
            return Results.Json(new { name = (string)player["name"], credit = (double)player["credit"], playerId = (string)player["playerId"], session, games = data["games"], versions = data["versions"] });
        });

        app.MapPost("/session", async (HttpRequest request) =>
            Known(await request.ReadFormAsync()) ? Results.Json(new { token = NewToken() }) : Refuse("Unknown session"));

        app.MapPost("/token", async (HttpRequest request) =>
        {
            IFormCollection form = await request.ReadFormAsync();
            if (!Known(form))
                return Refuse("Unknown session");
            string token = NewToken();
            Interlocked.Add(ref pool, (long)data["contribution"]);
            if (int.Parse(form["gameId"]) >= 253)
                token = $"{data["launchUrl"]}?game={form["gameId"]}&code={form["gameCode"]}&token={token}";
            return Results.Json(new { token });
        });

        app.MapGet("/jackpot", (string token) =>
            tokens.ContainsKey(token ?? "") ? Results.Json(new { amount = Interlocked.Read(ref pool) }) : Refuse("Unknown token"));

        app.MapGet("/bundles/{name}", async (string name, HttpResponse response) =>
        {
            if (data["versions"][name] == null)
            {
                response.StatusCode = 404;
                return;
            }
            var chunk = new byte[4096];
            response.ContentLength = 16 * chunk.Length;
            for (int i = 0; i < 16; i++)
            {
                await response.Body.WriteAsync(chunk);
                await response.Body.FlushAsync();
                await Task.Delay(50);
            }
        });

        app.Start();
        return app.Urls.First() + "/";
    }

    static bool Known(IFormCollection form) => sessions.ContainsKey(form["session"].ToString());

    static string NewToken()
    {
        string token = Guid.NewGuid().ToString("N");
        tokens[token] = true;
        return token;
    }

    static IResult Refuse(string error) => Results.Json(new { error }, statusCode: 401);
}
