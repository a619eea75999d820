// Stand-in for the outside servers the app talks to: Firebase realtime database (JSON tree over REST + SSE streaming),
// Firebase Storage, FCM push (recorded by topic and delivered to the phones that follow it, plus topic subscriptions), SMS sign-in, and the app's web API
// (FindPerson over stored profiles, feedback, barcode, and a plain stand-in translation: a tiny phrase table
// between tr/en/de, anything else comes back as "[from->to] text"; text to speech answers "LANG: text" as the audio bytes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SkiaSharp;
using ZXing;
using ZXing.Common;

namespace HappyMessenger.Server
{
    public static class StandInServer
    {
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://127.0.0.1:5000");
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => { o.SerializerOptions.PropertyNamingPolicy = null; o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping; });
            var app = builder.Build();
            var gate = new object();
            JsonNode root = null;
            var listeners = new List<(string[] Path, Channel<string> Channel)>();
            var files = new Dictionary<string, (byte[] Data, string Type, string Token)>();
            var pushes = new Dictionary<string, JsonArray>();
            var topics = new Dictionary<string, SortedSet<string>>();
            var inboxes = new Dictionary<string, Channel<string>>();
            var codes = new Dictionary<string, string>();
            var feedback = new JsonArray();
            long pushCount = 0;
            var relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            var options = new JsonNodeOptions { PropertyNameCaseInsensitive = true };
            async Task<JsonNode> Body(HttpRequest r) => JsonNode.Parse(await new StreamReader(r.Body).ReadToEndAsync(), options);
            string Field(JsonNode n, string name) => n?[name]?.ToString() ?? "";

            // Realtime database
            string[] Segments(string path) => ((path ??= "").EndsWith(".json") ? path[..^5] : path).Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            // At steps only through objects, so a path into a stored JSON array finds nothing;
            // Firebase stores arrays as children keyed 0, 1, 2 that such a path reaches.
            JsonNode At(string[] segs) { var n = root; foreach (var s in segs) n = (n as JsonObject)?[s]; return n; }
            string Json(JsonNode n) => n?.ToJsonString(relaxed) ?? "null";
            // Values are stored as sent, so an empty object or null members inside it stay in the
            // tree, while Firebase stores neither.
            JsonNode Set(JsonNode node, string[] segs, int i, JsonNode value)
            {
                if (i == segs.Length) return value;
                var o = node as JsonObject ?? new JsonObject();
                var old = o[segs[i]];
                var v = Set(old, segs, i + 1, value);
                if (v == null) o.Remove(segs[i]); else if (!ReferenceEquals(v, old)) o[segs[i]] = v;
                return o.Count == 0 ? null : o;
            }
            void Changed(string[] at, string evt, string data)
            {
                foreach (var (path, channel) in listeners)
                {
                    if (at.Length >= path.Length && path.SequenceEqual(at.Take(path.Length)))
                        channel.Writer.TryWrite($"event: {evt}\ndata: {{\"path\":\"/{string.Join("/", at.Skip(path.Length))}\",\"data\":{data}}}\n\n");
                    else if (path.Take(at.Length).SequenceEqual(at))
                        channel.Writer.TryWrite($"event: put\ndata: {{\"path\":\"/\",\"data\":{Json(At(path))}}}\n\n");
                }
            }
            IResult Write(string[] segs, string evt, JsonNode value)
            {
                var text = Json(value);
                lock (gate)
                {
                    root = Set(root, segs, 0, value);
                    Changed(segs, evt, text);
                }
                return Results.Content(text, "application/json");
            }
            // Query parameters such as orderBy or limitToFirst are not read, so a GET answers with
            // the whole node, and no auth parameter or security rule is checked.
            app.MapGet("/db/{**path}", async (HttpContext ctx, string path) =>
            {
                var segs = Segments(path);
                if (!ctx.Request.Headers.Accept.ToString().Contains("text/event-stream"))
                    lock (gate) return Results.Content(Json(At(segs)), "application/json");
                var channel = Channel.CreateUnbounded<string>();
                var listener = (segs, channel);
                lock (gate)
                {
                    channel.Writer.TryWrite($"event: put\ndata: {{\"path\":\"/\",\"data\":{Json(At(segs))}}}\n\n");
                    listeners.Add(listener);
                }
                ctx.Response.ContentType = "text/event-stream";
                ctx.Response.Headers.CacheControl = "no-cache";
                var ct = ctx.RequestAborted;
                try
                {
                    while (true)
                    {
                        using var wait = CancellationTokenSource.CreateLinkedTokenSource(ct);
                        wait.CancelAfter(TimeSpan.FromSeconds(30));
                        string message;
                        try { message = await channel.Reader.ReadAsync(wait.Token); }
                        catch (OperationCanceledException) when (!ct.IsCancellationRequested) { message = "event: keep-alive\ndata: null\n\n"; }
                        await ctx.Response.WriteAsync(message, ct);
                        await ctx.Response.Body.FlushAsync(ct);
                    }
                }
                catch (OperationCanceledException) { }
                finally { lock (gate) listeners.Remove(listener); }
                return Results.Empty;
            });
            // Only PUT and DELETE write here; the Firebase REST API also takes PATCH for partial
            // updates and POST for child keys it generates.
            app.MapPut("/db/{**path}", async (HttpRequest r, string path) => Write(Segments(path), "put", await Body(r)));
            app.MapDelete("/db/{**path}", (string path) => Write(Segments(path), "put", null));

