// Stand-in for Firebase.Xamarin (realtime database REST client): queries, writes and SSE streaming over HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Firebase.Xamarin.Database.Query;
using Firebase.Xamarin.Database.Streaming;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Xamarin.Database
{
    public class FirebaseClient
    {
        internal static readonly HttpClient Http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        internal readonly string BaseUrl;

        public FirebaseClient(string baseUrl) { BaseUrl = baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/"; }

        public ChildQuery Child(string path) => new ChildQuery(this, path);
    }

    public class FirebaseObject<T>
    {
        internal FirebaseObject(string key, T obj) { Key = key; Object = obj; }
        public string Key { get; }
        public T Object { get; }
    }
}

namespace Firebase.Xamarin.Database.Query
{
    public abstract class FirebaseQuery
    {
        protected FirebaseQuery(FirebaseClient client, string path, string query) { Client = client; Path = path; Query = query; }
        internal readonly FirebaseClient Client;
        internal readonly string Path, Query;
        internal string Url => Client.BaseUrl + Path + ".json" + Query;

        public async Task<IReadOnlyCollection<FirebaseObject<T>>> OnceAsync<T>()
        {
            var data = JToken.Parse(await FirebaseClient.Http.GetStringAsync(Url)) as JObject;
            return data == null ? new List<FirebaseObject<T>>() : data.Properties().Select(p => new FirebaseObject<T>(p.Name, p.Value.ToObject<T>())).ToList();
        }

        public async Task<T> OnceSingleAsync<T>() => JsonConvert.DeserializeObject<T>(await FirebaseClient.Http.GetStringAsync(Url));

        public IObservable<FirebaseEvent<T>> AsObservable<T>() => Observable.Create<FirebaseEvent<T>>(async (observer, ct) =>
        {
            JObject cache = new JObject();
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, Url);
                    request.Headers.Accept.ParseAdd("text/event-stream");
                    using var response = await FirebaseClient.Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
                    response.EnsureSuccessStatusCode();
                    using var reader = new StreamReader(await response.Content.ReadAsStreamAsync(ct));
                    string line, evt = null;
                    while ((line = await reader.ReadLineAsync(ct)) != null)
                    {
                        // Only put events reach the cache below; the patch events that Firebase
                        // sends for partial updates are skipped, whereas the library applies both.
                        if (line.StartsWith("event:")) evt = line.Substring(6).Trim();
                        else if (line.StartsWith("data:") && evt == "put")
                        {
                            var msg = JObject.Parse(line.Substring(5));
                            var segs = msg.Value<string>("path").Split('/', StringSplitOptions.RemoveEmptyEntries);
                            var data = msg["data"];
                            var old = (JObject)cache.DeepClone();
                            cache = Set(cache, segs, 0, data) as JObject ?? new JObject();
                            var keys = segs.Length > 0 ? new[] { segs[0] } : old.Properties().Select(p => p.Name).Union(cache.Properties().Select(p => p.Name));
                            foreach (var key in keys.ToList())
                            {
                                if (segs.Length == 0 && JToken.DeepEquals(old[key], cache[key])) continue;
                                var v = cache[key];
                                observer.OnNext(new FirebaseEvent<T>(key, v == null ? default : v.ToObject<T>(), v == null ? FirebaseEventType.Delete : FirebaseEventType.InsertOrUpdate));
                            }
                        }
                    }
                }
                catch (Exception) when (!ct.IsCancellationRequested) { }
                if (!ct.IsCancellationRequested) await Task.Delay(1000, ct).ContinueWith(_ => { });
            }
        });

        static JToken Set(JToken node, string[] segs, int i, JToken value)
        {
            if (i == segs.Length) return value == null || value.Type == JTokenType.Null ? null : value;
            var o = node as JObject ?? new JObject();
            var v = Set(o[segs[i]], segs, i + 1, value);
            if (v == null) o.Remove(segs[i]); else o[segs[i]] = v;
            return o.Count == 0 ? null : o;
        }
    }

    public class ChildQuery : FirebaseQuery
    {
        internal ChildQuery(FirebaseClient client, string path)
            : base(client, string.Join("/", path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.EscapeDataString)), "") { }

        public async Task PutAsync(object obj) =>
            (await FirebaseClient.Http.PutAsync(Url, new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();

        public async Task DeleteAsync() => (await FirebaseClient.Http.DeleteAsync(Url)).EnsureSuccessStatusCode();
    }

    public class OrderQuery : FirebaseQuery
    {
        internal OrderQuery(FirebaseQuery parent, string by) : base(parent.Client, parent.Path, "?orderBy=" + Uri.EscapeDataString(JsonConvert.SerializeObject(by))) { }
    }

    public static class QueryExtensions
    {
        public static OrderQuery OrderBy(this ChildQuery child, string propertyName) => new OrderQuery(child, propertyName);
    }
}

namespace Firebase.Xamarin.Database.Streaming
{
    public enum FirebaseEventType { InsertOrUpdate, Delete }

    public class FirebaseEvent<T> : FirebaseObject<T>
    {
        public FirebaseEvent(string key, T obj, FirebaseEventType eventType) : base(key, obj) { EventType = eventType; }
        public FirebaseEventType EventType { get; }
    }
}
