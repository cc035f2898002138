// Stand-in for the game's backend server: an ASP.NET Core minimal API over an in-memory store, bound to loopback.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;

namespace GameBackend
{
    public static partial class GameServer
    {
        /// <summary>The server's data; handlers run under lock(Store).</summary>
        public static Store Store { get; set; } = new Store();
        public static string Url { get; private set; }
        static WebApplication app;
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };

        public static void Main(string[] args)
        {
            var urls = args.Contains("--urls") ? args : args.Concat(new[] { "--urls", "http://127.0.0.1:5080" }).ToArray();
            Build(urls).Run();
        }

        /// <summary>Starts the server in-process on 127.0.0.1 (port 0: a free port) with a fresh store; returns its base URL.</summary>
        public static string Start(int port = 0)
        {
            if (app != null) return Url;
            Store = new Store();
            app = Build(new[] { "--urls", $"http://127.0.0.1:{port}" });
            app.StartAsync().GetAwaiter().GetResult();
            return Url = app.Urls.First();
        }

        public static void Stop()
        {
            if (app == null) return;
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
            app = null;
            Url = null;
        }

        static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateSlimBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var a = builder.Build();
            MapAccounts(a);
            MapPlayers(a);
            MapProfile(a);
            MapShop(a);
            MapCars(a);
            MapCampaign(a);
            MapTimeAttack(a);
            MapLobbies(a);
            a.MapFallback((HttpContext c) => Say(404, "No route for " + c.Request.Method + " " + c.Request.Path));
            return a;
        }

        // The routes of each part of the game, in a file of their own.
        static partial void MapProfile(WebApplication a);
        static partial void MapShop(WebApplication a);
        static partial void MapCars(WebApplication a);
        static partial void MapCampaign(WebApplication a);
        static partial void MapTimeAttack(WebApplication a);
        static partial void MapLobbies(WebApplication a);

        /// <summary>Maps a route whose handler runs under the store's lock; with auth, a valid bearer token is required.</summary>
        internal static void Map(WebApplication a, string method, string path, bool auth, Func<Call, IResult> handler)
        {
            a.MapMethods(path, new[] { method }, async (HttpContext c) =>
            {
                var call = new Call { Http = c, Form = await Form(c.Request) };
                lock (Store)
                {
                    string header = c.Request.Headers.Authorization.ToString();
                    call.Token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
                    call.Player = Store.ByToken(call.Token);
                    if (auth && call.Player == null) return Say(401, "Unauthorized: missing or invalid token");
                    return handler(call);
                }
            });
        }

        static async Task<Dictionary<string, string>> Form(HttpRequest r)
        {
            var form = new Dictionary<string, string>();
            if (r.HasFormContentType)
            {
                foreach (var field in await r.ReadFormAsync()) form[field.Key] = field.Value.ToString();
            }
            else if (r.ContentType?.Contains("json") == true)
            {
                using var doc = await JsonDocument.ParseAsync(r.Body);
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    form[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
                }
            }
            return form;
        }

        internal static IResult Json(int code, object body) => Results.Json(body, json, statusCode: code);

        /// <summary>A reply in the game's ServerResponse shape.</summary>
        internal static IResult Say(int code, string message) => Json(code, new { status = code, success = code < 400, message });
    }

    /// <summary>One request: its route values, form or JSON body fields and query, and the caller found by its token.</summary>
    public class Call
    {
        public HttpContext Http;
        public Dictionary<string, string> Form;
        public string Token;
        public Player Player;
        public string this[string key] => Http.GetRouteValue(key)?.ToString() ?? Form.GetValueOrDefault(key) ?? Http.Request.Query[key].FirstOrDefault() ?? "";
    }
}
