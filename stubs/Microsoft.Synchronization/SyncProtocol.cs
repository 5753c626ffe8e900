// A stand-in for the Sync Framework toolkit client, written for running the app here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.Synchronization.ClientServices.SQLite
{
    /// <summary>
    /// The two calls of a sync, JSON over HTTP with Basic credentials on each:
    ///   POST {scope}upload   {"changes":[change...]}  -> {"applied":N,"conflicts":0}
    ///   POST {scope}download {"anchor":null|"..."}     -> {"anchor":"...","changes":[change...]}
    /// change = {"table":"Item","keys":{"ID":...},"deleted":false,"row":{column:value...}}
    /// (a delete has no "row"); values are as SQLite stores them, blobs as base64 text.
    /// HttpWebRequest is used so that a 401 surfaces as a WebException carrying an
    /// HttpWebResponse with StatusCode Unauthorized.
    /// </summary>
    internal sealed class SyncProtocol
    {
        private readonly Uri scopeUri;
        private readonly NetworkCredential credentials;

        public SyncProtocol(Uri serviceUri, NetworkCredential credentials)
        {
            var text = serviceUri.ToString();
            scopeUri = new Uri(text.EndsWith("/") ? text : text + "/");
            this.credentials = credentials;
        }

        public static bool IsUnauthorized(WebException ex)
        {
            return ex.Response is HttpWebResponse response && response.StatusCode == HttpStatusCode.Unauthorized;
        }

        public Task<JObject> UploadAsync(IEnumerable<JObject> changes, CancellationToken token)
        {
            return PostAsync("upload", new JObject { ["changes"] = new JArray(changes) }, token);
        }

        public Task<JObject> DownloadAsync(string anchor, CancellationToken token)
        {
            return PostAsync("download", new JObject { ["anchor"] = anchor }, token);
        }

        private async Task<JObject> PostAsync(string relative, JObject body, CancellationToken token)
        {
            var request = (HttpWebRequest)WebRequest.Create(new Uri(scopeUri, relative));
            request.Method = "POST";
            request.ContentType = "application/json; charset=utf-8";
            request.Accept = "application/json";
            if (credentials != null)
            {
                var pair = Encoding.UTF8.GetBytes(credentials.UserName + ":" + credentials.Password);
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(pair);
            }

            var bytes = new UTF8Encoding(false).GetBytes(body.ToString(Formatting.None));
            request.ContentLength = bytes.Length;

            string text;
            using (token.Register(request.Abort))
            {
                using (var stream = await request.GetRequestStreamAsync().ConfigureAwait(false))
                    await stream.WriteAsync(bytes, 0, bytes.Length, token).ConfigureAwait(false);
                using (var response = (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false))
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    text = await reader.ReadToEndAsync().ConfigureAwait(false);
            }

            if (string.IsNullOrWhiteSpace(text))
                return new JObject();
            // Strings stay strings: no date or decimal guessing, so values arrive as stored.
            using (var json = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(json);
        }
    }
}
