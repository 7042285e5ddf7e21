// Stand-in for the QuadaTra REST backend: start-up, JSON conventions, the response envelope and the request id.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using IxvoMex.Model;

namespace QuadaTra.Server
{
    public static class QuadaTraServer
    {
        public static readonly JsonSerializerOptions Json = Configure(new JsonSerializerOptions());

        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
            {
                builder.WebHost.UseUrls("http://localhost:5080");
            }
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => Configure(o.SerializerOptions));
            builder.Services.AddSingleton(Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            var app = builder.Build();
            var gate = new SemaphoreSlim(1);
            app.Use(async (context, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    await next();
                }
                catch (Exception ex) when (!context.Response.HasStarted)
                {
                    Console.WriteLine(ex);
                    bool unreadable = ex is JsonException;
                    context.Response.StatusCode = unreadable ? 400 : 500;
                    await context.Response.WriteAsJsonAsync(new
                    {
                        S = "Fail",
                        ErrorMessage = unreadable ? "We could not read your request. Please try again." : "Something went wrong on our side. Please try again.",
                        ErrorCode = 0
                    }, Json);
                }
                finally
                {
                    gate.Release();
                }
            });
            Store.Map(app);
            return app;
        }

        // A started server on a free port of localhost; StoreOf(app) gives its data.
        public static async Task<WebApplication> Start()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var app = Create(new[] { "--urls", url });
            await app.StartAsync();
            return app;
        }

        public static Store StoreOf(WebApplication app) => app.Services.GetRequiredService<Store>();

        public static T Copy<T>(T value) => JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, Json), Json);

        static JsonSerializerOptions Configure(JsonSerializerOptions o)
        {
            o.PropertyNamingPolicy = null;
            o.PropertyNameCaseInsensitive = true;
            o.Converters.Add(new LocalTimeConverter());
            o.TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { EmptyCollections } };
            return o;
        }

        // Lists and dictionaries are written as [] / {} rather than null: the app counts them. An item's Variants stay
        // null when it has none: the app counts a cart line as ordered items only then.
        static void EmptyCollections(JsonTypeInfo info)
        {
            foreach (var property in info.Properties)
            {
                var type = property.PropertyType;
                var get = property.Get;
                if (get != null && property.Name != nameof(MenuItemWithVariant.Variants) && type.IsGenericType
                    && (type.GetGenericTypeDefinition() == typeof(List<>) || type.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
                {
                    property.Get = o => get(o) ?? Activator.CreateInstance(type);
                }
            }
        }

        class LocalTimeConverter : JsonConverter<DateTime>
        {
            public override DateTime Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options) => reader.GetDateTime();

            public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options) =>
                writer.WriteStringValue((value.Kind == DateTimeKind.Utc ? value.ToLocalTime() : value).ToString("yyyy-MM-ddTHH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture));
        }
    }

    public static class Program
    {
        public static void Main(string[] args) => QuadaTraServer.Create(args).Run();
    }
}