            // Storage
            object Metadata(string name, string bucket) => new { name, bucket, contentType = files[name].Type, size = files[name].Data.Length.ToString(), downloadTokens = files[name].Token };
            // Files are kept by name alone, so the bucket does not separate them, and the reply
            // carries fewer metadata fields than Firebase Storage returns.
            app.MapPost("/v0/b/{bucket}/o", async (HttpRequest r, string bucket, string name) =>
            {
                var body = new MemoryStream();
                await r.Body.CopyToAsync(body);
                lock (gate)
                {
                    files[name] = (body.ToArray(), r.ContentType ?? "application/octet-stream", Guid.NewGuid().ToString());
                    return Results.Json(Metadata(name, bucket));
                }
            });
            // The download token is not checked, so alt=media gives the bytes for any stored name,
            // where Firebase Storage requires the token unless its rules allow access.
            app.MapGet("/v0/b/{bucket}/o/{**name}", (string bucket, string name, string alt) =>
            {
                name = Uri.UnescapeDataString(name);
                lock (gate)
                    return !files.TryGetValue(name, out var f) ? Results.NotFound() : alt == "media" ? Results.Bytes(f.Data, f.Type) : Results.Json(Metadata(name, bucket));
            });

            // Push (FCM legacy HTTP) and topic subscriptions
            app.MapPost("/fcm/send", async (HttpRequest r) =>
            {
                // Every send answers with a message_id and no server key is checked; legacy FCM
                // answers a send to a device token with multicast_id and results instead.
                var message = await Body(r);
                var to = Field(message, "to");
                to = to.StartsWith("/topics/") ? to[8..] : to;
                lock (gate)
                {
                    if (!pushes.ContainsKey(to)) pushes[to] = new JsonArray();
                    pushes[to].Add(message);
                    // Only phones subscribed to the topic get the message, so a send to a device
                    // token is recorded but reaches no inbox, unlike FCM.
                    foreach (var token in topics.Where(t => t.Value.Contains(to)).Select(t => t.Key)) Inbox(token).Writer.TryWrite(Json(message));
                    return Results.Json(new { message_id = ++pushCount });
                }
            });
            // Each phone's pushes, one JSON a line, as long as it stays connected (kept for it while it is not).
            Channel<string> Inbox(string token) => inboxes.TryGetValue(token, out var c) ? c : inboxes[token] = Channel.CreateUnbounded<string>();
            app.MapGet("/fcm/device/{token}", async (HttpContext ctx, string token) =>
            {
                Channel<string> inbox;
                lock (gate) inbox = Inbox(token);
                await ctx.Response.StartAsync();
                try
                {
                    await foreach (var push in inbox.Reader.ReadAllAsync(ctx.RequestAborted))
                    {
                        await ctx.Response.WriteAsync(push + "\n");
                        await ctx.Response.Body.FlushAsync();
                    }
                }
                catch (OperationCanceledException) { }
            });
            app.MapGet("/fcm/topics/{topic}", (string topic) => { lock (gate) return Results.Content(Json(pushes.GetValueOrDefault(topic) ?? new JsonArray()), "application/json"); });
            app.MapPost("/iid/v1/{token}/rel/topics/{topic}", (string token, string topic) =>
            {
                lock (gate) { if (!topics.ContainsKey(token)) topics[token] = new SortedSet<string>(); topics[token].Add(topic); }
                return Results.Json(new { });
            });
            app.MapDelete("/iid/v1/{token}/rel/topics/{topic}", (string token, string topic) => { lock (gate) topics.GetValueOrDefault(token)?.Remove(topic); return Results.Json(new { }); });
            app.MapGet("/iid/info/{token}", (string token) =>
            {
                lock (gate) return Results.Json(new { rel = new { topics = (topics.GetValueOrDefault(token) ?? new SortedSet<string>()).ToDictionary(t => t, t => new { }) } });
            });

