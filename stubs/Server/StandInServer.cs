// Stands in for the company's back-end server: an ASP.NET Core minimal API on 127.0.0.1 keeping its state in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace FenleNor.Server
{
    /// <summary>
    /// The company's server as the app sees it. Each <see cref="Start"/> builds a fresh state from seed.json.
    /// </summary>
    public sealed class StandInServer
    {
        readonly WebApplication app;
        readonly List<string> lines = new();
        internal readonly Store S;
        internal readonly JsonSerializerOptions Json;

        /// <summary>"http://127.0.0.1:PORT/".</summary>
        public string BaseUrl { get; private set; }

        /// <summary>Every line the server has logged (requests, SMS codes, e-mails, payments).</summary>
        public IReadOnlyList<string> Log
        {
            get { lock (lines) { return lines.ToArray(); } }
        }

        /// <summary>The reference of the payment most recently initiated.</summary>
        public string LastPaymentRef { get; internal set; }

        StandInServer(int port)
        {
            Json = new JsonSerializerOptions(JsonSerializerDefaults.Web)
            {
                IncludeFields = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull, ReadCommentHandling = JsonCommentHandling.Skip,
                AllowTrailingCommas = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            };
            Json.Converters.Add(new JsonStringEnumConverter());
            Json.Converters.Add(new LinkConverter(this));
            S = new Store(JsonSerializer.Deserialize<Seed>(File.ReadAllText(SeedPath()), Json));

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                ApplicationName = typeof(StandInServer).Assembly.GetName().Name, ContentRootPath = AppContext.BaseDirectory,
            });
            builder.Logging.ClearProviders();
            builder.Services.AddSingleton<IHostLifetime, QuietLifetime>();
            builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
            app = builder.Build();
            app.Use(async (http, next) =>
            {
                await next();
                Write($"{http.Request.Method} {http.Request.Path}{http.Request.QueryString} -> {http.Response.StatusCode}");
            });

            AccountRoutes.Map(this);
            NetworkRoutes.Map(this);
            ShopRoutes.Map(this);
            BookingRoutes.Map(this);
            PersonalRoutes.Map(this);
            GoogleRoutes.Map(this);

            app.StartAsync().GetAwaiter().GetResult();
            BaseUrl = app.Urls.First().Replace("localhost", "127.0.0.1").TrimEnd('/') + "/";
            Write($"Stand-in server listening on {BaseUrl}");
        }

        /// <summary>Starts a server with its own fresh state; port 0 picks a free port.</summary>
        public static StandInServer Start(int port = 0) => new StandInServer(port);

        /// <summary>Lets the hosted payment page answer "paid" for this payment.</summary>
        public void MarkPaid(string paymentRef)
        {
            lock (S.Gate)
            {
                if (!S.Payments.TryGetValue(paymentRef ?? "", out var p))
                {
                    throw new ArgumentException($"No payment {paymentRef}");
                }
                p.Paid = true;
            }
            Write($"Payment {paymentRef} marked paid");
        }

        public void Stop()
        {
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        internal void Write(string line)
        {
            lock (lines)
            {
                lines.Add(line);
            }
            Console.WriteLine(line);
        }

        static string SeedPath()
        {
            var here = Path.Combine(AppContext.BaseDirectory, "seed.json");
            if (File.Exists(here))
            {
                return here;
            }
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var candidate = Path.Combine(dir.FullName, "stubs", "Server", "seed.json");
                    if (File.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }
            throw new FileNotFoundException("seed.json not found");
        }

        /// <summary>Maps one route: reads the JSON body, resolves the Bearer user, runs under the state lock and writes JSON.</summary>
        internal void Map(string verb, string pattern, bool auth, Func<Ctx, object> handler)
        {
            app.MapMethods(pattern, new[] { verb }, async (HttpContext http) =>
            {
                var body = default(JsonElement);
                var text = await new StreamReader(http.Request.Body).ReadToEndAsync();
                if (!string.IsNullOrWhiteSpace(text))
                {
                    try
                    {
                        body = JsonDocument.Parse(text).RootElement.Clone();
                    }
                    catch (JsonException)
                    {
                        return Results.Json(new { message = "The body is not JSON", errors = new[] { "The body is not JSON" } }, Json, statusCode: 400);
                    }
                }
                var ctx = new Ctx { Http = http, Body = body, Server = this, S = S };
                try
                {
                    object result;
                    lock (S.Gate)
                    {
                        ctx.User = UserOf(http);
                        if (auth && ctx.User == null)
                        {
                            throw new ApiError(401, "You need to sign in again");
                        }
                        result = handler(ctx);
                    }
                    return result switch
                    {
                        IResult r => r,
                        null => Results.NoContent(),
                        _ => Results.Json(result, Json),
                    };
                }
                catch (ApiError e)
                {
                    return Results.Json(new { message = e.Message, errors = new[] { e.Message } }, Json, statusCode: e.Status);
                }
            });
        }

        UserRec UserOf(HttpContext http)
        {
            var header = http.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            var token = header.Substring(7).Trim();
            return S.Access.TryGetValue(token, out var t) && t.Expires > DateTime.UtcNow && S.Users.TryGetValue(t.UserId, out var u) ? u : null;
        }

        /// <summary>Leaves process signals to the caller: the server stops only through <see cref="Stop"/>.</summary>
        sealed class QuietLifetime : IHostLifetime
        {
            public Task WaitForStartAsync(System.Threading.CancellationToken cancellationToken) => Task.CompletedTask;
            public Task StopAsync(System.Threading.CancellationToken cancellationToken) => Task.CompletedTask;
        }

        /// <summary>Writes seed links written as "~/path" against this server's address.</summary>
        sealed class LinkConverter : JsonConverter<string>
        {
            readonly StandInServer server;
            public LinkConverter(StandInServer server) { this.server = server; }
            public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
                reader.TokenType == JsonTokenType.String ? reader.GetString() : reader.TokenType == JsonTokenType.Null ? null : JsonDocument.ParseValue(ref reader).RootElement.ToString();
            public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options) =>
                writer.WriteStringValue(value != null && value.StartsWith("~/") ? server.BaseUrl + value.Substring(2) : value);
        }
    }

    /// <summary>An error answered as {"message":..,"errors":[..]} with the given status.</summary>
    public sealed class ApiError : Exception
    {
        public readonly int Status;
        public ApiError(int status, string message) : base(message) { Status = status; }
    }

    /// <summary>One request: route values, query, JSON body (names matched ignoring case) and the signed-in user.</summary>
    public sealed class Ctx
    {
        public HttpContext Http;
        public JsonElement Body;
        public UserRec User;
        public StandInServer Server;
        public Store S;

        public string Base => $"{Http.Request.Scheme}://{Http.Request.Host}/";
        public void Log(string line) => Server.Write(line);

        public string Route(string name) => Uri.UnescapeDataString(Http.Request.RouteValues[name]?.ToString() ?? "");
        public int RouteInt(string name) => int.TryParse(Route(name), out var i) ? i : throw new ApiError(404, "Not found");
        public string Query(string name) => Http.Request.Query[name].FirstOrDefault();
        public string[] QueryList(string name) => Http.Request.Query[name].Where(v => !string.IsNullOrWhiteSpace(v)).SelectMany(v => v.Split(',')).ToArray();
        public int QueryInt(string name, int fallback) => int.TryParse(Query(name), out var i) ? i : fallback;
        public bool QueryBool(string name) => bool.TryParse(Query(name), out var b) && b;
        public DateTime? QueryDate(string name) => DateTime.TryParse(Query(name), CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var d) ? d.ToLocalTime() : null;

        public JsonElement? BodyValue(string name)
        {
            if (Body.ValueKind == JsonValueKind.Object)
            {
                foreach (var p in Body.EnumerateObject())
                {
                    if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return p.Value;
                    }
                }
            }
            return null;
        }

        public string BodyString(string name)
        {
            var v = BodyValue(name);
            return v == null || v.Value.ValueKind == JsonValueKind.Null ? null : v.Value.ValueKind == JsonValueKind.String ? v.Value.GetString() : v.Value.ToString();
        }

        public int BodyInt(string name) => int.TryParse(BodyString(name), out var i) ? i : 0;
        public T Bind<T>() => Body.ValueKind == JsonValueKind.Undefined ? default : Body.Deserialize<T>(Server.Json);
    }
}