            // SMS sign-in
            app.MapPost("/sms/send", async (HttpRequest r) =>
            {
                var phone = Field(await Body(r), "PhoneNumber");
                var code = Random.Shared.Next(0, 1000000).ToString("D6");
                lock (gate) codes[phone] = code;
                Console.WriteLine($"SMS to {phone}: {code}");
                return Results.Json(new { ReturnCode = 0, DisplayMessage = "" });
            });
            app.MapPost("/sms/validate", async (HttpRequest r) =>
            {
                var body = await Body(r);
                bool right;
                lock (gate) right = codes.TryGetValue(Field(body, "PhoneNumber"), out var code) && code == Field(body, "Code");
                return Results.Json(new { ReturnCode = right ? 0 : 1, DisplayMessage = right ? "" : "Doğrulama kodu hatalı." });
            });

            // The app's web API
            app.MapPost("/FindPerson/FindPersonAll", async (HttpRequest r) =>
            {
                var phone = new string(Field(await Body(r), "phoneNumber").Where(char.IsDigit).ToArray());
                var storage = $"{r.Scheme}://{r.Host}/v0/b/happymessenger/o/";
                lock (gate)
                    return Results.Json(phone.Length == 0 ? new List<object>() : ((At(new[] { "Profile" }) as JsonObject) ?? new JsonObject()).Where(p => p.Key.Contains(phone)).Select(p => (object)new
                    {
                        PhoneNumber = p.Key,
                        DisplayName = Field(p.Value, "DisplayName"),
                        Image = storage + Uri.EscapeDataString("Profile/" + p.Key + "_thumb.jpg") + "?alt=media"
                    }).ToList());
            });
            app.MapPost("/Common/SendFeedback", async (HttpRequest r) =>
            {
                var body = await Body(r);
                lock (gate) feedback.Add(new JsonObject { ["PhoneNumber"] = Field(body, "PhoneNumber"), ["DisplayName"] = Field(body, "DisplayName"), ["Message"] = Field(body, "Message"), ["Date"] = DateTime.Now });
                return Results.Json(new { ReturnCode = 0, DisplayMessage = "" });
            });
            app.MapGet("/Common/Feedback", () => { lock (gate) return Results.Content(Json(feedback), "application/json"); });
            app.MapPost("/Common/GetBarcode", async (HttpRequest r) =>
            {
                var pixels = new BarcodeWriterPixelData { Format = BarcodeFormat.CODE_128, Options = new EncodingOptions { Width = 600, Height = 200, Margin = 10 } }
                    .Write(Field(await Body(r), "PhoneNumber"));
                using var bitmap = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
                Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
                using var png = bitmap.Encode(SKEncodedImageFormat.Png, 100);
                return Results.Json(png.ToArray());
            });
            app.MapPost("/Translate/GetTranslatedModel", async (HttpRequest r) =>
            {
                var body = await Body(r);
                string text = Field(body, "Text"), from = Field(body, "Source"), to = Field(body, "Target");
                var row = Phrases.FirstOrDefault(p => (from == "auto" ? p.Values : p.Where(kv => kv.Key == from).Select(kv => kv.Value)).Contains(text.Trim().ToLowerInvariant()));
                return Results.Json(new { Text = row != null && row.TryGetValue(to, out var t) ? t : text == "" ? "" : $"[{from}->{to}] {text}", Image = (string)null });
            });
            app.MapGet("/translate_tts", (string q, string tl) => Results.Bytes(System.Text.Encoding.UTF8.GetBytes(tl + ": " + q), "audio/mpeg"));
            return app;
        }

        static readonly Dictionary<string, string>[] Phrases = new[]
        {
            "merhaba|hello|hallo", "günaydın|good morning|guten morgen", "iyi geceler|good night|gute nacht", "nasılsın|how are you|wie geht es dir",
            "teşekkür ederim|thank you|danke", "evet|yes|ja", "hayır|no|nein", "görüşürüz|see you|bis bald"
        }.Select(l => l.Split('|')).Select(w => new Dictionary<string, string> { ["tr"] = w[0], ["en"] = w[1], ["de"] = w[2] }).ToArray();
    }
}
